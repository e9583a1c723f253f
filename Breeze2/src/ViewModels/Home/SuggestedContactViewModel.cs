/*
 * Wraps one suggested contact for display in a search-style list, taking the title, subtitle and
 * avatar from the contact record. Presence, preferred value and lozenge are fixed, so only
 * Selected and the avatar can raise changes. Clicking opens a conversation by email and then
 * reports the click with the algorithm and location given at construction.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Breeze2.ViewModels.Chat;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Utils;
using Breeze2.ViewModels.Search;
using SuggestedContact = CyviVex.ECAPI.SuggestedContact;

namespace Breeze2.ViewModels.Home
{
  public class SuggestedContactViewModel : ViewModel
  {
    private readonly string _algorithm;
    private readonly SuggestedContact _contact;
    private readonly SuggestedContactClickedLocation _location;
    private readonly IActionReceiver _actionReceiver;
    private readonly IEcapiChatInterface _ecapiChatInterface;
    private readonly IEcapiCloudContactsInterface _ecapiCloudContactsInterface;

    public SuggestedContactViewModel(SuggestedContact contact,
      string algorithm,
      SuggestedContactClickedLocation location,
      IEcapiClient ecapiClient,
      IActionReceiver actionReceiver)
    {
      _contact = contact;
      _location = location;
      _algorithm = algorithm;
      _actionReceiver = actionReceiver;
      _ecapiChatInterface = new EcapiChatInterface(ecapiClient);
      _ecapiCloudContactsInterface = new EcapiCloudContactsInterface(ecapiClient);
      AvatarViewModel = AvatarController.Get(contact.Avatar);

      // Name needs both parts: "Ann" and "Lee" give "Ann Lee". If either part is missing, Name
      // stays null and NameOrEmail falls back to the email.
      Name = null;
      if (_contact.FirstName != null &&
          _contact.LastName != null)
      {
        Name = $"{_contact.FirstName.Sanitise()} {_contact.LastName.Sanitise()}";
      }
    }

    public string Email => _contact.Email.Sanitise();

    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public string Name { get; }

    public string NameOrEmail => Name ?? Email;

    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public AvatarViewModel AvatarViewModel
    {
      get => _avatarViewModel;
      private set
      {
        if (Equals(_avatarViewModel, value)) return;
        _avatarViewModel = value;
        Changed();
      }
    }

    public ECAPIImPresence ImPresence => ECAPIImPresence.Unknown;

    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public string Preferred => null;

    public string Title => NameOrEmail;

    /// <summary>
    /// Shows the email only beneath a real name, so an email already used as the title is not
    /// repeated.
    /// </summary>
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public string Subtitle => Name != null ? Email : null;

    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public bool Selected
    {
      get => _selected;
      set
      {
        if (_selected == value) return;
        _selected = value;
        Changed();
      }
    }

    public bool ShowLozenge => false;

    public SearchLozenge Lozenge => SearchLozenge.None;

    public System.Windows.Input.ICommand ClickCommand => new AsyncCommand(async _ =>
    {
      // The conversation is opened before the click is recorded. If posting throws, the click is
      // not recorded.
      await _actionReceiver.Post(new OpenDuologueAction { Email = Email });
      await _ecapiCloudContactsInterface.SuggestedContactClicked(_algorithm, _location);
    });

    // ignore fields
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private AvatarViewModel _avatarViewModel;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _selected;
  }
}
