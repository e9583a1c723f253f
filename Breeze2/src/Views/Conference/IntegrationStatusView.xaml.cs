/*
 * Shows calendar integration status for one ECAPIIntegration provider: the converter maps a
 * provider and a ProviderStringParameters value to a localization key, or to localized text for
 * add-in links, and hyperlink clicks are re-raised as the app's own navigation event.
 */
using CyviVex.Controls;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Breeze2.Views.Conference
{
	/// <summary>
	/// IntegrationStatusView.xaml 的交互逻辑
	/// </summary>
	public partial class IntegrationStatusView : UserControl
	{
		public IntegrationStatusView()
		{
			InitializeComponent();
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// Forwards the absolute URI as a routed NavigateToLink event; marking the original
			// handled stops it bubbling further.
			this.RaiseEvent(new SLNavigateEventArgs(SLNavigateEvents.NavigateToLink, e.Uri.AbsoluteUri));
			e.Handled = true;
		}

		public static readonly DependencyProperty ProviderProperty = DependencyProperty.Register(nameof(Provider), typeof(ECAPIIntegration), typeof(IntegrationStatusView));
		public ECAPIIntegration Provider
		{
			get { return (ECAPIIntegration)GetValue(ProviderProperty); }
			set { SetValue(ProviderProperty, value); }
		}
	}

	public enum ProviderStringParameters
	{
		Title,
		AddIn,
		AddInLink
	}
	public class ProviderStringConverter : BaseConverter
	{
		public static string ResolveParameter(ECAPIIntegration provider, ProviderStringParameters parameter)
		{
			// Title and AddIn return bare localization keys, while AddInLink returns localized
			// text; for example GOOGLE with AddIn yields
			// meeting_install_googleChromePlugin_button.
			if (provider == ECAPIIntegration.Microsoft)
			{
				switch (parameter)
				{
					case ProviderStringParameters.Title:
						return "meeting_calendar_msOutlook365_label";
					case ProviderStringParameters.AddIn:
						return "meeting_install_outlookPlugin_button";
					case ProviderStringParameters.AddInLink:
						return L10n.L10niseDirectly("account_calendarSettings_outlookPlugin_url");
					default:
						return $"unknown {nameof(parameter)} {parameter}";
				}
			}
			else if (provider == ECAPIIntegration.Google)
			{
				switch (parameter)
				{
					case ProviderStringParameters.Title:
						return "meeting_calendar_googleCalendar_label";
					case ProviderStringParameters.AddIn:
						return "meeting_install_googleChromePlugin_button";
					case ProviderStringParameters.AddInLink:
						return L10n.L10niseDirectly("account_calendarSettings_chromeExtension_url");
					default:
						return $"unknown {nameof(parameter)} {parameter}";
				}
			}
			// Unknown providers and parameters return a readable marker string instead of
			// throwing, so a bad binding shows text rather than failing.
			return $"unknown {nameof(provider)} {provider}";
		}
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (!(value is ECAPIIntegration provider)) return "ip error!";
			// ConverterParameter must be a typed ProviderStringParameters value, such as one from
			// x:Static; a plain string from XAML falls into this branch.
			if (!(parameter is ProviderStringParameters stringParameter)) return "param error!";
			
			return ResolveParameter(provider, stringParameter);
		}
	}
}
