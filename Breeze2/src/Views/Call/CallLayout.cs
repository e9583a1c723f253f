/*
 * Declares a layout contract that recomputes positions, plus picture-in-picture anchor corners,
 * states and stream placements.
 */
namespace Breeze2.Views.Call
{
	internal interface ICallLayout
	{
		void UpdatePositions();
	}

	internal enum PipAnchors
	{
		BottomRight,
		TopRight,
		TopLeft,
		BottomLeft,
	}

	internal enum PipState
	{
		Static,
		Dragging,
		Animating,
	}

	internal enum StreamPosition
	{
		Main,
		Pip,
		CloudPos,
		InsideOfVideo,
	}
}
