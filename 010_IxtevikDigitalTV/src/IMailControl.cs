using System;
using System.Collections.ObjectModel;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Receiver messages (mails)
    /// </summary>
    public interface IMailControl
    {
        ReadOnlyCollection<uint> GetMailIdList();

        /// <exception cref="ArgumentOutOfRangeException">unknown mail</exception>
        MailInfo GetMailInfo(uint mailId);

        /// <summary>
        /// Mark the mail as read
        /// </summary>
        void ReadMail(uint mailId);

        void DeleteMail(uint mailId);
    }

    /// <summary>
    /// Remote reservation (iCommand) sync
    /// </summary>
    public interface ICommandControl
    {
        /// <param name="isForce">sync even before the next sync time</param>
        void StartSync(bool isForce);

        /// <summary>
        /// Send the receiver's settings to the server
        /// </summary>
        void StartSettingSync();

        DateTime GetNextSyncTime();
    }
}
