// Part of the stand-in for the calling engine (CyviVexc.exe): sign-in. The sign-in service is not
// rebuilt: the engine leads through the pages as the app drives them and accepts any well-formed
// address and any code, with no credential check; the account it signs in is unpaid.
using System;
using System.Collections.Generic;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using ProvisioningStatus = CyviVex.ECAPI.ProvisioningStatus;

namespace CyviVex.Engine
{
    public partial class EcapiHandler
    {
        /// <summary>
        /// The pages of a first sign-in, in order; a known address goes from the code to Done.
        /// </summary>
        private static readonly ProvisioningPastaPage[] SignInPages =
        {
            ProvisioningPastaPage.Email,
            ProvisioningPastaPage.ActivationCode,
            ProvisioningPastaPage.UserDetail,
            ProvisioningPastaPage.PhoneNumber,
            ProvisioningPastaPage.OrgDetail,
            ProvisioningPastaPage.Invites,
            ProvisioningPastaPage.Welcome,
            ProvisioningPastaPage.Done,
        };

        private class Profile
        {
            public string FirstName = "", SecondName = "", Phone, Org = "";
            public readonly HashSet<string> Invited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The users signed up in this engine, by address.
        /// </summary>
        private readonly Dictionary<string, Profile> _profiles = new Dictionary<string, Profile>(StringComparer.OrdinalIgnoreCase);
        private Profile _profile;

        /// <summary>
        /// The meeting of the last meeting-only call, until someone signs in.
        /// </summary>
        private string _momMeeting;

        /// <summary>
        /// The sign-up experiment's test and its arms: one sign-up picture each, Resources/signup/3-0
        /// to 3-2 in the app.
        /// </summary>
        private const int SignUpTest = 3, SignUpVariants = 3;

        private PastaState Pasta => _state.Provisioning.Pasta;

        private static ProvisioningStatus StatusOf(ProvisioningPastaPage page)
        {
            switch (page)
            {
                case ProvisioningPastaPage.Email: return ProvisioningStatus.AwaitingEmail;
                case ProvisioningPastaPage.ActivationCode: return ProvisioningStatus.AwaitingActivationCode;
                case ProvisioningPastaPage.UserDetail:
                case ProvisioningPastaPage.PhoneNumber: return ProvisioningStatus.AwaitingUserDetails;
                case ProvisioningPastaPage.OrgDetail: return ProvisioningStatus.AwaitingOrgDetails;
                default: return ProvisioningStatus.Finished;
            }
        }

        private void ToPage(ProvisioningPastaPage page)
        {
            Pasta.Page = page;
            _state.Provisioning.Status = StatusOf(page);
            Changed(_state.Provisioning);
            if (page == ProvisioningPastaPage.Done)
            {
                SignedIn();
            }
        }

        private void NextPage() => ToPage(SignInPages[Array.IndexOf(SignInPages, Pasta.Page) + 1]);

        private void RequirePage(ProvisioningPastaPage page)
        {
            if (Pasta.Page != page)
            {
                throw new EcapiException(EngineError.WrongPage, $"Sign-in is on {Pasta.Page}, not {page}");
            }
        }

        private void UserError(ProvisioningPastaError error)
        {
            Pasta.UserError.ErrorCode = error;
            Changed(_state.Provisioning, Pasta.UserError);
        }

