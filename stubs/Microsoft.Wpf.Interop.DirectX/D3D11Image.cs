// Stand-in for the WPF/Direct3D 11 interop image (Microsoft.Wpf.Interop.DirectX), which no
// reachable registry serves; written from the video library's calls. The real image backs the
// D3DImage with a shared Direct3D surface and calls OnRender with it; this one has no surface, so
// it never calls OnRender and the image stays empty.
using System;
using System.Windows.Interop;

namespace Microsoft.Wpf.Interop.DirectX
{
    public class D3D11Image : D3DImage, IDisposable
    {
        /// <summary>
        /// Called with the surface to draw into and whether that surface is new since the last
        /// call.
        /// </summary>
        public Action<IntPtr, bool> OnRender { get; set; }

        /// <summary>
        /// The window whose adapter the surface would be made on.
        /// </summary>
        public IntPtr WindowOwner { get; set; }

        /// <summary>
        /// The size of the surface to make; with no surface, nothing to do.
        /// </summary>
        public void SetPixelSize(int pixelWidth, int pixelHeight)
        {
        }

        /// <summary>
        /// Asks for OnRender on the next frame; with no surface there is nothing to render into.
        /// </summary>
        public void RequestRender()
        {
        }

        public void Dispose()
        {
            OnRender = null;
        }
    }
}
