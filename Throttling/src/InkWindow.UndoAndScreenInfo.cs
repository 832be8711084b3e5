/*
 * Defines immutable union-style types and small function objects for the ink overlay window.
 * UndoState cases hold arrays of strokes, UI elements or both. ScreenInfo tells a primary screen
 * apart from a secondary one that carries an extra integer, and gives them structural equality and
 * hashing. The remaining classes adapt F# functions to .NET events and Rx subscriptions: one pair
 * adds and removes SourceInitialized handlers, one wraps a curried callback as an EventHandler,
 * and one subscribes on the caller's SynchronizationContext. Case data is set once in internal
 * constructors, exposed through read-only properties, and mirrored by debugger proxy classes.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Management;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls;
using Matrix = System.Windows.Media.Matrix;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Forms = System.Windows.Forms;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Newtonsoft.Json;
using FSharp.Control.Reactive;
using Microsoft.FSharp.Core;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;



    public static partial class InkWindow
    {


public abstract partial class UndoState : IEquatable<UndoState>, IStructuralEquatable
{

  /// <summary>
  /// Case holding both a stroke array and a UI element array. The debugger shows
  /// CompositDebugView's properties instead of the raw fields.
  /// </summary>
  [SpecialName]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [Serializable]
  [DebuggerTypeProxy(typeof(UndoState.CompositDebugView))]
  public class Composit : UndoState
  {
    
    /// <summary>
    /// Hidden from the debugger so that only the proxy's Item1 and Item2 appear. Both arrays are
    /// stored as given, without a copy or null check.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           internal readonly System.Windows.Ink.Stroke[] item1;
    
                      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
           internal readonly UIElement[] item2;

    /// <summary>
    /// Internal, so code outside the assembly cannot build a case directly.
    /// </summary>
    [DebuggerNonUserCode]
           internal Composit(System.Windows.Ink.Stroke[] item1, UIElement[] item2) {
      this.item1 = item1;
      this.item2 = item2;
    }
        /// <summary>
        /// The mapping attribute's two numbers are the case index (2 for this case) and the field
        /// position within it. Text uses case 1 and Stroke uses case 0.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    [DebuggerNonUserCode]
    public System.Windows.Ink.Stroke[] Item1 {
      [DebuggerNonUserCode]
      get { return this.item1; }
    }
        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
    [DebuggerNonUserCode]
    public UIElement[] Item2 {
      [DebuggerNonUserCode]
      get { return this.item2; }
    }
  }

  /// <summary>
  /// Case holding only UI elements. It uses case index 1 in the mapping attributes.
  /// </summary>
  [SpecialName]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [Serializable]
  [DebuggerTypeProxy(typeof(UndoState.TextDebugView))]
  public class Text : UndoState
  {
    
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
           internal readonly UIElement[] item;

    [DebuggerNonUserCode]
    internal Text(UIElement[] item) {
      this.item = item;
    }
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    [DebuggerNonUserCode]
    public UIElement[] Item {
      [DebuggerNonUserCode]
      get { return this.item; }
    }

  }

  public partial class Stroke : UndoState
  {
        /// <summary>
        /// Exposes the stroke array as field 0 of case 0.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    [DebuggerNonUserCode]
    public System.Windows.Ink.Stroke[] Item {
      [DebuggerNonUserCode]
      get { return this.item; }
    }
  }

  /// <summary>
  /// Debugger proxy that shows only the Item property, read directly from the wrapped case's
  /// internal field.
  /// </summary>
  [SpecialName]
  internal class StrokeDebugView
  {
    /// <summary>
    /// Hidden so the proxy does not list the wrapped object a second time beside Item.
    /// </summary>
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    internal Stroke _obj;

    [DebuggerNonUserCode]
    public StrokeDebugView(UndoState.Stroke obj) {
      this._obj = obj;
    }
    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    [DebuggerNonUserCode]
    public System.Windows.Ink.Stroke[] Item {
      [DebuggerNonUserCode]
      get { return this._obj.item; }
    }
  }

  /// <summary>
  /// Proxy for Text that exposes its element array as Item.
  /// </summary>
  [SpecialName]
  internal class TextDebugView
  {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    internal Text _obj;

    [DebuggerNonUserCode]
    public TextDebugView(UndoState.Text obj) {
      this._obj = obj;
    }
    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    [DebuggerNonUserCode]
    public UIElement[] Item {
      [DebuggerNonUserCode]
      get { return this._obj.item; }
    }
  }

  /// <summary>
  /// Proxy for Composit that shows both arrays under the same names as the case's own properties.
  /// </summary>
  [SpecialName]
  internal class CompositDebugView
  {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    internal Composit _obj;

    [DebuggerNonUserCode]
    public CompositDebugView(UndoState.Composit obj) {
      this._obj = obj;
    }
    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    [DebuggerNonUserCode]
    public System.Windows.Ink.Stroke[] Item1 {
      [DebuggerNonUserCode]
      get { return this._obj.item1; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
    [DebuggerNonUserCode]
    public UIElement[] Item2 {
      [DebuggerNonUserCode]
      get { return this._obj.item2; }
    }
  }
}

/// <summary>
/// Two-case union: Primary wraps a Screen, and Secondary wraps an int plus a Screen. Equality and
/// hashing compare the case first and then the fields, so two instances with equal contents count
/// as equal.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract class ScreenInfo : IEquatable<ScreenInfo>, IStructuralEquatable {

  /// <summary>
  /// The internal constructor keeps the set of cases closed to Primary and Secondary within this
  /// assembly.
  /// </summary>
  [DebuggerNonUserCode]
  internal ScreenInfo () { }

  /// <summary>
  /// Factory for the Primary case; the screen is stored as given.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static ScreenInfo NewPrimary(System.Windows.Forms.Screen item){
         return new Primary(item);
    }
  /// <summary>
  /// Factory for the Secondary case. The integer comes first and the screen second, matching the
  /// order of Item1 and Item2.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static ScreenInfo NewSecondary(int item1, System.Windows.Forms.Screen item2){
         return new Secondary(item1, item2);
    }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsPrimary {
    [DebuggerNonUserCode]
    get {
         return this is Primary;
    }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsSecondary {
    [DebuggerNonUserCode]
    get {
         return this is Secondary;
    }
  }

  /// <summary>
  /// Numeric case tag: 1 for Secondary and 0 otherwise. Both Equals methods compute this same value
  /// to reject mismatched cases before they cast.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public int Tag {
    [DebuggerNonUserCode]
    get {
         return this is Secondary ? 1 : 0;
     }
  }

  [SpecialName]
  [DebuggerNonUserCode]
  internal object __DebugDisplay() {
     // Used by DebuggerDisplay with the nq specifier, so the watch window shows the formatted text
     // without quotes.
     return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ScreenInfo, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
  }

  public override string ToString() {
     // Formats the case name and its fields with F#'s %+A structured printing.
     return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ScreenInfo, string>, Unit, string, string, ScreenInfo>("%+A")).Invoke(this);
  }

    /// <summary>
    /// Seeds num with the case tag and folds in each field with shifts and a fixed constant C. For
    /// Primary, num is 0 and (0&lt;&lt;6)+(0&gt;&gt;2) is 0, so the hash is C + hash(screen). For
    /// Secondary, num starts at 1 and (1&lt;&lt;6)+(1&gt;&gt;2) gives 64, so num = C + hash(screen)
    /// + 64. Then item1 is mixed in the same way.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if (this != null) {
        int num = 0;
        if (this is Primary) {
  ScreenInfo.Primary primary = (ScreenInfo.Primary)this;
  num = 0;
   num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, primary.item) + ((num << 6) + (num >> 2)));
              return num;
} else if (this is Secondary) {
  ScreenInfo.Secondary secondary = (ScreenInfo.Secondary)this;
  num = 1;
   // The screen is mixed in before item1, so the integer ends up in the outermost step.
   num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, secondary.item2) + ((num << 6) + (num >> 2)));
   num = -1640531527 + (secondary.item1 + ((num << 6) + (num >> 2)));
              return num;
} else {return 0;}
      } else {
        return 0;
      }
    }
    /// <summary>
    /// Uses the generic equality comparer so the parameterless hash agrees with Equals(ScreenInfo).
    /// </summary>
    public sealed override int GetHashCode(){
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Comparer-aware equality. Instances with different tags are never equal. Fields are then
    /// compared with the supplied comparer.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      if (this != null) {
        var objTemp = obj as ScreenInfo;
        if (objTemp is ScreenInfo) {
          var tag10 = ((this is Secondary) ? 1 : 0);
          var tag11 = ((objTemp is Secondary) ? 1 : 0);
          if (tag10 == tag11) {
        if (this is Primary) {
  ScreenInfo.Primary primary = (ScreenInfo.Primary)this;
  ScreenInfo.Primary primaryUnion = (ScreenInfo.Primary)objTemp;
    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, primary.item, primaryUnion.item);
} else if (this is Secondary) {
  ScreenInfo.Secondary secondary = (ScreenInfo.Secondary)this;
  ScreenInfo.Secondary secondaryUnion = (ScreenInfo.Secondary)objTemp;
              // The cheap integer compare runs first, and the screens are compared only when the
              // integers match.
              if(secondary.item1 == secondaryUnion.item1) {
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, secondary.item2, secondaryUnion.item2);
              } else {
                return false;
              }
} else {return false;}
                    } else {
                  return false;
                }
          } else {
            return false;
          }
        } else {
          return (obj == null);
        }
      }
    /// <summary>
    /// Typed equality with the same case-then-field order. A null argument gives false.
    /// </summary>
    public bool Equals(ScreenInfo obj) {
      if (this != null) {
        if (obj != null) {
          var tag10 = ((this is Secondary) ? 1 : 0);
          var tag11 = ((obj is Secondary) ? 1 : 0);
          if (tag10 == tag11) {
        if (this is Primary) {
  ScreenInfo.Primary primary = (ScreenInfo.Primary)this;
  ScreenInfo.Primary primaryUnion = (ScreenInfo.Primary)obj;
    // Uses equivalence-relation equality on the screens, which defers to the screen object's own
    // equality.
    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(primary.item, primaryUnion.item);
} else if (this is Secondary) {
  ScreenInfo.Secondary secondary = (ScreenInfo.Secondary)this;
  ScreenInfo.Secondary secondaryUnion = (ScreenInfo.Secondary)obj;
              if(secondary.item1 == secondaryUnion.item1) {
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(secondary.item2, secondaryUnion.item2);
              } else {
                return false;
              }
} else {return false;}
                    } else {
                  return false;
                }
        } else {
          return false;
        }
      } else {
        return (obj == null);
      }
    }
    /// <summary>
    /// Anything that is not a ScreenInfo, null included, gives false. Otherwise the call is routed
    /// to the typed overload.
    /// </summary>
    public sealed override bool Equals(object obj) {
      var objTemp = obj as ScreenInfo;
      if (objTemp is ScreenInfo) {
        return this.Equals(objTemp);
      } else {
        return false;
      }
    }
  /// <summary>
  /// Case 0, which holds only a screen.
  /// </summary>
  [SpecialName]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [Serializable]
  [DebuggerTypeProxy(typeof(ScreenInfo.PrimaryDebugView))]
  public class Primary : ScreenInfo {
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly System.Windows.Forms.Screen item;

    [DebuggerNonUserCode]
    internal Primary(System.Windows.Forms.Screen item) {
      this.item = item;
    }
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    [DebuggerNonUserCode]
    public System.Windows.Forms.Screen Item {
      [DebuggerNonUserCode]
      get { return this.item; }
    }
  }

  /// <summary>
  /// Case 1, which holds an integer and a screen. Equality compares the integer before the screen.
  /// </summary>
  [SpecialName]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [Serializable]
  [DebuggerTypeProxy(typeof(ScreenInfo.SecondaryDebugView))]
  public class Secondary : ScreenInfo {
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int item1;
    
                    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly System.Windows.Forms.Screen item2;

    [DebuggerNonUserCode]
    internal Secondary(int item1, System.Windows.Forms.Screen item2) {
      this.item1 = item1;
      this.item2 = item2;
    }
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    [DebuggerNonUserCode]
    public int Item1 {
      [DebuggerNonUserCode]
      get { return this.item1; }
    }
        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
    [DebuggerNonUserCode]
    public System.Windows.Forms.Screen Item2 {
      [DebuggerNonUserCode]
      get { return this.item2; }
    }
  }

  /// <summary>
  /// Proxy that shows the Primary case's screen as Item.
  /// </summary>
  [SpecialName]
  internal class PrimaryDebugView {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScreenInfo.Primary _obj;

    [DebuggerNonUserCode]
    public PrimaryDebugView(ScreenInfo.Primary obj) {
      this._obj = obj;
    }
    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    [DebuggerNonUserCode]
    public System.Windows.Forms.Screen Item {
      [DebuggerNonUserCode]
      get { return this._obj.item; }
    }
  }

  /// <summary>
  /// Proxy that shows the Secondary case's integer and screen under their Item1 and Item2 names.
  /// </summary>
  [SpecialName]
  internal class SecondaryDebugView {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScreenInfo.Secondary _obj;

    [DebuggerNonUserCode]
    public SecondaryDebugView(ScreenInfo.Secondary obj) {
      this._obj = obj;
    }
    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    [DebuggerNonUserCode]
    public int Item1 {
      [DebuggerNonUserCode]
      get { return this._obj.item1; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
    [DebuggerNonUserCode]
    public System.Windows.Forms.Screen Item2 {
      [DebuggerNonUserCode]
      get { return this._obj.item2; }
    }
  }
}

  /// <summary>
  /// Function object that subscribes the stored callback to an observable passed in later.
  /// Notifications are delivered on the context of whichever thread calls Invoke.
  /// </summary>
  [Serializable]
  internal sealed class ObservableSubscriber<T> : FSharpFunc<IObservable<T>, IDisposable>
  {
    public FSharpFunc<T, Unit> func;

    [DebuggerNonUserCode]
    internal ObservableSubscriber(FSharpFunc<T, Unit> func) {
      this.func = func;
    }

    public override IDisposable Invoke(IObservable<T> obv) {
      // The context is read at subscription time and not at construction, so the calling thread
      // decides where callbacks run. For example, subscribing from the WPF UI thread posts every
      // notification back to that thread.
      var context = SynchronizationContext.Current;
      // ObserveOn sits between the source and the callback. The returned disposable ends both the
      // subscription and the marshalling.
      return ObservableModule.subscribe<T>(func, System.Reactive.Linq.Observable.ObserveOn<T>(obv, context));
    }
  }

  /// <summary>
  /// Generic function value. Specialize builds a closure for one element type each time it is
  /// called.
  /// </summary>
  [Serializable]
  internal sealed class SubscribeFactory : FSharpTypeFunc
  {
    [DebuggerNonUserCode]
    internal SubscribeFactory() { }

    [DebuggerNonUserCode]
    public override object Specialize<T>() {
      return new SubscribeClosure<T>(this);
    }
  }

  /// <summary>
  /// Two-argument closure that takes a callback and then an observable and returns the
  /// subscription.
  /// </summary>
  [Serializable]
  internal sealed class SubscribeClosure<T> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<FSharpFunc<T, Unit>, IObservable<T>, IDisposable>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SubscribeFactory factory;

    [DebuggerNonUserCode]
    internal SubscribeClosure(SubscribeFactory factory) {
      this.factory = factory;
    }

    /// <summary>
    /// Both arguments arrive in one call. It applies subscribeWith to the callback first, and then
    /// applies the resulting function to the observable.
    /// </summary>
    public override IDisposable Invoke(FSharpFunc<T, Unit> func, IObservable<T> obv) {
      return subscribeWith<T>(func).Invoke(obv);
    }
  }

  /// <summary>
  /// Adds a handler to the window's SourceInitialized event. Paired with
  /// SourceInitializedUnsubscriber, it gives add and remove functions over the same window.
  /// </summary>
  [Serializable]
  internal sealed class SourceInitializedSubscriber : FSharpFunc<EventHandler, Unit>
  {
    public InkOverlayWindow window;

    [DebuggerNonUserCode]
    internal SourceInitializedSubscriber(InkOverlayWindow window) {
      this.window = window;
    }

    public override Unit Invoke(EventHandler eventDelegate) {
      window.SourceInitialized += eventDelegate;
      // null is how F# represents the unit value, so it stands for "no result" here.
      return null;
    }
  }

  /// <summary>
  /// Removes a handler from the window's SourceInitialized event. Removal only takes effect if it
  /// receives the same delegate instance that was added.
  /// </summary>
  [Serializable]
  internal sealed class SourceInitializedUnsubscriber : FSharpFunc<EventHandler, Unit>
  {
    public InkOverlayWindow window;

    [DebuggerNonUserCode]
    internal SourceInitializedUnsubscriber(InkOverlayWindow window) {
      this.window = window;
    }

    public override Unit Invoke(EventHandler eventDelegate) {
      window.SourceInitialized -= eventDelegate;
      return null;
    }
  }

  /// <summary>
  /// Wraps a curried two-argument F# callback so it can serve as the target of an EventHandler
  /// delegate.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class CallbackEventHandler
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

    public CallbackEventHandler(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) {
      this.callback = callback;
    }

    /// <summary>
    /// InvokeFast applies sender and args together, which avoids building the partially applied
    /// function for each event.
    /// </summary>
    internal void Invoke(object sender, EventArgs args) {
      FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, args);
    }
  }

  /// <summary>
  /// Turns a curried callback into a new EventHandler on every call.
  /// </summary>
  [Serializable]
  internal sealed class EventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
  {
    [DebuggerNonUserCode]
    internal EventHandlerFactory() { }

    public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) {
      // Each call creates its own wrapper object, so two delegates made from the same callback
      // compare unequal. Detaching a handler therefore needs the exact delegate that was attached.
      return new EventHandler(new CallbackEventHandler(callback).Invoke);
    }
  }

  [Serializable]
  internal sealed partial class CompositionDpiResetter : FSharpFunc<EventArgs, Unit>
  {
    /// <summary>
    /// Window whose DPI-related state the stored reflection handles are meant to act on.
    /// </summary>
    public InkOverlayWindow window;
    /// <summary>
    /// A field handle and three method handles, bundled with the window in one event callback
    /// object over EventArgs.
    /// </summary>
    public FieldInfo currentDPIScale;
    public MethodInfo NotifyRendererOfDpiChange;
    public MethodInfo UpdateWorldTransform;
    public MethodInfo UpdateWindowSettings;

    /// <summary>
    /// Stores the window and the reflection handles as given, without checking them for null.
    /// </summary>
    [DebuggerNonUserCode]
    internal CompositionDpiResetter(
      InkOverlayWindow window,
      FieldInfo currentDPIScale,
      MethodInfo NotifyRendererOfDpiChange,
      MethodInfo UpdateWorldTransform,
      MethodInfo UpdateWindowSettings)
    {
      this.window = window;
      this.currentDPIScale = currentDPIScale;
      this.NotifyRendererOfDpiChange = NotifyRendererOfDpiChange;
      this.UpdateWorldTransform = UpdateWorldTransform;
      this.UpdateWindowSettings = UpdateWindowSettings;
    }
  }
    }
