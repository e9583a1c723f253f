/*
 * Holds what a view needs to draw one contact's avatar: the entity type, initials and colour from
 * an ImAvatar, and an image path from an AvatarResult that is loaded into a frozen ImageBrush. A
 * high-resolution path is fetched on demand through the optional AvatarController, with one
 * download in flight at a time. Images that fail to load are reported back to the controller.
 * Disposal clears both paths, which also drops the brush.
 */
using System;
using System.Threading.Tasks;

using Breeze2.Controller;
using Breeze2.Support;
using Serilog;
using CyviVex.Common;

using System.Windows.Input;
using System.Windows.Media;

using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System.IO;
using System.Diagnostics;

namespace Breeze2.ViewModels.Chat
{
    public class AvatarViewModel : ViewModel, IDisposable
    {
        private readonly AvatarController _avatarController;

        public string TargetId { get; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ContactEntityType _type = ContactEntityType.Unknown;
        public ContactEntityType Type
        {
            get { return _type; }
            private set
            {
                if (_type == value) return;
                _type = value;
                Changed();
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint _colour;
        public uint Colour
        {
            get { return _colour; }
            private set
            {
                if (_colour == value) return;
                _colour = value;
                Changed();
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _initials = string.Empty;
        public string Initials
        {
            get { return _initials; }
            private set
            {
                if (string.Equals(_initials, value, StringComparison.Ordinal)) return;
                _initials = value;
                Changed();
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _path;
        public string Path
        {
            get { return _path; }
            private set
            {
                if (string.Equals(_path, value, StringComparison.Ordinal)) return;
                _path = value;
                OnPathChanged();
                Changed();
            }
        }

        public void OnPathChanged()
        {
            CustomImage = MakeCustomBrush(Path);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _highResPath;
        public string HighResPath
        {
            get { return _highResPath; }
            private set
            {
                if (string.Equals(_highResPath, value, StringComparison.Ordinal)) return;
                _highResPath = value;
                Changed();
            }
        }

        /// <summary>
        /// Non-null while a high-res download runs; other callers await its task instead of
        /// starting a second download.
        /// </summary>
        private TaskCompletionSource<bool> _ensureHighResTCS = null;

        public ICommand EnsureHighResAvailableCommand
        {
            get
            {
                return new AsyncCommand(async (arg) =>
                {
                    // Without a controller or a target id, the command returns without
                    // downloading.
                    if (_avatarController == null)
                    {
                        // Nothing can be done
                        return;
                    }
                    if (string.IsNullOrEmpty(TargetId))
                    {
                        // Nothing can be done
                        return;
                    }

                    // Any non-bool argument, null included, makes the command return without doing
                    // anything.
                    bool rerequest;
                    // If the argument is true, request again even if we think we have a hi-res avatar somewhere
                    if (arg is bool)
                    {
                        rerequest = (bool)arg;
                    }
                    else
                    {
                        return;
                    }
                    // With rerequest false, an existing high-res path is kept; true forces a new
                    // download.
                    if (!string.IsNullOrEmpty(HighResPath) && !rerequest)
                    {
                        // Already have a hi-res path
                        return;
                    }
                    // Await any existing in-progress request
                    var tcs = _ensureHighResTCS?.Task;
                    if (tcs != null)
                    {
                        // Waiters return once the running download ends and do not download
                        // themselves, even if they asked for a re-request.
                        await tcs;
                        return;
                    }
                    // Otherwise make our own, so that if anyone else sees, they wait for this to run its course
                    _ensureHighResTCS = new TaskCompletionSource<bool>();
                    try
                    {
                        var path = await _avatarController.DownloadHighRes(TargetId);
                        // A download that completes after disposal is dropped, so the cleared path
                        // is not set again.
                        if (!_disposed)
                        {
                            HighResPath = path;
                        }
                    }
                    finally
                    {
                        // Runs even if the download throws, so waiters are released and the next
                        // call can start a fresh download.
                        _ensureHighResTCS.SetResult(true);
                        _ensureHighResTCS = null;
                    }
                });
            }
        }

        public AvatarViewModel(string targetId, AvatarController controller = null)
        {
            TargetId = targetId;
            _avatarController = controller;
        }

        public void Update(ImAvatar avatar)
        {
            Type = avatar.Type;
            Initials = avatar.Initials;
            Colour = avatar.Colour;
        }

        public void Update(AvatarResult result)
        {
            // Only uploaded avatars (SlUploaded) get an image path; a null result or any other
            // type sets the empty string, which also sets CustomImage to null.
            Path = (result == null || result.Type != ContactAvatarType.SlUploaded) ? string.Empty : result?.Path;
            // If we were notified that a hi-res version is available, we should fetch it as soon as we get a low-res one
            if (result != null
                && result.Type == ContactAvatarType.SlUploaded
                && !string.IsNullOrEmpty(HighResPath))
            {
                // For an uploaded avatar with a previously fetched high-res path, the download is
                // forced again with true; in every other case HighResPath is set to null.
                EnsureHighResAvailableCommand.Execute(true);
            }
            else
            {
                HighResPath = null;
            }            
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Brush _customImage;

        public Brush CustomImage
        {
            get { return _customImage; }
            private set
            {
                if (object.Equals(_customImage, value)) return;
                _customImage = value;
                Changed();
            }
        }

        private async Task NotifyAvatarNotFound()
        {
            await _avatarController.AvatarNotFound(TargetId);
        }

        public void AvatarNotFound()
        {
            // Runs the notification on the thread pool without awaiting it, so the caller does not
            // wait for the controller.
            if (_avatarController != null)
                Task.Run(NotifyAvatarNotFound);
            else
                Log.Warning("Cannot call AvatarNotFound without an avatar controller");
        }

        private Brush MakeCustomBrush(string path)
        {
            // An empty or null path gives no brush.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            try
            {
                var img = ImageHelpers.LoadAndPossiblyDownscale(path,
                    600, out double _);
                var ib = new ImageBrush(img);
                // Freezing makes the brush immutable, so WPF can share it across threads.
                ib.Freeze();
                return ib;
            }
            catch (Exception ex) when (ex is NotSupportedException
                                       || ex is FileNotFoundException
                                       || ex is DirectoryNotFoundException
                                       || ex is FileFormatException)
            {
                // Only missing files and unsupported or corrupt formats are reported as not found
                // and give no brush; other exceptions propagate to the Path setter.
                AvatarNotFound();
                return null;
            }
        }

        private bool _disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the first call acts; with disposing true, clearing Path also sets CustomImage to
        /// null through OnPathChanged.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;

            if (disposing)
            {
                Path = string.Empty;
                HighResPath = string.Empty;
            }
        }
    }
}
