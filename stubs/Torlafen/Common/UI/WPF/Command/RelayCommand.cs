// Stand-in for the maker's WPF helper library (Torlafen.Common.UI.WPF.Command): commands for view models.
using System;
using System.Windows.Input;

namespace Torlafen.Common.UI.WPF.Command
{
    public class RelayCommand : ICommand, IRaiseCanExecuteChanged
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A command that runs asynchronously.</summary>
    public interface IAsyncCommand : ICommand, IRaiseCanExecuteChanged
    {
    }

    public interface IRaiseCanExecuteChanged
    {
        void RaiseCanExecuteChanged();
    }

    public static class CommandExtensions
    {
        /// <summary>Tells the command's listeners that CanExecute may have changed.</summary>
        public static void RaiseCanExecuteChanged(this ICommand command) =>
            (command as IRaiseCanExecuteChanged)?.RaiseCanExecuteChanged();
    }
}
