/*
 * Sends the Pasta provisioning requests, plus a keychain-error clear, through a shared
 * IEcapiClient. Every public method builds one request, awaits the client and logs any Error
 * without throwing, so failures show up only in the log. Some requests attach the system locale
 * name from L10n. New-user requests also attach a TZDB time-zone id, which is derived from the
 * local time zone through NodaTime's Windows mapping and falls back to Etc/UTC when no mapping is
 * found.
 */
using Breeze2.Utils;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using L10n = CyviVex.Controls.L10n;

namespace Breeze2.Controller.ECAPI
{
    public class EcapiEndpointInterface : IEcapiEndpointInterface
    {
        /// <summary>
        /// Shared client that sends every request in this class; it is set once by the constructor.
        /// </summary>
        private readonly IEcapiClient _ecapiClient;

        public EcapiEndpointInterface(IEcapiClient client)
        {
            _ecapiClient = client;
        }

        public async Task PastaReset()
        {
            PastaResetRequest req = new PastaResetRequest();
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        /// <summary>
        /// The locale name is taken from L10n.SystemLocale when the request is built.
        /// </summary>
        public async Task PastaEmail(string username)
        {
            PastaEmailRequest req = new PastaEmailRequest { Username = username, Locale = L10n.L10n.SystemLocale.Name };
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        public async Task PastaResendEmail()
        {
            PastaResendEmailRequest req = new PastaResendEmailRequest();
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        public async Task PastaActivate(string code)
        {
            PastaActivateRequest req = new PastaActivateRequest { Code = code };
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        /// <summary>
        /// The page is sent as OldPage; PastaBack below sends the same field in a different request
        /// type.
        /// </summary>
        public async Task PastaNextPage(ProvisioningPastaPage page)
        {
            PastaNextPage req = new PastaNextPage { OldPage = page };
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        public async Task PastaBack(ProvisioningPastaPage page)
        {
            PastaBack req = new PastaBack { OldPage = page };
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        /// <summary>
        /// Sends the page, the error (as UserError) and the ok flag together in one request.
        /// </summary>
        public async Task PastaClearError(ProvisioningPastaPage page, ProvisioningPastaError error, bool ok)
        {
            PastaClearErrorRequest req = new PastaClearErrorRequest() { Page = page, UserError = error, Ok = ok };
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        public async Task PastaClearLaunchStatus()
        {
            PastaClearLaunchStatus req = new PastaClearLaunchStatus();
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        /// <summary>
        /// Maps TimeZoneInfo.Local to a TZDB id. A local id of exactly "UTC" returns Etc/UTC at
        /// once. Otherwise the id is looked up in NodaTime's Windows primary mapping and then made
        /// canonical; for example, "W. Europe Standard Time" maps to "Europe/Berlin". An id with no
        /// Windows mapping, such as one that is already an IANA id, falls back to Etc/UTC.
        /// </summary>
        private String GetTimezone()
        {
            var tz = TimeZoneInfo.Local;
            if (tz.Id == "UTC")
                return "Etc/UTC";

            var tzMap = NodaTime.TimeZones.TzdbDateTimeZoneSource.Default;
            // The bool that TryGetValue returns is ignored; a failed lookup leaves canonical null,
            // and the next line tests for that instead.
            tzMap.WindowsMapping.PrimaryMapping.TryGetValue(tz.Id, out var canonical);
            // CanonicalIdMap turns an alias id into its canonical TZDB id, so the value sent is
            // the canonical form.
            return canonical != null ? tzMap.CanonicalIdMap[canonical] : "Etc/UTC";
        }

        public async Task PastaNewUser(string firstname, string secondname)
        {
            // The time zone and the locale are both worked out again on each call.
            PastaNewUserRequest req = new PastaNewUserRequest { FirstName = firstname, SecondName = secondname, Timezone = GetTimezone(), Locale = L10n.L10n.SystemLocale.Name };
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        public async Task PastaSetPhoneNumber(string number)
        {
            PastaSetPhoneNumberRequest req = new PastaSetPhoneNumberRequest { Number = number };
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        public async Task PastaNewOrg(string name, string subdomain)
        {
            PastaNewOrgRequest req = new PastaNewOrgRequest { Name = name };
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        /// <summary>
        /// The list is copied into an array for Emails, so an empty list sends an empty array; a
        /// null list throws here before anything is sent.
        /// </summary>
        public async Task PastaInviteUsers(List<string> emails)
        {
            PastaInviteRequest req = new PastaInviteRequest { Emails = emails.ToArray() };
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        public async Task PastaRejoinMom()
        {
            PastaRejoinMomRequest req = new PastaRejoinMomRequest();
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        /// <summary>
        /// Not a Pasta request, but handled the same way: send the request, then log any error.
        /// </summary>
        public async Task KeychainErrorClear()
        {
            KeychainErrorClear req = new KeychainErrorClear();
            Error err = await _ecapiClient.Request(req);
            err?.Log();
        }

        /// <summary>
        /// Carries only the locale name.
        /// </summary>
        public async Task PastaABSignUpTest()
        {
            PastaABSignUpTestRequest req = new PastaABSignUpTestRequest { Locale = L10n.L10n.SystemLocale.Name };
            Error res = await _ecapiClient.Request(req);
            res?.Log();
        }
    }
}
