/*
 * Carries the outcome of a finished upload to event handlers: a status text and a completion flag,
 * set once in the constructor and read-only afterward.
 */
using System;

namespace DBManger {
    public class UploadCompletedArgs : EventArgs {

        private bool _UploadCompleted;
        private string _UploadStatus;

        public UploadCompletedArgs(string Status, bool Completed) {
            _UploadCompleted = Completed;
            _UploadStatus = Status;
        }

        public string UploadStatus {
            get { return _UploadStatus; }
        }

        public bool UploadCompleted {
            get { return _UploadCompleted; }
        }

    }
}
