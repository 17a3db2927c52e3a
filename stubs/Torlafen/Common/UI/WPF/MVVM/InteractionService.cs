// Stand-in for the maker's WPF helper library (Torlafen.Common.UI.WPF.MVVM): runs view model changes on the UI thread.
using System;
using System.Threading;

namespace Torlafen.Common.UI.WPF.MVVM
{
    public interface IInteractionService
    {
        void Dispatch(Action action);
    }

    /// <summary>Runs an action on the context of the thread that created it, or at once where there is none.</summary>
    public class Win32InteractionService : IInteractionService
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public void Dispatch(Action action)
        {
            if (_context == null || _context == SynchronizationContext.Current)
            {
                action();
                return;
            }

            _context.Send(_ => action(), null);
        }
    }
}
