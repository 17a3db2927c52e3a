// Stand-in for the maker's WPF helper library (Torlafen.Common.UI.WPF.Command.Generic): typed commands.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Torlafen.Common.UI.WPF.Command.Generic
{
    public class RelayCommand<T> : CommandBase
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute?.Invoke((T)parameter) ?? true;

        public override void Execute(object parameter) => _execute((T)parameter);
    }

    /// <summary>Runs an asynchronous delegate; it cannot run again while a run is under way.</summary>
    public class AsyncCommand<TParameter, TResult> : CommandBase, IAsyncCommand
    {
        private readonly Func<TParameter, Task<TResult>> _execute;
        private readonly Predicate<TParameter> _canExecute;
        private bool _isExecuting;

        public AsyncCommand(Func<TParameter, Task<TResult>> execute, Predicate<TParameter> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => !_isExecuting && (_canExecute?.Invoke((TParameter)parameter) ?? true);

        public override async void Execute(object parameter) => await ExecuteAsync((TParameter)parameter);

        public async Task<TResult> ExecuteAsync(TParameter parameter)
        {
            _isExecuting = true;
            RaiseCanExecuteChanged();
            try
            {
                return await _execute(parameter);
            }
            finally
            {
                _isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }
    }
}
