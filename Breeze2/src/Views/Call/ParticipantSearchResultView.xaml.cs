/*
 * Shows one participant search result and rebuilds its title text in code from the data context.
 * Setting EntityType recomputes the read-only IsDialEntity flag. The title text block calls
 * UpdateTitle whenever its visibility or data context changes, and UpdateTitle chooses the bold
 * markup by the kind of item that is bound. The remaining properties are plain dependency
 * properties with defaults for size, info button and click command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CyviVex.ECAPI.Enums;

using Breeze2.ViewModels.Home;
using Breeze2.ViewModels.Search;
using CyviVex.Controls.L10n;

namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for ParticipantSearchResultView.xaml
    /// </summary>
    public partial class ParticipantSearchResultView : UserControl
    {
        public ParticipantSearchResultView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to ERROR. The change callback only runs on an actual change, so IsDialEntity
        /// keeps its false default until a different type is set.
        /// </summary>
        public static readonly DependencyProperty EntityTypeProperty =
            DependencyProperty.Register(
                nameof(EntityType),
                typeof(ContactEntityType),
                typeof(ParticipantSearchResultView),
                new FrameworkPropertyMetadata(ContactEntityType.Unknown, EntityTypeChanged)
            );

        /// <summary>
        /// Registered read-only: the key stays private, so only this class or subclasses can set
        /// the value, while bindings read it through IsDialEntityProperty.
        /// </summary>
        private static readonly DependencyPropertyKey IsDialEntityPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(IsDialEntity),
                typeof(bool),
                typeof(ParticipantSearchResultView),
                new FrameworkPropertyMetadata(false)
            );

        public static readonly DependencyProperty SmallProperty =
            DependencyProperty.Register(
                nameof(Small),
                typeof(bool),
                typeof(ParticipantSearchResultView),
                new FrameworkPropertyMetadata(false)
           );

        public static readonly DependencyProperty ShowInfoButtonProperty =
            DependencyProperty.Register(
                nameof(ShowInfoButton),
                typeof(bool),
                typeof(ParticipantSearchResultView),
                new FrameworkPropertyMetadata(true)
           );

        public static readonly DependencyProperty SmallAvatarSizeProperty =
            DependencyProperty.Register(
                nameof(SmallAvatarSize),
                typeof(double),
                typeof(ParticipantSearchResultView),
                new FrameworkPropertyMetadata(24.0)
           );

        /// <summary>
        /// No metadata is given, so the command defaults to null.
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register(
                nameof(ClickCommand),
                typeof(ICommand),
                typeof(ParticipantSearchResultView)
           );

        public ContactEntityType EntityType
        {
            get => (ContactEntityType)GetValue(EntityTypeProperty);
            set => SetValue(EntityTypeProperty, value);
        }

        public static DependencyProperty IsDialEntityProperty => IsDialEntityPropertyKey.DependencyProperty;

        public bool IsDialEntity
        {
            get => (bool)GetValue(IsDialEntityProperty);
            protected set => SetValue(IsDialEntityPropertyKey, value);
        }

        public bool Small
        {
            get => (bool)GetValue(SmallProperty);
            set => SetValue(SmallProperty, value);
        }

        public bool ShowInfoButton
        {
            get => (bool)GetValue(ShowInfoButtonProperty);
            set => SetValue(ShowInfoButtonProperty, value);
        }

        public double SmallAvatarSize
        {
            get => (double)GetValue(SmallAvatarSizeProperty);
            set => SetValue(SmallAvatarSizeProperty, value);
        }

        public ICommand ClickCommand
        {
            get => (ICommand)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        /// <summary>
        /// Marks SkypeForBusiness, Sip and Gds entries as dial entities; every other type, ERROR
        /// included, sets the flag false.
        /// </summary>
        private static void EntityTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ParticipantSearchResultView prsv)
            {
                prsv.IsDialEntity = prsv.EntityType == ContactEntityType.DialhintPstn ||
                                    prsv.EntityType == ContactEntityType.DialhintOther ||
                                    prsv.EntityType == ContactEntityType.DialhintConference;
            }
        }

        /// <summary>
        /// Rebuilds the title from the control's DataContext. A SuggestedContactViewModel shows its
        /// NameOrEmail in bold and a SearchItem shows its Title in bold, while a ContactSearchItem
        /// in Small mode uses its BoldName text as given. Any other data context leaves the text
        /// empty.
        /// </summary>
        private void UpdateTitle(object sender)
        {
            TextBlock txt = sender as TextBlock;
            if (txt == null) return;

            // Both the inlines and Text are cleared first, so repeated calls replace the title
            // instead of appending to it.
            txt.Inlines.Clear();
            txt.Text = null;
            var suggested = DataContext as SuggestedContactViewModel;
            if (suggested != null)
            {
                L10nFormatters.BoldifyString(txt, $"<b>{suggested.NameOrEmail}</b>", FontWeights.SemiBold);
            }
            var searchItem = DataContext as SearchItem;
            if (searchItem != null)
            {
                // Small is read only at rebuild time, so toggling it alone does not refresh a
                // title that is already shown.
                if (Small && searchItem is ContactSearchItem csi)
                {
                    L10nFormatters.BoldifyString(txt, csi.BoldName, FontWeights.SemiBold);
                }
                else
                {
                    L10nFormatters.BoldifyString(txt, $"<b>{searchItem.Title}</b>", FontWeights.SemiBold);
                }
            }
        }

        /// <summary>
        /// Rebuilds the title both when the block is shown and when it is hidden.
        /// </summary>
        private void TextBlock_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateTitle(sender);
        }

        private void TextBlock_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateTitle(sender);
        }
    }

}
