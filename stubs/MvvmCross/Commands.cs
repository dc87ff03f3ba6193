// Stand-in for MvvmCross 8 (core): the commands of MvvmCross.Commands.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
        bool CanExecute();
        void RaiseCanExecuteChanged();
    }

    public abstract class MvxCommandBase : IMvxCommand
    {
        /// <summary>
        /// A plain event holds its handlers strongly here, while the MvvmCross class keeps
        /// CanExecuteChanged handlers through a command helper, weakly by default.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        public bool CanExecute() => CanExecute(null);
        public void Execute() => Execute(null);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class MvxCommand : MvxCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }
    }

    /// <summary>The parameter is cast to T; null (as from Execute()) passes default(T).</summary>
    public class MvxCommand<T> : MvxCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute?.Invoke(parameter == null ? default : (T)parameter) ?? true;

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(parameter == null ? default : (T)parameter);
            }
        }
    }

    /// <summary>
    /// Runs an async delegate; unless concurrent executions are allowed, it cannot execute while a
    /// run is in progress. Execute starts the run without waiting for it.
    /// </summary>
    public class MvxAsyncCommand : MvxCommandBase
    {
        /// <summary>
        /// Unlike the MvvmCross class, this stub offers no Cancel and no cancellation token
        /// overloads, so a run in progress can only finish or fail.
        /// </summary>
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        public bool IsRunning => _running > 0;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
        {
            _execute = execute;
            _canExecute = canExecute;
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public override bool CanExecute(object parameter) =>
            (_allowConcurrentExecutions || !IsRunning) && (_canExecute?.Invoke() ?? true);

        public override void Execute(object parameter) => _ = ExecuteAsync(parameter);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            _running++;
            RaiseCanExecuteChanged();
            try
            {
                await _execute();
            }
            finally
            {
                _running--;
                RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>Linker shell: only constructed by LinkerPleaseInclude.</summary>
    public class MvxCommandCollectionBuilder
    {
    }
}
