/*
 * A WPF view model counts an integer property down once per timer tick and shows a message box
 * from a synchronous command. Start wires the timer's Elapsed event into an F# observable, which
 * scans each tick into the previous value minus one and writes the result to Count with change
 * notification. Once the value drops below zero, Count returns to the start value, the timer and
 * subscription are disposed, and a completion source ends the async workflow that start returns.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using FSharp.ViewModule;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Quotations;

namespace ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private readonly int startInt;
        /// <summary>
        /// Timer interval in milliseconds, so 1000.0 gives one tick per second.
        /// </summary>
        private readonly double step;
        private readonly INotifyingValue<int> count;
        private readonly INotifyCommand executeCommand;

        public MainViewModel()
        {
            startInt = 10;
            step = 1000.0;
            count = Factory.ValueHolder(startInt);

            executeCommand = Factory.CommandSync(FSharpFunc<Unit, Unit>.FromConverter(_ =>
            {
                MessageBox.Show(OperationExecuting.ToString());
                return null;
            }));
        }

        public INotifyCommand ExecuteCommand
        {
            get { return executeCommand; }
        }

        public IAsyncNotifyCommand StartAsyncCommand
        {
            get
            {
                // Each get builds a new async command around start.
                return Factory.CommandAsync(
                    FSharpFunc<System.Threading.SynchronizationContext, FSharpAsync<Unit>>.FromConverter(s => start(s)),
                    null,
                    null);
            }
        }

        public int Count
        {
            get { return count.Value; }
            set { count.Value = value; }
        }

        internal FSharpAsync<Unit> start<T>(T context)
        {
            var timer = new Timer(step);
            // The current Count seeds the scan; from 3, ticks yield 2, 1, 0, then -1, which resets
            // Count to 10.
            int countTo = count.Value;
            // The run ends when the countdown does, so the command stays busy until then.
            var finished = new TaskCompletionSource<Unit>();
            // Adapts timer.Elapsed to an F# event: the first two functions attach and detach
            // handlers, the third turns the curried callback into an ElapsedEventHandler.
            IEvent<ElapsedEventHandler, ElapsedEventArgs> timerElapsed =
                RuntimeHelpers.CreateEvent<ElapsedEventHandler, ElapsedEventArgs>(
                    FSharpFunc<ElapsedEventHandler, Unit>.FromConverter(handler =>
                    {
                        timer.Elapsed += handler;
                        return null;
                    }),
                    FSharpFunc<ElapsedEventHandler, Unit>.FromConverter(handler =>
                    {
                        timer.Elapsed -= handler;
                        return null;
                    }),
                    FSharpFunc<FSharpFunc<object, FSharpFunc<ElapsedEventArgs, Unit>>, ElapsedEventHandler>.FromConverter(
                        callback => new ElapsedEventHandler((sender, e) => callback.Invoke(sender).Invoke(e))));

            // Declared first so the callback can dispose its own subscription; it is assigned
            // before any tick, since the timer starts only when the workflow runs.
            IDisposable subscribe = null;
            subscribe = ObservableModule.Subscribe<int>(
                FSharpFunc<int, Unit>.FromConverter(x =>
                {
                    // Zero still counts as valid, so it is shown for one tick before the reset.
                    if (x >= 0)
                    {
                        count.Value = x;
                    }
                    else
                    {
                        count.Value = startInt;
                        timer.Stop();
                        subscribe.Dispose();
                        timer.Dispose();
                        finished.TrySetResult(null);
                    }

                    // Notification is raised on both updates and the reset, naming Count through a
                    // quotation.
                    RaisePropertyChanged(FSharpExpr.PropertyGet(
                        FSharpExpr.Value<MainViewModel>(this),
                        typeof(MainViewModel).GetProperty("Count"),
                        null));
                    return null;
                }),
                ObservableModule.Scan<int, ElapsedEventArgs>(
                    FSharpFunc<int, FSharpFunc<ElapsedEventArgs, int>>.FromConverter(
                        x => FSharpFunc<ElapsedEventArgs, int>.FromConverter(_ => x - 1)),
                    countTo,
                    timerElapsed));

            // Delay keeps the timer stopped until the workflow actually runs, not when start is
            // called.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(_ =>
            {
                timer.Start();
                return FSharpAsync.AwaitTask(finished.Task);
            }));
        }
    }
}
