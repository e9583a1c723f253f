/*
 * Wraps one phone number for display, exposing its number type, a click command built from the
 * supplied AsyncCommand, and a DialAction for that number.
 */
using System.Windows.Input;

using Breeze2.Controller.Actions;

using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Chat
{
    public class ContactInfo : ViewModel
    {
        public ECAPINumber Number { get; }
        public NumberType Type => Number.Type;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            private set
            {
                if (object.Equals(_clickCommand, value)) return;
                _clickCommand = value;
                Changed();
            }
        }

        public ContactInfo(ECAPINumber number, AsyncCommand clickCommand)
        {
            Number = number;
            ClickCommand = new AsyncCommand(clickCommand, this);
        }

        /// <summary>
        /// Each read builds a new DialAction carrying this number.
        /// </summary>
        public DialAction DialAction => new DialAction { Number = Number };
    }
}
