// Stand-in for the maker's WPF helper library (Torlafen.Common.UI.WPF.Command): commands for view models.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;

namespace Torlafen.Common.UI.WPF.Command
{
    /// <summary>
    /// Tells its listeners when CanExecute may have changed: when the view model says so, and, while WPF runs,
    /// whenever WPF's CommandManager suggests a requery (after user input).
    /// </summary>
    public abstract class CommandBase : ICommand, IRaiseCanExecuteChanged
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private EventHandler _canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                if (IsWpfLoaded)
                {
                    Requery(value, true);
                }
            }
            remove
            {
                _canExecuteChanged -= value;
                if (IsWpfLoaded)
                {
                    Requery(value, false);
                }
            }
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        /// <summary>Raised on the context of the thread that made the command (the UI thread), whatever thread calls it.</summary>
        public void RaiseCanExecuteChanged()
        {
            if (_context != null && _context != SynchronizationContext.Current)
            {
                _context.Post(_ => _canExecuteChanged?.Invoke(this, EventArgs.Empty), null);
                return;
            }

            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private static bool IsWpfLoaded => AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationCore");

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Requery(EventHandler handler, bool subscribe)
        {
            if (subscribe)
            {
                CommandManager.RequerySuggested += handler;
            }
            else
            {
                CommandManager.RequerySuggested -= handler;
            }
        }
    }

    public class RelayCommand : Generic.RelayCommand<object>
    {
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null) : base(execute, canExecute)
        {
        }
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
