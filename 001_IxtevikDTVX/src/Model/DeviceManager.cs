/*
 * Manages the tuner and playback devices behind a single shared instance of this class, wrapping
 * the IDeviceControl passed to Initialize and turning its exceptions into integer result codes,
 * with 0 meaning success. Callers get the instance from GetInstance, call Initialize, then pick
 * devices through the CheckDevice and GetAvailableDeviceList helpers before calling a Create
 * method that asks the SDK for a device and wraps its controls. View/rec and file players are kept
 * in per-type dictionaries keyed by device id, and CAS controls in a third dictionary. The Delete
 * methods and Dispose tear these down and release the SDK devices. Every call into m_deviceControl
 * is made while holding LayerManager.s_syncSdk, so SDK access is serialised with other code that
 * takes the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Ixtevik;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.Model.Utility.Volume;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>
    /// デバイス管理クラス
    /// </summary>
    /// <remarks>
    /// <para>DTV-Xで利用するデバイスの管理を行います。</para>
    /// <para>このクラスはシングルトンです。</para>
    /// </remarks>
    internal class DeviceManager
    {
        /// <summary>
        /// 初期値
        /// </summary>
        public const uint UNDEFINED_ID = 0;

        /// <summary>
        /// このクラスのインスタンス
        /// </summary>
        private static DeviceManager m_deviceManager = null;
        /// <summary>
        /// IDeviceControl のインスタンス
        /// </summary>
        private IDeviceControl m_deviceControl;
        /// <summary>
        /// ViewRecPlayer のディクショナリ
        /// </summary>
        private Dictionary<uint, ViewRecPlayer> m_viewRecPlayerDict;
        /// <summary>
        /// FilePlayer のディクショナリ
        /// </summary>
        private Dictionary<uint, FilePlayer> m_filePlayerDict;
		/// <summary>
		/// ICasControl のディクショナリ
		/// </summary>
		private Dictionary<uint, ICasControl> m_casControlDict;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DeviceManager()
        {
        }

        /// <summary>
        /// デバイス管理クラス取得処理
        /// </summary>
        /// <returns>
        /// デバイス管理クラス
        /// </returns>
        public static DeviceManager GetInstance()
        {
            // The instance is created lazily on the first call and then reused, so every caller
            // shares the same dictionaries and the same IDeviceControl set by the last Initialize
            // call.
            if (m_deviceManager == null)
            {
                m_deviceManager = new DeviceManager();
            }

            return m_deviceManager;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="deviceControl">デバイスコントロールクラスのインスタンス</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int Initialize(IDeviceControl deviceControl)
        {
            // 登録されている可能性をすべて潰す
            this.m_deviceControl = deviceControl;
            // Initialize can be called again on a live instance: any players from an earlier run
            // are disposed and their dictionaries replaced, so earlier players and any dictionary
            // handed out by GetICasControl are no longer tracked.
            try
            {
                if (m_viewRecPlayerDict != null)
                {
                    foreach (ViewRecPlayer player in m_viewRecPlayerDict.Values)
                    {
                        player.Dispose();
                    }
                    m_viewRecPlayerDict.Clear();
                    m_viewRecPlayerDict = null;
                }
                if (m_filePlayerDict != null)
                {
                    foreach (FilePlayer player in m_filePlayerDict.Values)
                    {
                        player.Dispose();
                    }
                    m_filePlayerDict.Clear();
                    m_filePlayerDict = null;
                }
				// CAS controls are only forgotten here, not disposed; their lifetime follows the
				// SDK device they were created with.
				if (m_casControlDict != null)
				{
					m_casControlDict.Clear();
					m_casControlDict = null;
				}
                // The new dictionaries are created only after disposal has finished without an
                // exception. If a player's Dispose throws, the catch returns 1 and the fields that
                // were already nulled stay null until Initialize succeeds.
                m_viewRecPlayerDict = new Dictionary<uint, ViewRecPlayer>();
                m_filePlayerDict = new Dictionary<uint, FilePlayer>();
				m_casControlDict = new Dictionary<uint, ICasControl>();
            }
            catch (Exception err)
            {
                // Any failure during the reset is logged and reported as 1; the device control
                // assigned above stays in place even then.
                AppTrace.Error("Initialize: " + err.Message, "[M:]");
                return 1;
            }
            return 0;
        }

		/// <summary>
		/// 不正なTSグループをクリアする処理
		/// </summary>
		/// <param name="deviceId">解放するデバイスのID</param>
		/// <returns>
		/// <para>処理の成否</para>
		/// </returns>
		public int ClearBadGroupTable(uint deviceId)
		{
			AppTrace.Debug("Enter ClearBadGroupTable(deviceId:" + deviceId.ToString() + ")", "[M:Device]");

            // The SDK call is made under the shared SDK lock, so it cannot overlap a device
            // creation or deletion running on another thread.
            lock (LayerManager.s_syncSdk)
            {
                // Returns 54 when Initialize has not supplied a device control; the check is done
                // inside the lock, so the field is read under the same lock as the call.
                if (null == m_deviceControl)
                {
                    // デバイス未設定エラー
                    return 54;
                }

                try
                {
                    m_deviceControl.ClearBadGroupTable(deviceId);
                }
                catch (Exception err)
                {
                    AppTrace.Error(err.ToString(), "[M:Device]");
                    return 1;
                }
            }

            AppTrace.Debug("Exit InitializeAllDevice:" + 0, "[M:Device]");
            return 0;
		}

        /// <summary>
        /// すべてのデバイスを初期化する処理
        /// </summary>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int InitializeAllDevice()
        {
            AppTrace.Debug("Enter InitializeAllDevice", "[M:Device]");

            int successCount = 0;
            bool isTunerDetached = false;
            lock (LayerManager.s_syncSdk)
            {
                // The private GetDeviceList returns null when the SDK throws
                // InvalidOperationException. That case and an empty dictionary both end the method
                // with 1 before any device is touched.
                Dictionary<uint, DeviceInfo> deviceList = GetDeviceList();
                if (deviceList == null || deviceList.Count == 0)
                {
                    AppTrace.Error("Exit InitializeAllDevice:No Device", "[M:Device]");
                    return 1;
                }

                ICollection<uint> deviceKeys = deviceList.Keys;

                // ICollectionをListに変換する linqを使用
                List<uint> idList = deviceKeys.ToList<uint>();
                // デバイスIDで昇順に並び変える
                idList.Sort();
                // The ids are sorted ascending and walked from the end, so devices are initialised
                // in descending id order; for ids {3, 1, 2} the calls go to 3, 2, then 1.
                for (int i = idList.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        uint deviceId = idList[i];
                        m_deviceControl.InitializeDevice(deviceId);
                        successCount++;
                    }
                    catch (System.InvalidOperationException err)
                    {
                        AppTrace.Debug("InitializeDevice: " + err.ToString(), "[M:Device]");
                        // A failure for one device does not stop the loop. Only an
                        // InvalidOperationException whose message is exactly "Capture Device is
                        // detached." sets the detached flag, and once set it stays set for the
                        // rest of the loop.
                        isTunerDetached = isTunerDetached || err.Message.Equals("Capture Device is detached.");
                    }
                    catch (Exception err)
                    {
                        AppTrace.Debug("InitializeDevice: " + err.ToString(), "[M:Device]");
                    }
                }
            }

            // The detached case wins over the success count: if any device reported detachment, 81
            // is returned even when other devices initialised.
            if (isTunerDetached)
            {
                AppTrace.Fatal("Exit InitializeAllDevice:TUNERLESSMODE", "[M:Device]");
                return 81;
            }

            // 0 : 成功 , 0以外 : 失敗
            // 1台でも初期化できれば成功
            int id;
            // With three devices where two throw and one succeeds, successCount is 1 and the
            // result is 0; only when every device fails is 1 returned.
            if (successCount > 0)
            {
                id = 0;
            }
            else
            {
                id = 1;
            }

            AppTrace.Debug("Exit InitializeAllDevice:" + id, "[M:Device]");
            return id;
        }

        /// <summary>
        /// デバイスが初期化中かを判定
        /// </summary>
        /// <returns> 判定結果</returns>
        public bool IsInitializingAnyDevice()
        {
            AppTrace.Debug("Enter IsInitializingAnyDevice", "[M:Device]");

            bool isInitializing = false;
            lock (LayerManager.s_syncSdk)
            {
                // A null device list leaves isInitializing false, so a device list that cannot be
                // read is reported as nothing being initialised.
                Dictionary<uint, DeviceInfo> deviceList = GetDeviceList();
                if (deviceList != null)
                {
                    ICollection<uint> deviceKeys = deviceList.Keys;

                    // ICollectionをListに変換する linqを使用
                    List<uint> idList = deviceKeys.ToList<uint>();
                    // デバイスIDで昇順に並び変える
                    idList.Sort();

                    for (int i = idList.Count - 1; i >= 0; i--)
                    {
                        try
                        {
                            uint deviceId = idList[i];

                            // The flags are OR-ed together, so one device still initialising makes
                            // the result true. A device whose query throws is logged and counted
                            // as not initialising.
                            isInitializing |= m_deviceControl.IsInitializingDevice(deviceId);
                        }
                        catch (System.InvalidOperationException err)
                        {
                            AppTrace.Debug("IsInitializingAnyDevice: " + err.ToString(), "[M:Device]");
                        }
                        catch (Exception err)
                        {
                            AppTrace.Debug("IsInitializingAnyDevice: " + err.ToString(), "[M:Device]");
                        }
                    }
                }
            }

            AppTrace.Debug("Exit IsInitializingAnyDevice:" + isInitializing, "[M:Device]");
            return isInitializing;
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        public void Dispose()
        {
            AppTrace.Debug("Enter Dispose", "[M:Device]");

            // プレイヤを解放
            if (m_viewRecPlayerDict != null)
            {
                // Players are disposed before the SDK lock is taken, and their dictionaries are
                // set to null, so GetPlayer returns null afterwards until Initialize runs again.
                foreach (ViewRecPlayer player in m_viewRecPlayerDict.Values)
                {
                    player.Dispose();
                }
                m_viewRecPlayerDict.Clear();
                m_viewRecPlayerDict = null;
            }
            if (m_filePlayerDict != null)
            {
                foreach (FilePlayer player in m_filePlayerDict.Values)
                {
                    player.Dispose();
                }
                m_filePlayerDict.Clear();
                m_filePlayerDict = null;
            }
			if (m_casControlDict != null)
			{
				m_casControlDict.Clear();
				m_casControlDict = null;
			}

            // The device list is read and devices are deleted inside one lock, so no other SDK
            // user can change device modes between the check and the DeleteDevice call.
            lock (LayerManager.s_syncSdk)
            {
                // デバイスリストを取得
                Dictionary<uint, DeviceInfo> deviceList;
                try
                {
                    deviceList = m_deviceControl.GetDeviceList();
                    if (deviceList == null)
                    {
                        AppTrace.Error("deviceList == null", "[M:Device]");
                        return;
                    }
                    // デバイスを解放
                    foreach (uint deviceId in deviceList.Keys)
                    {
                        // Undetected devices are skipped, and so are detected devices in any mode
                        // not listed in the switch below.
                        if (deviceList[deviceId].IsDetected)
                        {
                            // This list matches CanDeleteDevice except that Foreground and Idle
                            // are left out here. Devices in those modes, in BackgroundRecord,
                            // Record or Background, or in any mode not named are not deleted on
                            // shutdown.
                            switch (deviceList[deviceId].DeviceMode)
                            {
                                case DeviceMode.ChannelScan:
                                case DeviceMode.ProgramScan:
                                case DeviceMode.PreviewRecord:
                                case DeviceMode.SignalLevel:
                                case DeviceMode.FilePlay:
                                case DeviceMode.BoardScan:
                                case DeviceMode.Check5Keys:
                                case DeviceMode.PaidBroadcastScan:
                                case DeviceMode.Check5KeysForeground:
                                    break;
                                default:
                                    // 上記以外のモードは解放しない
                                    continue;
                            }

                            // If one DeleteDevice throws, the catch below ends the loop, so the
                            // remaining devices in the list are not deleted.
                            m_deviceControl.DeleteDevice(deviceId);
                        }
                    }
                }
                catch (Exception err)
                {
                    // Errors are only logged; Dispose has no return value, and "Exit Dispose" is
                    // still logged after a failure.
                    AppTrace.Error("Error DeleteDevice: " + err.Message, "[M:Device]");
                }
            }    // lock

            AppTrace.Debug("Exit Dispose", "[M:Device]");
        }

        /// <summary>
        /// ビュー/レック用の受信のチェック処理(録画未指定)
        /// </summary>
        /// <param name="deviceList">利用可能デバイスリスト</param>
        /// <param name="forDMSRecord">DMS設定レコードの時はtrue</param>
		/// <param name="forTranscodeRecord">変換可能なレコードの時はtrue</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int CheckDeviceForPreviewRecord(out List<DeviceInfo> deviceList,
                                               bool forDMSRecord,
											   bool forTranscodeRecord)
        {
            // The short overload asks for contracted devices first (isContract true) and passes
            // UNDEFINED_ID, so no reserved device is appended to the list.
            return this.CheckDeviceForPreviewRecord(out deviceList, forDMSRecord, forTranscodeRecord, true, UNDEFINED_ID);
        }

        /// <summary>
        /// ビュー/レック用の受信のチェック処理
        /// </summary>
        /// <param name="deviceList">利用可能デバイスリスト</param>
        /// <param name="forDMSRecord">DMS設定レコードの時はtrue</param>
		/// <param name="forTranscodeRecord">変換可能なレコードの時はtrue</param>
		/// <param name="isContract">契約状態の取得</param>
		/// <param name="deviceId">録画予約情報のデバイスID</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int CheckDeviceForPreviewRecord(out List<DeviceInfo> deviceList,
                                               bool forDMSRecord,
											   bool forTranscodeRecord,
											   bool isContract,
											   uint deviceId)

        {
            // Devices in these modes count as usable for view/rec. GetAvailableDeviceList also
            // drops undetected and non-Capture devices, so the list holds only detected capture
            // devices in one of these modes.
            DeviceMode[] targetDeviceMode = new DeviceMode[] {
                DeviceMode.PreviewRecord,
                DeviceMode.BackgroundRecord,
                DeviceMode.Record,
                DeviceMode.Idle,
                DeviceMode.Foreground,
            };
            int result = 0;

            // A non-zero code from the list query is returned unchanged, for example 5 in slave
            // mode, and deviceList is then the empty list that GetAvailableDeviceList created.
            result = GetAvailableDeviceList(targetDeviceMode, out deviceList);
            if (result != 0)
            {
                return result;
            }

			// 録画予約のデバイスIDのdeviceListへの追加
            if (deviceId != UNDEFINED_ID &&
               (deviceList.Find(d => d.DeviceId == deviceId)==null))
			{
				// When a reservation names a device that the mode filter left out, it is looked up
				// directly and appended at the end, even if its mode or type would not pass the
				// filter. If the lookup fails, the device is left out silently.
				DeviceInfo info;
				if (GetInstance().GetDeviceInfo(deviceId, out info) == 0)
				{
					deviceList.Add(info);
				}
			}

            // With a DMS record and foreground recording disallowed in AppConfig, only devices
            // whose Capability has every bit of the KeepAlive flag set are kept; all others,
            // including an appended reserved device, are removed.
            if (forDMSRecord && !AppConfig.CanRecordForeground)
            {
                // DMS設定レコードでフォアグラウンド録画ができない時はKA対応デバイスのみ
                deviceList = deviceList.FindAll(delegate(DeviceInfo device)
                {
                    return ((uint)device.Capability & (uint)CaptureDeviceCapability.KeepAlive) == (uint)CaptureDeviceCapability.KeepAlive;
                });
            }

            // The contract-based ordering applies only to the DTVX4P destination with multiple
            // boards; every other build or setup falls through to the plain type sort in the else
            // branch.
            if ((AppConfig.AppDestination == AppDestination.DTVX4P) && LayerManager.GetInstance().IsMultiBoards)
            {
                // CAS契約情報取得
                Dictionary<uint, CasContractInfo> contractDict = LayerManager.GetInstance().IAppSetting.GetCasContractInfoList(); ;
                // A null contract dictionary fails the whole check with 1 even though a device
                // list was already built; deviceList still holds that list.
                if (null == contractDict)
                {
                    AppTrace.Error("GetCasContractInfoList: contractDict == null", "[Model][Device]");
                    return 1;
                }

                AppTrace.Debug("GetCasContractInfoList: B-CASカード契約情報数 = " + contractDict.Count, "[Model][Device]");
                
                Dictionary<uint, uint> dicDeviceIdContractIndex = new Dictionary<uint, uint>();

                int cnt = 0;
                // デバイスIDに紐づいた契約情報のindexの作成
                foreach (KeyValuePair<uint, CasContractInfo> pair in contractDict)
                {
                    // Only contracts whose card is inserted take part. cnt counts those cards and
                    // is used below only to decide whether to log an unknown contract state.
                    if (pair.Value.IsInserted)      // B-CASカード挿入有無がtrueの場合
                    {
                        cnt++;
                        // 紐づいているデバイス数分キーに追加する
                        for (int i = 0; i < pair.Value.DeviceIds.Count; i++)
                        {
                            // Each device id linked to an inserted card is mapped to that
                            // contract's key, so a card serving two devices adds two entries
                            // pointing to the same contract.
                            dicDeviceIdContractIndex.Add(pair.Value.DeviceIds[i], pair.Key);
                        }
                    }
                }

                // ビュー/レック画面の遷移先を決める
                List<DeviceInfo> contractDevices = new List<DeviceInfo>();
                List<DeviceInfo> willBeContractDevices = new List<DeviceInfo>();
                // 初期はDeviceIdがないので、全部回し録画可能なデバイス情報のリストの作成
                for (int i = 0; i < deviceList.Count; i++)
                {
                    // A device without an inserted card linked to it goes into neither list, so
                    // the rebuilt deviceList below leaves it out entirely.
                    if (dicDeviceIdContractIndex.ContainsKey(deviceList[i].DeviceId))
                    {
                        uint index = dicDeviceIdContractIndex[deviceList[i].DeviceId];
                        // Contracted devices form one group. NonContract, Unknown and any other
                        // status all go to the second group, so an unreadable contract is treated
                        // like a missing one.
                        switch (contractDict[index].Status)
                        {
                            case ContractStatus.Contract:            // 契約済み
                                contractDevices.Add(deviceList[i]);
                                break;
                            case ContractStatus.NonContract:          // 未契約
                                willBeContractDevices.Add(deviceList[i]);
                                break;
                            case ContractStatus.Unknown:                // 不明
                            default:
                                // The unknown-contract log line is written only when more than one
                                // inserted card exists; with one card the device is still placed
                                // in the second group, just without the log.
                                if (cnt > 1)
                                {
                                    AppTrace.Debug("CheckDeviceForPreviewRecord: 契約情報なしB-CASが見つかった, DeviceId = " + deviceList[i].DeviceId, "[Model][Device]");
                                }
                                willBeContractDevices.Add(deviceList[i]);
                                break;
                        }
                    }
                }

                // ソート処理
                contractDevices = SortByType(contractDevices, forTranscodeRecord);
                willBeContractDevices = SortByType(willBeContractDevices, forTranscodeRecord);

                // deviceList is rebuilt from the two sorted groups. Each group is sorted on its
                // own by SortByType, so the type order holds inside a group but not across the
                // whole list.
                deviceList.Clear();
                // isContract picks which group leads. With contracted devices [A] and
                // non-contracted [B, C], true gives [A, B, C] and false gives [B, C, A];
                // CreateViewRecPlayer then uses the first entry.
                if (isContract)
                {
                    deviceList.AddRange(contractDevices);
                    deviceList.AddRange(willBeContractDevices);
                }
                else
                {
                    deviceList.AddRange(willBeContractDevices);
                    deviceList.AddRange(contractDevices);

                }
            }
            else
            {
                // Outside the multi-board case, contract state plays no part and the list is only
                // reordered by device type.
                deviceList = SortByType(deviceList, forTranscodeRecord);
            }

            return result;
        }

		/// <summary>
		/// broadcastTypes のどれかを受信できるデバイスだけを残す
		/// </summary>
		public static List<DeviceInfo> FilterByBroadcast(List<DeviceInfo> devices, BroadcastTypes broadcastTypes)
		{
			// A device is kept if its SupportBroadcast shares at least one bit with the mask, so a
			// device supporting any one of several OR-ed types passes. The input list is not
			// changed; FindAll returns a new list.
			return devices.FindAll(d => (d.SupportBroadcast & (uint)broadcastTypes) != 0);
		}

		/// <summary>
		/// 放送解像度の放送を受信できるデバイスだけを残す (S__ と Unknown は絞らない)
		/// </summary>
		public static List<DeviceInfo> FilterByResolution(List<DeviceInfo> devices, BroadcastResolution resolution)
		{
			// S_HIGH keeps devices that support ADTV, and S_ALL keeps devices that support any of
			// TR, BS or CS. Every other resolution returns the same list instance that was passed
			// in, unfiltered.
			switch (resolution)
			{
				case BroadcastResolution.S_HIGH:
					return FilterByBroadcast(devices, BroadcastTypes.ADTV);
				case BroadcastResolution.S_ALL:
					return FilterByBroadcast(devices, BroadcastTypes.TR | BroadcastTypes.BS | BroadcastTypes.CS);
				default:
					return devices;
			}
		}

		/// <summary>
        /// DeviceType、KBからPSL、チューナー でソートを行う処理
		/// </summary>
        /// <param name="devices">ソート対象のデバイス情報リスト</param>
		/// <param name="forTranscodeRecord">変換可能なレコードの時はtrue</param>
        /// <returns>
        /// <para>ソート後のデバイス情報リスト</para>
        /// </returns>
		public static List<DeviceInfo> SortByType(List<DeviceInfo> devices, bool forTranscodeRecord)
		{
            // Devices fall into three groups: ISDB_S3 devices with a KeepAlive bit set (the _psl
            // list), ISDB_S3 devices without it (the _psl_KA list), and all other types. The order
            // inside each group follows the input order.
            List<DeviceInfo> sortedDevices_psl = new List<DeviceInfo>();       // KAがあるPSL
            List<DeviceInfo> sortedDevices_psl_KA = new List<DeviceInfo>();    // KAがないPSL
            List<DeviceInfo> sortedDevices_tuner = new List<DeviceInfo>();     // チューナー

			// Only CaptureDeviceType is checked, so DeviceType plays no part in the grouping
			// despite the summary. The KeepAlive test here is any shared bit (!= 0), while other
			// methods in this class require every bit of the flag to be set.
			foreach (var device in devices)
			{
                // PSLなら
                if (device.CaptureDeviceType == CaptureDeviceType.ISDB_S3)
                {
                    // KAがあるか
                    if (((uint)device.Capability & (uint)CaptureDeviceCapability.KeepAlive) != 0)
                    {
                        sortedDevices_psl.Add(device);
                    }
                    else
                    {
                        sortedDevices_psl_KA.Add(device);
                    }
                }
                else
                {
                    sortedDevices_tuner.Add(device);
                }
			}

			List<DeviceInfo> resultDevices = new List<DeviceInfo>();

			// For transcode records the order is KeepAlive ISDB_S3, then other types, then
			// non-KeepAlive ISDB_S3; otherwise the two ISDB_S3 groups swap ends. For input
			// [S3-noKA, T1, S3-KA] the result is [S3-KA, T1, S3-noKA] with transcode and [S3-noKA,
			// T1, S3-KA] without.
			if (forTranscodeRecord)
			{
                resultDevices.AddRange(sortedDevices_psl);
                resultDevices.AddRange(sortedDevices_tuner);
                resultDevices.AddRange(sortedDevices_psl_KA);
			}
			else
			{
                resultDevices.AddRange(sortedDevices_psl_KA);
                resultDevices.AddRange(sortedDevices_tuner);
                resultDevices.AddRange(sortedDevices_psl);
			}

            return resultDevices;
		}

        /// <summary>
        /// ファイル再生 デバイスチェック処理
        /// </summary>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int CheckDeviceForFilePlay()
        {
            AppTrace.Debug("Enter CheckDeviceForFilePlay", "[M:Device]");
            // The count covers only detected devices whose DeviceType is Virtual and whose id is
            // 100 or more. Capture devices and undetected entries are ignored.
            int virtualDeviceCount = 0;
            Dictionary<uint, DeviceInfo> deviceList;

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    deviceList = m_deviceControl.GetDeviceList();
                    if (deviceList == null)
                    {
                        AppTrace.Error("deviceList == null", "[M:Device]");
                        return 1;
                    }

                    foreach (DeviceInfo info in deviceList.Values)
                    {
                        if (info.IsDetected)
                        {
                            // Both conditions must hold; a Virtual device with an id below 100 is
                            // not counted.
                            if (info.DeviceId >= 100 && info.DeviceType == DeviceType.Virtual)
                            {
                                AppTrace.Debug("Detect virtual device, id= " + info.DeviceId, "[M:Device]");
                                virtualDeviceCount++;
                            }
                        }
                    }
                }
                catch (System.InvalidOperationException err)
                {
                    AppTrace.Debug("Error GetDeviceList: " + err.Message, "[M:Device]");
                    return 1;
                }
                catch (Exception err)
                {
                    AppTrace.Debug("Error GetDeviceList: " + err.Message, "[M:Device]");
                    return 1;
                }
            }
            // The limit is checked after the lock is released. With three matching virtual devices
            // the method returns 0, and with a fourth it returns 29, the same code
            // CreateFilePlayer gives for "Exceeded maximum device number".
            if (virtualDeviceCount >= 4)
            {
                AppTrace.Debug("Error, virtualDeviceCount=" + virtualDeviceCount, "[M:Device]");
                return 29;
            }

            AppTrace.Debug("Exit CheckDeviceForFilePlay", "[M:Device]");

            return 0;
        }

        /// <summary>
        /// ビュー/レック プレーヤー作成処理
        /// </summary>
        /// <remarks>
        /// <para>引数に指定するデバイスタイプは以下の通りです。<br />
        /// デバイスタイプ<br />
        /// ・UNDEFINED 情報無し<br />
        /// ・INTERNAL 内蔵チューナ・ダイバシティチューナ関連のデバイス<br />
        /// ・USB 外付け<br />
        /// ・EXTERNAL_A/B/C/D EX-IO等の外部入力<br />
        /// ・VIRTUAL 仮想チューナ<br />
        /// ※INTERNALのVIEWREC稼動のデバイスがIF_1I用に使われる<br />
        /// </para>
        /// <para>引数に指定する受信種別は以下の通りです。<br />
        /// 受信種別<br />
        /// VIEWREC/BGREC/RESCAN/EPGUPDATE/REC/FILEPLAY/LOGOUPDATE/PROGINFOUPDATE<br />
        /// KEEPALIVE/FILETRANS/CHECK5KEYS/BROADCASTINFO_PROCEED/DETACH<br />
        /// BGPOWEROFF/FILEPLAY_EX/EXTERNAL/BG_REC_PROCEED_RESCAN/PAID_BROADCAST_SCAN<br />
        /// </para>
        /// </remarks>
        /// <param name="videoWndHandle">メインウィンドウのハンドル</param>
        /// <param name="viewRecPlayer">ViewRecPlayer</param>
        /// <param name="deviceId">デバイスID (受信デバイスを指定する場合はUNDEFINED_ID以外を指定)</param>
		/// <param name="isForcedFullSoft">フルソフトデコードで動作させたい場合はtrue</param>
		/// <param name="isVideoEncodeTypeThrough">スルーエンコードを設定する場合はtrue</param>
        /// <param name="defaultSubtitle">字幕初期設定</param>
        /// <param name="defaultTextsuper">文字スーパー初期設定</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int CreateViewRecPlayer(IntPtr videoWndHandle,
                                       out ViewRecPlayer viewRecPlayer,
                                       uint deviceId,
									   bool isForcedFullSoft,
									   bool isVideoEncodeTypeThrough,
                                       CaptionParameter defaultSubtitle,
                                       CaptionParameter defaultTextsuper)
        {
            AppTrace.Debug("Enter CreateViewRecPlayer: softDecode = " + isForcedFullSoft + 
                           " , isVideoEncodeTypeThrough = " + isVideoEncodeTypeThrough, "[M:]");

			// viewRecPlayer is set to null first, so every early error return leaves the out
			// parameter null.
			viewRecPlayer = null;

            DxvaMode mode;
            // Forcing full software decode bypasses the stored setting. Otherwise the setting is
            // mapped with isFilePlay false, so Auto stays Auto for live viewing.
            if (isForcedFullSoft)
            {
                mode = DxvaMode.FullSoft;
            }
            else
            {
                mode = GetDxvaModeParam(LayerManager.GetInstance().IAppSetting.DxvaMode, false);
            }
            AppTrace.Info("CreateViewRecPlayerCore:DxvaMode=" + mode.ToString(), "[M:]");

            // 出力パラメータ初期化
            OutputParameter output = new OutputParameter(videoWndHandle);
            // The output parameters are filled from the current application settings before the
            // lock, so a settings change made after this point does not affect the player being
            // created.
            output.DxvaMode = mode;
            output.VideoRenderer = LayerManager.GetInstance().IAppSetting.VideoRenderer;
            output.Volume = AppUtility.GetSdkVolume(VolumeUtility.InitialVolumeForSDK);
            output.EndpointId = LayerManager.GetInstance().IAppSetting.EndpointId;
            output.IldbControl = LayerManager.GetInstance().IAppSetting.IldbControl;
            output.IsMute = VolumeUtility.InitialMuteForSDK;
            output.UseSbr = LayerManager.GetInstance().IAppSetting.UseSbr;
            output.AudioDecodeMode = LayerManager.GetInstance().IAppSetting.AudioDecodeMode;
            output.EnableDownMix = LayerManager.GetInstance().IAppSetting.IsDownmix;
            // The through flag picks between passing video through and AVC transcoding; it applies
            // only to view/rec players, and CreateFilePlayer leaves VideoEncodeType unset.
            output.VideoEncodeType = isVideoEncodeTypeThrough ? VideoEncodeType.Through : VideoEncodeType.AvcTranscode;

            // 初期化
            IOutputControl outputControl = null;
            IChannelControl channelControl = null;
            IRecordControl recordControl = null;
			ICasControl casControl = null;
            // Device creation, the device-info lookup and the dictionary updates all run inside
            // one lock, so the chosen device cannot be taken by another SDK user in between.
            lock (LayerManager.s_syncSdk)
            {
                // CreatePreviewRecordDeviceと並列実行しないように
                // ビュー/レック空きデバイス取得 & ビュー/レック プレーヤー作成
                int retryCount = 0;
                // Only an InvalidOperationException with a message not handled below is retried.
                // With a limit of 2, CreatePreviewRecordDevice is attempted at most three times.
                int retryCountLimit = 2; // InitializingErrorが起きた場合に、この数だけリトライする

                // The loop ends only through break on success or a return from a catch; each retry
                // goes back to the top through continue.
                while (true)
                {
                    try
                    {
                        // deviceId is passed in, not returned, so the players and CAS controls
                        // below are stored under the id the caller gave, including UNDEFINED_ID
                        // when no device was named.
                        m_deviceControl.CreatePreviewRecordDevice(deviceId, output, 
                                                                    out outputControl,                                                                       
                                                                    out channelControl,
                                                                    out recordControl, out casControl);

                        // ビュー/レック用受信エンジンを再生クラスに渡す
						DeviceInfo info = m_deviceControl.GetDeviceInfo(deviceId);
						// hasKa is true only when every bit of the KeepAlive flag is present in
						// Capability; the ternary yields the same value as the comparison itself.
						bool hasKa = (((uint)info.Capability & (uint)CaptureDeviceCapability.KeepAlive) == (uint)CaptureDeviceCapability.KeepAlive) ? true : false;

						// The indexer overwrites any CAS control already stored for this id, so a
						// repeated creation leaves only the newest one.
						m_casControlDict[deviceId] = casControl;

						AppTrace.Debug("Created PreviewRecordDevice DeviceId = " + deviceId, "[M:]");
                        viewRecPlayer = new ViewRecPlayer(deviceId, outputControl, channelControl, recordControl, hasKa);
                        // A player already registered for this device id is disposed and removed
                        // before the new one is added, so the dictionary never holds two players
                        // for one id and Add cannot throw for a duplicate key.
                        if (m_viewRecPlayerDict.ContainsKey(deviceId))
                        {
                            ViewRecPlayer defunctPlayer = m_viewRecPlayerDict[deviceId];
                            if (defunctPlayer != null)
                            {
                                defunctPlayer.Dispose();
                            }
                            m_viewRecPlayerDict.Remove(deviceId);
                        }
                        m_viewRecPlayerDict.Add(deviceId, viewRecPlayer);
                        break;
                    }
                    catch (System.ArgumentOutOfRangeException err)
                    {
                        // The ArgumentOutOfRange and ArgumentNull catches must stay above the
                        // ArgumentException catch, since both types derive from it; the base catch
                        // would otherwise take them first.
                        AppTrace.Debug("Error CreatePreviewRecordDevice: " + err.Message, "[M:]");
                        return 1;
                    }
                    catch (System.ArgumentNullException err)
                    {
                        AppTrace.Debug("Error CreatePreviewRecordDevice: " + err.Message, "[M:]");
                        return 2;
                    }
                    catch (System.ArgumentException err)
                    {
                        // Results are chosen by exact message text: "parameter.LowerWindowHandle"
                        // gives 9 and "parameter.EndpointId" gives 10. Any other ArgumentException
                        // message gives 1 without logging.
                        if (err.Message == "parameter.LowerWindowHandle")
                        {
                            AppTrace.Debug("Error CreatePreviewRecordDevice: " + err.Message, "[M:]");
                            return 9;
                        }
                        else if (err.Message == "parameter.EndpointId")
                        {
                            AppTrace.Debug("Error CreatePreviewRecordDevice: " + err.Message, "[M:]");
                            return 10;
                        }
                        else if (err.Message == "deviceId is <ChannelScan>")
                        {
                            AppTrace.Debug("Error CreatePreviewRecordDevice: " + err.Message, "[M:]");
                            return 33;
                        }
                        else if (err.Message.Contains("deviceId is"))
                        {
                            // The exact "deviceId is <ChannelScan>" match is tested before this
                            // Contains test, so a channel-scan conflict gives 33 and any other
                            // "deviceId is" message gives 11. Swapping the two tests would turn 33
                            // into 11.
                            AppTrace.Debug("Error CreatePreviewRecordDevice: " + err.Message, "[M:]");
                            return 11;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    catch (System.InvalidOperationException err)
                    {
                        // Slave mode (5) and detached capture device (81) end at once without
                        // retrying; only other InvalidOperationException messages reach the retry
                        // branch below.
                        if (err.Message == "Not supported by slave mode.")
                        {
                            AppTrace.Debug("Error CreatePreviewRecordDevice: " + err.Message, "[M:]");
                            return 5;
                        }
                        else if (err.Message == "Capture Device is detached.")
						{
							AppTrace.Debug("Error CreatePreviewRecordDevice: " + err.Message, "[M:]");
							return 81;
						}
                        else
                        {
                            AppTrace.Debug("Error CreatePreviewRecordDevice: " + err.Message, "[M:]");
                            // The retry counter is checked before the message is examined, so a
                            // "Fatal Error" message is retried like any other and returns 4121
                            // only once the retries are used up.
                            if (retryCount < retryCountLimit)
                            {
                                retryCount++;
                                AppTrace.Debug("Retry CreatePreviewRecordDevice: retryCount = " + retryCount, "[Model]");
                                continue;
                            }
							else if (err.Message == "Fatal Error")
							{
								// After the last attempt, the message "Fatal Error" gives 4121 and
								// any other unhandled InvalidOperationException message gives 1.
								return 4121;
							}
							else
							{
								return 1;
							}
                        }
                    }
                    catch (Exception err)
                    {
                        // Any other exception ends creation with 1; the retry loop does not apply
                        // to these.
                        AppTrace.Debug("Error CreatePreviewRecordDevice: " + err.Message, "[M:]");
                        return 1;
                    }
                }
            }

            // デフォルトパラメータ設定と字幕、文字スーパー初期設定
            viewRecPlayer.IOutput.SetDefaultParameter();
            // Defaults are applied after the lock is released, and the caption settings only when
            // given. A null subtitle or text-super parameter leaves whatever SetDefaultParameter
            // set.
            if (defaultSubtitle != null)
            {
                viewRecPlayer.IOutput.SetSubtitle(defaultSubtitle);
            }
            if (defaultTextsuper != null)
            {
                viewRecPlayer.IOutput.SetTextSuper(defaultTextsuper);
            }

            AppTrace.Debug("Exit CreateViewRecPlayer", "[M:]");

            return 0;
        }

		/// <summary>
		/// ビュー/レック プレーヤー作成処理
		/// </summary>
		/// <param name="videoWndHandle">メインウィンドウのハンドル</param>
		/// <param name="viewRecPlayer">ViewRecPlayer</param>
		/// <param name="isForcedFullSoft">フルソフトデコードで動作させたい場合はtrue</param>
		/// <param name="isVideoEncodeTypeThrough">スルーエンコードを設定する場合はtrue</param>
		/// <param name="forDMSRecord">DMS設定レコードの時はtrue</param>
		/// <param name="forTranscodeRecord">変換可能なレコードの時はtrue</param>
		/// <param name="isContract">契約状態の取得</param>
		/// <param name="resolution">この放送解像度を受信できるデバイスを使う</param>
		/// <param name="defaultSubtitle">字幕初期設定</param>
        /// <param name="defaultTextsuper">文字スーパー初期設定</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
		public int CreateViewRecPlayer(IntPtr videoWndHandle,
                                     out ViewRecPlayer viewRecPlayer,
									 bool isForcedFullSoft,
									 bool isVideoEncodeTypeThrough,
									 bool forDMSRecord,
									 bool forTranscodeRecord,
									 bool isContract,
									 BroadcastResolution resolution,
                                     CaptionParameter defaultSubtitle,
                                     CaptionParameter defaultTextsuper)
		{
			viewRecPlayer = null;
            List<DeviceInfo> deviceList = null;
            // Contract order and type order come from CheckDeviceForPreviewRecord with no reserved
            // device id, and a non-zero code is passed back unchanged.
            int result = this.CheckDeviceForPreviewRecord(out deviceList, forDMSRecord, forTranscodeRecord, isContract, UNDEFINED_ID);
            if (result != 0)
            {
                return result;
            }
            // The resolution filter runs after sorting, and FindAll keeps order, so the first
            // device left is still the best-ranked one for this resolution.
            deviceList = FilterByResolution(deviceList, resolution);
            // No device able to receive the requested resolution gives 1, and viewRecPlayer stays
            // null.
            if (deviceList.Count <= 0)
            {
                return 1;
            }

            // リストの先頭を繋ぐ
            uint deviceId = deviceList.First().DeviceId;
            // The chosen id is passed to the explicit-device overload, so every result code and
            // retry rule of that overload also applies here.
            return CreateViewRecPlayer(videoWndHandle, out viewRecPlayer, deviceId, isForcedFullSoft, isVideoEncodeTypeThrough, defaultSubtitle, defaultTextsuper);
		}

        /// <summary>
        /// デバイスが削除できるかどうかを判定する
        /// </summary>
        /// <param name="deviceId">判定対象のデバイスID</param>
        /// <returns>判定結果</returns>
        private bool CanDeleteDevice(uint deviceId)
        {
            DeviceInfo info;
            // GetDeviceInfo's result code is ignored; a failed lookup leaves info null, and the
            // check below then refuses the deletion.
            GetDeviceInfo(deviceId, out info);
            if (info == null)
            {
                return false;
            }

            AppTrace.Debug("DeviceMode = " + info.DeviceMode, "[M:Device]");

            // Only the modes listed as true may be deleted. Record, BackgroundRecord, Background
            // and any mode not named return false, so DeletePlayer leaves devices in those modes
            // running.
            switch (info.DeviceMode)
            {
                case DeviceMode.ChannelScan:
                case DeviceMode.ProgramScan:
                case DeviceMode.PreviewRecord:
                case DeviceMode.SignalLevel:
                case DeviceMode.FilePlay:
                case DeviceMode.BoardScan:
                case DeviceMode.Check5Keys:
                case DeviceMode.PaidBroadcastScan:
                case DeviceMode.Check5KeysForeground:
                case DeviceMode.Foreground:
                case DeviceMode.Idle:
                    return true;
                case DeviceMode.BackgroundRecord:
                case DeviceMode.Record:
                case DeviceMode.Background:         // 操作しない
                default:
                    return false;
            }
        }

        /// <summary>
        /// デバイス情報取得処理
        /// </summary>
        /// <remarks>
        /// <para>指定したデバイスの情報を取得をします。</para>
        /// </remarks>
        /// <param name="deviceId">取得対象のデバイスのID</param>
		/// <param name="info">取得したデバイス情報</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
		public int GetDeviceInfo(uint deviceId, out DeviceInfo info)
		{
            AppTrace.Debug("Enter GetDeviceInfo: deviceId = " + deviceId, "[M:device]");
            info = null;

            // The null check runs before taking the lock and returns 1 with info left null.
            if (null == m_deviceControl)
            {
                // デバイス未設定エラー
                AppTrace.Error("インスタンスがない", "[M:device]");
                return 1;
            }

			// The lock is re-entrant for the same thread, so DeletePlayer and CanDeleteDevice can
			// call this while already holding s_syncSdk.
			lock (LayerManager.s_syncSdk)
			{
				// デバイス情報の取得
				try
				{
					info = m_deviceControl.GetDeviceInfo(deviceId);
				}
				catch (System.ArgumentOutOfRangeException err)
				{
					// An out-of-range device id is the only case that returns 22. DeletePlayer
					// reads 22 as the device already being released.
					AppTrace.Error(err.Message, "[M:device]");
					return 22;
				}
				catch (System.InvalidOperationException err)
				{
					AppTrace.Error(err.Message, "[M:device]");
					return 1;
				}
                catch (System.Collections.Generic.KeyNotFoundException err)
                {
                    // Exception types other than the three caught here are not handled and
                    // propagate to the caller.
                    AppTrace.Error(err.Message, "[M:device]");
                    return 1;
                }
			}

            AppTrace.Debug("Exit GetDeviceInfo: deviceId = " + deviceId, "[M:device]");

            return 0;
		}

        /// <summary>
        /// 再生クラス解放共通処理
        /// </summary>
        /// <param name="deviceId">デバイスID</param>
        /// <param name="playerDict">解放を行うプレーヤクラスのインスタンスが格納されたディクショナリ</param>
        /// <param name="isDeleteDevice">デバイスを削除するかどうか</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int DeletePlayer<TPlayer>(uint deviceId, Dictionary<uint, TPlayer> playerDict, bool isDeleteDevice)
            where TPlayer : MediaPlayer
        {
            // Disposing the player, checking the mode and deleting the device all run under one
            // lock, so another thread cannot take the device between the mode check and
            // DeleteDevice.
            lock (LayerManager.s_syncSdk)
            {
                AppTrace.Debug("Enter DeletePlayer", "[M:]");
                    
                // プレーヤーを破棄
                TPlayer player = default(TPlayer);
                // A device id with no registered player is not an error: player stays null and the
                // method goes on to the optional device deletion.
                if (playerDict.ContainsKey(deviceId))
                {
                    player = playerDict[deviceId];
                }
                if (player != null)
                {
                    player.Dispose();
                    playerDict.Remove(deviceId);
                }

                // With isDeleteDevice false, only the player is disposed and 0 is returned; the
                // SDK device and its CAS control entry are kept.
                if (!isDeleteDevice)
                {
                    return 0;
                }

                // The mode check comes first because this can run during shutdown or forced
                // termination, when devices may be in modes that must not be released.
                try
                {
                    // メインスレッドレス、及び強制終了時に呼ばれる可能性があるので
                    // 事前にDeviceModeを確認し、指定のモードの時だけDeleteDeviceを行う
                    if (!CanDeleteDevice(deviceId))
                    {
                        return 0;
                    }

					//Disposeより後
					m_casControlDict.Remove(deviceId);

                    // The CAS entry is removed before DeleteDevice, so it is gone even if the
                    // deletion below throws.
                    m_deviceControl.DeleteDevice(deviceId);
                    AppTrace.Debug("Deleted Device deviceId = " + deviceId, "[M:]");
                }
                // デバイスが解放されているとDeleteDeviceで ArgumentOutOfRangeException が発生
                catch (System.ArgumentOutOfRangeException)
                {
                    // The SDK throws ArgumentOutOfRangeException when the device is already
                    // released, and that is reported as 53.
                    AppTrace.Debug("デバイス解放済み", "[M:Device]");
                    return 53;
                }
                catch (System.InvalidOperationException err)
                {
                    // An active capture resource is the only InvalidOperationException reported as
                    // 13; every other message in this catch ends with 53.
                    if (err.Message == "Capture Resources is Active")
                    {
                        AppTrace.Error("Error DeleteDevice: " + err.Message, "[M:Device]");
                        return 13;
                    }

                    // デバイス情報の取得
                    DeviceInfo info;
                    // The device is looked up again to log why the deletion failed: an Idle
                    // device, or a lookup failing with 22, is taken as already released. Every
                    // branch still returns 53.
                    int errGetDeviceInfo = GetDeviceInfo(deviceId, out info);
                    if (PixResult.IsSuccess(errGetDeviceInfo) && (info != null))
                    {
                        if (info.DeviceMode == DeviceMode.Idle)
                        {
                            AppTrace.Debug("デバイス解放済み, errGetDeviceInfo = " + errGetDeviceInfo, "[M:Device]");
                            return 53;
                        }
                    }
                    else if (errGetDeviceInfo == 22)
                    {
                        // GetDeviceInfoでエラーなら解放しているかもしれない
                        AppTrace.Debug("デバイス解放済み, errGetDeviceInfo = " + errGetDeviceInfo, "[M:Device]");
                        return 53;
                    }


                    // Even when the follow-up lookup neither confirms Idle nor gives 22, the
                    // result stays 53, so callers see the same code for every non-active
                    // InvalidOperationException.
                    AppTrace.Error("Error DeleteDevice: " + err.Message, "[M:Device]");
                    return 53;
                }
                catch (System.Collections.Generic.KeyNotFoundException err)
                {
                    AppTrace.Error("Error DeleteDevice: " + err.Message, "[M:Device]");
                    return 53;
                }
                catch (Exception err)
                {
                    AppTrace.Error("Error DeleteDevice: " + err.Message, "[M:Device]");
                    return 1;
                }
                AppTrace.Debug("Exit DeletePlayer", "[M:]");
                    
            }    // lock

            return 0;
        }

        /// <summary>
        /// ビュー/レック プレーヤー解放処理
        /// </summary>
        /// <param name="deviceID">解放対象デバイスのID</param>
        /// <param name="isDeleteDevice">デバイスを削除するかどうか</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int DeleteViewRecPlayer(uint deviceID, bool isDeleteDevice)
        {
            // Passes the view/rec dictionary to the shared DeletePlayer logic, which disposes the
            // player and, if asked, releases the device.
            return this.DeletePlayer<ViewRecPlayer>(deviceID, this.m_viewRecPlayerDict, isDeleteDevice);
        }

        /// <summary>
        /// ファイル再生 プレーヤー作成処理
        /// </summary>
        /// <param name="videoWndHandle">メインウィンドウのハンドル</param>
        /// <param name="filePlayer">FilePlayer</param>
		/// <param name="isForcedFullSoft">フルソフトデコードで動作させたい場合はtrue</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int CreateFilePlayer(IntPtr videoWndHandle, out FilePlayer filePlayer, bool isForcedFullSoft)
        {
            AppTrace.Debug("Enter CreateFilePlayer: softDecode = " + isForcedFullSoft, "[M:]");
            filePlayer = null;
            // The SDK assigns the file-play device id through the out parameter below. The
            // MaxValue start value is seen only if creation throws first, and in that case it is
            // not used.
            uint deviceId = UInt32.MaxValue;

            DxvaMode mode;
            if (isForcedFullSoft)
            {
                mode = DxvaMode.FullSoft;
            }
            else
            {
                // isFilePlay true makes an Auto decode setting map to DXVA instead of Auto.
                mode = GetDxvaModeParam(LayerManager.GetInstance().IAppSetting.DxvaMode, true);
            }
            AppTrace.Info("CreateFilePlayerCore:DxvaMode=" + mode.ToString(), "[M:]");

            // 出力パラメータ初期化
            OutputParameter output = new OutputParameter(videoWndHandle);
            output.DxvaMode = mode;
            output.VideoRenderer = LayerManager.GetInstance().IAppSetting.VideoRenderer;
            output.Volume = AppUtility.GetSdkVolume(VolumeUtility.InitialVolumeForSDK);
            output.EndpointId = LayerManager.GetInstance().IAppSetting.EndpointId;
            output.IldbControl = LayerManager.GetInstance().IAppSetting.IldbControl;
            output.IsMute = VolumeUtility.InitialMuteForSDK;
            output.UseSbr = LayerManager.GetInstance().IAppSetting.UseSbr;
            output.AudioDecodeMode = LayerManager.GetInstance().IAppSetting.AudioDecodeMode;
            output.EnableDownMix = LayerManager.GetInstance().IAppSetting.IsDownmix;

            // 初期化
            IOutputControl outputControl = null;
            IContentPlayControl contentPlayControl = null;
			ICasControl casControl = null;

            // ファイル再生デバイス取得
            // GetDeviceListとCreateContentPreviewDeviceを並列実行しないように
            int errCheck = CheckDeviceForFilePlay();
            // The virtual-device limit is checked before the lock is taken, and its code (1 or 29)
            // is returned unchanged.
            if (errCheck != 0)
            {
                return errCheck;
            }

            // Creation and the dictionary updates share one lock; the count check above ran under
            // a separate lock acquisition.
            lock (LayerManager.s_syncSdk)
            {
                // ファイル再生 プレーヤー作成
                try
                {
                    m_deviceControl.CreateContentPreviewDevice(out deviceId, output, out outputControl,
                                                                          out contentPlayControl, out casControl);

					// CAS controls are stored under the SDK-assigned file-play device id, so
					// DeleteFilePlayer must be given that same id.
					m_casControlDict[deviceId] = casControl;
					    
                    AppTrace.Debug("Created ContentPreviewDevice DeviceId = " + deviceId, "[M:]");
                    filePlayer = new FilePlayer(deviceId, outputControl, contentPlayControl);
                    // A stale player registered under the same id is disposed and replaced, the
                    // same way CreateViewRecPlayer does it.
                    if (m_filePlayerDict.ContainsKey(deviceId))
                    {
                        FilePlayer defunctPlayer = m_filePlayerDict[deviceId];
                        if (defunctPlayer != null)
                        {
                            defunctPlayer.Dispose();
                        }
                        m_filePlayerDict.Remove(deviceId);
                    }
                    m_filePlayerDict.Add(deviceId, filePlayer);
                }
                catch (System.ArgumentNullException err)
                {
                    // ArgumentNullException must be caught before ArgumentException, its base
                    // type, to get 2 instead of falling into the ArgumentException branch.
                    AppTrace.Debug("Error CreateContentPreviewDevice: " + err.Message, "[M:Device]");
                    return 2;
                }
                catch (System.ArgumentException err)
                {
                    AppTrace.Debug("Error CreateContentPreviewDevice: " + err.Message, "[M:Device]");
                    // Only the lower-window-handle message gives 9; every other argument error
                    // gives 1.
                    if (err.Message == "parameter.LowerWindowHandle")
                    {
                        return 9;
                    }
                    else
                    {
                        return 1;
                    }
                }
                catch (System.InvalidOperationException err)
                {
                    AppTrace.Debug("Error CreateContentPreviewDevice: " + err.Message, "[M:Device]");
                    // The SDK's own device limit gives 29, the same code as the pre-check in
                    // CheckDeviceForFilePlay, so callers cannot tell which check refused the
                    // player.
                    if (err.Message == "Exceeded maximum device number")
                    {
                        return 29;
                    }
                    else
                    {
                        return 1;
                    }
                }
                catch (Exception err)
                {
                    AppTrace.Debug("Error CreateContentPreviewDevice: " + err.Message, "[M:Device]");
                    return 1;
                }
            }

            // デフォルトパラメータ設定
            filePlayer.IOutput.SetDefaultParameter();

            AppTrace.Debug("Exit CreateFilePlayer", "[M:]");
            return 0;
        }

        /// <summary>
        /// 登録情報からデコードモードを取得
        /// </summary>
        /// <param name="mode">登録されているデコードモード</param>
        /// <param name="isFilePlay">ファイル再生の時はtrue</param>
        /// <returns>
        /// <para>SDKに渡すDXVAモード</para>
        /// </returns>
        public DxvaMode GetDxvaModeParam(DecodeMode mode, bool isFilePlay)
        {
            DxvaMode result;
            // FullSoft and Downscale map one to one, Auto depends on isFilePlay, and DXVA or any
            // value not named falls to DXVA.
            switch (mode)
            {
                case DecodeMode.FullSoft:
                    result = DxvaMode.FullSoft;
                    break;
                case DecodeMode.Downscale:
                    result = DxvaMode.Downscale;
                    break;
                case DecodeMode.Auto:
                    // Auto maps to DXVA for file playback but to Auto for live viewing.
                    // DXVA and any unknown value both give DXVA.
                    if (isFilePlay)
                    {
                        result = DxvaMode.DXVA;
                    }
                    else
                    {
                        result = DxvaMode.Auto;
                    }
                    break;
                case DecodeMode.DXVA:
                default:
                    result = DxvaMode.DXVA;
                    break;
            }

            return result;
        }

        /// <summary>
        /// ファイル再生 プレーヤー解放処理
        /// </summary>
        /// <param name="deviceID">解放対象デバイスのID</param>
        /// <param name="isDeleteDevice">デバイスを削除するかどうか</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int DeleteFilePlayer(uint deviceID, bool isDeleteDevice)
        {
			// The CAS entry is removed before DeletePlayer runs, whatever the value of
			// isDeleteDevice, so a file player kept alive without its device loses its CAS control
			// entry.
			m_casControlDict.Remove(deviceID);
            return this.DeletePlayer<FilePlayer>(deviceID, this.m_filePlayerDict, isDeleteDevice);
        }

        /// <summary>
        /// チャンネルスキャン用のデバイスリストを取得する
        /// </summary>
        /// <param name="deviceList">デバイス情報リスト</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int CheckDeviceforChannelScan(out List<DeviceInfo> deviceList)
        {
            // A fresh empty list is assigned first, so the early return with 1 hands back an empty
            // list, not null.
            deviceList = new List<DeviceInfo>();
            
            DeviceMode[] targetDeviceMode = new DeviceMode[] { DeviceMode.Unknown, DeviceMode.ChannelScan, DeviceMode.ProgramScan, DeviceMode.SignalLevel, DeviceMode.BoardScan };

            // If any detected device is already in a scan, signal-level or Unknown mode, a
            // channel scan is refused with 1. A device list that cannot be read counts as "none in
            // use".
            if (this.CheckDeviceMode(targetDeviceMode))
            {
                // デバイス使用中
                return 1;    
            }

            // Once no device is scanning, a device in any of these modes may host the channel
            // scan; detected capture devices are the only ones returned.
            targetDeviceMode = new DeviceMode[] {
                DeviceMode.Idle,
                DeviceMode.PreviewRecord,
                DeviceMode.BackgroundRecord, 
                DeviceMode.Record, 
                DeviceMode.Foreground
            };

            return GetAvailableDeviceList(targetDeviceMode, out deviceList);
        }

		/// <summary>
		/// チャンネルスキャンデバイス取得処理
		/// </summary>
        /// <param name="channelScanControl">ChannelScanControl</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
		public int CreateChannelScanDevice(out IChannelScanControl channelScanControl)
		{
			AppTrace.Debug("Enter CreateChannelScanDevice", "[M:]");
            channelScanControl = null;

            // デバイスが利用可能か？
            List<DeviceInfo> deviceList = null;
            // A non-zero code, including 1 when a device is already scanning, is passed back
            // before any SDK device is requested.
            int errCheck = this.CheckDeviceforChannelScan(out deviceList);
            if (errCheck != 0)
            {
                return errCheck;
            }

            // An empty list of usable devices gives 11.
            if (deviceList.Count == 0)
            {
                AppTrace.Error("deviceList.Count == 0", "[M:]");
                return 11;    // デバイスがない
            }

			// Distinct UniqueId values among the detected devices are collected to tell whether
			// all usable devices share one identity.
			System.Collections.Generic.List<string> uniqueIdList = new System.Collections.Generic.List<string>();

			for (int i = 0; i < deviceList.Count; ++i) 
			{
				// Duplicates are skipped, so two devices reporting the same UniqueId count once.
				if (deviceList[i].IsDetected && !uniqueIdList.Contains(deviceList[i].UniqueId))
				{
					uniqueIdList.Add(deviceList[i].UniqueId);
				}
			}

            lock (LayerManager.s_syncSdk)
            {
                // チャンネルスキャン空きデバイス取得
                try
                {
                    uint deviceID = UNDEFINED_ID;
                    // With exactly one distinct UniqueId, the first device is named; with devices
                    // showing "A" and "B", UNDEFINED_ID is passed and the SDK chooses the device
                    // itself.
                    if (uniqueIdList.Count == 1)
					{
						deviceID = deviceList.First().DeviceId;
					}
					else
					{
						deviceID = UNDEFINED_ID;
					}

					m_deviceControl.CreateChannelScanDevice(deviceID, out channelScanControl);
					AppTrace.Debug("Created ChannelScanDevice DeviceId = " + deviceID, "[M:]");
                    // 今はインスタンス保持していない。
                }
                // デバイスが指定されていない場合は ArgumentException
                catch (System.ArgumentException err)
                {
                    AppTrace.Error(err.Message, "[M:]");
                    // "Capture Resources are not available." gives 32, any message containing
                    // "deviceId is" gives 11, and other argument errors give 1.
                    if (err.Message == "Capture Resources are not available.")
                    {
                        return 32;
                    }
                    else if (err.Message.Contains("deviceId is"))
                    {
                        return 11;
                    }
                    else
                    {
                        return 1;
                    }
                }
                catch (System.InvalidOperationException err)
                {
                    AppTrace.Error(err.Message, "[M:]");
                    // Slave mode gives 5 and a detached capture device gives 81; any other
                    // InvalidOperationException message gives 1.
                    if (err.Message == "Not supported by slave mode.")
                    {
                        return 5;
                    }
					if (err.Message == "Capture Device is detached.")
					{
						return 81;
					}
					else
					{
						return 1;
					}
                }
                catch (Exception err)
                {
                    AppTrace.Error(err.Message, "[M:]");
                    return 1;
                }
            }

            AppTrace.Debug("Exit CreateChannelScanDevice", "[M:]");
            return 0;
		}

        /// <summary>
        /// 番組スキャン用のデバイスリストを取得する
        /// </summary>
        /// <param name="deviceList">デバイス情報リスト</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int CheckDeviceforProgramScan(out List<DeviceInfo> deviceList)
        {
            DeviceMode[] targetDeviceMode = new DeviceMode[] {
                DeviceMode.Idle,
                DeviceMode.PreviewRecord,
                DeviceMode.BackgroundRecord, 
                DeviceMode.Record, 
                DeviceMode.Foreground
            };

            // Program scan uses the same usable-mode set as channel scan, but without first
            // refusing when another device is already scanning.
            return GetAvailableDeviceList(targetDeviceMode, out deviceList);
        }

		/// <summary>
		/// 番組スキャンデバイス取得処理
		/// </summary>
        /// <param name="programScanControl">ProgramScanControl</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
		public int CreateProgramScanDevice(out IProgramScanControl programScanControl)
		{
            AppTrace.Debug("Enter CreateProgramScanDevice", "[M:]");
            programScanControl = null;

            List<DeviceInfo> deviceList = null;
            int errCheck = this.CheckDeviceforProgramScan(out deviceList);
            if (errCheck != 0)
            {
                return errCheck;
            }

            lock (LayerManager.s_syncSdk)
            {
                // 番組スキャン空きデバイス取得 & 番組スキャン プレーヤー作成
                try
                {
                    // The first usable device is used. On an empty list, Enumerable.First throws
                    // InvalidOperationException, which the handler below turns into 1.
                    uint deviceID = deviceList.First().DeviceId;
                    m_deviceControl.CreateProgramScanDevice(deviceID, out programScanControl);
                    AppTrace.Debug("Created ProgramScanDevice DeviceId = " + deviceID, "[M:]");
                    // 今はインスタンス保持していない。
                }
                // デバイスが指定されていない場合は ArgumentException
                catch (System.ArgumentOutOfRangeException err)
                {
                    // ArgumentOutOfRangeException must stay above ArgumentException; both give 11
                    // here. Exception types not listed propagate to the caller.
                    AppTrace.Error(err.Message, "[M:]");
                    return 11;
                }
                catch (System.ArgumentException err)
                {
                    AppTrace.Error(err.Message, "[M:]");
                    return 11;
                }
                catch (System.InvalidOperationException err)
                {
                    // Slave mode gives 5; any other InvalidOperationException, including the one
                    // from an empty device list, gives 1.
                    AppTrace.Error(err.Message, "[M:]");
                    if (err.Message == "Not supported by slave mode.")
                    {
                        return 5;
                    }
                    return 1;
                }
            }

            AppTrace.Debug("Exit CreateProgramScanDevice", "[M:]");
			return 0;
		}

        /// <summary>
        /// 番組スキャン取得情報制限有/無の設定処理
        /// </summary>
        /// <param name="isEnabled">取得情報制限が有効ならtrue, 無効ならfalse</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int SetProgramScanRestrict(bool isEnabled)
        {
            AppTrace.Debug("Enter SetProgramScanRestrict:" + isEnabled, "[M:]");

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    // The restriction applies to the SDK as a whole, not to one device, so no
                    // device id is needed.
                    m_deviceControl.SetProgramScanRestrict(isEnabled);
                }
                catch (System.InvalidOperationException err)
                {
                    // ファイル再生中に呼ばれた可能性のある箇所への対処
                    AppTrace.Error("[ERROR] SetProgramScanRestrict: " + err.Message, "[M:]");
                    // Slave mode gives 5, other InvalidOperationExceptions give 1, and other
                    // exception types propagate.
                    if (err.Message == "Not supported by slave mode.")
                    {
                        return 5;
                    }
                    return 1;
                }
            }

            AppTrace.Debug("Exit SetProgramScanRestrict", "[M:]");
            return 0;
        }

        /// <summary>
        /// 取得情報の保存有/無の設定処理
        /// </summary>
        /// <param name="isEnabled">取得情報の保存が有効ならtrue, 無効ならfalse</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int SetScheduleInfoCollect(bool isEnabled)
        {
            AppTrace.Debug("Enter SetScheduleInfoCollect:" + isEnabled, "[M:]");

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    // A global SDK switch like SetProgramScanRestrict, with the same mapping: 5
                    // for slave mode, 1 for other InvalidOperationExceptions.
                    m_deviceControl.SetScheduleInfoCollect(isEnabled);
                }
                catch (System.InvalidOperationException err)
                {
                    // ファイル再生中に呼ばれた可能性のある箇所への対処
                    AppTrace.Error("Error SetScheduleInfoCollect: " + err.Message, "[M:]");
                    if (err.Message == "Not supported by slave mode.")
                    {
                        return 5;
                    }
                    return 1;
                }
            }

            AppTrace.Debug("Exit SetScheduleInfoCollect", "[M:]");
            return 0;
        }

        /// <summary>
        /// 利用可能デバイスリスト取得処理
        /// </summary>
        /// <remarks>
        /// <para>指定したデバイスモードのみのデバイスリストを返します。</para>
        /// </remarks>
        /// <param name="targetDeviceMode">指定モード配列</param>
        /// <param name="deviceList">利用可能デバイスリスト</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        private int GetAvailableDeviceList(DeviceMode[] targetDeviceMode, out List<DeviceInfo> deviceList)
        {
            AppTrace.Debug("Enter GetAvailableDeviceList", "[M:Device]");
            // The list starts empty, so every error return hands back an empty list, never null.
            deviceList = new List<DeviceInfo>();

            lock (LayerManager.s_syncSdk)
            {
                Dictionary<uint, DeviceInfo> deviceDict;
                try
                {
                    // The SDK call is made on each query; the result is not cached, so the list
                    // always reflects the current device modes.
                    deviceDict = m_deviceControl.GetDeviceList();
                    if (deviceDict == null)
                    {
                        AppTrace.Error("GetAvailableDeviceList: deviceList == null", "[M:Device]");
                        return 1;
                    }

                    // 全デバイスの状態をログ出力；DTV-X for PCのデバイス判定条件を見直す際に参考にすること。
                    AppTrace.Debug("GetAvailableDeviceList: 全デバイス数 = " + deviceDict.Count, "[M:Device]");
                    foreach (DeviceInfo device in deviceDict.Values)
                    {
                        // Every device is logged with its full state before filtering, so the log
                        // shows why a device was or was not counted.
                        AppTrace.Debug(

                        "GetAvailableDeviceList:"
                       + " DeviceId = "           + device.DeviceId
                       + ", IsDetected = "        + device.IsDetected
                       + ", DeviceType = "        + device.DeviceType
                       + ", DeviceMode = "        + device.DeviceMode
                       + ", RemainRecordNumber = "+ device.RemainRecordNumber
                       + ", MaxRecordNumber = "   + device.MaxRecordNumber
                       + ", SupportBroadcast = "  + device.SupportBroadcast
                       + ", UniqueId = "          + device.UniqueId
                       + ", TunerId = "           + device.TunerId,
                       "[M:Device]");

                        // A device is kept only if it is detected, its DeviceType is Capture and
                        // its mode is one of targetDeviceMode; the order of the checks only
                        // changes which reason is logged.
                        if (!device.IsDetected)
                        {
                            AppTrace.Debug("GetAvailableDeviceList: 未検出のデバイス, DeviceId = " + device.DeviceId,
												"[M:Device]");
                        }
                        else if (device.DeviceType != DeviceType.Capture)
                        {
                            AppTrace.Debug("GetAvailableDeviceList: キャプチャデバイス以外, DeviceId = " + device.DeviceId,
												"[M:Device]");
                        }
                        else if (targetDeviceMode.Contains(device.DeviceMode))
                        {
                            // Devices are added in the order the SDK dictionary enumerates them;
                            // callers that need a ranking sort the list afterwards.
                            AppTrace.Debug("GetAvailableDeviceList: 利用可能なデバイスが見つかった, DeviceId = " + device.DeviceId, 
                                                "[Model][Device]");
                            deviceList.Add(device);
                        }
                    }
                }
                catch (System.InvalidOperationException err)
                {
                    // Slave mode gives 5 and any other failure gives 1; either way the list may
                    // already hold some devices added before the exception.
                    AppTrace.Debug("Error GetAvailableDeviceList: " + err.Message, "[M:Device]");
                    if (err.Message == "Not supported by slave mode.")
                    {
                        return 5;
                    }
                    return 1;
                }
                catch (Exception err)
                {
                    AppTrace.Debug("Error GetAvailableDeviceList: " + err.Message, "[M:Device]");
                    return 1;
                }
            }

            AppTrace.Debug("Exit GetAvailableDeviceList, 利用可能なデバイス数 = " + deviceList.Count, "[M:Device]");

            return 0;
        }

        /// <summary>
        /// デバイスリストを取得する
        /// </summary>
        /// <param name="deviceList">デバイスリスト</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int GetDeviceList(out List<DeviceInfo> deviceList)
        {
            // The default overload returns detected Capture devices with no UniqueId filter.
            return GetDeviceList(out deviceList, DeviceType.Capture, null);
        }

        /// <summary>
        /// デバイスリストを取得する
        /// </summary>
        /// <param name="deviceList">デバイスリスト</param>
		/// <param name="deviceType">対象デバイスタイプ</param>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int GetDeviceList(out List<DeviceInfo> deviceList, DeviceType deviceType)
        {
            // Filters by the given DeviceType only, with no UniqueId filter.
            return GetDeviceList(out deviceList, deviceType, null);
        }

		/// <summary>
		/// デバイスリストを取得する
		/// </summary>
		/// <param name="deviceList">デバイスリスト</param>
		/// <param name="deviceType">対象デバイスタイプ</param>
		/// <param name="uniqueId">対象デバイスのUniqueID</param>
		/// <returns>
		/// <para>処理の成否</para>
		/// </returns>
		public int GetDeviceList(out List<DeviceInfo> deviceList, DeviceType deviceType, string uniqueId)
		{
			// Unlike GetAvailableDeviceList, device modes are not checked here, so busy devices
			// are returned too.
			deviceList = new List<DeviceInfo>();

			lock (LayerManager.s_syncSdk)
			{
				Dictionary<uint, DeviceInfo> deviceDict;
				try
				{
					deviceDict = m_deviceControl.GetDeviceList();
					if (deviceDict == null)
					{
						AppTrace.Error("GetDeviceList: deviceList == null", "[M:]");
						return 1;
					}

					foreach (DeviceInfo device in deviceDict.Values)
					{
						// Undetected devices are skipped whatever their type.
						if (device.IsDetected && device.DeviceType == deviceType)
						{
							// A null or empty uniqueId turns the UniqueId filter off; otherwise
							// only an exact, case-sensitive match is added.
							if (string.IsNullOrEmpty(uniqueId) || (device.UniqueId == uniqueId))
							deviceList.Add(device);
						}
					}
				}
				catch (System.InvalidOperationException err)
				{
					AppTrace.Error("GetDeviceList: " + err.Message, "[M:]");
					return 1;
				}
				catch (Exception err)
				{
					AppTrace.Error("GetDeviceList: " + err.Message, "[M:]");
					return 1;
				}
			}

			return 0;
		}

        /// <summary>
        /// 指定方式のデバイスが存在するかチェック
        /// </summary>
        /// <param name="modeList">指定方式</param>
        /// <returns>
        /// <para>チェック結果</para>
        /// </returns>
        public bool CheckDeviceMode(DeviceMode[] modeList)
        {
            // The check reads the SDK list afresh under the lock, so the answer holds only until
            // the lock is released.
            lock (LayerManager.s_syncSdk)
            {
                Dictionary<uint, DeviceInfo> deviceList;
                try
                {
                    // A null list or any exception makes the method return false, so callers such
                    // as CheckDeviceforChannelScan treat an unreadable list as no device being in
                    // those modes.
                    deviceList = m_deviceControl.GetDeviceList();

                    if (deviceList == null)
                    {
                        AppTrace.Error("CheckDeviceMode: deviceList == null", "[M:]");
                        return false;
                    }

                    foreach (DeviceInfo info in deviceList.Values)
                    {
                        if (info.IsDetected)
                        {
                            AppTrace.Debug("デバイス状態 = " + info.DeviceMode, "[M:]");
                        }
                        else
                        {
                            AppTrace.Debug("未検出 デバイス状態 = " + info.DeviceMode, "[M:]");
                        }
                    }

                    // Only detected devices count; the first detected device in a listed mode ends
                    // the loop with true.
                    foreach (DeviceInfo info in deviceList.Values)
                    {
                        if (info.IsDetected && modeList.Contains(info.DeviceMode))
                        {
                            return true;
                        }
                    }
                }
                catch (System.InvalidOperationException err)
                {
                    AppTrace.Error(err.Message, "[M:DeviceManager]");
                }
                catch (Exception err)
                {
                    AppTrace.Fatal(err.Message, "[M:DeviceManager]");
                }
            }
            // Reached when no detected device is in a listed mode, or after an exception was
            // logged.
            return false;
        }

        /// <summary>
        /// 指定方式のデバイスが存在するかチェック (指定デバイスIDを利用しているデバイスのみ)
        /// </summary>
        /// <param name="modeList">指定方式</param>
        /// <param name="deviceId">指定デバイスID</param>
        /// <returns>
        /// <para>チェック結果</para>
        /// </returns>
        public bool CheckDeviceMode(DeviceMode[] modeList, uint deviceId)
        {
            lock (LayerManager.s_syncSdk)
            {
                Dictionary<uint, DeviceInfo> deviceList;
                try
                {
                    // Same query as the overload above, but a match counts only for the given
                    // device id.
                    deviceList = m_deviceControl.GetDeviceList();

                    if (deviceList == null)
                    {
                        AppTrace.Error("CheckDeviceMode: deviceList == null", "[M:]");
                        return false;
                    }

                    foreach (DeviceInfo info in deviceList.Values)
                    {
                        if (info.IsDetected)
                        {
                            AppTrace.Debug("デバイス状態 = " + info.DeviceMode, "[M:]");
                        }
                        else
                        {
                            AppTrace.Debug("未検出 デバイス状態 = " + info.DeviceMode, "[M:]");
                        }
                    }

                    foreach (DeviceInfo info in deviceList.Values)
                    {
                        if (info.IsDetected && modeList.Contains(info.DeviceMode))
                        {
                            // Other devices in the listed modes are ignored; for example, a scan
                            // on device 2 gives false when deviceId is 1.
                            if (deviceId == info.DeviceId)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (System.InvalidOperationException err)
                {
                    AppTrace.Error(err.Message, "[M:DeviceManager]");
                }
                catch (Exception err)
                {
                    AppTrace.Fatal(err.Message, "[M:DeviceManager]");
                }
            }
            return false;
        }

		/// <summary>
		/// フォアグラウンドでの録画が可能かどうか
		/// </summary>
		/// <returns>録画可能：true、録画不実施デバイスのみ：false</returns>
		public bool HaveThroughOnlyDevice
		{
			get
			{
				// Starts as true, so when GetDeviceList fails the property reports true.
				bool recCapForegroundDevice = true;
				List<DeviceInfo> deviceList = null;
				// Only detected Capture devices are examined.
				int result = GetDeviceList(out deviceList, DeviceType.Capture, null);
				if (result == 0)
				{
					// KA機能を持たないデバイスがあるか
					recCapForegroundDevice = (null != deviceList.Find(d => (((uint)d.Capability & (uint)CaptureDeviceCapability.KeepAlive) == 0)));
				}

				// True when at least one detected capture device has no KeepAlive bit at all. With
				// a readable but empty list, Find returns null and the result is false.
				return recCapForegroundDevice;
			}
		}

		/// <summary>
		/// このアプリでは有効なチューナーが切り離されているかを返す
		/// </summary>
		public bool IsSdkTunerDetached
		{
			get
			{
				lock (LayerManager.s_syncSdk)
				{
					Dictionary<uint, DeviceInfo> deviceList;
					try
					{
						// A null list or a read error yields false, so detachment is reported only
						// when the SDK confirms it.
						deviceList = m_deviceControl.GetDeviceList();
						if (deviceList == null)
						{
							AppTrace.Error("IsSdkTunerDetached: deviceList == null", "[M:]");
							return false;
						}

						// 検出済み、キャプチャデバイス、切り離し中
						foreach (DeviceInfo device in deviceList.Values)
						{
							// The first detected capture device that reports IsDetached gives
							// true; detached devices of other types are ignored.
							if (device.IsDetected &&
								device.DeviceType == DeviceType.Capture &&
								device.IsDetached)
							{
								return true;
							}
						}
					}
					catch (System.InvalidOperationException err)
					{
						AppTrace.Error("IsSdkTunerDetached: GetDeviceList: " + err.Message, "[M:]");
						return false;
					}
					catch (Exception err)
					{
						AppTrace.Error("IsSdkTunerDetached: GetDeviceList: " + err.Message, "[M:]");
						return false;
					}
				}

				return false;
			}
		}

        /// <summary>
        /// LNAの保存の倍率が可能か
        /// </summary>
        /// <returns>LNA倍率可能 : true  :  不可能 : false</returns>
        public bool IsSaveLNAInfo()
        {
            Dictionary<uint, DeviceInfo> deviceList;
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    // A null or empty device dictionary gives false before any device is queried.
                    deviceList = m_deviceControl.GetDeviceList();
                    if (deviceList == null)
                    {
                        AppTrace.Error("IsSaveLNBInfo : deviceList == null", "[M:]");
                        return false;
                    }
                    if (deviceList.Count <= 0)
                    {
                        AppTrace.Error("IsSaveLNBInfo : deviceList.Count <= 0", "[M:]");
                        return false;
                    }
                    foreach (DeviceInfo info in deviceList.Values)
                    {
                        if (info.DeviceType == DeviceType.Capture && info.IsDetected)
                        {
                            // Unlike IsSaveLNBInfo, each device is fetched again by id and the
                            // capability is read from that fresh DeviceInfo.
                            // InvalidOperationException is logged and gives false; other exception
                            // types propagate.
                            DeviceInfo device = this.m_deviceControl.GetDeviceInfo(info.DeviceId);
							if ((((uint)device.Capability & (uint)CaptureDeviceCapability.SaveLNAInfo) != 0))
							{
								return true;
							}
                        }
                    }
                }
                catch (System.InvalidOperationException err)
                {
                    AppTrace.Error(err.Message, "[M:]");
                }
            }    // lock

            return false;
        }

        /// <summary>
        /// LNAの保存の倍率が可能か
        /// </summary>
        ///  <param name="info">デバイス情報</param>
        /// <returns>LNA倍率可能 : true  :  不可能 : false</returns>
        public bool IsSaveLNAInfo(DeviceInfo info)
        {
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    // Only the DeviceInfo passed in is examined; its Capability is not refreshed
                    // from the SDK.
                    if (((uint)info.Capability & (uint)CaptureDeviceCapability.SaveLNAInfo) != 0)
                    {
                        return true;
                    }
                }
                catch (System.InvalidOperationException err)
                {
                    AppTrace.Error(err.Message, "[Model]");
                }
            }    // lock

            return false;
        }

        /// <summary>
        /// 自デバイスにLNBの保存の能力があるかを取得する
        /// </summary>
        /// <returns>
        /// true    :有り
        /// false   :無し
        /// </returns>
        public bool IsSaveLNBInfo()
        {
            Dictionary<uint, DeviceInfo> deviceList;
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    deviceList = m_deviceControl.GetDeviceList();
                    if (deviceList == null)
                    {
                        AppTrace.Error("IsSaveLNBInfo : deviceList == null", "[M:]");
                        return false;
                    }
                    if (deviceList.Count <= 0)
                    {
                        AppTrace.Error("IsSaveLNBInfo : deviceList.Count <= 0", "[M:]");
                        return false;
                    }
                    foreach (DeviceInfo info in deviceList.Values)
                    {
                        if (info.DeviceType == DeviceType.Capture && info.IsDetected)
                        {
                            // The capability bit is read straight from the listed DeviceInfo; the
                            // first detected capture device with any SaveLNBInfo bit set gives
                            // true.
                            if ((((uint)info.Capability & (uint)CaptureDeviceCapability.SaveLNBInfo) != 0))
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (System.InvalidOperationException err)
                {
                    AppTrace.Error(err.Message, "[M:]");
                }
            }    // lock
            return false;
        }

        /// <summary>
        /// BSを受信できるかどうか
        /// </summary>
        /// <returns>BSを受信できる：true , 受信できない：false</returns>
        public bool IsSupportBS()
        {
            Dictionary<uint, DeviceInfo> deviceList;
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    deviceList = m_deviceControl.GetDeviceList();
                    if (deviceList == null)
                    {
                        AppTrace.Error("IsSupportBS: deviceList == null", "[M:]");
                        return false;
                    }
                    if (deviceList.Count <= 0)
                    {
                        AppTrace.Error("IsSupportBS: deviceList.Count <= 0", "[M:]");
                        return false;
                    }

                    foreach (DeviceInfo info in deviceList.Values)
                    {
                        if (info.DeviceType == DeviceType.Capture && info.IsDetected)
                        {
                            // Only the 2 bit of SupportBroadcast is tested; a detected capture
                            // device with that bit gives true, and an empty or unreadable list
                            // gives false.
                            if ((info.SupportBroadcast & 2) != 0)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (System.InvalidOperationException err)
                {
                    AppTrace.Error(err.Message, "[M:]");
                }
            }    // lock
            return false;
        }

        /// <summary>
        /// シグナルレベル用のデバイスリストを取得する
        /// </summary>
        /// <param name="deviceInfoList">デバイス情報リスト</param>
        /// <returns>処理の成否</returns>
        public int CheckDeviceforSignalLevel(out List<DeviceInfo> deviceInfoList)
        {
            DeviceMode[] targetDeviceMode = new DeviceMode[] {
                DeviceMode.Idle,
                DeviceMode.PreviewRecord,
                DeviceMode.BackgroundRecord, 
                DeviceMode.Record, 
                DeviceMode.Foreground
            };

            // Signal-level measurement accepts the same modes as the other scans.
            int retCode = GetAvailableDeviceList(targetDeviceMode, out deviceInfoList);
            // フォアグランドで録画できるか
            if (PixResult.IsSuccess(retCode) && !AppConfig.CanRecordForeground)
            {
                // When foreground recording is disallowed, ISDB_S3 devices with any KeepAlive bit
                // are dropped; other types and ISDB_S3 devices without KeepAlive stay. This is the
                // opposite of the DMS filter in CheckDeviceForPreviewRecord, which keeps only
                // KeepAlive devices.
                deviceInfoList = deviceInfoList.Where(d => (d.CaptureDeviceType != CaptureDeviceType.ISDB_S3) ||
                                                           (d.CaptureDeviceType ==    CaptureDeviceType.ISDB_S3 &&
                                                           (((uint)d.Capability & (uint)CaptureDeviceCapability.KeepAlive) == 0))).ToList<DeviceInfo>();
            }

            return retCode;
        }

        /// <summary>
        /// シグナルレベルデバイス取得処理
        /// </summary>
        /// <param name="signalLevelControl">SignalLevelControl</param>
        /// <returns>処理の成否</returns>
        public int CreateSignalLevelDevice(out ISignalLevelControl signalLevelControl)
        {
            AppTrace.Debug("Enter CreateSignalLevelDevice", "[M:]");
            signalLevelControl = null;

            List<DeviceInfo> deviceInfoList = null;
            int ret = this.CheckDeviceforSignalLevel(out deviceInfoList);
            if(ret != 0)
            {
                return ret;
            }

            // An empty usable list gives 49; the id overload reports the same case as 1 instead.
            if(deviceInfoList.Count == 0)
            {
                ret = 49;
                AppTrace.Debug("[ERROR] CreateSignalLevelDevice, deviceList is empty.", "[M:]");
                return ret;
            }

            // The first device from the filtered list is used; no sorting is applied, so it is the
            // first in SDK enumeration order.
            ret = this.CreateSignalLevelDeviceInternal(deviceInfoList.First().DeviceId, out signalLevelControl);
            AppTrace.Debug("Exit CreateSignalLevelDevice", "[M:]");
            return ret;
        }

        /// <summary>
        /// シグナレベルデバイス取得処理
        /// </summary>
        /// <param name="deviceId">リクエストするデバイスのID</param>
        /// <param name="signalLevelControl">SignalLevelControlのインスタンス</param>
        /// <returns>処理の成否</returns>
        public int CreateSignalLevelDevice(uint deviceId, out ISignalLevelControl signalLevelControl)
        {
            AppTrace.Debug("Enter CreateSignalLevelDevice", "[Model]");
            signalLevelControl = null;

            List<DeviceInfo> deviceInfoList = null;
            int ret = this.CheckDeviceforSignalLevel(out deviceInfoList);
            if (ret != 0)
            {
                return ret;
            }

            // The requested id must be among the filtered usable devices; a busy, undetected or
            // excluded device gives 1 without calling the SDK.
            bool isAvailable = deviceInfoList.Any(arg => (arg.DeviceId == deviceId));
            if (!isAvailable)
            {
                AppTrace.Error("No signalLevelDevice is available", "[Model]");
                return 1;
            }

            ret = this.CreateSignalLevelDeviceInternal(deviceId, out signalLevelControl);
            AppTrace.Debug("Exit CreateSignalLevelDevice", "[Model]");
            return ret;
        }

        /// <summary>
        /// シグナレベルデバイス取得処理の内部処理
        /// </summary>
        /// <param name="deviceId">デバイスのID</param>
        /// <param name="signalLevelControl">作成したSignalLevelControl</param>
        /// <returns>処理の成否</returns>
        private int CreateSignalLevelDeviceInternal(uint deviceId, out ISignalLevelControl signalLevelControl)
        {
            ICasControl casControl = null;
            signalLevelControl = null;
            // retCode stays 1 unless the SDK call returns normally; each caught exception returns
            // its own code directly.
            int retCode = 1;

            AppTrace.Info(string.Format("Enter CreateSignalLevelDeviceInternal deviceId = {0}", deviceId), "[Model]");
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    // The CAS control is recorded only after creation succeeds and replaces any
                    // earlier entry for the id; DeleteSignalLevelDevice removes it again.
                    m_deviceControl.CreateSignalLevelDevice(deviceId, out signalLevelControl, out casControl);
                    m_casControlDict[deviceId] = casControl;

                    retCode = 0;

                    AppTrace.Debug("Created SignalLevelDevice DeviceId = " + deviceId, "[Model]");
                }
                catch (System.ArgumentOutOfRangeException err) // デバイスIDが見つからなかった場合
                {
                    AppTrace.Debug("Error CreateSignalLevelDevice: " + err.Message, "[Model][Device]");
                    return 11;
                }
                catch (System.ArgumentException err) // 指定したデバイスモードが無効だった場合
                {
                    AppTrace.Debug("Error CreateSignalLevelDevice: " + err.Message, "[Model][Device]");
                    // ArgumentOutOfRangeException (11) is caught first. Among the remaining
                    // argument errors, a message starting with "deviceId is" gives 32 and anything
                    // else gives 1.
                    if (err.Message.StartsWith("deviceId is"))
                    {
                        return 32;
                    }

                    return 1;
                }
                catch (System.InvalidOperationException err) // 指定したデバイスモードが無効だった場合
                {
                    AppTrace.Debug("Error CreateSignalLevelDevice: " + err.Message, "[Model][Device]");
                    // Slave mode gives 5, a detached device 81 and unavailable capture resources
                    // 102; other messages give 1, and exception types not caught here propagate.
                    if (err.Message == "Not supported by slave mode.")
                    {
                        return 5;
                    }
					else if (err.Message == "Capture Device is detached.")
					{
						return 81;
					}
					else if(err.Message == "Capture Resources are not available.")
                    {
                        return 102;
                    }
                    return 1;
                }
            }
            AppTrace.Info("Exit CreateSignalLevelDeviceInternal", "[Model]");

            return retCode;
        }

        /// <summary>
        /// シグナルレベルデバイス解放処理
        /// </summary>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
        public int DeleteSignalLevelDevice()
        {
            AppTrace.Debug("Enter DeleteSignalLevelDevice", "[M:]");

            // 使用可能なデバイスを取得する
            DeviceMode[] targetDeviceMode = new DeviceMode[] { DeviceMode.SignalLevel };

            List<DeviceInfo> deviceList = null;
            // The devices to release are found by mode, not by id, so every detected capture
            // device currently in SignalLevel mode is deleted.
            int errGet = GetAvailableDeviceList(targetDeviceMode, out deviceList);
            if (errGet != 0)
            {
                // A failed list query is treated like having no device and returns 0, so callers
                // cannot tell it apart from nothing to delete.
                return 0;    // デバイスがないので、終了する
            }

            if (deviceList.Count == 0)
            {
                return 0;    // デバイスがないので、終了する
            }

            lock (LayerManager.s_syncSdk)
            {
                foreach (DeviceInfo info in deviceList)
                {
                    // デバイスを解放する
                    try
                    {
                        uint deviceId = info.DeviceId;

						// The CAS entry is removed before DeleteDevice, so it is gone even if the
						// deletion fails.
						if (m_casControlDict.ContainsKey(deviceId))
						{
							m_casControlDict.Remove(deviceId);
						}

                        m_deviceControl.DeleteDevice(deviceId);
                        AppTrace.Debug("Deleted SignalLevelDevice DeviceId = " + deviceId, "[M:]");
                    }
                    // デバイスが解放されているとDeleteDeviceで ArgumentOutOfRangeException が発生
                    catch (System.ArgumentOutOfRangeException err)
                    {
                        AppTrace.Debug("Error DeleteDevice: " + err.Message, "[M:Device]");
                        // The first failure returns at once, so devices later in the list are left
                        // undeleted.
                        return 11;
                    }
                    catch (System.InvalidOperationException err)
                    {
                        AppTrace.Debug("Error DeleteDevice: " + err.Message, "[M:Device]");
                        if (err.Message == "Capture Resources is Active")
                        {
                            return 13;
                        }

                        return 1;
                    }
                    catch (Exception err)
                    {
                        AppTrace.Debug("Error DeleteDevice: " + err.Message, "[M:Device]");
                        return 1;
                    }
                }
            }    // lock

            AppTrace.Debug("Exit DeleteSignalLevelDevice", "[M:]");

            return 0;
        }

		/// <summary>
		/// ボード情報スキャン用のデバイスリストを取得する
		/// </summary>
		/// <param name="deviceInfoList">デバイス情報リスト</param>
		/// <returns>処理の成否</returns>
		public int CheckDeviceforBoardScan(out List<DeviceInfo> deviceInfoList)
		{
			DeviceMode[] targetDeviceMode = new DeviceMode[] {
                DeviceMode.Idle,
                DeviceMode.PreviewRecord,
                DeviceMode.BackgroundRecord, 
                DeviceMode.Record, 
                DeviceMode.Foreground
            };

			// Board scan uses the same usable-mode set as program scan and signal level.
			return GetAvailableDeviceList(targetDeviceMode, out deviceInfoList);
		}

		/// <summary>
		/// ボード情報スキャンデバイス取得処理
		/// </summary>
		/// <param name="boardScanControl">BoardScanControl</param>
		/// <returns>処理の成否</returns>
		public int CreateBoardScanDevice(out IBoardScanControl boardScanControl)
		{
			AppTrace.Debug("Enter CreateBoardScanDevice", "[M:]");
			boardScanControl = null;

			List<DeviceInfo> deviceInfoList = null;
			int ret = this.CheckDeviceforBoardScan(out deviceInfoList);
            if(ret != 0)
            {
                return ret;
            }

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    // The first usable device is chosen. An empty list makes First throw
                    // InvalidOperationException, which the last catch turns into 1.
                    uint deviceId = deviceInfoList.First().DeviceId;
                    m_deviceControl.CreateBoardScanDevice(deviceId, out boardScanControl);

                    AppTrace.Debug("Created BoardScanDevice DeviceId = " + deviceId, "[M:]");
                }
                catch (System.ArgumentOutOfRangeException err) // デバイスIDが見つからなかった場合
                {
                    AppTrace.Debug("Error CreateBoardScanDevice: " + err.Message, "[M:Device]");
                    return 11;
                }
                catch (System.ArgumentException err) // 指定したデバイスモードが無効だった場合
                {
                    AppTrace.Debug("Error CreateBoardScanDevice: " + err.Message, "[M:Device]");
                    if (err.Message.StartsWith("deviceId is"))
                    {
                        return 32;
                    }
                    else if (err.Message == "CS is not supported")
                    {
                        // The "CS is not supported" message gives 14; an unsupported device id
                        // gives 32 and other argument errors 1. No CAS control is created or
                        // stored for board scans.
                        return 14;
                    }
                    return 1;
                }
                catch (System.InvalidOperationException err) // 指定したデバイスモードが無効だった場合
                {
                    AppTrace.Debug("Error CreateBoardScanDevice: " + err.Message, "[M:Device]");
                    if (err.Message == "Not supported by slave mode.")
                    {
                        return 5;
                    }
					else if (err.Message == "Capture Device is detached.")
					{
						return 81;
					}
					else
					{
						return 1;
					}
                }
            }

            AppTrace.Debug("Exit CreateBoardScanDevice", "[M:]");

			return 0;
		}

		/// <summary>
		/// ボード情報スキャンデバイス解放処理
		/// </summary>
		/// <returns>処理の成否</returns>
		public int DeleteBoardScanDevice()
		{
            DeviceMode[] targetDeviceModes = new DeviceMode[]{
                DeviceMode.BoardScan,
            };

			List<DeviceInfo> deviceList;
            // Unlike DeleteSignalLevelDevice, a failed list query is passed back to the caller
            // instead of being treated as success.
            int errCheck = GetAvailableDeviceList(targetDeviceModes, out deviceList);
            if (errCheck != 0)
            {
                return errCheck;
            }

            if (deviceList.Count == 0)
            {
                // Having no device in BoardScan mode gives 53, not 0.
                return 53;
            }

			lock (LayerManager.s_syncSdk)
			{
				foreach (DeviceInfo info in deviceList)
				{
					try
					{
						// Devices are deleted in list order, and the first exception stops the
						// loop with 11, 13 or 1; the CAS dictionary is not touched.
						m_deviceControl.DeleteDevice(info.DeviceId);
						AppTrace.Debug("Deleted DeleteBoardScanDevice DeviceId = " + info.DeviceId,
							"[M:]");
					}
					catch (System.ArgumentOutOfRangeException err)
					{
						AppTrace.Debug("Error DeleteDevice: " + err.Message, "[M:Device]");
						return 11;
					}
                    catch (System.InvalidOperationException err)
                    {
                        AppTrace.Debug("Error DeleteDevice: " + err.Message, "[M:Device]");
                        if (err.Message == "Capture Resources is Active")
                        {
                            return 13;
                        }

                        return 1;
                    }
                    catch (Exception err)
                    {
                        // その他のエラーは失敗
                        AppTrace.Debug("Error DeleteDevice: " + err.Message, "[M:Device]");
                        return 1;
                    }
				}
			}    // lock

			return 0;
		}

		///<summary>
        /// ICasContorlの取得
		///</summary>
        /// <returns>ICasControlの.辞書インスタンス</returns>
		public Dictionary<uint, ICasControl> GetICasControl()
        {
            // The live dictionary is returned, not a copy, so the caller sees later additions and
            // removals, but not the new dictionary Initialize creates or the null Dispose sets.
            return m_casControlDict;
        }

        /// <summary>
        /// 指定のプレーヤのインスタンスを取得する
        /// </summary>
        /// <param name="deviceId">取得対象のプレーヤのデバイスID</param>
        /// <returns>
        /// <para>プレーヤのインスタンス (存在しない場合はnull)</para>
        /// </returns>
        public MediaPlayer GetPlayer(uint deviceId)
        {
            // View/rec players are searched first, so if both dictionaries held the same id the
            // view/rec player would be returned; null dictionaries, before Initialize or after
            // Dispose, give null.
            if (m_viewRecPlayerDict != null && m_viewRecPlayerDict.ContainsKey(deviceId))
            {
                return m_viewRecPlayerDict[deviceId];
            }
            if (m_filePlayerDict != null && m_filePlayerDict.ContainsKey(deviceId))
            {
                return m_filePlayerDict[deviceId];
            }
            return null;
        }

		/// <summary>
		/// バックグラウンドタスクの開始
		/// </summary>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
		public int StartBackgroundTask()
		{
            AppTrace.Debug("Enter StartBackgroundTask", "[M:Device]");

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    // There is no null check here, unlike StartTotReceive. Slave mode gives 5,
                    // other InvalidOperationExceptions 1, and other exception types propagate.
                    m_deviceControl.StartBackgroundTask();
                }
                catch (System.InvalidOperationException err)
                {
                    AppTrace.Error(err.Message, "[M:Device]");
                    if (err.Message.Equals("Not supported by slave mode."))
                    {
                        return 5;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }

            AppTrace.Debug("Exit StartBackgroundTask", "[M:Device]");

			return 0;
		}

		/// <summary>
		/// TOT受信開始
		/// </summary>
        /// <returns>
        /// <para>処理の成否</para>
        /// </returns>
		public int StartTotReceive()
		{
			AppTrace.Debug("Enter StartTotReceive", "[M:Device]");

			// A missing device control returns 1 before the lock is taken.
			if (null == this.m_deviceControl)
			{
				AppTrace.Debug("Exit StartTotReceive : m_deviceControl == null", "[M:Device]");
				return 1;
			}

			lock (LayerManager.s_syncSdk)
			{
				try
				{
					m_deviceControl.StartTotReceive();
				}
				catch (System.InvalidOperationException err)
				{
					AppTrace.Error(err.Message, "[M:Device]");
					if (err.Message.Equals("Not supported by slave mode."))
					{
						return 5;
					}
					else
					{
						return 1;
					}
				}
			}

			AppTrace.Debug("Exit StartTotReceive", "[M:Device]");

			return 0;
		}

		/// <summary>
        /// デバイスリストを取得する
		/// </summary>
        /// <returns>
        /// デバイスリスト
        /// </returns>
        private Dictionary<uint, DeviceInfo> GetDeviceList()
        {
            AppTrace.Debug("ENT GetDeviceList", "[M:Device]");
            Dictionary<uint, DeviceInfo> deviceList = null;
            try
            {
                // Only InvalidOperationException is absorbed and turned into a null result; any
                // other exception reaches the caller, where InitializeAllDevice and
                // IsInitializingAnyDevice call this outside their try blocks.
                deviceList = m_deviceControl.GetDeviceList();
            }
            catch (System.InvalidOperationException err)
            {
                AppTrace.Debug("GetDeviceList: " + err.ToString(), "[M:Device]");
            }
            AppTrace.Debug("EXT GetDeviceList:" + (deviceList == null ? "no device" : deviceList.Count.ToString()), "[M:Device]");

            return deviceList;
        }

		/// <summary>
		/// 解除鍵を検出するかどうかを返す
		/// </summary>
		/// <param name="deviceId">判定対象のデバイスID</param>
		/// <param name="canDetectCasRemoval">解除鍵情報を返す場合はtrue、返さない場合はfalse</param>
		/// <returns>処理の成否</returns>
		public int CheckCanDetectCasRemoval(uint deviceId, out bool canDetectCasRemoval)
		{
            AppTrace.Debug("Enter CheckCanDetectCasRemoval, deviceId = " + deviceId, "[M:Device]");
			// 初期値はfalse
			canDetectCasRemoval = false;

            // デバイス情報を取得する
            DeviceInfo info = null;
            // The lookup's own result code is passed back on failure, so a caller may get 22 or 1.
            int errGetDeviceInfo = GetDeviceInfo(deviceId, out info);
            // If the lookup succeeds but gives a null info, errGetDeviceInfo is 0, so the method
            // returns 0 with canDetectCasRemoval still false.
            if(!PixResult.IsSuccess(errGetDeviceInfo) || info == null)
            {
                AppTrace.Debug("CheckCanDetectCasRemoval: errGetDeviceInfo = " + errGetDeviceInfo, "[M:Device]");
                return errGetDeviceInfo;
            }

			// 解除鍵情報を返す
			if ((((uint)info.Capability & (uint)CaptureDeviceCapability.OptionalCard) != 0))
			{
				canDetectCasRemoval = true;
			}
			else
			{
				canDetectCasRemoval = false;
			}

            AppTrace.Debug("Exit CheckCanDetectCasRemoval, canDetectCasRemoval = " + canDetectCasRemoval, "[M:Device]");
			return 0;
		}

        /// <summary>
        /// ドライバのデバイスバージョンを取得する
        /// </summary>
        /// <returns>ドライババージョンのリスト</returns>
        public List<string> GetDriverVersions()
        {
            AppTrace.Debug("Enter GetDriverVersion", "[M:Device]");
            List<string> driverVersions = new List<string>();
            List<DeviceInfo> deviceList = null;
            if (GetDeviceList(out deviceList) == 0)
            {
                // Only detected capture devices whose TunerId equals 1 add their DriverVersion,
                // one entry per such device, in SDK enumeration order. A failed list query gives
                // an empty list.
                driverVersions = deviceList.Where(i => i.TunerId == 1)
                    .Select(i => i.DriverVersion).ToList();
            }
            AppTrace.Debug("Exit GetDriverVersion", "[M:Device]");
            return driverVersions;
        }
	}
}
