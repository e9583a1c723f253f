/*
 * Holds an add-to-group error choice and an email address for a testing panel; the error is picked
 * through SetErrorCommand, which unboxes its parameter to ECAPIAddToGroupError.
 */
using System.Windows.Input;
using Breeze2.Controller;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting {
    public class AddToGroupErrorTestingViewModel : TestingViewModel {
        private ECAPIAddToGroupError error;
        public ECAPIAddToGroupError Error {
            get => error;
            set {
                if (error == value) return;
                error = value;
                Changed(nameof(Error));
            }
        }

        public ICommand SetErrorCommand => new BasicCommand(param => { Error = (ECAPIAddToGroupError) param; });

        private string email = "a@b.c";

        public string Email {
            get => email;
            set {
                if (string.Equals(email, value)) return;
                email = value;
                Changed(nameof(Email));
            }
        }

        public ICommand ShowModalCommand => new AsyncCommand(async _ => {
        });
    }
}
