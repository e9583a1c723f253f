/*
 * Presents one conference as a home-screen card, either in a detailed form built from a conference
 * detail view model or in a plain form built from a conference view model alone. Most displayed
 * values are read live from the conference view model. Values marked with ProxiedFromParent sit in
 * private backing fields, and each setter also raises change notifications for the computed
 * properties that read it. Both constructors set IsCyviVex, but only the detailed one keeps it in
 * step and forwards TimeRange changes as Time. Clicking the card posts a meeting-selection action,
 * and the button posts a dial action through the shared action receiver.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Conference;

namespace Breeze2.ViewModels.Home
{
  public class CardV2ViewModel : ChildViewModel<ConferenceV2DetailViewModel>, IConferenceCard
  {
    private readonly IActionReceiver _actionReceiver;
    private readonly ConferenceV2ViewModel _vm;

    /// <summary>
    /// Organiser and ItemStatusValues both read this flag, so their notifications are raised along
    /// with its own. The early return stops a repeated value from raising anything.
    /// </summary>
    [ProxiedFromParent]
    private bool IsMeetNow
    {
      get => _isMeetNow;
      set
      {
        if (_isMeetNow == value) return;
        _isMeetNow = value;
        Changed(nameof(Organiser));
        Changed(nameof(ItemStatusValues));
        Changed();
      }
    }
    /// <summary>
    /// Same pattern as IsMeetNow. Organiser checks IsMeetNow first, so this flag only affects the
    /// organiser text while IsMeetNow is false.
    /// </summary>
    [ProxiedFromParent]
    private bool IsExternal
    {
      get => _isExternal;
      set
      {
        if (_isExternal == value) return;
        _isExternal = value;
        Changed(nameof(Organiser));
        Changed(nameof(ItemStatusValues));
        Changed();
      }
    }

    [ProxiedFromParent]
    public String Provider
    {
      get => _provider;
      private set
      {
        if (string.Equals(_provider, value, System.StringComparison.Ordinal)) return;
        _provider = value;
        Changed();
      }
    }

    [ProxiedFromParent]
    public bool MeetingIsMultijoin
    {
      get => _meetingIsMultijoin;
      private set
      {
        if (_meetingIsMultijoin == value) return;
        _meetingIsMultijoin = value;
        Changed();
      }
    }

    /// <summary>
    /// ShowDetail reads this flag, so it is notified as well.
    /// </summary>
    [ProxiedFromParent]
    public bool MeetingIsNonVideo
    {
      get => _meetingIsNonVideo;
      private set
      {
        if (_meetingIsNonVideo == value) return;
        _meetingIsNonVideo = value;
        Changed(nameof(ShowDetail));
        Changed();
      }
    }

    /// <summary>
    /// The attribute names the parent's DialAddress as the source, and the card exposes that value
    /// under its own name.
    /// </summary>
    [ProxiedFromParent(parentName: nameof(ConferenceV2DetailViewModel.DialAddress))]
    public string Address
    {
      get => _address;
      private set
      {
        if (string.Equals(_address, value, System.StringComparison.Ordinal)) return;
        _address = value;
        Changed();
      }
    }

    /// <summary>
    /// Compared with Equals, so what counts as a new owner depends on that type's equality. A
    /// change refreshes Organiser and ItemStatusValues, which read the owner's name.
    /// </summary>
    [ProxiedFromParent]
    private ConferenceParticipantViewModel Owner
    {
      get => _owner;
      set
      {
        if (Equals(_owner, value)) return;
        _owner = value;
        Changed(nameof(Organiser));
        Changed(nameof(ItemStatusValues));
        Changed();
      }
    }
    /// <summary>
    /// The parent's RoomsDisplay text goes straight into ItemStatusValues, so that dictionary is
    /// notified too.
    /// </summary>
    [ProxiedFromParent(parentName: nameof(ConferenceV2DetailViewModel.RoomsDisplay))]
    public string Rooms
    {
      get => _rooms;
      set
      {
        if (string.Equals(_rooms, value, StringComparison.Ordinal)) return;
        _rooms = value;
        Changed(nameof(ItemStatusValues));
        Changed();
      }
    }

    public bool Active => _vm.CanJoin;

    /// <summary>
    /// True only for an active card whose _parent is set. The non-detail constructor hands null to
    /// the base.
    /// </summary>
    public bool IsDetailed => Active && _parent != null;

    /// <summary>
    /// The card must be active, detailed and not a non-video meeting. For example, an active
    /// detailed card for a non-video meeting returns false.
    /// </summary>
    public bool ShowDetail => Active && !MeetingIsNonVideo && IsDetailed;

    public bool IsCyviVex
    {
      get => _isCyviVex;
      private set
      {
        if (_isCyviVex == value) return;
        _isCyviVex = value;
        Changed(nameof(IsCyviVex));
      }
    }

    public string DN => _vm.Conference.FormattedDN;

    public string Name => _vm.Name ?? "";
    
    /// <summary>
    /// Meet-now takes precedence over external, and both use a localised label. Otherwise the
    /// owner's name is used, or an empty string if there is no owner or it has no name. With
    /// IsMeetNow and IsExternal both true, the group organiser label is returned.
    /// </summary>
    public string Organiser
    {
      get
      {
        if (IsMeetNow)
          return L10niseDirectly("home_groupOrganizer_label");
        if (IsExternal)
          return L10niseDirectly("home_externalOrganizer_label");
        return Owner?.Name ?? "";
      }
    }

    public string Time => _vm.TimeRange;

    /// <summary>
    /// Create an instance for a card in details mode (current detail has been selected)
    /// </summary>
    public CardV2ViewModel(ConferenceV2DetailViewModel detailVM, IActionReceiver actionReceiver)
      : base(detailVM)
    {
      _vm = detailVM.ConferenceViewModel;
      // Keeps IsCyviVex in step with later changes on the detail view model. The next line seeds
      // the current value, so the card is correct before any change arrives.
      Subscribe(detailVM, nameof(ConferenceV2DetailViewModel.IsCyviVex), () =>
        IsCyviVex = detailVM.IsCyviVex);
      IsCyviVex = detailVM.IsCyviVex;
      _actionReceiver = actionReceiver;
      // Re-raises the conference's TimeRange changes as Time, which reads that value.
      ProxyPropertyChanged(_vm, nameof(ConferenceV2ViewModel.TimeRange), nameof(Time));
    }

    /// <summary>
    /// Create an instance for a card in non-detail mode (some other detail is selected)
    /// </summary>
    public CardV2ViewModel(ConferenceV2ViewModel vm, IActionReceiver actionReceiver)
      : base(null)
    {
      // Non-detail mode takes a one-off copy of IsCyviVex and sets up no subscription or Time
      // forwarding.
      _vm = vm;
      IsCyviVex = vm.IsCyviVex;
      _actionReceiver = actionReceiver;
    }

    /// <summary>
    /// A new command is built on each read. It posts a selection of this conference with today's
    /// date.
    /// </summary>
    public ICommand ClickCommand => new AsyncCommand(async _ =>
    {
      await _actionReceiver.Post(new SelectMeetingAction
      {
        ConfId = _vm.Id,
        Date = DateTime.Today
      });
    });
    /// <summary>
    /// Dials the conference's MeetingDN, which is read separately from the FormattedDN shown as DN.
    /// </summary>
    public ICommand ButtonCommand => new AsyncCommand(async _ =>
    {
      await _actionReceiver.Post(new DialAction()
      {
        ConferenceDN = _vm.MeetingDN
      });
    });
    /// <summary>
    /// Rebuilt from the current values on every read, so raising a notification for
    /// ItemStatusValues is enough for new organiser or rooms text to be picked up.
    /// </summary>
    protected override Dictionary<string, object> ItemStatusValues => new Dictionary<string, object>
    {
      {"conference", _vm.Id },
      {"name", Name },
      {"dn", DN },
      {"organiser", Organiser },
      {"rooms", Rooms },
      {"active", Active },
      {"detailed", IsDetailed }
    };

    // ignore fields
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "RedundantDefaultMemberInitializer")]
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _isMeetNow = false;
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "RedundantDefaultMemberInitializer")]
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _isExternal = false;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _provider;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _meetingIsMultijoin;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _meetingIsNonVideo;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _address;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ConferenceParticipantViewModel _owner;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _rooms;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _isCyviVex = false;
  }
}
