/*
 * Drives an avatar preview for UI testing from editable inputs: contact entity type, presence, an
 * initials string, a colour string and a custom-image switch. The avatar view model comes from
 * AvatarController under the key TESTING. The setters for entity type, initials string, colour
 * string and custom image run their On...Changed handler before calling Changed, and the initials
 * and colour handlers derive Initials and Colour and then call UpdateAvatar, so derived values
 * change before the source property's own notification.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.ViewModels.Chat;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting {
    public class AvatarTestingViewModel : ViewModel {
        /// <summary>
        /// Fetched once when the instance is built, before the constructor body calls UpdateAvatar.
        /// </summary>
        public AvatarViewModel AvatarViewModel { get; } = AvatarController.Get("TESTING");

        /// <summary>
        /// The enum's zero value; the constructor calls UpdateAvatar directly rather than going
        /// through OnContactEntityTypeChanged.
        /// </summary>
        private ContactEntityType contactEntityType = 0;

        public AvatarTestingViewModel() {
            UpdateAvatar();
        }

        public ContactEntityType ContactEntityType {
            get => contactEntityType;
            set {
                if (contactEntityType == value) return;
                contactEntityType = value;
                OnContactEntityTypeChanged();
                Changed(nameof(ContactEntityType));
            }
        }

        public ICommand ChangeContactEntityTypeCommand =>
            new BasicCommand(param => ContactEntityType = (ContactEntityType) param);

        public void OnContactEntityTypeChanged() => UpdateAvatar();

        private ECAPIImPresence imPresence;

        public ECAPIImPresence ImPresence {
            get => imPresence;
            set {
                if (imPresence == value) return;
                imPresence = value;
                Changed(nameof(ImPresence));
            }
        }

        public ICommand ChangePresenceCommand => new BasicCommand(param => ImPresence = (ECAPIImPresence) param);

        private string initialsString = "AB";

        public string InitialsString {
            get => initialsString;
            set {
                if (string.Equals(initialsString, value)) return;
                initialsString = value;
                OnInitialsStringChanged();
                Changed(nameof(InitialsString));
            }
        }

        private string initials = "AB";

        public string Initials {
            get => initials;
            set {
                if (string.Equals(initials, value)) return;
                initials = value;
                Changed(nameof(Initials));
            }
        }

        /// <summary>
        /// Blank, null or whitespace-only input falls back to AB, one character is used as is, and
        /// anything longer keeps its first two characters: Jane gives Ja, and a leading space is
        /// kept, so " x" gives " x".
        /// </summary>
        public void OnInitialsStringChanged() {
            var s = InitialsString;
            if (string.IsNullOrWhiteSpace(s)) {
                Initials = "AB";
            } else {
                if (s.Length == 1) {
                    Initials = s;
                } else {
                    Initials = s.Substring(0, 2);
                }
            }

            UpdateAvatar();
        }

        /// <summary>
        /// Keeps the low 24 RGB bits and adds 0xFF as the alpha byte; masking first means the
        /// addition cannot carry, so it acts like a bitwise OR. For example 0x80FF0000 becomes
        /// 0xFFFF0000.
        /// </summary>
        private uint ToOpaque(uint c) => (c & 0xFFFFFF) + 0xFF000000;

        /// <summary>
        /// Parsed only when the setter sees a new value, so Colour stays null after construction
        /// even though this default is a valid hex string.
        /// </summary>
        private string colourString = "0x007fc7";

        public string ColourString {
            get => colourString;
            set {
                if (string.Equals(colourString, value)) return;
                colourString = value;
                OnColourStringChanged();
                Changed(nameof(ColourString));
            }
        }

        private uint? colour;

        public uint? Colour {
            get => colour;
            set {
                if (Colour == value) return;
                colour = value;
                Changed(nameof(Colour));
            }
        }

        public void OnColourStringChanged() {
            string s = ColourString;
            // Only a lowercase 0x prefix is removed; NumberStyles.HexNumber does not accept a
            // prefix, so 0X007fc7 fails to parse.
            if (s.StartsWith("0x")) {
                s = s.Substring(2);
            }

            // Parsed with the L10n.English provider. Empty text, non-hex text or more than eight
            // hex digits fail and set Colour to null. Example: 0x007fc7 becomes 007fc7, parses to
            // 0x7FC7, and ToOpaque turns it into 0xFF007FC7.
            if (uint.TryParse(s, NumberStyles.HexNumber, L10n.English, out var res)) {
                Colour = ToOpaque(res);
            } else {
                Colour = null;
            }

            UpdateAvatar();
        }

        private bool customImage = false;

        public bool CustomImage {
            get => customImage;
            set {
                if (customImage == value) return;
                customImage = value;
                OnCustomImageChanged();
                Changed(nameof(CustomImage));
            }
        }

        public void OnCustomImageChanged() {
        }

        private void UpdateAvatar() {
        }
    }
}
