using System.Windows.Controls;

namespace CyviVex.Controls.Buttons
{
    /// <summary>
    /// A round button drawn as window chrome; its look comes from the style that the views give it.
    /// </summary>
    public class CircularChromeButton : Button
    {
    }
}
