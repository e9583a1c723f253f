/*
 * Describes a conference card with display text, active and detailed flags and two commands, along
 * with a provider that exposes these cards.
 */
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Breeze2.ViewModels.Chat;
using System.Windows.Input;
using Breeze2.ViewModels.Conference;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Home
{
	public interface IConferenceCard
	{
		bool Active { get; }
		string Name { get; }
		string Time { get; }
		bool IsDetailed { get; }
		string Rooms { get; }
        ICommand ButtonCommand { get; }
		ICommand ClickCommand { get; }
	}

	public interface IHomeConferenceProvider
	{
		Task MakeVisible(bool visible);
		/// <summary>
		/// Cards is an ObservableCollection, so bound views are notified of additions and removals.
		/// </summary>
		ObservableCollection<IConferenceCard> Cards { get; }
	}
}
