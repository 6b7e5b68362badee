/*
 * Carries a download's progress to OnDownloadProgressChanged handlers: the bytes received so far
 * and TotleBytes, which FTPclient never sets below the bytes received.
 */
using System;

namespace DBManger {
    public class DownloadProgressChangedArgs : EventArgs {

        private long _BytesDownload;

        private long _TotalBytes;

        public DownloadProgressChangedArgs(long BytesDownload, long TotleBytes) {
            _BytesDownload = BytesDownload;
            _TotalBytes = TotleBytes;
        }

        public long BytesDownloaded {
            get { return _BytesDownload; }
        }

        public long TotleBytes {
            get { return _TotalBytes; }
        }

    }
}
