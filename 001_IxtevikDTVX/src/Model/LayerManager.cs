//
//	カプセル化
//	2010/07/26
//
#region 名前空間定義
using System;
using System.Collections.Generic;
using System.Text;
using Ixtevik.Tracer;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.DB;
using System.IO;
using System.Collections.ObjectModel;
using System.Threading;
using Ixtevik.DTV_X.Model.Utility.Volume;
using System.Xml;
using System.ComponentModel;
using System.Security.Principal;
using System.ServiceProcess;
using System.Diagnostics;
using System.Linq;
#endregion 名前空間定義

namespace Ixtevik.DTV_X.Model
{
	/// <remarks>シングルトン</remarks>
	public class LayerManager : ILayerManager, IDisposable, INotifyPropertyChanged
	{
		#region constants and fields
		/// <summary>
		/// The Global\ prefix puts each named kernel event in the machine-wide namespace, so
		/// processes in any session that open the same name share one event object.
		/// </summary>
		public const string EDITOR_GLOBAL_EVENT_NAME = @"Global\Editor_Event"; // カーネルオブジェクト名
		public const string BACKUP_GLOBAL_EVENT_NAME = @"Global\STVX_BackUp_Event"; // カーネルオブジェクト名

		/// <summary>
		/// Also in the Global\ namespace, so every session sees the same content-update event.
		/// REMOTE_SCREEN_APP_NAME is a plain process name and carries no namespace prefix.
		/// </summary>
		public const string DMS_CONTENTUPDATE_GLOBAL_EVENT_NAME = @"Global\DMS_Notify_Event_ContentUpdate";
		public const string REMOTE_SCREEN_APP_NAME = "FLRDServerOp";

		/// <summary>
		/// 画質パラメータの番号。HIGH LOW（1倍速画質）。
		/// </summary>
		public const uint PRESET_TRANSCODE_PARAM_INDEX_HL = 1;

		/// <summary>
		/// 画質パラメータの番号。HIGH EXTRA LOW（2倍速画質）。
		/// </summary>
		public const uint PRESET_TRANSCODE_PARAM_INDEX_HE = 2;

		/// <summary>
		/// Sent to the SDK as parameter set 1 by SetTranscodeParam after device detection, and only
		/// in the master process. It differs from the set 2 preset only in MaxBitrate/AveBitrate
		/// and their SD variants, which are 6000/1500 here and 3000/1000 there.
		/// </summary>
		private const string PRESET_TRANSCODE_PARAM_HL =
			"<?xml version=\"1.0\" encoding=\"UTF-16\"?>" +
			"<TranscodeSetting DeviceType=\"MB86H5x\" Version=\"1.0\">" +
			"<VideoParameter Name=\"Bitrate\" Value=\"9000\"/>" +
			"<VideoParameter Name=\"MaxBitrate\" Value=\"6000\"/>" +
			"<VideoParameter Name=\"AveBitrate\" Value=\"1500\"/>" +
			"<VideoParameter Name=\"MinBitrate\" Value=\"0\"/>" +
			"<VideoParameter Name=\"MaxBitrateSD\" Value=\"6000\"/>" +
			"<VideoParameter Name=\"AveBitrateSD\" Value=\"1500\"/>" +
			"<VideoParameter Name=\"MinBitrateSD\" Value=\"0\"/>" +
			"<VideoParameter Name=\"DeblockingFilterMode\" Value=\"0\"/>" +
			"<VideoParameter Name=\"AdaptiveGopsize\" Value=\"1\"/>" +
			"<VideoParameter Name=\"ClGop\" Value=\"0\"/>" +
			"<VideoParameter Name=\"GopStruct\" Value=\"0\"/>" +
			"<VideoParameter Name=\"GopSize\" Value=\"15\"/>" +
			"<VideoParameter Name=\"TemporalDirectOn\" Value=\"1\"/>" +
			"<VideoParameter Name=\"VlcMode\" Value=\"0\"/>" +
			"<VideoParameter Name=\"IdrInterval\" Value=\"10\"/>" +
			"</TranscodeSetting>";

		/// <summary>
		/// Sent as parameter set 2, right after set 1. Every element except the four bitrate limits
		/// matches the set 1 preset, so a change meant for both presets must be made in both
		/// strings.
		/// </summary>
		private const string PRESET_TRANSCODE_PARAM_HE =
			"<?xml version=\"1.0\" encoding=\"UTF-16\"?>" +
			"<TranscodeSetting DeviceType=\"MB86H5x\" Version=\"1.0\">" +
			"<VideoParameter Name=\"Bitrate\" Value=\"9000\"/>" +
			"<VideoParameter Name=\"MaxBitrate\" Value=\"3000\"/>" +
			"<VideoParameter Name=\"AveBitrate\" Value=\"1000\"/>" +
			"<VideoParameter Name=\"MinBitrate\" Value=\"0\"/>" +
			"<VideoParameter Name=\"MaxBitrateSD\" Value=\"3000\"/>" +
			"<VideoParameter Name=\"AveBitrateSD\" Value=\"1000\"/>" +
			"<VideoParameter Name=\"MinBitrateSD\" Value=\"0\"/>" +
			"<VideoParameter Name=\"DeblockingFilterMode\" Value=\"0\"/>" +
			"<VideoParameter Name=\"AdaptiveGopsize\" Value=\"1\"/>" +
			"<VideoParameter Name=\"ClGop\" Value=\"0\"/>" +
			"<VideoParameter Name=\"GopStruct\" Value=\"0\"/>" +
			"<VideoParameter Name=\"GopSize\" Value=\"15\"/>" +
			"<VideoParameter Name=\"TemporalDirectOn\" Value=\"1\"/>" +
			"<VideoParameter Name=\"VlcMode\" Value=\"0\"/>" +
			"<VideoParameter Name=\"IdrInterval\" Value=\"10\"/>" +
			"</TranscodeSetting>";

		/// <summary>
		/// Created by SdkInitialize and set back to null by SdkDispose, or by SdkInitialize itself
		/// when the editor SDK fails. CreateController and the device-list methods fetch their SDK
		/// interfaces from it, so they only work between those two points.
		/// </summary>
		private Ixtevik.DigitalTV.SdkRoot m_sdkRoot;
		/// <summary>
		/// Lives only while m_sdkRoot does: EditorSdkInitialize creates it right after the main
		/// SDK, and EditorSdkDispose releases it first during teardown. CreateController takes the
		/// extract, detect and thumbnail interfaces from it.
		/// </summary>
		private Ixtevik.DigitalTV.EditorRoot m_editorRoot;

		/// <summary>
		/// Each controller is built by CreateController once device detection completes and
		/// released by DeleteController. Before detection and after Inactivate or Dispose they are
		/// null, and the interface accessors below return those nulls unchanged.
		/// </summary>
		private AppSettingController m_appSetting;
		private AribController m_arib;
		private ContentController m_content;
		private ProgramController m_program;
		private ScanController m_scan;
		private ReservationController m_reservation;
		private RemoteReserveController m_remoteReserve;
		private PowerModeController m_powerMode;
		private SignalLevelController m_signalLevel;
		private ExtractController m_extract;
		private DetectController m_detect;
		private ThumbnailController m_thumbnail;
		private EditorController m_editor;
		private WriterController m_writer;
		/// <summary>
		/// Created only when AppConfig.IsRetailDest is true, so on other destinations ISmartSpeaker
		/// stays null and every caller checks it for null.
		/// </summary>
		private SmartSpeakerController m_smartSpeaker;

		/// <summary>
		/// Set true only in OnDeviceDetectionComplete: on success, or on NO_BOARD after a board
		/// power error was reported. It is cleared only by SdkDispose. Player creation, Inactivate
		/// and CanInactivate all gate on it under s_syncSdk.
		/// </summary>
		private bool m_isInitialized = false;

		/// <summary>
		/// Set true when SdkInitialize starts. It is cleared when detection completes, whether it
		/// succeeds or fails, and when the editor SDK fails to start.
		/// </summary>
		private bool m_isInitializing = false;

		/// <summary>
		/// Lazily created by GetInstance; there is no reset, so one instance serves the whole
		/// process across Initialize, Inactivate, Activate and Dispose cycles.
		/// </summary>
		private static LayerManager m_layerManager = null;
		#endregion constants and fields

		#region basic member method
		/// <summary>
		/// Defaults to true and is overwritten by Initialize. CreateController reads it to decide
		/// whether ExtractController and ThumbnailController receive an extra out-of-process helper
		/// object.
		/// </summary>
		private bool m_inProcessExtract = true;
		/// <summary>
		/// Stays true until the first Inactivate completes its body, so CheckCurrentTime runs
		/// during the first Inactivate after boot and never again.
		/// </summary>
		private bool m_isJustAfterBoot = true;
		/// <summary>
		/// Starts signaled and auto-resets, so Inactivate's zero-timeout WaitOne works as a
		/// non-blocking try-lock: a second concurrent call sees it unsignaled and returns
		/// STATE_INACTIVATING. Dispose resets it and never sets it again, so Inactivate is refused
		/// for good after Dispose.
		/// </summary>
		private AutoResetEvent m_inactivateEvent = new AutoResetEvent(true);
		/// <summary>
		/// Acts as a gate that is signaled while no SDK start-up or teardown is in progress.
		/// SdkInitialize and SdkDispose reset it. It is set again by a successful
		/// OnDeviceDetectionComplete, by SdkInitialize's own failure paths, or at the end of
		/// SdkDispose. Activate polls it, and it is exposed as CanNotifyEvent.
		/// </summary>
		private ManualResetEvent m_eventCanNotifyEvent = new ManualResetEvent(true);

		// 初期化中のイベント通知処理をブロックするか否か
		/// <remarks>true  : キューイングする 
		/// false : キューイングしない</remarks>
		private bool m_isInitializeBlock;

		/// <summary>
		/// Starts at MinValue, so DateTime.Now minus it is a span of many years. The five-minute
		/// hold in CanInactivate therefore only applies after a program-scan or frequency-tuning
		/// reservation event stamps the current time here.
		/// </summary>
		private DateTime m_startTimeForReservation = DateTime.MinValue;

		private LayerManager()
		{
			// MaxValue means no reservation is known. Inactivate replaces it with the nearest
			// reservation's start time, or MaxValue again when there is none.
			this.NearestReservationStartTimeBeforeReboot = DateTime.MaxValue;
		}

		/// <summary>
		/// Singletonパターンを構成するインスタンス
		/// </summary>
		/// <returns> LayerManager  : インスタンス </returns>
		public static LayerManager GetInstance()
		{
			// The first call constructs the instance, and every later call returns that same
			// object.
			if (m_layerManager == null)
			{
				m_layerManager = new LayerManager();
			}
			return m_layerManager;
		}
		#endregion basic member method

		#region Controller accessors
		public IAppSetting IAppSetting
		{
			// Like all the accessors in this region, this returns the raw field, so it is null
			// until the first successful device detection and again after controllers are deleted.
			get { return m_appSetting; }
		}

		public IArib IArib
		{
			get { return m_arib; }
		}

		public IContent IContent
		{
			get { return m_content; }
		}

		public IProgram IProgram
		{
			get { return m_program; }
		}

		public IScan IScan
		{
			get { return m_scan; }
		}

		public IReserve IReserve
		{
			get { return m_reservation; }
		}

		public IRemoteReserve IRemoteReserve
		{
			get { return m_remoteReserve; }
		}

		public IPowerMode IPowerMode
		{
			get { return m_powerMode; }
		}

		public ISignalLevel ISignalLevel
		{
			get { return m_signalLevel; }
		}

		public IExtract IExtract
		{
			get { return m_extract; }
		}

		public IDetect IDetect
		{
			get { return m_detect; }
		}

		public IThumbnail IThumbnail
		{
			get { return m_thumbnail; }
		}

		public IChapterEditor IChapterEditor
		{
			get { return m_editor; }
		}

		public IWriter IWriter
		{
			get { return m_writer; }
		}

		public ISmartSpeaker ISmartSpeaker
		{
			get { return m_smartSpeaker; }
		}

		/// <summary>
		/// The raw SDK root. Dispose calls GetISystemControl on it, so it must be read before
		/// SdkDispose clears the field.
		/// </summary>
		public Ixtevik.DigitalTV.SdkRoot SdkRoot
		{
			get { return m_sdkRoot; }
		}
		#endregion Controller accessors

		#region Controller initialization method
		/// <summary>
		/// 各コントローラのインスタンス生成
		/// </summary>
		/// <returns>0 : 成功</returns>
		/// <returns>0以外 : 失敗 -> 各APIのコード定義</returns>
		private int CreateController()
		{
			// Held across all the interface fetches and constructions, so no SDK teardown can
			// interleave. Only null fields are filled, which lets a repeated call keep existing
			// instances; ProcessAfterDeviceDetection calls DeleteController first, so in practice
			// each detection builds a fresh set.
			lock (LayerManager.s_syncSdk)
			{
				// インタフェースのインスタンスを取得する
				IContentControl iContentControl = null;
				IProgramControl iProgramControl = null;
				IConfig iConfig = null;
				ISystemControl iSystemControl = null;
				IMailControl iMailControl = null;
				IReservationControl iReservationControl = null;
				ICommandControl iCommandControl = null;
				IExtractControl iExtractControl = null;
				IDetectControl iDetectControl = null;
				IThumbnailCreator iThumbnailCreator = null;

				try
				{
					// A slave process never fetches the system or mail interfaces, so its
					// AppSettingController receives a null system control and its AribController a
					// null mail control.
					if (m_isSlave == false)
					{
						iSystemControl = m_sdkRoot.GetISystemControl();
						iMailControl = m_sdkRoot.GetIMailControl();
					}
					iReservationControl = m_sdkRoot.GetIReservationControl();
					// Without IEPG, iCommandControl stays null and RemoteReserveController is
					// constructed with that null.
					if (AppConfig.IsIEPG == true)
					{
						iCommandControl = m_sdkRoot.GetICommandControl();
					}
					iContentControl = m_sdkRoot.GetIContentControl();
					iProgramControl = m_sdkRoot.GetIProgramControl();
					iConfig = m_sdkRoot.GetIConfig();
					// These three come from the editor SDK, so EditorSdkInitialize must have
					// succeeded before detection completes.
					iExtractControl = m_editorRoot.GetIExtractControl();
					iDetectControl = m_editorRoot.GetIDetectControl();
					iThumbnailCreator = m_editorRoot.GetIThumbnailCreator();

					if (this.m_content == null)
					{
						this.m_content = new ContentController(iContentControl);
					}

					if (this.m_program == null)
					{
						this.m_program = new ProgramController(iProgramControl);
					}

					if (this.m_scan == null)
					{
						this.m_scan = new ScanController();
					}

					if (this.m_appSetting == null)
					{
						this.m_appSetting = new AppSettingController(iConfig, iSystemControl);
					}

					if (this.m_arib == null)
					{
						this.m_arib = new AribController(iMailControl);
					}

					if (this.m_reservation == null)
					{
						this.m_reservation = new ReservationController(iReservationControl);
					}

					if (this.m_remoteReserve == null)
					{
						this.m_remoteReserve = new RemoteReserveController(iCommandControl);
					}

					if (this.m_powerMode == null)
					{
						this.m_powerMode = new PowerModeController();
					}

					if (this.m_signalLevel == null)
					{
						this.m_signalLevel = new SignalLevelController();
					}

					if (this.m_extract == null)
					{
						// In-process mode uses the single-argument constructor. Otherwise a new
						// ExtractProcess object is passed as well, and the thumbnail branch below
						// follows the same rule.
						if (m_inProcessExtract == true)
						{
							this.m_extract = new ExtractController(iExtractControl);
						}
						else
						{
							this.m_extract = new ExtractController(iExtractControl
								, new ExtractProcess());
						}
					}

					if (this.m_detect == null)
					{
						this.m_detect = new DetectController(iDetectControl);
					}

					if (this.m_thumbnail == null)
					{
						if (m_inProcessExtract == true)
						{
							this.m_thumbnail = new ThumbnailController(iThumbnailCreator);
						}
						else
						{
							this.m_thumbnail = new ThumbnailController(iThumbnailCreator
								, new ThumbnailProcess());
						}
					}

					if (this.m_editor == null)
					{
						// The editor and writer controllers always receive their own process
						// objects, whatever m_inProcessExtract says. DeleteController never
						// releases these two fields, so the instances created on the first
						// detection are kept on later ones.
						this.m_editor = new EditorController(new EditorProcess());
					}

					if (this.m_writer == null)
					{
						this.m_writer = new WriterController(new WriterProcess());
					}

					if (this.m_smartSpeaker == null && AppConfig.IsRetailDest == true)
					{
						this.m_smartSpeaker = new SmartSpeakerController();
					}
				}
				catch (Exception e)
				{
					// Any exception from an interface fetch or a constructor ends creation with 1.
					// Controllers assigned earlier in the block stay in their fields, and later
					// ones stay null. The log text names the caller's path.
					AppTrace.Debug("Error OnDeviceDetectionComplete: " + e.Message, "[M:boot]");
					return 1;
				}
			}
			return 0;
		}
		#endregion

