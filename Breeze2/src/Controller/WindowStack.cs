/*
 * Holds modal view models in two forms: a map from each popup kind to its modal, and a stack of
 * modals. The class has no behaviour of its own, so the code that pushes and pops keeps the order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Breeze2;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.ViewModels;
using Breeze2.ViewModels.Chat;
using Serilog;
using CyviVex.Common;

namespace Breeze2.Controller {
    internal class WindowStack {
        public readonly Dictionary<Breeze2Popup, IModal> VMs = new Dictionary<Breeze2Popup, IModal>();
        public readonly Stack<IModal> Stack = new Stack<IModal>();
    }
}
