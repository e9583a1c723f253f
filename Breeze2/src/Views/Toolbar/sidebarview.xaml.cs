/*
 * Moves keyboard focus up or down through the sidebar's direct children, skipping hidden ones and
 * stopping at either end without wrapping. ChangeSelected finds the child that holds focus, then
 * walks from it in the chosen direction to the next visible child, which takes focus.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Breeze2.Views.Toolbar
{
    public partial class SidebarView : UserControl
    {
        public SidebarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when no child holds keyboard focus or when it meets a child that is not a
        /// FrameworkElement. Example: focus is in child 2, the key is down, child 3 is hidden and
        /// child 4 is visible, so child 4 gets focus; from the last child nothing moves.
        /// </summary>
        public void ChangeSelected(bool down)
        {
            var index = 0;
            for (; index < SidebarGrid.Children.Count; index++)
            {
                var child = SidebarGrid.Children[index] as FrameworkElement;
                if (child == null)
                {
                    return;
                }

                if (child.IsKeyboardFocusWithin)
                {
                    break;
                }
            }

            if (index != SidebarGrid.Children.Count)
            {
                var delta = down ? 1 : -1;
                index += delta;
                while (index >= 0 && index < SidebarGrid.Children.Count)
                {
                    var thisChild = SidebarGrid.Children[index] as FrameworkElement;
                    if (thisChild == null)
                    {
                        return;
                    }

                    if (thisChild.IsVisible)
                    {
                        if (thisChild is Grid grid)
                        {
                            // Each match overwrites the last, so the last SidebarButton in the
                            // Grid gets focus; a Grid with none is focused itself.
                            foreach (var child in grid.Children)
                            {
                                if (child is SidebarButton button)
                                {
                                    thisChild = button;
                                }
                            }
                        }

                        thisChild.Focus();
                        break;
                    }

                    index += delta;
                }
            }
        }

    }
}
