using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Reactive.Subjects;
using static TextSurface;
using FsXaml;
using System.Reactive.Linq;
using System.Runtime.InteropServices;

using ViewModel;
using static ViewModel.ViewModel;

public static partial class MainApp
{
  /// <summary>
  /// Disposes one item and returns null as the unit value, so it can serve as the per-element
  /// action passed to ListModule.Iterate.
  /// </summary>
  [Serializable]
  internal sealed class DisposeItem : FSharpFunc<IDisposable, Unit>
  {
    public override Unit Invoke(IDisposable d)
    {
      d.Dispose();
      return null;
    }
  }

  /// <summary>
  /// Disposes the subscriptions held in a shared reference cell. It keeps the cell itself rather
  /// than a copy of the list, so subscriptions that BrushModeSubscriber conses on before this runs
  /// are included.
  /// </summary>
  [Serializable]
  internal sealed class DisposeAllSubscriptions : FSharpFunc<Unit, Unit>
  {
    public FSharpRef<FSharpList<IDisposable>> disList;

    internal DisposeAllSubscriptions(FSharpRef<FSharpList<IDisposable>> disList)
    {
      this.disList = disList;
    }

    public override Unit Invoke(Unit unitVar0)
    {
      // The list is walked head first, so items added with Cons are disposed newest first. An
      // empty list disposes nothing.
      ListModule.Iterate<IDisposable>(new MainApp.DisposeItem(), this.disList.contents);
      return null;
    }
  }

  /// <summary>
  /// Adds a given handler to the captured window's SourceInitialized event. It is paired with
  /// RemoveSourceInitializedHandler, so the same delegate instance can be detached later.
  /// </summary>
  [Serializable]
  internal sealed class AddSourceInitializedHandler : FSharpFunc<EventHandler, Unit>
  {
    public Window inkWindow;

    internal AddSourceInitializedHandler(Window inkWindow)
    {
      this.inkWindow = inkWindow;
    }

    public override Unit Invoke(EventHandler eventDelegate)
    {
      this.inkWindow.SourceInitialized += eventDelegate;
      return null;
    }
  }

  /// <summary>
  /// Detaches a handler from the captured window's SourceInitialized event. It must receive the
  /// same delegate instance that was added.
  /// </summary>
  [Serializable]
  internal sealed class RemoveSourceInitializedHandler : FSharpFunc<EventHandler, Unit>
  {
    public Window inkWindow;

    internal RemoveSourceInitializedHandler(Window inkWindow)
    {
      this.inkWindow = inkWindow;
    }

    public override Unit Invoke(EventHandler eventDelegate)
    {
      this.inkWindow.SourceInitialized -= eventDelegate;
      return null;
    }
  }

  /// <summary>
  /// Holds a curried callback and exposes a method with the EventHandler signature, so the callback
  /// can be wrapped in a .NET delegate.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class EventHandlerAdapter
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

    public EventHandlerAdapter(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    /// <summary>
    /// InvokeFast applies both arguments in one call instead of applying the curried function
    /// twice.
    /// </summary>
    internal void Invoke(object delegateArg0, EventArgs delegateArg1) => FSharpFunc<object, EventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
  }

