using System.Windows.Controls;

namespace CyviVex.Controls.Buttons
{
    /// <summary>
    /// A button with its icon and label side by side, as used inside the call toolbar's More popup.
    /// </summary>
    public class HorizontalLabelledButton : Button
    {
    }
}
