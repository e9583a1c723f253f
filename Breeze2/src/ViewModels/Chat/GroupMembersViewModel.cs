/*
 * Splits a group's members into two live-filtered, sorted views, one of active internal members
 * and one of active external members. Each view lists admins first and then the rest by name. Each
 * view's count is taken at construction and retaken whenever that view reports a collection
 * change. The counts choose localization keys for the two section headers, and each count change
 * pushes the matching key and count through SetL10nValues. The internal header depends on whether
 * any external members exist, so a change in the external count also refreshes it.
 */
namespace Breeze2.ViewModels.Chat {
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Windows.Data;
	using Support;

	public class GroupMembersViewModel : ViewModel {
		public GroupMembersViewModel(ObservableCollection<MemberViewModel> members) {
			_l10n = new CyviVex.Controls.L10n.L10n(false);
			
			ExternalMembers = new CollectionViewSource {
				IsLiveFilteringRequested = true, 
				IsLiveSortingRequested = true
			};
			ExternalMembers.Filter += FilterExternal;
			// IsAdmin descending puts admins before other members, and Name then orders each of
			// the two groups alphabetically.
			ExternalMembers.SortDescriptions.Add(new SortDescription(nameof(MemberViewModel.IsAdmin), ListSortDirection.Descending));
			ExternalMembers.SortDescriptions.Add(new SortDescription(nameof(MemberViewModel.Name), ListSortDirection.Ascending));
			// Source is assigned after the filter and sorting are in place, so the first View is
			// built with them.
			ExternalMembers.Source = members;
			// The counts are computed once here and then updated on view changes.
			ExternalMembers.View.CollectionChanged += ExternalMembersChanged;
			NumberExternalMembers = ExternalMembers.View.Count();
			
			InternalMembers = new CollectionViewSource {
				IsLiveFilteringRequested = true, 
				IsLiveSortingRequested = true
			};
			InternalMembers.Filter += FilterInternal;
			InternalMembers.SortDescriptions.Add(new SortDescription(nameof(MemberViewModel.IsAdmin), ListSortDirection.Descending));
			InternalMembers.SortDescriptions.Add(new SortDescription(nameof(MemberViewModel.Name), ListSortDirection.Ascending));
			InternalMembers.Source = members;
			InternalMembers.View.CollectionChanged += InternalMembersChanged;
			NumberInternalMembers = InternalMembers.View.Count();
		}

		private void FilterInternal(object sender, FilterEventArgs args)
		{
			// Inactive members pass neither filter, so they appear in neither list.
			args.Accepted = args.Item is MemberViewModel item && item.IsActive && !item.IsExternal;
		}

		private void FilterExternal(object sender, FilterEventArgs args)
		{
			args.Accepted = args.Item is MemberViewModel item && item.IsActive && item.IsExternal;
		}
		
		/// <summary>
		/// Recounts the whole filtered view on every reported change rather than adjusting the
		/// count by the change.
		/// </summary>
		private void ExternalMembersChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			NumberExternalMembers = ExternalMembers.View.Count();
		}
		

		private void InternalMembersChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			NumberInternalMembers = InternalMembers.View.Count();
		}
		
		public CollectionViewSource InternalMembers { get; }
		public CollectionViewSource ExternalMembers { get; }

		private int numberExternalMembers;
		public int NumberExternalMembers {
			get => numberExternalMembers;
			private set {
				if (numberExternalMembers == value) return;
				numberExternalMembers = value;
				// Runs on every count change, not only when HaveExternalMembers flips, so the
				// internal header is refreshed either way.
				OnHaveExternalMembersChanged();
				Changed("HaveExternalMembers");
				Changed("InternalMembersHeader");
				Changed(nameof(ExternalMembersHeader));
				OnNumberExternalMembersChanged();
				Changed();
			}
		}

		public bool HaveExternalMembers => NumberExternalMembers > 0;
		public void OnHaveExternalMembersChanged() => UpdateInternalHeader(); // means that the internal header might need to change
		
		/// <summary>
		/// Only counts above 1 use the plural key, so 0 and 1 both use the singular one.
		/// </summary>
		public string ExternalMembersHeader => NumberExternalMembers > 1 ? "group_members_n_externals" : "group_members_1_external";
		public void OnNumberExternalMembersChanged()
		{
			SetL10nValues(ExternalMembersHeader, NumberExternalMembers);
		}
		
		private int numberInternalMembers;
		public int NumberInternalMembers {
			get => numberInternalMembers;
			private set {
				if (numberInternalMembers == value) return;
				numberInternalMembers = value;
				Changed(nameof(InternalMembersHeader));
				OnNumberInternalMembersChanged();
				Changed();
			}
		}

		public void OnNumberInternalMembersChanged() => UpdateInternalHeader();

		private void UpdateInternalHeader()
		{
			SetL10nValues(InternalMembersHeader, NumberInternalMembers);
		}

		public string InternalMembersHeader {
			get {
				// Four keys are possible. With 1 external and 3 internal members the key is
				// group_members_n_internals; with no externals and 3 members it is
				// group_members_n.
				if (HaveExternalMembers) {
					return NumberInternalMembers > 1 ? "group_members_n_internals" : "group_members_1_internal";
				}
				return NumberInternalMembers > 1 ? "group_members_n" : "group_members_1";
			}
		}
	}
}
