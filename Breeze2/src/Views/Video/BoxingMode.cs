/*
 * Video boxing choices: none, windowing or crop.
 */
namespace Breeze2.Views.Video
{
	public enum BoxingMode
	{
		None,
		Windowing,
		Crop,
	}
}
