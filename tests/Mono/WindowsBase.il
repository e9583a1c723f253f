// What the tests add to Mono's WindowsBase (see WindowsBaseForMono in CyviVex.Tests.csproj). A part
// headed "into" a class goes at the end of that class (whose Add/RemoveListener go), "types" at the end.
//@ into System.ComponentModel.PropertyChangedEventManager
// Mono has no AddHandler/RemoveHandler and its AddListener throws. Here a handler or listener is
// held strongly and never removed, which is enough for a test's lifetime.
    .class nested private auto ansi sealed beforefieldinit Forward extends [mscorlib]System.Object
    {
      .field public class [mscorlib]System.EventHandler`1<class [System]System.ComponentModel.PropertyChangedEventArgs> h
      .field public class System.Windows.IWeakEventListener l
      .field public string p
      .method public hidebysig specialname rtspecialname instance default void '.ctor' () cil managed
      {
        .maxstack 8
        ldarg.0
        call instance void [mscorlib]System.Object::'.ctor'()
        ret
      }
      // An empty name on either side means every property.
      .method public hidebysig instance default void Invoke (object s, class [System]System.ComponentModel.PropertyChangedEventArgs e) cil managed
      {
        .maxstack 8
        ldarg.0
        ldfld string System.ComponentModel.PropertyChangedEventManager/Forward::p
        call bool [mscorlib]System.String::IsNullOrEmpty(string)
        brtrue CALL
        ldarg.2
        callvirt instance string [System]System.ComponentModel.PropertyChangedEventArgs::get_PropertyName()
        call bool [mscorlib]System.String::IsNullOrEmpty(string)
        brtrue CALL
        ldarg.0
        ldfld string System.ComponentModel.PropertyChangedEventManager/Forward::p
        ldarg.2
        callvirt instance string [System]System.ComponentModel.PropertyChangedEventArgs::get_PropertyName()
        call bool [mscorlib]System.String::op_Equality(string, string)
        brfalse END
      CALL:
        ldarg.0
        ldfld class [mscorlib]System.EventHandler`1<class [System]System.ComponentModel.PropertyChangedEventArgs> System.ComponentModel.PropertyChangedEventManager/Forward::h
        brfalse LISTENER
        ldarg.0
        ldfld class [mscorlib]System.EventHandler`1<class [System]System.ComponentModel.PropertyChangedEventArgs> System.ComponentModel.PropertyChangedEventManager/Forward::h
        ldarg.1
        ldarg.2
        callvirt instance void class [mscorlib]System.EventHandler`1<class [System]System.ComponentModel.PropertyChangedEventArgs>::Invoke(object, !0)
        ret
      LISTENER:
        ldarg.0
        ldfld class System.Windows.IWeakEventListener System.ComponentModel.PropertyChangedEventManager/Forward::l
        ldtoken System.ComponentModel.PropertyChangedEventManager
        call class [mscorlib]System.Type [mscorlib]System.Type::GetTypeFromHandle(valuetype [mscorlib]System.RuntimeTypeHandle)
        ldarg.1
        ldarg.2
        callvirt instance bool System.Windows.IWeakEventListener::ReceiveWeakEvent(class [mscorlib]System.Type, object, class [mscorlib]System.EventArgs)
        pop
      END:
        ret
      }
      .method public static hidebysig default void Add (class [System]System.ComponentModel.INotifyPropertyChanged src, class [mscorlib]System.EventHandler`1<class [System]System.ComponentModel.PropertyChangedEventArgs> hdl, class System.Windows.IWeakEventListener lsn, string name) cil managed
      {
        .maxstack 8
        .locals init (class System.ComponentModel.PropertyChangedEventManager/Forward f)
        newobj instance void System.ComponentModel.PropertyChangedEventManager/Forward::'.ctor'()
        stloc.0
        ldloc.0
        ldarg.1
        stfld class [mscorlib]System.EventHandler`1<class [System]System.ComponentModel.PropertyChangedEventArgs> System.ComponentModel.PropertyChangedEventManager/Forward::h
        ldloc.0
        ldarg.2
        stfld class System.Windows.IWeakEventListener System.ComponentModel.PropertyChangedEventManager/Forward::l
        ldloc.0
        ldarg.3
        stfld string System.ComponentModel.PropertyChangedEventManager/Forward::p
        ldarg.0
        ldloc.0
        ldftn instance void System.ComponentModel.PropertyChangedEventManager/Forward::Invoke(object, class [System]System.ComponentModel.PropertyChangedEventArgs)
        newobj instance void [System]System.ComponentModel.PropertyChangedEventHandler::'.ctor'(object, native int)
        callvirt instance void [System]System.ComponentModel.INotifyPropertyChanged::add_PropertyChanged(class [System]System.ComponentModel.PropertyChangedEventHandler)
        ret
      }
    }
    .method public static hidebysig default void AddHandler (class [System]System.ComponentModel.INotifyPropertyChanged src, class [mscorlib]System.EventHandler`1<class [System]System.ComponentModel.PropertyChangedEventArgs> hdl, string name) cil managed
    {
        .maxstack 8
        ldarg.0
        ldarg.1
        ldnull
        ldarg.2
        call void System.ComponentModel.PropertyChangedEventManager/Forward::Add(class [System]System.ComponentModel.INotifyPropertyChanged, class [mscorlib]System.EventHandler`1<class [System]System.ComponentModel.PropertyChangedEventArgs>, class System.Windows.IWeakEventListener, string)
        ret
    }
    .method public static hidebysig default void RemoveHandler (class [System]System.ComponentModel.INotifyPropertyChanged src, class [mscorlib]System.EventHandler`1<class [System]System.ComponentModel.PropertyChangedEventArgs> hdl, string name) cil managed
    {
        .maxstack 8
        ret
    }
    .method public static hidebysig default void AddListener (class [System]System.ComponentModel.INotifyPropertyChanged src, class System.Windows.IWeakEventListener lsn, string name) cil managed
    {
        .maxstack 8
        ldarg.0
        ldnull
        ldarg.1
        ldarg.2
        call void System.ComponentModel.PropertyChangedEventManager/Forward::Add(class [System]System.ComponentModel.INotifyPropertyChanged, class [mscorlib]System.EventHandler`1<class [System]System.ComponentModel.PropertyChangedEventArgs>, class System.Windows.IWeakEventListener, string)
        ret
    }
    .method public static hidebysig default void RemoveListener (class [System]System.ComponentModel.INotifyPropertyChanged src, class System.Windows.IWeakEventListener lsn, string name) cil managed
    {
        .maxstack 8
        ret
    }
