/*
 * Contract for fetching notification updates by change sequence and for starting or finishing
 * timed DND.
 */
using CyviVex.ECAPI;
using System;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI
{
    public interface IEcapiNotificationsInterface
    {
        Task<NotificationsUpdate> Notifications(long? changeSeq);
        Task TimedDND(DateTime endTime);
        Task FinishDND();
    }
}
