/*
 * Code-behind that only loads the upgrade popup's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Toolbar
{
	/// <summary>
	/// Interaction logic for UpgradePopup.xaml
	/// </summary>
	public partial class UpgradePopup : UserControl
	{
		public UpgradePopup()
		{
			this.InitializeComponent();
		}
	}
}
