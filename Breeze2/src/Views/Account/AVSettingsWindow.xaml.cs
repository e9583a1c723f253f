/*
 * Keeps the settings window's selected tab in step with the view model's visible tab. Once the
 * window has loaded, SelectedTab is bound two-way to VisibleTab on the DataContext. Every change
 * of SelectedTab is then pushed into the tab control by index. The enum value is cast straight to
 * an index, so the enum order must match the order of the TabItems in the XAML.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using CyviVex.Common;
using Breeze2.Utils;
using CyviVex.ECAPI;
using Breeze2.ViewModels;
using Breeze2.ViewModels.Account;


namespace Breeze2.Views.Account
{
    public partial class AVSettingsWindow : SLWindow
    {
        public static readonly DependencyProperty SelectedTabProperty =
            DependencyProperty.Register(nameof(SelectedTab), 
                typeof(AVSettingsTab), 
                typeof(AVSettingsWindow),
                new FrameworkPropertyMetadata(SelectedPaneChanged)
            );

        public AVSettingsTab SelectedTab
        {
            get => (AVSettingsTab)GetValue(SelectedTabProperty);
            set => SetValue(SelectedTabProperty, value);
        }
        
        public AVSettingsWindow()
        {
            InitializeComponent();

            // The binding is set only after Loaded. It has no Source, so it resolves VisibleTab
            // against the window's DataContext.
            Loaded += (_, __) =>
            {
                this.SetBinding(
                    SelectedTabProperty, new Binding
                    {
                        Path = new PropertyPath(nameof(AVSettingsViewModel.VisibleTab)),
                        Mode = BindingMode.TwoWay
                    }
                );
            };
        }

        private static void SelectedPaneChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is AVSettingsWindow window)) {return;}
            // For example, a tab value whose integer is 1 selects the second TabItem,
            // VirtualBackgroundTabItem.
            window.AVSettinsgTabControl.SelectedIndex = (int)args.NewValue;
        }
    }
}
