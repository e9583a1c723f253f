using System.Windows;
using System.Windows.Media.Animation;

namespace Breeze2 {
	//this easing function starts quickly and proceeds to decelerate
	public class MyQuadEase : EasingFunctionBase {
		protected override Freezable CreateInstanceCore() {
			return new MyQuadEase();
		}

		/// <summary>
		/// F(1) = 4, so scaling by 1/F(1) maps 0..1 onto 0..1. For example, t = 0.5 gives (0.75 +
		/// 0.5) / 4 = 0.3125.
		/// </summary>
		double F(double t) {
			return 3 * t * t + 1 * t;
		}

		protected override double EaseInCore(double normalizedTime) {
			double t = normalizedTime;
			double eased = F(t) * (1 / F(1));
			return eased;
		}
	}
}
