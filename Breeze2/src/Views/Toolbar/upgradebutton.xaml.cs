/*
 * Places the upgrade popup beside its button through a custom placement callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Breeze2.Views.Toolbar
{
	/// <summary>
	/// Interaction logic for UpgradeButton.xaml
	/// </summary>
	public partial class UpgradeButton : UserControl
	{
		public UpgradeButton()
		{
			this.InitializeComponent();
		}

		private CustomPopupPlacement[] Popup_Placement(Size popupSize, Size targetSize, Point offset)
		{
			// The popup's left edge sits on the target's right edge with bottoms aligned; a
			// 40-high target and a 200-high popup give (target width, -160).
			var popupTopLeft = new Point(targetSize.Width, targetSize.Height - popupSize.Height);
			var popupTopRight = new CustomPopupPlacement(popupTopLeft, PopupPrimaryAxis.Vertical);
			return new CustomPopupPlacement[] { popupTopRight };
		}
	}
}
