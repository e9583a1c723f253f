using System.Windows.Controls;

namespace CyviVex.Controls.Buttons
{
    /// <summary>
    /// A round button; its look comes from the style that the views give it.
    /// </summary>
    public class CircularButton : Button
    {
    }
}
