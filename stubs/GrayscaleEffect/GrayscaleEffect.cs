// Stand-in for the GrayscaleEffect library, which no reachable registry serves; written from the
// video library's calls: an effect with a parameterless constructor that greys what it is applied
// to. There is no shader compiler here, so its pixel shader is assembled by hand below.
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace GrayscaleEffect
{
    /// <summary>
    /// Replaces the colour of every pixel with its luminance and keeps its alpha.
    /// </summary>
    public class GrayscaleEffect : ShaderEffect
    {
        /// <summary>
        /// Sampler s0; its default is the element that the effect is applied to.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(GrayscaleEffect), 0);

        /// <summary>
        /// ps_2_0 bytecode, one 32-bit token each: an instruction token (opcode in the low 16 bits,
        /// count of the tokens that follow in bits 24-27), then its register tokens (register type
        /// in bits 28-30 and 11-12, write mask in bits 16-19 of a destination, swizzle in bits 16-23
        /// of a source, register number in the low bits).
        /// </summary>
        private static readonly uint[] ShaderTokens =
        {
            0xFFFF0200,                                                     // ps_2_0
            0x05000051, 0xA00F0000, 0x3E991687, 0x3F1645A2, 0x3DE978D5, 0,  // def c0, 0.299, 0.587, 0.114, 0
            0x0200001F, 0x80000000, 0xB0030000,                             // dcl t0.xy
            0x0200001F, 0x90000000, 0xA00F0800,                             // dcl_2d s0
            0x03000042, 0x800F0000, 0xB0E40000, 0xA0E40800,                 // texld r0, t0, s0
            0x03000008, 0x80010001, 0x80E40000, 0xA0E40000,                 // dp3 r1.x, r0, c0
            0x02000001, 0x80070000, 0x80000001,                             // mov r0.xyz, r1.x
            0x02000001, 0x800F0800, 0x80E40000,                             // mov oC0, r0
            0x0000FFFF                                                      // end
        };

        public GrayscaleEffect()
        {
            var bytes = new byte[ShaderTokens.Length * sizeof(uint)];
            Buffer.BlockCopy(ShaderTokens, 0, bytes, 0, bytes.Length);
            var shader = new PixelShader();
            shader.SetStreamSource(new MemoryStream(bytes));
            PixelShader = shader;
            UpdateShaderValue(InputProperty);
        }
    }
}
