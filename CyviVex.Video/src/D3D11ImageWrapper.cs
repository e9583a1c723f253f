using Microsoft.Wpf.Interop.DirectX;

namespace CyviVex.Video
{
    /// <summary>
    /// The image that VideoImage shows and VideoDevice renders into: the interop image calls
    /// OnRender with its shared surface whenever RequestRender asks for a new picture.
    /// </summary>
    public class D3D11ImageWrapper : D3D11Image
    {
    }
}
