/*
 * Holds one message delivered to the receiver as an immutable record of its ID, its text and
 * whether it has been read. All three are set once in the constructor.
 */
namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 本体メッセージ (放送局から受信機に届くメッセージ)
	/// </summary>
	public class ReceiverMessage
	{
		public ReceiverMessage(uint messageId, string message, bool hasRead)
		{
			this.MessageId = messageId;
			this.Message = message;
			this.HasRead = hasRead;
		}

		public uint MessageId { get; private set; }

		public string Message { get; private set; }

		public bool HasRead { get; private set; }
	}
}
