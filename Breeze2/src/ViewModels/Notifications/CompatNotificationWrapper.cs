/*
 * Keeps an observable list of toast view models for the Windows 7 toast format. Each Create call
 * turns a Bread into a view model and appends it. Its Expired command runs the Bread's Dismissed
 * command and then drops that entry from the list.
 */
using Breeze2.Controller.Actions;
using CyviVex.Common;
using CyviVex.Notifications;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Breeze2.ViewModels.Notifications
{
  public class CompatToastViewModel
  {
    public String Heading { get; set; }
    public String Body { get; set; }
    public ICommand Clicked { get; set; }
    public ICommand Expired { get; set; }
  }

  public class CompatNotificationWrapper : IToastWrapper
  {
    private readonly ObservableCollection<CompatToastViewModel> _toasts = new ObservableCollection<CompatToastViewModel>();
    public ObservableCollection<CompatToastViewModel> Toasts => _toasts;

    public void Create(Bread bread)
    {
      AsyncCommand expired = bread.Dismissed;
      var vm = new CompatToastViewModel
        {
          Heading = bread.Heading,
          Body = bread.Body,
          Clicked = bread.Activated,
        };
      // Capturing vm lets the command remove exactly this entry, and a null Dismissed command is
      // skipped.
      vm.Expired = new BasicCommand((object arg) =>
                                    {
                                      expired?.Execute(arg);
                                      _toasts.Remove(vm);
                                    });

      _toasts.Add(vm);
    }

    public ToastFormat Format { get { return ToastFormat.Windows7; } }
  }
}
