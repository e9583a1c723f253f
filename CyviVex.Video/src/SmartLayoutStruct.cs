using System.Runtime.InteropServices;
using System.Windows;

namespace CyviVex.Video
{
    /// <summary>
    /// A rectangle of the smart layout, in pixels of the received stream.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct PipRectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        /// <summary>
        /// Scales the rectangle from stream pixels to view pixels and offsets it by the margin's
        /// left and top.
        /// </summary>
        public Rect ToRect(Size scale, Thickness margin)
        {
            return new Rect(margin.Left + X * scale.Width, margin.Top + Y * scale.Height,
                            Width * scale.Width, Height * scale.Height);
        }

        public override string ToString()
        {
            return $"{Width}x{Height}+{X}+{Y}";
        }
    }

    /// <summary>
    /// Mirrors the layout that the native smart-layout callback passes by value; the order and
    /// sizes of the fields must stay as they are.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct SmartLayoutStruct
    {
        public int StreamWidth;
        public int StreamHeight;
        public bool VideoIsPip;
        public bool ContentVisible;
        public bool ContentLocally;
        public bool SelfViewVisible;
        public bool SelfViewLocally;
        public PipRectangle PipContent;
        public PipRectangle PipSelfView;

        public string PrettyPrint()
        {
            return $"stream {StreamWidth}x{StreamHeight}, video {(VideoIsPip ? "pip" : "main")}, " +
                   $"content {(ContentVisible ? (ContentLocally ? "local " : "") + PipContent : "hidden")}, " +
                   $"selfview {(SelfViewVisible ? (SelfViewLocally ? "local " : "") + PipSelfView : "hidden")}";
        }
    }
}
