/*
 * Defines a visible, observable list of items, each with a title, a subtitle and selected, typing
 * and archived flags.
 */
using System.Collections.ObjectModel;

namespace Breeze2.ViewModels.ChatList
{
	public interface IPrimaryContentItem
	{
		string Title { get; }
		string Subtitle { get; }
		bool Selected { get; }
		bool Typing { get; }
		bool Archived { get; }
	}

    public interface IPrimaryContent<T>
    {
        ObservableCollection<T> Items { get; }
        bool NoItems { get; }
		bool Visible { get; set; }
	}
}
