/*
 * Commands for the floating call toolbar. Each one works only when the DataContext is a
 * CallViewModel and first brings the call window forward through its CallController.
 * Add-participant, participants and chat then forward a UI event naming their button with Open set
 * to true; Enlarge only brings the window forward.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.ViewModels.Call;
using CyviVex.Common;

namespace Breeze2.Views.Call
{
    public partial class CallFloatingWindowToolbar : UserControl
    {
        public CallFloatingWindowToolbar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every read of a command property returns a new BasicCommand, and the DataContext is read
        /// when the command runs, not when it is created.
        /// </summary>
        public ICommand AddParticipantCommand
        {
            get
            {
                return new BasicCommand(_ =>
                {
                    var cvm = this.DataContext as CallViewModel;
                    if (cvm == null)
                    {
                        return;
                    }

                    cvm.CallController.ForegroundAndSwitchCallWindow(AppWindowType.Call);
                    cvm.CallController.ForwardCallUIEvent(new CallUIEventArgs(CallUIEvents.AddParticipantButton, true));
                });
            }
        }

        public ICommand ShowParticipantsCommand
        {
            get
            {
                return new BasicCommand(_ =>
                {
                    var cvm = this.DataContext as CallViewModel;
                    if (cvm == null)
                    {
                        return;
                    }

                    cvm.CallController.ForegroundAndSwitchCallWindow(AppWindowType.Call);
                    cvm.CallController.ForwardCallUIEvent(new CallUIEventArgs(CallUIEvents.ParticipantsButton, true));
                });
            }
        }

        public ICommand ShowChatCommand
        {
            get
            {
                return new BasicCommand(_ =>
                {
                    var cvm = this.DataContext as CallViewModel;
                    if (cvm == null)
                    {
                        return;
                    }

                    cvm.CallController.ForegroundAndSwitchCallWindow(AppWindowType.Call);
                    cvm.CallController.ForwardCallUIEvent(new CallUIEventArgs(CallUIEvents.ChatButton, true));
                });
            }
        }

        public ICommand EnlargeCommand
        {
            get
            {
                return new BasicCommand(_ =>
                {
                    var cvm = this.DataContext as CallViewModel;
                    if (cvm == null)
                    {
                        return;
                    }

                    // Unlike the other commands, this one forwards no UI event.
                    cvm.CallController.ForegroundAndSwitchCallWindow(AppWindowType.Call);
                });
            }
        }
    }
}
