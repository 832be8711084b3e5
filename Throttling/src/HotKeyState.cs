/*
 * Holds hot-key state that the whole process shares through static fields: an id counter, a list
 * pairing ids with callbacks, a background worker and a processor that receives HotKeyChangeData
 * messages. The static constructor sets each field once, on first use of the class.
 */
using static HotKeyManager;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Throttling
{
  internal static class HotKeyState
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpRef<int> NextHotKeyId;
    /// <summary>
    /// F# lists are immutable, so a change stores a whole new list in the ref.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpRef<FSharpList<Tuple<int, FSharpFunc<Unit, Unit>>>> Handlers;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly BackgroundWorker Worker;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpMailboxProcessor<HotKeyChangeData> MessageProcessor;
    /// <summary>
    /// The constructor never sets this, so it starts at 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Version;

    static HotKeyState()
    {
      NextHotKeyId = new FSharpRef<int>(0);
      Handlers = new FSharpRef<FSharpList<Tuple<int, FSharpFunc<Unit, Unit>>>>(FSharpList<Tuple<int, FSharpFunc<Unit, Unit>>>.Empty);
      Worker = new BackgroundWorker();
      MessageProcessor = HotKeyManager.StartKeyProcessor();
    }
  }
}
