/*
 * Holds a coordinate that is either already in device pixels or in WPF device-independent units,
 * and converts it to pixels at a given DPI when asked.
 */
namespace Breeze2.Support
{
    public class DpiCoord
    {
        private readonly Mode _mode;
        private readonly double _v;

        private DpiCoord(Mode m, double v)
        {
            _mode = m;
            _v = v;
        }

        public static DpiCoord Absolute(double v)
        {
            return new DpiCoord(Mode.Absolute, v);
        }

        public static DpiCoord Dips(double v)
        {
            return new DpiCoord(Mode.Dips, v);
        }

        /// <summary>
        /// Dips values are scaled up from 96 DPI, so Dips(10) at 144 DPI gives 15; Absolute values
        /// ignore dpi.
        /// </summary>
        public double ToAbsolute(double dpi)
        {
            switch (_mode)
            {
                case Mode.Dips:
                    return DpiHelper.DipsToPixel(dpi, _v);

                case Mode.Absolute:
                    return _v;
            }
            return _v;
        }
    }
}
