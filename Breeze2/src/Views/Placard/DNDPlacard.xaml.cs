/*
 * Code-behind that only loads the DND placard's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Placard
{
	/// <summary>
	/// Interaction logic for DNDPlacard.xaml
	/// </summary>
	public partial class DNDPlacard : UserControl
	{
		public DNDPlacard()
		{
			this.InitializeComponent();
		}
	}
}
