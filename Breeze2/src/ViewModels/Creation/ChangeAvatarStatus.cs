/*
 * Three states for an avatar edit: unset, changed or unchanged.
 */
using CyviVex.ECAPI;
using System.Windows;

namespace Breeze2.ViewModels.Creation
{
	public enum ChangeAvatarStatus
	{
		Unset,
		Change,
		Unchanged
	}
}
