/*
 * Disposable subscription handle whose Subscribed task yields a bool result.
 */
using CyviVex.ECAPI;
using System.Threading.Tasks;

namespace Breeze2.Controller {
    public interface ISubscriptionGuard : System.IDisposable {
        string Id { get; }
        Task<bool> Subscribed { get; }
    }
}
