// Stand-in for MvvmCross 4's commands: MvxCommand, MvxCommand<T>, MvxAsyncCommand, MvxAsyncCommand<T> (written for FenleVik; only the members the app calls).
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
        void Cancel();
    }

    public abstract class MvxCommandBase : MvxMainThreadDispatchingObject
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>Raises CanExecuteChanged on the main thread.</summary>
        public void RaiseCanExecuteChanged() => InvokeOnMainThread(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));

        protected static T Cast<T>(object parameter) => parameter == null ? default(T) : (T)parameter;
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute();
        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter)) execute();
        }

        public void Execute() => Execute(null);
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(Cast<T>(parameter));
        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter)) execute(Cast<T>(parameter));
        }

        public void Execute() => Execute(null);
    }

    /// <summary>One execution at a time: CanExecute is false while running, a second ExecuteAsync meanwhile does nothing.
    /// Cancel() cancels the token handed to the running execution; the cancellation exception is swallowed by Execute only.</summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly object gate = new object();
        private CancellationTokenSource cts;
        private int running;

        public bool IsRunning => Volatile.Read(ref running) > 0;

        protected abstract bool CanExecuteImpl(object parameter);
        protected abstract Task ExecuteAsyncImpl(object parameter, CancellationToken cancellationToken);

        public bool CanExecute(object parameter) => !IsRunning && CanExecuteImpl(parameter);
        public bool CanExecute() => CanExecute(null);

        public async void Execute(object parameter) => await ExecuteAsync(parameter, true).ConfigureAwait(false);
        public void Execute() => Execute(null);

        public Task ExecuteAsync(object parameter = null) => ExecuteAsync(parameter, false);

        public void Cancel()
        {
            lock (gate) cts?.Cancel();
        }

        private async Task ExecuteAsync(object parameter, bool hideCanceledException)
        {
            if (!CanExecuteImpl(parameter)) return;
            CancellationToken token;
            lock (gate)
            {
                if (running > 0) return;
                cts = new CancellationTokenSource();
                token = cts.Token;
                Volatile.Write(ref running, 1);
            }
            RaiseCanExecuteChanged();
            try
            {
                await ExecuteAsyncImpl(parameter, token).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (hideCanceledException)
            {
            }
            finally
            {
                lock (gate)
                {
                    cts.Dispose();
                    cts = null;
                    Volatile.Write(ref running, 0);
                }
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase
    {
        private readonly Func<CancellationToken, Task> execute;
        private readonly Func<bool> canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
            : this(_ => execute(), canExecute)
        {
        }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        protected override bool CanExecuteImpl(object parameter) => canExecute == null || canExecute();
        protected override Task ExecuteAsyncImpl(object parameter, CancellationToken cancellationToken) => execute(cancellationToken);
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase
    {
        private readonly Func<T, CancellationToken, Task> execute;
        private readonly Func<T, bool> canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
            : this((p, _) => execute(p), canExecute)
        {
        }

        public MvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => CanExecute((object)parameter);
        public Task ExecuteAsync(T parameter) => ExecuteAsync((object)parameter);

        protected override bool CanExecuteImpl(object parameter) => canExecute == null || canExecute(Cast<T>(parameter));
        protected override Task ExecuteAsyncImpl(object parameter, CancellationToken cancellationToken) => execute(Cast<T>(parameter), cancellationToken);
    }
}
