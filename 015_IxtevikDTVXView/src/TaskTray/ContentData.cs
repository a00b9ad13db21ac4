/*
 * Holds device, reservation and content identifiers as plain get/set properties with no
 * validation.
 */
namespace Ixtevik.DTV_X.View.TaskTray
{
	public class ContentData
	{
		/// <summary>
		/// デバイスPID
		/// </summary>
		public uint DeviceId
		{
			get { return m_deviceId; }
			set { m_deviceId = value; }
		}

		/// <summary>
		/// 予約PID
		/// </summary>
		public uint ReserveId
		{
			get { return m_reserveId; }
			set { m_reserveId = value; }
		}

		/// <summary>
		/// コンテンツPID
		/// </summary>
		public uint ContentId
		{
			get { return m_contentId; }
			set { m_contentId = value; }
		}

		/// <summary>
		/// Each identifier starts at uint.MaxValue until assigned, so an unset id reads as that
		/// value rather than 0.
		/// </summary>
		private uint m_deviceId = uint.MaxValue;
		private uint m_reserveId = uint.MaxValue;
		private uint m_contentId = uint.MaxValue;
	}
}
