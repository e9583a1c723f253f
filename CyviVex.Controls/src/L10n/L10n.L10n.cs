/*
 * Looks up localised format strings through one shared ResourceManager and fills their positional
 * placeholders with argument values. Lookups use Locale. That is ForcedLocale when it is set;
 * otherwise it is the closest culture to the UI culture that has a satellite assembly, cached on
 * first use. Static callers go through the lazily created Base instance: GetFormat fetches the
 * format or falls back to the key, and DoL10nFormat substitutes the arguments.
 * SetResourceManagerFromType has to run before any lookup, since ResourceManager throws until it
 * has.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Text.RegularExpressions;
using CyviVex.Common;

namespace CyviVex.Controls.L10n
{
    public class L10n : IL10n
    {
        /// <summary>
        /// Wraps a value in visible markers so it stands apart inside log messages. A null value
        /// yields just the two markers.
        /// </summary>
        public static string Sanitise(object msg)
        {
            return "<∅>" + msg + "</∅>";
        }

        private static CultureInfo _assemblyLocale;
        public static CultureInfo English { get; } = CultureInfo.CreateSpecificCulture("en-GB");
        private static CultureInfo _forcedLocale;
        private static CultureInfo _forcedFormatLocale;

        private static ResourceManager _rm;
        private static Regex _interpolateRegex;
        private static Regex _floatInterpolateRegex;
        private static L10n _base;

        /// <summary>
        /// Holds arguments stored per key by SetL10nValues. They are read back by L10nise on this
        /// instance only.
        /// </summary>
        public ObservableDictionary<string, L10nList> L10nParams { get; } = new ObservableDictionary<string, L10nList>();

        public L10n(bool isBase = false)
        {
        }

        public static CultureInfo DeriveCultureWithResources(CultureInfo ci)
        {
            // Walks up the parent chain until the entry assembly has a satellite assembly for the
            // culture. For example, fr-CA tries fr-CA and then fr; once the parent reaches the
            // invariant culture the search stops and English (en-GB) is returned.
            var ea = System.Reflection.Assembly.GetEntryAssembly();
            do
            {
                try
                {
                    ea.GetSatelliteAssembly(ci);
                    return ci;
                }
                catch (Exception e) when (e is System.IO.FileLoadException ||
                                          e is System.IO.FileNotFoundException)
                {
                    ci = ci.Parent;
                }
            } while (ci != CultureInfo.InvariantCulture);
            return English;
        }
        
        
        public static CultureInfo SystemLocale => CultureInfo.CurrentUICulture;
        public static CultureInfo SystemFormatLocale => CultureInfo.CurrentCulture;

        /// <summary>
        /// Computed once on first read, so later changes to the UI culture do not change it.
        /// </summary>
        public static CultureInfo AssemblyLocale => _assemblyLocale ?? (_assemblyLocale = DeriveCultureWithResources(SystemLocale));
        public static CultureInfo ForcedLocale
        {
            get => _forcedLocale;
            set
            {
                if (_forcedLocale != value)
                {
                    _forcedLocale = value;
                }
            }
        }
        /// <summary>
        /// A forced locale takes precedence over the derived one for every resource lookup.
        /// </summary>
        public static CultureInfo Locale => ForcedLocale ?? AssemblyLocale;
        public CultureInfo MemberLocale => Locale;

        public static CultureInfo ForcedFormatLocale
        {
            get => _forcedFormatLocale;
            set
            {
                if (_forcedFormatLocale != value)
                {
                    _forcedFormatLocale = value;
                }
            }
        }
        public static CultureInfo FormatLocale => ForcedFormatLocale ?? SystemFormatLocale;
        public CultureInfo MemberFormatLocale => FormatLocale;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (_rm == null)
                {
                    throw new InvalidOperationException("Must call L10n.SetResourceManagerFromType before using l10n");
                }
                return _rm;
            }
        }

        public static void SetResourceManagerFromType(Type t)
        {
            // Only the first call takes effect; later calls with another type are ignored.
            if (_rm == null)
            {
                _rm = new ResourceManager(t);
            }
        }

        public static Regex InterpolateRegex
        {
            get
            {
                // Matches positional placeholders such as %2$s or %1$d. Group 1 is the argument
                // number and group 2 is the type letter.
                if (_interpolateRegex == null)
                {
                    // see http://msdn.microsoft.com/en-us/library/0c899ak8
                    _interpolateRegex = new Regex(@"%(\d+)\$(s|d)");
                }
                return _interpolateRegex;
            }
        }

        public static Regex FloatInterpolateRegex
        {
            get
            {
                if (_floatInterpolateRegex == null)
                {
                    // Matches float placeholders such as %1$.2f. Group 1 is the argument number
                    // and group 3 is the count of decimals.
                    _floatInterpolateRegex = new Regex(@"%(\d+)\$(\.?(\d+)f)");
                }
                return _floatInterpolateRegex;
            }
        }

        public static L10n Base {
            get {
                if (_base == null)
                {
                    // The culture is read only for the log message on first creation.
                    var culture = CultureInfo.CurrentCulture;
                    _base = new L10n(isBase: true);
                    Serilog.Log.Information($"Current language is {Locale.EnglishName} ({Locale.Name}, from {culture})");
                }
                return _base;
            }
        }

        public void SetL10nValues(string key, params object[] values)
        {
            // Each call replaces any arguments stored earlier for the key.
            L10nParams[key] = new L10nList(values);
        }

        public string L10nise(string key)
        {
            var fmt = GetFormat(key);
            // With no stored arguments prms stays null, so the format is returned unchanged.
            L10nParams.TryGetValue(key ?? "", out var prms);
            return DoL10nFormat(fmt, prms);
        }

        public static string L10niseDirectly(string key, params object[] values)
        {
            return L10niseArrayDirectly(key, values);
        }
        
        /**
         * Rather than combining the string in code (can't be localised as there is no order to follow!), define 'compound' string format to be localised.
         * This will also even help translators to avoid weird verbalisation with the shortcut inserted even in presentation addiction.
         */
        
        public static string L10niseDirectlyWithShortcut(string key, string shortcut_key)
        {
            var value = L10niseDirectly(key);
            // Both parts are looked up without arguments and then passed as arguments 1 and 2 of
            // the combined format.
            var shortcut = L10niseDirectly(shortcut_key);
            // action + shortcut so in the format string you get to chose the order
            return L10niseDirectly("kb_stringWithShortcut", value, shortcut);
        }
        
        public static string L10niseArrayDirectly(string key, object[] values)
        {
            // Arguments go into a fresh list instead of L10nParams, so nothing is kept between
            // calls.
            var fmt = Base.GetFormat(key);
            var prms = new L10nList(values);
            return Base.DoL10nFormat(fmt, prms);
        }

        private string GetFormat(string key)
        {
            if (key == null)
            {
                key = string.Empty;
            }
            // A missing or empty translation makes the key itself the result, so untranslated keys
            // show as their key text.
            var t = ResourceManager.GetString(key, Locale);
            if (!string.IsNullOrEmpty(t))
            {
                return t;
            }
            return key;
        }

        private string DoL10nFormat(string fmt, L10nList prms)
        {
            // With no arguments, string.Format is never called: placeholders stay literal and
            // braces are not interpreted.
            if (prms == null || prms.Count == 0)
            {
                return fmt;
            }

            // +1 for a dumb placeholder so that we can use a 1-based index
            var argsArray = new string[prms.Count + 1];
            argsArray[0] = "";
            prms.CopyTo(argsArray, 1);

            // replace %<n>$s with {<n>}
            var bracedFormatString = InterpolateRegex.Replace(fmt, "{$1:$2}");

            // Having reordering args in l10n strings screws up the rounding etc of floats
            // So we handle them like this - i.e. get the l10n string to say exactly how to round it
            // NOTE - this also drops support for modifying the sign/whitespace before the value
            foreach (Match m in FloatInterpolateRegex.Matches(bracedFormatString))
            {
                // Placeholder numbers are 1-based while prms is 0-based. For %1$.2f with prms
                // ["1.5"], num is 0, decimals is 2, and the placeholder becomes 1.50 through the
                // pattern 0.00.
                var num = int.Parse(m.Groups[1].Value) - 1;
                var value = decimal.Parse(prms[num]);
                var decimals = int.Parse(m.Groups[3].Value);
                var decimalPointsString = string.Join("", System.Linq.Enumerable.Repeat("0", decimals));
                bracedFormatString = bracedFormatString.Replace(m.Value, value.ToString("0."+decimalPointsString));
            }
            
            // The leading {0} consumes the empty placeholder in argsArray, so nothing extra is
            // printed. For "%2$s of %1$s" with prms ["3","10"], the braced format "{2:s} of {1:s}"
            // yields "10 of 3". The s and d specifiers are ignored because the arguments are
            // strings.
            var actualFormatString = "{0}" + bracedFormatString;
            return string.Format(actualFormatString, argsArray);
        }

        public static string L10niseBytes(long bytes)
        {
            // Each step divides by 1024 and moves to the next unit once the value reaches 921 of
            // the current one. For example, 950 KB is shown as about 0.93 MB, and 1536 bytes is
            // 1.5 KB, which decimal.Round makes 2.
            var value = (decimal)bytes;
            if (value < 1024)
            {
                return L10niseDirectly("fileSize_B", value);
            }
                
            value = value / 1024;
            if (value < 921)
            {
                // Only the KB value is rounded here. The other units pass the full decimal,
                // leaving precision to their format strings.
                return L10niseDirectly("fileSize_KB", decimal.Round(value));
            }
                
            value = value / 1024;
            if (value < 921)
            {
                return L10niseDirectly("fileSize_MB", value);
            }
                
            value = value / 1024;
            if (value < 921)
            {
                return L10niseDirectly("fileSize_GB", value);
            }
                
            value = value / 1024;
            // Anything from 921 GB upwards is reported in TB, as there is no larger unit.
            return L10niseDirectly("fileSize_TB", value);
        }
    }
}
