/*
 * Wait window built on BaseCallWindow whose maximise and minimise controls are removed through
 * WindowHelpers every time it finishes loading.
 */
namespace Breeze2.Views.Call
{
    using System.Windows;
    using Breeze2.Support;

    public partial class CallShareWaitWindow : BaseCallWindow
    {
        public CallShareWaitWindow()
        {
            this.InitializeComponent();

            this.Loaded += (a, b) =>
            {
                WindowHelpers.RemoveMaximiseMinimise(this);
            };
        }
    }
}
