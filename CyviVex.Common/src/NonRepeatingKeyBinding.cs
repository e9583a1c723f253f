/*
 * Supplies a KeyBinding whose gesture ignores auto-repeat, so holding the keys down fires the
 * bound command once rather than repeatedly.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace CyviVex.Common
{
#pragma warning disable CS1591
    /// <summary>
    /// Copies key, modifiers and display string from the wrapped gesture and adds one extra
    /// condition to matching.
    /// </summary>
    internal class NonRepeatingKeyGesture : KeyGesture
    {
	    public NonRepeatingKeyGesture( KeyGesture wrappedGesture ) : base( wrappedGesture.Key, wrappedGesture.Modifiers, wrappedGesture.DisplayString ) {}

	    static bool KeyIsNotRepeated( InputEventArgs inputArgs )
	    {
		    var keyArgs = inputArgs as KeyEventArgs;
		    // Non-keyboard input and repeated key-down events both fail this test.
		    return ( keyArgs != null && !keyArgs.IsRepeat );
	    }

	    public override bool Matches( object targetElement, InputEventArgs inputEventArgs )
	    {
		    return base.Matches( targetElement, inputEventArgs ) && KeyIsNotRepeated( inputEventArgs );
	    }
    }
#pragma warning restore CS1591

    public class NonRepeatingKeyBinding : KeyBinding
	{
		/// <summary>
		/// The converter turns XAML strings into a KeyGesture, which the setter then wraps.
		/// </summary>
		[TypeConverter( typeof ( KeyGestureConverter ) )]
		public override InputGesture Gesture
		{
			get
			{
				return base.Gesture;
			}
			set
			{
				base.Gesture = value == null ? null : new NonRepeatingKeyGesture( value as KeyGesture ); // as KeyBinding.GestureProperty's data type is InputGesture, we don't have access to the KeyGestureConverter data convertors.
			}
		}
	}
}
