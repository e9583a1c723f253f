/*
 * Renders video frames with Direct3D 11 onto a surface passed in as a COM pointer. Frames arrive
 * in one of two ways: as CPU-side planes uploaded into single-channel Texture objects, or as
 * shared GPU textures opened by TextureNoCopy. They are read through an I420 or NV12 pixel shader,
 * chosen with UsePixelShader and fed through SetShaderResource. Most helpers bind their state
 * straight onto the device's immediate context, so CreatePixelShaders, CreateVertexShader and
 * CreateViewport set up pipeline state that Render relies on when it issues its six-vertex draw.
 * Adapter choice is static state shared by all instances: the first adapter that is not
 * blacklisted is cached and rescanned only after CheckRecreate sees a removed device. Errors
 * caught in CreateTexture and Render are reported through the Recreate callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Serilog;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using Device1 = SharpDX.Direct3D11.Device1;
using Resource = SharpDX.Direct3D11.Resource;

namespace CyviVex.Video
{
    partial class VideoDevice : IDisposable
    {
        /// <summary>
        /// Per-vertex layout for the input assembler, both elements in slot 0: a three-float
        /// position at offset 0, then a two-float texture coordinate that AppendAligned places
        /// right after it, at offset 12. It must match the field order of Vertex and the vertex
        /// shader signature checked in CreateVertexShader.
        /// </summary>
        static readonly InputElement[] _inputElements = {
            new InputElement("POSITION", 0, Format.R32G32B32_Float, 0, 0),
            new InputElement("TEXCOORD", 0, Format.R32G32_Float, InputElement.AppendAligned, 0)
        };

        /// <summary>
        /// Two triangles covering all of clip space from -1 to 1, so the frame fills the render
        /// target. UV (0,0) sits at the top-left corner (x -1, y 1) and (1,1) at the bottom-right,
        /// because texture v grows downward while clip y grows upward. Render uses only the count
        /// of this array, six, as its Draw vertex count.
        /// </summary>
        static readonly Vertex[] _quadVertices =
        {
            new Vertex() {Position = new Vector3(-1.0f, 1.0f, 0), TextureUV = new Vector2(0.0f, 0.0f)},
            new Vertex() {Position = new Vector3(1.0f, 1.0f, 0), TextureUV = new Vector2(1.0f, 0.0f)},
            new Vertex() {Position = new Vector3(1.0f, -1.0f, 0), TextureUV = new Vector2(1.0f, 1.0f)},

            new Vertex() {Position = new Vector3(-1.0f, 1.0f, 0), TextureUV = new Vector2(0.0f, 0.0f)},
            new Vertex() {Position = new Vector3(1.0f, -1.0f, 0), TextureUV = new Vector2(1.0f, 1.0f)},
            new Vertex() {Position = new Vector3(-1.0f, -1.0f, 0), TextureUV = new Vector2(0.0f, 1.0f)},
        };

        /// <summary>
        /// Field order and types give the 20-byte layout that _inputElements describes, 12 bytes of
        /// position and then 8 of UV; reordering the fields would break that match.
        /// </summary>
        struct Vertex
        {
            public Vector3 Position;
            public Vector2 TextureUV;
        }

        /// <summary>
        /// Reads a texture owned elsewhere, opened by shared handle, so a frame can be sampled on
        /// this device without copying it. The native bounded reference follows the current image:
        /// it is initialised in the constructor, set to each new ExportedImage in UpdateTexture,
        /// and set to a null image in Dispose.
        /// </summary>
        public class TextureNoCopy : IDisposable
        {
            /// <summary>
            /// This object's own Device1 reference, obtained with QueryInterface.
            /// OpenSharedResource1 needs it, and Dispose releases it.
            /// </summary>
            readonly Device1 _device;
            Resource _sharedResource;

            IntPtr _sharedHandle;

            [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_init_bounded_ref", CallingConvention = CallingConvention.Cdecl)]
            static extern void InitBoundedRef(ref BoundedRef bounded_ref);

            [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_set_bounded_ref", CallingConvention = CallingConvention.Cdecl)]
            static extern void SetBoundedRef(ref BoundedRef bounded_ref, ref ExportedImage image);

            /// <summary>
            /// Same native entry point as the overload above, but it takes a raw pointer so Dispose
            /// can pass IntPtr.Zero instead of an image.
            /// </summary>
            [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_set_bounded_ref", CallingConvention = CallingConvention.Cdecl)]
            static extern void SetBoundedRef(ref BoundedRef bounded_ref, IntPtr image);

            /// <summary>
            /// Opaque native handle. Only the native functions read or write Internal, so it is
            /// always passed by ref.
            /// </summary>
            struct BoundedRef
            {
                IntPtr Internal;
            }
            BoundedRef _imageRef;

            public TextureNoCopy(VideoDevice device)
            {
                _device = device._device.QueryInterface<Device1>();
                _sharedHandle = IntPtr.Zero;

                InitBoundedRef(ref _imageRef);
            }

            /// <summary>
            /// Creates a new view on the shared texture for plane i. Plane 0 is read as one 8-bit
            /// channel (R8_UNorm) and any other index as two 8-bit channels (R8G8_UNorm), matching
            /// the luma and interleaved chroma planes of an NV12 texture. MipLevels -1 takes every
            /// mip from level 0 down. The caller must dispose each returned view, and UpdateTexture
            /// must have run first so that _sharedResource is set.
            /// </summary>
            public ShaderResourceView shaderResourceView(int i)
            {
                var shaderResourceViewDesc = new ShaderResourceViewDescription()
                    {
                        Format = i == 0 ? Format.R8_UNorm : Format.R8G8_UNorm,
                        Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D,
                        Texture2D = new ShaderResourceViewDescription.Texture2DResource()
                            {
                                MipLevels = -1,
                                MostDetailedMip = 0
                            }
                    };

                return new ShaderResourceView(_device, _sharedResource, shaderResourceViewDesc);
            }

            /// <summary>
            /// Swaps in the texture of a new frame. The previous shared resource is released before
            /// the new one opens, and the bounded reference is pointed at the new image before
            /// OpenSharedResource1 uses its handle. Views made earlier by shaderResourceView still
            /// refer to the old resource, so callers need new views after each update.
            /// </summary>
            public void UpdateTexture(ExportedImage image)
            {
                _sharedResource?.Dispose();
                _sharedHandle = image.D3dTexture;
                SetBoundedRef(ref _imageRef, ref image);

                _sharedResource = _device.OpenSharedResource1<Resource>(_sharedHandle);
            }

            bool _disposed;
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// A second call throws instead of being ignored. On disposal it releases the device
            /// reference and the open texture, then clears the native reference by passing a null
            /// image.
            /// </summary>
            protected void Dispose(bool disposing)
            {
                if (_disposed)
                {
                    throw new Exception("double dispose");
                }
                _disposed = true;

                if (disposing)
                {
                    _device.Dispose();
                    _sharedResource?.Dispose();
                    SetBoundedRef(ref _imageRef, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Single-channel texture that the CPU fills through Update; CreateTexture builds these for
        /// I420 planes. ShaderResourceView always reads it as R8_UNorm, so the description is
        /// expected to use that format, as CreateTexture's does.
        /// </summary>
        public class Texture : IDisposable
        {
            readonly Device _device;
            readonly Texture2D _texture2d;

            public Texture(Device device, Texture2DDescription desc)
            {
                // QueryInterface returns a separate reference to the same device, which Dispose
                // releases without affecting the caller's reference.
                _device = device.QueryInterface<Device>();
                _texture2d = new Texture2D(_device, desc);
            }

            /// <summary>
            /// True when this texture can't hold a frame of the given size, for example a 640x480
            /// texture asked about 1280x720, or any texture after Dispose; the caller should then
            /// make a new one. Testing _disposed first means Width and Height are never read after
            /// disposal.
            /// </summary>
            public bool NeedsUpdate(int width, int height)
            {
                return _disposed || Width != width || Height != height;
            }

            /// <summary>
            /// Builds a new view on every get, and the caller must dispose it.
            /// </summary>
            public ShaderResourceView ShaderResourceView
            {
                get
                {
                    var shaderResourceViewDesc = new ShaderResourceViewDescription()
                    {
                        Format = Format.R8_UNorm,
                        Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D,
                        Texture2D = new ShaderResourceViewDescription.Texture2DResource()
                        {
                            MipLevels = -1,
                            MostDetailedMip = 0
                        }
                    };

                    return new ShaderResourceView(_device, _texture2d, shaderResourceViewDesc);
                }
            }

            public int Width => _texture2d.Description.Width;

            public int Height => _texture2d.Description.Height;

            /// <summary>
            /// Copies into all of subresource 0 through the immediate context. The source row pitch
            /// must describe the CPU data layout, and the data must cover Width x Height bytes, one
            /// byte per R8 texel.
            /// </summary>
            public void Update(DataBox source)
            {
                _device.ImmediateContext.UpdateSubresource(source, _texture2d);
            }

            bool _disposed;
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// A second call throws. On disposal it releases this object's device reference and the
            /// texture.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (_disposed)
                {
                    throw new InvalidOperationException("double dispose");
                }
                _disposed = true;

                if (disposing)
                {
                    _device.Dispose();
                    _texture2d.Dispose();
                }
            }
        }

        /// <summary>
        /// Holds a compiled shader and the pipeline stage it was bound to. Each static factory
        /// binds its shader to the immediate context while creating it, so creating a shader also
        /// makes it current.
        /// </summary>
        public class Shader : IDisposable
        {
            readonly CommonShaderStage _stage;
            readonly PixelShader _pixelShader;

            /// <summary>
            /// Input signature blob; CreateVertexShader uses it to build an input layout that
            /// matches the vertex shader's inputs.
            /// </summary>
            public byte[] ShaderSignature { get; }

            public Shader(
                CommonShaderStage stage,
                byte[] signature,
                PixelShader ps = null)
            {
                _stage = stage;
                ShaderSignature = signature;
                _pixelShader = ps;
            }

            /// <summary>
            /// Rebinds the pixel shader held by ps. For a Shader made by VertexShader that field is
            /// null, so the call unbinds the pixel shader.
            /// </summary>
            public static void UsePixelShader(Device device, Shader ps)
            {
                device.ImmediateContext.PixelShader.Set(ps._pixelShader);
            }

            /// <summary>
            /// Creates the I420 pixel shader and makes it current. It also binds a sampler to slot
            /// 0 that clamps on every axis and uses linear minification with point magnification
            /// and point mip selection. Clamping stops edge texels from wrapping in from the
            /// opposite side. The sampler wrapper is bound first and then released when the using
            /// block ends.
            /// </summary>
            public static Shader PixelShader(Device device)
            {
                var samplerDesc = new SamplerStateDescription
                {
                    Filter = Filter.MinLinearMagMipPoint,
                    AddressU = TextureAddressMode.Clamp,
                    AddressV = TextureAddressMode.Clamp,
                    AddressW = TextureAddressMode.Clamp,
                    MaximumLod = float.MaxValue,
                };

                var ps = new PixelShader(device, pixelShaderByteCode);
                device.ImmediateContext.PixelShader.Set(ps);

                using (var samplerState = new SamplerState(device, samplerDesc))
                {
                    device.ImmediateContext.PixelShader.SetSampler(0, samplerState);
                    return new Shader(device.ImmediateContext.PixelShader, pixelShaderSignature, ps);
                }
            }

            /// <summary>
            /// Same steps as PixelShader but with the NV12 bytecode and signature; the sampler
            /// settings are identical, so both formats are filtered alike.
            /// </summary>
            public static Shader NV12PixelShader(Device device)
            {
                var samplerDesc = new SamplerStateDescription
                {
                    Filter = Filter.MinLinearMagMipPoint,
                    AddressU = TextureAddressMode.Clamp,
                    AddressV = TextureAddressMode.Clamp,
                    AddressW = TextureAddressMode.Clamp,
                    MaximumLod = float.MaxValue,
                };

                var ps = new PixelShader(device, NV12pixelShaderByteCode);
                device.ImmediateContext.PixelShader.Set(ps);

                using (var samplerState = new SamplerState(device, samplerDesc))
                {
                    device.ImmediateContext.PixelShader.SetSampler(0, samplerState);
                    return new Shader(device.ImmediateContext.PixelShader, NV12pixelShaderSignature, ps);
                }
            }

            /// <summary>
            /// Binds the vertex shader and then releases its wrapper, so the returned Shader keeps
            /// only the stage and signature and holds no shader object of its own.
            /// </summary>
            public static Shader VertexShader(Device device)
            {
                using (var vs = new VertexShader(device, vertexShaderByteCode))
                {
                    device.ImmediateContext.VertexShader.Set(vs);
                    return new Shader(device.ImmediateContext.VertexShader, vertexShaderSignature);
                }
            }

            /// <summary>
            /// Binds view to the given slot of the stage captured at creation; slot numbers must
            /// match the texture registers the shader reads.
            /// </summary>
            public void SetResource(int slot, ShaderResourceView view)
            {
                _stage.SetShaderResource(slot, view);
            }

            bool _disposed;
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// A second call throws. On disposal it releases the pixel shader, if there is one, and
            /// then the stored stage object.
            /// </summary>
            protected void Dispose(bool disposing)
            {
                if (_disposed)
                {
                    throw new Exception("double dispose");
                }
                _disposed = true;

                if (disposing)
                {
                    _pixelShader?.Dispose();
                    _stage.Dispose();
                }
            }

            #region Shaders

            /// <summary>
            /// Compiled shader blobs stored as base64 and decoded once, when the class is first
            /// initialised.
            /// </summary>
            static readonly byte[] pixelShaderByteCode = Convert.FromBase64String(
                "RFhCQ1Hzi5DxYnA/Vs7DDLMU8scBAAAAyAUAAAYAAAA4AAAAsAEAANADAABMBAAAPAUAAJQFAABBb245cAEAAHABAAAAAv//QAEAADAAAAAAADAAAAAwAAAAMAADACQAAAAwAAAAAAABAAEAAgACAAAC//9RAAAFAAAPoHOAgL30/ZQ/AAAAv7pJzD9RAAAFAQAPoDm0yD7FIFA/hxYBQAAAgD8fAAACAAAAgAAAA7AfAAACAAAAkAAID6AfAAACAAAAkAEID6AfAAACAAAAkAIID6BCAAADAAAPgAAA5LABCOSgQgAAAwEAD4AAAOSwAAjkoEIAAAMCAA+AAADksAII5KACAAADAAABgAAAAIAAAKqgAgAAAwAAAoABAACAAAAAoAUAAAMAAAKAAABVgAAAVaAEAAAEAAAEgAAAAIABAAChAABVgAQAAAQBABSAAAAAgAEAqqAAAFWAAgAAAwAAAYACAACAAACqoAQAAAQBABKAAAAAgAEAVaEAAKqABAAABAEAEYAAAACAAAD/oAAAVYABAAACAQAIgAEA/6ABAAACAAgPgAEA5ID//wAAU0hEUhgCAABAAAAAhgAAAFoAAAMAYBAAAAAAAFgYAAQAcBAAAAAAAFVVAABYGAAEAHAQAAEAAABVVQAAWBgABABwEAACAAAAVVUAAGIQAAMyEBAAAQAAAGUAAAPyIBAAAAAAAGgAAAICAAAARQAACfIAEAAAAAAARhAQAAEAAABGfhAAAQAAAABgEAAAAAAAAAAABxIAEAAAAAAACgAQAAAAAAABQAAAAAAAvzgAAAoyABAAAAAAAAYAEAAAAAAAAkAAADm0yD6HFgFAAAAAAAAAAABFAAAJ8gAQAAEAAABGEBAAAQAAAEZ+EAAAAAAAAGAQAAAAAAAAAAAHQgAQAAAAAAAKABAAAQAAAAFAAABzgIC9MgAAChIAEAAAAAAAKgAQAAAAAAABQAAA9P2UPwoAEIBBAAAAAAAAADIgAAlCIBAAAAAAACoAEAAAAAAAAUAAAPT9lD8aABAAAAAAAEUAAAnyABAAAQAAAEYQEAABAAAARn4QAAIAAAAAYBAAAAAAAAAAAAciABAAAAAAAAoAEAABAAAAAUAAAAAAAL8yIAAKIiAQAAAAAAAaABCAQQAAAAAAAAABQAAAxSBQPwoAEAAAAAAAOAAABxIAEAAAAAAAGgAQAAAAAAABQAAAuknMPzIgAAkSIBAAAAAAACoAEAAAAAAAAUAAAPT9lD8KABAAAAAAADYAAAWCIBAAAAAAAAFAAAAAAIA/PgAAAVNUQVR0AAAADgAAAAIAAAAAAAAAAgAAAAkAAAAAAAAAAAAAAAEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADAAAAAAAAAAAAAAAAAAAAAAAAAAEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAABSREVG6AAAAAAAAAAAAAAABAAAABwAAAAABP//AAEAAL8AAACcAAAAAwAAAAAAAAAAAAAAAAAAAAAAAAABAAAAAQAAAKQAAAACAAAABQAAAAQAAAD/////AAAAAAEAAAANAAAArQAAAAIAAAAFAAAABAAAAP////8BAAAAAQAAAA0AAAC2AAAAAgAAAAUAAAAEAAAA/////wIAAAABAAAADQAAAFNhbXBsZXIAWVRleHR1cmUAVVRleHR1cmUAVlRleHR1cmUATWljcm9zb2Z0IChSKSBITFNMIFNoYWRlciBDb21waWxlciAxMC4xAKtJU0dOUAAAAAIAAAAIAAAAOAAAAAAAAAABAAAAAwAAAAAAAAAPAAAARAAAAAAAAAAAAAAAAwAAAAEAAAADAwAAU1ZfUE9TSVRJT04AVEVYQ09PUkQAq6urT1NHTiwAAAABAAAACAAAACAAAAAAAAAAAAAAAAMAAAAAAAAADwAAAFNWX1RBUkdFVACrqw==");

            static readonly byte[] pixelShaderSignature = Convert.FromBase64String(
                "RFhCQy0QKXFR/MjbpKgiq+Osub4BAAAAfAAAAAEAAAAkAAAASVNHTlAAAAACAAAACAAAADgAAAAAAAAAAQAAAAMAAAAAAAAADwAAAEQAAAAAAAAAAAAAAAMAAAABAAAAAwMAAFNWX1BPU0lUSU9OAFRFWENPT1JEAKurqw==");

            static readonly byte[] NV12pixelShaderByteCode = Convert.FromBase64String(
                "RFhCQ+eXUV/9p8ZAwHUWNzTeDDgBAAAA+AQAAAYAAAA4AAAAgAEAACgDAACkAwAAbAQAAMQEAABBb245QAEAAEABAAAAAv//FAEAACwAAAAAACwAAAAsAAAALAACACQAAAAsAAAAAAABAAEAAAL//1EAAAUAAA+gc4CAvfT9lD8AAAC/uknMP1EAAAUBAA+gObTIPsUgUD+HFgFAAACAPx8AAAIAAACAAAADsB8AAAIAAACQAAgPoB8AAAIAAACQAQgPoEIAAAMAAA+AAADksAAI5KBCAAADAQAPgAAA5LABCOSgAQAAAgIACIABAP+gAgAAAwAAAYAAAACAAAAAoAUAAAMAAAGAAAAAgAAAVaACAAADAAAGgAEA0oAAAKqgBAAABAAACIAAAFWAAQAAoQAAAIAEAAAEAgAUgAAAVYABAKqgAAAAgAQAAAQCABGAAACqgAAA/6AAAACABAAABAIAEoAAAKqAAQBVoQAA/4ABAAACAAgPgAIA5ID//wAAU0hEUqABAABAAAAAaAAAAFoAAAMAYBAAAAAAAFgYAAQAcBAAAAAAAFVVAABYGAAEAHAQAAEAAABVVQAAYhAAAzIQEAABAAAAZQAAA/IgEAAAAAAAaAAAAgIAAABFAAAJ8gAQAAAAAABGEBAAAQAAAEZ+EAAAAAAAAGAQAAAAAAAAAAAHEgAQAAAAAAAKABAAAAAAAAFAAABzgIC9RQAACfIAEAABAAAARhAQAAEAAABGfhAAAQAAAABgEAAAAAAAAAAACvIAEAABAAAAFgEQAAEAAAACQAAAAAAAvwAAAL8AAAC/AAAAvzgAAAriABAAAAAAAAYNEAABAAAAAkAAAAAAAAC6Scw/ObTIPocWAUAyAAAKQgAQAAAAAAAKABAAAAAAAAFAAAD0/ZQ/KgAQgEEAAAAAAAAAMiAADFIgEAAAAAAABgAQAAAAAAACQAAA9P2UPwAAAAD0/ZQ/AAAAAFYHEAAAAAAAMiAACiIgEAAAAAAAKgAQgEEAAAABAAAAAUAAAMUgUD8qABAAAAAAADYAAAWCIBAAAAAAAAFAAAAAAIA/PgAAAVNUQVR0AAAACgAAAAIAAAAAAAAAAgAAAAYAAAAAAAAAAAAAAAEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACAAAAAAAAAAAAAAAAAAAAAAAAAAEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAABSREVGwAAAAAAAAAAAAAAAAwAAABwAAAAABP//AAEAAJYAAAB8AAAAAwAAAAAAAAAAAAAAAAAAAAAAAAABAAAAAQAAAIQAAAACAAAABQAAAAQAAAD/////AAAAAAEAAAANAAAAjQAAAAIAAAAFAAAABAAAAP////8BAAAAAQAAAA0AAABTYW1wbGVyAFlUZXh0dXJlAFVUZXh0dXJlAE1pY3Jvc29mdCAoUikgSExTTCBTaGFkZXIgQ29tcGlsZXIgMTAuMQCrq0lTR05QAAAAAgAAAAgAAAA4AAAAAAAAAAEAAAADAAAAAAAAAA8AAABEAAAAAAAAAAAAAAADAAAAAQAAAAMDAABTVl9QT1NJVElPTgBURVhDT09SRACrq6tPU0dOLAAAAAEAAAAIAAAAIAAAAAAAAAAAAAAAAwAAAAAAAAAPAAAAU1ZfVEFSR0VUAKur");

            static readonly byte[] NV12pixelShaderSignature = Convert.FromBase64String(
                "RFhCQy0QKXFR/MjbpKgiq+Osub4BAAAAfAAAAAEAAAAkAAAASVNHTlAAAAACAAAACAAAADgAAAAAAAAAAQAAAAMAAAAAAAAADwAAAEQAAAAAAAAAAAAAAAMAAAABAAAAAwMAAFNWX1BPU0lUSU9OAFRFWENPT1JEAKurqw==");

            static readonly byte[] vertexShaderByteCode = Convert.FromBase64String(
                "RFhCQ1CrXAQVbcq0t2iaszgzeaQBAAAAyAIAAAYAAAA4AAAA0AAAAFQBAADQAQAAHAIAAHACAABBb245kAAAAJAAAAAAAv7/aAAAACgAAAAAACQAAAAkAAAAJAAAACQAAQAkAAAAAAAAAv7/UQAABQEAD6AAAIA/AAAAAAAAAAAAAAAAHwAAAgUAAIAAAA+QHwAAAgUAAYABAA+QAgAAAwAAA8AAAOSQAADkoAQAAAQAAAzAAACqkAEARKABABSgAQAAAgAAA+ABAOSQ//8AAFNIRFJ8AAAAQAABAB8AAABfAAADchAQAAAAAABfAAADMhAQAAEAAABnAAAE8iAQAAAAAAABAAAAZQAAAzIgEAABAAAANgAABXIgEAAAAAAARhIQAAAAAAA2AAAFgiAQAAAAAAABQAAAAACAPzYAAAUyIBAAAQAAAEYQEAABAAAAPgAAAVNUQVR0AAAABAAAAAAAAAAAAAAABAAAAAAAAAAAAAAAAAAAAAEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAMAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAABSREVGRAAAAAAAAAAAAAAAAAAAABwAAAAABP7/AAEAABwAAABNaWNyb3NvZnQgKFIpIEhMU0wgU2hhZGVyIENvbXBpbGVyIDEwLjEASVNHTkwAAAACAAAACAAAADgAAAAAAAAAAAAAAAMAAAAAAAAADwcAAEEAAAAAAAAAAAAAAAMAAAABAAAAAwMAAFBPU0lUSU9OAFRFWENPT1JEAKurT1NHTlAAAAACAAAACAAAADgAAAAAAAAAAQAAAAMAAAAAAAAADwAAAEQAAAAAAAAAAAAAAAMAAAABAAAAAwwAAFNWX1BPU0lUSU9OAFRFWENPT1JEAKurqw==");

            static readonly byte[] vertexShaderSignature = Convert.FromBase64String(
                "RFhCQ8KoKh01TeRsP0uvTcUsASoBAAAAeAAAAAEAAAAkAAAASVNHTkwAAAACAAAACAAAADgAAAAAAAAAAAAAAAMAAAAAAAAADwcAAEEAAAAAAAAAAAAAAAMAAAABAAAAAwMAAFBPU0lUSU9OAFRFWENPT1JEAKur");

            #endregion
        }

        /// <summary>
        /// The constructor sets the rasterizer viewport to cover width x height pixels from the
        /// top-left corner; afterwards the object only reports that size.
        /// </summary>
        public class Viewport
        {
            private SharpDX.Viewport _vp;

            public Viewport(Device device, int width, int height)
            {
                _vp = new SharpDX.Viewport(0, 0, width, height);
                device.ImmediateContext.Rasterizer.SetViewport(_vp);
            }

            public int Width => _vp.Width;
            public int Height => _vp.Height;
        }

        /// <summary>
        /// Starts true and is recomputed whenever FavouredAdapter changes. It becomes false when no
        /// adapter was found or the adapter is blacklisted.
        /// </summary>
        public static bool BelieveFrontBufferAvailability { get; private set; } = true;

        /// <summary>
        /// Matching goes through Blacklisted, which compares VendorId and DeviceId field by field.
        /// AdapterId defines no equality of its own, so HashSet.Contains would not match a newly
        /// built instance.
        /// </summary>
        private static readonly HashSet<AdapterId> _blacklisted = new HashSet<AdapterId>()
        {
            new AdapterId() { VendorId = 0x1414, DeviceId = 0x008C }, // Microsoft Basic Render Driver - 1920x1200 desktop issue
        };

        /// <summary>
        /// When set, the next read of FavouredAdapter rescans. It starts true so the first read
        /// scans, and CheckRecreate sets it again after device removal.
        /// </summary>
        static bool _shouldEnumerateAdapters = true;

        /// <summary>
        /// Picks the first adapter in DXGI enumeration order that is not blacklisted, logging every
        /// adapter it sees. Every adapter not chosen is disposed inside the loop, so only the
        /// result outlives the factory. Example: with adapter 0 blacklisted, adapter 0 is logged
        /// and disposed, adapter 1 becomes the result, and adapter 2, if present, is disposed.
        /// Returns null when no adapter qualifies.
        /// </summary>
        static Adapter1 FindBestAdapter()
        {
            using (var factory = new Factory1())
            {
                var adapters = factory.Adapters1;
                Adapter1 result = null;
                string resultMessage = null;
                for (int i = 0; i < adapters.Length; ++i)
                {
                    Adapter1 a = adapters[i];
                    var ad = a.Description1;

                    Log.Debug($"D3D adapter {i}: {ad.Description} [{ad.Flags}] (0x{ad.VendorId:x}/0x{ad.DeviceId:x}/0x{ad.Luid:x})");
                    if (result == null && Blacklisted(a) == false)
                    {
                        resultMessage = $"Using adapter {i} (0x{ad.Luid:x})";
                        result?.Dispose();
                        result = a;
                    }

                    // Disposes every adapter except the one kept, including all later ones once a
                    // result has been chosen.
                    if (result != a)
                    {
                        a.Dispose();
                    }
                }

                if (resultMessage != null)
                {
                    Log.Debug(resultMessage);
                }
                
                return result;
            }
        }

        /// <summary>
        /// Linear scan of the list, comparing both IDs against the adapter description.
        /// </summary>
        static bool Blacklisted(Adapter1 a)
        {
            foreach (var item in _blacklisted)
            {
                if (a.Description1.VendorId == item.VendorId && 
                    a.Description1.DeviceId == item.DeviceId)
                {
                    return true;
                }
            }

            return false;
        }

        class AdapterId
        {
            public int VendorId;
            public int DeviceId;
        }

        /// <summary>
        /// Cached adapter shared by all instances; the FavouredAdapter setter owns it and disposes
        /// the previous value.
        /// </summary>
        static Adapter1 _favouredAdapter;
        
        /// <summary>
        /// The getter rescans lazily on the first read after _shouldEnumerateAdapters is set, then
        /// clears the flag so later reads reuse the cached adapter.
        /// </summary>
        static Adapter1 FavouredAdapter
        {
            get
            {
                if (_shouldEnumerateAdapters)
                {
                    FavouredAdapter = FindBestAdapter();
                    _shouldEnumerateAdapters = false;
                }
                return _favouredAdapter;
            }
            // Assigning the current adapter again does nothing, so it is not disposed while still
            // in use. Any other value disposes the old adapter, replaces it and refreshes
            // BelieveFrontBufferAvailability.
            set
            {
                if (_favouredAdapter == value)
                {
                    return;
                }

                _favouredAdapter?.Dispose();
                _favouredAdapter = value;
                BelieveFrontBufferAvailability = value != null && !Blacklisted(value);
            }
        }

        /// <summary>
        /// Polls the device for removal. If it was removed, this marks adapters for rescan so the
        /// next FavouredAdapter read chooses again, invokes Recreate with null because no exception
        /// was caught, and returns true.
        /// </summary>
        public bool CheckRecreate()
        {
            if (!_device.DeviceRemovedReason.Success)
            {
                Log.Debug("Device was removed - allowing adapter rescan");
                _shouldEnumerateAdapters = true;

                Recreate?.Invoke(null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when the device needs rebuilding. It receives the caught exception, or null when
        /// CheckRecreate found the removal.
        /// </summary>
        public Action<SharpDXException> Recreate;

        Device _device;
        /// <summary>
        /// Shared handle of the surface currently bound as render target; Render compares against
        /// it to skip rebinding.
        /// </summary>
        IntPtr _renderSurface;

        Shader _i420Shader, _nv12Shader;

        bool _disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call throws. On disposal it releases the device and both pixel shaders.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                throw new Exception("double dispose");
            }
            _disposed = true;

            if (disposing)
            {
                _device?.Dispose();

                _i420Shader?.Dispose();
                _nv12Shader?.Dispose();
            }
        }

        /// <summary>
        /// Makes an 8-bit single-channel texture with one mip and default usage, so Update can fill
        /// it and shaders can read it. On a SharpDXException it reports through
        /// HandleSharpDXException and returns null, so callers must check for null.
        /// </summary>
        public Texture CreateTexture(
            int width,
            int height)
        {
            var texture2dDesc = new Texture2DDescription
            {
                ArraySize = 1,
                BindFlags = BindFlags.ShaderResource,
                Width = width,
                Height = height,
                MipLevels = 1,
                CpuAccessFlags = CpuAccessFlags.None,
                Format = Format.R8_UNorm,
                OptionFlags = ResourceOptionFlags.None,
                SampleDescription = new SampleDescription(1, 0),
                Usage = ResourceUsage.Default
            };

            try
            {
                return new Texture(_device, texture2dDesc);
            }
            catch (SharpDXException e)
            {
                HandleSharpDXException(e);
            }

            return null;
        }

        /// <summary>
        /// Both factories make their shader current, so after this call the NV12 shader stays bound
        /// until UsePixelShader picks one.
        /// </summary>
        public void CreatePixelShaders()
        {
            _i420Shader = Shader.PixelShader(_device);
            _nv12Shader = Shader.NV12PixelShader(_device);
        }

        /// <summary>
        /// Types other than I420 and D3D_NV12 leave the current pixel shader unchanged.
        /// </summary>
        public void UsePixelShader(ImageType type)
        {
            switch (type)
            {
                case ImageType.I420:
                    Shader.UsePixelShader(_device, _i420Shader);
                    break;

                case ImageType.D3D_NV12:
                    Shader.UsePixelShader(_device, _nv12Shader);
                    break;
            }
        }

        /// <summary>
        /// Types other than I420 and D3D_NV12 bind nothing.
        /// </summary>
        public void SetShaderResource(ImageType type, int slot, ShaderResourceView view)
        {
            switch (type)
            {
                case ImageType.I420:
                    _i420Shader.SetResource(slot, view);
                    break;

                case ImageType.D3D_NV12:
                    _nv12Shader.SetResource(slot, view);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Binds the vertex shader and an input layout built from its signature and _inputElements;
        /// creating the layout fails if the two disagree. The layout wrapper is released once it is
        /// set on the input assembler.
        /// </summary>
        public Shader CreateVertexShader()
        {
            var ret = Shader.VertexShader(_device);

            using (var layout = new InputLayout(_device, ret.ShaderSignature, _inputElements))
            {
                _device.ImmediateContext.InputAssembler.InputLayout = layout;
                return ret;
            }
        }

        public Viewport CreateViewport(int width, int height)
        {
            return new Viewport(_device, width, height);
        }

        /// <summary>
        /// Both branches ask for a rebuild and differ only in logging. Device removed or reset is
        /// logged as a warning with the device's removal reason code; any other error is logged as
        /// an error with the full exception.
        /// </summary>
        void HandleSharpDXException(SharpDXException e)
        {
            if (e.ResultCode == (int) SharpDX.DXGI.ResultCode.DeviceRemoved
                || e.ResultCode == (int) SharpDX.DXGI.ResultCode.DeviceReset)

            {
                Log.Warning($"Graphics device removed: 0x{_device.DeviceRemovedReason.Code:X}");
                Recreate?.Invoke(e);
            }
            else
            {
                Log.Error($"Unknown graphics error, will try to recreate device: {e}");
                Recreate?.Invoke(e);
            }
        }

        /// <summary>
        /// Draws a frame into the surface behind handle. The render target is rebuilt only when the
        /// caller flags a new surface or the surface's shared handle differs from the last one
        /// bound. If binding fails, the error is reported and nothing is drawn. Flush then submits
        /// the queued draw to the GPU at once.
        /// </summary>
        public void Render(IntPtr handle, bool isNewSurface)
        {
            using (var comObject = new ComObject(handle))
            using (var resource = comObject.QueryInterface<SharpDX.DXGI.Resource>())
            {
                if (resource == null)
                {
                    return;
                }

                if (isNewSurface || resource.SharedHandle != _renderSurface)
                {
                    try
                    {
                        InitRenderTarget(resource);
                    }
                    catch (SharpDXException e)
                    {
                        HandleSharpDXException(e);
                        return;
                    }
                    // Recorded only after a successful bind, so a failed bind leaves the old value
                    // and the next call tries again.
                    _renderSurface = resource.SharedHandle;
                }

                // Draws six vertices as two triangles, using the shaders, layout, viewport and
                // resources already bound on the context.
                _device.ImmediateContext.Draw(_quadVertices.Count(), 0);
                _device.ImmediateContext.Flush();
            }

        }

        /// <summary>
        /// Sets up the device by calling InitDevice.
        /// </summary>
        public void Init()
        {
            InitDevice();
        }

        /// <summary>
        /// Opens the shared surface on this device and binds a render target view on it. Targets
        /// are reset first so the old view is unbound before the new one is set. The resource and
        /// view wrappers are released after binding.
        /// </summary>
        void InitRenderTarget(SharpDX.DXGI.Resource dxgiResource)
        {
            using (var renderTarget = _device.OpenSharedResource<Resource>(dxgiResource.SharedHandle))
            using (var view = new RenderTargetView(_device, renderTarget))
            {
                _device.ImmediateContext.OutputMerger.ResetTargets();
                _device.ImmediateContext.OutputMerger.SetRenderTargets(view);

            }
        }

    }
}
