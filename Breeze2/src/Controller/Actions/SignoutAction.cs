using Newtonsoft.Json;

namespace Breeze2.Controller.Actions {
    public class SignoutAction : ActionBase {
        /// <summary>
        /// Nullable so a serialised action can carry no sign-in state at all, as opposed to a plain
        /// false.
        /// </summary>
        public bool? SignedIn { get; set; } // Nullable for serialisation purposes
    }
}
