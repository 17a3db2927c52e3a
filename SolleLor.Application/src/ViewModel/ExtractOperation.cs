/*
 * Tracks archive extraction as one Operation by keeping the latest byte count reported for each
 * entry and summing them. A Metadata event supplies the package total, and every Progress event
 * recomputes the fraction from that sum over the total. Because each entry's count is overwritten
 * rather than added to, repeated reports for one entry never double-count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.InstallPages;
using Torlafen.WEB;

namespace SolleLor.Application.ViewModel
{
    public class ExtractOperation : Operation, IProgress<ExtractProgress>
    {
        private long _totalBytesToTransfer;

        public ExtractOperation(int relativeLength) : base("Extract Files", relativeLength)
        {
        }

        /// <summary>
        /// Recomputed on each read from the per-entry table, so it needs no backing field of its
        /// own.
        /// </summary>
        public long BytesTransferred => BytesTransferredByEntry.Values.Sum();
        private Dictionary<string, long> BytesTransferredByEntry { get; } = new Dictionary<string, long>();
        public long TotalBytesToTransfer { get => _totalBytesToTransfer; set { _totalBytesToTransfer = value; OnPropertyChanged(nameof(TotalBytesToTransfer)); } }

        public void Report(ExtractProgress extractProgress)
        {
            switch (extractProgress.ExtractEvent)
            {
                case ExtractProgressEvents.Started:
                    State = ActionState.InProgress;
                    break;

                // Metadata has to arrive before Progress events, since the percentage divides by
                // this total.
                case ExtractProgressEvents.Metadata:
                    State = ActionState.InProgress;
                    TotalBytesToTransfer = extractProgress.PackageTotalBytes;
                    break;

                case ExtractProgressEvents.Progress:
                    State = ActionState.InProgress;
                    UpdateProgress(extractProgress);
                    break;

                case ExtractProgressEvents.Succeeded:
                    State = ActionState.Finished;
                    break;

                case ExtractProgressEvents.Failed:
                    ErrorMessage = extractProgress.ErrorMessage;
                    State = ActionState.Failed;
                    break;

                case ExtractProgressEvents.UserCancelled:
                    State = ActionState.Cancelled;
                    break;
            }
        }

        public void UpdateProgress(ExtractProgress progress)
        {
            // Example: entries a at 300 and b at 200 with a total of 1000 give 500/1000 = 0.5; a
            // later report of 400 for a replaces 300 and gives 0.6. The key is the entry file
            // name, so entries sharing a name share one slot.
            BytesTransferredByEntry[progress.EntryFileName] = progress.EntryBytesTransferred;
            OnPropertyChanged(nameof(BytesTransferred));
            // The cast makes the division floating point; long divided by long would truncate to 0
            // until the very end.
            SetProgressPercentage((double)BytesTransferred / TotalBytesToTransfer, PercentAnimation.StaticRate);
        }
    }
}
