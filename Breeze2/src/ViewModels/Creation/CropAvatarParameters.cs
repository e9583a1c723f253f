namespace Breeze2.ViewModels.Creation
{
    using System.Windows.Input;

    /// <summary>
    /// The crop avatar parameters.
    /// </summary>
    public class CropAvatarParameters
    {
        /// <summary>
        /// Gets or sets the process avatar command.
        /// </summary>
        public ICommand ProcessAvatarCommand { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether square.
        /// </summary>
        public bool Square { get; set; }
    }
}
