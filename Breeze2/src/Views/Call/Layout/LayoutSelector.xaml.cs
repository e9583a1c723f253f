/*
 * Holds the state of the conference layout picker: whether layout selection is allowed and which
 * layout is current. Both are dependency properties for bindings.
 */
using System.CodeDom.Compiler;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using CyviVex.Controls;
using CyviVex.ECAPI.Enums;
using CyviVex.Notifications;

namespace Breeze2.Views.Call.Layout
{
    /// <summary>
    /// UserControl to show layout selection
    /// </summary>
    public partial class LayoutSelector : UserControl
	{
		/// <summary>
		/// A separate property owned by LayoutSelector, defaulting to true. Its CLR wrapper hides
		/// the inherited IsEnabled whenever the property is accessed through a LayoutSelector
		/// reference.
		/// </summary>
		public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(LayoutSelector), new FrameworkPropertyMetadata((bool)true));
		/// <summary>
		/// Registered without metadata, so it has no change callback and defaults to the enum's
		/// zero value.
		/// </summary>
		public static readonly DependencyProperty ActiveLayoutProperty = DependencyProperty.Register(nameof(ActiveLayout), typeof(ConferenceLayoutEVSIP), typeof(LayoutSelector));

		public LayoutSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Controls whether selection of layout is enabled at all.
        /// </summary>
        public bool IsEnabled
        {
            get { return (bool) GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Current layout
        /// </summary>
        public ConferenceLayoutEVSIP ActiveLayout
        {
            get { return (ConferenceLayoutEVSIP) GetValue(ActiveLayoutProperty); }
            set { SetValue(ActiveLayoutProperty, value); }
        }
    }
}
