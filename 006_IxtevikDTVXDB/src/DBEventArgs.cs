using System;

namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// Arguments of DBManager.NotifyRecordUpdated: which record of which store was written.
    /// </summary>
    public class DBEventArgs : EventArgs
    {
        /// <summary>Id of the entry (0 for the setting stores).</summary>
        public uint id;
        /// <summary>Store written.</summary>
        public DBInfo info;
        /// <summary>Record written.</summary>
        public Record record;
        /// <summary>Operation ("SetValue").</summary>
        public string Message;
    }
}
