/*
 * Groups the operations of one install into an enumerable view model that tracks which operation
 * is running and the weighted progress of all of them. It subscribes to each operation's
 * PropertyChanged once, in the constructor, and turns those events into its own ActiveOperation
 * and TotalProgress notifications.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torlafen.Common.UI.WPF;
using SolleLor.Application.WPF.Views.InstallPages;

namespace SolleLor.Application.ViewModel
{
    public class OperationHost : ViewModelBase, IEnumerable<Operation>
    {
        private Operation _activeOperation;

        public OperationHost(params Operation[] operations)
        {
            BackingOperations = operations;

            foreach (var operation in BackingOperations)
            {
                // Each handler captures its own operation, since a foreach variable is fresh on
                // every iteration.
                operation.PropertyChanged += (s, e) =>
                {
                    // ActiveOperation follows whichever operation entered InProgress most
                    // recently; it is not cleared when that operation finishes or fails.
                    if (e.PropertyName == nameof(operation.State) && operation.State == ActionState.InProgress)
                    {
                        ActiveOperation = operation;
                    }
                    else if (e.PropertyName == nameof(operation.ProgressPercentage))
                    {
                        OnPropertyChanged(nameof(TotalProgress));
                    }
                };
            }
        }

        public Operation ActiveOperation { get => _activeOperation; set { _activeOperation = value;OnPropertyChanged(nameof(ActiveOperation)); } }

        public double TotalProgress
        {
            get
            {
                // Example: a download of weight 3 at 1.0 and an extract of weight 1 at 0.5 give (3
                // + 0.5) / 4 = 0.875. With no operations or only zero weights the divisor is 0 and
                // the double result is NaN.
                var totalRelativeLength = BackingOperations.Sum(o => o.RelativeLength);
                var totalRelativeProgress = BackingOperations.Sum(o => o.ProgressPercentage * o.RelativeLength);

                return totalRelativeProgress/totalRelativeLength;
            }
        }

        private IEnumerable<Operation> BackingOperations { get; }

        public IEnumerator<Operation> GetEnumerator() => BackingOperations.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => BackingOperations.GetEnumerator();
    }
}
