/*
 * Drop-down of dial-in countries. It closes its popup when clicked or hidden, scrolls its list
 * back to the top when the scroll viewer's visibility changes, and brings into view the first
 * country matching a typed key.
 */
using Breeze2.ViewModels.Call;
using CyviVex.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Breeze2.Views.Call
{
	/// <summary>
	/// Dropdown which displays the countries where dial in numbers are available.
	/// </summary>
	public partial class DialInCountriesDropDown : UserControl
	{
		public DialInCountriesDropDown()
		{
			InitializeComponent();
		}

		private void DropDown_Click(object sender, RoutedEventArgs e)
		{
			CountryDropDown.ClosePopup();
		}

		private void CountryDropDown_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (sender is DropDownButton dropDown && DataContext is PhoneAudioViewModel vm)
			{
				var key = e.Key.ToString();
				// Key names are compared as text with a culture-sensitive, case-sensitive
				// StartsWith, and the first match in PSTNNumbers order wins. For example, pressing
				// N gives "N", which matches a name beginning with N.
				var country = vm.PSTNNumbers.FirstOrDefault(n => n.Name.StartsWith(key));
				if (country == null) return;

				// This assumes the drop-down content is a ScrollViewer wrapping an ItemsControl,
				// and any other layout throws an invalid cast. An item with no generated container
				// yields null, so nothing scrolls.
				var dropDownItems = (ItemsControl)((ScrollViewer)dropDown.DropDownContent).Content;
				var countryCPresenter = (ContentPresenter)dropDownItems.ItemContainerGenerator.ContainerFromItem(country);
				countryCPresenter?.BringIntoView();
			}
		}

		private void ScrollViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is ScrollViewer sv)
			{
				sv.ScrollToTop();
			}
		}

		private void CountryDropDown_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!CountryDropDown.IsVisible)
			{
				CountryDropDown.ClosePopup();
			}
		}
	}
}
