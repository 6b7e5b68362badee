/*
 * Transfers files to and from an FTP host, blocking the caller until each transfer ends. Upload
 * and Download build their request through Open, which also keeps it in _Request for the cancel
 * methods. They then pump bytes through Copy, whose callback raises a progress event after each
 * block. Server replies and caught exception messages both go out through OnNewMessageReceived,
 * and each transfer then raises its completed event with the error text, which is null on success.
 */
using System;
using System.IO;
using System.Net;

namespace DBManger
{
    /// <summary>
    /// FTP客户端：同步上传、下载文件，并以事件报告进度、结果与服务器的回复
    /// </summary>
    public class FTPclient
    {
        private readonly string _Host;
        private readonly string _User;
        private readonly string _Password;
        /// <summary>
        /// Holds only the last request Open built; each transfer overwrites it and nothing clears
        /// it.
        /// </summary>
        private FtpWebRequest _Request;

        public FTPclient(string Host, string User, string Password)
        {
            _Host = Host;
            _User = User;
            _Password = Password;
            CurrentDirectory = "/";
        }

        public string CurrentDirectory { get; set; }

        public event EventHandler<UploadProgressChangedArgs> OnUploadProgressChanged;
        public event EventHandler<UploadCompletedArgs> OnUploadCompleted;
        public event EventHandler<DownloadProgressChangedArgs> OnDownloadProgressChanged;
        public event EventHandler<DownloadCompletedArgs> OnDownloadCompleted;
        public event EventHandler<NewMessageEventArgs> OnNewMessageReceived;

        public bool Upload(string localFile, string remotePath)
        {
            string error = null;
            try
            {
                FtpWebRequest request = Open(remotePath, WebRequestMethods.Ftp.UploadFile);
                long total = new FileInfo(localFile).Length;
                using (FileStream fs = File.OpenRead(localFile))
                using (Stream rs = request.GetRequestStream())
                {
                    Copy(fs, rs, sent =>
                    {
                        if (OnUploadProgressChanged != null)
                            OnUploadProgressChanged(this, new UploadProgressChangedArgs(sent, total));
                    });
                }
                // The response carries the server's final reply to the upload; Report forwards
                // that reply and closes the response.
                Report((FtpWebResponse)request.GetResponse());
            }
            catch (Exception ex)
            {
                error = ex.Message;
                // Any failure lands here, such as a missing local file or a refused login; the
                // message goes out as an Error reply with an empty code and is also kept for the
                // completed event.
                Report("Error", ex.Message, "");
            }
            if (OnUploadCompleted != null)
                OnUploadCompleted(this, new UploadCompletedArgs(error, error == null));
            return error == null;
        }

        public bool Download(string remoteFile, string localFile, bool overwrite)
        {
            string error = null;
            try
            {
                // Throwing sends the refusal through the same catch, so the caller gets false and
                // an Error message, and the existing file stays as it was.
                if (File.Exists(localFile) && !overwrite)
                    throw new IOException(localFile + " exists");
                Directory.CreateDirectory(Path.GetDirectoryName(localFile));
                FtpWebRequest request = Open(remoteFile, WebRequestMethods.Ftp.DownloadFile);
                // The local file is created only after the server answers, so a refused request
                // leaves an existing local file untouched.
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                using (Stream rs = response.GetResponseStream())
                using (FileStream fs = File.Create(localFile))
                {
                    // With a ContentLength of -1, the first full block reports 8192 of 8192; with
                    // 20000 announced, it reports 8192 of 20000.
                    Copy(rs, fs, got =>
                    {
                        // The server may not tell the size up front; then the bytes so far stand for it.
                        if (OnDownloadProgressChanged != null)
                            OnDownloadProgressChanged(this, new DownloadProgressChangedArgs(got, Math.Max(got, response.ContentLength)));
                    });
                }
                Report(response);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                Report("Error", ex.Message, "");
            }
            if (OnDownloadCompleted != null)
                OnDownloadCompleted(this, new DownloadCompletedArgs(error, error == null));
            return error == null;
        }

        public void CancelUpload(string fileName)
        {
            if (_Request != null)
                _Request.Abort();
        }

        public void CancelDownload()
        {
            if (_Request != null)
                _Request.Abort();
        }

        /// <summary>
        /// Copies the stream, telling the bytes copied so far after each block.
        /// </summary>
        private static void Copy(Stream from, Stream to, Action<long> progress)
        {
            byte[] buffer = new byte[8192];
            long copied = 0;
            int n;
            while ((n = from.Read(buffer, 0, buffer.Length)) > 0)
            {
                to.Write(buffer, 0, n);
                copied += n;
                // Called with the running total: 20000 bytes read in full 8192-byte blocks give
                // 8192, 16384 and 20000, and an empty source gives no call.
                progress(copied);
            }
        }

        /// <summary>
        /// A path such as "/" + "//" + name is the file's place under the login folder; a bare name
        /// lies in CurrentDirectory.
        /// </summary>
        private FtpWebRequest Open(string remotePath, string method)
        {
            string path = remotePath.Replace('\\', '/');
            if (!path.StartsWith("/"))
                path = CurrentDirectory + "/" + path;
            // Collapses runs of slashes after the swap and the prefixing. CurrentDirectory "/"
            // with "a.txt" gives "//a.txt", then "/a.txt"; a single Replace pass would only turn
            // "///" into "//".
            while (path.Contains("//"))
                path = path.Replace("//", "/");
            _Request = (FtpWebRequest)WebRequest.Create("ftp://" + _Host + path);
            _Request.Method = method;
            _Request.Credentials = new NetworkCredential(_User, _Password);
            _Request.UseBinary = true;
            // Binary mode keeps the bytes unchanged, and without keep-alive each request logs in
            // over a new control connection.
            _Request.KeepAlive = false;
            return _Request;
        }

        private void Report(FtpWebResponse response)
        {
            foreach (string reply in new string[] { response.BannerMessage, response.WelcomeMessage, response.StatusDescription, response.ExitMessage })
            {
                if (!string.IsNullOrEmpty(reply))
                    Report("Response", reply.Trim(), reply.Length >= 3 ? reply.Substring(0, 3) : "");
            }
            response.Close();
        }

        private void Report(string type, string message, string code)
        {
            if (OnNewMessageReceived != null)
                OnNewMessageReceived(this, new NewMessageEventArgs(type, message, code));
        }
    }
}