		#region Controller Delete method
		/// <summary>
		/// 各コントローラのインスタンス削除
		/// </summary>
		private void DeleteController(bool isSleepMode)
		{
			// The volume handler is detached and monitoring stopped before m_appSetting is
			// disposed, so no volume change reaches a disposed controller. Removing by a new
			// delegate works because delegates compare equal by target and method, and StopMonitor
			// pairs with StartMonitor in ProcessAfterDeviceDetection.
			lock (LayerManager.s_syncSdk)
			{
				if (this.m_appSetting != null)
				{
					VolumeUtility.VolumeChanged -= new Action<int, bool>(m_appSetting.NotifyAudioVolumeChanged);
					VolumeUtility.StopMonitor();
					this.m_appSetting.Dispose();
					this.m_appSetting = null;
				}
				if (this.m_arib != null)
				{
					this.m_arib.Dispose();
					this.m_arib = null;
				}

				if (this.m_content != null)
				{
					this.m_content.Dispose();
					this.m_content = null;
				}

				if (this.m_program != null)
				{
					this.m_program.Dispose();
					this.m_program = null;
				}

				if (this.m_scan != null)
				{
					this.m_scan.Dispose();
					this.m_scan = null;
				}

				if (this.m_reservation != null)
				{
					this.m_reservation.Dispose();
					this.m_reservation = null;
				}

				if (this.m_remoteReserve != null)
				{
					this.m_remoteReserve.Dispose();
					this.m_remoteReserve = null;
				}

				// スリープモードの場合は電源管理コントローラを削除せず生かしておく
				if (isSleepMode == false)
				{
					// Reached only when isSleepMode is false, which is the Dispose path.
					// Inactivate passes true, so the power-mode controller outlives an
					// Inactivate/Activate cycle while every other controller is rebuilt.
					if (this.m_powerMode != null)
					{
						this.m_powerMode.Dispose();
						this.m_powerMode = null;
					}
				}

				if (this.m_signalLevel != null)
				{
					this.m_signalLevel.Dispose();
					this.m_signalLevel = null;
				}

				if (this.m_extract != null)
				{
					this.m_extract.Dispose();
					this.m_extract = null;
				}

				if (this.m_detect != null)
				{
					this.m_detect.Dispose();
					this.m_detect = null;
				}

				if (this.m_thumbnail != null)
				{
					this.m_thumbnail.Dispose();
					this.m_thumbnail = null;
				}

				if (this.m_smartSpeaker != null)
				{
					this.m_smartSpeaker.Dispose();
					this.m_smartSpeaker = null;
				}
			}
		}
		#endregion

		#region IDisposable, IActivation
		/// <summary>
		/// IDisposable manager(各コントローラのインスタンス削除,SDK終了)
		/// </summary>
		public void Dispose()
		{
			// Runs only after an initialization succeeded or reported an error, and otherwise
			// returns at once. The order matters: devices first, then controllers, then the
			// optional receiver initialization, which needs SdkRoot, then SdkDispose, which nulls
			// it, and finally EventManager itself.
			AppTrace.Debug("Enter Dispose", "[M:dispose]");

			lock (LayerManager.s_syncSdk)
			{
				if (m_isInitialized == false && m_isInitializeErrorOccurred == false)
				{
					AppTrace.Debug("初期化してない", "[M:dispose]");
					return;
				}
			}

			// Leaves the inactivate gate unsignaled for good, so any Inactivate call made during
			// or after Dispose returns STATE_INACTIVATING instead of tearing down a second time.
			if (m_inactivateEvent.Reset() == false)
			{
				AppTrace.Debug("終了処理中フラグ上げ 失敗", "[M:dispose]");
			}

			DeviceManager.GetInstance().Dispose();

			// 各コントローラインスタンス削除
			DeleteController(false);

			// SDK終了前にレシーバーの初期化を行わせる場合の処理
			if (m_isNeedInitializeReceiver)
			{
				// Enabled only through the write-only isNeedInitializeReceiver property. It must
				// run here, before SdkDispose, because SdkRoot becomes null afterwards.
				SdkRoot.GetISystemControl().InitializeReceiver();
				EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.ReceiverInitialized, null));
			}

			SdkDispose();
			EventManager.GetInstance().Dispose();

			if (m_isSlave == false)
			{
				// Clearing the flag makes the next master ProcessAfterDeviceDetection skip
				// InitializeContentState. That call runs only when detection repeats while the
				// flag is still true.
				AppSettingController.IsMasterModeOperation = false;
			}

