/*
 * Carries one conference-list update: its status and mode, an optional subscription date, and the
 * list of ConferenceV2 entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Services;
using System.Windows.Threading;
using Breeze2.Utils;
using NodaTime;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using static CyviVex.Controls.L10n.L10n;


namespace Breeze2.ViewModels.Conference
{
    public class ConferenceListUpdateArgs
    {
        public ECAPIConferenceListStatus Status { get; set; }
        public DateTime? SubscriptionDate { get; set; }
        public ECAPIConferenceListMode Mode { get; set; }
        public List<ConferenceV2> Conferences { get; set; }
    }
}
