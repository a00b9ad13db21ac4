using System;

namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// One message from the receiver (ReceiveMessageInfo\<id>.db).
    /// </summary>
    [Serializable]
    public class ReceiveMessageInfo : DefaultedInfo
    {
        public int BroadcastTypes;
        public bool HasReadMail;
        public string Message;
        public int MessageID;
        public DateTime ReceiveTime;
        public string Title;

        /// <summary>
        /// Sets every field to its default.
        /// </summary>
        public override void ResetDB(Company company)
        {
            BroadcastTypes = 0;
            HasReadMail = false;
            Message = null;
            MessageID = 0;
            ReceiveTime = DateTime.MinValue;
            Title = null;
        }
    }
}
