/*
 * Holds up to five suggested contacts for the home view, with a movable selection over them.
 * ConsumeStateImpl fetches the suggestions when the state's ChangeSeq is newer than Counter and
 * replaces Suggestions, which clears any selection. Showing the list needs both the V1 capability,
 * updated from capability change events, and a non-empty list. MoveSelection and InvokeSelected
 * act on SelectedItem, whose setter keeps each view model's Selected flag in step with the current
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using Breeze2.Utils;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Home {
	public class SuggestedContactsListViewModel : EcapiViewModel<SuggestedContactsStateSection>, ISelectableList {
		private const int MAX_SUGGESTED_CONTACTS = 5;

		/// <summary>
		/// Algorithm name from the last response that had contacts; it is passed to every
		/// suggestion view model built from that response.
		/// </summary>
		private string _algorithm;
		private readonly SuggestedContactClickedLocation _location;
		private readonly IEcapiClient _ecapiClient;
		private readonly Controller.Actions.IActionReceiver _actionReceiver;
		private readonly IEcapiCloudContactsInterface _ecapiCloudContactsInterface;
		private bool _suggestedContactsV1Enabled;
		private List<SuggestedContactViewModel> _suggestions;
		private SuggestedContactViewModel _selectedItem;

		public SuggestedContactsListViewModel(IEcapiClient client, Controller.Actions.IActionReceiver actionReceiver,
			SuggestedContactClickedLocation location) : base(client) {
			_location = location;
			_ecapiClient = client;
			_actionReceiver = actionReceiver;
			_ecapiCloudContactsInterface = new EcapiCloudContactsInterface(client);
			Suggestions = new List<SuggestedContactViewModel>();
			Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
		}

		private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e) {
			// The list stays hidden and MoveSelection does nothing until this capability is
			// reported true.
			SuggestedContactsV1Enabled = e.Get(ECAPIEndpointCapability.EnableDisplaySuggestedContactsOnTodayTabV1);
		}

		public bool SuggestedContactsV1Enabled {
			get { return _suggestedContactsV1Enabled; }
			private set {
				if(_suggestedContactsV1Enabled == value) {
					return;
				}

				_suggestedContactsV1Enabled = value;

				Changed("ShowSuggestedContactsList");
				Changed("SuggestedContactsV1Enabled");
			}
		}

		public bool ShowSuggestedContactsList => SuggestedContactsV1Enabled && Suggestions.Count > 0;

		public List<SuggestedContactViewModel> Suggestions {
			get { return _suggestions; }
			private set {
				// Reference comparison: each fetch produces a new list, so every consume replaces
				// it and clears the selection.
				if(Equals(Suggestions, value)) {
					return;
				}

				_suggestions = value;

				Changed("ShowSuggestedContactsList");
				OnSuggestionsChanged();

				Changed("Suggestions");
			}
		}

		protected override async Task ConsumeStateImpl(SuggestedContactsStateSection state) {
			if(state.ChangeSeq > Counter) {

				// A null response or null Contacts gives an empty list, which hides the list; only
				// the first MAX_SUGGESTED_CONTACTS entries are kept, so eight returned contacts
				// give five view models.
				var response = await _ecapiCloudContactsInterface.GetSuggestedContacts();
				var newSuggestions = new List<SuggestedContactViewModel>();
				if(response?.Contacts != null) {
					_algorithm = response.Algorithm;

					foreach(SuggestedContact suggestion in response.Contacts.Take(MAX_SUGGESTED_CONTACTS)) {
						newSuggestions.Add(new SuggestedContactViewModel(suggestion, _algorithm, _location, _ecapiClient, _actionReceiver));
					}
				}

				Suggestions = newSuggestions;

				// Counter advances only after the fetch completes and Suggestions is set.
				Counter = state.ChangeSeq;
			}
		}

		public void OnSuggestionsChanged() {
			RemoveSelection();
		}

		public SuggestedContactViewModel SelectedItem {
			get { return _selectedItem; }
			private set {
				if(Equals(_selectedItem, value)) {
					return;
				}

				// Old and new values are captured around the assignment so the previous item can
				// be deselected and the new one flagged.
				var oldItem = SelectedItem;
				_selectedItem = value;
				var newItem = SelectedItem;

				OnSelectedItemChanged(oldItem, newItem);
				Changed("SelectedItem");
			}
		}

		public void OnSelectedItemChanged(object oldVal, object newVal) {

			if(oldVal is SuggestedContactViewModel vm) {
				vm.Selected = false;
			}

			if(newVal is SuggestedContactViewModel newVM) {
				newVM.Selected = true;
			}
		}

        public bool InvokeSelected() {
            if (SelectedItem == null) {
                return false;
            }

            // Returns false when nothing is selected; otherwise runs the selected contact's click
            // command with a null parameter.
            SelectedItem.ClickCommand.Execute(null);
            return true;
        }

		public bool MoveSelection(bool downwards, bool mayCreateSelection) {
			if(!SuggestedContactsV1Enabled) {
				return false;
			}

			var selection = SelectedItem;
			// The helper works on a local copy passed by ref; assigning it back through the setter
			// updates the Selected flags and reports a change only if the item differs.
			var didMove = SelectableListHelper.MoveSelection(downwards, mayCreateSelection, Suggestions, ref selection);
			SelectedItem = selection;

			return didMove;
		}

		public void RemoveSelection() {
			SelectedItem = null;
		}
	}
}
