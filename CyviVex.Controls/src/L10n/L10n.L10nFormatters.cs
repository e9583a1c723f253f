/*
 * Turns localised strings that contain light XML-like markup into WPF content. Each string is
 * wrapped in a <Text> root, parsed with XElement, and its top-level nodes are walked in order.
 * Text nodes become Runs; depending on the method, elements become links, line breaks, bullet rows
 * or bold runs. Links are built by AddGeneric, which makes a command Hyperlink for an ICommand and
 * a navigating Hyperlink for a URL string. When parsing fails the text is shown unformatted,
 * except that some methods rethrow in testing mode.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Serilog;

namespace CyviVex.Controls.L10n
{

    public static class L10nFormatters
    {
        /// <summary>
            /// Parse a string for HTML-like "link" tags: <link>escaped link text</link>
            /// Each link is replaced with an underlined Run, and clicking it executes the specified command.
            /// </summary>
            /// <param name="output">The <c>TextBlock</c> to output to</param>
            /// <param name="key">The base l10n key for the string</param>
            /// <param name="command">The command to execute when links are clicked</param>
            /// <param name="testing">
            /// Whether the output will be used for ECUI unit testing, in which case
            /// exceptions are expected to be thrown and logging should be reduced
            /// </param>
        public static void Linkify(TextBlock output, string key, object command, bool testing = false)
        {
            // The action can be an ICommand or a string key whose translation is the link URL.
            // Only the elements inside the translated string become links.
            ParseKey(output, key, command, false, testing);
        }

        public static void LinkifyWholeString(TextBlock output, string key, object command, bool testing = false)
        {
            // The whole translated string is wrapped in one element, so it becomes a single link.
            ParseKey(output, key, command, true, testing);
        }

        public static void LinkifyTermsAndPrivacy(this TextBlock output, Color? linkColour = null)
        {
            // Link texts are wrapped in <u> before being inserted into the description, so they
            // arrive as elements that LinkifyMultiple turns into links.
            string terms = "<u>" + L10n.L10niseDirectly("login_terms_link") + "</u>";
            string termsUrl = L10n.L10niseDirectly("about_url_terms");
            string privacy = "<u>" + L10n.L10niseDirectly("login_privacyPolicy_link") + "</u>";
            string privacyUrl = L10n.L10niseDirectly("about_url_privacy");

            string text = L10n.L10niseDirectly("login_termsAndPrivacy_description", terms, privacy);

            // URLs are matched to links by position: the first element in the translated
            // description gets termsUrl and the second gets privacyUrl, whatever their text.
            LinkifyMultiple(output, text, new string[]{termsUrl, privacyUrl}, linkColour);
        }

        public static void LinkifyMultiple(TextBlock output, string text, string[] commands, Color? linkColour = null)
        {
            // Clearing Text empties the existing inlines before new ones are appended.
            output.Text = null;
            string xmlFragment = "<Text>" + text + "</Text>";
            XElement xml;

            try
            {
                xml = XElement.Parse(xmlFragment);
            }
            catch (XmlException ex)
            {
                Log.Error("Failed to parse into XML: " + ex.Message);
                Log.Error("Stack trace: " + ex.StackTrace);
                // On malformed markup the text is shown as plain text, tags included.
                output.Text = text;
                return;
            }

            XNode node = xml.FirstNode;
            // Index into commands, advanced once per link element in document order.
            int commandIdx = 0;
            while (node != null)
            {
                var nodeText = node as XText;
                if (nodeText != null)
                {
                    var run = new Run(nodeText.Value);
                    output.Inlines.Add(run);
                }
                else
                {
                    var nodeLinebreak = node as XElement;
                    if (nodeLinebreak != null && nodeLinebreak.Name == "LineBreak")
                    {
                        var linebreak = new System.Windows.Documents.LineBreak();
                        output.Inlines.Add(linebreak);
                    }
                    else
                    {
                        var nodeElement = node as XElement;
                        // Elements other than LineBreak become links only when their first child
                        // is text; other elements are dropped.
                        if (nodeElement != null)
                        {
                            var childText = nodeElement.FirstNode as XText;
                            if (childText != null)
                            {
                                var text2 = childText.Value.Replace("<u>", "").Replace("</u>", "");
                                var command = commands[commandIdx++];
                                AddGeneric(text2, command, output, linkColour);
                            }
                        }
                    }
                }
                node = node.NextNode;
            }
        }
        
        
        /// <summary>
        /// Matches http, https, ftp and ftps URLs whose path may contain the &amp;amp; and
        /// &amp;apos; entities left by SecurityElement.Escape.
        /// </summary>
        private static readonly Regex _urlRegex = new Regex(@"(ht|f)tp(s?)\:\/\/[0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*(:(0-9)*)*(\/?)((?:[a-zA-Z0-9\-\.\?\,\/\\\+%\$#_=]|&amp;|&apos;)*)?");
        // "Old" regex which can drop External Urls if there are any low valued unicode chars in the string.
        private static readonly Regex _oldRegex = new Regex(@"(((http|https|ftp)\://)?[a-zA-Z0-9\-\.]+\.[a-zA-Z]{2,3}(:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\-\._\?\,\'/\\\+&amp;%\$#\=~])*)");
        // Url's are separated by > so avoid including these characters.
        private static readonly Regex _splitRegex = new Regex(@"&gt;");
        // Remove excessive newlines
        private static readonly Regex _newlineRegex = new Regex("\n{3,}");

        public static void LinkifyRawURLs(TextBlock output, string text, Color? linkColour = null, bool testing = false)
        {
            if (text == null)
            {
                return;
            }
            output.Text = null;

            // Escaping <, >, &, quotes and apostrophes first keeps any markup in the raw text
            // literal. After parsing, the only elements are the <u> and LineBreak tags added
            // below.
            var cleaned = System.Security.SecurityElement.Escape(text);

            // Some unicode characters (eg hoot 'ó', 0xF3) kill the xml parsing if not escaped (it believes the control character mean end of the string)
            // But the ampersand is still present and should be left in place. Escaping this again would just make it [standard] escaped character &
            // We carefully replace URLs with their non-escaped versions before converting to XML

            var x = _splitRegex.Split(cleaned)
                .Select(s => _urlRegex.Replace(s, m => "<u>" + m.Groups[0].Value + "</u>"));

            // if there are any links we use the slightly dodgy cast from gt; back to >
            var joined = String.Join("&gt;", x);

            // Three or more newlines in a row collapse to two line breaks, and each remaining
            // newline becomes one. So "a" followed by four newlines and "b" shows one blank line
            // between them.
            string xmlFragment = _newlineRegex.Replace(joined, match => "<LineBreak/><LineBreak/>").Replace("\n", "<LineBreak/>");
            
            xmlFragment = $"<Text>{xmlFragment}</Text>";
            XElement xml;

            try
            {
                xml = XElement.Parse(xmlFragment);
            }
            catch (XmlException ex)
            {
                Log.Error($"Failed to parse into XML: {ex.Message}");
                Log.Error($"Stack trace: {ex.StackTrace}");
                // The fallback shows the original, unescaped text.
                output.Text = text;
                return;
            }

            XNode node = xml.FirstNode;

            while (node != null)
            {
                var nodeText = node as XText;
                if (nodeText != null)
                {
                    var run = new Run(nodeText.Value);
                    output.Inlines.Add(run);
                }
                else
                {
                    var nodeLinebreak = node as XElement;
                    if (nodeLinebreak != null && nodeLinebreak.Name == "LineBreak")
                    {
                        var linebreak = new LineBreak();
                        output.Inlines.Add(linebreak);
                    }
                    else
                    {
                        var nodeElement = node as XElement;
                        if (nodeElement != null)
                        {
                            var childText = nodeElement.FirstNode as XText;
                            if (childText != null)
                            {
                                var string2 = childText.Value.Replace("<u>", "").Replace("</u>", "");
                                // Parsing turns &amp; back into &, so both the link text and its
                                // target are the decoded URL.
                                AddGeneric(childText.Value, string2, output, linkColour, testing);
                            }
                        }
                    }
                }
                node = node.NextNode;
            }
        }

        private static void ParseKey(TextBlock output, string key, object action, bool wholeString, bool testing)
        {
            output.Text = null;
            // A string action is treated as a key and replaced by its translation, which
            // AddGeneric later uses as a URL. An action that is neither a string nor an ICommand
            // throws before anything is parsed.
            if (action is string s2)
            {
                action = L10n.L10niseDirectly(s2);
            }
            else if (!(action is ICommand))
            {
                throw new InvalidOperationException($"Unsupported type \"{action?.GetType().Name ?? "unknown"}\" for linkifying");
            }

            var str = L10n.L10niseDirectly(key);
            // Ampersands are escaped so translations may contain a bare &. Other markup, such as
            // <u> tags, is still parsed as elements.
            var str2 = str.Replace("&", "&amp;");
            string xmlFragment = wholeString ? "<Text><u>" + str2 + "</u></Text>" : "<Text>" + str2 + "</Text>";
            XElement xml;

            try
            {
                xml = XElement.Parse(xmlFragment);
            }
            catch (XmlException ex)
            {
                Log.Error("Failed to parse '" + str + "' into XML: " + ex.Message);
                Log.Error("Stack trace: " + ex.StackTrace);
                // In testing mode the parse error propagates; otherwise the whole string becomes
                // one link.
                if (testing)
                {
                    throw ex;
                }

                AddGeneric(str, action, output, testing: testing);
                return;
            }

            XNode node = xml.FirstNode;
            while (node != null)
            {
                var node1 = node as XText;
                if (node1 != null)
                {
                    var run = new Run(node1.Value);
                    output.Inlines.Add(run);
                }
                else
                {
                    var node2 = node as XElement;

                    // Any element whose first child is text becomes a link, whatever its name;
                    // elements that start with something else are dropped.
                    if (node2 != null)
                    {
                        var childText = node2.FirstNode as XText;
                        if (childText != null)
                        {
                            // Every link in the string shares the same action.
                            AddGeneric(childText.Value, action, output, testing: testing);
                        }
                    }
                }
                node = node.NextNode;
            }
        }

        private static void AddGeneric(string value, object action, TextBlock output, Color? linkColour = null, bool testing = false)
        {
            // Dispatches on the action's runtime type: an ICommand gives a command link, a string
            // gives a URL link, and anything else, null included, throws.
            var icommand = action as ICommand;
            if (icommand != null)
            {
                AddCommand(value, icommand, output, testing);
            }
            else 
            {
                var str = action as string;
                if (str != null)
                {
                    AddHyperlink(value, str, output, linkColour, testing);
                }
                else
                {
                    throw new InvalidOperationException($"Unsupported type \"{action?.GetType().Name ?? "unknown"}\" for linkifying");
                }
            }
        }

        private static void AddCommand(string value, ICommand command, TextBlock output, bool testing)
        {
            var run = new Run(value);
            // Clicking the Hyperlink executes the command through its Command property; no
            // navigation URI is set.
            var link = new Hyperlink(run)
            {
                Command = command
            };
            output.Inlines.Add(link);
        }

        /// <summary>
        /// Add a hyperlink with given text and URI to an existing <c>TextBlock</c>.
        /// </summary>
        private static void AddHyperlink(string value, string uri, TextBlock output, Color? linkColour = null, bool testing = false)
        {
            var run = new Run(value);
            var link = new Hyperlink(run);
            // Without a colour the Hyperlink keeps its default look; with a colour it is also
            // underlined explicitly.
            if (linkColour.HasValue)
            {
                link.Foreground = new SolidColorBrush((Color) linkColour);
                link.TextDecorations = TextDecorations.Underline;
            }
            try
            {
                if (!uri.StartsWith("http"))
                {
                    uri = "http://" + uri;
                }
                link.NavigateUri = new Uri(uri, UriKind.Absolute);
                link.RequestNavigate += DoNavigateLink;
                output.Inlines.Add(link);
            }
            catch (UriFormatException ex)
            {
                // An invalid URI leaves the text as an unlinked Run, or rethrows when testing.
                Log.Warning("Invalid URI " + L10n.Sanitise(uri) + " - " + ex.Message);
                if (testing)
                {
                    throw ex;
                }
                output.Inlines.Add(run);
            }
        }

        private static void DoNavigateLink(object sender, System.Windows.Navigation.RequestNavigateEventArgs args)
        {
            try
            {
                // Opening is handed to Process.Start with the absolute URI; a failure there is
                // only logged.
                Process.Start(args.Uri.AbsoluteUri);
            }
            catch (Win32Exception ex)
            {
                Log.Warning($"L10nLinkify Process.Start on {L10n.Sanitise(args.Uri.AbsoluteUri)} failed: {ex.ErrorCode} - {ex.Message}");
            }
            
            // Marking the event handled stops the routed event from reaching further ordinary
            // handlers.
            args.Handled = true;
        }

        public static void Bulletify(this StackPanel output, string key, bool testing = false)
        {
            // Existing children are removed, then one row is added for each li element whose first
            // child is text.
            var str = L10n.L10niseDirectly(key);
            output.Children.Clear();

            string xmlFragment = "<Text>" + str + "</Text>";
            XElement xml;

            try
            {
                xml = XElement.Parse(xmlFragment);
            }
            catch (XmlException ex)
            {
                Log.Error("Failed to parse '" + str + "' into XML: " + ex.Message);
                Log.Error("Stack trace: " + ex.StackTrace);
                // On malformed markup the whole string becomes a single bullet row.
                output.Children.Add(new BulletedText { Text = str });
                return;
            }

            XNode node = xml.FirstNode;
            while (node != null)
            {
                var nodeElement = node as XElement;
                if (nodeElement != null && nodeElement.Name == "li")
                {
                    var childText = nodeElement.FirstNode as XText;
                    if(childText != null)
                    {
                        FrameworkElement bulletedText;
                        if (!testing)
                        {
                            bulletedText = new BulletedText { Text = childText.Value };
                        }
                        else
                        {
                            // Testing builds plain TextBlocks instead of BulletedText rows.
                            bulletedText = new TextBlock {Text = childText.Value};
                        }
                        output.Children.Add(bulletedText);
                        node = node.NextNode;
                        continue;
                    }
                }
                // Reached for any top-level node that is not an li with leading text, such as text
                // between items. After logging, the node is skipped, or a FormatException is
                // thrown when testing.
                Log.Error("Failed to parse " + key + " to bullet point list");
                if (testing)
                {
                    throw new FormatException("Failed to parse " + key + " to bullet point list");
                }

                node = node.NextNode;
            }
        }

        public static void BoldifyString(TextBlock output, string text, FontWeight weight)
        {
            // Unlike the other methods, this one does not clear output first, so runs are appended
            // to any existing inlines.
            string xmlFragment = "<Text>" + text + "</Text>";
            XElement xml;

            try
            {
                xml = XElement.Parse(xmlFragment);
            }
            catch (XmlException ex)
            {
                Log.Error("Failed to parse into XML: " + ex.Message);
                Log.Error("Stack trace: " + ex.StackTrace);
                output.Text = text;
                return;
            }

            XNode node = xml.FirstNode;

            while (node != null)
            {
                var nodeText = node as XText;
                if (nodeText != null)
                {
                    var run = new Run(nodeText.Value);
                    output.Inlines.Add(run);
                }
                else
                {
                    var nodeBold = node as XElement;
                    if (nodeBold != null && nodeBold.Name == "b")
                    {
                        // Value joins all text inside the b element, including text in nested
                        // elements. Elements other than b are dropped.
                        var run = new Run(nodeBold.Value);
                        run.FontWeight = weight;
                        output.Inlines.Add(run);

                    }
                }
                node = node.NextNode;
            }
        }
    }
}
