/*
 * Describes where a window should be placed: optional DpiCoord edges, nullable centring flags, and
 * a screen or app window type to position it relative to.
 */
using Breeze2.Support;

namespace Breeze2.Controller
{
    public class WindowPosition
    {
        public DpiCoord Left { get; set; }
        public DpiCoord Top { get; set; }
        public DpiCoord Right { get; set; }
        public DpiCoord Bottom { get; set; }
        public bool? HorizontalCenter { get; set; }
        public bool? VerticalCenter { get; set; }
        public System.Windows.Forms.Screen RelativeTo { get; set; }
        public AppWindowType RelativeToWindow { get; set; }
    }
}
