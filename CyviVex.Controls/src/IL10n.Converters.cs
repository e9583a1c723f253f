/*
 * Maps an ExifOrientation value to a WPF transform so that a bound element can be laid out
 * upright. The mirrored cases use a MatrixTransform and the plain rotations use a RotateTransform.
 */
using System;
using System.Windows.Media;

namespace CyviVex.Controls
{
    public class ExifOrientationToLayoutTransformConverter : BaseConverter
    {
        public override object Convert(object value,
                                       Type targetType,
                                       object parameter,
                                       System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed ExifOrientation, because the unboxing cast throws for
            // anything else. Enum values not listed fall through to the identity transform.
            switch((ExifOrientation)value)
            {                
                case ExifOrientation.FlipHorizontal:
                    return new MatrixTransform(-1,0, 0,1, 0,0);
                case ExifOrientation.Rotate180:
                    return new RotateTransform(180);
                case ExifOrientation.FlipVertical:
                    return new MatrixTransform(1,0, 0,-1, 0,0);
                case ExifOrientation.Transpose:
                    // The matrix (0,1,1,0) swaps x and y, which mirrors the element across its
                    // main diagonal.
                    return new MatrixTransform(0,1, 1,0, 0,0);
                case ExifOrientation.Rotate90: 
                    return new RotateTransform(90);
                case ExifOrientation.Transverse:
                    return new MatrixTransform(0,-1, -1,0, 0,0);                               
                case ExifOrientation.Rotate270:
                    return new RotateTransform(270);
                case ExifOrientation.Default:
                default:
                    return Transform.Identity;
            }
        }
    }
}