  [Serializable]
  internal sealed class EventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
  {
    /// <summary>
    /// Each call builds a new adapter and delegate, so removing a handler later needs the exact
    /// instance returned here.
    /// </summary>
    public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) => new EventHandler(new MainApp.EventHandlerAdapter(callback).Invoke);
  }

  /// <summary>
  /// Unpacks the tuple into SetWindowLongPtr. ExtendedStyleInitializer stores this setter when
  /// pointers are 8 bytes.
  /// </summary>
  [Serializable]
  internal sealed class SetWindowLongPtrFunc : FSharpFunc<Tuple<IntPtr, int, int>, int>
  {
    public override int Invoke(Tuple<IntPtr, int, int> tupledArg) => MainApp.SetWindowLongPtr(tupledArg.Item1, tupledArg.Item2, tupledArg.Item3);
  }

  /// <summary>
  /// Unpacks the tuple into SetWindowLong. ExtendedStyleInitializer stores this setter when
  /// pointers are not 8 bytes.
  /// </summary>
  [Serializable]
  internal sealed class SetWindowLongFunc : FSharpFunc<Tuple<IntPtr, int, int>, int>
  {
    public override int Invoke(Tuple<IntPtr, int, int> tupledArg) => MainApp.SetWindowLong(tupledArg.Item1, tupledArg.Item2, tupledArg.Item3);
  }

  /// <summary>
  /// Fills the shared cells setWindowLong and extendedStyle with the setter that fits the process
  /// bitness and with the window's current value at index -20. ClickThroughStyleSetter does nothing
  /// until setWindowLong holds a setter, and it reads extendedStyle.
  /// </summary>
  [Serializable]
  internal sealed class ExtendedStyleInitializer : FSharpFunc<EventArgs, Unit>
  {
    public Window inkWindow;

    internal ExtendedStyleInitializer(Window inkWindow)
    {
      this.inkWindow = inkWindow;
    }

    public override Unit Invoke(EventArgs _arg6)
    {
      // For example, a 32-bit process gives a size of 4, so the GetWindowLong and SetWindowLong
      // pair is used.
      bool is64Bit = Marshal.SizeOf(typeof (IntPtr)) == 8;
      // WindowInteropHelper.Handle is IntPtr.Zero until the window's native source exists, so what
      // this reads depends on when the initializer runs.
      IntPtr handle = new WindowInteropHelper(this.inkWindow).Handle;
      if (is64Bit)
      {
        MainApp.setWindowLong.contents = FSharpOption<FSharpFunc<Tuple<IntPtr, int, int>, int>>.Some(new MainApp.SetWindowLongPtrFunc());
        // The value is a snapshot taken once. Later style writes are built from this snapshot
        // rather than from a fresh read of the window.
        MainApp.extendedStyle.contents = FSharpOption<int>.Some(MainApp.GetWindowLongPtr(handle, -20));
      }
      else
      {
        MainApp.setWindowLong.contents = FSharpOption<FSharpFunc<Tuple<IntPtr, int, int>, int>>.Some(new MainApp.SetWindowLongFunc());
        MainApp.extendedStyle.contents = FSharpOption<int>.Some(MainApp.GetWindowLong(handle, -20));
      }
      return null;
    }
  }

  /// <summary>
  /// Adds a given handler to the captured window's Loaded event. It is paired with
  /// RemoveLoadedHandler2, which needs the same delegate instance.
  /// </summary>
  [Serializable]
  internal sealed class AddLoadedHandler2 : FSharpFunc<RoutedEventHandler, Unit>
  {
    public Window inkWindow;

    internal AddLoadedHandler2(Window inkWindow)
    {
      this.inkWindow = inkWindow;
    }

    public override Unit Invoke(RoutedEventHandler eventDelegate)
    {
      this.inkWindow.Loaded += eventDelegate;
      return null;
    }
  }

  /// <summary>
  /// Detaches a handler from the captured window's Loaded event. It must receive the instance that
  /// was added.
  /// </summary>
  [Serializable]
  internal sealed class RemoveLoadedHandler2 : FSharpFunc<RoutedEventHandler, Unit>
  {
    public Window inkWindow;

    internal RemoveLoadedHandler2(Window inkWindow)
    {
      this.inkWindow = inkWindow;
    }

    public override Unit Invoke(RoutedEventHandler eventDelegate)
    {
      this.inkWindow.Loaded -= eventDelegate;
      return null;
    }
  }

  /// <summary>
  /// Wraps a curried callback in a method with the RoutedEventHandler signature, so it can become a
  /// .NET delegate.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class RoutedEventAdapter
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

    public RoutedEventAdapter(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, RoutedEventArgs delegateArg1) => FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
  }

  [Serializable]
  internal sealed class RoutedEventHandlerFactory2 : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
  {
    /// <summary>
    /// A new adapter and delegate are made per call, so detaching needs the returned instance.
    /// </summary>
    public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback) => new RoutedEventHandler(new MainApp.RoutedEventAdapter(callback).Invoke);
  }

  /// <summary>
  /// Writes the extended style at index -20 of one window from the extendedStyle snapshot. Cursor
  /// mode ORs in 32, and any other mode writes the snapshot unchanged. For example, a snapshot of
  /// 0x100 gives 0x120 in Cursor mode and 0x100 otherwise, so leaving Cursor mode clears the bit
  /// again.
  /// </summary>
  [Serializable]
  internal sealed class ClickThroughStyleSetter : FSharpFunc<BrushMode, Unit>
  {
    public IntPtr hwnd;

    internal ClickThroughStyleSetter(IntPtr hwnd)
    {
      this.hwnd = hwnd;
    }

    public override Unit Invoke(BrushMode _arg2)
    {
      FSharpOption<FSharpFunc<Tuple<IntPtr, int, int>, int>> tag;
      FSharpFunc<Tuple<IntPtr, int, int>, int> some;
      int num;
      if (_arg2.Tag == BrushMode.Tags.Cursor)
      {
        // When no setter has been stored yet (the option is None, seen here as null), nothing is
        // written for this mode value.
        tag = MainApp.setWindowLong.contents;
        if (tag != null)
        {
          some = tag.Value;
          num = some.Invoke(new Tuple<IntPtr, int, int>(this.hwnd, -20, MainApp.extendedStyle.contents.Value | 32));
        }
      }
      else
      {
        tag = MainApp.setWindowLong.contents;
        if (tag != null)
        {
          some = tag.Value;
          num = some.Invoke(new Tuple<IntPtr, int, int>(this.hwnd, -20, MainApp.extendedStyle.contents.Value | 0));
        }
      }
      return null;
    }
  }

  /// <summary>
  /// On the window's Loaded event, reads its handle, subscribes ClickThroughStyleSetter to the view
  /// model's BrushMode, and records the subscription in the shared list that
  /// DisposeAllSubscriptions disposes.
  /// </summary>
  [Serializable]
  internal sealed class BrushModeSubscriber : FSharpFunc<RoutedEventArgs, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpTypeFunc subscribeOnThread;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ViewModel.ViewModel.ToolsViewModel viewModel;
    public Window inkWindow;
    public FSharpRef<FSharpList<IDisposable>> disList;

    internal BrushModeSubscriber(FSharpTypeFunc subscribeOnThread, ViewModel.ViewModel.ToolsViewModel viewModel, Window inkWindow, FSharpRef<FSharpList<IDisposable>> disList)
    {
      this.subscribeOnThread = subscribeOnThread;
      this.viewModel = viewModel;
      this.inkWindow = inkWindow;
      this.disList = disList;
    }

    public override Unit Invoke(RoutedEventArgs _arg7)
    {
      IntPtr hwnd = new WindowInteropHelper(this.inkWindow).Handle;
      // A BehaviorSubject hands its current value to each new subscriber, so BrushMode carries a
      // value from the moment of subscription, not only after the next change.
      BehaviorSubject<BrushMode> brushMode = this.viewModel.BrushMode;
      FSharpFunc<BrushMode, Unit> callback = new MainApp.ClickThroughStyleSetter(hwnd);
      IDisposable subscription = MainApp.SubscribeWith<BrushMode>(callback).Invoke(brushMode);
      // Cons makes a new list with the subscription at its head and stores it in the cell. A
      // dispose pass sees it only if that pass reads the cell after this line.
      this.disList.contents = FSharpList<IDisposable>.Cons(subscription, this.disList.contents);
      return null;
    }
  }

  /// <summary>
  /// Binds a window to a parameterless method, so closing it can be passed as an Action.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class WindowCloser
  {
    public Window window;

    public WindowCloser(Window window)
    {
      this.window = window;
    }

    internal void Invoke() => this.window.Close();
  }

  /// <summary>
  /// Takes a window tuple of the kind stored in tempInkWindowInfo and closes the window. Only the
  /// first element is used.
  /// </summary>
  [Serializable]
  internal sealed class CloseWindowOnDispatcher : FSharpFunc<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>, Unit>
  {
    public override Unit Invoke(Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>> tupledArg)
    {
      Window item1 = tupledArg.Item1;
      // Dispatcher.Invoke runs the close synchronously on the thread that owns the window and
      // blocks the caller until it finishes, because the window must be touched only from its
      // owning thread.
      item1.Dispatcher.Invoke(new Action(new MainApp.WindowCloser(item1).Invoke));
      return null;
    }
  }

  [Serializable]
  internal sealed class TextItemConverter : FSharpFunc<TextItem, UIElement>
  {
    /// <summary>
    /// Builds a UI element for one text item. InkWindowState uses this to turn saved or initial
    /// text items into elements.
    /// </summary>
    public override UIElement Invoke(TextItem textItem) => TextSurface.textItemToUIElement(textItem);
  }

  [Serializable]
  internal sealed class TextItemElementConverter : FSharpFunc<TextItem, UIElement>
  {
    /// <summary>
    /// Converts a text item through the same TextSurface call as TextItemConverter.
    /// </summary>
    public override UIElement Invoke(TextItem textItem) => TextSurface.textItemToUIElement(textItem);
  }

  /// <summary>
  /// Removes an element from its logical parent when that parent is a Canvas. An element with no
  /// parent, or with a parent of another type, is left in place.
  /// </summary>
  [Serializable]
  internal sealed class RemoveFromCanvas : FSharpFunc<UIElement, Unit>
  {
    public override Unit Invoke(UIElement t)
    {
      // The cast throws InvalidCastException unless the element is a FrameworkElement. Parent here
      // is the logical parent.
      DependencyObject visualParent = ((FrameworkElement) t).Parent;
      Canvas local = visualParent as Canvas;
      if (local != null)
        local.Children.Remove(t);
      return null;
    }
  }

  /// <summary>
  /// Pushes the unit value into the captured subject. InkWindowState builds this over PenSizeDown.
  /// </summary>
  [Serializable]
  internal sealed class SubjectNextForwarder : FSharpFunc<Unit, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Subject<Unit> objectArg;

    internal SubjectNextForwarder(Subject<Unit> objectArg)
    {
      this.objectArg = objectArg;
    }

    public override Unit Invoke(Unit arg00)
    {
      this.objectArg.OnNext(arg00);
      return null;
    }
  }

  /// <summary>
  /// Pushes the unit value into the captured subject. InkWindowState builds this over PenSizeUp.
  /// </summary>
  [Serializable]
  internal sealed class SubjectNextPublisher : FSharpFunc<Unit, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Subject<Unit> objectArg;

    internal SubjectNextPublisher(Subject<Unit> objectArg)
    {
      this.objectArg = objectArg;
    }

    public override Unit Invoke(Unit arg00)
    {
      this.objectArg.OnNext(arg00);
      return null;
    }
  }

  /// <summary>
  /// Captures everything needed to build one screen's overlay, so Invoke can later run as a
  /// parameterless action on a dispatcher.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class InkWindowState
  {
    public FSharpTypeFunc subscribeOnThread;
    public ViewModel.ViewModel.ToolsViewModel viewModel;
    public SettingsViewModel settingsVewModel;
    public BehaviorSubject<Stroke[]> inkStrokes;
    public IEnumerable<TextItem> initialTextItems;
    public Subject<FSharpMap<int, Tuple<Stroke[], UIElement[]>>> newUndoStateObv;
    /// <summary>
    /// Each entry of strokeHistory and strokeHistoryPlusHead maps a screen index to that screen's
    /// strokes and elements. The head of strokeHistoryPlusHead is read as the latest state.
    /// </summary>
    public FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistory;
    public FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistoryPlusHead;
    /// <summary>
    /// Given a screen index, this returns a function that extracts that screen's layer from an
    /// undo-state map.
    /// </summary>
    public FSharpFunc<int, FSharpFunc<FSharpMap<int, Tuple<Stroke[], UIElement[]>>, Tuple<Stroke[], UIElement[]>>> getUndoStateFromMap;
    public FSharpFunc<Tuple<FSharpOption<System.Windows.Rect>, bool>, Unit> takeScreenshot;
    public BehaviorSubject<bool> whiteScreen;
    /// <summary>
    /// first is true for the initial build. It allows saved content to be loaded and is also passed
    /// on to loadInkWindow.
    /// </summary>
    public bool first;
    public int CurrentIndex;
    public System.Windows.Forms.Screen screenInfo;
    /// <summary>
    /// An output cell, because Invoke returns nothing. The caller reads the built window's tuple
    /// from here after the action runs.
    /// </summary>
    public FSharpRef<FSharpOption<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>>> tempInkWindowInfo;

    public InkWindowState(
      FSharpTypeFunc subscribeOnThread,
      ViewModel.ViewModel.ToolsViewModel viewModel,
      SettingsViewModel settingsVewModel,
      BehaviorSubject<Stroke[]> inkStrokes,
      IEnumerable<TextItem> initialTextItems,
      Subject<FSharpMap<int, Tuple<Stroke[], UIElement[]>>> newUndoStateObv,
      FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistory,
      FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistoryPlusHead,
      FSharpFunc<int, FSharpFunc<FSharpMap<int, Tuple<Stroke[], UIElement[]>>, Tuple<Stroke[], UIElement[]>>> getUndoStateFromMap,
      FSharpFunc<Tuple<FSharpOption<System.Windows.Rect>, bool>, Unit> takeScreenshot,
      BehaviorSubject<bool> whiteScreen,
      bool first,
      int currentIndex,
      System.Windows.Forms.Screen screenInfo,
      FSharpRef<FSharpOption<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>>> tempInkWindowInfo)
    {
      this.subscribeOnThread = subscribeOnThread;
      this.viewModel = viewModel;
      this.settingsVewModel = settingsVewModel;
      this.inkStrokes = inkStrokes;
      this.initialTextItems = initialTextItems;
      this.newUndoStateObv = newUndoStateObv;
      this.strokeHistory = strokeHistory;
      this.strokeHistoryPlusHead = strokeHistoryPlusHead;
      this.getUndoStateFromMap = getUndoStateFromMap;
      this.takeScreenshot = takeScreenshot;
      this.whiteScreen = whiteScreen;
      this.first = first;
      this.CurrentIndex = currentIndex;
      this.screenInfo = screenInfo;
      this.tempInkWindowInfo = tempInkWindowInfo;
    }

    /// <summary>
    /// Builds the overlay for one screen on the parent window's dispatcher, with the content kept
    /// from the last run on the first build and the latest state's content on a later build, and
    /// hands its tuple back through tempInkWindowInfo.
    /// </summary>
    internal void Invoke()
    {
      // The predicate is asked about the index alone. An accepted index yields Primary, which
      // carries no index; any other index is kept in Secondary.
      InkWindow.ScreenInfo screen = new PrimaryScreenPredicate().Invoke(this.CurrentIndex, null)
        ? InkWindow.ScreenInfo.NewPrimary(this.screenInfo)
        : InkWindow.ScreenInfo.NewSecondary(this.CurrentIndex, this.screenInfo);
      // Saved content is loaded only when both first and the remember setting are true; otherwise
      // saved stays null.
      Tuple<Stroke[], IEnumerable<TextItem>> saved = this.first && this.settingsVewModel.RememberContentWhenClosed.Value
        ? MainApp.LoadScreenContent(this.CurrentIndex) : null;
      // An overlay built anew after a display change starts with its screen's layer of the latest state.
      Tuple<Stroke[], UIElement[]> kept = this.first || this.strokeHistoryPlusHead.contents.IsEmpty
        ? null : MainApp.GetLayerAt(this.CurrentIndex, this.strokeHistoryPlusHead.contents.Head);
      // Strokes come from saved content, else the kept layer, else inkStrokes.Value. Elements come
      // from the kept layer, else from converting the saved or initial text items. For example, a
      // first build with the setting off uses inkStrokes.Value and initialTextItems, while a later
      // build with history uses both parts of the kept layer. The undo stream is narrowed to this
      // screen's layer.
      var inkWindow = InkWindow.loadInkWindow<bool>(
        Observable.Return(screen),
        this.viewModel,
        this.settingsVewModel.ScreenshotOfRegion,
        saved != null ? saved.Item1 : kept != null ? kept.Item1 : this.inkStrokes.Value,
        kept != null ? kept.Item2 : Microsoft.FSharp.Collections.SeqModule.Map(new TextItemConverter(), saved != null ? saved.Item2 : this.initialTextItems),
        FSharp.Control.Reactive.ObservableModule.map(this.getUndoStateFromMap.Invoke(this.CurrentIndex), this.newUndoStateObv),
        this.first,
        MainApp.CreateUndoStateHandler(this.strokeHistory, this.strokeHistoryPlusHead, this.CurrentIndex),
        new SubjectNextForwarder(this.viewModel.PenSizeDown),
        new SubjectNextPublisher(this.viewModel.PenSizeUp),
        this.whiteScreen,
        this.takeScreenshot);
      // Handlers are attached before Show, since SourceInitialized is raised while the window is
      // first shown and would be missed if attached afterwards.
      MainApp.AttachInkWindowEvents(this.subscribeOnThread, this.viewModel, inkWindow.Item1);
      inkWindow.Item1.Show();
      // The tuple replaces loadInkWindow's second element with the screen index and passes the
      // last four through unchanged.
      this.tempInkWindowInfo.contents = FSharpOption<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>>.Some(
        new Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>(
          inkWindow.Item1, this.CurrentIndex, inkWindow.Item2, inkWindow.Item3, inkWindow.Item4, inkWindow.Item5));
    }
  }
}