			AppTrace.Debug("Exit Dispose", "[M:dispose]");
		}

		/// <summary>
		/// アクティベーション(SDK起動,初期化)
		/// </summary>
		/// <param name="initParameter">SDK初期化パラメータ</param>
		/// <returns>0 : 成功</returns>
		/// <returns>0以外 : 失敗 -> 各APIのコード定義</returns>
		public int Activate(InitParameter initParameter)
		{
			// Returns in this order: STATE_INITIALIZE_PROHIBITION when blocked;
			// EDTV_ALREADY_INITIALIZED once detection has completed; a full Initialize when
			// Initialize was never called; ALREADY_PROCESSING while the SDK gate is closed; and
			// otherwise the result of SdkInitialize. Success only means the SDK started, because
			// m_isInitialized turns true later on DeviceDetectionComplete.
			AppTrace.Debug("Enter Activate", "[M:boot]");

			// 初期化ブロック中なら呼び出さない
			while (m_isInitializeBlock)
			{
				// The loop body returns on its first pass, so the loop behaves as a single check
				// of m_isInitializeBlock.
				AppTrace.Debug("Activate : 初期化ブロック...", "[M:boot]");
				return AppResult.STATE_INITIALIZE_PROHIBITION;
			}

			lock (LayerManager.s_syncSdk)
			{
				if (m_isInitialized)
				{
					AppTrace.Debug("Activate : 初期化済み", "[M:boot]");
					return PixResult.EDTV_ALREADY_INITIALIZED;
				}
				else if (m_isLayerManagerInitialized == false)
				{
					AppTrace.Debug("Activate : LayerManagerが初期化されていない", "[M:boot]");
					// This fallback always passes isSlave false and inProcessExtract false, so an
					// Activate made before any Initialize starts a master process that extracts
					// out of process.
					return Initialize(false, initParameter, false);
				}
			}

			// 初期化、SDK開放中の処理中は何もしない
			try
			{
				// A zero timeout polls the gate without blocking. If WaitOne throws, the error is
				// only logged and start-up goes ahead.
				if (m_eventCanNotifyEvent.WaitOne(0, false) == false)
				{
					AppTrace.Debug("Activate : 初期化中...", "[M:boot]");
					return AppResult.ALREADY_PROCESSING;
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("Activate : WaitOne 失敗: " + e.Message, "[M:boot]");
			}

			// SDK初期化
			int result = this.SdkInitialize(m_isSlave, initParameter);

			// SdkInitialize is given the stored m_isSlave, so an Activate restarts the SDK in
			// whichever role the earlier Initialize chose.
			if (result != PixResult.EDTV_SUCCESS)
			{
				return result;
			}

			AppTrace.Debug("Exit Activate", "[M:boot]");
			return PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// 終了処理(コントローラ,SDK削除)
		/// </summary>
		/// <returns>0 : 成功</returns>
		/// <returns>0以外 : 失敗 -> 各APIのコード定義</returns>
		public int Inactivate()
		{
			// Returns STATE_INACTIVATING when another teardown holds the gate, and
			// STATE_NOT_ACTIVATED before detection has completed. Otherwise it tears down devices,
			// controllers and the SDK while keeping EventManager, so that Activate can start
			// again. Exceptions are logged and the method still returns EDTV_SUCCESS.
			AppTrace.Debug("Enter Inactivate", "[M:dispose]");

			if (m_inactivateEvent.WaitOne(0, false) == false)
			{
				AppTrace.Debug("終了処理中", "[M:dispose]");
				return AppResult.STATE_INACTIVATING;
			}

			try
			{
				lock (LayerManager.s_syncSdk)
				{
					// This early return is inside the try, so the finally block still sets the
					// gate again for the next caller.
					if (m_isInitialized == false)
					{
						AppTrace.Debug("起動していない", "[M:dispose]");
						return AppResult.STATE_NOT_ACTIVATED;
					}
				}

				if (m_appSetting != null && m_isJustAfterBoot == true)
				{
					m_appSetting.CheckCurrentTime();
				}

				if ((m_reservation != null))
				{
					//予約情報を保持しておく
					this.m_nearestReservation = m_reservation.GetNearestReservation();
					// The nearest reservation must be captured before DeleteController nulls
					// m_reservation. It stays readable through NearestReservation and
					// NearestReservationStartTimeBeforeReboot while the SDK is down.
					this.NearestReservationStartTimeBeforeReboot = (this.m_nearestReservation == null) ? DateTime.MaxValue : this.m_nearestReservation.StartTime;
				}

				DeviceManager.GetInstance().Dispose();
				DeleteController(true);
				// Only the event cache is cleared here; EventManager is not disposed, so
				// LayerManager's subscription stays in place for the next Activate.
				EventManager.GetInstance().ClearCacheData();
				SdkDispose();

				if (m_isSlave == false)
				{
					AppSettingController.IsMasterModeOperation = false;
				}

				m_isJustAfterBoot = false;
			}
			catch (Exception e)
			{
				AppTrace.Error(e.ToString(), "[M:dispose]");
			}
			finally
			{
				if (m_inactivateEvent.Set() == false)
				{
					AppTrace.Debug("終了処理中フラグ下げ 失敗", "[M:dispose]");
				}
			}

			AppTrace.Debug("Exit Inactivate", "[M:dispose]");
			return PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// 予約で録画を始めたコンテンツに予約の画質と録画中を記録する (視聴中の録画は ViewRecPlayer が記録する)
		/// </summary>
		private void StoreReservationRecording(uint contentId)
		{
			// Handles a reservation-started recording: both the content's record details and the
			// reservation they point to must be found. The reservation's recording mode is then
			// copied into the content's database row, and IsRecording is marked true. The
			// StopRecord handler clears IsRecording again.
			RecordInfo record;
			ReservationInfoEx reservation;
			if (m_content != null && m_reservation != null && PixResult.IsSuccess(m_content.GetRecordDetailInfo(contentId, out record))
				&& PixResult.IsSuccess(m_reservation.GetReservationInfo(record.Metadata.ReservationId, out reservation)))
			{
				ContentController.SetDBValue(contentId, Record.RecordMode, (int)reservation.RecordMode);
				ContentController.SetDBValue(contentId, Record.IsRecording, true);
			}
		}

		/// <summary>
		/// アプリの終了が可能かどうか
		/// </summary>
		/// <param name="isexceptBackTask"></param>
		/// <returns>true  : 可能  </returns>
		/// <returns>false : 不可能</returns>
		public bool CanInactivate(bool isexceptBackTask)
		{
			// Returns true when the SDK never finished starting. Otherwise it returns false near a
			// reservation start or while a device is busy.
			lock (LayerManager.s_syncSdk)
			{
				if (this.m_isInitialized == false)
				{
					AppTrace.Debug("SDK起動してない", "[M:boot]");
					return true;
				}
			}

			if (IsTunerlessMode == true)
			{
				AppTrace.Debug("チューナーレスモードなので、予約開始5分前、15分前かどうかをチェックせずに、予約開始30秒前かどうかをチェックする。", "[M:boot]");	

				if (this.m_reservation != null)
				{
					ReservationInfoEx nearestReservation = this.m_reservation.GetNearestReservation();
					if (nearestReservation != null)
					{
						// The remaining time is negative once the start has passed, so a
						// reservation that already began also blocks exit. For example, a start 20
						// s away returns false, while one 45 s away goes on to the device check.
						TimeSpan remainingTime = nearestReservation.StartTime - DateTime.Now;
						if (remainingTime.TotalSeconds < 30)
						{
							AppTrace.Debug("30秒以内に始まる予約あり", "[M:boot]");
							return false;
						}
					}
				}
			}
			else
			{
				AppTrace.Debug("予約開始5分前、15分前かどうかをチェックする。", "[M:boot]");

				// 番組情報収集、周波数自動設定予約実行後5分は除外
				TimeSpan toutaiscanwaitTime = DateTime.Now - m_startTimeForReservation;
				// For example, a program-scan reservation event 3 minutes ago gives 3 < 5 and
				// returns false. With the MinValue default this check always passes.
				if (toutaiscanwaitTime.TotalMinutes < 5)
				{
					AppTrace.Debug("番組情報収集、周波数自動設定予約実行まで5分以内", "[M:boot]");
					return false;
				} 
				
				if (this.m_reservation != null)
				{
					ReservationInfoEx nearestReservation = this.m_reservation.GetNearestReservation();
					if (nearestReservation != null)
					{
						// The window is 15 minutes: a start 14 minutes 59 seconds away returns
						// false, and one 16 minutes away goes on to the device check.
						TimeSpan remainingTime = nearestReservation.StartTime - DateTime.Now;
						if (remainingTime.TotalMinutes < 15)
						{
							AppTrace.Debug("15分以内に始まる予約あり", "[M:boot]");
							return false;
						}
					}
				}
			}
			DeviceMode[] devieModeList;
			if (isexceptBackTask)
			{
				// バックアップ中は除外する
				devieModeList = new DeviceMode[]{
                DeviceMode.ProgramScan,
                DeviceMode.PreviewRecord,
                DeviceMode.Record,
                DeviceMode.ChannelScan,
                DeviceMode.Transcode,
                DeviceMode.FilePlay};
			}
			else
			{
				//DTV-X本体のlauncher
				devieModeList = new DeviceMode[]{
                DeviceMode.ProgramScan,
                DeviceMode.PreviewRecord,
                DeviceMode.Backup,
                DeviceMode.Record,
                DeviceMode.ChannelScan,
                DeviceMode.FileTranscode,
                DeviceMode.FileTranscodeMF,
                DeviceMode.Transcode,
                DeviceMode.FilePlay};
			}

			// When isexceptBackTask is true, the list leaves out Backup, FileTranscode and
			// FileTranscodeMF, so those activities alone do not prevent exit.
			AppTrace.Debug("デバイス状態チェック 開始: isexceptBackTask = " + isexceptBackTask, "[M:boot]");

			bool result = DeviceManager.GetInstance().CheckDeviceMode(devieModeList);

			AppTrace.Debug("デバイス状態チェック 完了: result = " + result, "[M:boot]");

			if (result == true)
			{
				AppTrace.Debug("デバイス使用中", "[M:boot]");
			}
			else
			{
				AppTrace.Debug("デバイス未使用", "[M:boot]");
			}

			// CheckDeviceMode returning true is logged as device in use, so exit is allowed only
			// when none of the listed modes is active.
			return !result;
		}

		/// <summary>
		/// 初期化(変数,SDK初期化,コントローラ初期化,etc)
		/// </summary>
		/// <param name="isSlave">
		///		true  : サブプロセス
		///		false : マスタープロセス
		/// </param>
		/// <param name="initParameter">SDK初期化パラメータ</param>
		/// <param name="inProcessExtract">
		/// <para>
		///		true		 : 録画アプリ内で番組情報抽出、サムネイル表示する
		///	</para>
		///	<para>
		///		false : 番組情報抽出、サムネイル表示用プロセスを起動する
		///		</para>
		///	</param>
		/// <returns>0 : 成功</returns>
		/// <returns>0以外 : 失敗 -> 各APIのコード定義</returns>
		public int Initialize(bool isSlave, InitParameter initParameter, bool inProcessExtract)
		{
			// Same as the four-argument overload with SDK start-up requested.
			return Initialize(isSlave, initParameter, inProcessExtract, true);
		}

		/// <summary>
		/// 初期化(SDK初期化の要否を指定する)
		/// </summary>
		/// <param name="isSlave">
		///		true  : サブプロセス
		///		false : マスタープロセス
		/// </param>
		/// <param name="initParameter">SDK初期化パラメータ</param>
		/// <param name="inProcessExtract">
		/// <para>
		///		true		 : 録画アプリ内で番組情報抽出、サムネイル表示する
		///	</para>
		///	<para>
		///		false : 番組情報抽出、サムネイル表示用プロセスを起動する
		///		</para>
		///	</param>
		/// <param name="isSdkInitializing">
		/// <para>
		///		true		 : SDKの初期化が必要
		///	</para>
		///	<para>
		///		false		 : SDKの初期化が不要
		///		</para>
		///	</param>
		/// <returns>0 : 成功</returns>
		/// <returns>0以外 : 失敗 -> 各APIのコード定義</returns>
		public int Initialize(bool isSlave, InitParameter initParameter, bool inProcessExtract, bool isSdkInitializing)
		{
			// initParameter is dereferenced for logging before any check, so callers must pass an
			// instance.
			AppTrace.Debug("Enter Initialize: isSlave = " + isSlave + ", CaptureDeviceType = " + initParameter.CaptureDeviceType
				+ ", CharacterSet = " + initParameter.CharacterSet + ", InhibitStandbyControl = " + initParameter.InhibitStandbyControl
				+ ", UseSoftAP = " + initParameter.UseSoftAP, "[M:boot]");

			if (initParameter.WifiRouterSetting != null)
			{
				AppTrace.Debug("Initialize: WifiRouterSetting.SSID = " + initParameter.WifiRouterSetting.SSID
					+ ", Type = " + initParameter.WifiRouterSetting.Type, "[M:boot]");
			}
			else
			{
				AppTrace.Debug("Initialize: WifiRouterSetting == null", "[M:boot]");
			}

			lock (LayerManager.s_syncSdk)
			{
				// The flag is set inside the same lock as the check, so of two concurrent calls
				// only one passes. Nothing in this class clears it after success, so any later
				// Initialize, even one after Dispose, returns EDTV_ALREADY_INITIALIZED.
				if (m_isInitialized == true || m_isLayerManagerInitialized == true)
				{
					AppTrace.Debug("初期化済み", "[M:boot]");
					return PixResult.EDTV_ALREADY_INITIALIZED;
				}

				m_isLayerManagerInitialized = true;
			}

			AppTrace.Initialize();
			GetInformations();

			// EventManager gets the master flag, which is the negation of isSlave. The
			// subscription that follows routes application events into
			// LayerManager_NotifyAppEvent, which reacts to them and then re-raises them to this
			// class's subscribers.
			EventManager.GetInstance().Initialize(isSlave ? false : true);
			EventManager.GetInstance().NotifyAppEvent += new EventHandler<AppEventArgs>(LayerManager_NotifyAppEvent);

			SetupProcessParameters();

			// SDK初期化
			int result = PixResult.EDTV_SUCCESS;
			if (isSdkInitializing)
			{
				result = this.SdkInitialize(isSlave, initParameter);
				if (result != PixResult.EDTV_SUCCESS)
				{
					lock (LayerManager.s_syncSdk)
					{
						// Undoes the subscription and EventManager set-up and clears the flag, so
						// a failed start leaves Initialize callable again.
						EventManager.GetInstance().NotifyAppEvent -= new EventHandler<AppEventArgs>(LayerManager_NotifyAppEvent);
						EventManager.GetInstance().Dispose();
						m_isLayerManagerInitialized = false;
					}

					AppTrace.Debug("SDK初期化失敗: result = " + result, "[M:boot]");
					return result;
				}
			}
			else
			{
				AppTrace.Debug("SDK 初期化しない", "[M:boot]");
				EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.InitializeCompleteWithoutSdk, null));
				// The property's private setter ignores the value and only raises PropertyChanged,
				// so this tells bindings to re-read HasDetectedDevice.
				this.HasDetectedDevice = false;
			}

			// SDK初期化完了処理
			lock (LayerManager.s_syncSdk)
			{
				// These are stored only after SdkInitialize returns. CreateController and
				// ProcessAfterDeviceDetection read them later, when DeviceDetectionComplete
				// arrives.
				m_isSlave = isSlave;
				m_inProcessExtract = inProcessExtract;
			}

			AppTrace.Debug("Exit Initialize", "[M:boot]");
			return PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// デバッグ用出力情報
		/// </summary>
		private void GetInformations()
		{
			// The principal policy must be set before Thread.CurrentPrincipal is read, otherwise
			// the cast to WindowsPrincipal on the next line would not hold.
			AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);					// ドメインユーザをデフォルトポリシーで検証
			WindowsPrincipal currentPrincipal = (WindowsPrincipal)Thread.CurrentPrincipal;												// 現在のSecurity.Principal.Principalオブジェクト
			StringBuilder userInfo = new StringBuilder();

			//ユーザー名（フルパス）
			userInfo.Append("ユーザー名：");
			userInfo.Append(currentPrincipal.Identity.Name);
			AppTrace.Debug(userInfo.ToString(), "[M:Info]");

			//Administrators権限の有無
			userInfo = new StringBuilder();
			userInfo.Append("Administrators権限の有無：");
			userInfo.Append(currentPrincipal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator));
			AppTrace.Debug(userInfo.ToString(), "[M:Info]");

			//Users権限の有無
			userInfo = new StringBuilder();
			userInfo.Append("Users権限の有無：");
			userInfo.Append(currentPrincipal.IsInRole(System.Security.Principal.WindowsBuiltInRole.User));
			AppTrace.Debug(userInfo.ToString(), "[M:Info]");

			userInfo = new StringBuilder();
			userInfo.Append("アプリケーションバージョン：");
			userInfo.Append(ConfigManager.GetAppVersion());
			AppTrace.Debug(userInfo.ToString(), "[M:Info]");

			userInfo = new StringBuilder();
			userInfo.Append("アプリケーションモジュールバージョン：");
			userInfo.Append(ConfigManager.AppModuleFolder);
			AppTrace.Debug(userInfo.ToString(), "[M:Info]");

			userInfo = new StringBuilder();
			userInfo.Append("SVN バージョン：");
			userInfo.Append(SvnInfo.WC_REVISION);
			AppTrace.Debug(userInfo.ToString(), "[M:Info]");

			userInfo = new StringBuilder();
			userInfo.Append("PxDTVSDK バージョン：");
			userInfo.Append(ConfigManager.SDKVersion);
			AppTrace.Debug(userInfo.ToString(), "[M:Info]");

			userInfo = new StringBuilder();
			userInfo.Append("仕向け先：");
			// Only the listed destinations append a label; any other value leaves the line as just
			// the heading.
			switch (AppConfig.AppDestination)
			{
				case AppDestination.Pelvitia: userInfo.Append("PELVITIA"); break;
				case AppDestination.Retail: userInfo.Append("リテール"); break;
				case AppDestination.HP: userInfo.Append("HP"); break;
				case AppDestination.VELROMEX: userInfo.Append("VELROMEX"); break;
				case AppDestination.SOLVIMEX: userInfo.Append("SOLVIMEX"); break;
				default: break;
			}
			AppTrace.Debug(userInfo.ToString(), "[M:Info]");

			userInfo = new StringBuilder();
			userInfo.Append("OSバージョン：");
			userInfo.Append(Environment.OSVersion);
			AppTrace.Debug(userInfo.ToString(), "[M:Info]");
		}

		/// <summary>
		/// プロセスのシャットダウンパラメータを設定する
		/// </summary>
		private void SetupProcessParameters()
		{
			// Calls the Win32 SetProcessShutdownParameters through WinApi with the level shown and
			// no flags, which sets where this process falls in the order the system shuts
			// processes down.
			WinApi.SetProcessShutdownParameters(0x300,  // シャットダウン優先度
				0);                                     // フラグなし
		}
		#endregion

		#region SDKinitialization and activation method
		/// <summary>
		/// DigitalTV SDKの初期化処理
		/// </summary>
		/// <param name="isSlave">
		///		true  : サブプロセス
		///		false : マスタープロセス
		///	</param>
		/// <param name="initParameter">SDK初期化パラメータ</param>
		/// <returns>0 : 成功</returns>
		/// <returns>0以外 : 失敗 -> 各APIのコード定義</returns>
		private int SdkInitialize(bool isSlave, InitParameter initParameter)
		{
			// Starts the main SDK and then the editor SDK under s_syncSdk. On any failure it
			// reopens the notify gate and returns the code. On success the gate stays closed until
			// OnDeviceDetectionComplete finishes, and this method does not wait for that.
			AppTrace.Debug("Enter SdkInitialize", "[M:boot]");

			if (m_isInitializeBlock)
			{
				AppTrace.Debug("SdkInitialize : 初期化ブロック", "[M:boot]");
				return AppResult.STATE_INITIALIZE_PROHIBITION;
			}

			// Called before SdkRoot.Initialize, so the environment it prepares is in place while
			// the SDK starts.
			ConfigManager.SetEnvVarForHybridcast();

			lock (LayerManager.s_syncSdk)
			{
				AppTrace.Debug("SdkInitialize : SDK起動: スレッドID = " + Thread.CurrentThread.ManagedThreadId, "[M:boot]");

				if (m_eventCanNotifyEvent.Reset() == false)
				{
					AppTrace.Error("SdkInitialize : イベントブロック 失敗", "[M:boot]");
				}

				// These per-attempt flags are reset for each start, so a tunerless or error state
				// from an earlier run does not carry over into the new one.
				m_isInitializing = true;
				IsTunerlessMode = false;
				m_isInitializeErrorOccurred = false;
				m_isDetectBadGroupTable = false;
				m_isUseSoftAP = initParameter.UseSoftAP;

				int result = PixResult.EDTV_SUCCESS;
				// Decided in priority order: no foreground recording gives AvoidRecord; otherwise
				// UseImsdkForTranscodeRecord selects that alternative; anything else gives
				// Fallback. The choice is also written into the caller's initParameter object.
				if (!AppConfig.CanRecordForeground)
				{
					this.TranscoderAlternative = TranscoderAlternative.AvoidRecord;
				}
				else if (AppConfig.UseImsdkForTranscodeRecord)
				{
					this.TranscoderAlternative = TranscoderAlternative.IntelMediaSdk;
				}
				else
				{
					this.TranscoderAlternative = TranscoderAlternative.Fallback;
				}

				initParameter.TranscoderAlternative = TranscoderAlternative;

				try
				{
					// EventManager.EventHandler is passed to the SDK as its callback, so SDK
					// events follow the same route as the application events this class posts.
					m_sdkRoot = SdkRoot.Initialize(EventManager.GetInstance().EventHandler,
						isSlave, initParameter);
				}
				catch (ArgumentNullException ex)
				{
					AppTrace.Debug("SdkInitialize : Error SdkInitialize: " + ex.Message, "[M:boot]");
					result = PixResult.EDTV_ERR_ARGUMENT;
				}
				catch (ArgumentOutOfRangeException ex)
				{
					AppTrace.Debug("SdkInitialize : Error SdkInitialize: " + ex.Message, "[M:boot]");
					result = PixResult.EDTV_ERR_INVALID_ARGUMENT;
				}
				catch (InvalidOperationException ex)
				{
					AppTrace.Debug("Error SdkInitialize: " + ex.Message, "[M:boot]");
					// Failures are told apart by exact message text. Any other
					// InvalidOperationException message, including a reworded one, maps to 4.
					if (ex.Message == "Only one object can be instantiated." 
					 || ex.Message == "Master object already exists.")
					{
						result = PixResult.EDTV_ALREADY_INITIALIZED;
					}
					else if (ex.Message == "Initialization Failed.")
					{
						result = PixResult.EDTV_ERR_INITIALIZE;
					}
					else
					{
						result = 4;
					}
				}

				// On this path m_isInitializing remains true until the next attempt resets it.
				if (PixResult.IsSuccess(result) == false)
				{
					AppTrace.Error("SdkInitialize : 初期化に失敗したのでイベントブロック解放", "[M:boot]");
					m_eventCanNotifyEvent.Set();
					return result;
				}

				// Called while s_syncSdk is held; Monitor locks are re-entrant, so
				// EditorSdkInitialize can take the same lock again. If the editor SDK fails, the
				// main SDK is disposed so that both roots are either present or absent.
				result = this.EditorSdkInitialize();
				if (PixResult.IsSuccess(result) == false)
				{
					AppTrace.Debug("SdkInitialize : 編集SDK初期化失敗: result = " + result, "[M:boot]");
					m_sdkRoot.Dispose();
					m_sdkRoot = null;
					m_isInitializing = false;
					m_eventCanNotifyEvent.Set();
					return result;
				}
			}

			return PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// DigitalTV SDK起動解放処理
		/// </summary>
		public void SdkDispose()
		{
			// The gate stays closed while the roots are disposed, with the editor SDK first. The
			// SdkDisposed event carries one bool, which is true if initialization reported an
			// error or a bad group table was found. If the SDK is already gone, only
			// m_isInitialized is cleared and no event is posted.
			AppTrace.Debug("Enter SdkDispose", "[M:Dispose]");

			if (m_sdkRoot != null)
			{
				AppTrace.Debug("SdkDispose : SDK終了_スレッドID = " + Thread.CurrentThread.ManagedThreadId, "[M:Dispose]");

				if (m_eventCanNotifyEvent.Reset() == false)
				{
					AppTrace.Error("SdkDispose : イベントブロック 失敗", "[M:Dispose]");
				}

				lock (LayerManager.s_syncSdk)
				{
					this.EditorSdkDispose();
					m_sdkRoot.Dispose();
					m_sdkRoot = null;
					m_isInitialized = false;
				}

				if (m_eventCanNotifyEvent.Set() == false)
				{
					AppTrace.Error("SdkDispose : イベントブロック解除 失敗", "[M:boot]");
				}

				EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.SdkDisposed, new ReadOnlyCollection<object>(new object[] { m_isInitializeErrorOccurred || m_isDetectBadGroupTable })));
			}
			else
			{
				AppTrace.Debug("SdkDispose : すでにSDKDispose済み", "[M:Dispose]");
				lock (LayerManager.s_syncSdk)
				{
					m_isInitialized = false;
				}
			}

			AppTrace.Debug("Exit SdkDispose", "[M:Dispose]");
		}

		/// <summary>
		/// 編集SDKの初期化処理
		/// </summary>
		private int EditorSdkInitialize()
		{
			// Unlike SdkInitialize, there is no ArgumentOutOfRangeException branch and no
			// master-exists message case; any other InvalidOperationException message returns 4,
			// and any other exception type propagates.
			lock (LayerManager.s_syncSdk)
			{
				AppTrace.Debug("編集SDK起動: スレッドID = " + Thread.CurrentThread.ManagedThreadId, "[M:boot]");

				try
				{
					m_editorRoot = global::Ixtevik.DigitalTV.EditorRoot.Initialize(
						EventManager.GetInstance().EventHandler);
				}
				catch (ArgumentNullException ex)
				{
					AppTrace.Debug("Error EditorSdkInitialize: " + ex.Message, "[M:boot]");
					return PixResult.EDTV_ERR_ARGUMENT;
				}
				catch (InvalidOperationException ex)
				{
					AppTrace.Debug("Error EditorSdkInitialize: " + ex.Message, "[M:boot]");
					if (ex.Message == "Only one object can be instantiated.")
					{
						return PixResult.EDTV_ALREADY_INITIALIZED;
					}
					else if (ex.Message == "Initialization Failed.")
					{
						return PixResult.EDTV_ERR_INITIALIZE;
					}
					else
					{
						return 4;
					}
				}
			}

			return PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// 編集SDKのアプリケーション終了処理
		/// </summary>
		private void EditorSdkDispose()
		{
			if (m_editorRoot != null)
			{
				AppTrace.Debug("編集SDK終了: スレッドID = " + Thread.CurrentThread.ManagedThreadId, "[M:]");

				lock (LayerManager.s_syncSdk)
				{
					// Re-enters s_syncSdk when called from SdkDispose, which already holds it.
					m_editorRoot.Dispose();
					m_editorRoot = null;
				}
			}
		}
		#endregion

		#region Initial setting method
		/// <summary>
		/// Master start-up with in-process extraction and the restricted tool parameters, in which
		/// EPG and reservation functions are limited.
		/// </summary>
		public int InitializeForRecordMangerTool()
		{
			InitParameter initParameter = GetInitParameterForRecordManageTool();
			return this.Initialize(false, initParameter, true);
		}

		public int ActivateForRecordMangerTool()
		{
			InitParameter initParameter = GetInitParameterForRecordManageTool();
			return this.Activate(initParameter);
		}

		/// <summary>
		/// DTV-SD移行の起動要求を通知する
		/// </summary>
		public void StartupDtvSdMove()
		{
			// Only posts the request event; whatever launches the migration is a subscriber.
			EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.RequestBootDtvSdMove, null));
		}
		#endregion Initial setting method

		#region Event Notification
		/// <summary>
		/// ApplicationEvent 通知
		/// </summary>
		public event EventHandler<AppEventArgs> NotifyAppEvent;


		/// <summary>
		/// Central handler for everything EventManager raises. It first updates this class's state
		/// for the cases below and then re-raises every event, changed only for PlayRateChanged, to
		/// NotifyAppEvent subscribers, so they see flags such as m_isInitialized already updated.
		/// </summary>
		private void LayerManager_NotifyAppEvent(object sender, AppEventArgs e)
		{
			switch (e.AppEvent)
			{
				case AppEvent.DeviceDetectionComplete:
					// Clearing the flag first lets later DeviceDetected and DeviceRemoved events
					// edit the list that ProcessAfterDeviceDetection is about to rebuild.
					m_deviceSearching = false;
					OnDeviceDetectionComplete(sender, e);
					break;
				case AppEvent.BoardPowerStatusError:
					AppTrace.Debug("AppEvent.BoardPowerStatusError ハンドル", "[M:EventHandler");
					this.IsBoardPowerStatusError = true;
					break;
				case AppEvent.StartUpForReservation:
					//	録画画面から起動する場合もある。
					lock (LayerManager.s_syncSdk)
					{
						if (m_isInitialized == false)
						{
							AppTrace.Debug("reservation.exeから起動した", "[M:]");
						}

						if (m_timerFinishSDK == null)
						{
							// A one-shot timer: the period of -1 ms disables repeats. Each
							// StartUpForReservation event pushes the RequestFinishSDK callback 6
							// minutes further out.
							m_timerFinishSDK = new Timer(new TimerCallback(RequestFinishSDK));
						}

						m_timerFinishSDK.Change(new TimeSpan(0, 6, 0), new TimeSpan(0, 0, 0, 0, -1));

						//	予約２重時の処理
						if (m_reservation != null)
						{
							ReservationInfoEx info = m_reservation.GetNearestReservation();
							if (info != null)
							{
								int currentReceiverTimeResult = 0;

								//受信機の時刻
								DateTime currentReceiverTime = DateTime.Now;
								// Falls back to the PC clock when the app-setting controller is
								// missing. If GetReceiverCurrentTime fails, the value it wrote to
								// the out parameter is still used.
								if (this.m_appSetting != null)
								{
									currentReceiverTimeResult = m_appSetting.GetReceiverCurrentTime(out currentReceiverTime);
									if (PixResult.IsSuccess(currentReceiverTimeResult) == false)
									{
										AppTrace.Debug("AppEvent.StartUpForReservation : GetReceiverCurrentTime_Error = " + currentReceiverTimeResult, "[M:Reservation]");
									}
								}
								else
								{
									AppTrace.Debug("AppEvent.StartUpForReservation : LayerManager.GetInstance().IAppSetting = null", "[M:Reservation]");
								}

								//予約開始 - 受信機の時刻
								TimeSpan remainingTime = info.StartTime - currentReceiverTime;
								// The duplicate check runs only between 270 and 330 seconds before
								// the start. For example, a start at 10:05:00 with a receiver time
								// of 10:00:10 gives 290 s, which triggers the check, while
								// 10:00:40 gives 260 s, which skips it.
								AppTrace.Debug("AppEvent.StartUpForReservation : remainingTime = " + (int)remainingTime.TotalSeconds + "[s] , info.StartTime = " + info.StartTime.ToLongTimeString() + ", currentReceiverTime = " + currentReceiverTime.ToLongTimeString(), "[M:Reservation]");

								//270 < 予約開始 - 受信機の時刻 < 330
								if (remainingTime.TotalSeconds > 270 && remainingTime.TotalSeconds < 330)
								{
									//予約が複数実行されていないかをチェックし、
									//複数実行されていたら、予約を消す
									m_reservation.CheckDuplicatedReservation(info.ReservationId);
								}

								// The follow-up duplicate timer is armed for the nearest
								// reservation whether or not the window above matched.
								m_reservation.SetTimerForCheckDuplication(info.ReservationId);
							}
						}
					}
					break;

				case AppEvent.StartUpForReservationProgramScan:
				case AppEvent.StartUpForReservationFrequencyAutoTuning:
					// This timestamp holds off exit in CanInactivate for five minutes.
					m_startTimeForReservation = DateTime.Now;
					break;

				case AppEvent.ReservationAdd:
				case AppEvent.ReservationUpdate:
				case AppEvent.ReservationDeleted:
				case AppEvent.ReservationsDeleted:
					// Any change to the reservation set re-arms the away-mode timer.
					EventManager.GetInstance().SetTimerForAwayMode();
					break;

				case AppEvent.StartRecord:
					AppTrace.Debug("LayerManager StartRecordイベント", "[M:event]");
					// The content id is in slot 2 of StartRecord's arguments, while StopRecord
					// below reads it from slot 1.
					StoreReservationRecording((uint)e.Args[2]);
					break;

				case AppEvent.PlayRateChanged:
					// The SDK tells the device and its own rate; the view models take the content,
					// the device and the model's PlayRateType, which the file player holds.
					FilePlayer filePlayer = DeviceManager.GetInstance().GetPlayer((uint)e.Args[0]) as FilePlayer;
					// When the device's player is not a FilePlayer, the event is forwarded with
					// the SDK's original arguments.
					if (filePlayer != null)
					{
						uint contentId, position, duration;
						filePlayer.GetPlaytimeInfo(out contentId, out position, out duration);
						e = new AppEventArgs(AppEvent.PlayRateChanged, new ReadOnlyCollection<object>(new object[] { contentId, e.Args[0], filePlayer.PlayRate }));
					}
					break;

				case AppEvent.StopRecord:
					AppTrace.Debug("LayerManager StopRecordイベント", "[M:event]");
					ContentController.SetDBValue((uint)e.Args[1], Record.IsRecording, false);
					break;

				case AppEvent.PrepareReservation:
					AppTrace.Debug("LayerManager PrepareReservationイベント", "[M:event]");
					break;

				case AppEvent.DeviceDetectionStart:
					// While this flag is set, the DeviceDetected and DeviceRemoved handlers leave
					// AttachedDeviceInfoList alone.
					m_deviceSearching = true;
					break;

				case AppEvent.DeviceDetected:
					OnDeviceDetected(sender, e);
					break;

				case AppEvent.DeviceRemoved:
					OnDeviceRemoved(sender, e);
					break;

				case AppEvent.EditorUpdatedDB:
					AppTrace.Debug("LayerManager EditorUpdatedDBイベント", "[M:event]");
					break;

				case AppEvent.AddRunRegistry:
					AppTrace.Debug("LayerManager AddRunRegistryイベント", "[Model][event]");
					break;

				case AppEvent.DeleteRunRegistry:
					AppTrace.Debug("LayerManager DeleteRunRegistryイベント", "[Model][event]");
					break;

				default:
					break;
			}

			if (this.NotifyAppEvent != null)
			{
				this.NotifyAppEvent(sender, e);
			}
		}

		/// <summary>
		/// Runs on a timer thread. The timer is disposed and nulled under the lock, so the next
		/// StartUpForReservation creates a new one; the finish request is then posted outside the
		/// lock.
		/// </summary>
		private void RequestFinishSDK(Object obj)
		{
			AppTrace.Debug("Enter RequestFinishSDK", "[M:boot]");

			lock (LayerManager.s_syncSdk)
			{
				if (m_timerFinishSDK != null)
				{
					m_timerFinishSDK.Change(-1, -1);
					m_timerFinishSDK.Dispose();
					m_timerFinishSDK = null;
				}
			}
			AppEventArgs appEvent = new AppEventArgs(AppEvent.RequestFinishSDK, null);
			EventManager.GetInstance().EventHandler(this, appEvent);

			AppTrace.Debug("Exit RequestFinishSDK", "[M:boot]");
		}

		#endregion

		#region Event Process
		
		public bool IsSdkInitialized
		{
			// Read without s_syncSdk, so it is a snapshot that can change right after the call.
			get { return m_isInitialized; }
		}

		public bool IsLayerManagerInitialized
		{
			get { return m_isLayerManagerInitialized; }
		}

		public bool IsSdkInitializing
		{
			get { return m_isInitializing; }
		}

		public bool isNeedInitializeReceiver
		{
			// Write-only; Dispose reads the flag to decide whether the receiver is initialized
			// before the SDK shuts down.
			set { this.m_isNeedInitializeReceiver = value; }
		}

		private bool m_isInitializeErrorOccurred = false;
		private bool m_isNeedInitializeReceiver = false;
		private bool m_isSlave = false;

		/// <summary>
		/// 初期化完了通知処理
		/// </summary>
		/// <param name="sender">
		///		送信元シーケンス
		/// </param>
		/// <param name="e">
		///		初期化完了メッセージ
		/// </param>
		private void OnDeviceDetectionComplete(object sender, AppEventArgs e)
		{
			// On success it marks the SDK initialized and queues a background task that logs the
			// driver version, re-arms away mode, sets transcode presets in the master, and checks
			// virtual memory. It then opens the notify gate, synthesizes a tuner-detached state
			// for wireless tuners, and posts InitializeComplete, possibly before the background
			// task has finished.
			AppTrace.Debug("Enter OnDeviceDetectionComplete", "[M:DeviceDetecition]");

			int controllerErrorCode = this.ProcessAfterDeviceDetection();
			if (PixResult.IsSuccess(controllerErrorCode) == true)
			{
				lock (LayerManager.s_syncSdk)
				{
					m_isInitializing = false;
					m_isInitialized = true;
				}
				ThreadPool.QueueUserWorkItem(_ =>
				{
					StringBuilder userInfo = new StringBuilder();

					//Driverバージョン
					userInfo.Append("ドライババージョン：");
					userInfo.Append(ConfigManager.GetDriverVersion());
					AppTrace.Debug(userInfo.ToString(), "[M:Info]");

					EventManager.GetInstance().SetTimerForAwayMode();
					if (m_isSlave == false)
					{
						this.SetTranscodeParam();
					}

					bool result = EventManager.GetInstance().CheckVirtualMemory();
					if (result == false)
					{
						lock (LayerManager.s_syncSdk)
						{
							AppTrace.Debug("OnDeviceDetectionComplete : メモリ不足のため30秒後に再起動要求", "[M:DeviceDetecition]");
							if (m_timerRequestAppShutdownForLowMemoryEvent == null)
							{
								// A low-memory result starts a 30000 ms one-shot countdown to a
								// shutdown request; if the timer already exists, the countdown
								// restarts.
								m_timerRequestAppShutdownForLowMemoryEvent = new Timer(new TimerCallback(SendRequestAppShutdownforLowMemoryEvent), null, REQUEST_APPSHUTDOWN_FORLOWMEMORY_WAITTIME, -1);
							}
							else
							{
								m_timerRequestAppShutdownForLowMemoryEvent.Change(REQUEST_APPSHUTDOWN_FORLOWMEMORY_WAITTIME, -1);
							}
						}
					}
				});

				if (m_eventCanNotifyEvent.Set() == false)
				{
					AppTrace.Error("OnDeviceDetectionComplete : イベントブロック解除 失敗", "[M:DeviceDetecition]");
				}

				// ワイヤレスチューナーの場合、チューナ切断イベントを擬似的に通知する
				if (AppConfig.IsWirelessTuner)
				{
					// Runs only for wireless tuners, after the gate is open.
					// NotifyTunerDetachedEvent may switch on tunerless mode, which
					// SetNotifyStartUpForReservationEventTimer requires.
					NotifyTunerDetachedEvent();
					SetNotifyStartUpForReservationEventTimer();
				}
				
				AppTrace.Debug("OnDeviceDetectionComplete : 初期化完了イベント通知", "[M:DeviceDetecition]");
				EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.InitializeComplete, null));
			}
			else
			{
				string errorNumber = "";

				switch (controllerErrorCode)
				{
					case AppResult.NO_BOARD:
						// After a 100 ms wait, a board power error that was already reported makes
						// IsSdkInitialized true even though ProcessAfterDeviceDetection returned
						// before any controller was built.
						Thread.Sleep(100);
						lock (LayerManager.s_syncSdk)
						{
							AppTrace.Debug("OnDeviceDetectionComplete : PixResult.NO_BOARD , m_isBoardPowerStatusError = "
								+ m_isBoardPowerStatusError, "[M:DeviceDetecition]");

							if (m_isBoardPowerStatusError)
							{
								m_isInitialized = true;
							}
						}
						errorNumber = "MSG01_14";
						break;

					case AppResult.BOARD_MAXOVER:
						errorNumber = "MSG01_19";	
						break;

					case AppResult.STATE_BAD_GROUP_TABLE_NUM_INVALID:
						errorNumber = "MSG01_27";
						break;

					// A result of 56 and any code not listed share the default message id.
					case 56:
					default:
						errorNumber = "MSG01_01";
						break;
				}

				lock (LayerManager.s_syncSdk)
				{
					m_isInitializing = false;
					// m_isInitializeErrorOccurred lets Dispose run a full teardown and sets the
					// SdkDisposed flag. The notify gate is not set on this path, so Activate
					// returns ALREADY_PROCESSING until SdkDispose opens it again.
					m_isInitializeErrorOccurred = true;
				}

				AppTrace.Debug("Exit OnDeviceDetectionComplete : InitializeError = " + controllerErrorCode, "[M:DeviceDetecition]");

				ReadOnlyCollection<object> args = new ReadOnlyCollection<object>(new object[] { errorNumber });
				EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.InitializeError, args));
				return;
			}

			AppTrace.Debug("Exit OnDeviceDetectionComplete", "[M:DeviceDetecition]");
		}

		/// <summary>
		/// Sends the shutdown request first, then stops and releases its own timer under the lock,
		/// so a later low-memory result creates a new one.
		/// </summary>
		private void SendRequestAppShutdownforLowMemoryEvent(Object state)
		{
			AppTrace.Debug("Enter SendRequestAppShutdownforLowMemoryEvent", "[M:DeviceDetecition]");
			EventManager.GetInstance().SendRequestAppShutdownforLowMemoryEvent();

			lock (LayerManager.s_syncSdk)
			{
				if (m_timerRequestAppShutdownForLowMemoryEvent != null)
				{
					m_timerRequestAppShutdownForLowMemoryEvent.Change(-1, -1);
					m_timerRequestAppShutdownForLowMemoryEvent.Dispose();
					m_timerRequestAppShutdownForLowMemoryEvent = null;
				}
			}
			AppTrace.Debug("Exit SendRequestAppShutdownforLowMemoryEvent", "[M:DeviceDetecition]");
		}

		/// <summary>
		/// トランスコード画質パラメータを設定する。
		/// </summary>
		private void SetTranscodeParam()
		{
			// Set 1 is applied before set 2. A failure on the first does not stop the second.
			this.SetTranscodeParam(PRESET_TRANSCODE_PARAM_INDEX_HL, PRESET_TRANSCODE_PARAM_HL);
			this.SetTranscodeParam(PRESET_TRANSCODE_PARAM_INDEX_HE, PRESET_TRANSCODE_PARAM_HE);
		}

		/// <summary>
		/// Parses the preset, hands it to the SDK through the app-setting controller, then reads
		/// the same index back only to log what the SDK stored. A parse, set or read-back failure,
		/// or a missing controller, logs and returns without retrying.
		/// </summary>
		private void SetTranscodeParam(uint index, string xmlString)
		{
			//トランスコード画質パラメータ取得
			AppTrace.Debug("Enter SetTranscodeParam: index = " + index.ToString("d"), "[M:boot]");

			XmlDocument xmlDoc = new XmlDocument();
			try
			{
				xmlDoc.LoadXml(xmlString);
			}
			catch (XmlException e)
			{
				AppTrace.Error("SetTranscodeParam XmlException: " + e.Message, "[M:boot]");
				return;
			}

			string beforeSetxml = xmlDoc.OuterXml;
			AppTrace.Debug("SetTranscodeParam: xml before setting to SDK = " + beforeSetxml, "[M:boot]");

			//トランスコード画質パラメータ設定
			if (this.m_appSetting != null)
			{
				int errSetTranscodeParameter = this.m_appSetting.SetTranscodeParameter(index, xmlDoc);
				if (PixResult.IsSuccess(errSetTranscodeParameter) == false)
				{
					AppTrace.Error("SetTranscodeParam: errSetTranscodeParameter = " + errSetTranscodeParameter, "[M:boot]");
					return;
				}
				else
				{
					XmlDocument afterSetXmlDoc = null;
					int errGetTranscodeParameter = this.m_appSetting.GetTranscodeParameter(index, out afterSetXmlDoc);
					if (PixResult.IsSuccess(errGetTranscodeParameter) == false)
					{
						AppTrace.Error("SetTranscodeParam: errGetTranscodeParameter = " + errGetTranscodeParameter, "[M:boot]");
						return;
					}

					string afterSetxml = afterSetXmlDoc.OuterXml;
					AppTrace.Debug("SetTranscodeParam: xml after setting to SDK = " + afterSetxml, "[M:boot]");
				}
			}
			else
			{
				AppTrace.Error("this.m_appSetting == null", "[M:boot]");
				return;
			}

			AppTrace.Debug("Exit SetTranscodeParam", "[M:boot]");
		}

		/// <summary>
		/// 初回設定が完了していないかをDBから取得する
		/// </summary>
		/// <returns>true : 未完了(取得失敗時も含む)</returns>
		private bool GetIsFirstSettingNotFinished()
		{
			// Reads the flag from row 0 of the view-model settings table and negates it. For
			// example, a stored true returns false; a failed read counts as not finished and
			// returns true.
			bool isFirstSettingNotFinished;
			object[] values = new object[1];

			AppTrace.Debug("初回設定フラグをDBから取得", "[M:boot]");
			int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.FinishFirstSetting, ref values);
			if (PixResult.IsSuccess(result))
			{
				isFirstSettingNotFinished = !(bool)values[0];
			}
			else
			{
				AppTrace.Debug("初回設定フラグをDBから取得失敗", "[M:boot]");
				isFirstSettingNotFinished = true;
			}
			return isFirstSettingNotFinished;
		}
		#endregion Event Process

		#region DeviceDetected, DeviceRemoved, BadGroupTable Process

		private System.Threading.Timer m_timerFinishSDK;
		private System.Threading.Timer m_timerNotifyStartUpForReservationEvent;
		private System.Threading.Timer m_timerRequestAppShutdownForLowMemoryEvent;

		// BadGroupTableNumber異常が起きたことを通知するメッセージを表示したかどうか
		private bool m_isBadGroupTableNumErrorMsgShown = false;
		// BadGroupTableNumber異常の場合にメッセージを表示して終了するかどうか
		private bool m_exitAppBadGroupTable = false;
		// ボードの電源が入っていない状態の発生
		private bool m_isBoardPowerStatusError = false;
		// IsSupportBS の結果を取得済みかどうか
		private bool m_isSupportBSWasCalled = false;

		/// <summary>
		/// 30000 ms, the 30 seconds named in the low-memory log message.
		/// </summary>
		private int REQUEST_APPSHUTDOWN_FORLOWMEMORY_WAITTIME = 30000;

		private bool m_deviceSearching = false;

		/// <summary>
		/// SDK初期化時にBadGroupTableNumberのチェックを行うかフラグ
		/// </summary>
		private bool m_doBadGroupTableNumCheck = true;
		private bool m_isSupportBS = false;

		//BadGroupTableNumberの不具合が起きる可能性のあるボードが検出されたか
		private bool m_isDetectBadGroupTable = false;

		public bool IsBadGroupTableNumErrorMsgShown
		{
			// Set after the first BadGroupTableNumberError event is posted, so detection runs
			// later in this process do not post it again.
			get { return m_isBadGroupTableNumErrorMsgShown; }
			set { m_isBadGroupTableNumErrorMsgShown = value; }
		}

		/// <summary>
		/// SDK初期化時にBadGroupTableNumberのチェックを行うかセット
		/// </summary>
		public bool DoBadGroupTableNumCheck
		{
			set { m_doBadGroupTableNumCheck = value; }
		}

		public bool ExitAppBadGroupTable
		{
			get { return m_exitAppBadGroupTable; }
		}

		public bool IsBoardPowerStatusError
		{
			get
			{
				lock (LayerManager.s_syncSdk)
				{
					return m_isBoardPowerStatusError;
				}
			}
			set
			{
				lock (LayerManager.s_syncSdk)
				{
					m_isBoardPowerStatusError = value;
				}
			}
		}

		public CaptionParameter DefaultSubtitle
		{
			get;
			set;
		}

		public CaptionParameter DefaultTextsuper
		{
			get;
			set;
		}

		public int MaxBoardCount
		{
			get
			{
				// For example, two distinct boards on Retail pass, while two on any other
				// destination make a master's detection fail with BOARD_MAXOVER.
				return (AppConfig.AppDestination == AppDestination.Retail) ? 2 : 1;
			}
		}

		/// <summary>
		/// Replaced wholesale by ProcessAfterDeviceDetection and edited in place by the detected
		/// and removed handlers. It is null until the first successful detection and is guarded by
		/// s_syncAttachedDeviceInfoList.
		/// </summary>
		public IList<DeviceInfo> AttachedDeviceInfoList
		{
			get;
			private set;
		}

		/// <summary>
		/// The lock that orders SDK start-up, teardown and controller changes. It is public, so
		/// code outside the class can take the same lock.
		/// </summary>
		public static readonly object s_syncSdk = new object();

		private static readonly object s_syncAttachedDeviceInfoList = new object();

		public bool IsMultiBoards
		{
			get
			{
				bool isMultipleBoard = false;

				lock (s_syncAttachedDeviceInfoList)
				{
					if (this.AttachedDeviceInfoList != null)
					{
						// For example, two distinct boards give true, while one board or a null
						// list gives false.
						isMultipleBoard = this.AttachedDeviceInfoList.Count > 1;
					}
				}
				return isMultipleBoard;
			}
		}

		public bool HasSeleneDevice
		{
			get
			{
                bool hasSeleneDevice = false;

                lock (s_syncAttachedDeviceInfoList)
                {
                    try
                    {
                        if (this.AttachedDeviceInfoList != null)
                        {
                            // Enumerable.First throws when no device matches. The catch then logs
                            // it and the result stays false, so an empty match and a missing list
                            // both report false.
                            hasSeleneDevice = (this.AttachedDeviceInfoList.First(d => d.CaptureDeviceType == CaptureDeviceType.Simple && d.IsDetected == true)) != null;
                        }
                    }
                    catch (Exception e)
                    {
                        AppTrace.Debug("HasSeleneDevice, Exception:" + e.ToString(), "[M:boot]");
                    }
                }
				return hasSeleneDevice;
			}
		}

		/// <summary>
		/// デバイスの検出状態を取得する。
		/// </summary>
		public bool HasDetectedDevice
		{
			// True when at least one device is in the list and false when the list is empty or
			// null.
			get
			{
				bool hasDeviceInfo = false;

				lock (LayerManager.s_syncAttachedDeviceInfoList)
				{
					if (this.AttachedDeviceInfoList != null)
					{
						hasDeviceInfo = (this.AttachedDeviceInfoList.Count > 0);
					}
				}
				return hasDeviceInfo;
			}

			// The assigned value is ignored. Any assignment raises PropertyChanged so bindings
			// re-read the getter, which means the expressions assigned elsewhere only decide when
			// the event fires.
			private set
			{
				this.OnPropertyChanged("HasDetectedDevice");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The Conditional attribute removes calls to this method from non-DEBUG builds.
		/// ThrowOnInvalidPropertyName's private setter is not called in this class, so an invalid
		/// name only throws if a subclass overrides that getter.
		/// </summary>
		[Conditional("DEBUG")]
		[System.Diagnostics.DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			// Verify that the property name matches a real,
			// public, instance property on this object.
			if (TypeDescriptor.GetProperties(this)[propertyName] == null)
			{
				string msg = "Invalid property name: " + propertyName;

				if (this.ThrowOnInvalidPropertyName)
				{
					throw new Exception(msg);
				}
			}
		}

		protected virtual bool ThrowOnInvalidPropertyName
		{
			get;
			private set;
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate first means a subscriber removed between the null check and the
			// call cannot cause a null invocation.
			var handler = this.PropertyChanged;
			if (handler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}

		#region BadGroupTable process

		public int ClearBadGroupTable(uint deviceId)
		{
			return DeviceManager.GetInstance().ClearBadGroupTable(deviceId);
		}
		#endregion BadGroupTable process

		#region Device process

		/// <summary>
		/// CASの取り外し確認に関わる付属品が推奨品かどうかを確認する。
		/// </summary>
		/// <param name="deviceId">デバイスID</param>
		/// <param name="canDetectCasRemoval">推奨品であることを示す値</param>
		/// <returns>0 : 成功</returns>
		/// <returns>0以外 : 失敗 -> 各APIのコード定義</returns>
		/// <remarks>canDetectCasRemoval のみで判定を行うのではなく、APIの戻り値で判定するようにすること</remarks>
		public int CheckCanDetectCasRemoval(uint deviceId, out bool canDetectCasRemoval)
		{
			return DeviceManager.GetInstance().CheckCanDetectCasRemoval(deviceId, out canDetectCasRemoval);
		}

		private void OnDeviceDetected(object sender, AppEventArgs e)
		{
			// Args[0] is the device id. Nothing is done without it.
			if (e == null || e.Args.Count == 0)
			{
				//引数がない場合はなにもしない
				return;
			}
			uint deviceId = (uint)e.Args[0];
			AppTrace.Debug(string.Format("Enter OnDeviceDetected(deviceId:{0}).", deviceId), "[M:DeviceDetecition]");

			//デバイス検出中でなければ検出済みデバイスリストに追加する
			if (this.m_deviceSearching == false)
			{
				lock (LayerManager.s_syncAttachedDeviceInfoList)
				{
					try
					{
						// A device id already in the list is ignored. If the list is still null,
						// the LINQ call throws and the catch logs it.
						if (this.AttachedDeviceInfoList.Any<DeviceInfo>(d => d.DeviceId == deviceId))
						{
							//すでに追加済みならなにもしない
						}
						else
						{
							//デバイス情報を取得できた場合のみ追加する
							DeviceInfo info;

							int result = DeviceManager.GetInstance().GetDeviceInfo(deviceId, out info);

							if (result == PixResult.EDTV_SUCCESS)
							{
								AttachedDeviceInfoList.Add(info);
								// Any assignment raises PropertyChanged; see the property's
								// setter.
								this.HasDetectedDevice = (this.AttachedDeviceInfoList.Count == 1);
							}
						}
					}
					catch (Exception ex)
					{
						AppTrace.Error(ex.ToString(), "[M:DeviceDetecition]");
					}
				}
			}

			// The LNB flag reset and the smart-speaker notice run even while detection is in
			// progress and the list was left alone.
			if (this.IAppSetting != null)
			{
				this.IAppSetting.ResetLnbPowerSupportedFlag();
			}
			if (this.ISmartSpeaker != null && m_isSlave == false)
			{
				this.ISmartSpeaker.NotifyDeviceChanged();
			}
			AppTrace.Debug("Exit OnDeviceDetected", "[M:DeviceDetecition]");
		}

		private void OnDeviceRemoved(object sender, AppEventArgs e)
		{
			if (e == null || e.Args.Count == 0)
			{
				//引数がない場合はなにもしない
				return;
			}
			uint deviceId = (uint)e.Args[0];
			AppTrace.Debug(string.Format("Enter OnDeviceRemoved(deviceId:{0}).", deviceId), "[M:DeviceDetecition]");

			if (this.m_deviceSearching == false)
			{
				lock (LayerManager.s_syncAttachedDeviceInfoList)
				{
					try
					{
						// First throws for an id that is not in the list, and the catch logs that
						// as an error, so removing an unknown device changes nothing.
						DeviceInfo info = AttachedDeviceInfoList.First<DeviceInfo>(d => d.DeviceId == deviceId);

						if (info != null)
						{
							AttachedDeviceInfoList.Remove(info);
							this.HasDetectedDevice = AttachedDeviceInfoList.Count == 0;
						}
					}
					catch (Exception ex)
					{
						AppTrace.Error(ex.ToString(), "[M:DeviceDetecition]");
					}
				}
			}

			if (this.IAppSetting != null)
			{
				this.IAppSetting.ResetLnbPowerSupportedFlag();
			}
			if (this.ISmartSpeaker != null && m_isSlave == false)
			{
				this.ISmartSpeaker.NotifyDeviceChanged();
			}
			AppTrace.Debug("Exit OnDeviceRemoved", "[M:DeviceDetecition]");
		}

        public int GetBadGroupTableDeviceList(out Dictionary<uint, DeviceInfo> bgtList)
        {
            // Returns DEVICE_DETECT_NOT_COMPLETE before detection has completed. On an exception
            // it returns 1, and bgtList keeps whatever was added before the failure.
            bgtList = new Dictionary<uint, DeviceInfo>();

            lock (LayerManager.s_syncSdk)
            {
                if (this.IsSdkInitialized == false)
                {
                    return AppResult.DEVICE_DETECT_NOT_COMPLETE;
                }

                try
                {
                    // デバイスリストを取得
                    IDeviceControl iDeviceControl = m_sdkRoot.GetIDeviceControl();
                    Dictionary<uint, DeviceInfo> deviceList = iDeviceControl.GetDeviceList();
                    List<string> deviceIdentifiers = new List<string>();
                    if (deviceList != null)
                    {
                        foreach (DeviceInfo info in deviceList.Values)
                        {
                            if (info.IsDetected)
                            {
                                // 同じユニークIDのデバイスは1度だけ扱う
                                if (deviceIdentifiers.Contains(info.UniqueId) == false)
                                {
                                    deviceIdentifiers.Add(info.UniqueId);

                                    // A board counts as bad only when its bad count equals a
                                    // nonzero maximum. For example, 8 of 8 is added, 3 of 8 is
                                    // only logged, and 0 of 0 is skipped.
                                    if (info.BadGroupTableNumber == info.MaxGroupTableNumber && info.MaxGroupTableNumber != 0)
                                    {
                                        AppTrace.Debug("BadGroupTableNumber == MaxGroupTableNumber", "[M:boot]");

                                        bgtList.Add(info.DeviceId, info);
                                    }
                                    else if (info.BadGroupTableNumber > 0)
                                    {
                                        AppTrace.Debug("BadGroupTableNumber > 0", "[M:boot]");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Error(ex.Message, "[M:boot]");
                    return 1;
                }
            }

            return PixResult.EDTV_SUCCESS;
        }
        /// <summary>
        /// Runs when detection completes and builds the working state. It initializes devices,
        /// applies config restrictions, collects one entry per physical board, enforces board
        /// limits and bad-table rules in the master, rebuilds all controllers, seeds the database
        /// and volume monitoring, and checks for duplicate reservations. Non-success codes are
        /// mapped to messages by OnDeviceDetectionComplete.
        /// </summary>
        private int ProcessAfterDeviceDetection()
        {
            AppTrace.Debug("Enter ProcessAfterDeviceDetection", "[M:boot]");

            // Starts as 1, so only an explicit success overwrites it.
            int result = 1;

            bool isBadGroupTable = false;

            bool isRemainRecordNumberZero = false;

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    // デバイスリストを取得
                    IDeviceControl iDeviceControl = m_sdkRoot.GetIDeviceControl();

                    // 検出後のデバイス初期化
                    result = DeviceManager.GetInstance().Initialize(iDeviceControl);
                    if (result != PixResult.EDTV_SUCCESS)
                    {
                        return result;
                    }

                    // A failure to turn off schedule collection or to restrict program scans is
                    // only logged and does not stop detection.
                    if (AppConfig.IsWirelessTuner || AppConfig.IsScheduleInfoCollect == false)
                    {
                        result = DeviceManager.GetInstance().SetScheduleInfoCollect(false);
                        if (PixResult.IsSuccess(result) == false)
                        {
                            AppTrace.Error("SetScheduleInfoCollect 失敗: " + result, "[M:boot]");
                        }
                    }

                    if (AppConfig.IsProgramScanRestrict == true)
                    {
                        result = DeviceManager.GetInstance().SetProgramScanRestrict(true);
                        if (PixResult.IsSuccess(result) == false)
                        {
                            AppTrace.Error("SetProgramScanRestrict 失敗: " + result, "[M:boot]");
                        }
                    }

                    //ボードが検出されたかどうか
                    bool isAttachedDevice = false;
                    Dictionary<uint, DeviceInfo> deviceList = iDeviceControl.GetDeviceList();
                    List<string> deviceIdentifiers = new List<string>();
                    List<DeviceInfo> devices = new List<DeviceInfo>();
                    if (deviceList != null)
                    {
                        foreach (DeviceInfo info in deviceList.Values)
                        {
                            if (info.IsDetected)
                            {
                                // Set by every detected entry, duplicates included. It only
                                // affects the log line below.
                                isAttachedDevice = true;

                                // 同じユニークIDのデバイスは1度だけ扱う
                                if (deviceIdentifiers.Contains(info.UniqueId) == false)
                            	{
                                	deviceIdentifiers.Add(info.UniqueId);
                                	devices.Add(info);

		                            if (this.m_doBadGroupTableNumCheck == true)
		                            {
		                                // The same bad-table rule as in
		                                // GetBadGroupTableDeviceList, applied here only when
		                                // m_doBadGroupTableNumCheck is on.
		                                if (info.BadGroupTableNumber == info.MaxGroupTableNumber && info.MaxGroupTableNumber != 0)
		                                {
		                                    isBadGroupTable = true;
		                                    m_isDetectBadGroupTable = true;
		                                    AppTrace.Debug("BadGroupTableNumber == MaxGroupTableNumber", "[M:boot]");
		                                }
		                                else if(info.BadGroupTableNumber > 0)
		                                {
		                                    AppTrace.Debug("BadGroupTableNumber > 0", "[M:boot]");
		                                }
		                            }

									// On Retail in the master, any board with zero or fewer
									// remaining recordings raises the RemainRecordableCountZero
									// event later.
									if (AppConfig.IsRetailDest && this.m_isSlave == false && info.RemainRecordNumber <= 0)
									{
										isRemainRecordNumberZero = true;
										AppTrace.Debug(string.Format("{0}:{1} RemainRecordNumber is zero.", info.DeviceId, info.UniqueId), "[M:boot]");
									}
								}
                            }
                        }
                    }

                    if (isAttachedDevice == false)
                    {
                        AppTrace.Debug("チューナーボード未検出", "[M:boot]");
                    }

                    if (m_isSlave == false)
                    {
						// Counts distinct unique ids. For example, three boards on Retail, or two
						// elsewhere, return BOARD_MAXOVER before the list is stored.
						if (devices.Count > MaxBoardCount)
                        {
                            AppTrace.Debug("チューナーボード枚数上限オーバー", "[M:boot]");
                            return AppResult.BOARD_MAXOVER;
                        }

                        if (isBadGroupTable && AppConfig.AppDestination != AppDestination.Retail)
                        {
                            AppTrace.Debug("BadGroupTableNumber異常", "[M:boot]");

							bool isFirstSettingNotFinished = this.GetIsFirstSettingNotFinished();

							// A wireless tuner whose first setting is still unfinished keeps
							// running with ExitAppBadGroupTable set. Every other non-Retail master
							// stops here with STATE_BAD_GROUP_TABLE_NUM_INVALID. Retail never
							// stops on a bad table.
							if (AppConfig.IsWirelessTuner && isFirstSettingNotFinished != false)
							{
								//動作継続させ、終了フラグを立てておく
								m_exitAppBadGroupTable = true;
							}
							else
							{
                                return AppResult.STATE_BAD_GROUP_TABLE_NUM_INVALID;
							}
                        }
                    }

                    lock (LayerManager.s_syncAttachedDeviceInfoList)
                    {
                        // Stored only after the checks above pass, so an early return leaves the
                        // previous list in place.
                        this.AttachedDeviceInfoList = devices;

                        if (m_isSlave == false)
                        {
                            this.HasDetectedDevice = (devices.Count > 0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Error(ex.Message, "[M:boot]");
                    return 1;
                }
            }

            if (isBadGroupTable && m_isSlave == false && this.m_exitAppBadGroupTable == false)
            {
                // The bad-table event goes out at most once per process. The remaining-count event
                // is posted only when the bad-table branch is not taken.
                if (this.IsBadGroupTableNumErrorMsgShown == false)
                {
                    EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.BadGroupTableNumberError, null));
                    this.IsBadGroupTableNumErrorMsgShown = true;
                }
			}
			else if (isRemainRecordNumberZero && m_isSlave == false)
			{
				EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.RemainRecordableCountZero, null));
			}
            
            // Deleting with isSleepMode false and then creating gives a complete fresh set of
            // controllers, including the power-mode controller that Inactivate kept.
            AppTrace.Debug("各コントローラ生成開始", "[M:]");

            // 各コントローラインスタンス削除
            DeleteController(false);

            // 各コントローラインスタンス生成
            result = CreateController();
            // Ends here if CreateController failed. m_appSetting is dereferenced below, so success
            // is required to go on.
            if (PixResult.IsSuccess(result) == false)
            {
                return result;
            }

            // DBに初回設定値が存在しない場合、初回設定値をDBに書き込む
            if (m_appSetting.IsDBInitialized == false && m_isSlave == false)
            {
                // Reached only when the settings database has no initial values and this process
                // is the master; InitAllSetting writes the defaults.
                AppTrace.Debug("DB初期化 Start", "[M:boot]");
                (this.IAppSetting as AppSettingController).InitAllSetting();
                AppTrace.Debug("DB初期化 Complete", "[M:boot]");
            }

            if (this.m_isSlave == false)
            {
                if (AppSettingController.IsMasterModeOperation)
                {
                    AppTrace.Debug("録画番組状態初期化 Start", "[M:boot]");
                    this.m_content.InitializeContentState();
                    AppTrace.Debug("録画番組状態初期化 Complete", "[M:boot]");
                }

                AppSettingController.IsMasterModeOperation = true;
            }

            // Hooked to the newly created m_appSetting; DeleteController detaches it before the
            // next rebuild.
            VolumeUtility.VolumeChanged += new Action<int, bool>(m_appSetting.NotifyAudioVolumeChanged);
            VolumeUtility.StartMonitor();

            if (this.m_reservation != null)
            {
                // Same duplicate-reservation check as the StartUpForReservation handler: the same
                // 270–330 second window, with receiver time falling back to the PC clock.
                ReservationInfoEx info = this.m_reservation.GetNearestReservation();
                if (info != null)
                {
                    int currentReceiverTimeResult = 0;

                    //受信機の時刻
                    DateTime currentReceiverTime = DateTime.Now;
                    if (LayerManager.GetInstance().IAppSetting != null)
                    {
                        currentReceiverTimeResult = LayerManager.GetInstance().IAppSetting.GetReceiverCurrentTime(out currentReceiverTime);
                        if (PixResult.IsSuccess(currentReceiverTimeResult) == false)
                        {
                            AppTrace.Debug("ProcessAfterDeviceDetection : GetReceiverCurrentTime_Error = " + currentReceiverTimeResult, "[M:Reservation]");
                        }
                    }
                    else
                    {
                        AppTrace.Debug("ProcessAfterDeviceDetection : LayerManager.GetInstance().IAppSetting = null", "[M:Reservation]");
                    }

                    //予約開始 - 受信機の時刻
                    TimeSpan remainingTime = info.StartTime - currentReceiverTime;
                    AppTrace.Debug("ProcessAfterDeviceDetection : remainingTime = " + (int)remainingTime.TotalSeconds + "[s] , info.StartTime = " + info.StartTime.ToLongTimeString() + ", currentReceiverTime = " + currentReceiverTime.ToLongTimeString(), "[M:Reservation]");

                    //270 < 予約開始 - 受信機の時刻 < 330
                    if (remainingTime.TotalSeconds > 270 && remainingTime.TotalSeconds < 330)
                    {
                        //予約が複数実行されていないかをチェックし、
                        //複数実行されていたら、予約を消す
                        this.m_reservation.CheckDuplicatedReservation(info.ReservationId);
                    }

                    this.m_reservation.SetTimerForCheckDuplication(info.ReservationId);
                }
            }

            if (this.ISmartSpeaker != null && m_isSlave == false)
            {
                this.ISmartSpeaker.NotifyDeviceChanged();
            }

            AppTrace.Debug("Exit ProcessAfterDeviceDetection", "[M:boot]");

            return PixResult.EDTV_SUCCESS;
        }
		#endregion Device process
		#endregion DeviceDetected, DeviceRemoved, BadGroupTable Process

		#region System API
		/// <summary>
		///	通知処理一時バッファ
		/// </summary>
		public ManualResetEvent CanNotifyEvent
		{
			// Signaled when no SDK start-up or teardown is in progress; callers can wait on it
			// before acting on SDK state.
			get { return m_eventCanNotifyEvent; }
		}

		/// <summary>
		/// 初期化中のイベント中の処理をブロックするか否か
		/// 
		/// true:にすることで、ブロックが可能
		/// </summary>
		public bool IsInitializeBlock
		{
			// When true, Activate and SdkInitialize return STATE_INITIALIZE_PROHIBITION without
			// touching the SDK.
			get { return m_isInitializeBlock; }
			set { m_isInitializeBlock = value; }
		}

		public bool IsSlave
		{
			get { return m_isSlave; }
		}

		/// <summary>
		/// 再起動前の予約開始時刻
		/// </summary>
		public DateTime NearestReservationStartTimeBeforeReboot
		{
			// MaxValue means no reservation is pending. Inactivate sets it from the nearest
			// reservation before controllers are deleted.
			get;
			set;
		}

		/// <summary>
		/// 終了処理時に保持した直近の予約
		/// </summary>
		private ReservationInfoEx m_nearestReservation;

		public ReservationInfoEx NearestReservation
		{
			get
			{
				return m_nearestReservation;
			}
		}
		#endregion System API

		#region Timer
		/// <summary>
		/// 書込終了５分前となり，書込が終了していない番組の情報を取得するデリゲート
		/// </summary>
		public GetWritingContentInfoDelegate WritingContentInfoDele
		{
			// Stored only; this class never invokes either delegate.
			get { return m_getWritingContentInfoDele; }
			set { m_getWritingContentInfoDele = value; }
		}

		private GetWritingContentInfoDelegate m_getWritingContentInfoDele;

		/// <summary>
		/// 書込終了５分前となり，書込が終了していない回数を取得するデリゲート
		/// </summary>
		public GetRemainWritingContentCountDelegate RemainWritingContentCountDele
		{
			get { return m_getRemainWritingContentCountDele; }
			set { m_getRemainWritingContentCountDele = value; }
		}

		private GetRemainWritingContentCountDelegate m_getRemainWritingContentCountDele;
		#endregion

		#region Tunerless process

		/// <summary>
		/// Set by Initialize before the SDK starts and cleared only when that SDK start fails.
		/// Activate falls back to Initialize while it is false.
		/// </summary>
		private bool m_isLayerManagerInitialized = false;
		private bool m_isTunerlessMode = false;
		/// <summary>
		/// チューナーレスモードかどうかを取得する
		/// </summary>
		public bool IsTunerlessMode
		{
			// Read without the lock that guards the setter. SdkInitialize resets it for each
			// start, and NotifyTunerDetachedEvent sets it.
			get
			{
				return m_isTunerlessMode;
			}

			internal set
			{
				lock (LayerManager.s_syncSdk)
				{
					m_isTunerlessMode = value;
				}
			}
		}

		private bool m_isUseSoftAP;

		/// <summary>
		/// Chosen by SdkInitialize from configuration and also written into the parameters passed
		/// to the SDK.
		/// </summary>
		public TranscoderAlternative TranscoderAlternative
		{
			get;
			private set;
		}

		public bool IsSdkTunerDetached
		{
			get
			{
				lock (LayerManager.s_syncSdk)
				{
					// Tunerless mode reports detached even before initialization. Otherwise it is
					// false until detection completes, and after that DeviceManager decides.
					if (this.IsTunerlessMode)
					{
						return true;
					}

					if (this.m_isInitialized == false)
					{
						AppTrace.Debug("IsSdkTunerDetached: 初期化してない", "[M:LayerManager]");
						return false;
					}

					return DeviceManager.GetInstance().IsSdkTunerDetached;
				}
			}
		}

		/// <summary>
		/// チューナーレスモードの状態イベントを通知する。
		/// </summary>
		///  <remarks>SDKでのチューナ切断イベント発行失敗への対応</remarks>
		private void NotifyTunerDetachedEvent()
		{
			// Applies only to wireless tuners. An empty device list, or an SDK that already
			// reports detached, turns on tunerless mode once and posts a synthetic TunerDetached
			// event. A failed device-list read posts nothing.
			AppTrace.Debug("Enter NotifyTunerDetachedEvent", "[M:boot]");

			if (AppConfig.IsWirelessTuner == false)
			{
				AppTrace.Debug("ワイヤレスチューナーで無い場合にはチューナ切断イベントを擬似的に通知しない。", "[M:boot]");
				return;
			}

			bool isNotifyTunerDetachedEvent = false;

			List<DeviceInfo> devices = null;
			int result = this.GetDeviceList(out devices);

			if (PixResult.IsSuccess(result) == false || devices == null)
			{
				AppTrace.Debug("デバイスリストの取得に失敗, errGetDeviceList = " + result, "[M:boot]");
				return;
			}

			if (devices.Count == 0)
			{
				isNotifyTunerDetachedEvent = true;
				AppTrace.Debug("キャプチャデバイスが0個の場合、チューナ切断イベント通知フラグを立てる。", "[M:boot]");
			}

			if (IsSdkTunerDetached)
			{
				isNotifyTunerDetachedEvent = true;
				AppTrace.Debug("SDKがチューナー切断されている状態の場合、チューナ切断イベント通知フラグを立てる。", "[M:boot]");
			}

			if (isNotifyTunerDetachedEvent)
			{
				if (this.IsTunerlessMode == false)
				{
					IsTunerlessMode = true;

                    // For example, UseSoftAP true keeps LegacyWirelessTunerNotFound, while false
                    // changes it to SoftApNoResponse.
                    TunerDetachReason reason = TunerDetachReason.LegacyWirelessTunerNotFound;
                    if (m_isUseSoftAP == false)
                    {
                        reason = TunerDetachReason.SoftApNoResponse;
                    }

					// SDK定義をセットしチューナ切断通知
					AppTrace.Debug("チューナ切断イベントを擬似的に通知する, チューナ切断理由 = " + reason, "[M:boot]");
					// The event arguments match the SDK event's shape: device id 0 followed by the
					// reason.
					ReadOnlyCollection<object> args =
						new ReadOnlyCollection<object>(new object[] { 0u, reason});
					EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.TunerDetached, args));
				}
				else
				{
					AppTrace.Debug("すでにSDKからチューナー切断イベントが通知されているので、チューナ切断イベントを擬似的に通知しない。", "[M:boot]");
				}
			}

			AppTrace.Debug("Exit NotifyTunerDetachedEvent, isNotifyTunerDetachedEvent = " + isNotifyTunerDetachedEvent, "[M:boot]");
		}

		/// <summary>
		/// NotifyStartUpForReservationEvent通知タイマーをセットする。
		/// </summary>
		/// <remarks>SDKでのチューナ切断イベント発行失敗への対応</remarks>
		internal void SetNotifyStartUpForReservationEventTimer()
		{
			// Applies only to a master with a wireless tuner that is in tunerless mode. A
			// reservation starting 90 to 360 seconds away gets a one-shot timer that fires 60
			// seconds before its start. For example, a start 200 s away fires after 140 s, and the
			// 90 s floor keeps the delay at 30 s or more.
			AppTrace.Debug("Enter SetNotifyStartUpForReservationEventTimer", "[M:boot]");

			if (m_isSlave == true)
			{
				AppTrace.Debug("SetNotifyStartUpForReservationEventTimer: this.m_isSlave == true", "[M:boot]");
				return;
			}

			if (AppConfig.IsWirelessTuner == false)
			{
				AppTrace.Debug("SetNotifyStartUpForReservationEventTimer: AppConfig.IsWirelessTuner == false", "[M:boot]");
				return;
			}

			if (this.IsTunerlessMode == false)
			{
				AppTrace.Debug("SetNotifyStartUpForReservationEventTimer: this.IsTunerlessMode == false", "[M:boot]");
				return;
			}

			bool isNotifyStartUpForReservationEvent = false;
			TimeSpan remainingTime = TimeSpan.Zero;

			lock (LayerManager.s_syncSdk)
			{
				if (m_reservation != null)
				{
					ReservationInfoEx info = m_reservation.GetNearestReservation();
					if (info != null)
					{
						remainingTime = info.StartTime - DateTime.Now;
						if (remainingTime.TotalSeconds >= 90 && remainingTime.TotalSeconds <= 360)
						{
							isNotifyStartUpForReservationEvent = true;
						}
					}
				}

				if (isNotifyStartUpForReservationEvent)
				{
					if (m_timerNotifyStartUpForReservationEvent == null)
					{
						m_timerNotifyStartUpForReservationEvent = new Timer(new TimerCallback(NotifyStartUpForReservationEvent));
					}

					TimeSpan notifyTime = remainingTime - new TimeSpan(0, 0, 60);
					m_timerNotifyStartUpForReservationEvent.Change(notifyTime, new TimeSpan(0, 0, 0, 0, -1));
					AppTrace.Debug("SetNotifyStartUpForReservationEventTimer, notifyTime = " + notifyTime, "[M:boot]");
				}
			}

			AppTrace.Debug("Exit SetNotifyStartUpForReservationEventTimer, isNotifyStartUpForReservationEvent = "
				+ isNotifyStartUpForReservationEvent + ", remainingTime = " + remainingTime, "[M:boot]");
		}

		/// <summary>
		/// 録画開始１分前となった場合に通知する。
		/// </summary>
		/// <param name="obj">タスクTimer使用のため、使われない変数</param>
		private void NotifyStartUpForReservationEvent(object obj)
		{
			// Releases its own timer under the lock and then posts StartUpForReservation through
			// EventManager.EventHandler, the same entry point the SDK uses.
			AppTrace.Debug("Enter NotifyStartUpForReservationEvent", "[M:boot]");

			lock (LayerManager.s_syncSdk)
			{
				if (m_timerNotifyStartUpForReservationEvent != null)
				{
					m_timerNotifyStartUpForReservationEvent.Change(-1, -1);
					m_timerNotifyStartUpForReservationEvent.Dispose();
					m_timerNotifyStartUpForReservationEvent = null;
				}
			}
			AppTrace.Debug("予約実行開始1分前", "[M:boot]");
			AppEventArgs appEvent = new AppEventArgs(AppEvent.StartUpForReservation, null);
			EventManager.GetInstance().EventHandler(this, appEvent);
			AppTrace.Debug("Exit NotifyStartUpForReservationEvent", "[M:boot]");
		}
		#endregion Tunerless process

		/// <summary>
		/// 本体アプリ起動用の初期化パラメータを取得する (レコーダーマネージャ用から EPG・予約の制限を外したもの)
		/// </summary>
		public InitParameter GetInitParameterForApplication()
		{
			// Starts from the tool parameters and clears all restrictions, so the only difference
			// is RestrictionFlags.
			InitParameter info = GetInitParameterForRecordManageTool();
			info.RestrictionFlags = RestrictionFlags.None;
			return info;
		}

		#region Private methods

		/// <summary>
		/// レコーダーマネージャ起動用の初期化パラメータを取得する
		/// </summary>
		private InitParameter GetInitParameterForRecordManageTool()
		{
			// Both branches send no Wi-Fi router setting. A wireless tuner uses the legacy
			// wireless capture type with soft AP on; a wired setup picks Legacy or Simple from
			// configuration with soft AP off.
			InitParameter info = new InitParameter();
            info.InhibitStandbyControl = true;		//録画アプリと統一
			info.CharacterSet = CharacterSet.AribCompatible;
			info.RestrictionFlags = RestrictionFlags.Epg | RestrictionFlags.Reserve;

            if (AppConfig.IsWirelessTuner == true)
            {
                info.CaptureDeviceType = CaptureDeviceType.LegacyWireless;
                info.UseSoftAP = true;
                info.WifiRouterSetting = null;
			}
			else
			{
				if (AppConfig.SupportLegacyCaptureDevice) 

				{
					info.CaptureDeviceType = CaptureDeviceType.Legacy;
				}
				else
				{
					info.CaptureDeviceType = CaptureDeviceType.Simple;
				}
				info.UseSoftAP = false;
				info.WifiRouterSetting = null;
			}

			return info;
		}

		private int BytesToMegaByte(Int64 bytes)
		{
			// Integer division truncates twice. For example, 5,500,000 bytes gives 5.
			return (int)((bytes / 1024) / 1024);
		}

		/// <summary>
		/// True as soon as any partition's drive has more free megabytes than the recording margin,
		/// which is a strict comparison. For example, a 2048 MB margin with 2048 MB free is not
		/// enough. The drive is the first character of the partition path.
		/// </summary>
		public bool HaveEnoughRecordSpace()
		{
			AppTrace.Debug("Enter HaveEnoughRecordSpace", "[M:record]");

			bool have = false;
			List<PartitionInfo> lPartitionInfo = this.IAppSetting.PartitionList;
			int free = BytesToMegaByte(this.IAppSetting.RecordingMarginBytes);

			foreach (PartitionInfo partitionInfo in lPartitionInfo)
			{
				if (partitionInfo != null && partitionInfo.Path != null && partitionInfo.Path.Length >= 1)
				{
					DriveInfo info = new DriveInfo(partitionInfo.Path.Substring(0, 1));
					
					if (BytesToMegaByte(info.AvailableFreeSpace) > free)
					{
						have = true;
						break;
					}
				}
			}

			AppTrace.Debug("Exit HaveEnoughRecordSpace, have=" + have.ToString(), "[M:record]");
			return have;
		}

		public bool CanCreatePlayer(PlayerType type, bool isRetry)
		{
			// Uses BroadcastResolution.S__ for callers that do not name a resolution.
			return CanCreatePlayer(type, BroadcastResolution.S__, isRetry);
		}

		/// <summary>
		/// プレイヤーを作れるか (resolution の放送を受信できるデバイスで)
		/// </summary>
		public bool CanCreatePlayer(PlayerType type, BroadcastResolution resolution, bool isRetry)
		{
			// With isRetry, it makes up to four attempts and sleeps 1 s after each failure,
			// including the last, so a steady failure blocks for about four seconds.
			AppTrace.Debug("Enter CanCreatePlayer: PlayerType = " + type.ToString()
				+ ", resolution = " + resolution + ", isRetry = " + isRetry, "[M:]");
			
			bool canCreate = false;
			if (isRetry)
			{
				for (int i = 0; i < 4; i++)
				{
					canCreate = CanCreatePlayerPrivate(type, resolution);
					if (canCreate) { break; }

					Thread.Sleep(1000);
				}
			}
			else
			{
				canCreate = CanCreatePlayerPrivate(type, resolution);
			}

			AppTrace.Debug("Exit CanCreatePlayer: PlayerType = " + type.ToString()
				+ ", isRetry = " + isRetry + ", canCreate=" + canCreate, "[M:]");
			return canCreate;
		}

		/// <summary>
		/// Returns false before detection has completed. ViewRec and DMSRec need a device that
		/// passes the preview-record check and can receive the resolution, while FilePlay needs
		/// only the file-play device check.
		/// </summary>
		private bool CanCreatePlayerPrivate(PlayerType type, BroadcastResolution resolution)
		{
			AppTrace.Debug("Enter CanCreatePlayerPrivate: PlayerType = " + type.ToString(), "[M:]");

			lock (LayerManager.s_syncSdk)
			{
				if (m_isInitialized == false)
				{
					AppTrace.Debug("初期化してない", "[M:Preview]");
					return false;
				}
			}

			// Only ViewRec, DMSRec and FilePlay can ever be creatable; any other type
			// returns false.
			if ((type == PlayerType.ViewRec)||(type == PlayerType.DMSRec))
			{
				List<DeviceInfo> deviceList = null;
				if (DeviceManager.GetInstance().CheckDeviceForPreviewRecord(out deviceList, type == PlayerType.DMSRec, false) != PixResult.EDTV_SUCCESS)
				{
					AppTrace.Debug("Error CanCreatePlayerPrivate: Player生成できない", "[M:]");
					return false;
				}

				deviceList = DeviceManager.FilterByResolution(deviceList, resolution);
				if (deviceList.Count > 0)
				{
					AppTrace.Debug("Exit CanCreatePlayerPrivate", "[M:]");
					return true;	// 生成できる
				}
			}
			else if ((type == PlayerType.FilePlay))
			{
				if (DeviceManager.GetInstance().CheckDeviceForFilePlay() == PixResult.EDTV_SUCCESS)
				{
					AppTrace.Debug("Exit CanCreatePlayerPrivate", "[M:]");
					return true;	// 生成できる
				}
			}

			AppTrace.Debug("Error CanCreatePlayerPrivate: Player生成できない", "[M:]");
			return false;	// 生成できない
		}

		/// <summary>
		/// 使用可能なデバイスがあるかを調べる
		/// </summary>
		/// <param name="deviceIds">
		///		使用可能にするかを調べたいデバイスIDの配列
		/// </param>
		/// <returns>
        /// true:使用可能なデバイスが存在
		/// </returns>
		public bool HaveAvailableDevice(ReadOnlyCollection<uint> deviceIds)
		{
			// A null id collection accepts any monitorable device. Otherwise at least one
			// monitorable device's id must be in it, and an empty collection gives false.
			bool have = false;

			List<DeviceInfo> deviceMonitorable = null;
			if (DeviceManager.GetInstance().CheckDeviceForPreviewRecord(out deviceMonitorable, false, false) == PixResult.EDTV_SUCCESS)
			{
				if (deviceMonitorable.Count != 0)
				{
					// 対象デバイスIDの指定がなければ使用可能とし、
					// 指定があれば使用可能なデバイスに含まれているかを調べる
					if (deviceIds == null)
					{
						have = true;
					}
					else
					{
						foreach (DeviceInfo device in deviceMonitorable)
						{
							if (deviceIds.Contains(device.DeviceId))
							{
								have = true;
								break;
							}
						}
					}
				}
			}

			return have;
		}

		public bool HaveThroughOnlyDevice
		{
			get
			{
				// スルーのみ対応のデバイスがあるか
				return DeviceManager.GetInstance().HaveThroughOnlyDevice;
			}
		}

		/// <summary>
		/// ビュアー、トランスコード録画、スロット再割当用プレイヤーを再生成する必要があるかを調べる
		/// </summary>
		/// <param name="deviceId">
		///		現在使用中のプレイヤー(ビュアー、トランスコード録画、スロット再割当)のデバイスID
		///	</param>
		/// <returns>
		///		true:再生成の必要あり
		///	</returns>
		public bool NeedRecreateViewRecPlayer(uint deviceId, bool forTranscodeRecord, bool isContract)
		{
			// Returns false when no device qualifies. Otherwise the first candidate is compared
			// with the current device: for example, current 3 and first candidate 5 returns true.
			List<DeviceInfo> deviceMonitorableFiltered = null;
			if (DeviceManager.GetInstance().CheckDeviceForPreviewRecord(out deviceMonitorableFiltered, false, forTranscodeRecord, isContract, deviceId) != PixResult.EDTV_SUCCESS ||
				deviceMonitorableFiltered.Count == 0)
			{
				AppTrace.Debug("Player生成できない", "[M:]");
				return false;
			}

			DeviceInfo useDevice = deviceMonitorableFiltered.First();
			return (useDevice.DeviceId != deviceId);
		}

		/// <summary>
        /// 録画可能回数が残っていれば trueを返す
		/// </summary>
		/// <returns>
        /// true - 録画可能
		/// </returns>
		public bool IsRecordable(uint deviceId)
		{
			// True only when at least one recording remains. A failed lookup also returns false.
			bool isRecordable = false;
			DeviceInfo deviceInfo = null;

			int result = DeviceManager.GetInstance().GetDeviceInfo(
				deviceId, out deviceInfo);
			if (PixResult.IsSuccess(result))
			{
				isRecordable = (deviceInfo.RemainRecordNumber >= 1);
			}
			return isRecordable;
		}

		#endregion

		#region Player and device API
		public int CreateViewRecPlayer(IntPtr videoWndHandle, out ViewRecPlayer viewRecPlayer, bool isForcedFullSoft, bool isVideoEncodeTypeThrough, bool forDMSRecord, bool forTranscodeRecord, bool isContract)
		{
			// Uses BroadcastResolution.S__ for callers that do not name a resolution.
			return CreateViewRecPlayer(videoWndHandle, out viewRecPlayer, isForcedFullSoft, isVideoEncodeTypeThrough, forDMSRecord, forTranscodeRecord, isContract, BroadcastResolution.S__);
		}

		/// <summary>
		/// ビュー/レック プレーヤーを resolution の放送を受信できるデバイスで作る
		/// </summary>
		public int CreateViewRecPlayer(IntPtr videoWndHandle, out ViewRecPlayer viewRecPlayer, bool isForcedFullSoft, bool isVideoEncodeTypeThrough, bool forDMSRecord, bool forTranscodeRecord, bool isContract, BroadcastResolution resolution)
		{
			// The out value is null on every early return. Default caption settings come from
			// DefaultSubtitle and DefaultTextsuper as they are when the call is made.
			viewRecPlayer = null;

			lock (LayerManager.s_syncSdk)
			{
				if (m_isInitialized == false)
				{
					AppTrace.Debug("CreateViewRecPlayer 失敗: 初期化してない", "[M:Preview]");
					return AppResult.DEVICE_DETECT_NOT_COMPLETE;
				}
			}

			return DeviceManager.GetInstance().CreateViewRecPlayer(videoWndHandle, out viewRecPlayer, isForcedFullSoft, isVideoEncodeTypeThrough,
				forDMSRecord, forTranscodeRecord, isContract, resolution, DefaultSubtitle, DefaultTextsuper);
		}

		public int CreateViewRecPlayer(IntPtr videoWndHandle, out ViewRecPlayer viewRecPlayer, uint deviceId, bool isForcedFullSoft, bool isVideoEncodeTypeThrough)
		{
			// Targets the given device instead of letting DeviceManager choose one. The same
			// initialization gate applies.
			viewRecPlayer = null;

			lock (LayerManager.s_syncSdk)
			{
				if (m_isInitialized == false)
				{
					AppTrace.Debug("CreateViewRecPlayer 失敗: 初期化してない", "[M:Preview]");
					return AppResult.DEVICE_DETECT_NOT_COMPLETE;
				}
			}

			return DeviceManager.GetInstance().CreateViewRecPlayer(videoWndHandle, out viewRecPlayer, deviceId, isForcedFullSoft, isVideoEncodeTypeThrough,
				DefaultSubtitle, DefaultTextsuper);
		}

		public int DeleteViewRecPlayer(uint deviceID)
		{
			// Deletes the device along with the player.
			return DeleteViewRecPlayer(deviceID, true);
		}

		public int DeleteViewRecPlayer(uint deviceID, bool isDeleteDevice)
		{
			return DeviceManager.GetInstance().DeleteViewRecPlayer(deviceID, isDeleteDevice);
		}

		public int CreateFilePlayer(IntPtr videoWndHandle, out FilePlayer filePlayer, bool isForcedFullSoft)
		{
			filePlayer = null;

			lock (LayerManager.s_syncSdk)
			{
				if (m_isInitialized == false)
				{
					AppTrace.Debug("CreateFilePlayer 失敗: 初期化してない", "[M:FilePLay]");
					return AppResult.DEVICE_DETECT_NOT_COMPLETE;
				}
			}

			return DeviceManager.GetInstance().CreateFilePlayer(videoWndHandle, out filePlayer, isForcedFullSoft);
		}

		public int DeleteFilePlayer(uint deviceID)
		{
			return DeviceManager.GetInstance().DeleteFilePlayer(deviceID, true);
		}

		public int DeleteFilePlayer(uint deviceID, bool isDeleteDevice)
		{
			return DeviceManager.GetInstance().DeleteFilePlayer(deviceID, isDeleteDevice);
		}

		/// <summary>
		/// BS対応かどうか(初回のみデバイスに問い合わせる)
		/// </summary>
		public bool IsSupportBS()
		{
			// Queried once per instance and cached, so a later re-detection keeps the first
			// answer.
			if (m_isSupportBSWasCalled == false)
			{
				m_isSupportBS = DeviceManager.GetInstance().IsSupportBS();
				m_isSupportBSWasCalled = true;
				AppTrace.Debug("LayerManager.IsSupportBS: m_isSupportBS = " + m_isSupportBS, "[M:LayerManager]");
			}
			return m_isSupportBS;
		}

		/// <summary>
		/// 高度BS/CS (4K) を受信できるデバイスがあるか
		/// </summary>
		public bool IsSupportADTV()
		{
			return IsSupportBroadcast(BroadcastTypes.ADTV);
		}

		/// <summary>
		/// 接続されたデバイスのどれかが broadcastTypes のどれかを受信できるか
		/// </summary>
		private bool IsSupportBroadcast(BroadcastTypes broadcastTypes)
		{
			// The list is copied with ToList while the lock is held, so the filter works on a
			// snapshot.
			lock (LayerManager.s_syncAttachedDeviceInfoList)
			{
				return this.AttachedDeviceInfoList != null
					&& DeviceManager.FilterByBroadcast(this.AttachedDeviceInfoList.ToList(), broadcastTypes).Count > 0;
			}
		}

		/// <summary>
		/// 放送波の番組を録画するときに選べる画質 (受信できるデバイスがなければ空)
		/// </summary>
		public List<RecordMode> GetSupportRecordQualityList(BroadcastTypes broadcastTypes)
		{
			// Returns an empty list when no attached device can receive the types. If the ADTV bit
			// is set, the result is only DR. Otherwise wireless tuners without DR enabled drop DR,
			// and a configuration that disables GR drops AVC_LL; for example, both together leave
			// AVC_H, AVC_M and AVC_L.
			List<RecordMode> list = new List<RecordMode>();
			if (!IsSupportBroadcast(broadcastTypes))
			{
				return list;
			}

			// 高度BS/CS は放送波ごとの画質を持たないので、放送のまま (DR) だけ
			if ((broadcastTypes & BroadcastTypes.ADTV) != 0)
			{
				list.Add(RecordMode.DR);
				return list;
			}

			// DR_FALLBACK は選ぶものではない (DR 録画できないときの代わり)
			list.AddRange(new RecordMode[] { RecordMode.DR, RecordMode.AVC_H, RecordMode.AVC_M, RecordMode.AVC_L, RecordMode.AVC_LL });
			if (AppConfig.IsWirelessTuner && !AppConfig.IsEnableDRModeInWirelessTuner)
			{
				list.Remove(RecordMode.DR);
			}
			// GR を外す構成では長時間モードは HL (AVC_L) だけ
			if (AppConfig.GetDisabledRecMode == DisabledRecMode.GR)
			{
				list.Remove(RecordMode.AVC_LL);
			}
			return list;
		}

		public bool IsSaveLNAInfo()
		{
			return DeviceManager.GetInstance().IsSaveLNAInfo();
		}

		public bool IsSaveLNAInfo(DeviceInfo info)
		{
			return DeviceManager.GetInstance().IsSaveLNAInfo(info);
		}

		/// <summary>
		/// 全デバイスを初期化する(録画途中のファイルを削除する)
		/// </summary>
		public int InitializeAllDevice()
		{
			// Failed content is recorded first, and then top-level *_t_app.rec files are deleted
			// from every partition. A listing or delete failure is logged and the loop moves on.
			// m_appSetting is used without a null check, so controllers must exist.
			if (m_content != null)
			{
				m_content.StoreFailedContentToList();
			}

			List<PartitionInfo> partitionList = m_appSetting.PartitionList;
			foreach (PartitionInfo partitionInfo in partitionList)
			{
				string[] files = null;
				if (Directory.Exists(partitionInfo.Path))
				{
					try
					{
						files = Directory.GetFiles(partitionInfo.Path, "*_t_app.rec", SearchOption.TopDirectoryOnly);
					}
					catch (Exception ex)
					{
						AppTrace.Error("InitializeAllDevice: Directory.GetFiles exception=" + ex.ToString() + ", path=" + partitionInfo.Path, "[M:Setting]");
					}
				}

				if (files != null)
				{
					foreach (string file in files)
					{
						if (File.Exists(file))
						{
							try
							{
								File.Delete(file);
							}
							catch (Exception ex)
							{
								AppTrace.Error("InitializeAllDevice: File.Delete exception=" + ex.ToString() + ", path=" + file, "[M:Setting]");
							}
						}
					}
				}
			}

			return DeviceManager.GetInstance().InitializeAllDevice();
		}

		public bool IsInitializingAnyDevice()
		{
			return DeviceManager.GetInstance().IsInitializingAnyDevice();
		}

		/// <summary>
		/// シリーズ予約を再検索する
		/// </summary>
		public void RescanSeriesReservation()
		{
			// Does nothing before detection completes, without a reservation controller, within 10
			// minutes of the nearest reservation, or when no temporary reservation exists. The
			// garbage collection and the rescan each run on their own new thread, so the method
			// returns without waiting for either.
			AppTrace.Debug("Enter Layermanager.RescanSeriesReservation", "[M:Reservation]");

			lock (LayerManager.s_syncSdk)
			{
				if (m_isInitialized == false)
				{
					AppTrace.Debug("SDKが起動していない", "[M:Reservation]");
					return;
				}

				if (m_reservation == null)
				{
					AppTrace.Debug("インスタンスなし", "[M:Reservation]");
					return;
				}

				ReservationInfoEx nearestReservation = m_reservation.GetNearestReservation();
				if (nearestReservation != null)
				{
					TimeSpan remainingTime = nearestReservation.StartTime - DateTime.Now;
					if (remainingTime.TotalMinutes < 10)
					{
						AppTrace.Debug("予約開始まで10分以内: remainingTime = " + remainingTime.Minutes + "分", "[M:Reservation]");
						return;
					}
				}

				AppTrace.Debug("ガベージコレクションの非同期呼び出し開始", "[M:Reservation]");
				Thread gcThread = new Thread(() =>
				{
					AppTrace.Debug("ガベージコレクション 開始（非同期）", "[M:Reservation]");
					// Collecting, waiting for finalizers and collecting again also frees objects
					// that finalizers released.
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
					AppTrace.Debug("ガベージコレクション 終了（非同期）", "[M:Reservation]");
				});
				gcThread.Start();
				AppTrace.Debug("ガベージコレクションの非同期呼び出し終了", "[M:Reservation]");

				List<ReservationInfoEx> reservationList = null;
				Collection<SearchItem> searchItems = null;
				Collection<SortItem> sortItems = null;
				// Null search and sort items request the whole reservation list in its default
				// order.
				int result = m_reservation.GetReservationList(searchItems, sortItems, out reservationList);
				if (PixResult.IsSuccess(result) == false || reservationList == null)
				{
					AppTrace.Debug("予約取得失敗", "[M:Reservation]");
					return;
				}

				ReservationInfoEx tempReservation = reservationList.Find(reservationInfo =>
					reservationInfo.AppReservationType == AppReservationType.TempReservation);
				if (tempReservation == null)
				{
					AppTrace.Debug("仮予約なし", "[M:Reservation]");
					return;
				}

				Thread rescanThread = new Thread(() =>
				{
					m_reservation.RescanSeriesReservation();
				});
				rescanThread.Start();
			}

			AppTrace.Debug("Exit Layermanager.RescanSeriesReservation", "[M:Reservation]");
		}

		public int GetDeviceList(out List<DeviceInfo> deviceList)
		{
			return DeviceManager.GetInstance().GetDeviceList(out deviceList);
		}

		public int GetDeviceList(string uniqueId, out List<DeviceInfo> deviceList)
		{
			return DeviceManager.GetInstance().GetDeviceList(out deviceList, DeviceType.Capture, uniqueId);
		}

		/// <summary>
		/// ボードのデバイスのうち、指定した放送波 (None ならすべて) を受信できるもの
		/// </summary>
		public int GetDeviceList(string uniqueId, out List<DeviceInfo> deviceList, BroadcastTypes types)
		{
			// BroadcastTypes.None skips filtering and returns every capture device on the board.
			int result = GetDeviceList(uniqueId, out deviceList);
			if (deviceList != null && types != BroadcastTypes.None)
			{
				deviceList = DeviceManager.FilterByBroadcast(deviceList, types);
			}
			return result;
		}

		/// <summary>
		/// 最後にアクティブになったウィンドウ (ビューが設定する)
		/// </summary>
		public object LastActivatedWindow { get; set; }

		public WifiRouterSetting GetWifiRouterSetting()
		{
			lock (LayerManager.s_syncSdk)
			{
				// A static SDK call, made under the same lock as SDK start-up and teardown.
				return global::Ixtevik.DigitalTV.SdkRoot.GetWifiRouterSetting();
			}
		}

		public int StartBackgroundTask()
		{
			return DeviceManager.GetInstance().StartBackgroundTask();
		}

		public void NotifyAppSessionEnding()
		{
			EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.SessionEnding, null));
		}

		public void NotifyAddRunRegistry()
		{
			EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.AddRunRegistry, null));
		}

		public void NotifyDeleteRunRegistry()
		{
			EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.DeleteRunRegistry, null));
		}

		public bool IsPreviewRecordDeviceDeleted(uint deviceId)
		{
			// True when the device is no longer in preview-record mode.
			return !DeviceManager.GetInstance().CheckDeviceMode(new DeviceMode[] { DeviceMode.PreviewRecord }, deviceId);
		}

		public void StartupCollaborationModule(int sessionId)
		{
			ReadOnlyCollection<object> args = new ReadOnlyCollection<object>(new object[] { sessionId });
			EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.RequestBootCollaborateModule, args));
		}

		/// <summary>
		/// 全デバイスについてアンテナショートのエラーを通知する
		/// </summary>
		public void NotifyAntennaShort()
		{
			// Posts one AribError per device, with the device id and AntennaShort as arguments.
			// The list call's result code is ignored, and a null or empty list posts nothing.
			List<DeviceInfo> devices = null;
			GetDeviceList(out devices);
			if (devices != null && devices.Count > 0)
			{
				foreach (DeviceInfo device in devices)
				{
					ReadOnlyCollection<object> args = new ReadOnlyCollection<object>(new object[] { device.DeviceId, AribErrorCode.AntennaShort });
					EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.AribError, args));
				}
			}
		}

		public void NotifyFirstPreferViewVisibleChanged(bool isVisible)
		{
			// Carries the visibility flag as the only event argument.
			ReadOnlyCollection<object> args = new ReadOnlyCollection<object>(new object[] { isVisible });
			EventManager.GetInstance().EventHandler(this, new AppEventArgs(AppEvent.FirstPreferViewVisibleChanged, args));
		}
		#endregion Player and device API
	}
}
