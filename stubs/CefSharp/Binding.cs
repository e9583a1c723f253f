// Stand-in for the CefSharp browser library: the binding of .NET objects into a page's script,
// written from the app's calls. No page ever runs, so nothing is bound and no binding event is
// raised.
using System;
using CefSharp.Event;
using CefSharp.ModelBinding;

namespace CefSharp
{
    public interface IJavascriptObjectRepository
    {
        /// <summary>
        /// Turns the bound objects' member names into script names; null keeps them as they are.
        /// </summary>
        IJavascriptNameConverter NameConverter { get; set; }

        event EventHandler<JavascriptBindingCompleteEventArgs> ObjectBoundInJavascript;

        void Register(string name, object objectToBind, bool isAsync);

        void UnRegisterAll();
    }
}

namespace CefSharp.ModelBinding
{
    public interface IJavascriptNameConverter
    {
    }
}

namespace CefSharp.Event
{
    public class JavascriptBindingCompleteEventArgs : EventArgs
    {
    }
}

namespace CefSharp.Internals
{
    /// <summary>
    /// Takes registrations, including one under a name already registered, and drops them all on
    /// UnRegisterAll.
    /// </summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        public IJavascriptNameConverter NameConverter { get; set; }

        public event EventHandler<JavascriptBindingCompleteEventArgs> ObjectBoundInJavascript
        {
            add { }
            remove { }
        }

        public void Register(string name, object objectToBind, bool isAsync)
        {
        }

        public void UnRegisterAll()
        {
        }
    }
}
