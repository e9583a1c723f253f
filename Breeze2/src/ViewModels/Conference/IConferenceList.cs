/*
 * Declares where a calendar connection can be started from, its outcomes (Google, Microsoft or
 * cancelled) and a contract for selecting conferences in a list.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Breeze2.ViewModels.ChatList;
using NodaTime;
using Serilog;
using CyviVex;
using CyviVex.ECAPI;
using Breeze2.Views.Call;

namespace Breeze2.ViewModels.Conference
{
    public enum ConnectCalendarFrom
    {
        TodayTab,
        MeetingsTab,
        AccountTab
    }

    public enum ConnectCalendarResult
    {
        Google,
        Microsoft,
        Cancelled
    }

	public interface IConferenceList
	{
		/// <summary>
		/// The date is nullable, so a conference can be selected by id alone.
		/// </summary>
		Task SelectConferenceById(string id, DateTime? date);
		bool HaveConferenceSelected { get; }
        Task MakeVisible(bool visible);
    }
}
