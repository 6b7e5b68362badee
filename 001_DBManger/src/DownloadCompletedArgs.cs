/*
 * Carries the outcome of a finished download to event handlers: a status text and a completion
 * flag, both fixed by the constructor and exposed read-only.
 */
using System;

namespace DBManger {
    public class DownloadCompletedArgs : EventArgs {

        private bool _DownloadedCompleted;
        private string _DownloadStatus;

        /// <summary>
        /// The status comes first in the parameters, although the flag field is declared first.
        /// </summary>
        public DownloadCompletedArgs(string Status, bool Completed) {
            _DownloadedCompleted = Completed;
            _DownloadStatus = Status;
        }

        public string DownloadStatus {
            get { return _DownloadStatus; }
        }

        public bool DownloadCompleted {
            get { return _DownloadedCompleted; }
        }
    }
}
