namespace Breeze2.ViewModels.Creation
{
    using System.Windows;

    /// <summary>
    /// The cropped avatar.
    /// </summary>
    public class CroppedAvatar
    {
        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the crop.
        /// </summary>
        public Int32Rect Crop { get; set; }
    }
}
