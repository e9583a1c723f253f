using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace CyviVex.Controls.L10n
{
    /// <summary>
    /// Shows the localised text of L10nKey. The text comes from the DataContext when it is an IL10n,
    /// so the parameters set there fill it in, and from L10n directly otherwise. It is looked up
    /// again when the key, the DataContext or the DataContext's parameters change.
    /// </summary>
    public class L10nTextBox : TextBlock
    {
        public static readonly DependencyProperty L10nKeyProperty = DependencyProperty.Register(
            "L10nKey", typeof(string), typeof(L10nTextBox), new FrameworkPropertyMetadata(null, (d, e) => ((L10nTextBox)d).Refresh()));

        public string L10nKey
        {
            get => (string)GetValue(L10nKeyProperty);
            set => SetValue(L10nKeyProperty, value);
        }

        public L10nTextBox()
        {
            DataContextChanged += (s, e) =>
            {
                // Weak subscriptions, so the shared parameter dictionary doesn't keep this box
                // alive.
                if (e.OldValue is IL10n oldL10n)
                {
                    CollectionChangedEventManager.RemoveHandler(oldL10n.L10nParams, ParamsChanged);
                }
                if (e.NewValue is IL10n newL10n)
                {
                    CollectionChangedEventManager.AddHandler(newL10n.L10nParams, ParamsChanged);
                }
                Refresh();
            };
        }

        private void ParamsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            if (L10nKey == null)
            {
                return;
            }

            Text = DataContext is IL10n l10n ? l10n.L10nise(L10nKey) : L10n.L10niseDirectly(L10nKey);
        }
    }
}
