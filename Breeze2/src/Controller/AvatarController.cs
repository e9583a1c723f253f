/*
 * Keeps one AvatarViewModel per target id in a cache owned by the most recently constructed
 * controller, which the static Base points to. Static Get calls read and fill Base's cache.
 * ConsumeStateImpl fetches the avatars changed since Counter and pushes them into this instance's
 * own cache. AvatarNotFound resets a cached entry and reports the missing file through the chat
 * interface. Cleanup or Dispose clears Base only if it still points here, then disposes every
 * cached view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Chat;
using CyviVex.ECAPI;

namespace Breeze2.Controller {
    public class AvatarController : ControllerBase<ImStateSection>, IDisposable {
        /// <summary>
        /// Keyed by target id; entries live until Cleanup, which disposes them.
        /// </summary>
        private readonly Dictionary<string, AvatarViewModel> _vms = new Dictionary<string, AvatarViewModel>();

        private readonly IEcapiChatInterface _ecapiChatInterface;

        public static AvatarController Base { get; private set; }

        private bool _disposed;

        public AvatarController(IEcapiClient client, Actions.IActionReceiver actionReceiver)
            : base(client, actionReceiver) {
            _ecapiChatInterface = new EcapiChatInterface(client);

            Counter = 0;
            // Each new controller replaces the previous one as Base; the earlier instance keeps
            // its own cache.
            Base = this;
        }

        public void Cleanup() {
            // This guard stops the disposal of an older controller from detaching a newer one that
            // has taken over Base.
            if (Base == this) {
                Base = null;
            }

            foreach (var vm in _vms.Values) {
                vm.Dispose();
            }

            _vms.Clear();
        }

        public void Dispose() {
            if (_disposed) {
                return;
            }

            _disposed = true;

            Cleanup();
        }

        public static AvatarViewModel Get(string targetId) {
            // With no live Base nothing can be cached, so callers get null rather than an uncached
            // view model.
            if (targetId == null || Base == null) {
                return null;
            }

            AvatarViewModel mainVm;
            if (!Base._vms.TryGetValue(targetId, out mainVm)) {
                // We don't have a cached result, create one, store it against the target id
                mainVm = new AvatarViewModel(targetId, Base);
                Base._vms[targetId] = mainVm;
            }

            return mainVm;
        }

        public static AvatarViewModel Get(ImAvatar avatar) {
            // An avatar without a target id can't be cached. A throwaway view model with an empty
            // id and no controller is built instead, and it is filled from the avatar if there is
            // one.
            if (avatar?.TargetId == null) {
                var newVm = new AvatarViewModel(string.Empty, null);
                if (avatar != null) {
                    newVm.Update(avatar);
                }

                return newVm;
            }

            // This returns null when Base is null, hence the null-conditional Update.
            var vm = Get(avatar.TargetId);
            vm?.Update(avatar);

            return vm;
        }

        /// <summary>
        /// Results are applied to this controller's own cache, whether or not it is still Base.
        /// </summary>
        private void UpdateCacheItem(AvatarResult result) {
            var vm = GetOrCreateOwn(result.Target);
            vm.Update(result);
        }

        private void ResetCacheItem(string targetId) {
            var vm = GetOrCreateOwn(targetId);
            // Passing a null result clears what the view model holds for this target.
            vm.Update((AvatarResult)null);
        }

        private AvatarViewModel GetOrCreateOwn(string targetId) {
            AvatarViewModel vm;
            if (!_vms.TryGetValue(targetId, out vm)) {
                vm = new AvatarViewModel(targetId, this);
                _vms[targetId] = vm;
            }

            return vm;
        }

        public async Task<string> DownloadHighRes(string targetId) {
            return await _ecapiChatInterface.ImAvatarDownloadHighRes(targetId);
        }

        public async Task AvatarNotFound(string targetId) {
            if (targetId == null) {
                throw new InvalidOperationException("cannot have a cached avatar with a null targetId");
            }

            ResetCacheItem(targetId);
            await _ecapiChatInterface.ImAvatarFileNotFound(targetId);
        }

        protected override async Task ConsumeStateImpl(ImStateSection state) {
            // The lifted comparison is false when Avatars is null, so nothing is fetched. Example:
            // with Counter 5 and ChangeSeq 8, the changes since 5 are fetched and Counter becomes
            // 8. A ChangeSeq of 5 or less does nothing.
            if (state.Avatars?.ChangeSeq > Counter) {
                var results = await _ecapiChatInterface.ImAvatars(Counter);
                foreach (var result in results ?? new List<AvatarResult>()) {
                    UpdateCacheItem(result);
                }

                // Counter advances only after every result has been applied, so if the fetch
                // throws it stays where it was.
                Counter = state.Avatars.ChangeSeq;
            }
        }
    }
}
