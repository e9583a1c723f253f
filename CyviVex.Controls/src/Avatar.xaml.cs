/*
 * Drives a contact avatar's look from a few inputs: AvatarType, Size, Presence, ArgbColor and
 * BackgroundTransparent. Property-changed callbacks turn those inputs into derived read-only state
 * (ShowAbbreviation, BackgroundIsSquare, ShowPresence, PresenceTooltipKey, GroupCornerRadius) and
 * into icon keys and a brush for the markup to bind. A Size change lays out the named child
 * elements again and then reruns the presence and icon updates. An AvatarType change recomputes
 * the type flags and icon, and the icon update sets BackgroundTransparent, which in turn
 * recomputes BackgroundColour. Callbacks fire only when a value changes, so inputs left at their
 * defaults never run this logic.
 */
namespace CyviVex.Controls
{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;

	using CyviVex.ECAPI.Enums;

	/// <summary>
	/// Interaction logic for Avatar.xaml
	/// </summary>
	public partial class Avatar : UserControl
	{
		public static readonly DependencyProperty AbbreviationProperty = DependencyProperty.Register("Abbreviation", typeof(string), typeof(Avatar));

		public static readonly DependencyProperty CustomImageProperty =
			DependencyProperty.Register("CustomImage", typeof(Brush), typeof(Avatar));

		public static readonly DependencyProperty CustomImageExifOrientationProperty =
			DependencyProperty.Register(
				"CustomImageExifOrientation",
				typeof(ExifOrientation),
				typeof(Avatar),
				new FrameworkPropertyMetadata(ExifOrientation.Default));

		/// <summary>
		/// Holds a key string that UpdateIconSource overwrites from the avatar type; its default
		/// matches the fallback key of AvatarTypeIcon.
		/// </summary>
		public static readonly DependencyProperty IconProperty =
			DependencyProperty.Register(
				"Icon",
				typeof(string),
				typeof(Avatar),
				new FrameworkPropertyMetadata("presence_away"));

		/// <summary>
		/// The default Other does not fire the callback, so Icon keeps its own default
		/// until AvatarType is set to a different value or Size changes.
		/// </summary>
		public static readonly DependencyProperty AvatarTypeProperty =
			DependencyProperty.Register(
				"AvatarType",
				typeof(ContactEntityType),
				typeof(Avatar),
				new FrameworkPropertyMetadata
					{
						PropertyChangedCallback = AvatarTypePropertyChangedCallback,
						DefaultValue            = ContactEntityType.Other
					});

		/// <summary>
		/// Drives layout: the callback recomputes margins, corner radius, presence badge size and
		/// the initials' font.
		/// </summary>
		public static readonly DependencyProperty SizeProperty =
			DependencyProperty.Register("Size", typeof(double), typeof(Avatar), new FrameworkPropertyMetadata
																			{
																				PropertyChangedCallback = SizePropertyChangedCallback,
																				DefaultValue            = 40.0
																			});

		/// <summary>
		/// The default Unknown keeps ShowPresence false, its own default, without the
		/// callback ever running.
		/// </summary>
		public static readonly DependencyProperty PresenceProperty =
			DependencyProperty.Register(
				"Presence",
				typeof(ECAPIImPresence?),
				typeof(Avatar),
				new FrameworkPropertyMetadata
					{
						PropertyChangedCallback = PresencePropertyChangedCallback,
						DefaultValue            = ECAPIImPresence.Unknown
					});

