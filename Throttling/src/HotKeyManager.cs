/*
 * Registers system-wide Win32 hotkeys whose chord and on/off state come from observables, and runs
 * a handler when one is pressed. createHotKey gives each handler the next id, stores the id and
 * handler in the shared list, and posts a HotKeyChangeData snapshot to the mailbox processor
 * whenever the suspended flag, enabled flag or chord changes. The processor hands each snapshot to
 * its Dispatcher, where the id is unregistered and registered again with the new chord if it is
 * enabled and not suspended. After startListening, WM_HOTKEY messages in the thread's message loop
 * are matched by id against the list and the matching handlers run.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using FSharp.Control.Reactive;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using HotKeyChord = System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>;
using ObservableModule = FSharp.Control.Reactive.ObservableModule;
using HotKeyEntry = System.Tuple<int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>>;

public static class HotKeyManager
{
    /// <summary>
    /// Message Windows posts to the registering window's thread when a registered hotkey is
    /// pressed; its wParam is the hotkey id.
    /// </summary>
    private const int WM_HOTKEY = 0x0312;

    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vlc);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern uint GetLastError();

    // The module's values live in Throttling.HotKeyState, which starts the mailbox once.
    public static FSharpRef<int> currentId
    {
        get { return Throttling.HotKeyState.NextHotKeyId; }
    }

    public static FSharpRef<FSharpList<HotKeyEntry>> keyList
    {
        get { return Throttling.HotKeyState.Handlers; }
    }

    public static BackgroundWorker worker
    {
        get { return Throttling.HotKeyState.Worker; }
    }

    public static FSharpMailboxProcessor<HotKeyChangeData> registerKeyProcessor
    {
        get { return Throttling.HotKeyState.MessageProcessor; }
    }

    /// <summary>
    /// Structural equality under a supplied comparer: the dispatcher is compared through the
    /// comparer, the other fields directly, and any object that is not a HotKeyChangeData is
    /// unequal.
    /// </summary>
    internal static bool AreChangeDataEqual(HotKeyChangeData changeData, object obj, IEqualityComparer comp)
    {
        HotKeyChangeData other = obj as HotKeyChangeData;
        if (other == null)
        {
            return false;
        }
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Dispatcher>(comp, changeData.hotKeyDispatcher, other.hotKeyDispatcher)
            && changeData.hotKeyWindow == other.hotKeyWindow
            && changeData.isSuspended == other.isSuspended
            && changeData.isEnabled == other.isEnabled
            && changeData.keyCombo.Item1 == other.keyCombo.Item1
            && changeData.keyCombo.Item2 == other.keyCombo.Item2
            && changeData.hotKeyId == other.hotKeyId;
    }

    internal static FSharpMailboxProcessor<HotKeyChangeData> StartKeyProcessor()
    {
        FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
        // Starts an endless loop that takes one HotKeyChangeData at a time from the inbox, so
        // changes are applied in the order they were posted.
        return FSharpMailboxProcessor<HotKeyChangeData>.Start(
            FSharpFunc<FSharpMailboxProcessor<HotKeyChangeData>, FSharpAsync<Unit>>.FromConverter(inbox =>
                builder.Delay(FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(start =>
                    builder.While(
                        FSharpFunc<Unit, bool>.FromConverter(check => true),
                        builder.Delay(FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(step =>
                            builder.Bind(
                                inbox.Receive(null),
                                FSharpFunc<HotKeyChangeData, FSharpAsync<Unit>>.FromConverter(cmdData =>
                                {
                                    // Dispatcher.Invoke blocks until ReRegisterHotKey has run on
                                    // the dispatcher's thread, so registration happens on the
                                    // thread that owns the window and the loop does not take the
                                    // next change before this one is applied.
                                    cmdData.dispacter.Invoke(new Action(() => ReRegisterHotKey(cmdData)));
                                    return builder.Zero();
                                })))))))),
            null);
    }

    private static void ReRegisterHotKey(HotKeyChangeData cmdData)
    {
        // Used only in the trace line to show which thread did the registration.
        int threadHash = Thread.CurrentThread.GetHashCode();
        // Always drop the id's previous registration first, so a new chord replaces the old one
        // and a disabled or suspended hotkey ends up unregistered; a false result just means
        // nothing was registered and is only logged.
        bool unregistered = UnregisterHotKey(cmdData.window, cmdData.id);
        int key = cmdData.key.Item1;
        int modifier = cmdData.key.Item2;
        if (cmdData.enabled && !cmdData.suspended)
        {
            Trace.TraceInformation(
                $"key: {cmdData.key}, enabled: {FormatBool(cmdData.enabled)}, suspended: {FormatBool(cmdData.suspended)}, didUnregister: {FormatBool(unregistered)} thread : {threadHash}");
            // Argument order is fsModifiers then virtual key, so the tuple's second item goes
            // before its first.
            RegisterHotKey(cmdData.window, cmdData.id, modifier, key);
        }
    }

    private static string FormatBool(bool value)
    {
        return value ? "true" : "false";
    }

    public static void createHotKey(
        FSharpFunc<Unit, Unit> handler,
        Dispatcher dispacter,
        IntPtr window,
        IObservable<bool> hotKeyEnabled,
        IObservable<bool> hotKeySuspended,
        IObservable<HotKeyChord> hotKey)
    {
        // Each call takes the next id from the shared counter; that id ties the handler in keyList
        // to its Win32 registration.
        currentId.contents = currentId.contents + 1;
        int id = currentId.contents;
        // New entries are prepended, so the list runs newest first.
        keyList.contents = FSharpList<HotKeyEntry>.Cons(new HotKeyEntry(id, handler), keyList.contents);
        // combineLatest posts nothing until all three observables have emitted once; after that
        // every emission from any of them posts a full snapshot with the latest value of the other
        // two.
        IDisposable changeDataListener = ObservableModule.subscribe(
            FSharpFunc<Tuple<bool, Tuple<bool, HotKeyChord>>, Unit>.FromConverter(change =>
            {
                // The combined value is shaped (suspended, (enabled, chord)).
                bool suspended = change.Item1;
                bool enabled = change.Item2.Item1;
                HotKeyChord chord = change.Item2.Item2;
                // ModifierKeys Alt, Control, Shift and Windows have the values of the MOD_ flags, so
                // the chord's modifiers OR-ed together are RegisterHotKey's fsModifiers.
                ModifierKeys nativModifer = chord.Item1
                    | OptionModule.DefaultValue(ModifierKeys.None, chord.Item2)
                    | OptionModule.DefaultValue(ModifierKeys.None, chord.Item3);
                Key key = chord.Item4;
                // Example: Control plus Shift gives 2 | 4 = 6 as the modifier item, paired with
                // the key's virtual-key code as the first item.
                registerKeyProcessor.Post(new HotKeyChangeData(
                    dispacter,
                    window,
                    suspended,
                    enabled,
                    Tuple.Create(KeyInterop.VirtualKeyFromKey(key), (int)nativModifer),
                    id));
                // F# unit is represented as null.
                return null;
            }),
            ObservableModule.combineLatest(
                hotKeySuspended,
                ObservableModule.combineLatest(hotKeyEnabled, hotKey)));
    }

    public static void startListening()
    {
        // ComponentDispatcher events belong to the calling thread, so this must run on the thread
        // whose message loop receives the hotkey messages.
        ComponentDispatcher.ThreadPreprocessMessage += OnThreadPreprocessMessage;
    }

    private static void OnThreadPreprocessMessage(ref MSG msg, ref bool handled)
    {
        if (msg.message == WM_HOTKEY)
        {
            // The hotkey id arrives in wParam and is compared with each stored id.
            short idHook = (short)msg.wParam.ToInt64();
            // The high word of lParam holds the virtual key and the low word the modifiers; for
            // lParam 0x00410002 this gives key 0x41.
            int key = ((int)msg.lParam.ToInt64() >> 16) & 0xFFFF;
            // The key is used only for the trace output below.
            Key khey = KeyInterop.KeyFromVirtualKey(key);
            foreach (HotKeyEntry entry in keyList.contents)
            {
                if (entry.Item1 == idHook)
                {
                    Trace.TraceInformation($"hotkey: {khey}");
                    // Every entry with this id runs, with null as the unit argument; handled is
                    // left unchanged, so the message is still passed on.
                    entry.Item2.Invoke(null);
                }
            }
        }
    }

    /// <summary>
    /// Immutable snapshot of one hotkey's dispatcher, window, suspended and enabled flags, (virtual
    /// key, modifiers) pair and id, posted to the mailbox processor; equality and hashing cover
    /// every field.
    /// </summary>
    [Serializable]
    public sealed class HotKeyChangeData : IEquatable<HotKeyChangeData>, IStructuralEquatable
    {
        internal Dispatcher hotKeyDispatcher;
        internal IntPtr hotKeyWindow;
        internal bool isSuspended;
        internal bool isEnabled;
        internal Tuple<int, int> keyCombo;
        internal int hotKeyId;

        public HotKeyChangeData(Dispatcher dispacter, IntPtr window, bool suspended, bool enabled, Tuple<int, int> key, int id)
        {
            hotKeyDispatcher = dispacter;
            hotKeyWindow = window;
            isSuspended = suspended;
            isEnabled = enabled;
            keyCombo = key;
            hotKeyId = id;
        }

        public Dispatcher dispacter
        {
            get { return hotKeyDispatcher; }
        }

        public IntPtr window
        {
            get { return hotKeyWindow; }
        }

        public bool suspended
        {
            get { return isSuspended; }
        }

        public bool enabled
        {
            get { return isEnabled; }
        }

        public Tuple<int, int> key
        {
            get { return keyCombo; }
        }

        public int id
        {
            get { return hotKeyId; }
        }

        public override string ToString()
        {
            // Formats the record with F#'s %+A, which prints each field by name.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HotKeyChangeData, string>>(
                new PrintfFormat<FSharpFunc<HotKeyChangeData, string>, Unit, string, string, HotKeyChangeData>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            const int seed = -1640531527;
            int hash = 0;
            // Each step folds one field into the running hash as seed + field + (hash << 6) +
            // (hash >> 2); starting from 0, the first step gives seed + hotKeyId.
            hash = seed + (hotKeyId + ((hash << 6) + (hash >> 2)));
            int first = keyCombo.Item1;
            // The two key items are mixed as first * 33 XOR modifiers before being folded in.
            hash = seed + ((((first << 5) + first) ^ keyCombo.Item2) + ((hash << 6) + (hash >> 2)));
            hash = seed + ((isEnabled ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = seed + ((isSuspended ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            // The window handle is cut to its low 32 bits for hashing; equal handles still hash
            // alike.
            hash = seed + (unchecked((int)hotKeyWindow.ToInt64()) + ((hash << 6) + (hash >> 2)));
            hash = seed + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Dispatcher>(comp, hotKeyDispatcher) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return AreChangeDataEqual(this, obj, comp);
        }

        /// <summary>
        /// Typed equality compares the same fields as AreChangeDataEqual but uses F# equality for
        /// the dispatcher and the key tuple; null is never equal.
        /// </summary>
        public bool Equals(HotKeyChangeData obj)
        {
            if (obj == null)
            {
                return false;
            }
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Dispatcher>(hotKeyDispatcher, obj.hotKeyDispatcher)
                && hotKeyWindow == obj.hotKeyWindow
                && isSuspended == obj.isSuspended
                && isEnabled == obj.isEnabled
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Tuple<int, int>>(keyCombo, obj.keyCombo)
                && hotKeyId == obj.hotKeyId;
        }

        /// <summary>
        /// Delegates to the typed Equals for HotKeyChangeData arguments and returns false for
        /// anything else, including null.
        /// </summary>
        public override bool Equals(object obj)
        {
            HotKeyChangeData other = obj as HotKeyChangeData;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
