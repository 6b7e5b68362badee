/*
 * Reports upload progress to event handlers as bytes sent so far and the total byte count, both
 * fixed at construction.
 */
using System;

namespace DBManger {
    public class UploadProgressChangedArgs : EventArgs {

        private long _BytesUpload;

        private long _TotalBytes;

        /// <summary>
        /// Neither count is checked, so a zero total reaches handlers unchanged.
        /// </summary>
        public UploadProgressChangedArgs(long BytesUpload, long TotleBytes) {
            _BytesUpload = BytesUpload;
            _TotalBytes = TotleBytes;
        }

        public long BytesUploaded {
            get { return _BytesUpload; }
        }

        public long TotleBytes {
            get { return _TotalBytes; }
        }

    }
}
