// Stand-in for the FSharp.ViewModule library (not served by any registry here): a view-model base
// with value holders and commands, only the members that ViewModels uses.
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Input;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Quotations;

namespace FSharp.ViewModule
{
    public interface INotifyingValue<T> : INotifyPropertyChanged
    {
        T Value { get; set; }
    }

    public interface INotifyCommand : ICommand
    {
    }

    public interface IAsyncNotifyCommand : INotifyCommand
    {
    }

    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected ViewModelBase()
        {
            Factory = new ViewModelPropertyFactory(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ViewModelPropertyFactory Factory { get; }

        /// <summary>True while an async command of this view model runs.</summary>
        public bool OperationExecuting { get; internal set; }

        /// <summary>Raises PropertyChanged for the property that the quotation reads (&lt;@ this.Prop @&gt;).</summary>
        public void RaisePropertyChanged(FSharpExpr expr)
        {
            var property = PatternsModule.PropertyGetPattern(expr).Value.Item2;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property.Name));
        }
    }

    public sealed class ViewModelPropertyFactory
    {
        private readonly ViewModelBase owner;

        internal ViewModelPropertyFactory(ViewModelBase owner)
        {
            this.owner = owner;
        }

        public INotifyingValue<T> ValueHolder<T>(T value)
        {
            return new NotifyingValue<T> { Value = value };
        }

        public INotifyCommand CommandSync(FSharpFunc<Unit, Unit> execute)
        {
            return new SyncCommand(execute);
        }

        public IAsyncNotifyCommand CommandAsync(FSharpFunc<SynchronizationContext, FSharpAsync<Unit>> asyncWorkflow,
                                                FSharpOption<CancellationToken> token,
                                                FSharpOption<FSharpFunc<OperationCanceledException, Unit>> onCancel)
        {
            return new AsyncCommand(owner, asyncWorkflow, token, onCancel);
        }
    }

    internal sealed class NotifyingValue<T> : INotifyingValue<T>
    {
        private T value;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get { return value; }
            set
            {
                this.value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }
    }

    internal sealed class SyncCommand : INotifyCommand
    {
        private readonly FSharpFunc<Unit, Unit> execute;

        internal SyncCommand(FSharpFunc<Unit, Unit> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute.Invoke(null);
    }

    /// <summary>
    /// Starts the workflow on the calling thread, giving it the caller's synchronization context (the
    /// UI's when a button runs it); the view model's OperationExecuting is true until it ends, and the
    /// command can't run again meanwhile.
    /// </summary>
    internal sealed class AsyncCommand : IAsyncNotifyCommand
    {
        private readonly ViewModelBase owner;
        private readonly FSharpFunc<SynchronizationContext, FSharpAsync<Unit>> asyncWorkflow;
        private readonly FSharpOption<CancellationToken> token;
        private readonly FSharpOption<FSharpFunc<OperationCanceledException, Unit>> onCancel;

        internal AsyncCommand(ViewModelBase owner, FSharpFunc<SynchronizationContext, FSharpAsync<Unit>> asyncWorkflow,
                              FSharpOption<CancellationToken> token,
                              FSharpOption<FSharpFunc<OperationCanceledException, Unit>> onCancel)
        {
            this.owner = owner;
            this.asyncWorkflow = asyncWorkflow;
            this.token = token;
            this.onCancel = onCancel;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => !owner.OperationExecuting;

        // The change is told on the caller's context, where a button asks CanExecute again.
        private void SetExecuting(bool executing, SynchronizationContext context)
        {
            owner.OperationExecuting = executing;
            context.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
        }

        public void Execute(object parameter)
        {
            var context = SynchronizationContext.Current ?? new SynchronizationContext();
            SetExecuting(true, context);
            FSharpAsync.StartWithContinuations(
                asyncWorkflow.Invoke(context),
                FSharpFunc<Unit, Unit>.FromConverter(_ =>
                {
                    SetExecuting(false, context);
                    return null;
                }),
                FSharpFunc<Exception, Unit>.FromConverter(e =>
                {
                    SetExecuting(false, context);
                    ExceptionDispatchInfo.Capture(e).Throw();
                    return null;
                }),
                FSharpFunc<OperationCanceledException, Unit>.FromConverter(e =>
                {
                    SetExecuting(false, context);
                    if (onCancel != null) onCancel.Value.Invoke(e);
                    return null;
                }),
                token);
        }
    }
}
