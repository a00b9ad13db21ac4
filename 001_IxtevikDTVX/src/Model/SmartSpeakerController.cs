/*
 * Keeps the smart speaker link settings in AppSettingController and writes the receiver status as
 * XML to the common data folder. Activate stores the device and writes the file at once. Status
 * writes are skipped while the link is disabled, and Deactivate deletes the file. Activate,
 * Deactivate and the writes return kProcFailed when the app setting object is not an
 * AppSettingController.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.DB;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// スマートスピーカー連携: 有効にしたスピーカーと、受信機の状態を共通データフォルダに書き出す
	/// (連携サービスがこのファイルを読む)
	/// </summary>
	class SmartSpeakerController : ISmartSpeaker, IDisposable
	{
		public const string STATUS_FILE_NAME = "SmartSpeakerStatus.xml";

		/// <summary>
		/// 書き出す状態
		/// </summary>
		public class SmartSpeakerStatus
		{
			/// <summary>
			/// Serialized with XmlSerializer, so these public read-write properties define the
			/// element names in the file.
			/// </summary>
			public string DeviceName { get; set; }
			public string DeviceText { get; set; }
			public int TunerCount { get; set; }
			public bool IsBusy { get; set; }
			public DateTime UpdateTime { get; set; }
		}

		private static AppSettingController Setting
		{
			// The as cast yields null when IAppSetting is missing or of another type.
			get { return LayerManager.GetInstance().IAppSetting as AppSettingController; }
		}

		public int Activate(string name, string text)
		{
			AppSettingController setting = Setting;
			if (setting == null)
			{
				return AppConst.kProcFailed;
			}
			setting.SmartSpeakerDeviceName = name;
			setting.SmartSpeakerDeviceText = text;
			setting.IsSmartSpeakerEnable = true;
			// Writes the status file immediately, because the enable flag is already set.
			return NotifyDeviceChanged();
		}

		public int Deactivate(string name, string text)
		{
			AppSettingController setting = Setting;
			if (setting == null)
			{
				return AppConst.kProcFailed;
			}
			// Only the currently stored name can deactivate; the text argument is not compared.
			if (setting.SmartSpeakerDeviceName != name)
			{
				return PixResult.EDTV_ERR_ARGUMENT;
			}
			// The flag is cleared before the delete, so later writes skip even if deleting the
			// file fails.
			setting.IsSmartSpeakerEnable = false;
			string path = Path.Combine(DBManager.GetCommonDataFolder(), STATUS_FILE_NAME);
			try
			{
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("SmartSpeaker Deactivate: " + e.Message, "[M:SmartSpeaker]");
				return AppConst.kProcFailed;
			}
			return PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// 受信デバイスが増減した
		/// </summary>
		public int NotifyDeviceChanged()
		{
			return WriteStatus();
		}

		/// <summary>
		/// 録画などの状態が変わった
		/// </summary>
		public int NotifyStatusChanged()
		{
			return WriteStatus();
		}

		private int WriteStatus()
		{
			AppSettingController setting = Setting;
			// kProcNotSupported here means the link is off, not that an error occurred.
			if (setting == null || !setting.IsSmartSpeakerEnable)
			{
				return AppConst.kProcNotSupported;
			}
			List<DeviceInfo> devices;
			// The result of GetDeviceList is ignored; a null list is written as zero tuners.
			DeviceManager.GetInstance().GetDeviceList(out devices);
			SmartSpeakerStatus status = new SmartSpeakerStatus
			{
				DeviceName = setting.SmartSpeakerDeviceName,
				DeviceText = setting.SmartSpeakerDeviceText,
				TunerCount = (devices == null) ? 0 : devices.Count,
				IsBusy = !LayerManager.GetInstance().CanInactivate(true),
				UpdateTime = DateTime.Now,
			};
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(SmartSpeakerStatus));
				// The file is overwritten each time, in UTF-8 without a byte order mark.
				using (StreamWriter sw = new StreamWriter(Path.Combine(DBManager.GetCommonDataFolder(), STATUS_FILE_NAME), false, new UTF8Encoding(false)))
				{
					serializer.Serialize(sw, status);
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("SmartSpeaker WriteStatus: " + e.Message, "[M:SmartSpeaker]");
				return AppConst.kProcFailed;
			}
			return PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// The controller holds nothing of the SDK; the status file stays for the link service.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
