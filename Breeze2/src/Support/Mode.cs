/*
 * Three modes: Absolute, Dips and Wpf; Absolute is the zero default.
 */
namespace Breeze2.Support {
    public enum Mode {
		Absolute,
		Dips,
		Wpf
	};
}
