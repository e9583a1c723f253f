/*
 * Holds a UI locale and a separate formatting locale, each chosen by a command whose parameter is
 * cast to string.
 */
using System.Windows.Input;
using Breeze2.Controller;
using CyviVex.Common;

namespace Breeze2.ViewModels.UITesting {
    public class LanguageTestingViewModel : ViewModel {
        /// <summary>
        /// Both locales start null and are compared with ordinal string equality.
        /// </summary>
        private string locale;
        public string Locale {
            get => locale;
            set {
                if (string.Equals(locale, value)) return;
                locale = value;
                Changed(nameof(Locale));
            }
        }

        /// <summary>
        /// The cast accepts null, which clears Locale, but a parameter that is not a string throws.
        /// </summary>
        public ICommand ChangeLanguageCommand => new BasicCommand(param => {
            Locale = (string)param;
        });

        private string formatLocale;
        public string FormatLocale {
            get => formatLocale;
            set {
                if (string.Equals(formatLocale, value)) return;
                formatLocale = value;
                Changed(nameof(FormatLocale));
            }
        }
        
        public ICommand ChangeFormatLanguageCommand => new BasicCommand(param => {
            FormatLocale = (string)param;
        });
    }
}