//@ into System.Windows.Threading.Dispatcher
// The .NET 4.5 overloads that Mono lacks. With no message loop in the tests, they run the callback
// at once on the calling thread.
    .method public hidebysig instance default class System.Windows.Threading.DispatcherOperation`1<!!TResult> InvokeAsync<TResult> (class [mscorlib]System.Func`1<!!TResult> callback) cil managed
    {
        .maxstack 8
        ldarg.0
        ldarg.1
        callvirt instance !0 class [mscorlib]System.Func`1<!!TResult>::Invoke()
        newobj instance void class System.Windows.Threading.DispatcherOperation`1<!!TResult>::'.ctor'(class System.Windows.Threading.Dispatcher, !0)
        ret
    }
    .method public hidebysig instance default void Invoke (class [mscorlib]System.Action callback) cil managed
    {
        .maxstack 8
        ldarg.1
        callvirt instance void [mscorlib]System.Action::Invoke()
        ret
    }
    .method public hidebysig instance default !!TResult Invoke<TResult> (class [mscorlib]System.Func`1<!!TResult> callback) cil managed
    {
        .maxstack 8
        ldarg.1
        callvirt instance !0 class [mscorlib]System.Func`1<!!TResult>::Invoke()
        ret
    }
//@ types
// Types of WindowsBase that PresentationCore's reference assembly names in its classes' fields, so
// that those classes (Visual and all controls) load: placeholders with no members.
.class public auto ansi beforefieldinit System.Windows.'UncommonField`1'<T> extends [mscorlib]System.Object { }
.class public auto ansi beforefieldinit System.Windows.EffectiveValueEntry extends [mscorlib]System.Object { }
.class public auto ansi beforefieldinit System.Windows.ISealable extends [mscorlib]System.Object { }
// The result of Dispatcher.InvokeAsync<TResult>, already completed.
.class public auto ansi beforefieldinit System.Windows.Threading.'DispatcherOperation`1'<TResult> extends System.Windows.Threading.DispatcherOperation
{
    .field private class [mscorlib]System.Threading.Tasks.Task`1<!TResult> task
    .method assembly hidebysig specialname rtspecialname instance default void '.ctor' (class System.Windows.Threading.Dispatcher dis, !TResult result) cil managed
    {
        .maxstack 8
        ldarg.0
        ldarg.1
        ldc.i4.s 9
        call instance void System.Windows.Threading.DispatcherOperation::'.ctor'(class System.Windows.Threading.Dispatcher, valuetype System.Windows.Threading.DispatcherPriority)
        ldarg.0
        ldarg.2
        call class [mscorlib]System.Threading.Tasks.Task`1<!!0> [mscorlib]System.Threading.Tasks.Task::FromResult<!TResult>(!!0)
        stfld class [mscorlib]System.Threading.Tasks.Task`1<!0> class System.Windows.Threading.'DispatcherOperation`1'<!TResult>::task
        ret
    }
    .method public hidebysig specialname instance default class [mscorlib]System.Threading.Tasks.Task`1<!TResult> get_Task () cil managed
    {
        .maxstack 8
        ldarg.0
        ldfld class [mscorlib]System.Threading.Tasks.Task`1<!0> class System.Windows.Threading.'DispatcherOperation`1'<!TResult>::task
        ret
    }
    .method public hidebysig instance default valuetype [mscorlib]System.Runtime.CompilerServices.TaskAwaiter`1<!TResult> GetAwaiter () cil managed
    {
        .maxstack 8
        ldarg.0
        ldfld class [mscorlib]System.Threading.Tasks.Task`1<!0> class System.Windows.Threading.'DispatcherOperation`1'<!TResult>::task
        callvirt instance valuetype [mscorlib]System.Runtime.CompilerServices.TaskAwaiter`1<!0> class [mscorlib]System.Threading.Tasks.Task`1<!TResult>::GetAwaiter()
        ret
    }
}
