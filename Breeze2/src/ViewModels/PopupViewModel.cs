using System;
using System.Windows;
using System.Windows.Input;

namespace Breeze2.ViewModels
{

/*
 *  Responsible for common behaviour of popup view-models
 *  They need to: 
 *  - know how to create and display a window for the view
 *  - set the view window as their DataContext, and link to their properties
 *  - clear/reset themselves when closing.
 */

    public abstract class PopupViewModel : ViewModel
    {
        public event EventHandler CloseEvent = null;

        public void RequestClose()
        {
            // Passes null as event args; subscribers should not read them.
            CloseEvent?.Invoke(this, null);
        }
    }

    public abstract class PopupWindowService : IWindowService
    {
        protected abstract Window GetWindow();

        /// <summary>
        /// Defaults the owner to the application's main window, which must exist when this is
        /// called.
        /// </summary>
        protected PopupWindowService(PopupViewModel dataContext) : this(dataContext, App.Current.MainWindow) {}
        protected PopupWindowService(PopupViewModel dataContext, Window ownerWindow)
        {
            _dataContext = dataContext;
            _ownerWindow = ownerWindow;
        }

        public Window CreateWindow()
        {
            var window = GetWindow();
            window.DataContext = _dataContext;

            // Handlers are added on every CreateWindow call, so calling it twice on one view model
            // makes a close request close every open window created from it.
            EventHandler closeHandler = (object sender, EventArgs args) => { window.Close(); };
            _dataContext.CloseEvent += closeHandler;
            // Runs for every close path: a close request, Escape, or the window's own close
            // button.
            window.Closed += (object sender, EventArgs args) => { _dataContext.CloseEvent -= closeHandler; OnClose(); };  // handles window close buttons
            window.KeyDown += (object sender, KeyEventArgs args) =>
            {
                if (args.Key == Key.Escape) window.Close();
            };
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner; // Centre popup about main window (even if locked)
            // Owner is set before Show so the centre-on-owner startup location takes effect.
            window.Owner = _ownerWindow;
            window.Show();
            window.Activate();

            return window;
        }

        protected virtual void OnClose() {}

        private readonly PopupViewModel _dataContext;
        private readonly Window _ownerWindow;
    }
}