		/// <summary>
		/// Read-only: only this class and subclasses can set ShowPresence, through this key, and
		/// UpdatePresence is its only writer here.
		/// </summary>
		private static readonly DependencyPropertyKey ShowPresencePropertyKey =
			DependencyProperty.RegisterReadOnly(
				"ShowPresence",
				typeof(bool),
				typeof(Avatar),
				new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty ShowPresenceProperty = ShowPresencePropertyKey.DependencyProperty;

		public static readonly DependencyProperty PresenceIconProperty =
			DependencyProperty.Register(
				"PresenceIcon",
				typeof(string),
				typeof(Avatar),
				new FrameworkPropertyMetadata("presence_away"));

		/// <summary>
		/// Packed colour, with alpha in the top byte, then red, green and blue; null gives a
		/// transparent background.
		/// </summary>
		public static readonly DependencyProperty ArgbColorProperty = DependencyProperty.Register(
			"ArgbColor",
			typeof(uint?),
			typeof(Avatar),
			new FrameworkPropertyMetadata(UpdateBackground));

		/// <summary>
		/// True forces a transparent BackgroundColour whatever ArgbColor holds; UpdateIconSource
		/// sets it from the avatar type, replacing any value set directly.
		/// </summary>
		public static readonly DependencyProperty BackgroundTransparentProperty =
			DependencyProperty.Register(
				"BackgroundTransparent",
				typeof(bool),
				typeof(Avatar),
				new FrameworkPropertyMetadata(UpdateBackground));

		/// <summary>
		/// An output of UpdateBackground rather than an input; a value written here is replaced the
		/// next time ArgbColor or BackgroundTransparent changes.
		/// </summary>
		public static readonly DependencyProperty BackgroundColourProperty =
			DependencyProperty.Register(
				"BackgroundColour",
				typeof(Brush),
				typeof(Avatar),
				new FrameworkPropertyMetadata(Brushes.Transparent));

		public static readonly DependencyProperty AllowClicksProperty = DependencyProperty.Register(
			"AllowClicks",
			typeof(bool),
			typeof(Avatar));

		private static readonly DependencyPropertyKey ShowAbbreviationPropertyKey =
			DependencyProperty.RegisterReadOnly(
				"ShowAbbreviation",
				typeof(bool),
				typeof(Avatar),
				new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty ShowAbbreviationProperty =
			ShowAbbreviationPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey BackgroundIsSquarePropertyKey =
			DependencyProperty.RegisterReadOnly(
				"BackgroundIsSquare",
				typeof(bool),
				typeof(Avatar),
				new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty BackgroundIsSquareProperty =
			BackgroundIsSquarePropertyKey.DependencyProperty;

		/// <summary>
		/// The default of 4.0 equals what SizePropertyChanged computes for the default Size of 40,
		/// since the radius is Size / 10.
		/// </summary>
		private static readonly DependencyPropertyKey GroupCornerRadiusPropertyKey =
			DependencyProperty.RegisterReadOnly(
				"GroupCornerRadius",
				typeof(CornerRadius),
				typeof(Avatar),
				new FrameworkPropertyMetadata(new CornerRadius(4.0)));

		public static readonly DependencyProperty GroupCornerRadiusProperty =
			GroupCornerRadiusPropertyKey.DependencyProperty;

		/// <summary>
		/// Holds a lookup key rather than display text; it stays empty until Presence or Size
		/// changes and UpdatePresence sets it.
		/// </summary>
		private static readonly DependencyPropertyKey PresenceTooltipKeyPropertyKey=
			DependencyProperty.RegisterReadOnly(
				"PresenceTooltipKey",
				typeof(string),
				typeof(Avatar),
				new FrameworkPropertyMetadata(string.Empty));

		public static readonly DependencyProperty PresenceTooltipKeyProperty
			= PresenceTooltipKeyPropertyKey.DependencyProperty;

		public static readonly DependencyProperty ShowHighResCommandProperty =
			DependencyProperty.Register(
				"ShowHighResCommand",
				typeof(ICommand),
				typeof(Avatar));

		public ICommand ShowHighResCommand
		{
			get { return (ICommand)this.GetValue(ShowHighResCommandProperty); }
			set { this.SetValue(ShowHighResCommandProperty, value); }
		}

		public string PresenceTooltipKey
		{
			get { return (string)this.GetValue(PresenceTooltipKeyProperty); }
			protected set { this.SetValue(PresenceTooltipKeyPropertyKey, value); }
		}

		public CornerRadius GroupCornerRadius
		{
			get { return (CornerRadius)this.GetValue(GroupCornerRadiusProperty); }
			protected set { this.SetValue(GroupCornerRadiusPropertyKey, value); }
		}

		public bool AllowClicks
		{
			get { return (bool)this.GetValue(AllowClicksProperty); }
			set { this.SetValue(AllowClicksProperty, value); }
		}

		public Avatar()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shared callback for ArgbColor and BackgroundTransparent. It reads both current values
		/// each time, so the order in which they are set does not matter, and transparency wins
		/// over any colour. Example: 0x80FF0000 gives red with Opacity 128 / 255, about 0.50; the
		/// alpha goes on the brush's Opacity while the colour itself stays opaque.
		/// </summary>
		private static void UpdateBackground(object sender, DependencyPropertyChangedEventArgs args)
		{
			var s = sender as Avatar;
			if (s == null)
			{
				return;
			}

			if (s.BackgroundTransparent)
			{
				s.BackgroundColour = Brushes.Transparent;
			}
			else if (s.ArgbColor != null)
			{
				var c                = s.ArgbColor.GetValueOrDefault();
				// The byte casts keep only the low eight bits of each shift, so c >> 16 yields red
				// and c >> 8 yields green.
				s.BackgroundColour = new SolidColorBrush(
					Color.FromRgb((byte)(c >> 16), (byte)(c >> 8), (byte)c))
				{
					Opacity = (byte)(c >> 24) / 255.0
				};
			}
			else
			{
				s.BackgroundColour = Brushes.Transparent;
			}
		}

		public string Abbreviation
		{
			get { return (string)this.GetValue(AbbreviationProperty); }
			set { this.SetValue(AbbreviationProperty, value); }
		}

		public Brush CustomImage
		{
			get { return (Brush)this.GetValue(CustomImageProperty); }
			set { this.SetValue(CustomImageProperty, value); }
		}

		public ExifOrientation CustomImageExifOrientation
		{
			get { return (ExifOrientation)this.GetValue(CustomImageExifOrientationProperty); }
			set { this.SetValue(CustomImageExifOrientationProperty, value); }
		}

		public string Icon
		{
			get { return (string)this.GetValue(IconProperty); }
			set { this.SetValue(IconProperty, value); }
		}

		public ContactEntityType AvatarType
		{
			get { return (ContactEntityType)this.GetValue(AvatarTypeProperty); }
			set { this.SetValue(AvatarTypeProperty, value); }
		}

		public ECAPIImPresence? Presence
		{
			get { return (ECAPIImPresence?)this.GetValue(PresenceProperty); }
			set { this.SetValue(PresenceProperty, value); }
		}

		public bool ShowPresence
		{
			get { return (bool)this.GetValue(ShowPresenceProperty); }
			protected set { this.SetValue(ShowPresencePropertyKey, value); }
		}

		public string PresenceIcon
		{
			get { return (string)this.GetValue(PresenceIconProperty); }
			set { this.SetValue(PresenceIconProperty, value); }
		}

		public double Size
		{
			get { return (double)this.GetValue(SizeProperty); }
			set { this.SetValue(SizeProperty, value); }
		}

		public uint? ArgbColor
		{
			get { return (uint?)this.GetValue(ArgbColorProperty); }
			set { this.SetValue(ArgbColorProperty, value); }
		}

		public bool BackgroundTransparent
		{
			get { return (bool)this.GetValue(BackgroundTransparentProperty); }
			set { this.SetValue(BackgroundTransparentProperty, value); }
		}

		public Brush BackgroundColour
		{
			get { return (Brush)this.GetValue(BackgroundColourProperty); }
			set { this.SetValue(BackgroundColourProperty, value); }
		}

		public bool ShowAbbreviation
		{
			get { return (bool)this.GetValue(ShowAbbreviationProperty); }
			protected set { this.SetValue(ShowAbbreviationPropertyKey, value); }
		}

		public bool BackgroundIsSquare
		{
			get { return (bool)this.GetValue(BackgroundIsSquareProperty); }
			protected set { this.SetValue(BackgroundIsSquarePropertyKey, value); }
		}

		private void SizePropertyChanged()
		{
			this.GroupCornerRadius = new CornerRadius(this.Size / 10.0);

			double size;
			// At 48 and up, the grid loses its inset and the presence badge is held by bottom and
			// right margins of 2. Below 48, a 1-unit inset is kept and the badge is placed by top
			// and left margins instead. UpdatePresence treats only sizes above 48 as large, so at
			// exactly 48 the badge stays 12 units inside this zero-margin layout.
			if (this.Size >= 48.0)
			{
				this.EllipseGrid.Margin = new Thickness(0, 0, 0, 0);
				this.AvatarPresence.Margin = new Thickness(0, 0, 2, 2);
			}
			else
			{
				const int Margin = 1;
				this.EllipseGrid.Margin = new Thickness(0, 0, Margin, Margin);
				// Example: Size 40 with a 12-unit badge gives 40 - 12 + 1 = 29 for both left and
				// top. The height used here is the one UpdatePresence below gives the badge for
				// this Size.
				var pos = this.Size - (this.Size > 48.0 ? 24 : 12) + Margin;
				this.AvatarPresence.Margin = new Thickness(pos, pos, 0, 0);
			}

			// Both depend on Size or AvatarType, so they are rerun here; UpdateIconSource also
			// resets BackgroundTransparent, which may recompute BackgroundColour.
			this.UpdatePresence();
			this.UpdateIconSource();

			// Zero or negative sizes fall back to 10 for the text sizing only; the margins and
			// radius above still use the raw Size.
			size = this.Size > 0.0 ? this.Size : 10.0;

			var t                = this.AbbreviationText;
			// Example: Size 40 gives font size 15 and text height 20 at normal weight; the weight
			// turns light once the font passes 20, which needs a Size above about 53.3.
			t.FontSize           = size * 3.0 / 8.0;
			t.Height             = size / 2.0;
			t.FontWeight         = t.FontSize > 20.0 ? FontWeights.Light : FontWeights.Normal;
		}

		private static void SizePropertyChangedCallback(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var caller = d as Avatar;
			if (caller == null)
			{
				return;
			}

			caller.SizePropertyChanged();
		}

		private static void PresencePropertyChangedCallback(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var caller = d as Avatar;
			if (caller == null)
			{
				return;
			}

			caller.UpdatePresence();
		}

		private static void AvatarTypePropertyChangedCallback(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var caller = d as Avatar;
			if (caller == null)
			{
				return;
			}

			// Presence visibility and its tooltip key also depend on AvatarType but are recomputed
			// only on Size or Presence changes, so set AvatarType before those.
			caller.ShowAbbreviation = IsUserType(caller.AvatarType);
			caller.BackgroundIsSquare = caller.AvatarType == ContactEntityType.ImGroup;
			caller.UpdateIconSource();
		}

		/// <summary>
		/// Above 48, the badge is 24 units and its icon keys gain the "_large" suffix; otherwise it
		/// is 12 units with no suffix. ShowPresence is false for dial-hint types and for hidden or
		/// offline presence. A presence value not listed in the switch leaves PresenceIcon and
		/// PresenceTooltipKey at their previous values.
		/// </summary>
		private void UpdatePresence()
		{
			var large = this.Size > 48.0;
			var suffix = large ? "_large" : "";

			this.AvatarPresence.Width = this.AvatarPresence.Height = large ? 24 : 12;
			this.ShowPresence = !IsDialHintType(this.AvatarType) && this.Presence != null && this.Presence != ECAPIImPresence.Unknown && this.Presence != ECAPIImPresence.Away;

			switch (this.Presence)
			{
				// Unknown (hidden) and away (offline) still set both keys, though ShowPresence is
				// already false for them.
				case ECAPIImPresence.Unknown:
				case ECAPIImPresence.Away:
					this.PresenceIcon = "presence_away" + suffix;
					this.PresenceTooltipKey = "presence_offline";
					break;
				case ECAPIImPresence.Online:
					this.PresenceIcon = "presence_online" + suffix;
					// The available tooltip key differs for the two user types and for all other
					// types.
					this.PresenceTooltipKey = IsUserType(this.AvatarType)
						? "presence_online"
						: "presence_room_available";
					break;
				case ECAPIImPresence.Incall:
					this.PresenceIcon = "presence_in_call" + suffix;
					this.PresenceTooltipKey = "presence_busy";
					break;
				case ECAPIImPresence.Dnd:
					this.PresenceIcon = "presence_dnd" + suffix;
					this.PresenceTooltipKey = "presence_dnd";
					break;
			}
		}

		/// <summary>
		/// Dial-hint types get a transparent background; every call resets BackgroundTransparent,
		/// so the type decides it.
		/// </summary>
		private void UpdateIconSource()
		{
			BackgroundTransparent = IsDialHintType(AvatarType);
			Icon = AvatarTypeIcon(AvatarType);
		}

		/// <summary>
		/// Only these two types show initials, and they also get the person-style available tooltip
		/// key.
		/// </summary>
		private static bool IsUserType(ContactEntityType type)
		{
			return type == ContactEntityType.UserAnonymousOrg
				   || type == ContactEntityType.User;
		}

		/// <summary>
		/// These types hide the presence badge and get a transparent background.
		/// </summary>
		private static bool IsDialHintType(ContactEntityType type)
		{
			switch (type)
			{
				case ContactEntityType.DialhintPstn:
				case ContactEntityType.DialhintOther:
				case ContactEntityType.DialhintConference:
				case ContactEntityType.DialhintDuologue:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns the key string stored in Icon; the two user types get the default key alongside
		/// their initials.
		/// </summary>
		private static string AvatarTypeIcon(ContactEntityType type)
		{
			switch (type)
			{
				case ContactEntityType.UserAnonymousOrg: // fallthrough
				case ContactEntityType.User:
					return "presence_away"; // fall back
				case ContactEntityType.Unknown:
					return "unknown_call";
				case ContactEntityType.Room:
					return "room_system";
				case ContactEntityType.ImGroup:
					return "group";
				case ContactEntityType.Pstn:
				case ContactEntityType.Other:
					return "other";
				case ContactEntityType.Directory:
				case ContactEntityType.PersonalContact:
					return "external_contact";
				case ContactEntityType.Conference:
					return "permanent_meeting";
				case ContactEntityType.Unregistered:
					return "guest";
				case ContactEntityType.DialhintPstn:
					return "audio_call";
				case ContactEntityType.DialhintOther:
					return "video_call";
				case ContactEntityType.DialhintConference:
					return "join_meeting";
				case ContactEntityType.DialhintDuologue:
					return "new_contact";
				case ContactEntityType.UserDisabledOrDeleted:
					return "user_inactive";
				default:
					return "presence_away"; // fail silently.
			}
		}
	}
}
