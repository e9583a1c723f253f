using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;

namespace CyviVex.Video
{
    partial class VideoDevice
    {
        /// <summary>
        /// Creates the device on the favoured adapter, or on the default hardware adapter when none
        /// is favoured, and binds the quad that Render draws.
        /// </summary>
        void InitDevice()
        {
            // BGRA support is what a device needs to share its surfaces with WPF.
            const DeviceCreationFlags flags = DeviceCreationFlags.BgraSupport;
            var adapter = FavouredAdapter;
            _device = adapter != null ? new Device(adapter, flags) : new Device(DriverType.Hardware, flags);

            // The input assembler keeps its own reference to the buffer, so it stays bound after
            // this one is disposed.
            using (var vertices = Buffer.Create(_device, BindFlags.VertexBuffer, _quadVertices))
            {
                var inputAssembler = _device.ImmediateContext.InputAssembler;
                inputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
                inputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertices, Utilities.SizeOf<Vertex>(), 0));
            }
        }
    }
}
