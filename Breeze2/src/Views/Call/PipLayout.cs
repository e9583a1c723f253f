/*
 * Computes where one or two picture-in-picture tiles sit on the video canvas and lets the user
 * drag them to another corner. Corner placement comes from PipsPosition, CanvasSize and the
 * toolbar flag; while dragging, a clamped custom anchor replaces it. Callers use StartMove, then
 * MoveTo, then EndMove. EndMove picks the nearest corner and animates each button there. Each
 * finished storyboard returns an animating layout to Static and calls the owning ICallLayout's
 * UpdatePositions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using CyviVex.Controls;
using CyviVex.Controls.Buttons;

namespace Breeze2.Views.Call
{
    /// <summary>
    /// A snapshot of the chosen corner and the height the tiles occupy from the top. PositionInfo
    /// builds a fresh one on each read.
    /// </summary>
    internal class PipPositionInfo
    {
        public PipAnchors Corner;
        public double SafeDistanceFromTop;
    }

    class PipLayout
    {
        public static readonly Size PipSize = new Size(200, 113);

        private const double EdgeMargin = 12;
        private const double BetweenPipMargin = 8;
        private const double MinMoveDistance = 5;
        private const double ToolbarHeight = 80;

        public bool VideoPip;
        public bool SelfViewPip;
        public bool ContentPip;

        public Size CanvasSize;
        public PipAnchors PipsPosition;
        public bool LeaveSpaceForToolbar;

        public bool AtTop => PipsPosition == PipAnchors.TopLeft || PipsPosition == PipAnchors.TopRight;
        public bool OnLeft => PipsPosition == PipAnchors.TopLeft || PipsPosition == PipAnchors.BottomLeft;
        public bool BothPips => NumPips == 2;

        /// <summary>
        /// Capped at two, so with all three flags set only two tile slots are laid out.
        /// </summary>
        private int NumPips => Math.Min(2, (VideoPip ? 1 : 0) + (ContentPip ? 1 : 0) + (SelfViewPip ? 1 : 0));

        private PipState _state;
        private Point _customAnchorPoint;
        private Point _anchorPointBeforeMove;
        private readonly ICallLayout _callLayout;

        /// <summary>
        /// Zero unless the tiles are at a top corner. There, one tile takes 12 + 113 = 125 and two
        /// take 125 + 8 + 113 = 246; the toolbar offset is not included.
        /// </summary>
        private double SafeDistanceFromTop
        {
            get
            {
                if (!AtTop) return 0;

                double d = 0;
                if (NumPips > 0) d += EdgeMargin + PipSize.Height;
                if (NumPips > 1) d += BetweenPipMargin + PipSize.Height;
                return d;
            }
        }

        public PipPositionInfo PositionInfo => new PipPositionInfo { Corner = PipsPosition, SafeDistanceFromTop = SafeDistanceFromTop };

        /// <summary>
        /// Top-left of the upper tile slot. At a bottom corner, room for two tiles is always
        /// reserved; for example, on a 1280x720 canvas at BottomRight the anchor is (1280-12-200,
        /// 720-12-8-226) = (1068, 474).
        /// </summary>
        public Point AnchorPoint
        {
            get
            {
                if (_state == PipState.Dragging)
                {
                    return CustomAnchorPoint;
                }
                var toolbarAdjust = LeaveSpaceForToolbar ? ToolbarHeight : 0;

                return new Point(
                    OnLeft   ?  EdgeMargin   :  CanvasSize.Width -  EdgeMargin - PipSize.Width,
                    AtTop    ?  EdgeMargin + toolbarAdjust  :  CanvasSize.Height -  EdgeMargin - BetweenPipMargin - PipSize.Height*2
                );
            }
        }

        public bool IsMoving => _state == PipState.Dragging;

        /// <summary>
        /// Clamps x to [12, width-212] and clamps y to the band where both slots fit. With a single
        /// tile at the top, yMax grows by 121 so the tile can reach the bottom edge. With a single
        /// tile at the bottom, yMin shrinks by 121, because only the lower slot is shown. On a
        /// canvas too small for the tiles, Math.Max makes the lower bound win.
        /// </summary>
        private Point CustomAnchorPoint
        {
            get => _customAnchorPoint;
            set
            {
                // Limit dragging to be within the video region
                double x = Math.Max(EdgeMargin, Math.Min(CanvasSize.Width - EdgeMargin - PipSize.Width, value.X));
                var toolbarAdjust = LeaveSpaceForToolbar ? ToolbarHeight : 0;
                double yMin = EdgeMargin + toolbarAdjust;
                double yMax = CanvasSize.Height - EdgeMargin - PipSize.Height * 2 - BetweenPipMargin;
                if (!BothPips && AtTop) yMax += PipSize.Height + BetweenPipMargin;
                else if (!BothPips && !AtTop) yMin -= PipSize.Height + BetweenPipMargin;
                double y = Math.Max(yMin, Math.Min(yMax, value.Y));

                _customAnchorPoint = new Point(x, y);
            }
        }

        private Rect _pipTop => new Rect(AnchorPoint, PipSize);
        private Rect _pipBottom
        {
            get
            {
                Rect r = new Rect(AnchorPoint, PipSize);
                r.Y += BetweenPipMargin + PipSize.Height;
                return r;
            }
        }
        private Rect _pipClosestCorner  => AtTop ? _pipTop : _pipBottom;
        private Rect _pipFurthestCorner => AtTop ? _pipBottom : _pipTop;
        private Rect _pipsRect
        {
            get
            {
                if (BothPips)
                {
                    return new Rect(_pipTop.TopLeft, _pipBottom.BottomRight);
                }
                else
                {
                    return _pipClosestCorner;
                }
            }
        }

        /// <summary>
        /// With two tiles, the primary is always the lower slot and the secondary the upper one,
        /// whatever the corner. With one tile, both return the same slot nearest the corner.
        /// </summary>
        public Rect PrimaryPip => BothPips && AtTop ? _pipFurthestCorner : _pipClosestCorner;
        public Rect SecondaryPip => BothPips && !AtTop ? _pipFurthestCorner : _pipClosestCorner;

        public PipLayout(ICallLayout callLayout)
        {
            _callLayout = callLayout;
        }

        public Rect? GetPip(int pip)
        {
            // Index 0 gives the primary tile and any other index gives the secondary one.
            if (_state == PipState.Animating) return null;
            return pip == 0 ? PrimaryPip : SecondaryPip;
        }

        /// <summary>
        /// The state is reset before UpdatePositions because GetPip returns null while Animating.
        /// With two buttons, this runs once per storyboard.
        /// </summary>
        public void FinishAnimation()
        {
            if (_state == PipState.Animating) _state = PipState.Static;
            
            // update the positions
            _callLayout.UpdatePositions();
        }

        /// <summary>
        /// Order matters: the anchor is read before switching to Dragging, since AnchorPoint would
        /// otherwise return the old custom point.
        /// </summary>
        public void StartMove()
        {
            _anchorPointBeforeMove = AnchorPoint;
            CustomAnchorPoint = AnchorPoint;
            _state = PipState.Dragging;
        }

        public void MoveTo(Point pt)
        {
            CustomAnchorPoint = pt;
        }

        private void SetupAnimation(CallPipButton btn, Rect startPos, Rect endPos)
        {
            var ax = new DoubleAnimation
            {
                From = startPos.X,
                To = endPos.X,
                Duration = TimeSpan.FromSeconds(0.2)
            };
            Storyboard.SetTarget(ax, btn);
            Storyboard.SetTargetProperty(ax, new PropertyPath("(Canvas.Left)"));

            var ay = new DoubleAnimation
            {
                From = startPos.Y,
                To = endPos.Y,
                Duration = TimeSpan.FromSeconds(0.2)
            };
            Storyboard.SetTarget(ay, btn);
            Storyboard.SetTargetProperty(ay, new PropertyPath("(Canvas.Top)"));

            var sb = new Storyboard();
            sb.Children.Add(ax);
            sb.Children.Add(ay);
            // The handler detaches itself and removes the storyboard's clocks. This stops the held
            // end values from overriding Canvas.Left and Canvas.Top before the positions are
            // refreshed.
            EventHandler handler = null;
            handler = (s, e) =>
            {
                sb.Completed -= handler;
                sb.Remove();
                FinishAnimation();
            };
            sb.Completed += handler;
            sb.Begin();
        }

        /// <summary>
        /// Expects to follow StartMove. While the state is still Dragging, GetPip returns the
        /// dragged rects, which are non-null and become the animation start points.
        /// </summary>
        public bool EndMove(List<CallPipButton> btns)
        {
            // To determine the corner to move to we can't use AnchorPoint as that would be the
            // corner the pip was dragged from. Here we need the middle of the pips to be nearer
            // a corner than where the pips actually are.
            Rect? pip1 = GetPip(0);
            Rect? pip2 = GetPip(1);
            
            var canvasMiddle = new Point(CanvasSize.Width / 2, CanvasSize.Height / 2);
            // Middle of the tile group. For example, a single tile centred at (900, 200) on a
            // 1280x720 canvas goes TopRight. A centre exactly on a middle line counts as left or
            // top.
            var pipsMiddle  = new Point(
                                    (BothPips ?  _pipsRect.X + _pipsRect.Width/2  :  _pipClosestCorner.X + _pipClosestCorner.Width/2),
                                    (BothPips ?  _pipsRect.Y + _pipsRect.Height/2  :  _pipClosestCorner.Y + _pipClosestCorner.Height/2)
                                );
            if (pipsMiddle.X > canvasMiddle.X)
            {
                PipsPosition = pipsMiddle.Y > canvasMiddle.Y ? PipAnchors.BottomRight : PipAnchors.TopRight;
            }
            else
            {
                PipsPosition = pipsMiddle.Y > canvasMiddle.Y ? PipAnchors.BottomLeft : PipAnchors.TopLeft;
            }

            // From here on, AnchorPoint and GetPip use the new corner instead of the drag point.
            _state = PipState.Static;

            // A drag of at most 5 units on both axes counts as a click: the corner is still
            // updated, but nothing animates and false is returned.
            if (Math.Abs((_anchorPointBeforeMove - CustomAnchorPoint).X) <= MinMoveDistance &&
                Math.Abs((_anchorPointBeforeMove - CustomAnchorPoint).Y) <= MinMoveDistance)
            {
                return false;
            }
            // Button 0 gets the primary tile and every later button the secondary one; each is
            // animated from its dragged rect to its corner rect.
            for (int i=0;i<btns.Count;i++)
            {
                SetupAnimation(btns[i], i == 0 ? pip1.Value : pip2.Value, GetPip(i).Value);
            }
            _state = PipState.Animating;
            return true;
        }
    }
}
