/*
 * Builds the sidebar. SidebarViewModel owns the DND and upgrade child view models plus one
 * SidebarButtonViewModel per navigation view. Each ECAPI state it consumes goes to both children
 * first, and only then are badge counts and the basic-plan lozenge flag recomputed. Each button
 * posts a SwitchViewAction for its own view, and its Active flag compares that view against an
 * ActiveView property carrying the ProxiedFromParent attribute. When the recent-calls badge drops
 * to zero, a toast action hiding call notifications is also posted.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Support;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Notifications;
using UpdateTimer = Breeze2.Support.UpdateTimer;
using Bread = CyviVex.Notifications.Bread;
using ECAPI = CyviVex.ECAPI;

namespace Breeze2.ViewModels.Toolbar
{
    public class SidebarButtonViewModel : ChildViewModel<SidebarViewModel>
    {
        private readonly ControllerView _view;
        private readonly IActionReceiver _actionReceiver;

        private ControllerView PrivateActiveView;
        private long PrivateBadgeCount;

        /// <summary>
        /// Changing the view also raises Active, because Active is computed from this value.
        /// </summary>
        [ProxiedFromParent]
        private ControllerView ActiveView
        {
            get { return PrivateActiveView; }
            set
            {
                if (PrivateActiveView == value) return;
                PrivateActiveView = value;
                Changed("Active");
                Changed();
            }
        }

        public SidebarButtonViewModel(SidebarViewModel parent, ControllerView view, IActionReceiver actionReceiver) :
            base(parent)
        {
            _view = view;
            _actionReceiver = actionReceiver;
            // Only the Home button subscribes to the update timer, so DayOfTheMonth is
            // re-announced only on that instance.
            if (view == ControllerView.Home)
            {
                UpdateTimer.Elapsed += UpdateTimer_Elapsed;
            }
        }

        public bool Active { get { return ActiveView == _view; } }
        public long BadgeCount
        {
            get { return PrivateBadgeCount; }
            set
            {
                if (PrivateBadgeCount == value) return;
                PrivateBadgeCount = value;
                Changed();
            }
        }
        public ICommand SelectViewCommand {
            get
            {
                return new AsyncCommand(async _ =>
                    await _actionReceiver.Post(new SwitchViewAction {View = _view}));
            }
        }

        public string DayOfTheMonth
        {
            // Uses the local day number without padding; the 7th renders as "7".
            get { return String.Format("{0}", DateTime.Now.Day); }
        }

        private void UpdateTimer_Elapsed(object sender, DateTime now)
        {
            Changed("DayOfTheMonth");
        }
        
    }

    public class SidebarViewModel : EcapiViewModel<ECAPI.State>
    {
        private readonly IActionReceiver _actionReceiver;

        private ControllerView PrivateActiveView;
        private bool PrivateShowBasicLozenge;

        public ControllerView ActiveView
        {
            get { return PrivateActiveView; }
            set
            {
                if (PrivateActiveView == value) return;
                PrivateActiveView = value;
                Changed();
            }
        }

        public DNDViewModel DNDViewModel { get; }
        public UpgradeViewModel UpgradeViewModel { get; }

        public SidebarButtonViewModel TodayButtonVM { get; }

        public SidebarButtonViewModel FavouritesButtonVM { get; }

        public SidebarButtonViewModel ChatsButtonVM { get; }

        public SidebarButtonViewModel MeetingsButtonVM { get; }

        public SidebarButtonViewModel CallsButtonVM { get; }

        public SidebarButtonViewModel AccountButtonVM { get; }

        public bool ShowBasicLozenge
        {
            get { return PrivateShowBasicLozenge; }
            private set
            {
                if (PrivateShowBasicLozenge == value) return;
                PrivateShowBasicLozenge = value;
                Changed();
            }
        }

        public SidebarViewModel(ECAPI.IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            _actionReceiver = actionReceiver;
            DNDViewModel = new DNDViewModel(client, actionReceiver);
            UpgradeViewModel = new UpgradeViewModel(client, actionReceiver);
            TodayButtonVM = new SidebarButtonViewModel(this, ControllerView.Home, actionReceiver);
            FavouritesButtonVM = new SidebarButtonViewModel(this, ControllerView.Favorites, actionReceiver);
            ChatsButtonVM = new SidebarButtonViewModel(this, ControllerView.Recents, actionReceiver);
            MeetingsButtonVM = new SidebarButtonViewModel(this, ControllerView.Meetings, actionReceiver);
            CallsButtonVM = new SidebarButtonViewModel(this, ControllerView.RecentCalls, actionReceiver);
            AccountButtonVM = new SidebarButtonViewModel(this, ControllerView.Account, actionReceiver);
        }

        /// <summary>
        /// Only the Today, Favourites, Chats and Calls badges are assigned here, so the Meetings
        /// and Account badges keep their initial value of zero.
        /// </summary>
        protected override async Task ConsumeStateImpl(ECAPI.State state)
        {
            // Both children consume the same state concurrently, and the sidebar waits for both
            // before updating its own badges.
            await Task.WhenAll(DNDViewModel.ConsumeState(state),
                UpgradeViewModel.ConsumeState(state));
            
            // The Today badge counts conferences in the Now, NowQuiet or Soon states. The query is
            // lazy and is evaluated once, by Count.
            var joinable =
                state.Conferences.Conferences.Where(
                    conf =>
                        conf.State == ScheduledConfState.Now ||
                        conf.State == ScheduledConfState.NowQuiet ||
                        conf.State == ScheduledConfState.Soon);

            TodayButtonVM.BadgeCount = joinable.Count();
            FavouritesButtonVM.BadgeCount = state.Im.Searches[ImCannedSearchType.Favourites].BadgeCount;
            ChatsButtonVM.BadgeCount = state.Im.Searches[ImCannedSearchType.All].BadgeCount;

            // A missing account or plan yields false.
            ShowBasicLozenge = state.Account?.Plan?.ShowBasicLozenge ?? false;
            
            // The old calls badge must be read before it is overwritten, because the toast is
            // hidden only on a drop from a positive count to zero: 3 to 0 hides it, while 0 to 0
            // or 3 to 1 does nothing.
            var newBadgeCount = state.Im.Searches[ImCannedSearchType.RecentCalls].BadgeCount;
            var clearToast = CallsButtonVM.BadgeCount > 0 && newBadgeCount == 0; 
            CallsButtonVM.BadgeCount = newBadgeCount;
            if (clearToast)
            {
                await _actionReceiver.Post(new ToastAction
                {
                    Hide = Bread.GetHideDetails(Groups.Calls)
                });
            }
            
        }
    }
}
