/*
 * Warning screen whose WarningText is rebuilt in code as the localized unsupported-version
 * message, with the minimum version filled in, followed by a styled learn-more hyperlink. The text
 * is built on load and again whenever UpdateL10ns is raised. A click on the backdrop grid itself
 * runs the view model's ShowCommand with false.
 */
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels.Login;
using CyviVex.Controls.L10n;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Breeze2.Views.Login
{
    public partial class PastaWindowsUpgradeView
    {
        public PastaWindowsUpgradeView()
        {
            InitializeComponent();
            Loaded += (a, b) => { ApplyHyperlinks(WarningText); };
        }

        /// <summary>
        /// Rebuilds the text on every property-change notification it is attached to; the event
        /// details are ignored.
        /// </summary>
        private void UpdateL10ns(object sender, PropertyChangedEventArgs e)
        {
            ApplyHyperlinks(WarningText);
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element hit, so clicks on content inside PopupGrid
            // fall through and only the bare backdrop counts.
            if (e.OriginalSource == PopupGrid && DataContext is PastaWindowsUpgradeViewModel viewModel)
            {
                viewModel.ShowCommand.Execute(false);
                e.Handled = true;
            }
        }

        private void ApplyHyperlinks(TextBlock tb)
        {
            // A null text block or inline collection makes this a no-op.
            InlineCollection inlineCollection = tb?.Inlines;
            if (inlineCollection is null)
            {
                return;
            }

            // Clearing first keeps repeated calls from appending a second copy of the message and
            // link.
            inlineCollection.Clear();

            string supportedOsString = L10n.L10niseDirectly("windows_nonSupportedOSVersionWarning", WindowsUpgradeViewModel.MinimumSupportedW10Version);
            inlineCollection.Add(new Run(supportedOsString + " "));

            const string learnMore = "learnMore_button";
            // The style is looked up in this view's own resources; if it is absent, the cast
            // yields null and the run keeps its default style.
            Run runResult = new Run(L10n.L10niseDirectly(learnMore)) { Style = Resources["LinkTextStyle"] as Style };
            Hyperlink hyperLink = new Hyperlink(runResult) { Command = WindowsUpgradeViewModel.LearnMoreCommand };
            inlineCollection.Add(hyperLink);
        }
    }
}
