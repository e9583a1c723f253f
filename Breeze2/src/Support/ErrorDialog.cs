/*
 * Shows a modal message box with the localised generic error title and text, an OK button and the
 * Hand icon.
 */
using System.Windows;
using CyviVex.Controls.L10n;

namespace Breeze2.Support
{
    public class ErrorDialog
    {
        public static void ShowGenericError()
        {
            MessageBox.Show(L10n.Base.L10nise("error_generic_text"),
               L10n.Base.L10nise("error_generic_title"),
               MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
