using CyviVex.ECAPI;
using System;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    public interface IEcapiNotificationsInterface {
        /// <summary>
        /// Notifications pages through updates in batches of up to this size.
        /// </summary>
        int BatchSize { get; } // The maximum number of notifications the ecapi will send each update. Can't be const, as it may change after ECAPI boot, no harm in making it read-only
        /// <summary>
        /// A null changeSeq requests notifications without a starting sequence.
        /// </summary>
        Task<NotificationsUpdate> Notifications(long? changeSeq);
        Task TimedDND(DateTime endtime);
        Task FinishDND();
    }
}
