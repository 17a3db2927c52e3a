/*
 * Turns download progress reports into the shared Operation state that install pages bind to.
 * Every DownloadProgress event sets State, and progress events also copy the byte counts and
 * percentage. Each setter raises PropertyChanged on every write, even when the value is unchanged,
 * so bound views refresh.
 */
using System;

using IO = System.IO;

using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.InstallPages;
using Torlafen.WEB;

namespace SolleLor.Application.ViewModel
{
    public class DownloadOperation : Operation, IProgress<DownloadProgress>
    {
        private long bytesDownloaded;
        private FileOperationError error;
        private long totalBytes;

        public DownloadOperation(int relativeLength) : base("Download Files", relativeLength)
        {
        }

        public long BytesDownloaded
        {
            get => bytesDownloaded;
            set
            {
                bytesDownloaded = value;
                OnPropertyChanged(nameof(BytesDownloaded));
            }
        }

        public FileOperationError Error { get => error; set { error = value; OnPropertyChanged(nameof(Error)); } }

        public long TotalBytes { get => totalBytes; set { totalBytes = value; OnPropertyChanged(nameof(TotalBytes)); } }

        /// <summary>
        /// Started and ProgressChanged both set InProgress; Operation.State notifies only when the
        /// value differs, so repeated progress events don't refire it. Event kinds not listed fall
        /// to default and change nothing.
        /// </summary>
        public void Report(DownloadProgress downloadProgress)
        {
            switch (downloadProgress.DownloadEvent)
            {
                case DownloadProgress.EventType.Started:
                    State = ActionState.InProgress;
                    break;

                case DownloadProgress.EventType.ProgressChanged:
                    State = ActionState.InProgress;
                    UpdateProgress(downloadProgress);
                    break;

                case DownloadProgress.EventType.Failed:
                    // Error and ErrorMessage are written before State moves to Failed, so a
                    // listener reacting to the State change already sees both.
                    Error = downloadProgress.Error;
                    ErrorMessage = downloadProgress.ErrorMessage;
                    State = ActionState.Failed;
                    break;

                case DownloadProgress.EventType.Succeeded:
                    State = ActionState.Finished;
                    break;

                case DownloadProgress.EventType.UserCancelled:
                    State = ActionState.Cancelled;
                    break;

                default:
                    break;
            }
        }

        public void UpdateProgress(DownloadProgress progress)
        {
            TotalBytes = progress.TotalBytes;
            BytesDownloaded = progress.BytesDownloaded;
            // TotalBytes and BytesDownloaded are set first so they are current when the percentage
            // changes; Operation snaps to the new value when it is within 0.03 of the current one
            // and animates otherwise.
            SetProgressPercentage(progress.PercentDownloaded, PercentAnimation.StaticRate);
        }
    }
}