        private void AddSignInActions()
        {
            Do<PastaEmailRequest>(r =>
            {
                RequirePage(ProvisioningPastaPage.Email);
                var email = r.Username?.Trim() ?? "";
                var at = email.IndexOf('@');
                if (at <= 0 || at == email.Length - 1)
                {
                    UserError(ProvisioningPastaError.InvalidEmail);
                    return;
                }
                _state.Provisioning.Username = email;
                NextPage();
            });
            Do<PastaResendEmailRequest>(r => RequirePage(ProvisioningPastaPage.ActivationCode));
            // The app asks once it starts; this engine keeps the arm it hands out.
            Do<PastaABSignUpTestRequest>(r =>
            {
                Pasta.ABTest = Pasta.ABTest ?? new ABSignUpTest { Test = SignUpTest, Variant = new Random().Next(SignUpVariants) };
                Changed(_state.Provisioning);
            });
            Do<PastaActivateRequest>(r =>
            {
                RequirePage(ProvisioningPastaPage.ActivationCode);
                if (string.IsNullOrWhiteSpace(r.Code))
                {
                    UserError(ProvisioningPastaError.IncorrectCode);
                    return;
                }
                if (_profiles.TryGetValue(_state.Provisioning.Username, out _profile))
                {
                    ToPage(ProvisioningPastaPage.Done);
                    return;
                }
                _profile = new Profile();
                NextPage();
            });
            Do<PastaNewUserRequest>(r =>
            {
                RequirePage(ProvisioningPastaPage.UserDetail);
                if (string.IsNullOrWhiteSpace(r.FirstName))
                {
                    UserError(ProvisioningPastaError.InvalidUserDetails);
                    return;
                }
                _profile.FirstName = Pasta.OldFirstName = r.FirstName.Trim();
                _profile.SecondName = Pasta.OldSecondName = r.SecondName?.Trim() ?? "";
                NextPage();
            });
            Do<PastaSetPhoneNumberRequest>(r =>
            {
                RequirePage(ProvisioningPastaPage.PhoneNumber);
                _profile.Phone = Pasta.OldPhoneNumber = r.Number;
                NextPage();
            });
            Do<PastaNewOrgRequest>(r =>
            {
                RequirePage(ProvisioningPastaPage.OrgDetail);
                if (string.IsNullOrWhiteSpace(r.Name))
                {
                    UserError(ProvisioningPastaError.InvalidUserDetails);
                    return;
                }
                _profile.Org = _state.Provisioning.OrgName = Pasta.OldOrgName = r.Name.Trim();
                NextPage();
            });
            Do<PastaInviteRequest>(r =>
            {
                RequirePage(ProvisioningPastaPage.Invites);
                foreach (var email in r.Emails ?? new string[0])
                {
                    _profile.Invited.Add(email);
                    Person(new ECAPINumber { Type = NumberType.Email, Number = email, DisplayNumber = email });
                }
                NextPage();
            });
            Do<PastaNextPage>(r =>
            {
                if (Pasta.Page == r.OldPage && r.OldPage != ProvisioningPastaPage.Done)
                {
                    NextPage();
                }
            });
            Do<PastaBack>(r =>
            {
                var index = Array.IndexOf(SignInPages, Pasta.Page);
                if (Pasta.Page == r.OldPage && index > 0 && r.OldPage != ProvisioningPastaPage.Done)
                {
                    ToPage(SignInPages[index - 1]);
                }
            });
            Do<PastaClearErrorRequest>(r =>
            {
                if (Pasta.UserError.ErrorCode == r.UserError)
                {
                    UserError(ProvisioningPastaError.Success);
                }
            });
            Do<PastaClearLaunchStatus>(r =>
            {
                Pasta.LaunchStatus = ProvisioningLaunchStatus.None;
                Changed(_state.Provisioning);
            });
            Do<PastaRejoinMomRequest>(r => JoinMeeting(_momMeeting ?? throw new EcapiException(EngineError.WrongPage, "There is no meeting-only session to rejoin"),
                                                       CallType.Default, true));
            Do<PastaQuiesceRequest>(r =>
            {
                _state.Provisioning.Status = ProvisioningStatus.Quiesced;
                Changed(_state.Provisioning);
            });
            Do<PastaDequiesceRequest>(r =>
            {
                _state.Provisioning.Status = StatusOf(Pasta.Page);
                Changed(_state.Provisioning);
            });
            Do<PastaResetRequest>(r => SignOut());
        }

        /// <summary>
        /// Fills in the account of the user who has just signed in: unpaid, with billing pages on
        /// this machine.
        /// </summary>
        private void SignedIn()
        {
            var email = _state.Provisioning.Username;
            _profiles[email] = _profile;
            var name = (_profile.FirstName + " " + _profile.SecondName).Trim();
            var self = Person(new ECAPINumber { Type = NumberType.Email, Number = email, DisplayNumber = email }, name);
            _self = self;
            if (Address(_profile.Phone) is ECAPINumber phone && Met(phone) == null)
            {
                self.Numbers.Add(phone);
            }
            var account = _state.Account;
            account.Username = email;
            account.UserUid = self.UserUid;
            account.DisplayName = name;
            account.Avatar = self.Avatar;
            account.Numbers = NumbersBesideEmail(self);
            account.CanManageConferences = true;
            account.CanRecordVoicemailGreeting = true;
            account.UserActive = PhoneStatus.Normal;
            account.Org = new OrgDetails { Name = _profile.Org, UserCount = 1 };
            account.Plan = new StoragePlan
            {
                Name = "Basic",
                PlanBillingName = "Basic",
                OfferUpgrade = true,
                CanUpgradeBilling = true,
                ShowBasicLozenge = true,
                Host = new HostDetails { LicenceType = ECAPIHostLicenceType.Unlicensed },
                Storage = new StorageDetails { User = new StorageQuota() },
            };
            account.Links = new QuotaLinks { Plans = PagesBase + "billing/plans", Upgrade = PagesBase + "billing/upgrade" };
            _momMeeting = null;
            Pasta.CanRejoinMom = false;
            _state.Setup.EvsipConnected = true;
            Changed(_state.Setup, _state.Provisioning);
            Presence();
        }

        private void SignOut()
        {
            var prov = _state.Provisioning;
            prov.OldUsername = prov.Username ?? prov.OldUsername;
            prov.Username = null;
            prov.OrgName = null;
            _profile = null;
            _self = null;
            _chats.Clear();
            _people.Clear();
            _withoutAccount.Clear();
            _recentCalls.Clear();
            _calls.Clear();
            _state.Calls.Calls.Clear();
            ForgetOthers();
            _state.Account = new AccountStateSection { DND = new DNDStateSection { Supported = true }, AppPrompt = ECAPIAppBanner.None };
            _state.Setup.EvsipConnected = false;
            Changed(_state.Calls, _state.Setup);
            ChatsChanged();
            Presence();
            UserError(ProvisioningPastaError.Success);
            ToPage(ProvisioningPastaPage.Email);
        }
    }
}
