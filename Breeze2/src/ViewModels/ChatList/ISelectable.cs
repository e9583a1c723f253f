/*
 * Declares a selection command and a directional selection change that returns a nullable int.
 */
using System.Windows.Input;

namespace Breeze2.ViewModels.ChatList
{
    public interface ISelectable
    {
        ICommand SelectedCommand { get; }
        int? ChangeSelection(bool down);
	}
}
