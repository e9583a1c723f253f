/*
 * Search box built on PromptBox whose watermark is a translated hint and whose Escape key clears
 * the text. A hidden L10nTextBox is created at initialization; once the control is loaded, its
 * L10nKey follows PromptL10nKey and the watermark follows its Text.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using CyviVex.Controls;
using CyviVex.Controls.L10n;

namespace Breeze2.Views.Search
{
	public class Omnibox : PromptBox
	{
	    public static readonly DependencyProperty LogicalOwnerProperty = DependencyProperty.Register(
	        "LogicalOwner", typeof(FrameworkElement), typeof(Omnibox));
        public static readonly DependencyProperty PromptL10nKeyProperty = DependencyProperty.Register(
	        "PromptL10nKey", typeof(string), typeof(Omnibox), new FrameworkPropertyMetadata("omnisearch_hint"));


	    public FrameworkElement LogicalOwner
	    {
	        get => (FrameworkElement) GetValue(LogicalOwnerProperty);
	        set => SetValue(LogicalOwnerProperty, value);
	    }

	    public string PromptL10nKey
	    {
	        get => (string) GetValue(PromptL10nKeyProperty);
	        set => SetValue(PromptL10nKeyProperty, value);
	    }

        public Omnibox()
        {
        }

	    private L10nTextBox _box;
	    static Omnibox()
	    {
	        // The style is looked up by the Omnibox type, and the clear button is shown unless set
	        // otherwise.
	        DefaultStyleKeyProperty.OverrideMetadata(typeof(Omnibox),
	            new FrameworkPropertyMetadata(typeof(Omnibox)));
	        ShowClearButtonProperty.OverrideMetadata(typeof(Omnibox), new FrameworkPropertyMetadata(true));
	    }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
	        // Collapsed so it takes no layout space; it is kept only to supply the hint text.
	        _box = new L10nTextBox() { Visibility = Visibility.Collapsed };
	        AddVisualChild(_box);

	        // The bindings are made on Loaded, and each later Loaded replaces them with equal
	        // ones.
	        Loaded += (a, b) =>
	        {
		        Binding boxLabel = new Binding
		        {
			        Source = this,
			        Path = new PropertyPath("PromptL10nKey"),
			        Mode = BindingMode.OneWay,
		        };
		        _box.SetBinding(L10nTextBox.L10nKeyProperty, boxLabel);
		        Binding binding = new Binding
		        {
			        Source = _box,
			        Path = new PropertyPath("Text"),
			        Mode = BindingMode.OneWay
		        };
		        SetBinding(WatermarkProperty, binding);
		        
	        };
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // clear the text box on escape presses.
            if (e.Key == Key.Escape && Text != string.Empty)
            {
                // Escape on empty text is not handled here and goes to base handling like any
                // other key.
                Text = string.Empty;
                e.Handled = true;
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }
        }
	}
}
