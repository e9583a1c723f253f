/*
 * The testing window that TestingWindowViewModel opens; its tabs show the testing panels.
 */
using Breeze2.Utils;

namespace Breeze2.Views.UITesting
{
    public partial class TestingWindow : SLWindow
    {
        public TestingWindow()
        {
            InitializeComponent();
        }
    }
}
