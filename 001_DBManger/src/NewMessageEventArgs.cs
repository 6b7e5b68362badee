using System;

namespace DBManger {
    /// <summary>
    /// One reply of the FTP server, as the message list shows it.
    /// </summary>
    public class NewMessageEventArgs : EventArgs {

        private string _StatusType;
        private string _StatusMessage;
        private string _StatusCode;

        public NewMessageEventArgs(string Type, string Message, string Code) {
            _StatusType = Type;
            _StatusMessage = Message;
            _StatusCode = Code;
        }

        public string StatusType {
            get { return _StatusType; }
        }

        public string StatusMessage {
            get { return _StatusMessage; }
        }

        public string StatusCode {
            get { return _StatusCode; }
        }
    }
}
