/*
 * Keeps the receiver application's settings. Most values go through the nested DB helper, which
 * stores typed values as ints and comma-separated strings in one settings table. Passwords,
 * parental level, zip and prefecture codes, partitions, antenna controls, CAS data, transcode and
 * ICommand parameters go instead to the SDK config object under the shared LayerManager.s_syncSdk
 * lock. An instance runs in master mode when given a system control and in slave mode otherwise;
 * master mode also re-applies antenna settings in the background and checks broadcast time on a
 * timer. Changes other parts must see go out through EventManager, mostly as AppSettingChanged
 * with a type and value pair.
 */
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Types;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>
    /// Implements IAppSetting as a stateful object. Besides the settings table it holds the SDK
    /// config handle, the cached partition search result, the time-adjustment and TOT flags, and
    /// caches that record which antenna controls the hardware reported as not supported, both per
    /// broadcast type and per device. Most getters return a fixed default when a record is missing,
    /// without saving it. The last-channel getters instead save the channel they choose, and the
    /// remote-control list read may move a value from an older record to a newer one.
    /// </summary>
    class AppSettingController : IAppSetting
    {
        //--------------------------------------------------------------------
        // 定数
        //--------------------------------------------------------------------
        /// <summary>
        /// 現在時刻チェックのタイマー間隔
        /// </summary>
        private const int CURRENT_TIME_CHECK_INTERVAL = 600000;
        /// <summary>
        /// 録画余裕量: 5GB
        /// </summary>
        private const long RECORDING_MARGIN_SIZE = 5368709120;
        /// <summary>
        /// 周波数自動調整禁止フラグ初期値
        /// </summary>
        private const bool IS_FREQUENCY_AUTO_TUNING_PERMISSION = true;
        /// <summary>
        /// 【放送】番組情報自動収集デフォルト設定値
        /// </summary>
        private const bool IS_PROGRAMSCANENABLE_RESUMESUSPEND_DEFAULT = true;
        /// <summary>
        /// 番組表ポップアップ情報デフォルト設定値
        /// </summary>
        private const bool IS_FOCUSPROGRAM_POPUP_DEFAULT = true;
        /// <summary>
        /// 番組表サムネイル情報デフォルト設定値
        /// </summary>
        private const bool IS_PROGRAM_THUMBNAIL_DEFAULT = true;
        /// <summary>
        /// オススメ番組表示デフォルト設定値
        /// </summary>
        private const bool IS_SHOW_RECOMMEND_DEFAULT = true;
        /// <summary>
        /// 郵便番号値: 不明
        /// </summary>
        private const uint ZIP_CODE_DEFAULT = 0;
        /// <summary>
        /// 県域値: 神奈川県
        /// </summary>
        private const PrefectureCode PREFECTURE_CODE_DEFAULT = PrefectureCode.Kanagawa;
        /// <summary>
        /// ストレージに登録可能なコンテンツリスト最大件数
        /// </summary>
        private const int MAXIMUM_NUMBER_OF_CONTENTS = 10000;
        /// <summary>
        /// サービス情報ファイル名
        /// </summary>
        private const string SERVICE_LIST_FILE_NAME = "TVServiceInfo.xml";
        /// <summary>
        /// 最終視聴チャンネルファイル名
        /// </summary>
        private const string LAST_CHANNEL_FILE_NAME = "LastChannel.xml";
        /// <summary>
        /// リモコン番号リスト(BS)
        /// </summary>
        private static readonly Dictionary<ushort, uint> DEFAULT_REMOTE_CONTROL_NUMBER_LIST_BS = new Dictionary<ushort, uint>
        {
            {101, 1},
            {102, 2},
            {103, 3},
            {141, 4},
            {151, 5},
            {161, 6},
            {171, 7},
            {181, 8},
            {191, 9},
            {200, 10},
            {211, 11},
            {222, 12},
        };
        /// <summary>
        /// リモコン番号リスト(CS)
        /// </summary>
        private static readonly Dictionary<ushort, uint> DEFAULT_REMOTE_CONTROL_NUMBER_LIST_CS = new Dictionary<ushort, uint>
        {
            {100, 1},
            {110, 2},
            {123, 3},
            {300, 4},
            {253, 5},
            {160, 6},
            {177, 7},
            {302, 8},
            {194, 9},
            {101, 10},
        };

        /// <summary>
        /// 放送波の順序
        /// </summary>
        static BroadcastTypes[] BroadcastWaves = new BroadcastTypes[] {
            BroadcastTypes.TR,
            BroadcastTypes.BS,
            BroadcastTypes.CS,
        };

        //--------------------------------------------------------------------
        // メンバ変数
        //--------------------------------------------------------------------
        /// <summary>
        /// システム制御
        /// </summary>
        private ISystemControl m_systemControl;
        /// <summary>
        /// SDK操作
        /// </summary>
        private IConfig m_config;
        /// <summary>
        /// 現在時刻取得タイマー
        /// </summary>
        private Timer m_timerGetCurrentTime = null;
        /// <summary>
        /// パーティション検索結果
        /// </summary>
        private List<PartitionInfo> m_searchedPartitions = null;
        /// <summary>
        /// 時刻補正許可フラグ
        /// </summary>
        private bool m_isPermitTimeAdjust;
        /// <summary>
        /// TOT受信開始フラグ
        /// </summary>
        private bool m_isStartTotReceive;
        /// <summary>
        /// Lnb制御の対応状態
        /// </summary>
        private bool m_isSupportedLnb = true;
        /// <summary>
        /// DeviceIDがなしで呼び出した際に設定するAttenuatorの対応状態.
        /// </summary>
        private Dictionary<BroadcastTypes, bool> m_isSupportedAttenuator = new Dictionary<BroadcastTypes, bool>
        {
            { BroadcastTypes.TR, true },
            { BroadcastTypes.BS, true },
            { BroadcastTypes.CS, true },
            { BroadcastTypes.UHF, true },
            { BroadcastTypes.None, true },
        };
        /// <summary>
        /// 指定したDeviceIDで呼び出した際に設定するAttenuatorの対応状態.
        /// </summary>
        private Dictionary<string, Dictionary<BroadcastTypes, bool>> m_isSupportedAttenuatorCollection
            = new Dictionary<string, Dictionary<BroadcastTypes, bool>>();
        /// <summary>
        /// DeviceIDがなしで呼び出した際に設定するLnaの対応状態.
        /// </summary>
        private Dictionary<BroadcastTypes, bool> m_isSupportedLna = new Dictionary<BroadcastTypes, bool>
        {
            { BroadcastTypes.TR, true },
            { BroadcastTypes.BS, true },
            { BroadcastTypes.CS, true },
            { BroadcastTypes.UHF, true },
            { BroadcastTypes.None, true },
        };
        /// <summary>
        /// 指定したDeviceIDで呼び出した際に設定するLnaの対応状態.
        /// </summary>
        private Dictionary<string, Dictionary<BroadcastTypes, bool>> m_isSupportedLnaCollection
            = new Dictionary<string, Dictionary<BroadcastTypes, bool>>();

        //--------------------------------------------------------------------
        // public関数
        //--------------------------------------------------------------------
        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="config">コンフィグ</param>
        /// <param name="systemControl">システム制御</param>
        public AppSettingController(IConfig config, ISystemControl systemControl)
        {
            // A non-null systemControl selects master mode. Master mode keeps both handles and
            // queues SetAntenna on the thread pool, plus the service-list file write for the
            // IsPelvitiaDest destination, so construction does not wait on the devices. It also
            // starts a timer that calls CheckCurrentTime every CURRENT_TIME_CHECK_INTERVAL
            // milliseconds (600000 ms, ten minutes), with the first call one interval after
            // construction.
            if (systemControl != null)
            {
                // マスターモード
                AppTrace.Debug("AppSettingController生成(マスターモード)", AppTrace.MODEL_SETTING);

                m_config = config;
                m_systemControl = systemControl;

                // Anything thrown by the background work is caught and logged inside the work
                // item. An unhandled exception on a thread-pool thread would end the process, and
                // by the time this runs the constructor has already returned, so no caller could
                // catch it.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        // Runs before the service-file write, so an exception in SetAntenna skips
                        // WriteTVServiceInfo for this start as well.
                        SetAntenna();

                        // サービス情報ファイルを出力
                        if (AppConfig.IsPelvitiaDest)
                        {
                            WriteTVServiceInfo();
                        }
                    }
                    catch (Exception ex)
                    {
                        AppTrace.Error("AppSettingController: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                });

                // 現在時刻チェックのタイマー
                m_timerGetCurrentTime = new Timer(CheckCurrentTime, null,
                    CURRENT_TIME_CHECK_INTERVAL,
                    CURRENT_TIME_CHECK_INTERVAL);
            }
            else
            {
                // スレーブモード
                AppTrace.Debug("AppSettingController生成(スレーブモード)", AppTrace.MODEL_SETTING);

                // Slave mode keeps only the config handle. m_systemControl stays null, and
                // CheckCurrentTime and GetReceiverCurrentTime test that to detect slave mode. No
                // timer is created, so Dispose has nothing to stop.
                m_config = config;
            }
        }

        /// <summary>
        /// 廃棄
        /// </summary>
        public void Dispose()
        {
            // Change(-1, -1) sets both due time and period to infinite, so the timer schedules no
            // more callbacks before it is disposed; a callback that has already started may still
            // run to its end. Clearing the field makes a second Dispose call do nothing.
            if (m_timerGetCurrentTime != null)
            {
                m_timerGetCurrentTime.Change(-1, -1);
                m_timerGetCurrentTime.Dispose();
                m_timerGetCurrentTime = null;
            }
        }

        //--------------------------------------------------------------------
        // 設定項目
        //--------------------------------------------------------------------
        /// <summary>
        /// マスターモード動作中か?
        /// </summary>
        public static bool IsMasterModeOperation
        {
            // Static, so it can be read before any instance exists. A missing or unreadable record
            // reads as false, so slave operation is assumed until true has been saved.
            get
            {
                // 設定値取得
                bool result;
                if (DB.Get(Record.IsMasterModeOperation, out result))
                {
                    return result;
                }
                return false;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.IsMasterModeOperation, value);
            }
        }

        /// <summary>
        /// DB初期化済みか?
        /// </summary>
        public bool IsDBInitialized
        {
            // Marks that InitAllSetting has already run its first-start branch. The setter is
            // private because only InitAllSetting changes the flag. The record sits in the same
            // settings table that InitAllSetting resets, which is why that method reads it before
            // resetting.
            get
            {
                // 設定値取得
                bool result;
                if (DB.Get(Record.IsDBInitialized, out result))
                {
                    return result;
                }
                return false;
            }
            private set
            {
                // 設定値保存
                DB.Set(Record.IsDBInitialized, value);
            }
        }

        /// <summary>
        /// 映像表示位置の取得・設定
        /// </summary>
        public Rectangle VideoOutputPosition
        {
            // The rectangle is stored as the string "X,Y,Width,Height". A missing record and a
            // stored all-zero rectangle both come back as Rectangle.Empty, because DB.Get treats
            // an empty rectangle as absent.
            get
            {
                // 設定値取得
                Rectangle value;
                if (DB.Get(Record.VideoOutPosition, out value))
                {
                    return value;
                }
                return Rectangle.Empty;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.VideoOutPosition, value);
            }
        }

        /// <summary>
        /// 放送波取得・設定
        /// </summary>
        public BroadcastTypes LastBroadcastType
        {
            // Stored as the enum's int value. DB.Get for int treats int.MaxValue as unset, so that
            // value falls back to TR in the same way as a missing record.
            get
            {
                // 設定値取得
                int result;
                if (DB.Get(Record.LastBroadcastType, out result))
                {
                    return (BroadcastTypes)result;
                }
                return BroadcastTypes.TR;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.LastBroadcastType, (int)value);
            }
        }

        /// <summary>
        /// 地デジCh取得・設定
        /// </summary>
        public ChannelInfo LastTRChannel
        {
            // Reads the saved channel id and resolves it against the current service list,
            // regardless of broadcast type. If that fails, GetLastChannel searches the TR services
            // itself and saves the channel it picks, so this getter can write to the settings
            // table.
            get
            {
                // 設定値取得
                ChannelInfo value;
                if (DB.Get(Record.LastTRChannel, out value))
                {
                    return value;
                }
                return GetLastChannel(BroadcastTypes.TR);
            }
            // DB.Set for a ChannelInfo stores only its ChannelServiceId and returns false for
            // null, so a null value changes nothing and writes no file. After a successful save
            // the IsPelvitiaDest destination rewrites the last-channel XML on a separate task, so
            // the setter does not wait for file I/O and any exception there stays inside that
            // task.
            set
            {
                // 設定値保存
                if (DB.Set(Record.LastTRChannel, value))
                {
                    if (AppConfig.IsPelvitiaDest)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            WriteLastChannelInfo(value);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// BSCh取得・設定
        /// </summary>
        public ChannelInfo LastBSChannel
        {
            // Same lookup as LastTRChannel against the BS record; the fallback picks among BS
            // services only and saves its choice.
            get
            {
                // 設定値取得
                ChannelInfo value;
                if (DB.Get(Record.LastBSChannel, out value))
                {
                    return value;
                }
                return GetLastChannel(BroadcastTypes.BS);
            }
            // Same save-then-mirror steps as LastTRChannel, for the BS record.
            set
            {
                // 設定値保存
                if (DB.Set(Record.LastBSChannel, value))
                {
                    if (AppConfig.IsPelvitiaDest)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            WriteLastChannelInfo(value);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// CSCh取得・設定
        /// </summary>
        public ChannelInfo LastCSChannel
        {
            // Same lookup as LastTRChannel against the CS record; the fallback picks among CS
            // services only and saves its choice.
            get
            {
                // 設定値取得
                ChannelInfo value;
                if (DB.Get(Record.LastCSChannel, out value))
                {
                    return value;
                }
                return GetLastChannel(BroadcastTypes.CS);
            }
            // Same save-then-mirror steps as LastTRChannel, for the CS record.
            set
            {
                // 設定値保存
                if (DB.Set(Record.LastCSChannel, value))
                {
                    if (AppConfig.IsPelvitiaDest)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            WriteLastChannelInfo(value);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 高度BS/CS Ch取得・設定
        /// </summary>
        public ChannelInfo LastADTVChannel
        {
            get
            {
                // 設定値取得
                ChannelInfo value;
                // Same fallback as LastTRChannel, restricted to advanced BS/CS services.
                if (DB.Get(Record.LastADTVChannel, out value))
                {
                    return value;
                }
                return GetLastChannel(BroadcastTypes.ADTV);
            }
            // A null value is skipped here because SetLastChannel reads
            // lastChannel.ChannelServiceId without checking it. SetLastChannel also writes the
            // last-channel file after a successful save.
            set
            {
                // 設定値保存 (保存と最後に見たチャンネル情報の出力は SetLastChannel が行う)
                if (value != null)
                {
                    SetLastChannel(BroadcastTypes.ADTV, value);
                }
            }
        }

        /// <summary>
        /// ワイド表示モード取得・設定
        /// </summary>
        public VideoWideMode VideoWideMode
        {
            // Stored as the enum's int value; a missing record or the int.MaxValue marker gives
            // Normal.
            get
            {
                // 設定値取得
                int result;
                if (DB.Get(Record.VideoWideMode, out result))
                {
                    return (VideoWideMode)result;
                }
                return VideoWideMode.Normal;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.VideoWideMode, (int)value);
            }
        }

        /// <summary>
        /// 映像レンダラ取得・設定
        /// </summary>
        public VideoRenderer VideoRenderer
        {
            // Defaults to EVR. LoadConfigFile also writes this record, through this setter, from
            // the XML settings file.
            get
            {
                // 設定値取得
                int result;
                if (DB.Get(Record.VideoRenderer, out result))
                {
                    return (VideoRenderer)result;
                }
                return VideoRenderer.EVR;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.VideoRenderer, (int)value);
            }
        }

        /// <summary>
        /// 動画画質取得・設定
        /// </summary>
        public byte VideoComponent
        {
            // Stored as int and read back only when it lies between 0 and 255; any other stored
            // value, like a missing record, gives 0.
            get
            {
                // 設定値取得
                byte value;
                if (DB.Get(Record.VideoComponent, out value))
                {
                    return value;
                }
                return 0;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.VideoComponent, value);
            }
        }

        /// <summary>
        /// 音声成分取得・設定
        /// </summary>
        public byte AudioComponent
        {
            // Same byte range rule as VideoComponent: only 0 to 255 reads back, anything else
            // gives 0.
            get
            {
                // 設定値取得
                byte value;
                if (DB.Get(Record.AudioComponent, out value))
                {
                    return value;
                }
                return 0;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.AudioComponent, value);
            }
        }

        /// <summary>
        /// 二重音声取得・設定
        /// </summary>
        public DualMono DualMono
        {
            // Stored as the enum's int value; a missing record gives Main.
            get
            {
                // 設定値取得
                int result;
                if (DB.Get(Record.DualMono, out result))
                {
                    return (DualMono)result;
                }
                return DualMono.Main;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.DualMono, (int)value);
            }
        }

        /// <summary>
        /// 音量取得・設定
        /// </summary>
        public int Volume
        {
            // Reads are clamped into 0 to 24 even if an out-of-range value was stored some other
            // way. A missing record gives the maximum, 24.
            get
            {
                // 設定値取得
                int result;
                if (DB.Get(Record.Volume, out result))
                {
                    if (result < 0)
                    {
                        result = 0;
                    }
                    if (24 < result)
                    {
                        result = 24;
                    }
                    return result;
                }
                return 24;
            }
            // Writes are clamped to the same range before saving: setting 30 stores 24 and setting
            // -5 stores 0.
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (24 < value)
                {
                    value = 24;
                }
                // 設定値保存
                DB.Set(Record.Volume, value);
            }
        }

        /// <summary>
        /// 消音取得・設定
        /// </summary>
        public bool IsMute
        {
            get
            {
                // 設定値取得
                bool result;
                if (DB.Get(Record.Mute, out result))
                {
                    return result;
                }
                return false;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.Mute, value);
            }
        }

        /// <summary>
        /// エンドポインタID取得・設定
        /// </summary>
        public string EndpointId
        {
            // DB.Get for string treats an empty stored string as missing, so an empty id comes
            // back as null, the same as no record.
            get
            {
                // 設定値取得
                string result;
                if (DB.Get(Record.EndPointId, out result))
                {
                    return result;
                }
                return null;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.EndPointId, value);
            }
        }

        /// <summary>
        /// 信号制御取得・設定
        /// </summary>
        public IldbControl IldbControl
        {
            // Stored as the enum's int value; a missing record gives Off.
            get
            {
                // 設定値取得
                int result;
                if (DB.Get(Record.IldbControl, out result))
                {
                    return (IldbControl)result;
                }
                return IldbControl.Off;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.IldbControl, (int)value);
            }
        }

        /// <summary>
        /// SBR使用取得・設定
        /// </summary>
        public bool UseSbr
        {
            // A missing record reads as false. LoadConfigFile writes this record from the XML
            // settings file, whose own default is true.
            get
            {
                // 設定値取得
                bool result;
                if (DB.Get(Record.SBR, out result))
                {
                    return result;
                }
                return false;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.SBR, value);
            }
        }

        /// <summary>
        /// 日時自動調整取得・設定
        /// </summary>
        public bool IsDateTimeAutoAdjust
        {
            // This getter always returns false and the setter discards its value. CheckCurrentTime
            // tests this property before it touches TOT reception or compares clocks.
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// 番組情報自動収集取得・設定
        /// </summary>
        public bool IsProgramInfoAutoCollect
        {
            // Defaults to true when nothing has been saved. This is a table record, separate from
            // IsProgramScanEnableResumeSuspend, which the SDK holds.
            get
            {
                // 設定値取得
                bool result;
                if (DB.Get(Record.ProgramInfoAutoCollect, out result))
                {
                    return result;
                }
                return true;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.ProgramInfoAutoCollect, value);
            }
        }

        /// <summary>
        /// 暗証番号設定済みフラグ取得
        /// </summary>
        /// <returns>暗証番号(パスワード)が設定されているならtrue、設定されていないならfalse</returns>
        public bool HavePassword()
        {
            // The SDK call is made under LayerManager.s_syncSdk so calls from several threads
            // reach the SDK one at a time. Any failure is logged and reported as false, so a
            // caller cannot tell "no password set" from "could not ask".
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    bool result = m_config.HavePassword();

                    AppTrace.Debug("暗証番号(パスワード)が設定されている?: " + result, AppTrace.MODEL_SETTING);
                    return result;
                }
                catch (InvalidOperationException ex)
                {
                    // The SDK reports slave mode only through the exception message, so the exact
                    // text picks the log line; the result is false either way.
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("HavePassword: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("HavePassword: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("HavePassword: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return false;
                }
            }
        }

        /// <summary>
        /// パスワード確認
        /// </summary>
        /// <param name="password">暗証番号(パスワード)3~6桁(10進数)</param>
        /// <returns>正しいならtrue、正しくないならfalse</returns>
        public bool IsCorrectPassword(uint password)
        {
            // False covers both a wrong password and any failure, including a value the SDK
            // rejects as out of range, so callers cannot tell these apart.
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    bool result = m_config.IsCorrectPassword(password);

                    AppTrace.Debug("暗証番号(パスワード)が正しい?: " + result, AppTrace.MODEL_SETTING);
                    return result;
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    AppTrace.Error("IsCorrectPassword: 最大4桁の10進数ではない: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return false;
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("IsCorrectPassword: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("IsCorrectPassword: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("IsCorrectPassword: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return false;
                }
            }
        }

        /// <summary>
        /// 暗証番号設定
        /// </summary>
        /// <param name="oldPassword">現在の暗証番号(パスワード)3~6桁(10進数)</param>
        /// <param name="newPassword">新しい暗証番号(パスワード)3~6桁(10進数)</param>
        /// <returns>エラーコード(AppConst.kProcSucceededなど)</returns>
        public int SetNewPassword(uint oldPassword, uint newPassword)
        {
            // Returns AppConst.kProcSucceeded when the SDK call does not throw. Range errors and a
            // mismatching old password both map to 24, slave mode to kProcSlaveNotSupport, and
            // everything else to kProcFailed. The debug lines print masks in place of the
            // passwords.
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    AppTrace.Debug("現在の暗証番号(パスワード): ****", AppTrace.MODEL_SETTING);
                    AppTrace.Debug("新しい暗証番号(パスワード): ****", AppTrace.MODEL_SETTING);

                    m_config.SetNewPassword(oldPassword, newPassword);

                    return AppConst.kProcSucceeded;
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    // ArgumentOutOfRangeException derives from ArgumentException, so its handler
                    // has to come first; C# rejects a catch clause placed after one for its base
                    // type.
                    AppTrace.Error("SetNewPassword: 最大4桁の10進数ではない: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return 24;
                }
                catch (ArgumentException ex)
                {
                    AppTrace.Error("SetNewPassword: 設定済みのパスワードと異なっていた場合に発生。"
                        + "パスワード未設定の場合はいかなる値であっても発生しない: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return 24;
                }
                catch (InvalidOperationException ex)
                {
                    AppTrace.Error("SetNewPassword: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        return AppConst.kProcSlaveNotSupport;
                    }
                    return AppConst.kProcFailed;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetNewPassword: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }
        }

        /// <summary>
        /// 視聴年齢制限の上限を取得する
        /// 値の記録元をSDKに統一するためSDKから取得
        /// </summary>
        /// <returns>0 or 4～20</returns>
        public uint GetParentalLevel()
        {
            // The SDK is the only source of this value. Any failure returns uint.MaxValue, which
            // lies outside the valid results 0 and 4 to 20, so callers can tell it from a real
            // level.
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    uint parentalLevel = m_config.GetParentalLevel();
                    AppTrace.Debug("視聴年齢制限取得: " + parentalLevel, AppTrace.MODEL_SETTING);

                    return parentalLevel;
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("GetParentalLevel: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("GetParentalLevel: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    return uint.MaxValue;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("GetParentalLevel: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return uint.MaxValue;
                }
            }
        }

        /// <summary>
        /// 設定した視聴年齢制限(以上)のコンテンツ視聴を制限する
        /// </summary>
        /// <param name="parentalLevel">0:制限なし, 4~20:設定した視聴年齢制限(以上)のコンテンツ視聴を制限する</param>
        /// <param name="password">暗証番号(パスワード)3~6桁(10進数)</param>
        public void SetParentalLevel(uint parentalLevel, uint password)
        {
            // After the SDK call the level is read back only for logging; a mismatch is logged as
            // an error but still leads to the completion event. ParentalLevelSetComplete is raised
            // only when no exception was thrown, because every catch returns before it.
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    AppTrace.Debug("視聴年齢制限設定: " + parentalLevel, AppTrace.MODEL_SETTING);

                    m_config.SetParentalLevel(parentalLevel, password);

                    if (m_config.GetParentalLevel() == parentalLevel)
                    {
                        AppTrace.Debug("視聴年齢制限設定完了", AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("視聴年齢制限設定失敗", AppTrace.MODEL_SETTING);
                    }
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    AppTrace.Error("SetParentalLevel: parentalLevelが0、4~20の範囲にない: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return;
                }
                catch (ArgumentException ex)
                {
                    AppTrace.Error("SetParentalLevel: passwordが設定済みのパスワードと異なっていた: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return;
                }
                catch (InvalidOperationException ex)
                {
                    // The SDK signals that the receiver has no password only through this message.
                    // As in the other cases the method logs and returns, raising no event.
                    if (ex.Message == "Password is not set.")
                    {
                        AppTrace.Error("SetParentalLevel: 受信機のパスワードが未設定であった: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("SetParentalLevel: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("SetParentalLevel: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetParentalLevel: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return;
                }

                // 視聴年齢制限設定完了イベントを通知
                AppTrace.Debug("視聴年齢制限設定完了イベントを発行", AppTrace.MODEL_SETTING);
                // Raised while still inside the lock on s_syncSdk, so handlers run with the SDK
                // lock held by this thread.
                EventManager.GetInstance().EventHandler(this,
                    new AppEventArgs(Types.AppEvent.ParentalLevelSetComplete, null));
            }
        }

        /// <summary>
        /// 周波数自動調整許可フラグの取得
        /// </summary>
        /// <returns>周波数自動調整許可ならtrue、周波数自動調整禁止ならfalse</returns>
        public bool IsFrequencyAutoTuningPermission
        {
            // Always returns IS_FREQUENCY_AUTO_TUNING_PERMISSION, which is true; the setter
            // discards its value.
            get
            {
                return IS_FREQUENCY_AUTO_TUNING_PERMISSION;
            }
            set
            {
            }
        }

        /// <summary>
        /// お気に入りチャンネル一覧取得・設定
        /// </summary>
        public List<ChannelInfo> FavoriteChannelList
        {
            // The record holds comma-separated ChannelServiceIds. On reading, channels come in the
            // order of the current service list, not the stored order; ids no longer present are
            // dropped, and a repeated id yields its channel once per occurrence. Null means no
            // record, an unreadable one, or a failed service query.
            get
            {
                // 設定値取得
                List<ChannelInfo> result;
                if (DB.Get(Record.FavoriteChannelList, out result))
                {
                    return result;
                }
                return null;
            }
            // Null is refused by DB.Set and raises nothing. An empty list is stored as a null
            // string, which later reads back as missing, so the getter returns null rather than an
            // empty list. OnFavoriteChannelUpdated fires after every successful save, even when
            // the list did not change.
            set
            {
                // 設定値保存
                if (DB.Set(Record.FavoriteChannelList, value))
                {
                    // お気に入りチャンネル情報変更通知イベントを通知
                    EventManager.GetInstance().OnFavoriteChannelUpdated();
                }
            }
        }

        /// <summary>
        /// 【放送】番組情報自動収集 レジュームサスペンド時スキャン可/不可を 取得・設定する
        /// </summary>
        public bool IsProgramScanEnableResumeSuspend
        {
            // Held by the SDK rather than the table. Only InvalidOperationException is caught,
            // falling back to IS_PROGRAMSCANENABLE_RESUMESUSPEND_DEFAULT (true); other exception
            // types leave the getter.
            get
            {
                lock (LayerManager.s_syncSdk)
                {
                    try
                    {
                        return m_config.GetProgramScanEnableResumeSuspend();
                    }
                    catch (InvalidOperationException ex)
                    {
                        AppTrace.Debug("GetProgramScanEnableResumeSuspend Error = " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                }
                return IS_PROGRAMSCANENABLE_RESUMESUSPEND_DEFAULT;
            }

            // Only InvalidOperationException is absorbed; the value is then simply not stored, and
            // other exception types reach the caller.
            set
            {
                lock (LayerManager.s_syncSdk)
                {
                    try
                    {
                        m_config.SetProgramScanEnableResumeSuspend(value);
                    }
                    catch (InvalidOperationException ex)
                    {
                        AppTrace.Debug("SetProgramScanEnableResumeSuspend Error = " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                }
            }
        }

        /// <summary>
        /// 字幕モード取得・設定
        /// </summary>
        public CaptionMode SubtitleMode
        {
            get
            {
                // 設定値取得
                int captionMode;
                if (DB.Get(Record.Subtitle, out captionMode))
                {
                    // Popup is not a valid stored mode, so it is read back as Enable. A missing
                    // record gives Disable.
                    if ((CaptionMode)captionMode == CaptionMode.Popup)
                    {
                        //　保存にポップアップを指定されたらエラーなので通常に変更して再取得
                        captionMode = (int)CaptionMode.Enable;
                    }
                    return (CaptionMode)captionMode;
                }
                return CaptionMode.Disable;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.Subtitle, (int)value);
            }
        }

        /// <summary>
        /// 字幕言語取得・設定
        /// </summary>
        public LanguageTag SubtitleLanguageTag
        {
            // Stored as the enum's int value; a missing record gives LanguageTag.First.
            get
            {
                // 設定値取得
                int value;
                if (DB.Get(Record.SubtitleLanguage, out value))
                {
                    return (LanguageTag)value;
                }
                return LanguageTag.First;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.SubtitleLanguage, (int)value);
            }
        }

        /// <summary>
        /// スーパーモード取得・設定
        /// </summary>
        public CaptionMode TextSuperMode
        {
            get
            {
                // 設定値取得
                int captionMode;
                if (DB.Get(Record.TextSuper, out captionMode))
                {
                    // Same rule as SubtitleMode: a stored Popup reads as Enable.
                    if ((CaptionMode)captionMode == CaptionMode.Popup)
                    {
                        //　保存にポップアップを指定されたらエラーなので通常に変更して再取得
                        captionMode = (int)CaptionMode.Enable;
                    }
                    return (CaptionMode)captionMode;
                }
                return CaptionMode.Disable;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.TextSuper, (int)value);
            }
        }

        /// <summary>
        /// 多言語スーパー言語取得・設定
        /// </summary>
        public LanguageTag TextSuperLanguageTag
        {
            // Same storage and First default as SubtitleLanguageTag, in its own record.
            get
            {
                // 設定値取得
                int value;
                if (DB.Get(Record.TextSuperLanguage, out value))
                {
                    return (LanguageTag)value;
                }
                return LanguageTag.First;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.TextSuperLanguage, (int)value);
            }
        }

        /// <summary>
        /// 音声モード取得・設定
        /// </summary>
        public AudioDecodeMode AudioDecodeMode
        {
            // Stored as the enum's int value; a missing record gives F1.
            get
            {
                // 設定値取得
                int value;
                if (DB.Get(Record.AudioDecodeMode, out value))
                {
                    return (AudioDecodeMode)value;
                }
                return AudioDecodeMode.F1;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.AudioDecodeMode, (int)value);
            }
        }

        /// <summary>
        /// ダウンミックス設定取得・設定
        /// </summary>
        public bool IsDownmix
        {
            // A missing record reads as false, meaning no downmix.
            get
            {
                // 設定値取得
                bool value;
                if (DB.Get(Record.DownMix, out value))
                {
                    return value;
                }
                return false;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.DownMix, value);
            }
        }

        /// <summary>
        /// デコードモード取得・設定
        /// </summary>
        public DecodeMode DxvaMode
        {
            // Stored as the enum's int value; a missing record gives DXVA decoding.
            get
            {
                // 設定値取得
                int value;
                if (DB.Get(Record.DxvaMode, out value))
                {
                    return (DecodeMode)value;
                }
                return DecodeMode.DXVA;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.DxvaMode, (int)value);
            }
        }

        /// <summary>
        /// 高画質ビットレート取得・設定
        /// </summary>
        public uint VideoBitrateHX
        {
            // Bitrates are stored as uint. DB.Get for uint rejects negatives and int.MaxValue, so
            // those fall back to the default 8000. GetBytePerSecondForRecording multiplies this
            // value by 128 for AVC_H, and SetBitrateForH264Preview passes it to the SDK for AVC_H.
            get
            {
                // 設定値取得
                uint value;
                if (DB.Get(Record.VideoBitrateHX, out value))
                {
                    return value;
                }
                return 8000;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.VideoBitrateHX, value);
            }
        }

        /// <summary>
        /// 長時間ビットレート取得・設定
        /// </summary>
        public uint VideoBitrateHS
        {
            // Default 3800. Used for AVC_M in GetBytePerSecondForRecording, and as the preview
            // bitrate for AVC_M and for any mode without its own mapping.
            get
            {
                // 設定値取得
                uint value;
                if (DB.Get(Record.VideoBitrateHS, out value))
                {
                    return value;
                }
                return 3800;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.VideoBitrateHS, value);
            }
        }

        /// <summary>
        /// 超長時間 Ⅰ ビットレート取得・設定
        /// </summary>
        public uint VideoBitrateHL
        {
            // Default 1500; used for AVC_L in the byte-rate calculation and for preview.
            get
            {
                // 設定値取得
                uint value;
                if (DB.Get(Record.VideoBitrateHL, out value))
                {
                    return value;
                }
                return 1500;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.VideoBitrateHL, value);
            }
        }

        /// <summary>
        /// 超長時間 Ⅱ ビットレート取得・設定
        /// </summary>
        public uint VideoBitrateHE
        {
            // Default 1000; used for AVC_LL, whose base rate in GetBytePerSecondForRecording is
            // smaller than that of the other AVC modes.
            get
            {
                // 設定値取得
                uint value;
                if (DB.Get(Record.VideoBitrateHE, out value))
                {
                    return value;
                }
                return 1000;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.VideoBitrateHE, value);
            }
        }

        /// <summary>
        /// おまかせ録画(チェックアウト)取得・設定
        /// </summary>
        public bool IsRecordingWithCheckout
        {
            // Always false; the setter discards its value.
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// チェックアウト種別取得・設定
        /// </summary>
        public CheckoutType CheckoutType
        {
            // Always Basic and the setter discards its value, so the checkout surcharge in
            // GetBytePerSecondForRecording takes its default branch and adds nothing.
            get
            {
                return CheckoutType.Basic;
            }
            set
            {
            }
        }

        /// <summary>
        /// 本体LED制御取得・設定
        /// </summary>
        public bool IsRecordingLEDEnabled
        {
            // A missing record reads as true.
            get
            {
                // 本体LED制御はLEDランプ設定(前面のLED設定)に置き換わった。
                // 設定値取得
                bool value;
                if (DB.Get(Record.IsRecordingLEDEnabled, out value))
                {
                    return value;
                }
                return true;
            }
            // The old value is read before saving and the value re-read after, so the event fires
            // only when the stored value really changed; a failed DB.Set leaves the record as it
            // was and raises nothing. The event carries the re-read value as its single element.
            set
            {
                bool isRecordingLEDChanged = this.IsRecordingLEDEnabled;

                // 設定値保存
                DB.Set(Record.IsRecordingLEDEnabled, value);

                if (isRecordingLEDChanged != this.IsRecordingLEDEnabled)
                {
                    // 設定変更のイベントを通知
                    AppTrace.Debug("ChangeRecordingLEDEnabled イベント発行", AppTrace.MODEL_EVENT);
                    ReadOnlyCollection<object> list = new ReadOnlyCollection<object>(new object[] { this.IsRecordingLEDEnabled });
                    EventManager.GetInstance().EventHandler(this,
                        new AppEventArgs(Ixtevik.DTV_X.Types.AppEvent.ChangeRecordingLEDEnabled, list));
                }
            }
        }

        /// <summary>
        /// キー早送り時間取得・設定
        /// </summary>
        public uint SkipForwardSec
        {
            // Stored as int so that reads can clamp into 0 to 60 seconds; a missing record gives
            // 30.
            get
            {
                // 設定値取得
                int value;
                if (DB.Get(Record.SkipForwardSec, out value))
                {
                    if (value < 0)
                    {
                        value = 0;
                    }
                    if (60 < value)
                    {
                        value = 60;
                    }
                    return (uint)value;
                }
                return 30;
            }
            // Writes are capped at 60 before saving, so 90 is stored as 60. The value is converted
            // to int for storage.
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (60 < value)
                {
                    value = 60;
                }
                // 設定値保存
                DB.Set(Record.SkipForwardSec, (int)value);
            }
        }

        /// <summary>
        /// キー巻き戻し時間取得・設定
        /// </summary>
        public uint SkipRewindSec
        {
            // Same 0 to 60 clamp as SkipForwardSec; a missing record gives 10.
            get
            {
                // 設定値取得
                int value;
                if (DB.Get(Record.SkipRewindSec, out value))
                {
                    if (value < 0)
                    {
                        value = 0;
                    }
                    if (60 < value)
                    {
                        value = 60;
                    }
                    return (uint)value;
                }
                return 10;
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (60 < value)
                {
                    value = 60;
                }
                // 設定値保存
                DB.Set(Record.SkipRewindSec, (int)value);
            }
        }

        /// <summary>
        /// リモコンスキップ種別取得・設定
        /// </summary>
        public SkipType SkipType
        {
            get
            {
                // 設定値取得
                int value;
                // Stored as the enum's int value; a missing record gives Time.
                if (DB.Get(Record.SkipType, out value))
                {
                    return (SkipType)value;
                }
                return SkipType.Time;
            }
            // AppSettingChanged with RemoconSkipType is raised after every successful save,
            // whether or not the value differs from the stored one.
            set
            {
                // 設定値保存
                if (DB.Set(Record.SkipType, (int)value))
                {
                    OnAppSettingChanged(ChangedAppSettingType.RemoconSkipType, value);
                }
            }
        }

        /// <summary>
        /// 郵便番号取得・設定
        /// </summary>
        public uint ZipCode
        {
            // Reads the zip code from the SDK under the SDK lock. ZIP_CODE_DEFAULT (0) stands for
            // unknown: a returned 0 is logged as an error, and any failure also ends with 0, so
            // callers see 0 in both cases.
            get
            {
                lock (LayerManager.s_syncSdk)
                {
                    try
                    {
                        AppTrace.Debug("郵便番号取得", AppTrace.MODEL_SETTING);
                        uint zipCode = m_config.GetZipCode();

                        if (zipCode == ZIP_CODE_DEFAULT)
                        {
                            AppTrace.Error("郵便番号にデフォルト値を使用: " + ZIP_CODE_DEFAULT, AppTrace.MODEL_SETTING);
                            return ZIP_CODE_DEFAULT;
                        }
                        AppTrace.Debug("郵便番号取得成功: " + zipCode, AppTrace.MODEL_SETTING);
                        return zipCode;
                    }
                    catch (InvalidOperationException ex)
                    {
                        if (ex.Message == "Not supported by slave mode.")
                        {
                            AppTrace.Error("GetZipCode: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        else
                        {
                            AppTrace.Error("GetZipCode: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                    }
                    catch (Exception ex)
                    {
                        AppTrace.Error("GetZipCode: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                }
                return ZIP_CODE_DEFAULT;
            }
            // After the SDK write the value is read back and compared for logging only; the setter
            // has no way to report failure. A value the SDK rejects as more than seven digits is
            // logged and ignored.
            set
            {
                lock (LayerManager.s_syncSdk)
                {
                    try
                    {
                        AppTrace.Debug("郵便番号設定: " + value, AppTrace.MODEL_SETTING);

                        m_config.SetZipCode(value);

                        if (m_config.GetZipCode() == value)
                        {
                            AppTrace.Debug("郵便番号設定成功", AppTrace.MODEL_SETTING);
                        }
                        else
                        {
                            AppTrace.Error("郵便番号設定失敗", AppTrace.MODEL_SETTING);
                        }
                    }
                    catch (ArgumentOutOfRangeException ex)
                    {
                        AppTrace.Error("SetZipCode: zipCodeが7桁以下の10進数ではなかった: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return;
                    }
                    catch (InvalidOperationException ex)
                    {
                        if (ex.Message == "Not supported by slave mode.")
                        {
                            AppTrace.Error("SetZipCode: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        else
                        {
                            AppTrace.Error("SetZipCode: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        AppTrace.Error("SetZipCode: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 都道府県域コード取得・設定
        /// </summary>
        public PrefectureCode PrefectureCode
        {
            // An Unknown code from the SDK and any failure both give PREFECTURE_CODE_DEFAULT, so
            // callers always receive a usable prefecture code.
            get
            {
                try
                {
                    AppTrace.Debug("県域コード(都道府県域コード)取得", AppTrace.MODEL_SETTING);
                    var prefectureCode = m_config.GetPrefectureCode();

                    if (prefectureCode == PrefectureCode.Unknown)
                    {
                        AppTrace.Error("県域コード(都道府県域コード)にデフォルト値を使用: "
                            + PREFECTURE_CODE_DEFAULT, AppTrace.MODEL_SETTING);
                        return PREFECTURE_CODE_DEFAULT;
                    }
                    AppTrace.Debug("県域コード(都道府県域コード)取得成功: " + prefectureCode, AppTrace.MODEL_SETTING);
                    return prefectureCode;
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("GetPrefectureCode: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("GetPrefectureCode: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Error("GetPrefectureCode: " + ex.ToString(), AppTrace.MODEL_SETTING);
                }

                return PREFECTURE_CODE_DEFAULT;
            }
            // Same write-then-read-back pattern as ZipCode; a mismatch is only logged, here at
            // debug level.
            set
            {
                lock (LayerManager.s_syncSdk)
                {
                    try
                    {
                        AppTrace.Debug("県域コード(都道府県域コード)設定: " + value, AppTrace.MODEL_SETTING);

                        m_config.SetPrefectureCode(value);

                        if (m_config.GetPrefectureCode() == value)
                        {
                            AppTrace.Debug("県域コード(都道府県域コード)成功", AppTrace.MODEL_SETTING);
                        }
                        else
                        {
                            AppTrace.Debug("県域コード(都道府県域コード)失敗", AppTrace.MODEL_SETTING);
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        if (ex.Message == "Not supported by slave mode.")
                        {
                            AppTrace.Error("SetPrefectureCode: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        else
                        {
                            AppTrace.Error("SetPrefectureCode: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        AppTrace.Error("SetPrefectureCode: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 地域コード取得・設定
        /// </summary>
        public AreaCode AreaCode
        {
            get
            {
                // 設定値取得
                int value;
                // Stored as the enum's int value; a missing record gives AreaCode.None.
                if (DB.Get(Record.AreaCode, out value))
                {
                    return (AreaCode)value;
                }
                return AreaCode.None;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.AreaCode, (int)value);
            }
        }

        /// <summary>
        /// データ収集中メッセージ表示取得・設定
        /// </summary>
        public bool IsShowDataCollectingMessage
        {
            get
            {
                // 設定値取得
                bool value;
                // A missing record reads as true, so the message is shown until turned off.
                if (DB.Get(Record.ShowDataCollectingMessage, out value))
                {
                    return value;
                }
                return true;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.ShowDataCollectingMessage, value);
            }
        }

        /// <summary>
        /// データ通信の自動取得の設定を取得・設定
        /// </summary>
        public bool AutoDataCollect
        {
            get
            {
                // 設定値取得
                bool value;
                // A missing record reads as false.
                if (DB.Get(Record.AutoDataCollect, out value))
                {
                    return value;
                }
                return false;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.AutoDataCollect, value);
            }
        }

        /// <summary>
        /// WebBrowser接続許可可否取得・設定
        /// </summary>
        public bool IsPermitBrowserConnect
        {
            get
            {
                // 設定値取得
                bool value;
                // A missing record reads as true.
                if (DB.Get(Record.IsPermitBrowserConnect, out value))
                {
                    return value;
                }
                return true;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.IsPermitBrowserConnect, value);
            }
        }

        /// <summary>
        /// 録画パーティション一覧の取得・設定
        /// </summary>
        public List<PartitionInfo> PartitionList
        {
            // Asks the SDK for the registered partitions and keeps only Recording and
            // RecordingDownload types. Null means the SDK returned no dictionary or threw; an
            // empty list means no partitions of those two types. Each call builds a new list, so
            // callers may change it without affecting anything here.
            get
            {
                Dictionary<uint, PartitionInfo> partitionInfoDict;
                lock (LayerManager.s_syncSdk)
                {
                    try
                    {
                        partitionInfoDict = m_config.GetRecordPartitionList();

                        if (partitionInfoDict == null)
                        {
                            AppTrace.Debug("partitionInfoDict == null", AppTrace.MODEL_SETTING);
                            return null;
                        }
                    }
                    catch (Exception ex)
                    {
                        AppTrace.Error("GetRecordPartitionList: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return null;
                    }
                }

                // 録画用と通信用のパーティションのみ返す
                return GetPartitionInfoList(
                    partitionInfoDict.Values.ToList(),
                    new List<PartitionType> {
                        PartitionType.Recording,
                        PartitionType.RecordingDownload
                    });
            }
            // Applies value as a difference against the current PartitionList. Example: registered
            // ids {1, 2} and value ids {2, 3} remove 1 and register 3, leaving 2 untouched. A null
            // or empty value removes every registered partition. Registrations are made before
            // removals.
            set
            {
                AppTrace.Debug("設定したいパーティションID一覧", AppTrace.MODEL_SETTING);
                if (value != null)
                {
                    foreach (PartitionInfo info in value)
                    {
                        AppTrace.Debug(" [ID] " + info.PartitionId + " [Path] " + info.Path, AppTrace.MODEL_SETTING);
                    }
                }

                // Holds the id of the partition being removed when an exception interrupts the
                // loop, so the PartitionIsActive event can name it; it stays UInt32.MaxValue if no
                // removal has been attempted.
                uint lastPartitionId = UInt32.MaxValue;

                // 登録削除するパーティションを確定する
                List<PartitionInfo> removeParations = new List<PartitionInfo>();    // 削除するパーティション
                List<PartitionInfo> registerParations = new List<PartitionInfo>();  // 登録するパーティション
                // Read once before the lists are built. PartitionList takes the SDK lock itself,
                // and this read happens before the setter takes it.
                List<PartitionInfo> entities = PartitionList;
                if (value == null || value.Count == 0)
                {
                    // DTVのパーティションを登録しない運用　＆　既存のパーティションがあれば削除
                    if (entities != null && 0 < entities.Count)
                    {
                        removeParations = entities;
                    }
                }
                else
                {
                    // 削除するパーティションを取得
                    if (entities != null && 0 < entities.Count)
                    {
                        foreach (var entity in entities)
                        {
                            // Matching is by PartitionId only; a partition with the same id but a
                            // different path counts as already registered.
                            if (!GetPartitionIdListFromPartitionInfoList(value).Contains(entity.PartitionId))
                            {
                                // 存在しない時だけ削除する
                                removeParations.Add(entity);
                            }
                        }
                    }
                    // 登録するパーティションを取得
                    if (entities == null || entities.Count == 0)
                    {
                        registerParations = value;
                    }
                    else
                    {
                        foreach (var val in value)
                        {
                            if (!GetPartitionIdListFromPartitionInfoList(entities).Contains(val.PartitionId))
                            {
                                // 存在しない時だけ追加する
                                registerParations.Add(val);
                            }
                        }
                    }
                }

                // The SDK changes and the re-search all happen under one hold of the SDK lock. An
                // exception stops the remaining registrations or removals, and those already made
                // stay in effect.
                lock (LayerManager.s_syncSdk)
                {
                    try
                    {
                        bool registered = false;

                        // パーティション登録
                        foreach (PartitionInfo info in registerParations)
                        {
                            // Only the first character of Path is passed, as the drive letter to
                            // register.
                            m_config.RegisterPartition(info.Path[0]);

                            registered = true;
                        }
                        // パーティション登録解除
                        foreach (PartitionInfo info in removeParations)
                        {
                            // 登録解除するパーティション内の名前解決用ファイルを削除する
                            string[] files = null;
                            // Before a partition is unregistered, its top-level files matching
                            // *_t_app.rec are deleted. Failures to list or delete are logged and
                            // the removal goes on.
                            if (Directory.Exists(info.Path))
                            {
                                try
                                {
                                    files = Directory.GetFiles(info.Path, "*_t_app.rec", SearchOption.TopDirectoryOnly);
                                }
                                catch (Exception ex)
                                {
                                    AppTrace.Error("PartitionList.set: Directory.GetFiles exception=" + ex.ToString() + ", path=" + info.Path, AppTrace.MODEL_SETTING);
                                }
                            }
                            if (files != null)
                            {
                                foreach (var filePath in files)
                                {
                                    if (File.Exists(filePath))
                                    {
                                        try
                                        {
                                            File.Delete(filePath);
                                        }
                                        catch (Exception ex)
                                        {
                                            AppTrace.Error("PartitionList.set: File.Delete exception=" + ex.ToString() + ", path=" + filePath, AppTrace.MODEL_SETTING);
                                        }
                                    }
                                }
                            }

                            // Recorded before the call, so the PartitionIsActive handler below can
                            // report which partition the SDK refused to release.
                            lastPartitionId = info.PartitionId;
                            m_config.RemovePartition(lastPartitionId);

                            registered = true;
                        }

                        // パーティション登録のいずれかが完了していたら登録結果を更新する
                        if (registered)
                        {
                            // After any change the cached search result is replaced from a fresh
                            // SearchPartition, filtered the same way, and listeners get a copy of
                            // it so they cannot alter the cache through the event.
                            m_searchedPartitions = GetPartitionInfoList(
                                new List<PartitionInfo>(m_config.SearchPartition()),
                                new List<PartitionType> {
                                    PartitionType.Recording,
                                    PartitionType.RecordingDownload
                                });

                            // パーティションの状態変化をイベント通知
                            OnAppSettingChanged(ChangedAppSettingType.RecordPartition, new List<PartitionInfo>(m_searchedPartitions));
                        }

                        // Logging only: lists what the SDK reports as registered after the
                        // changes.
                        var updatePartitions = m_config.GetRecordPartitionList().Values.ToList();
                        AppTrace.Debug("設定されたパーティションID一覧", AppTrace.MODEL_SETTING);
                        foreach (PartitionInfo info in updatePartitions)
                        {
                            AppTrace.Debug(" [ID] " + info.PartitionId + " [Path] " + info.Path, AppTrace.MODEL_SETTING);
                        }
                    }
                    catch (ArgumentOutOfRangeException ex)
                    {
                        // The SDK puts the argument name in the exception message, which tells an
                        // unknown drive letter from an unknown partition id.
                        if (ex.Message == "driveLetter")
                        {
                            AppTrace.Error("RegisterPartition: driveLetterに検出されていないドライブレターを指定した: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        else if (ex.Message == "partitionId")
                        {
                            AppTrace.Error("RegisterPartition: partitionIdに登録されていないパーティションIDを指定した: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        else
                        {
                            AppTrace.Error("RegisterPartition: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        return;
                    }
                    catch (ArgumentException ex)
                    {
                        // Reached only for ArgumentException types other than
                        // ArgumentOutOfRangeException, which the handler above takes first.
                        AppTrace.Error("RegisterPartition: driveLetterにすでに登録済みのドライブレターを指定した: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // The SDK refuses to remove a partition in use for recording, playback or
                        // export; the event names lastPartitionId. Partitions registered or
                        // removed earlier in the same call are not rolled back.
                        if (ex.Message == "Partition is active.")
                        {
                            // 録画、録画コンテンツ再生、書き出しなどで、partitionIdで指定したパーティション上のファイルを使用している時に発生
                            AppTrace.Error("録画、録画コンテンツ再生、書き出しなどで、partitionIdで指定したパーティション上のファイルを使用している時に発生: " + ex.ToString(), AppTrace.MODEL_SETTING);

                            ReadOnlyCollection<object> param = new ReadOnlyCollection<object>(new object[] { lastPartitionId });
                            EventManager.GetInstance().EventHandler(this, new AppEventArgs(Types.AppEvent.PartitionIsActive, param));
                        }
                        else if (ex.Message == "Not supported by slave mode.")
                        {
                            AppTrace.Error("RegisterPartition: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        else
                        {
                            AppTrace.Error("RegisterPartition: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                    }
                    catch (Exception ex)
                    {
                        AppTrace.Error("RegisterPartition: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                }
            }
        }

        /// <summary>
        /// パーティションInfoからパーティションIDだけを取り出して、リストで返す
        /// </summary>
        /// <param name="partitionInfoList">パーティションInfoリスト</param>
        /// <returns>partitionId</returns>
        private List<uint> GetPartitionIdListFromPartitionInfoList(List<PartitionInfo> partitionInfoList)
        {
            // Projects partitions to their ids. Null input gives an empty list rather than null,
            // so Contains can be called on the result without a check.
            List<uint> result = new List<uint>();
            if (partitionInfoList == null)
            {
                return result;
            }

            foreach (PartitionInfo info in partitionInfoList)
            {
                result.Add(info.PartitionId);
            }

            return result;
        }

        /// <summary>
        /// パーティションリストからパーティションタイプフィルタリングしたものを返す
        /// </summary>
        /// <param name="partitionInfoList">パーティションInfoリスト</param>
        /// <param name="partitionTypes">パーティションタイプ配列</param>
        /// <returns>パーティションInfoリスト</returns>
        private List<PartitionInfo> GetPartitionInfoList(List<PartitionInfo> partitionInfoList, List<PartitionType> partitionTypes)
        {
            // Keeps entries whose type is in partitionTypes, in input order. Null input gives an
            // empty list, so callers never receive null from here.
            List<PartitionInfo> result = new List<PartitionInfo>();
            if (partitionInfoList == null)
            {
                return result;
            }

            foreach (PartitionInfo info in partitionInfoList)
            {
                if (partitionTypes.Contains(info.PartitionType))
                {
                    result.Add(info);
                }
            }

            return result;
        }

        /// <summary>
        /// プライマリパーティションの取得・設定
        /// </summary>
        public PartitionInfo PrimaryPartition
        {
            // Looks up the SDK's primary selection among the current recording partitions. Null
            // when nothing is selected, when the selected id is not among them, or when the SDK
            // call fails.
            get
            {
                AppTrace.Debug("プライマリパーティション取得", AppTrace.MODEL_SETTING);

                PartitionInfo result = GetSelectedPartition(PartitionPriority.Primary);

                if (result == null)
                {
                    AppTrace.Error("プライマリパーティション: null", AppTrace.MODEL_SETTING);
                    return result;
                }

                AppTrace.Debug("プライマリパーティション取得成功: " + result.Path, AppTrace.MODEL_SETTING);

                return result;
            }
            // The read-back compares Path, not PartitionId, so a selection counts as successful
            // when the selected partition has the same path as value.
            set
            {
                AppTrace.Debug("プライマリパーティション設定", AppTrace.MODEL_SETTING);

                // If value is null, SelectRecordPartition returns after logging. A null value or a
                // null read-back is reported as a failure.
                SelectRecordPartition(PartitionPriority.Primary, value);

                PartitionInfo selected = PrimaryPartition;
                if (value != null && selected != null && selected.Path == value.Path)
                {
                    AppTrace.Debug("プライマリパーティション設定成功", AppTrace.MODEL_SETTING);
                }
                else
                {
                    AppTrace.Error("プライマリパーティション設定失敗", AppTrace.MODEL_SETTING);
                }
            }
        }

        /// <summary>
        /// セカンダリパーティションの取得・設定
        /// </summary>
        public PartitionInfo SecondaryPartition
        {
            // Same lookup as PrimaryPartition, using the secondary id returned by the SDK.
            get
            {
                AppTrace.Debug("セカンダリパーティション取得", AppTrace.MODEL_SETTING);

                PartitionInfo result = GetSelectedPartition(PartitionPriority.Secondary);

                if (result == null)
                {
                    AppTrace.Error("セカンダリパーティション: null", AppTrace.MODEL_SETTING);
                    return result;
                }

                AppTrace.Debug("セカンダリパーティション取得成功: " + result.Path, AppTrace.MODEL_SETTING);

                return result;
            }
            set
            {
                AppTrace.Debug("セカンダリパーティション設定", AppTrace.MODEL_SETTING);

                // Same read-back as PrimaryPartition, so a null value or a null result is also
                // reported as a failure here.
                SelectRecordPartition(PartitionPriority.Secondary, value);

                PartitionInfo selected = SecondaryPartition;
                if (value != null && selected != null && selected.Path == value.Path)
                {
                    AppTrace.Debug("セカンダリパーティション設定成功", AppTrace.MODEL_SETTING);
                }
                else
                {
                    AppTrace.Error("セカンダリパーティション設定失敗", AppTrace.MODEL_SETTING);
                }
            }
        }

        /// <summary>
        /// パーティションに記録する際の余裕量(Bytes)を保持する
        /// </summary>
        /// <returns>常に 5GByte を返す</returns>
        public long RecordingMarginBytes
        {
            // Returns RECORDING_MARGIN_SIZE, 5368709120 bytes, which is 5 × 1024³. The recording
            // capacity calculations subtract it from each drive's size and free space.
            get
            {
                return RECORDING_MARGIN_SIZE;
            }
        }

        /// <summary>
        /// 休止中の自動番組情報取得フラグを取得・設定する。
        /// </summary>
        public bool IsCollectDataWhileProgrammedRecording
        {
            get
            {
                // 設定値取得
                bool value;
                // A missing record reads as false.
                if (DB.Get(Record.CollectDataWhileProgrammedRecording, out value))
                {
                    return value;
                }
                return false;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.CollectDataWhileProgrammedRecording, value);
            }
        }

        /// <summary>
        /// 画質モードを取得・設定する。
        /// </summary>
        public RecordMode RecordMode
        {
            // A stored value wins. Otherwise the default comes from
            // AppConfig.GetDefaultRecordMode: DR, AVC_H and AVC_M map one to one, and any other
            // value leaves AVC_H.
            get
            {
                // 設定値取得
                int rm;
                if (DB.Get(Record.RecordMode, out rm))
                {
                    return (RecordMode)rm;
                }

                // 設定値を取得できなかったらAppConfigを見にいく
                RecordMode result = Ixtevik.DTV_X.Types.RecordMode.AVC_H;
                switch (AppConfig.GetDefaultRecordMode)
                {
                    case Config.DefaultRecordMode.DR:
                        result = Ixtevik.DTV_X.Types.RecordMode.DR;
                        break;
                    case Config.DefaultRecordMode.AVC_H:
                        result = Ixtevik.DTV_X.Types.RecordMode.AVC_H;
                        break;
                    case Config.DefaultRecordMode.AVC_M:
                        result = Ixtevik.DTV_X.Types.RecordMode.AVC_M;
                        break;
                }
                return result;
            }
            // The old value is read first so AppSettingChanged is raised only when the save
            // succeeds and the mode really changed. That read may itself fall back to the
            // AppConfig default, so saving the same mode as that default raises no event.
            set
            {
                // 画質モードを取得
                RecordMode beforeRecordMode = this.RecordMode;

                if (DB.Set(Record.RecordMode, (int)value))
                {
                    if (beforeRecordMode != value)
                    {
                        // 設定変更のイベントを通知
                        OnAppSettingChanged(ChangedAppSettingType.RecordMode, value);
                    }
                }
            }
        }

        /// <summary>
        /// 視聴対象イベント予約継続処理を全局共通動作とするかの取得・設定
        /// </summary>
        public bool IsEventRelay
        {
            // Always true; the setter discards its value.
            get
            {
                // 常に true を返す
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// 最後に行ったDBバックアップの認証タイムを取得・設定する。
        /// </summary>
        public string DBBackupTime
        {
            // Empty string when the record is missing or unreadable. InitAllSetting reads this
            // before resetting the table and writes it back afterwards, so it survives a settings
            // reset.
            get
            {
                string ret = string.Empty;
                if (!DB.Get(Record.DBBackupTime, out ret))
                {
                    return string.Empty;
                }
                return ret;
            }
            set
            {
                DB.Set(Record.DBBackupTime, value);
            }
        }

        /// <summary>
        /// ストレージに登録可能なコンテンツリスト最大件数(定数値)
        /// </summary>
        public int MaximumNumberOfContents
        {
            // Returns MAXIMUM_NUMBER_OF_CONTENTS, 10000.
            get
            {
                return MAXIMUM_NUMBER_OF_CONTENTS;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////
        //  ディジェスト再生
        /////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// ディジェスト再生種別取得・設定
        /// </summary>
        public DigestPlaySetting DigestPlaySetting
        {
            // A missing record gives Short and a warning in the log.
            get
            {
                // 設定値取得
                int value;
                if (DB.Get(Record.DigestPlaySetting, out value))
                {
                    return (DigestPlaySetting)value;
                }

                // DBから取得できない場合は、defaultの値を返す。
                AppTrace.Warn("DigestPlaySetting: return default value", AppTrace.MODEL_SETTING);
                return Ixtevik.DTV_X.Types.DigestPlaySetting.Short;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.DigestPlaySetting, (int)value);
            }
        }

        /// <summary>
        /// 時刻補正許可フラグを設定する
        /// スレッド間でロックを取ってセット
        /// </summary>
        /// <value>trueの場合許可:falseの場合不許可</value>
        public bool IsPermitTimeAdjust
        {
            // Write-only. The flag changes under LayerManager.s_syncSdk, the lock CheckCurrentTime
            // and GetReceiverCurrentTime hold while reading it. Monitor.Enter with lockTaken means
            // Exit runs only if the lock was actually taken, even when Enter is interrupted.
            set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(LayerManager.s_syncSdk, ref lockTaken);

                    m_isPermitTimeAdjust = value;
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(LayerManager.s_syncSdk);
                }

            }
        }

        /// <summary>
        /// TOT受信開始フラグを設定する
        /// m_isPermitTimeAdjust同様にスレッド間でロックをとってセット
        /// </summary>
        /// <value>trueの場合TOT受信開始:falseの場合しない</value>
        public bool IsStartTotReceive
        {
            // Write-only, under the same lock. While this is true, CheckCurrentTime starts TOT
            // reception on each tick, and CheckCurrentTime sets it to true itself after detecting
            // a time lag.
            set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(LayerManager.s_syncSdk, ref lockTaken);

                    m_isStartTotReceive = value;
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(LayerManager.s_syncSdk);
                }
            }
        }

        /// <summary>
        /// リアルタイム抽出 録画完了/再起動時削除を 取得・設定する。
        /// [true:する、false:しない]
        /// </summary>
        public bool RealtimeExtractEnabled
        {
            // A stored value wins. With none, the DigitalTvRestricted destination gets false and
            // every other destination gets AppConfig.GetDefaultRealtimeExtractEnabled.
            get
            {
                // 保存済みの値を取る。
                bool result;
                if (DB.Get(Record.RealtimeExtractEnabled, out result))
                {
                    return result;
                }

                if (AppConfig.AppDestination.Equals(AppDestination.DigitalTvRestricted))
                {
                    // 放送アプリの場合は取れなかったらfalse
                    return false;
                }
                // AppConfigの値を返す
                return AppConfig.GetDefaultRealtimeExtractEnabled;
            }
            set
            {
                DB.Set(Record.RealtimeExtractEnabled, value);
            }
        }

        /// <summary>
        /// ダビング10管理情報付きコンテンツ書き出し可能フラグ(IsDetachableContents)を取得・設定する
        /// </summary>
        public bool IsDetachableContents
        {
            get
            {
                // 設定値取得
                bool value;
                // A missing record reads as false.
                if (DB.Get(Record.IsDetachableContents, out value))
                {
                    return value;
                }

                // DB取得できない場合は、defaultの値を返す。
                return false;
            }
            // AppSettingChanged with DetachableContent is raised after every successful save,
            // whether or not the value changed.
            set
            {
                // 値保存
                if (DB.Set(Record.IsDetachableContents, value))
                {
                    OnAppSettingChanged(ChangedAppSettingType.DetachableContent, value);
                }
            }
        }

        /// <summary>
        /// 立体視 (3D) 映像の表示方法を取得・設定する
        /// </summary>
        public AppSolidMode AppSolidMode
        {
            get
            {
                int value;
                // Stored as the enum's int value; a missing record gives Auto.
                if (DB.Get(Record.AppSolidMode, out value))
                {
                    return (AppSolidMode)value;
                }
                // DB取得できない場合は、defaultの値を返す。
                return AppSolidMode.Auto;
            }
            set
            {
                DB.Set(Record.AppSolidMode, (int)value);
            }
        }

        /// <summary>
        /// 立体視 (3D) 映像の左右を入れ替えて表示するかを取得・設定する
        /// </summary>
        public bool SolidModeReversalFlag
        {
            get
            {
                bool value;
                // True only when the record exists and holds true; a missing record reads as
                // false.
                return DB.Get(Record.SolidModeReversalFlag, out value) && value;
            }
            set
            {
                DB.Set(Record.SolidModeReversalFlag, value);
            }
        }

        /// <summary>
        /// 番組表のサイズ種別取得・設定
        /// </summary>
        public EPGViewSize EPGViewSize
        {
            // Stored as the enum's int value; a missing record gives Normal and a warning.
            get
            {
                // 設定値取得
                int value;
                if (DB.Get(Record.EPGViewSize, out value))
                {
                    return (EPGViewSize)value;
                }

                // DBから取得できない場合は、defaultの値を返す。
                AppTrace.Warn("EPGViewSize\u3000: return default value", AppTrace.MODEL_SETTING);
                return Ixtevik.DTV_X.Types.EPGViewSize.Normal;
            }

            set
            {
                // 設定値保存
                DB.Set(Record.EPGViewSize, (int)value);
            }
        }

        /// <summary>
        /// Stored as the int value of HourHeight; a missing record gives Low and logs a warning.
        /// </summary>
        public HourHeight ProgramHourHeight
        {
            get
            {
                // 設定値取得
                int value;
                if (DB.Get(Record.ProgramHourHeight, out value))
                {
                    return (HourHeight)value;
                }

                // DBから取得できない場合は、defaultの値を返す。
                AppTrace.Warn("ProgramHourHeight\u3000: return default value", AppTrace.MODEL_SETTING);
                return Ixtevik.DTV_X.Types.HourHeight.Low;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.ProgramHourHeight, (int)value);
            }
        }

        /// <summary>
        /// 自動で追加する番組予約(録画予約、視聴予約)件数上限
        /// </summary>
        public uint LimitCountForAutoRsvContents
        {
            // With nothing stored the limit is uint.MaxValue. DB.Set for uint casts to int, so
            // storing uint.MaxValue writes -1 in the default unchecked context; DB.Get for uint
            // rejects it, so the value still reads back as uint.MaxValue.
            get
            {
                // 設定値取得
                uint value;
                if (DB.Get(Record.LimitCountForAutoRsvContents, out value))
                {
                    return value;
                }
                // DBから取得できない場合は、MaxValue
                return uint.MaxValue;

            }
            set
            {
                // 値保存
                DB.Set(Record.LimitCountForAutoRsvContents, value);
            }
        }

        /// <summary>
        /// 自動で追加する番組予約(録画予約、視聴予約)の合計録画時間上限
        /// </summary>
        public uint LimitDurationForAutoRsvContents
        {
            // Same storage and uint.MaxValue default as LimitCountForAutoRsvContents.
            get
            {
                // 設定値取得
                uint value;
                if (DB.Get(Record.LimitDurationForAutoRsvContents, out value))
                {
                    return value;
                }
                // DBから取得できない場合は、MaxValue
                return uint.MaxValue;
            }
            set
            {
                // 値保存
                DB.Set(Record.LimitDurationForAutoRsvContents, value);
            }
        }

        /// <summary>
        /// IsCognitiveEnable取得・設定
        /// 切れ目認識機能が有効かどうか。
        /// </summary>
        public bool IsCognitiveEnable
        {
            get
            {
                // 設定値取得
                bool value;
                // A missing record reads as false.
                if (DB.Get(Record.IsCognitiveEnable, out value))
                {
                    return value;
                }
                return false;
            }
            // The event is raised only when the save succeeds and the value differs from the one
            // read first. InitAllSetting raises the same change type with false after it resets
            // the table.
            set
            {
                // 設定値保存
                bool beforeEnable = this.IsCognitiveEnable;
                if (DB.Set(Record.IsCognitiveEnable, value))
                {
                    if (beforeEnable != value)
                    {
                        // 設定変更のイベントを通知
                        AppTrace.Debug("ChangeCognitiveEnabled イベント発行", AppTrace.MODEL_EVENT);
                        OnAppSettingChanged(ChangedAppSettingType.CognitiveEnable, value);
                    }
                }
            }
        }

        /// <summary>
        /// オススメ番組表示取得・設定
        /// </summary>
        public bool IsShowRecommend
        {
            // A missing record gives IS_SHOW_RECOMMEND_DEFAULT, which is true.
            get
            {
                // 設定値取得
                bool value;
                if (DB.Get(Record.IsShowRecommend, out value))
                {
                    return value;
                }
                return IS_SHOW_RECOMMEND_DEFAULT;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.IsShowRecommend, value);
            }
        }

        /// <summary>
        /// 新しい高度BS/CS (4K) サービスの検知を済ませたか取得・設定
        /// </summary>
        public bool IsCheckedNtv4kService
        {
            // False until true is stored.
            get
            {
                // 設定値取得
                bool value;
                if (DB.Get(Record.IsCheckedNtv4kService, out value))
                {
                    return value;
                }
                return false;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.IsCheckedNtv4kService, value);
            }
        }

        /// <summary>
        /// スマートスピーカー有効設定値
        /// </summary>
        public bool IsSmartSpeakerEnable
        {
            get
            {
                // 設定値取得
                bool value;
                // A missing record reads as false.
                if (DB.Get(Record.IsSmartSpeakerEnable, out value))
                {
                    return value;
                }
                return false;
            }

            set
            {
                // 設定値保存
                DB.Set(Record.IsSmartSpeakerEnable, value);
            }
        }

        /// <summary>
        /// デバイスID設定値. デフォルト:「""」
        /// </summary>
        public string SmartSpeakerDeviceID
        {
            get
            {
                // 設定値取得
                string id;
                // DB.Get for string treats an empty stored string as missing, which here returns
                // the same empty default.
                if (DB.Get(Record.SmartSpeakerDeviceID, out id))
                {
                    return id;
                }
                return "";
            }

            set
            {
                // 設定値保存
                DB.Set(Record.SmartSpeakerDeviceID, value);
            }
        }

        /// <summary>
        /// デバイス名設定値. デフォルト:「テレビ」
        /// </summary>
        public string SmartSpeakerDeviceName
        {
            get
            {
                // 設定値取得
                string name;
                // The default name is returned when the record is missing or empty; it is not
                // written to the table.
                if (DB.Get(Record.SmartSpeakerDeviceName, out name))
                {
                    return name;
                }
                return "テレビ";
            }

            set
            {
                // 設定値保存
                DB.Set(Record.SmartSpeakerDeviceName, value);
            }
        }

        /// <summary>
        /// デバイステキスト設定値. デフォルト:「""」
        /// </summary>
        public string SmartSpeakerDeviceText
        {
            get
            {
                // 設定値取得
                string text;
                // An empty default is returned when nothing non-empty is stored.
                if (DB.Get(Record.SmartSpeakerDeviceText, out text))
                {
                    return text;
                }
                return "";
            }

            set
            {
                // 設定値保存
                DB.Set(Record.SmartSpeakerDeviceText, value);
            }
        }

        /// <summary>
        /// Token情報取得
        /// </summary>
        public string SmartSpeakerTokenCache
        {
            get
            {
                // 設定値取得
                string result;
                // An empty string is returned when nothing non-empty is stored.
                if (DB.Get(Record.SmartSpeakerTokenCache, out result))
                {
                    return result;
                }
                return "";
            }

            set
            {
                // 設定値保存
                DB.Set(Record.SmartSpeakerTokenCache, value);
            }
        }

        /// <summary>
        /// IsSupportedAttenuatorCollection取得
        /// </summary>
        private Dictionary<string, Dictionary<BroadcastTypes, bool>> IsSupportedAttenuatorCollection
        {
            // Per-device cache keyed by DeviceInfo.UniqueId. The device-level attenuator methods
            // lock on this dictionary instance while reading or changing it.
            get
            {
                return m_isSupportedAttenuatorCollection;
            }
        }

        /// <summary>
        /// IsSupportedLnaCollection取得
        /// </summary>
        private Dictionary<string, Dictionary<BroadcastTypes, bool>> IsSupportedLnaCollection
        {
            // Same per-device cache for LNA; the device-level LNA methods lock on this dictionary
            // instance.
            get
            {
                return m_isSupportedLnaCollection;
            }
        }

        /// <summary>
        /// 最後に見たチャンネルを保存する
        /// </summary>
        /// <param name="info"></param>
        private void WriteLastChannelInfo(ChannelInfo info)
        {
            // Writes LAST_CHANNEL_FILE_NAME in DBManager's common data folder. A null info deletes
            // that file instead, which is how ClearLastChannel empties it.
            string filePath = Path.Combine(DBManager.GetCommonDataFolder(), LAST_CHANNEL_FILE_NAME);

            if (info == null)
            {
                try
                {
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    AppTrace.Error("[EXCEPTION] WriteLastChannelInfo, " + ex.ToString(), AppTrace.MODEL_EVENT);
                }
                return;
            }

            // Only broadcast type, service id and service name go to the file;
            // LastChannelInfo.ToBroadcast converts the BroadcastTypes value.
            var lastChannelInfo = new LastChannelInfo
            {
                BroadcastType = LastChannelInfo.ToBroadcast(info.BroadcastTypes),
                ServiceId = info.ServiceId,
                ServiceName = info.ServiceName
            };
            XmlSerializer serializer = new XmlSerializer(typeof(LastChannelInfo));
            // UTF8Encoding(false) writes no byte order mark, and the false append argument
            // replaces any existing file. An exception here is not caught; every caller in this
            // class runs this method on a Task, so it stays in that task.
            using (StreamWriter sw = new StreamWriter(filePath, false, new UTF8Encoding(false)))
            {
                serializer.Serialize(sw, lastChannelInfo);
            }
        }

        /// <summary>
        /// サービス情報を保存する
        /// </summary>
        private void WriteTVServiceInfo()
        {
            // Collects the TR, BS and CS remote-control lists, in that order, into one list and
            // writes it to SERVICE_LIST_FILE_NAME as UTF-8 without a byte order mark, replacing
            // the file. A broadcast type whose list cannot be read is left out.
            var result = new List<TvServiceInfo>();

            SetTVServiceInfo(BroadcastTypes.TR, result);
            SetTVServiceInfo(BroadcastTypes.BS, result);
            SetTVServiceInfo(BroadcastTypes.CS, result);

            var serializer = new XmlSerializer(typeof(List<TvServiceInfo>));
            var filePath = Path.Combine(DBManager.GetCommonDataFolder(), SERVICE_LIST_FILE_NAME);
            using (var sw = new StreamWriter(filePath, false, new UTF8Encoding(false)))
            {
                serializer.Serialize(sw, result);
            }
        }

        /// <summary>
        /// Appends one entry per stored remote-control number of the given broadcast type; each
        /// dictionary key becomes RemoconNumber. The dictionary created first is replaced by the
        /// out argument.
        /// </summary>
        private void SetTVServiceInfo(BroadcastTypes types, List<TvServiceInfo> list)
        {
            var dictionary = new Dictionary<uint, ChannelInfo>();
            if (GetRemoteControlNumberList(types, out dictionary) == PixResult.kPixResultSucceeded)
            {
                foreach (var item in dictionary)
                {
                    list.Add(new TvServiceInfo
                    {
                        BroadcastType = LastChannelInfo.ToBroadcast(item.Value.BroadcastTypes),
                        RemoconNumber = item.Key,
                        ServiceId = item.Value.ServiceId,
                        ServiceName = item.Value.ServiceName
                    });
                }
            }
        }

        /// <summary>
        /// アプリ設定値の変更通知
        /// </summary>
        /// <param name="type">設定区分</param>
        /// <param name="value">値</param>
        private void OnAppSettingChanged(ChangedAppSettingType type, object value)
        {
            // 設定変更のイベントを通知
            AppTrace.Debug("AppSettingChanged イベント発行", AppTrace.MODEL_EVENT);
            // The event payload is two elements: the ChangedAppSettingType first, then the new
            // value, boxed.
            ReadOnlyCollection<Object> param
                = new ReadOnlyCollection<Object>(new List<Object>()
                {
                    type,
                    value,
                });
            EventManager.GetInstance().EventHandler(this,
                new AppEventArgs(Types.AppEvent.AppSettingChanged, param));
        }

        /// <summary>
        /// 現在時刻チェック
        /// </summary>
        /// <param name="state">サービス開始パラメータ</param>
        private void CheckCurrentTime(Object state)
        {
            // Timer callback, also called on the caller's thread through the public parameterless
            // overload.
            AppTrace.Debug("Enter CheckCurrentTime", AppTrace.MODEL_SETTING);

            if (m_systemControl == null)
            {
                // スレーブモード
                AppTrace.Debug("スレーブモード", AppTrace.MODEL_SETTING);
                return;
            }

            // Returns here without starting TOT reception or comparing clocks whenever
            // IsDateTimeAutoAdjust is false.
            if (!IsDateTimeAutoAdjust)
            {
                AppTrace.Debug("自動時刻補正OFF", AppTrace.MODEL_SETTING);
                return;
            }

            // 放送波から取得した時刻とシステム時刻の比較
            bool sendEvent = false;
            // Both times start as now so the event payload is defined on every path; only the lag
            // path reports them.
            DateTime broadcasterTime = DateTime.Now;
            DateTime systemTime = DateTime.Now;

            // スレッド保護する
            bool lockTaken = false;
            try
            {
                // TOT reception is started again on every tick while m_isStartTotReceive is true,
                // not only once, except when CanStartTotReceive finds a reservation about to
                // start.
                Monitor.Enter(LayerManager.s_syncSdk, ref lockTaken);

                // Controllerのインスタンス生成時の処理だけでは放送波制御が設定どおりに動作しないことがあるため再度放送波制御設定を呼ぶ
                if (m_isStartTotReceive && CanStartTotReceive())
                {
                    DeviceManager.GetInstance().StartTotReceive();
                }

                // TOT受信開始してからm_isPermitTimeAdjustがfalseなら抜ける
                if (!m_isPermitTimeAdjust)
                {
                    AppTrace.Debug("時刻補正禁止", AppTrace.MODEL_SETTING);
                    // The finally block releases the lock on this early return too.
                    return;
                }

                try
                {
                    // An InvalidOperationException or ArgumentOutOfRangeException from the
                    // broadcast time query ends this tick with no event; other exception types are
                    // not caught here.
                    broadcasterTime = m_systemControl.GetCurrentTime();
                }
                catch (InvalidOperationException ex)
                {
                    AppTrace.Error("GetCurrentTime: InvalidOperationException" + ex.Message, AppTrace.MODEL_SETTING);
                    return;
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    AppTrace.Error("GetCurrentTime: ArgumentOutOfRangeException" + ex.Message, AppTrace.MODEL_SETTING);
                    return;
                }

                systemTime = DateTime.Now;
                TimeSpan timeDiff = systemTime - broadcasterTime;
                // Duration makes the check symmetric. Example: broadcast 12:00:00.0 and system
                // 12:00:02.5 differ by 2.5 s, over the 1 s limit, so a lag is reported; 0.8 s
                // either way is ignored. A lag also clears m_isPermitTimeAdjust, so later ticks
                // return before comparing until IsPermitTimeAdjust is set again.
                if (timeDiff.Duration() > TimeSpan.FromSeconds(1))
                {
                    AppTrace.Debug("時刻のずれを検出: 放送波の時刻 = " + broadcasterTime
                        + ", システム時刻 = " + systemTime, AppTrace.MODEL_SETTING);

                    m_isPermitTimeAdjust = false;

                    sendEvent = true;
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(LayerManager.s_syncSdk);
            }

            // The event is raised after the lock is released, carrying broadcaster time then
            // system time. Setting m_isStartTotReceive makes the next tick start TOT reception.
            if (sendEvent)
            {
                // 時刻のずれを検出したことを通知
                AppTrace.Debug("TimeLagDetectedイベントを発行: 放送波の時刻 = " + broadcasterTime
                    + ", システム時刻 = " + systemTime, "App Info");
                ReadOnlyCollection<Object> param
                    = new ReadOnlyCollection<Object>(new List<Object>()
                    {
                        broadcasterTime,
                        systemTime,
                    });
                EventManager.GetInstance().EventHandler(this,
                    new AppEventArgs(Types.AppEvent.TimeLagDetected, param));

                // 時刻のずれを検出したらTOT受信開始する
                m_isStartTotReceive = true;
            }

            AppTrace.Debug("Exit CheckCurrentTime", AppTrace.MODEL_SETTING);
        }

        /// <summary>
        /// TOT受信開始可能か
        /// </summary>
        /// <returns>true:可能、false:不可能</returns>
        private bool CanStartTotReceive()
        {
            // スレッド保護する
            bool lockTaken = false;
            try
            {
                // Re-entering s_syncSdk works because Monitor locks are re-entrant;
                // CheckCurrentTime calls this while it already holds the lock.
                Monitor.Enter(LayerManager.s_syncSdk, ref lockTaken);

                ReservationInfoEx reservation = null;
                DateTime startTime = DateTime.MaxValue;
                // The SDK's nearest reservation is used when the SDK is initialized and exposes
                // IReserve; otherwise the copy LayerManager keeps in NearestReservation.
                if (LayerManager.GetInstance().IsSdkInitialized && LayerManager.GetInstance().IReserve != null)
                {
                    reservation = LayerManager.GetInstance().IReserve.GetNearestReservation();
                }
                else
                {
                    AppTrace.Debug("CanStartTotReceive : SDK isn't initialized", AppTrace.MODEL_SETTING);
                    // SDKから取得できないなら直近予約を取得
                    reservation = LayerManager.GetInstance().NearestReservation;
                }

                if (reservation != null)
                {
                    AppTrace.Debug("CanStartTotReceive : 直近の予約"
                        + ", reservationId = " + reservation.ReservationId
                        + ", StartTime = " + reservation.StartTime, AppTrace.MODEL_SETTING);
                    startTime = reservation.StartTime;
                }
                else
                {
                    // 端末再起動により、NearestReservationがnullになることがあるので、
                    // その時は、端末再起動前に保存した番組StartTimeを参照する
                    startTime = LayerManager.GetInstance().NearestReservationStartTimeBeforeReboot;
                    AppTrace.Debug("CanStartTotReceive : 直近の予約"
                    + ", reservationId = 不明"
                    + ", StartTime = " + startTime, AppTrace.MODEL_SETTING);
                }

                // 5分以内に開始する予約が存在したら不可
                if (startTime != DateTime.MaxValue)
                {
                    // The blocking window runs from 300 seconds before a start to 10 seconds after
                    // it. Example: a start 240 s ahead or one that began 5 s ago returns false; a
                    // start 360 s ahead or 20 s past returns true. DateTime.MaxValue, meaning no
                    // known reservation, skips the check and returns true.
                    TimeSpan timeSpan = startTime - DateTime.Now;
                    if (timeSpan.TotalSeconds <= 300
                        && timeSpan.TotalSeconds >= -10)
                    {
                        AppTrace.Debug("Exit CanStartTotReceive : 5分以内に予約あり", AppTrace.MODEL_SETTING);
                        return false;
                    }
                }
                else
                {
                    AppTrace.Debug("CanStartTotReceive : 直近の予約なし", AppTrace.MODEL_SETTING);
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(LayerManager.s_syncSdk);
            }
            return true;
        }

        /// <summary>
        /// 録画先パーティションの取得
        /// </summary>
        /// <param name="priority">優先度</param>
        /// <returns>選択されている録画先パーティション</returns>
        private PartitionInfo GetSelectedPartition(PartitionPriority priority)
        {
            // Takes the SDK lock and then reads PartitionList, which takes it again; this works
            // because the lock is re-entrant. If PartitionList returns null, the foreach throws
            // inside the try and the general handler turns that into a null result.
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    PartitionInfo result = null;
                    uint primaryPartitionId = UInt32.MaxValue;
                    uint secondaryPartitionId = UInt32.MaxValue;

                    // The SDK returns both selected ids at once; only the one for the requested
                    // priority is matched against the list.
                    m_config.GetSelectedRecordPartitionId(out primaryPartitionId, out secondaryPartitionId);

                    foreach (var parition in PartitionList)
                    {
                        if (priority == PartitionPriority.Primary && parition.PartitionId == primaryPartitionId)
                        {
                            result = parition;
                            break;
                        }
                        if (priority == PartitionPriority.Secondary && parition.PartitionId == secondaryPartitionId)
                        {
                            result = parition;
                            break;
                        }
                    }

                    if (result == null)
                    {
                        AppTrace.Error("録画先として選択されたパーティション無し", AppTrace.MODEL_SETTING);
                        return null;
                    }

                    AppTrace.Debug("録画先として選択されたパーティション: [ID] " + result.PartitionId + " [Path] " + result.Path, AppTrace.MODEL_SETTING);

                    return result;
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("GetSelectedPartition: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("GetSelectedPartition: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("GetSelectedPartition: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return null;
                }
            }
        }

        /// <summary>
        /// 録画先パーティションの設定
        /// </summary>
        /// <param name="priority">優先度</param>
        /// <param name="partition">パーティション</param>
        private void SelectRecordPartition(PartitionPriority priority, PartitionInfo partition)
        {
            // A null partition or PartitionPriority.None is rejected before the SDK is touched.
            // Outcomes are only logged, so the property setters re-read the selection to judge
            // success.
            if (partition == null)
            {
                AppTrace.Error("partition == null", AppTrace.MODEL_SETTING);
                return;
            }

            if (priority == PartitionPriority.None)
            {
                AppTrace.Error("priority == PartitionPriority.None", AppTrace.MODEL_SETTING);
                return;
            }

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    AppTrace.Debug("録画先パーティション保存: [ID] " + partition.PartitionId + " [Path] " + partition.Path, AppTrace.MODEL_SETTING);

                    // After selecting, both ids are read back and the one for the requested
                    // priority is compared to confirm the write.
                    m_config.SelectRecordPartition(priority, partition.PartitionId);

                    uint primaryPartitionId = UInt32.MaxValue;
                    uint secondaryPartitionId = UInt32.MaxValue;

                    m_config.GetSelectedRecordPartitionId(out primaryPartitionId, out secondaryPartitionId);

                    if (priority == PartitionPriority.Primary && partition.PartitionId == primaryPartitionId)
                    {
                        AppTrace.Debug("録画先パーティション保存成功(プライマリ)", AppTrace.MODEL_SETTING);
                    }
                    else if (priority == PartitionPriority.Secondary && partition.PartitionId == secondaryPartitionId)
                    {
                        AppTrace.Debug("録画先パーティション保存成功(セカンダリ)", AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("録画先パーティション保存失敗", AppTrace.MODEL_SETTING);
                    }
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    // The SDK names the bad argument in the message, which picks the log line.
                    if (ex.Message == "priority")
                    {
                        AppTrace.Error("SelectRecordPartition: priorityにPrimary, Secondary以外を指定した: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else if (ex.Message == "partitionId")
                    {
                        AppTrace.Error("SelectRecordPartition: partitionIdに登録されていないパーティションIDを指定した: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("SelectRecordPartition: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    return;
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("SelectRecordPartition: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("SelectRecordPartition: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SelectRecordPartition: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return;
                }
            }
        }

        /// <summary>
        /// 最後に見たチャンネルを取得する
        /// </summary>
        /// <param name="broadcastTypes">放送波</param>
        /// <returns>最後に見たチャンネル</returns>
        private ChannelInfo GetLastChannel(BroadcastTypes broadcastTypes)
        {
            // Returns the channel matching the stored id for the given broadcast type or, when no
            // id is stored, the first usable channel of that type in
            // AppRemoteControlNumberAscending order. Either channel is saved again through
            // SetLastChannel. Example: with no stored TR id and TR services sorted 1, 2, 3, the
            // service numbered 1 is returned and saved. Other broadcast types return null.
            uint lastchannel = UInt32.MaxValue;
            bool isGetLastChannel = false;
            switch (broadcastTypes)
            {
                case BroadcastTypes.TR:
                    // ClearLastChannel stores UInt32.MaxValue, which lands in the table as -1 and
                    // fails the uint read, so isGetLastChannel stays false and the first-channel
                    // path is taken.
                    isGetLastChannel = DB.Get(Record.LastTRChannel, out lastchannel);
                    break;
                case BroadcastTypes.BS:
                    isGetLastChannel = DB.Get(Record.LastBSChannel, out lastchannel);
                    break;
                case BroadcastTypes.CS:
                    isGetLastChannel = DB.Get(Record.LastCSChannel, out lastchannel);
                    break;
                case BroadcastTypes.ADTV:
                    isGetLastChannel = DB.Get(Record.LastADTVChannel, out lastchannel);
                    break;
                default:
                    return null;
            }

            List<ChannelInfo> channelList = null;
            // A failed service query or an empty list gives null without saving anything.
            int ret = LayerManager.GetInstance().IProgram.GetServiceList(SortType.AppRemoteControlNumberAscending, out channelList);
            if (ret != PixResult.kPixResultSucceeded)
            {
                return null;
            }

            // 一つも存在しなかったら
            if (channelList.Count <= 0)
            {
                return null;
            }

            foreach (ChannelInfo channel in channelList)
            {
                // 未使用チャンネルの場合は抜ける
                switch (channel.ServiceType)
                {
                    // Services of type None and Engineering are skipped in both paths.
                    case ServiceType.None:
                    case ServiceType.Engineering:
                        continue;
                    default:
                        // もしチャンネルIDが指定されていなかったらサービス毎に最小のチャンネルを返し値を保存
                        if (channel.BroadcastTypes == broadcastTypes)
                        {
                            if (!isGetLastChannel)
                            {
                                // Saving here also rewrites the last-channel file for the
                                // IsPelvitiaDest destination.
                                SetLastChannel(broadcastTypes, channel);
                                return channel;
                            }
                            // チャンネルIDが取得できていればチャンネルIDを検索
                            if (channel.ChannelServiceId == lastchannel)
                            {
                                SetLastChannel(broadcastTypes, channel);
                                return channel;
                            }
                        }
                        // This break only leaves the switch; the foreach goes on to the next
                        // channel. A stored id with no match among this type's channels ends in
                        // null.
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// 最後に見たチャンネルを保存する
        /// </summary>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="lastChannel">最後に見たチャンネル</param>
        private void SetLastChannel(BroadcastTypes broadcastTypes, ChannelInfo lastChannel)
        {
            // lastChannel must not be null, since its ChannelServiceId is read before anything
            // else; LastADTVChannel's setter filters null before calling.
            uint lastchannel = lastChannel.ChannelServiceId;
            bool isSetLastChannel = false;
            switch (broadcastTypes)
            {
                case BroadcastTypes.TR:
                    isSetLastChannel = DB.Set(Record.LastTRChannel, lastchannel);
                    break;
                case BroadcastTypes.BS:
                    isSetLastChannel = DB.Set(Record.LastBSChannel, lastchannel);
                    break;
                case BroadcastTypes.CS:
                    isSetLastChannel = DB.Set(Record.LastCSChannel, lastchannel);
                    break;
                case BroadcastTypes.ADTV:
                    isSetLastChannel = DB.Set(Record.LastADTVChannel, lastchannel);
                    break;
                default:
                    return;
            }

            // 最後に見たチャンネル情報を出力する
            if (isSetLastChannel)
            {
                // The file write runs on its own task so the caller does not wait for disk I/O,
                // and only after a successful save.
                if (AppConfig.IsPelvitiaDest)
                {
                    Task.Factory.StartNew(() =>
                    {
                        WriteLastChannelInfo(lastChannel);
                    });
                }
            }
        }

        /// <summary>
        /// CAS情報取得
        /// </summary>
        /// <param name="casControl">CASコントロール</param>
        /// <param name="info">CAS情報</param>
        /// <param name="state">CAS状態</param>
        /// <returns>結果</returns>
        private int GetCasInfo(ICasControl casControl, out CasInfo info, out CasState state)
        {
            // Assigns info and state on every path, as out parameters must be set before
            // returning. Codes: kProcSucceeded; 11 when the message is "Invalid CAS state";
            // kProcNotDetect for a detached capture device; kProcFailed otherwise, including a
            // null casControl.
            try
            {
                AppTrace.Debug("Enter GetCasInfo", AppTrace.MODEL_SETTING);

                if (casControl == null)
                {
                    info = new CasInfo();
                    state = CasState.Unknown;
                    AppTrace.Error("GetCasInfo: casControl == null", AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }

                info = casControl.GetCasInfo();
                state = casControl.GetCasState();

                AppTrace.Debug("Exit GetCasInfo", AppTrace.MODEL_SETTING);

                return AppConst.kProcSucceeded;
            }
            catch (InvalidOperationException ex)
            {
                if (ex.Message == "Invalid CAS state")
                {
                    AppTrace.Debug("GetCasInfo: " + ex.Message, AppTrace.MODEL_SETTING);
                    info = new CasInfo();
                    state = CasState.Unknown;
                    return 11;
                }
                else if (ex.Message == "Capture Device is detached.")
                {
                    AppTrace.Debug("GetCasInfo: " + ex.Message, AppTrace.MODEL_SETTING);
                    info = new CasInfo();
                    state = CasState.Unknown;
                    return AppConst.kProcNotDetect;
                }

                AppTrace.Error("GetCasInfo: " + ex.Message, AppTrace.MODEL_SETTING);
                info = new CasInfo();
                state = CasState.Unknown;
                return AppConst.kProcFailed;
            }
            catch (Exception ex)
            {
                AppTrace.Fatal("GetCasInfo: " + ex.Message, AppTrace.MODEL_SETTING);
                info = new CasInfo();
                state = CasState.Unknown;
                return AppConst.kProcFailed;
            }
        }

        /// <summary>
        /// DeviceInfoからICommandClientIdを抽出する
        /// </summary>
        /// <returns>ICommandClientId</returns>
        private long ExtractICommandClientIdFromDeviceList()
        {
            // Returns the first non-zero value found, or 0 when there are no devices or none
            // yields one.
            long result = 0;
            IList<DeviceInfo> retDevInfos = LayerManager.GetInstance().AttachedDeviceInfoList;
            if (retDevInfos != null && retDevInfos.Count > 0)
            {
                foreach (DeviceInfo info in retDevInfos)
                {
                    string uniqueId = info.UniqueId;
                    AppTrace.Debug("ExtractICommandCrientIdFromDeviceList: UniqueId == " + uniqueId, "[Model][Setting]");
                    // 最後の16文字を16進数として取る
                    try
                    {
                        // The last 16 characters are parsed as hexadecimal. Example: a UniqueId
                        // ending in 00000000000001A2 gives 418. A UniqueId shorter than 16
                        // characters, or with non-hex characters there, throws inside the try, is
                        // logged, and the next device is tried.
                        string target = uniqueId.Substring(uniqueId.Length - 16);
                        result = Convert.ToInt64(target, 16);
                        if (result != 0)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        AppTrace.Error("ExtractICommandCrientIdFromDeviceList Convert Exception: " + ex.Message,
                                       "[Model][Setting]");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 現在放送で使用できるパーティションを取得する
        /// </summary>
        /// <returns>現在放送で使用できるパーティション</returns>
        private PartitionInfo GetPriorityPartition()
        {
            // Uses the primary partition when its path exists. Otherwise it takes the registered
            // partitions whose paths exist and picks the one whose drive has the most free space.
            PartitionInfo result = PrimaryPartition;
            if (result == null || !Directory.Exists(result.Path))
            {
                var pList = PartitionList;
                if (pList == null)
                {
                    AppTrace.Debug("GetPriorityPartition : partitionList == null", AppTrace.MODEL_SETTING);
                    return null;
                }

                // Iterates over a copy so items can be removed from pList during the loop;
                // removing from the list being enumerated would throw.
                var pListCp = new List<PartitionInfo>(pList);
                foreach (var item in pListCp)
                {
                    if (!Directory.Exists(item.Path))
                    {
                        AppTrace.Debug("GetPriorityPartition : 非接続のパーティション"
                        + ", PartitionId = " + item.PartitionId
                        + ", PartitionType = " + item.PartitionType
                        + ", Path = " + item.Path
                        + ", TotalSize = " + item.TotalSize, AppTrace.MODEL_SETTING);
                        pList.Remove(item);
                    }
                }

                if (pList.Count == 0)
                {
                    AppTrace.Debug("GetPriorityPartition : パーティションが登録されていない", AppTrace.MODEL_SETTING);
                    return null;
                }

                // 空き容量のあるパーティションをPrimaryにする
                DriveInfo[] driveList = DriveInfo.GetDrives();
                // Sorts by free space, largest first, matching each partition to a drive whose
                // root directory equals its path, ignoring case. Example: roots with 40 GB and 120
                // GB free order as 120 then 40. A partition matching no drive root compares as
                // greater than a matched one, so it moves after it.
                pList.Sort((infoA, infoB) =>
                {
                    DriveInfo driveA = null;
                    DriveInfo driveB = null;
                    foreach (DriveInfo drive in driveList)
                    {
                        if (string.Equals(drive.RootDirectory.FullName, infoA.Path, StringComparison.OrdinalIgnoreCase))
                        {
                            driveA = drive;
                        }
                        if (string.Equals(drive.RootDirectory.FullName, infoB.Path, StringComparison.OrdinalIgnoreCase))
                        {
                            driveB = drive;
                        }
                    }
                    if (driveA == null)
                    {
                        return 1;
                    }
                    if (driveB == null)
                    {
                        return -1;
                    }
                    return driveB.TotalFreeSpace.CompareTo(driveA.TotalFreeSpace);
                });

                // After the sort, First is the connected partition with the most free space; its
                // path is checked once more before it is returned.
                result = pList.First();
                if (result == null || !Directory.Exists(result.Path))
                {
                    AppTrace.Debug("GetPriorityPartition : ドライブが接続されていない、またはprimaryInfoがnull。", AppTrace.MODEL_SETTING);
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// 現在時刻チェック
        /// </summary>
        public void CheckCurrentTime()
        {
            // Public entry that runs the same check as the timer callback, on the caller's thread.
            CheckCurrentTime(null);
        }

        /// <summary>
        /// 受信機現在時刻取得
        /// </summary>
        /// <param name="receiverCurrentTime">受信機現在時刻</param>
        /// <returns>結果</returns>
        public int GetReceiverCurrentTime(out DateTime receiverCurrentTime)
        {
            // Returns kProcSlaveNotSupport in slave mode and kProcOffAirTimeManagement while time
            // adjustment is not permitted, which includes after CheckCurrentTime has detected a
            // lag. receiverCurrentTime holds DateTime.Now unless the broadcast time was read.
            AppTrace.Debug("Enter GetReceiverCurrentTime", AppTrace.MODEL_SETTING);

            receiverCurrentTime = DateTime.Now;

            if (m_systemControl == null)
            {
                // スレーブモード
                AppTrace.Debug("GetReceiverCurrentTime: スレーブモード", AppTrace.MODEL_SETTING);
                return AppConst.kProcSlaveNotSupport;
            }

            // スレッド保護する
            bool lockTaken = false;
            try
            {
                Monitor.Enter(LayerManager.s_syncSdk, ref lockTaken);

                // 時刻補正禁止中はエラー返して抜ける
                if (!m_isPermitTimeAdjust)
                {
                    AppTrace.Debug("GetReceiverCurrentTime: 時刻補正禁止", AppTrace.MODEL_SETTING);
                    return AppConst.kProcOffAirTimeManagement;
                }

                try
                {
                    receiverCurrentTime = m_systemControl.GetCurrentTime();
                }
                catch (InvalidOperationException ex)
                {
                    AppTrace.Error("GetReceiverCurrentTime: InvalidOperationException" + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    AppTrace.Error("GetReceiverCurrentTime: ArgumentOutOfRangeException" + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(LayerManager.s_syncSdk);
            }

            AppTrace.Debug("Exit GetReceiverCurrentTime", AppTrace.MODEL_SETTING);
            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// 設定初期化
        /// </summary>
        public int InitAllSetting()
        {
            // Resets the application settings; slave mode is refused. The values needed
            // afterwards, the DB backup time and whether the table was already initialized, are
            // read before the reset, because the reset clears the same table they live in.
            if (LayerManager.GetInstance().IsSlave)
            {
                AppTrace.Debug("スレーブモード", AppTrace.MODEL_SETTING);
                return AppConst.kProcSlaveNotSupport;
            }
            string dbBackupTime = LayerManager.GetInstance().IAppSetting.DBBackupTime;
            bool isDBInit = IsDBInitialized;

            // 設定
            DBManager.GetInstance().ResetDBInfo(DBInfo.ModelSettingInfo);

            // 切れ目認識の無効を通知
            AppTrace.Debug("ChangeCognitiveEnabled イベント発行", AppTrace.MODEL_EVENT);
            // Listeners are told cut recognition is now off, matching the getter's default after
            // the reset, because the reset itself raises no events.
            OnAppSettingChanged(ChangedAppSettingType.CognitiveEnable, false);

            // DBバックアップ時刻は引き継ぐ
            DB.Set(Record.DBBackupTime, dbBackupTime);

            // For DigitalTvRestricted the auto-boot setting is set to false through its property,
            // which raises ChangeAutoBootSetting and then stores the value.
            if (AppConfig.AppDestination.Equals(AppDestination.DigitalTvRestricted))
            {
                AppTrace.Debug("連携モジュールへパスワード初期化", AppTrace.MODEL_SETTING);
                // 自動ブートの初期化
                AutoBootSetting = new System.Collections.ObjectModel.ReadOnlyCollection<Object>(new List<Object>() { false });
            }

            // 本体メッセージを削除する
            IArib iArib = LayerManager.GetInstance().IArib;
            // Every message returned by GetMessageList is deleted by its id.
            List<ReceiverMessage> messageList;
            iArib.GetMessageList(out messageList);
            foreach (var msg in messageList)
            {
                iArib.DeleteMessage(msg.MessageId);
            }

            // スレッド保護する
            bool lockTaken = false;
            try
            {
                Monitor.Enter(LayerManager.s_syncSdk, ref lockTaken);

                // Download permission is turned on, and DigitalTvRestricted also gets program scan
                // at resume and suspend turned off. Exceptions here are logged and the reset
                // continues.
                if (m_config != null)
                {
                    AppTrace.Debug("ダウンロード許可設定", AppTrace.MODEL_SETTING);
                    m_config.SetDownloadPermission(true);

                    // 番組情報自動収集デフォルトはOFFにする
                    if (AppConfig.AppDestination.Equals(AppDestination.DigitalTvRestricted))
                    {
                        AppTrace.Debug("番組情報自動収集デフォルト変更", AppTrace.MODEL_SETTING);
                        m_config.SetProgramScanEnableResumeSuspend(false);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                if (ex.Message == "Not supported by slave mode.")
                {
                    AppTrace.Error("SetDownloadPermission: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                }
                else
                {
                    AppTrace.Error("SetDownloadPermission: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                }
            }
            catch (Exception ex)
            {
                AppTrace.Error("SetDownloadPermission: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(LayerManager.s_syncSdk);
            }

            // isDBInit decides the kind of reset. If the first-start branch had already run, this
            // call is treated as coming from the settings screen: the flag is cleared, recording
            // data and every reservation are deleted, and InitAllSetting is raised. Otherwise it
            // is the first start: antenna and proxy values are reset in the SDK and the flag is
            // set. Because the first branch clears the flag, the next call takes the first-start
            // branch.
            if (isDBInit)
            {
                AppTrace.Debug("DBが初期化済みなので設定画面で初期化が呼ばれたことになる", AppTrace.MODEL_SETTING);

                IsDBInitialized = false;

                if (AppConfig.IsIEPG)
                {
                    EventManager.GetInstance().EventHandler(this,
                        new AppEventArgs(Ixtevik.DTV_X.Types.AppEvent.RequestClearDummySyncReservations, null));
                }
                DBManager.GetInstance().ResetDBInfo(DBInfo.RecordInfo);

                List<ReservationInfoEx> resInfos = null;
                // Every reservation returned is deleted by its id.
                LayerManager.GetInstance().IReserve.GetReservationList(null, null, out resInfos);
                if (resInfos != null)
                {
                    foreach (ReservationInfoEx info in resInfos)
                    {
                        LayerManager.GetInstance().IReserve.DeleteReservation(info.ReservationId);
                    }
                }

                // チャンネル情報更新のためイベントを通知
                AppTrace.Debug("チャンネル情報更新のため設定初期化イベントを発行", AppTrace.MODEL_SETTING);
                EventManager.GetInstance().EventHandler(this,
                        new AppEventArgs(Types.AppEvent.InitAllSetting, null));
            }
            else
            {
                // 初回起動時
                AppTrace.Debug("DBが初期化済みではないので初回起動時に初期化が呼ばれたことになる", AppTrace.MODEL_SETTING);
                AppTrace.Error("SDK 設定クリア 開始", AppTrace.MODEL_SETTING);

                List<DeviceInfo> deviceInfoList = new List<DeviceInfo>();
                LayerManager.GetInstance().GetDeviceList(out deviceInfoList);
                if (deviceInfoList != null && deviceInfoList.Count > 0)
                {
                    // Devices are grouped by UniqueId so a device listed more than once is
                    // configured once, through its first entry. Each gets LNA on and attenuator
                    // off for TR, BS and CS.
                    IEnumerable<string> integrateDeviceList = deviceInfoList.Select(arg => arg.UniqueId).Distinct();
                    foreach (var uniqueId in integrateDeviceList)
                    {
                        DeviceInfo info = deviceInfoList.Where(arg => arg.UniqueId == uniqueId).First();
                        SetLna(info, BroadcastTypes.TR, true);
                        SetLna(info, BroadcastTypes.BS, true);
                        SetLna(info, BroadcastTypes.CS, true);
                        SetAttenuator(info, BroadcastTypes.TR, false);
                        SetAttenuator(info, BroadcastTypes.BS, false);
                        SetAttenuator(info, BroadcastTypes.CS, false);
                    }
                }

                // アンテナ電源はチャンネル情報に依存しない
                bool isSaveLnbInfo = DeviceManager.GetInstance().IsSaveLNBInfo();
                AppTrace.Debug("InitAllSetting : isSaveLNBInfo = " + isSaveLnbInfo, AppTrace.MODEL_SETTING);
                // When DeviceManager does not keep LNB information itself, antenna power is turned
                // off through SetLnbPower, which may also raise ChangeLnbSetting.
                if (!isSaveLnbInfo)
                {
                    LnbPower test;
                    SetLnbPower(false, out test);
                }

                // An empty proxy name and port 0 are written to clear the proxy setting.
                ProxyParameter paramProxy = new ProxyParameter();
                paramProxy.ProxyName = "";
                paramProxy.ProxyPort = 0;
                SetProxyParameter(paramProxy);

                // SDKの設定値クリア
                AppTrace.Error("SDK 設定クリア 終了", AppTrace.MODEL_SETTING);

                // 設定初期化したらフラグを立てる
                IsDBInitialized = true;
            }

            // Returns success whether or not the SDK steps above succeeded; their errors are only
            // logged.
            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// 設定ファイルの読込み
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        public int LoadConfigFile(string fileName)
        {
            // Loads the XML settings file into Settings.Instance and copies its renderer and SBR
            // values into the table through the property setters. Exceptions from loading are not
            // caught here.
            Settings.LoadFromXmlFile(fileName);
            VideoRenderer = Settings.Instance.VideoRenderer;
            UseSbr = Settings.Instance.UseSbr;

            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// ウィンドウサイズ取得
        /// </summary>
        /// <param name="windowType">サイズ取得するウィンドウ種別</param>
        /// <param name="rect">サイズ</param>
        /// <returns>結果</returns>
        public int GetWindowRect(WindowType windowType, out Rectangle rect)
        {
            // Each window type has its own record. An unknown type, like a missing or all-zero
            // record, leaves rect empty and returns kProcFailed.
            bool result = false;

            switch (windowType)
            {
                case WindowType.MainWindow:
                    result = DB.Get(Record.MainWindowRect, out rect);
                    break;
                case WindowType.SubWindow:
                    result = DB.Get(Record.SubWindowRect, out rect);
                    break;
                case WindowType.SettingWindow:
                    result = DB.Get(Record.SettingWindowRect, out rect);
                    break;
                case WindowType.WritingWindow:
                    result = DB.Get(Record.WritingWindowRect, out rect);
                    break;
                default:
                    rect = Rectangle.Empty;
                    break;
            }

            if (result)
            {
                return AppConst.kProcSucceeded;
            }
            return AppConst.kProcFailed;
        }

        /// <summary>
        /// ウィンドウサイズ設定
        /// </summary>
        /// <param name="windowType">ウィンドウ種別</param>
        /// <param name="rect">ウィンドウサイズ</param>
        /// <returns>結果</returns>
        public int SetWindowRect(WindowType windowType, Rectangle rect)
        {
            // An unknown window type saves nothing and returns kProcFailed. An empty rect is
            // stored as a null string, which reads back as missing.
            bool result = false;

            switch (windowType)
            {
                case WindowType.MainWindow:
                    result = DB.Set(Record.MainWindowRect, rect);
                    break;
                case WindowType.SubWindow:
                    result = DB.Set(Record.SubWindowRect, rect);
                    break;
                case WindowType.SettingWindow:
                    result = DB.Set(Record.SettingWindowRect, rect);
                    break;
                case WindowType.WritingWindow:
                    result = DB.Set(Record.WritingWindowRect, rect);
                    break;
            }

            if (result)
            {
                return AppConst.kProcSucceeded;
            }
            return AppConst.kProcFailed;
        }

        /// <summary>
        /// LNA情報取得・設定
        /// </summary>
        public bool LNA
        {
            // Stored TR LNA state. WriteAttenuator keeps it the inverse of Attenuator, and
            // SetAntenna applies it to TR when the device does not keep LNA information itself.
            get
            {
                // 設定値取得
                bool result;
                if (DB.Get(Record.EnableLna, out result))
                {
                    return result;
                }
                return false;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.EnableLna, value);
            }
        }

        /// <summary>
        /// LNB情報取得・設定
        /// </summary>
        public LnbPower LNB
        {
            // Stored antenna power. For DigitalTvRestricted this record is the only state:
            // GetLnbPower reads it and SetLnbPowerInternal writes it instead of calling the SDK.
            get
            {
                // 設定値取得
                int result;
                if (DB.Get(Record.LnbPower, out result))
                {
                    return (LnbPower)result;
                }
                return LnbPower.Off;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.LnbPower, (int)value);
            }
        }

        /// <summary>
        /// 減衰器情報取得・設定
        /// </summary>
        public bool Attenuator
        {
            // Stored attenuator state; SetAntenna applies it to TR, BS and CS, and WriteAttenuator
            // saves it after a successful change.
            get
            {
                // 設定値取得
                bool result;
                if (DB.Get(Record.EnableAttenuator, out result))
                {
                    return result;
                }
                return false;
            }
            set
            {
                // 設定値保存
                DB.Set(Record.EnableAttenuator, value);
            }
        }

        /// <summary>
        /// LNBサポート取得・設定
        /// </summary>
        public bool IsSupportedLnb
        {
            get
            {
                // Destinations other than DigitalTvRestricted always report LNB as supported; only
                // that destination reflects the cached flag.
                return !AppConfig.AppDestination.Equals(AppDestination.DigitalTvRestricted) || this.m_isSupportedLnb;
            }
            set
            {
                m_isSupportedLnb = value;
            }
        }

        /// <summary>
        /// アンテナ情報設定
        /// </summary>
        public void SetAntenna()
        {
            // Pushes the stored antenna settings to the hardware once per distinct UniqueId. The
            // attenuator state goes to all three broadcast types. TR gets the stored LNA value
            // only when DeviceManager does not keep LNA information for the device; BS and CS LNA
            // are always turned on. Antenna power is applied last, unless DeviceManager keeps LNB
            // information.
            AppTrace.Debug("Enter SetAntenna", "[Model] [Setting]");

            List<DeviceInfo> retDevInfos = new List<DeviceInfo>();
            LayerManager.GetInstance().GetDeviceList(out retDevInfos);
            if (retDevInfos != null && retDevInfos.Count > 0)
            {
                // 同一デバイスが重複している場合には、
                // UniqueIdでまとめて代表の値を設定する。
                IEnumerable<string> integrateDeviceList = retDevInfos.Select(arg => arg.UniqueId).Distinct();
                foreach (var uniqueId in integrateDeviceList)
                {
                    DeviceInfo info = retDevInfos.Where(arg => arg.UniqueId == uniqueId).First();
                    bool attenuator = Attenuator;

                    SetAttenuator(info, BroadcastTypes.TR, attenuator);
                    SetAttenuator(info, BroadcastTypes.BS, attenuator);
                    SetAttenuator(info, BroadcastTypes.CS, attenuator);
                    bool isSaveLNA = DeviceManager.GetInstance().IsSaveLNAInfo(info);

                    AppTrace.Debug("SetAntenna : isSaveLNA = " + isSaveLNA, "[Model] [Setting]");
                    if (!isSaveLNA)
                    {
                        bool lna = LNA;
                        SetLna(info, BroadcastTypes.TR, lna);
                    }
                    // ほかの2つはonにしておく
                    SetLna(info, BroadcastTypes.BS, true);
                    SetLna(info, BroadcastTypes.CS, true);
                }
            }

            if (!DeviceManager.GetInstance().IsSaveLNBInfo())
            {
                LnbPower lnb = LNB;
                // Any stored value other than Off turns power on, which on the SDK path requests
                // Auto.
                if (lnb == LnbPower.Off)
                {
                    SetLnbPower(false, out lnb);
                }
                else
                {
                    SetLnbPower(true, out lnb);
                }
            }

            AppTrace.Debug("Exit SetAntenna", "[Model] [Setting]");
        }

        /// <summary>
        /// 内蔵LNA状態を取得する
        /// </summary>
        /// <param name="deviceInfo">DeviceInfo</param>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="enable">出力先パラメーター</param>
        /// <returns>戻り値：操作結果</returns>
        public int GetLna(DeviceInfo deviceInfo, BroadcastTypes broadcastTypes, out bool enable)
        {
            // enable stays true on every error path, since it is assigned before any check. A
            // broadcast type cached as unsupported for this device returns kProcNotSupported
            // without calling the SDK.
            enable = true;

            // The per-device entry is created on first use with all five broadcast types marked
            // supported. broadcastTypes must be one of those five keys; any other value makes the
            // indexer throw KeyNotFoundException.
            lock (IsSupportedLnaCollection)
            {
                if (!IsSupportedLnaCollection.ContainsKey(deviceInfo.UniqueId))
                {
                    IsSupportedLnaCollection.Add(deviceInfo.UniqueId,
                                                 new Dictionary<BroadcastTypes, bool>
                                                 {
                                                    {BroadcastTypes.TR, true},
                                                    {BroadcastTypes.BS, true},
                                                    {BroadcastTypes.CS, true},
                                                    {BroadcastTypes.UHF, true},
                                                    {BroadcastTypes.None, true},
                                                 });
                }
                if (!IsSupportedLnaCollection[deviceInfo.UniqueId][broadcastTypes])
                {
                    AppTrace.Info("GetLNA: Not Supported(cached):" + broadcastTypes, "[Model] [Setting]");
                    return AppConst.kProcNotSupported;
                }
            }

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    enable = m_config.GetLna(deviceInfo.DeviceId, broadcastTypes);
                }
                catch (InvalidOperationException ex)
                {
                    // Only the exact message "Not supported" marks the cache, so the SDK is not
                    // asked again for this device and type. Other messages map to the slave,
                    // detached or failed codes and leave the cache alone.
                    if (ex.Message.Equals("Not supported"))
                    {
                        lock (IsSupportedLnaCollection)
                        {
                            IsSupportedLnaCollection[deviceInfo.UniqueId][broadcastTypes] = false;
                        }
                        AppTrace.Error("GetLna: " + ex.ToString(), "[Model] [Setting]");
                        return AppConst.kProcNotSupported;
                    }
                    else if (ex.Message.Equals("Not supported by slave mode."))
                    {
                        AppTrace.Error("GetLna: " + ex.ToString(), "[Model] [Setting]");
                        return AppConst.kProcSlaveNotSupport;
                    }
                    else if (ex.Message.Equals("Capture Device is detached."))
                    {
                        AppTrace.Error("GetLna: " + ex.Message, "[Model] [Setting]");
                        return AppConst.kProcNotDetect;
                    }
                    else
                    {
                        AppTrace.Error("GetLna: " + ex.ToString(), "[Model] [Setting]");
                        return AppConst.kProcFailed;
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Info("GetLna: " + ex.ToString(), "[Model] [Setting]");
                    return AppConst.kProcFailed;
                }
            }

            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// アンテナ電源情報を取得する
        /// </summary>
        /// <param name="deviceInfo">DeviceInfo</param>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="enable">出力先パラメーター</param>
        /// <returns>戻り値：操作結果</returns>
        public int GetExternalLna(DeviceInfo deviceInfo, BroadcastTypes broadcastTypes, out bool enable)
        {
            // Reads the external LNA through the same per-device cache as GetLna. Only
            // InvalidOperationException is caught, so other exception types reach the caller.
            enable = true;

            lock (IsSupportedLnaCollection)
            {
                if (!IsSupportedLnaCollection.ContainsKey(deviceInfo.UniqueId))
                {
                    IsSupportedLnaCollection.Add(deviceInfo.UniqueId,
                                                 new Dictionary<BroadcastTypes, bool>
                                                 {
                                                    {BroadcastTypes.TR, true},
                                                    {BroadcastTypes.BS, true},
                                                    {BroadcastTypes.CS, true},
                                                    {BroadcastTypes.UHF, true},
                                                    {BroadcastTypes.None, true},
                                                 });
                }
                if (!IsSupportedLnaCollection[deviceInfo.UniqueId][broadcastTypes])
                {
                    AppTrace.Info("GetLNA: Not Supported(cached):" + broadcastTypes, "[Model] [Setting]");
                    return AppConst.kProcNotSupported;
                }
            }

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    enable = m_config.GetExternalLna(deviceInfo.DeviceId, broadcastTypes);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message.Equals("Not supported"))
                    {
                        lock (IsSupportedLnaCollection)
                        {
                            IsSupportedLnaCollection[deviceInfo.UniqueId][broadcastTypes] = false;
                        }
                        AppTrace.Error("GetExternalLna : " + ex.ToString(), "[Model] [Setting]");
                        return AppConst.kProcNotSupported;
                    }
                    else
                    {
                        AppTrace.Error("GetExternalLna : " + ex.ToString(), "[Model] [Setting]");
                        return AppConst.kProcFailed;
                    }
                }
            }
            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// 内蔵LNA状態を設定する
        /// </summary>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="enable">ON/OFFフラグ</param>
        /// <returns>戻り値：操作結果</returns>
        public int SetLna(BroadcastTypes broadcastTypes, bool enable)
        {
            // Device-less variant: checks and marks m_isSupportedLna, shared by all devices,
            // instead of the per-device cache.
            if (!m_isSupportedLna[broadcastTypes])
            {
                AppTrace.Info("GetLna: Not Supported(cached)", "[Model] [Setting]");
                return AppConst.kProcNotSupported;
            }

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    m_config.SetLna(broadcastTypes, enable);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message.Equals("Not supported"))
                    {
                        m_isSupportedLna[broadcastTypes] = false;
                        AppTrace.Error("SetLna: " + ex.ToString(), "[Model] [Setting]");
                        return AppConst.kProcNotSupported;
                    }
                    else if (ex.Message.Equals("Not supported by slave mode."))
                    {
                        AppTrace.Error("SetLna: " + ex.ToString(), "[Model] [Setting]");
                        return AppConst.kProcSlaveNotSupport;
                    }
                    else if (ex.Message.Equals("Capture Device is detached."))
                    {
                        AppTrace.Error("SetLna: " + ex.Message, "[Model] [Setting]");
                        return AppConst.kProcNotDetect;
                    }
                    else
                    {
                        AppTrace.Error("SetLna: " + ex.Message, "[Model] [Setting]");
                        return AppConst.kProcFailed;
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetLna: " + ex.ToString(), "[Model] [Setting]");
                    return AppConst.kProcFailed;
                }
            }

            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// 内蔵LNA状態を設定する
        /// </summary>
        /// <param name="deviceInfo">DeviceInfo</param>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="enable">ON/OFFフラグ</param>
        /// <returns>戻り値：操作結果</returns>
        public int SetLna(DeviceInfo deviceInfo, BroadcastTypes broadcastTypes, bool enable)
        {
            // Per-device variant with the same cache rules as GetLna; no member of this class sets
            // a type back to supported once it is marked.
            lock (IsSupportedLnaCollection)
            {
                if (!IsSupportedLnaCollection.ContainsKey(deviceInfo.UniqueId))
                {
                    IsSupportedLnaCollection.Add(deviceInfo.UniqueId,
                                                 new Dictionary<BroadcastTypes, bool>
                                                 {
                                                    {BroadcastTypes.TR, true},
                                                    {BroadcastTypes.BS, true},
                                                    {BroadcastTypes.CS, true},
                                                    {BroadcastTypes.UHF, true},
                                                    {BroadcastTypes.None, true},
                                                 });
                }
                if (!IsSupportedLnaCollection[deviceInfo.UniqueId][broadcastTypes])
                {
                    AppTrace.Info("SetLNA: Not Supported(cached):" + broadcastTypes, "[Model] [Setting]");
                    return AppConst.kProcNotSupported;
                }
            }

            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    m_config.SetLna(deviceInfo.DeviceId, broadcastTypes, enable);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message.Equals("Not supported"))
                    {
                        lock (IsSupportedLnaCollection)
                        {
                            IsSupportedLnaCollection[deviceInfo.UniqueId][broadcastTypes] = false;
                        }
                        AppTrace.Error("SetLna: " + ex.ToString(), "[Model] [Setting]");
                        return AppConst.kProcNotSupported;
                    }
                    else if (ex.Message.Equals("Not supported by slave mode."))
                    {
                        AppTrace.Error("SetLna: " + ex.ToString(), "[Model] [Setting]");
                        return AppConst.kProcSlaveNotSupport;
                    }
                    else if (ex.Message.Equals("Capture Device is detached."))
                    {
                        AppTrace.Error("SetLna: " + ex.Message, "[Model] [Setting]");
                        return AppConst.kProcNotDetect;
                    }
                    else
                    {
                        AppTrace.Error("SetLna: " + ex.Message, "[Model] [Setting]");
                        return AppConst.kProcFailed;
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetLna: " + ex.ToString(), "[Model] [Setting]");
                    return AppConst.kProcFailed;
                }
            }

            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// アンテナ電源状態を設定する
        /// </summary>
        /// <param name="deviceInfo">DeviceInfo</param>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="enable">アンテナ電源値</param>
        /// <returns>戻り値：操作結果</returns>
        public int SetExternalLna(DeviceInfo deviceInfo, BroadcastTypes broadcastTypes, bool enable)
        {
            // Refuses with kProcNotSupported unless DeviceManager keeps LNA information for the
            // device; that check is made under the SDK lock.
            lock (IsSupportedLnaCollection)
            {
                if (!IsSupportedLnaCollection.ContainsKey(deviceInfo.UniqueId))
                {
                    IsSupportedLnaCollection.Add(deviceInfo.UniqueId,
                                                 new Dictionary<BroadcastTypes, bool>
                                                 {
                                                    {BroadcastTypes.TR, true},
                                                    {BroadcastTypes.BS, true},
                                                    {BroadcastTypes.CS, true},
                                                    {BroadcastTypes.UHF, true},
                                                    {BroadcastTypes.None, true},
                                                 });
                }
                if (!IsSupportedLnaCollection[deviceInfo.UniqueId][broadcastTypes])
                {
                    AppTrace.Info("SetExternalLna: Not Supported(cached):" + broadcastTypes, "[Model] [Setting]");
                    return AppConst.kProcNotSupported;
                }
            }

            lock (LayerManager.s_syncSdk)
            {
                if (DeviceManager.GetInstance().IsSaveLNAInfo(deviceInfo) == false)
                {
                    AppTrace.Info("SetExternalLna : Not SaveLNAInfo", "[Model] [Setting]");
                    return AppConst.kProcNotSupported;
                }
                try
                {
                    m_config.SetExternalLna(deviceInfo.DeviceId, broadcastTypes, enable);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message.Equals("Not Supported"))
                    {
                        lock (IsSupportedLnaCollection)
                        {
                            IsSupportedLnaCollection[deviceInfo.UniqueId][broadcastTypes] = false;
                        }
                        AppTrace.Error("SetExternalLna : " + ex.Message + " , broadcastTypes = " + broadcastTypes, "[Model] [Setting]");
                    }
                    else
                    {
                        AppTrace.Error("SetExternalLna : " + ex.Message, "[Model] [Setting]");
                        return AppConst.kProcFailed;
                    }
                }
            }

            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// Attenuator状態を読み込む（地デジ、BS、CSを順に問い合わせて最初に成功した値を採用）
        /// </summary>
        /// <param name="enable">ON/OFFフラグ</param>
        /// <returns>戻り値：操作結果</returns>
        public int ReadAttenuator(out bool enable)
        {
            // Tries the attenuator on TR, BS and CS in BroadcastWaves order; the first success
            // gives the answer, and a detached device takes the stored Attenuator value. If none
            // succeeds, the state is inferred from the TR LNA of the first listed device,
            // inverted, because attenuator and LNA are kept opposite. Example: attenuator
            // unsupported on all three and TR LNA reading true give enable false.
            int result = AppConst.kProcNotSupported;     // 戻り値
            bool isSuccess = false;                     // 少なくともどれかの放送波で取得が成功したか
            enable = false;                             // ON/OFFフラグ

            // 地デジ、BS、CSの順にすべての放送波でAttenuator状態を取得してみる
            foreach (BroadcastTypes broadcastWave in BroadcastWaves)
            {
                result = GetAttenuator(broadcastWave, out enable);
                AppTrace.Debug("ReadAttenuator : (" + broadcastWave + ") : Result = " + result + " enable = " + enable, AppTrace.MODEL_SETTING);
                // Only success and kProcNotDetect stop the loop; not-supported and other failures
                // move on to the next broadcast type.
                if (PixResult.IsSuccess(result))
                {
                    // Attenuatorが使用可能な放送波が一つでもあれば成功とみなす
                    isSuccess = true;
                    break;
                }
                else if (result == AppConst.kProcNotDetect)
                {
                    // カード未挿入状態なのでDBの値を採用する
                    enable = Attenuator;
                    isSuccess = true;
                    break;
                }
            }

            // Attenuatorが使用可能な放送波がなければ、LNA状態を読み込む
            List<DeviceInfo> deviceinfoList = new List<DeviceInfo>();
            LayerManager.GetInstance().GetDeviceList(out deviceinfoList);
            // The device list is fetched even when the attenuator already succeeded, but the LNA
            // fallback runs only while isSuccess is still false.
            if (deviceinfoList != null)
            {
                DeviceInfo deviceInfo = deviceinfoList.FirstOrDefault();
                if (!isSuccess && deviceInfo != null)
                {
                    foreach (BroadcastTypes broadcastWave in BroadcastWaves)
                    {
                        bool isUseLna = false;
                        // External LNA is read when LayerManager reports that LNA information is
                        // kept, internal LNA otherwise.
                        if (LayerManager.GetInstance().IsSaveLNAInfo())
                        {
                            result = GetExternalLna(deviceInfo, broadcastWave, out isUseLna);
                        }
                        else
                        {
                            result = GetLna(deviceInfo, broadcastWave, out isUseLna);
                        }
                        AppTrace.Debug("ReadLna : (TR) : Result = " + result + " : Enabled = " + isUseLna, AppTrace.MODEL_SETTING);
                        // Lnaは地デジのみ使用しているので地デジの値を採用
                        if (PixResult.IsSuccess(result) && broadcastWave == BroadcastTypes.TR)
                        {
                            // A successful BS or CS read is not used; only TR success ends the
                            // loop with a value. A detached device uses the stored LNA value,
                            // inverted.
                            isSuccess = true;
                            enable = !isUseLna;
                            break;
                        }
                        else if (result == AppConst.kProcNotDetect)
                        {
                            isSuccess = true;
                            enable = !LNA;
                            break;
                        }
                    }
                }
            }

            AppTrace.Info("ReadAttenuator : Supported=" + isSuccess, AppTrace.MODEL_SETTING);
            AppTrace.Info("ReadAttenuator : Enabled=" + enable, AppTrace.MODEL_SETTING);
            // With no usable answer the result is kProcNotSupported, and enable holds whatever the
            // last attempted call left in it.
            if (!isSuccess)
            {
                // すべての放送波で使用不可
                return AppConst.kProcNotSupported;
            }
            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// Attenuator状態を書き込む（地デジ、BS、CSの全放送波で制御を試みて、少なくとも一つで成功したら成功扱い）
        /// </summary>
        /// <param name="enable">ON/OFFフラグ</param>
        /// <returns>戻り値：操作結果</returns>
        public int WriteAttenuator(bool enable)
        {
            // Applies the attenuator to all three broadcast types without stopping at the first
            // success, so every supporting type is set. A detached device returns kProcNotDetect
            // at once, after the types already handled. Then TR LNA is set to the opposite value.
            // On any success both records are saved, Attenuator = enable and LNA = !enable;
            // otherwise kProcNotSupported.
            int result;                                 // 戻り値
            bool isSuccess = false;                     // 少なくともどれかの放送波で制御が成功したか(1=成功, 0=失敗)

            // 地デジ、BS、CSの順にすべての放送波でAttenuator制御を実行してみる
            foreach (BroadcastTypes broadcastWave in BroadcastWaves)
            {
                result = SetAttenuator(broadcastWave, enable);
                AppTrace.Debug("WriteAttenuator : (" + broadcastWave + ") : Result = " + result + " : Enabled = " + enable, AppTrace.MODEL_SETTING);
                if (PixResult.IsSuccess(result))
                {
                    // Attenuatorが使用可能な放送波が一つでもあれば成功とみなす
                    isSuccess = true;
                }
                else if (result == AppConst.kProcNotDetect)
                {
                    // カード未挿入状態なので処理を抜ける
                    return result;
                }
            }

            // LNA制御を実行してみる(Attenuatorと逆になるようにする)
            if (LayerManager.GetInstance().IsSaveLNAInfo())
            {
                // The all-device SetExternalLna always returns kProcSucceeded, so when LNA
                // information is kept this step counts as a success whatever the devices answered.
                result = SetExternalLna(BroadcastTypes.TR, !enable);
            }
            else
            {
                result = SetLna(BroadcastTypes.TR, !enable);
            }
            AppTrace.Debug("WriteLna : Result=" + result + " : Enabled=" + !enable, AppTrace.MODEL_SETTING);
            // The LNA result counts only when no attenuator call succeeded. A detached device here
            // returns kProcNotDetect before the records are saved, even if an attenuator call
            // succeeded.
            if (PixResult.IsSuccess(result) && !isSuccess)
            {
                // LNAが使用可能な放送波が一つでもあれば成功とみなす
                isSuccess = true;
            }
            else if (result == AppConst.kProcNotDetect)
            {
                // カード未挿入状態なので処理を抜ける
                return result;
            }

            if (isSuccess)
            {
                // 減衰の設定が成功したならDBを更新する(Attenuatorが使用可能ならisUseAttenuator=ON/isUseLna=OFFにする)
                Attenuator = enable;
                LNA = !enable;
            }

            AppTrace.Info("WriteAttenuator : Supported = " + isSuccess, AppTrace.MODEL_SETTING);
            AppTrace.Info("WriteAttenuator : Enabled = " + enable, AppTrace.MODEL_SETTING);
            if (!isSuccess)
            {
                // すべての放送波で使用不可
                return AppConst.kProcNotSupported;
            }
            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// 受信機のAttenuator状態を取得する
        /// </summary>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="enable">出力先パラメーター</param>
        /// <returns>戻り値：操作結果</returns>
        public int GetAttenuator(BroadcastTypes broadcastTypes, out bool enable)
        {
            // Device-less read using m_isSupportedAttenuator, shared by all devices; enable stays
            // true on every failure path.
            enable = true;

            // broadcastTypes must be one of TR, BS, CS, UHF or None; any other value makes the
            // dictionary indexer throw KeyNotFoundException.
            if (!m_isSupportedAttenuator[broadcastTypes])
            {
                AppTrace.Info("GetAttenuator: Not Supported(cached):" + broadcastTypes, AppTrace.MODEL_SETTING);
                return AppConst.kProcNotSupported;
            }
            try
            {
                enable = m_config.GetAttenuator(broadcastTypes);
            }
            catch (InvalidOperationException ex)
            {
                if (ex.Message.Equals("Not supported"))
                {
                    m_isSupportedAttenuator[broadcastTypes] = false;
                    AppTrace.Error("GetAttenuator: Not Supported:" + broadcastTypes, AppTrace.MODEL_SETTING);
                    return AppConst.kProcNotSupported;
                }
                else if (ex.Message.Equals("Not supported by slave mode."))
                {
                    AppTrace.Error("GetAttenuator: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return AppConst.kProcSlaveNotSupport;
                }
                else if (ex.Message.Equals("Capture Device is detached."))
                {
                    AppTrace.Error("GetAttenuator: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcNotDetect;
                }
                else
                {
                    AppTrace.Error("GetAttenuator: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }
            catch (Exception ex)
            {
                AppTrace.Error("GetAttenuator(" + broadcastTypes + "): " + ex.ToString(), AppTrace.MODEL_SETTING);
                return AppConst.kProcFailed;
            }
            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// 受信機のAttenuator状態を設定する
        /// </summary>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="enable">ON/OFFフラグ</param>
        /// <returns>戻り値：操作結果</returns>
        public int SetAttenuator(BroadcastTypes broadcastTypes, bool enable)
        {
            // Answers from the shared cache first; a "Not supported" reply from the SDK marks the
            // broadcast type so later calls return kProcNotSupported without asking again.
            if (!m_isSupportedAttenuator[broadcastTypes])
            {
                AppTrace.Info("SetAttenuator: Not Supported(cached):" + broadcastTypes, AppTrace.MODEL_SETTING);
                return AppConst.kProcNotSupported;
            }

            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    m_config.SetAttenuator(broadcastTypes, enable);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message.Equals("Not supported"))
                    {
                        m_isSupportedAttenuator[broadcastTypes] = false;
                        AppTrace.Error("SetAttenuator: Not Supported" + broadcastTypes, AppTrace.MODEL_SETTING);
                        return AppConst.kProcNotSupported;
                    }
                    else if (ex.Message.Equals("Not supported by slave mode."))
                    {
                        AppTrace.Error("SetAttenuator: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return AppConst.kProcSlaveNotSupport;
                    }
                    else if (ex.Message.Equals("Capture Device is detached."))
                    {
                        AppTrace.Error("SetAttenuator: " + ex.Message, AppTrace.MODEL_SETTING);
                        return AppConst.kProcNotDetect;
                    }
                    else
                    {
                        AppTrace.Error("SetAttenuator: " + ex.Message, AppTrace.MODEL_SETTING);
                        return AppConst.kProcFailed;
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetAttenuator(" + broadcastTypes + "): " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }

            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// 受信機のAttenuator状態を取得する
        /// </summary>
        /// <param name="deviceInfo">DeviceInfo</param>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="enable">出力先パラメーター</param>
        /// <returns>戻り値：操作結果</returns>
        public int GetAttenuator(DeviceInfo deviceInfo, BroadcastTypes broadcastTypes, out bool enable)
        {
            // Device-level read with the per-device cache created on first use, keyed by UniqueId;
            // enable stays true on every failure path.
            enable = true;

            lock (IsSupportedAttenuatorCollection)
            {
                if (!IsSupportedAttenuatorCollection.ContainsKey(deviceInfo.UniqueId))
                {
                    IsSupportedAttenuatorCollection.Add(deviceInfo.UniqueId,
                                                        new Dictionary<BroadcastTypes, bool>
                                                        {
                                                            {BroadcastTypes.TR, true},
                                                            {BroadcastTypes.BS, true},
                                                            {BroadcastTypes.CS, true},
                                                            {BroadcastTypes.UHF, true},
                                                            {BroadcastTypes.None, true},
                                                        });
                }
                if (!IsSupportedAttenuatorCollection[deviceInfo.UniqueId][broadcastTypes])
                {
                    AppTrace.Info("GetAttenuator: Not Supported(cached):" + broadcastTypes, "[Model] [Setting]");
                    return AppConst.kProcNotSupported;
                }
            }
            try
            {
                enable = m_config.GetAttenuator(deviceInfo.DeviceId, broadcastTypes);
            }
            catch (InvalidOperationException ex)
            {
                if (ex.Message.Equals("Not supported"))
                {
                    lock (IsSupportedAttenuatorCollection)
                    {
                        IsSupportedAttenuatorCollection[deviceInfo.UniqueId][broadcastTypes] = false;
                    }
                    AppTrace.Error("GetAttenuator: Not Supported:" + broadcastTypes, "[Model] [Setting]");
                    return AppConst.kProcNotSupported;
                }
                else if (ex.Message.Equals("Not supported by slave mode."))
                {
                    AppTrace.Error("GetAttenuator: " + ex.ToString(), "[Model] [Setting]");
                    return AppConst.kProcSlaveNotSupport;
                }
                else if (ex.Message.Equals("Capture Device is detached."))
                {
                    AppTrace.Error("GetAttenuator: " + ex.Message, "[Model] [Setting]");
                    return AppConst.kProcNotDetect;
                }
                else
                {
                    AppTrace.Error("GetAttenuator: " + ex.Message, "[Model] [Setting]");
                    return AppConst.kProcFailed;
                }
            }
            catch (Exception ex)
            {
                AppTrace.Error("GetAttenuator(" + broadcastTypes + "): " + ex.ToString(), "[Model] [Setting]");
                return AppConst.kProcFailed;
            }
            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// 受信機のAttenuator状態を設定する
        /// </summary>
        /// <param name="deviceInfo">DeviceInfo</param>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="enable">ON/OFFフラグ</param>
        /// <returns>戻り値：操作結果</returns>
        public int SetAttenuator(DeviceInfo deviceInfo, BroadcastTypes broadcastTypes, bool enable)
        {
            // Device-level write. The cache is checked under its own lock, which is released
            // before the SDK lock is taken and taken again only to mark a type unsupported.
            lock (IsSupportedAttenuatorCollection)
            {
                if (!IsSupportedAttenuatorCollection.ContainsKey(deviceInfo.UniqueId))
                {
                    IsSupportedAttenuatorCollection.Add(deviceInfo.UniqueId,
                                                        new Dictionary<BroadcastTypes, bool>
                                                        {
                                                            {BroadcastTypes.TR, true},
                                                            {BroadcastTypes.BS, true},
                                                            {BroadcastTypes.CS, true},
                                                            {BroadcastTypes.UHF, true},
                                                            {BroadcastTypes.None, true},
                                                        });
                }
                if (!IsSupportedAttenuatorCollection[deviceInfo.UniqueId][broadcastTypes])
                {
                    AppTrace.Info("SetAttenuator: Not Supported(cached):" + broadcastTypes, "[Model] [Setting]");
                    return AppConst.kProcNotSupported;
                }
            }

            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    m_config.SetAttenuator(deviceInfo.DeviceId, broadcastTypes, enable);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message.Equals("Not supported"))
                    {
                        lock (IsSupportedAttenuatorCollection)
                        {
                            IsSupportedAttenuatorCollection[deviceInfo.UniqueId][broadcastTypes] = false;
                        }
                        AppTrace.Error("SetAttenuator: Not Supported" + broadcastTypes, "[Model] [Setting]");
                        return AppConst.kProcNotSupported;
                    }
                    else if (ex.Message.Equals("Not supported by slave mode."))
                    {
                        AppTrace.Error("SetAttenuator: " + ex.ToString(), "[Model] [Setting]");
                        return AppConst.kProcSlaveNotSupport;
                    }
                    else if (ex.Message.Equals("Capture Device is detached."))
                    {
                        AppTrace.Error("SetAttenuator: " + ex.Message, "[Model] [Setting]");
                        return AppConst.kProcNotDetect;
                    }
                    else
                    {
                        AppTrace.Error("SetAttenuator: " + ex.Message, "[Model] [Setting]");
                        return AppConst.kProcFailed;
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetAttenuator(" + broadcastTypes + "): " + ex.ToString(), "[Model] [Setting]");
                    return AppConst.kProcFailed;
                }
            }

            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// 受信機のLNB状態を取得する
        /// </summary>
        /// <param name="enable">出力先パラメーター</param>
        /// <returns>戻り値：操作結果</returns>
        public int GetLnbPower(out bool enable)
        {
            // Reports antenna power as on or off. The cached unsupported flag answers first;
            // DigitalTvRestricted then answers from the LNB record without the SDK. Otherwise any
            // SDK state other than Off counts as on.
            enable = true;

            if (!m_isSupportedLnb)
            {
                AppTrace.Info("GetLnbPower: Not Supported(cached)", AppTrace.MODEL_SETTING);
                return AppConst.kProcNotSupported;
            }

            if (AppConfig.AppDestination.Equals(AppDestination.DigitalTvRestricted))
            {
                enable = !(LNB == LnbPower.Off);
                return PixResult.kPixResultSucceeded;
            }

            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    LnbPower result = m_config.GetLnbPower(true);
                    if (result == LnbPower.Off)
                    {
                        enable = false;
                    }
                    else
                    {
                        enable = true;
                    }
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message.Equals("Not supported"))
                    {
                        m_isSupportedLnb = false;
                        AppTrace.Error("GetLnbPower: NotSupported", AppTrace.MODEL_SETTING);
                        return AppConst.kProcNotSupported;
                    }
                    else if (ex.Message.Equals("Not supported by slave mode."))
                    {
                        AppTrace.Error("GetLnbPower: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return AppConst.kProcSlaveNotSupport;
                    }
                    else if (ex.Message.Equals("Capture Device is detached."))
                    {
                        AppTrace.Error("GetLnbPower: " + ex.Message, AppTrace.MODEL_SETTING);
                        return AppConst.kProcNotDetect;
                    }
                    else if (ex.Message.Equals("Conflict LNB power status."))
                    {
                        // 状態が食い違っているので再度設定する
                        AppTrace.Error("GetLnbPower: " + ex.Message, AppTrace.MODEL_SETTING);
                        // The SDK reports a conflicting LNB state by exception. enable still holds
                        // its initial true here, because the exception came before any assignment,
                        // so power is re-applied as on (Auto) and success is returned.
                        LnbPower result;
                        this.SetLnbPower(enable, out result);
                        return AppConst.kProcSucceeded;
                    }
                    else
                    {
                        AppTrace.Error("GetLnbPower: " + ex.Message, AppTrace.MODEL_SETTING);
                        return AppConst.kProcFailed;
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Error("GetLnbPower: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }

            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// 受信機のLNB状態を設定する(LNB設定イベント発行無し)
        /// </summary>
        /// <param name="enable">出力値</param>
        /// <param name="result">結果</param>
        /// <returns>戻り値：操作結果</returns>
        public int SetLnbPowerWithoutNotify(bool enable, out LnbPower result)
        {
            // Same as SetLnbPower but never raises ChangeLnbSetting.
            return this.SetLnbPowerInternal(enable, out result, false);
        }

        /// <summary>
        /// 受信機のLNB状態を設定する(LNB設定イベントの発行あり)
        /// </summary>
        /// <param name="enable">出力値</param>
        /// <param name="result">結果</param>
        /// <returns>戻り値：操作結果</returns>
        public int SetLnbPower(bool enable, out LnbPower result)
        {
            // Allows ChangeLnbSetting, which SetLnbPowerInternal raises only on the
            // DigitalTvRestricted path and only when the on/off value changes.
            return this.SetLnbPowerInternal(enable, out result, true);
        }

        /// <summary>
        /// 全デバイスのアンテナ電源状態を設定する
        /// </summary>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="enable">ON/OFFフラグ</param>
        /// <returns>戻り値：操作結果</returns>
        private int SetExternalLna(BroadcastTypes broadcastTypes, bool enable)
        {
            // 全てのデバイスに対して設定を行う。
            List<DeviceInfo> lstDeviceInfo;
            // Applies to every listed device and ignores each device's result, so it returns
            // kProcSucceeded even when the device list cannot be read.
            int ret = LayerManager.GetInstance().GetDeviceList(out lstDeviceInfo);
            if (PixResult.IsSuccess(ret) && lstDeviceInfo != null)
            {
                foreach (DeviceInfo deviceInfo in lstDeviceInfo)
                {
                    SetExternalLna(deviceInfo, broadcastTypes, enable);
                }
            }
            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// LNBサポートフラグをリセットする
        /// </summary>
        public void ResetLnbPowerSupportedFlag()
        {
            // Clears the cached not-supported state for LNB, so GetLnbPower and
            // SetLnbPowerInternal ask the SDK again.
            m_isSupportedLnb = true;
        }

        /// <summary>
        /// 受信機のLNB状態を設定する
        /// </summary>
        /// <param name="enable">出力値</param>
        /// <param name="result">結果</param>
        /// <param name="notify">notifyフラグ</param>
        /// <returns>戻り値：操作結果</returns>
        private int SetLnbPowerInternal(bool enable, out LnbPower result, bool notify)
        {
            // result is Off unless power is turned on. For DigitalTvRestricted nothing goes to the
            // SDK: the event is raised when notify is set and the stored on/off state differs,
            // then On or Off is stored. Example: stored Off, enable true, notify true raise
            // ChangeLnbSetting with true and store On.
            result = LnbPower.Off;

            if (!m_isSupportedLnb)
            {
                AppTrace.Info("SetLnbPower: Not Supported(cached)", AppTrace.MODEL_SETTING);
                return AppConst.kProcNotSupported;
            }

            if (AppConfig.AppDestination.Equals(AppDestination.DigitalTvRestricted))
            {
                if (notify && enable != !(LNB.Equals(LnbPower.Off)))
                {
                    // 設定変更のイベントを通知
                    AppTrace.Debug("ChangeLnbSetting イベント発行", AppTrace.MODEL_EVENT);
                    ReadOnlyCollection<Object> list = new ReadOnlyCollection<Object>(new object[] { enable });
                    EventManager.GetInstance().EventHandler(this,
                        new AppEventArgs(Types.AppEvent.ChangeLnbSetting, list));
                }
                result = enable ? LnbPower.On : LnbPower.Off;
                LNB = result;
                return AppConst.kProcSucceeded;
            }

            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    // Turning on requests Auto and reads it back; success needs the SDK to report
                    // Auto. Turning off sets Off without a read-back. This path leaves the LNB
                    // record unchanged.
                    if (enable)
                    {
                        m_config.SetLnbPower(LnbPower.Auto, true);
                        LnbPower isEnable = m_config.GetLnbPower(true);
                        if (isEnable == LnbPower.Auto)
                        {
                            result = LnbPower.Auto;
                            return AppConst.kProcSucceeded;
                        }
                        return AppConst.kProcFailed;
                    }
                    else
                    {
                        m_config.SetLnbPower(LnbPower.Off, true);
                        return AppConst.kProcSucceeded;
                    }
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message.Equals("Not supported"))
                    {
                        m_isSupportedLnb = false;
                        AppTrace.Error("SetLnbPower: NotSupported", AppTrace.MODEL_SETTING);
                        return AppConst.kProcNotSupported;
                    }
                    else if (ex.Message.Equals("Not supported by slave mode."))
                    {
                        AppTrace.Error("SetLnbPower: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return AppConst.kProcSlaveNotSupport;
                    }
                    else if (ex.Message.Equals("Capture Device is detached."))
                    {
                        AppTrace.Error("SetLnbPower: " + ex.Message, AppTrace.MODEL_SETTING);
                        return AppConst.kProcNotDetect;
                    }
                    else
                    {
                        AppTrace.Error("SetLnbPower: " + ex.Message, AppTrace.MODEL_SETTING);
                        return AppConst.kProcFailed;
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Error("GetLnbPower: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }
        }

        /// <summary>
        /// デフォルトのリモコン番号リストを取得する
        /// </summary>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="channelInfoDict">リモコン番号リスト</param>
        /// <returns>結果</returns>
        public int GetDefaultRemoteControlNumberList(BroadcastTypes broadcastTypes,
                                                out Dictionary<uint, ChannelInfo> channelInfoDict)
        {
            // Builds a default remote-control mapping from the current services of the given
            // broadcast type. BS and CS keep only services in the fixed tables, keyed by the table
            // number; TR keeps services whose DigitalNumber ends in 1, keyed by their own
            // RemoteControlNumber. Returns kProcNoData for an empty service list and
            // kProcRemotenoNoExist when nothing qualifies.
            channelInfoDict = null;

            // チャンネルリストを取得
            List<ChannelInfo> channelList;
            int ret = LayerManager.GetInstance().IProgram.GetServiceList(SortType.RemoteControlNumberAscending,
                out channelList);
            if (ret != PixResult.kPixResultSucceeded)
            {
                return ret;
            }
            // 一つも存在しなかったら
            if (channelList.Count <= 0)
            {
                return AppConst.kProcNoData;
            }
            // サービスIDのデフォルトリスト作成
            channelInfoDict = new Dictionary<uint, ChannelInfo>();
            uint remoteControlNumber;
            foreach (ChannelInfo channel in channelList)
            {
                switch (channel.ServiceType)
                {
                    case ServiceType.None:
                    case ServiceType.Engineering:
                        // 未使用チャンネルの場合は抜ける
                        continue;
                    default:
                        // 放送タイプが同じなら
                        if (broadcastTypes == channel.BroadcastTypes)
                        {
                            // デフォルトリモコン番号
                            remoteControlNumber = channel.RemoteControlNumber;

                            // BS、CSのものはオーダー通りに登録する
                            if (broadcastTypes == BroadcastTypes.BS)
                            {
                                // Example: a BS service with ServiceId 141 is in the table and
                                // gets key 4; a ServiceId not in the table is skipped. This break
                                // only leaves the switch, so the foreach moves on to the next
                                // service.
                                if (!DEFAULT_REMOTE_CONTROL_NUMBER_LIST_BS.ContainsKey(channel.ServiceId))
                                {
                                    break;
                                }
                                remoteControlNumber = DEFAULT_REMOTE_CONTROL_NUMBER_LIST_BS[channel.ServiceId];
                            }
                            else if (broadcastTypes == BroadcastTypes.CS)
                            {
                                if (!DEFAULT_REMOTE_CONTROL_NUMBER_LIST_CS.ContainsKey(channel.ServiceId))
                                {
                                    break;
                                }
                                remoteControlNumber = DEFAULT_REMOTE_CONTROL_NUMBER_LIST_CS[channel.ServiceId];
                            }
                            else if (broadcastTypes == BroadcastTypes.TR)
                            {
                                // リモコン番号の末尾が1のもののみを登録する
                                if (channel.DigitalNumber % 10 != 1)
                                {
                                    // Example: DigitalNumber 21 passes (21 % 10 == 1) and 22 is
                                    // skipped. Entries are added by indexer, so a later service
                                    // with the same number replaces an earlier one instead of
                                    // throwing.
                                    break;
                                }
                            }
                            // 指定リモコン番号と現在リモコン番号をペアにしたデフォルトリストを作成
                            channelInfoDict[remoteControlNumber] = channel;
                        }
                        break;
                }
            }

            // デフォルトリモコンリストが存在しない
            if (channelInfoDict.Count <= 0)
            {
                return AppConst.kProcRemotenoNoExist;
            }

            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// リモコン番号リストを取得する
        /// </summary>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="channelInfoDict">サービスIDリスト</param>
        /// <returns>結果</returns>
        public int GetRemoteControlNumberList(BroadcastTypes broadcastTypes,
            out Dictionary<uint, ChannelInfo> channelInfoDict)
        {
            // dbからリモコンリスト取得
            bool isSuccess = false;
            // Reads the saved mapping for TR, BS or CS; any other broadcast type returns 14 with a
            // null dictionary. The read may move a mapping stored under the older record to the
            // newer one, as DB.Get for a dictionary does.
            switch (broadcastTypes)
            {
                case BroadcastTypes.TR:
                    isSuccess = DB.Get(Record.RemoteControlNumberTR, out channelInfoDict);
                    break;
                case BroadcastTypes.BS:
                    isSuccess = DB.Get(Record.RemoteControlNumberBS, out channelInfoDict);
                    break;
                case BroadcastTypes.CS:
                    isSuccess = DB.Get(Record.RemoteControlNumberCS, out channelInfoDict);
                    break;
                default:
                    channelInfoDict = null;
                    return 14;
            }

            if (isSuccess)
            {
                return AppConst.kProcSucceeded;
            }
            return AppConst.kProcFailed;
        }

        /// <summary>
        /// リモコン番号リストを設定する
        /// </summary>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="channelInfoDict">サービスIDリスト</param>
        /// <returns>結果</returns>
        public int SetRemoteControlNumberList(BroadcastTypes broadcastTypes,
            Dictionary<uint, ChannelInfo> channelInfoDict)
        {
            // 設定値として渡されなかったらデフォルトを設定する
            if (channelInfoDict == null)
            {
                // A null dictionary means the default mapping is built and saved instead; if it
                // cannot be built, its error code is returned.
                int result = GetDefaultRemoteControlNumberList(broadcastTypes, out channelInfoDict);
                if (result != AppConst.kProcSucceeded)
                {
                    return result;
                }
            }

            // リモコン番号リストを保存
            bool isSuccess = false;
            // Other broadcast types return 14 before anything is saved.
            switch (broadcastTypes)
            {
                case BroadcastTypes.TR:
                    isSuccess = DB.Set(Record.RemoteControlNumberTR, channelInfoDict);
                    break;
                case BroadcastTypes.BS:
                    isSuccess = DB.Set(Record.RemoteControlNumberBS, channelInfoDict);
                    break;
                case BroadcastTypes.CS:
                    isSuccess = DB.Set(Record.RemoteControlNumberCS, channelInfoDict);
                    break;
                default:
                    return 14;
            }

            if (isSuccess)
            {
                // Only a successful CS save rewrites the service-list file for IsPelvitiaDest, on
                // a separate task; the file is rebuilt from all three lists.
                if (broadcastTypes == BroadcastTypes.CS)
                {
                    if (AppConfig.IsPelvitiaDest)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            WriteTVServiceInfo();
                        });
                    }
                }
                return AppConst.kProcSucceeded;
            }

            return AppConst.kProcFailed;
        }

        /// <summary>
        /// 録画パーティションの検索
        /// </summary>
        /// <returns>(null:失敗、非null:パーティション情報リスト)</returns>
        public List<PartitionInfo> SearchPartition()
        {
            return this.SearchPartitionAtCache(true);
        }

        /// <summary>
        /// 録画パーティションの検索(キャッシュ使用可能)
        /// </summary>
        /// <param name="isEnableCache">キャッシュを使用可能かどうか</param>
        /// <returns>(null:失敗、非null:パーティション情報リスト)</returns>
        public List<PartitionInfo> SearchPartitionAtCache(bool isEnableCache)
        {
            // With caching allowed and a result already present, the cached list is returned
            // without asking the SDK; SearchPartition always allows the cache. The PartitionList
            // setter also replaces the cache after a change.
            if (!isEnableCache || m_searchedPartitions == null)
            {
                PartitionInfo[] result = null;

                // スレッド保護する
                lock (LayerManager.s_syncSdk)
                {
                    try
                    {
                        result = m_config.SearchPartition();
                    }
                    catch (InvalidOperationException ex)
                    {
                        if (ex.Message == "Not supported by slave mode.")
                        {
                            AppTrace.Error("SearchPartition: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        else
                        {
                            AppTrace.Error("SearchPartition: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        }
                        return null;
                    }
                    catch (Exception ex)
                    {
                        AppTrace.Error("SearchPartition: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return null;
                    }
                }

                // A null SDK result keeps the previous cache rather than clearing it.
                if (result != null)
                {
                    m_searchedPartitions = GetPartitionInfoList(
                        new List<PartitionInfo>(result),
                        new List<PartitionType>
                        {
                            PartitionType.Recording,
                            PartitionType.RecordingDownload
                        });
                }

                AppTrace.Debug("検索で見つかったパーティションID一覧", AppTrace.MODEL_SETTING);
                foreach (PartitionInfo info in m_searchedPartitions)
                {
                    AppTrace.Debug(" [ID] " + info.PartitionId + " [Path] " + info.Path, AppTrace.MODEL_SETTING);
                }
            }

            return m_searchedPartitions;
        }

        /// <summary>
        /// データ受信プロキシパラメータの取得
        /// </summary>
        /// <returns>データ受信プロキシパラメータ</returns>
        public ProxyParameter GetProxyParameter()
        {
            // Null on any failure, including slave mode.
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    return m_config.GetProxyParameter();
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("GetProxyParameter: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("GetProxyParameter: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("GetProxyParameter: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    return null;
                }
            }
        }

        /// <summary>
        /// データ受信プロキシパラメータの設定
        /// </summary>
        /// <param name="param">データ受信プロキシパラメータ</param>
        public void SetProxyParameter(ProxyParameter param)
        {
            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                // Errors, including a null param, are only logged; the caller gets no result.
                try
                {
                    m_config.SetProxyParameter(param);
                }
                catch (ArgumentNullException ex)
                {
                    AppTrace.Error("GetProxyParameter: parameterがnullであった: " + ex.ToString(), AppTrace.MODEL_SETTING);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("GetProxyParameter: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                    else
                    {
                        AppTrace.Error("GetProxyParameter: その他のエラーが発生: " + ex.ToString(), AppTrace.MODEL_SETTING);
                    }
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetProxyParameter: " + ex.ToString(), AppTrace.MODEL_SETTING);
                }
            }
        }

        /// <summary>
        /// CAS情報取得
        /// </summary>
        /// <param name="info">CAS情報</param>
        /// <param name="state">CAS状態</param>
        /// <returns>結果</returns>
        public int GetCasInfo(out CasInfo info, out CasState state)
        {
            // Uses the first ICasControl DeviceManager already holds. When it holds none, a
            // signal-level device is created so a control exists, the query is made, and the
            // device is deleted again. A delete failure replaces a successful query result, while
            // an earlier error is kept.
            info = new CasInfo();
            state = CasState.Unknown;

            Dictionary<uint, ICasControl> casControls = DeviceManager.GetInstance().GetICasControl();
            if (casControls != null && 0 < casControls.Count)
            {
                return GetCasInfo(casControls.First().Value, out info, out state);
            }

            // 生成し直して再度チャレンジする
            ISignalLevelControl iSignalLevel;
            int result = DeviceManager.GetInstance().CreateSignalLevelDevice(out iSignalLevel);
            if (result != AppConst.kProcSucceeded)
            {
                return result;
            }

            // ICasControlのリストを取得する
            casControls = DeviceManager.GetInstance().GetICasControl();
            if (casControls == null || casControls.Count == 0)
            {
                return (AppConst.kProcFailed);
            }

            result = GetCasInfo(casControls.First().Value, out info, out state);

            // 内部生成したSignalLevelを明示的に破棄する
            int destroyReturn = DeviceManager.GetInstance().DeleteSignalLevelDevice();
            if (result == AppConst.kProcSucceeded && destroyReturn != AppConst.kProcSucceeded)
            {
                result = destroyReturn;
            }

            return result;
        }

        /// <summary>
        /// 利用可能なコンテンツ記憶可能量情報取得
        /// </summary>
        /// <param name="totalSpace">トータル容量</param>
        /// <param name="freeSpace">空き容量</param>
        /// <param name="bytePerSecond">ビットレート</param>
        /// <returns>正常：0,異常：負の値</returns>
        public int GetAvailableRecordingInfo(out long totalSpace, out long freeSpace, out double bytePerSecond)
        {
            // All outputs start at 0. bytePerSecond comes from the current RecordMode; totalSpace
            // and freeSpace are summed over the recording partitions after taking
            // RECORDING_MARGIN_SIZE off each drive. Example: a 100 GiB drive with 20 GiB free adds
            // 95 GiB to total and 15 GiB to free; a drive with 3 GiB free adds nothing to free.
            totalSpace = 0;
            freeSpace = 0;
            bytePerSecond = 0;

            // 1秒あたりの記録レートを取得
            int errGetBytePerSecondForRecording =
                        GetBytePerSecondForRecording(LayerManager.GetInstance().IAppSetting.RecordMode, out bytePerSecond);

            // 記録レートが取得できなかったら抜ける
            if (!PixResult.IsSuccess(errGetBytePerSecondForRecording) || bytePerSecond == int.MaxValue)
            {
                AppTrace.Debug("GetAvailableRecordingTime : errGetBytePerSecondForRecording = "
                    + errGetBytePerSecondForRecording, AppTrace.MODEL_SETTING);
                return errGetBytePerSecondForRecording;
            }

            // DBからパーティション情報取得
            List<PartitionInfo> pInfoList = PartitionList;
            if (pInfoList == null)
            {
                AppTrace.Debug("GetAvailableRecordingInfo : PartitionList == null", AppTrace.MODEL_SETTING);
                return AppConst.kProcFailed;
            }
            // パーティションから空き容量を登録する
            foreach (PartitionInfo pInfo in pInfoList)
            {
                // Partitions with an empty path are skipped. The margin is subtracted only when
                // the value exceeds it, so no drive adds a negative amount.
                if (pInfo.Path.Length != 0)
                {
                    DriveInfo dInfo = new DriveInfo(pInfo.Path);
                    if (dInfo.TotalSize > RecordingMarginBytes)
                    {
                        totalSpace += dInfo.TotalSize - RecordingMarginBytes;
                    }
                    if (dInfo.TotalFreeSpace > RecordingMarginBytes)
                    {
                        freeSpace += dInfo.TotalFreeSpace - RecordingMarginBytes;
                    }
                }
            }

            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// CAS情報取得
        /// </summary>
        /// <param name="deviceId">device ID</param>
        /// <param name="info">CAS情報</param>
        /// <param name="state">CAS状態</param>
        /// <returns>結果</returns>
        public int GetCasInfo(uint deviceId, out CasInfo info, out CasState state)
        {
            // Chooses the CAS source by device capability. A device with the Board capability is
            // asked through the SDK device control directly; others go through DeviceManager's
            // controls, creating and then deleting a signal-level device when DeviceManager holds
            // none for that id.
            info = new CasInfo();
            state = CasState.Unknown;

            var deviceControl = LayerManager.GetInstance().SdkRoot.GetIDeviceControl();
            if (deviceControl == null)
            {
                return AppConst.kProcFailed;
            }

            var deviceInfo = deviceControl.GetDeviceInfo(deviceId);
            if ((deviceInfo.Capability & CaptureDeviceCapability.Board) != 0)
            {
                // アンテナなしデバイスの時はCasDevice見にいく
                var iCasControl = deviceControl.GetICasControl(deviceId);
                if (iCasControl == null)
                {
                    return AppConst.kProcFailed;
                }

                return GetCasInfo(iCasControl, out info, out state);
            }
            else
            {
                // アンテナありデバイスの時はDeviceManagerが保持しているICasControlから取得する
                var casControls = DeviceManager.GetInstance().GetICasControl();
                // Keys.Contains confirms the id before Where(...).First() selects that control.
                if (casControls != null && casControls.Keys.Contains(deviceId))
                {
                    return GetCasInfo(casControls.Where(arg => arg.Key == deviceId).First().Value, out info, out state);
                }

                // 生成し直して再度チャレンジする
                ISignalLevelControl iSignalLevel;
                int result = DeviceManager.GetInstance().CreateSignalLevelDevice(deviceId, out iSignalLevel);
                if (result != AppConst.kProcSucceeded)
                {
                    return result;
                }

                // ICasControlのリストを取得する
                casControls = DeviceManager.GetInstance().GetICasControl();
                if (casControls == null || casControls.Count == 0)
                {
                    return (AppConst.kProcFailed);
                }

                result = GetCasInfo(casControls.Where(arg => arg.Key == deviceId).First().Value, out info, out state);

                // 内部生成したSignalLevelを明示的に破棄する
                int destroyReturn = DeviceManager.GetInstance().DeleteSignalLevelDevice();
                // As in the device-less overload, a failure to delete the temporary device
                // replaces a successful query result.
                if (result == AppConst.kProcSucceeded && destroyReturn != AppConst.kProcSucceeded)
                {
                    result = destroyReturn;
                }

                return result;
            }
        }

        /// <summary>
        /// CAS契約情報群の取得
        /// </summary>
        /// <returns>契約情報群</returns>
        public Dictionary<uint, CasContractInfo> GetCasContractInfoList()
        {
            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                // Reorders the SDK's contracts so inserted cards are numbered first from 1, then
                // cards not inserted. Example: values A not inserted, B inserted, C not inserted
                // give 1 = B, 2 = A, 3 = C. The SDK's own keys are not kept.
                if (m_config == null)
                {
                    AppTrace.Error("GetCasContractInfoList: m_config == null", "[Model][Setting]");
                    return null;
                }

                try
                {
                    Dictionary<uint, CasContractInfo> dict = m_config.GetCasContractInfoList();

                    if (dict != null)
                    {
                        // 挿し込み済みのCASを先に1番から登録し、
                        // 挿し込まれていないものをその後に登録する
                        Dictionary<uint, CasContractInfo> result = new Dictionary<uint, CasContractInfo>();
                        uint casContractId = 1;
                        foreach (var value in dict.Values)
                        {
                            if (value.IsInserted)
                            {
                                result.Add(casContractId, value);
                                ++casContractId;

                                // 2を超えてしまった
                                if (casContractId > 2)
                                {
                                    // After the second inserted card the counter is 3, so this
                                    // logs once for each inserted card beyond the first.
                                    AppTrace.Error("GetCasContractInfoList: 挿されているカードが２枚以上ある。", "[Model] [Setting]");
                                }
                            }
                        }
                        foreach (var value in dict.Values)
                        {
                            if (!value.IsInserted)
                            {
                                result.Add(casContractId, value);
                                ++casContractId;
                            }
                        }

                        return result;
                    }
                    else
                    {
                        AppTrace.Error("GetCasContractInfoList: m_config.GetCasContractInfoList() == null.", "[Model] [Setting]");
                        return null;
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // Only InvalidOperationException is caught; null is returned after logging.
                    AppTrace.Error("GetCasContractInfoList: エラーが発生: " + ex.ToString(), "[Model] [Setting]");
                }
            }
            return null;
        }

        /// <summary>
        /// CAS契約状態を設定する
        /// </summary>
        /// <param name="casContractId">CAS契約ID</param>
        /// <param name="status">契約状態</param>
        public void SetCasContractStatus(uint casContractId, ContractStatus status)
        {
            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                // Errors, including a contract id the SDK rejects, are only logged.
                if (m_config == null)
                {
                    AppTrace.Error("GetCasContractInfoList: m_config == null", "[Model][Setting]");
                    return;
                }

                try
                {
                    m_config.SetCasContractStatus(casContractId, status);
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    AppTrace.Error("SetCasContractStatus: casContractIdが範囲外であった: " + ex.ToString(), "[Model] [Setting]");
                }
                catch (InvalidOperationException ex)
                {
                    AppTrace.Error("SetCasContractStatus: エラーが発生: " + ex.ToString(), "[Model] [Setting]");
                }
            }
        }

        /// <summary>
        /// ContractStatus未定義状態のCAS情報が存在するか
        /// </summary>
        public bool IsExistUnknownCasContractInfo()
        {
            // Single-board setups always answer false. Otherwise true when any inserted card's
            // contract status is Unknown; cards not inserted are ignored.
            if (!LayerManager.GetInstance().IsMultiBoards)
            {
                AppTrace.Error("IsExistUnknownCasContractInfo: single board", "[Model][Setting]");
                return false;
            }

            Dictionary<uint, CasContractInfo> dict = GetCasContractInfoList();
            if (dict == null)
            {
                AppTrace.Error("IsExistUnknownCasContractInfo: dict == null", "[Model][Setting]");
                return false;
            }

            foreach (var pair in dict)
            {
                if (pair.Value.IsInserted && pair.Value.Status == ContractStatus.Unknown)
                {
                    AppTrace.Error("IsExistUnknownCasContractInfo: ContractStatus.Unknown Cas CasContractInfoId = " + pair.Value.CasContractInfoId, "[Model][Setting]");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ContractStatusが判別できないCAS情報が存在している場合にイベントを通知する
        /// </summary>
        public void CheckExistUnknownCasContractInfo()
        {
            // Raises CasContractUnknown with no payload when IsExistUnknownCasContractInfo finds
            // such a card.
            if (IsExistUnknownCasContractInfo())
            {
                EventManager.GetInstance().EventHandler(this,
                    new AppEventArgs(AppEvent.CasContractUnknown, null));
            }
        }

        /// <summary>
        /// 利用可能な記録可能時間計算
        /// </summary>
        /// <param name="recordMode">画質モード</param>
        /// <param name="primaryTime">プライマリパーティションの空き時間</param>
        /// <param name="secondaryTime">セカンダリパーティションの空き時間</param>
        /// <returns>戻り値（成功：kProcSucceeded　若しくはその他エラーコード）</returns>
        public int GetAvailableRecordingTime(RecordMode recordMode, out TimeSpan primaryTime, out TimeSpan secondaryTime)
        {
            // The primary time is computed on the partition GetPriorityPartition picks: the
            // selected primary when connected, else the connected partition with most free space;
            // its failure is returned. The secondary time uses the selected secondary and its
            // result is ignored, so secondaryTime stays zero when that fails.
            primaryTime = TimeSpan.Zero;
            secondaryTime = TimeSpan.Zero;

            PartitionInfo primaryInfo = GetPriorityPartition();
            if (primaryInfo == null)
            {
                AppTrace.Debug("GetAvailableRecordingTime : primaryInfo == null", AppTrace.MODEL_SETTING);
                return AppConst.kProcFailed;
            }

            int result = GetAvailableRecordingTime(recordMode, primaryInfo, out primaryTime);
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Debug("[ERROR] GetAvailableRecordingTime, returned " + result, AppTrace.MODEL_SETTING);
                return result;
            }

            GetAvailableRecordingTime(recordMode, SecondaryPartition, out secondaryTime);

            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// 利用可能な録画可能時間計算
        /// </summary>
        /// <param name="recordMode">画質モード</param>
        /// <param name="partition">PartitionInfo</param>
        /// <param name="recordableTime">出力先パラメーター</param>
        /// <returns>戻り値（成功：kProcSucceeded　若しくはその他エラーコード）</returns>
        public int GetAvailableRecordingTime(RecordMode recordMode, PartitionInfo partition, out TimeSpan recordableTime)
        {
            // Returns 22 for a null partition or a missing path. Example in DR: 10 GiB free leaves
            // 10737418240 − 5368709120 = 5368709120 bytes, and 5368709120 / 3163553.792 ≈ 1697.05,
            // truncated to 1697 seconds. Free space at or below the margin gives zero time with
            // success.
            recordableTime = TimeSpan.Zero;
            if (partition == null || !Directory.Exists(partition.Path))
            {
                AppTrace.Debug("[ERROR] GetAvailableRecordingTime, Invalid PartitionInfo", AppTrace.MODEL_SETTING);
                return 22;
            }

            double bytePerSecond = int.MaxValue;
            int result = GetBytePerSecondForRecording(recordMode, out bytePerSecond);
            // 記録レートが取得できなかったら抜ける
            if (!PixResult.IsSuccess(result) || bytePerSecond == int.MaxValue)
            {
                AppTrace.Debug("GetAvailableRecordingTime : errGetBytePerSecondForRecording = " + result, AppTrace.MODEL_SETTING);
                return result;
            }

            DriveInfo dInfo = new DriveInfo(partition.Path);
            long availableBytes = dInfo.TotalFreeSpace - RecordingMarginBytes;
            // 余裕領域分引いている為、0以下の確認
            if (availableBytes > 0)
            {
                double recordSeconds = availableBytes / bytePerSecond;
                recordableTime = new TimeSpan(0, 0, (int)recordSeconds);
            }

            return AppConst.kProcSucceeded;
        }

        /// <summary>
        /// 放送波ごとの録画可能時間計算
        /// </summary>
        /// <param name="broadcastTypes">放送波</param>
        /// <param name="recordMode">画質モード</param>
        /// <param name="partition">PartitionInfo</param>
        /// <param name="recordableTime">出力先パラメーター</param>
        /// <returns>戻り値（成功：kProcSucceeded　若しくはその他エラーコード）</returns>
        public int GetAvailableRecordingTime(BroadcastTypes broadcastTypes, RecordMode recordMode, PartitionInfo partition, out TimeSpan recordableTime)
        {
            // 高度BS/CS は画質を持たず放送のまま録画するので、DR の記録レートで計算する
            if ((broadcastTypes & BroadcastTypes.ADTV) != 0)
            {
                recordMode = RecordMode.DR;
            }
            return GetAvailableRecordingTime(recordMode, partition, out recordableTime);
        }

        /// <summary>
        /// 記録のバイトレイト取得
        /// </summary>
        /// <param name="recordMode">画質モード</param>
        /// <param name="bytePerSecond">1秒の記録バイト数</param>
        /// <returns>戻り値（成功：kProcSucceeded　失敗：kProcFailed）</returns>
        public int GetBytePerSecondForRecording(RecordMode recordMode, out double bytePerSecond)
        {
            // 取得できなかった場合はInt32.MaxValue
            bytePerSecond = int.MaxValue;

            // Rates are in bytes per second. DR and DR_FALLBACK use a fixed rate; the AVC modes
            // add the stored video bitrate times 128 to a fixed base. Example: AVC_H with the
            // default 8000 gives 148897.792 + 8000 × 128 = 1172897.792. Unknown modes return
            // kProcFailed and leave int.MaxValue, the value callers test for.
            switch (recordMode)
            {
                case RecordMode.DR:
                case RecordMode.DR_FALLBACK:
                    bytePerSecond = 3163553.792;
                    break;
                case RecordMode.AVC_H:
                    bytePerSecond = 148897.79200000002 + VideoBitrateHX * 128u;
                    break;
                case RecordMode.AVC_M:
                    bytePerSecond = 148897.79200000002 + VideoBitrateHS * 128u;
                    break;
                case RecordMode.AVC_L:
                    bytePerSecond = 148897.79200000002 + VideoBitrateHL * 128u;
                    break;
                case RecordMode.AVC_LL:
                    bytePerSecond = 109576.192 + VideoBitrateHE * 128u;
                    break;
                default:
                    AppTrace.Debug("GetBytePerSecondForRecording : 不正な画質モード, recordMode = "
                        + recordMode, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
            }

            // おまかせ録画
            switch (CheckoutType)
            {
                // Recommend and Favorite add one surcharge and Complete twice that (174063.616 = 2
                // × 87031.808). CheckoutType always returns Basic, so the default branch is taken
                // and nothing is added.
                case CheckoutType.Recommend:
                case CheckoutType.Favorite:
                    bytePerSecond += 87031.808;
                    break;
                case CheckoutType.Complete:
                    bytePerSecond += 174063.616;
                    break;
                default:
                    // 付記しない
                    break;
            }

            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// 放送に紐づく最終視聴サービスIDの削除
        /// </summary>
        /// <param name="broadcastTypes">放送波種別</param>
        public void ClearLastChannel(BroadcastTypes broadcastTypes)
        {
            // Stores UInt32.MaxValue, which DB.Set for uint writes as -1 in the default unchecked
            // context; DB.Get for uint rejects negatives, so the next read finds no stored channel
            // and GetLastChannel falls back to the first channel. For IsPelvitiaDest the
            // last-channel file is deleted on a separate task.
            bool isSetLastChannel = false;
            switch (broadcastTypes)
            {
                case BroadcastTypes.TR:
                    isSetLastChannel = DB.Set(Record.LastTRChannel, UInt32.MaxValue);
                    break;
                case BroadcastTypes.BS:
                    isSetLastChannel = DB.Set(Record.LastBSChannel, UInt32.MaxValue);
                    break;
                case BroadcastTypes.CS:
                    isSetLastChannel = DB.Set(Record.LastCSChannel, UInt32.MaxValue);
                    break;
                case BroadcastTypes.ADTV:
                    isSetLastChannel = DB.Set(Record.LastADTVChannel, UInt32.MaxValue);
                    break;
                default:
                    return;
            }

            // 最後に見たチャンネル情報を削除する
            if (isSetLastChannel)
            {
                if (AppConfig.IsPelvitiaDest)
                {
                    Task.Factory.StartNew(() =>
                    {
                        WriteLastChannelInfo(null);
                    });
                }
            }
        }

        /// <summary>
        /// トランスコードパラメータの設定
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="xml">パラメータ</param>
        /// <returns>操作結果</returns>
        public int SetTranscodeParameter(uint index, XmlDocument xml)
        {
            // Every exception maps to kProcFailed except slave mode, which gives
            // kProcSlaveNotSupport. ArgumentOutOfRangeException is caught before
            // ArgumentException, its base type, as C# requires.
            AppTrace.Debug("Enter SetTranscodeParameter", AppTrace.MODEL_SETTING);

            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    m_config.SetTranscodeParameter(index, xml);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("SetTranscodeParameter: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return AppConst.kProcSlaveNotSupport;
                    }
                    AppTrace.Error("SetTranscodeParameter InvalidOperationException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    AppTrace.Error("SetTranscodeParameter ArgumentOutOfRangeException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (ArgumentException ex)
                {
                    AppTrace.Error("SetTranscodeParameter ArgumentException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetTranscodeParameter Exception: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }

            AppTrace.Debug("Exit SetTranscodeParameter", AppTrace.MODEL_SETTING);
            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// トランスコードパラメータの取得
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="xml">パラメータ</param>
        /// <returns>操作結果</returns>
        public int GetTranscodeParameter(uint index, out XmlDocument xml)
        {
            // xml stays null on every failure path.
            AppTrace.Debug("Enter GetTranscodeParameter", AppTrace.MODEL_SETTING);

            xml = null;

            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    xml = m_config.GetTranscodeParameter(index);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("GetTranscodeParameter: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return AppConst.kProcSlaveNotSupport;
                    }
                    AppTrace.Error("GetTranscodeParameter InvalidOperationException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    AppTrace.Error("GetTranscodeParameter ArgumentOutOfRangeException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (ArgumentException ex)
                {
                    AppTrace.Error("GetTranscodeParameter ArgumentException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("GetTranscodeParameter Exception: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }

            AppTrace.Debug("Exit GetTranscodeParameter", AppTrace.MODEL_SETTING);
            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// プレビュー再生に使用するH.264_MP4画質を設定する
        /// </summary>
        /// <param name="recMode">画質モード</param>
        public int SetBitrateForH264Preview(RecordMode recMode)
        {
            // Maps the AVC modes to their stored bitrates; DR and any other mode use the HS
            // bitrate.
            AppTrace.Debug("Enter SetBitrateForH264Preview", AppTrace.MODEL_SETTING);

            uint bitrate = 0;
            switch (recMode)
            {
                case RecordMode.AVC_H:
                    bitrate = VideoBitrateHX;
                    break;
                case RecordMode.AVC_M:
                    bitrate = VideoBitrateHS;
                    break;
                case RecordMode.AVC_L:
                    bitrate = VideoBitrateHL;
                    break;
                case RecordMode.AVC_LL:
                    bitrate = VideoBitrateHE;
                    break;
                default:
                    bitrate = VideoBitrateHS;
                    break;
            }

            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                try
                {
                    m_config.SetBitrateForH264Preview(bitrate);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.Message == "Not supported by slave mode.")
                    {
                        AppTrace.Error("SetBitrateForH264Preview: スレーブモードから呼び出された: " + ex.ToString(), AppTrace.MODEL_SETTING);
                        return AppConst.kProcSlaveNotSupport;
                    }
                    AppTrace.Error("SetBitrateForH264Preview InvalidOperationException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    AppTrace.Error("SetBitrateForH264Preview ArgumentOutOfRangeException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetBitrateForH264Preview Exception: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }

            AppTrace.Debug("Exit SetBitrateForH264Preview", AppTrace.MODEL_SETTING);
            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// 本体 / リモコン音量の変更を通知する
        /// </summary>
        /// <param name="val">音量</param>
        /// <param name="isMute">消音状態</param>
        public void NotifyAudioVolumeChanged(int val, bool isMute)
        {
            // Raises AudioVolumeChanged with volume then mute state, and stores nothing.
            ReadOnlyCollection<Object> param
                = new ReadOnlyCollection<Object>(new List<Object>()
                {
                    val,
                    isMute,
                });
            EventManager.GetInstance().EventHandler(this,
                new AppEventArgs(Types.AppEvent.AudioVolumeChanged, param));
        }

        /// <summary>
        /// ICommandからのパラメータ要求
        /// </summary>
        /// <param name="parameter">ICommandパラメータ</param>
        public int GetICommandParameter(out ICommandParameter parameter)
        {
            // Returns 94 without touching the SDK when AppConfig.IsIEPG is false.
            AppTrace.Debug("Enter GetICommandParameter", AppTrace.MODEL_SETTING);

            parameter = null;

            if (!AppConfig.IsIEPG)
            {
                AppTrace.Debug("GetICommandParameter: AppConfig.IsIEPG == false", AppTrace.MODEL_SETTING);
                return 94;
            }

            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                if (m_config == null)
                {
                    AppTrace.Debug("GetICommandParameter: m_config == null", AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }

                try
                {
                    parameter = m_config.GetICommandParameter();
                }
                catch (InvalidOperationException ex)
                {
                    AppTrace.Error("GetICommandParameter InvalidOperationException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("GetICommandParameter Exception: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }

            AppTrace.Debug("Exit GetICommandParameter", AppTrace.MODEL_SETTING);
            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// ICommandへのパラメータ通知
        /// </summary>
        /// <param name="parameter">ICommandパラメータ</param>
        public int SetICommandParameter(ICommandParameter parameter)
        {
            AppTrace.Debug("Enter SetICommandParameter", AppTrace.MODEL_SETTING);

            if (!AppConfig.IsIEPG)
            {
                AppTrace.Debug("SetICommandParameter: AppConfig.IsIEPG == false", AppTrace.MODEL_SETTING);
                return 94;
            }

            // 予約可能時間表は正時限定でくるので、
            // 同じ時間帯の中で分散するように分・秒を補正しておく
            if (parameter.Enable && parameter.AccessMode == ICommandAccessMode.SecretReservation)
            {
                // Each entry is replaced by a time in the same hour, with minutes and seconds
                // drawn at random; later entries in the same hour reuse the value chosen for the
                // first of them. Example: 21:00 may become 21:20:34, and a second 21:00 entry then
                // also becomes 21:20:34.
                var times = parameter.TimeSetTimeList;
                var numberOfTimeSet = times.Count;
                var random = new Random();
                for (int index = 0; index < numberOfTimeSet; ++index)
                {
                    var timespan = times[index];
                    var hours = timespan.Hours;
                    TimeSpan timeRes = TimeSpan.MaxValue;

                    // ここで同じ時間のものが存在しているか調査する
                    for (int i = 0; i < index; ++i)
                    {
                        if (hours == times[i].Hours)
                        {
                            timeRes = times[i];
                            break;
                        }
                    }

                    TimeSpan result = TimeSpan.MaxValue;
                    if (timeRes != TimeSpan.MaxValue)
                    {
                        result = timeRes;
                    }
                    else
                    {
                        try
                        {
                            // Next(600, 3540) yields 600 to 3539 seconds, which TimeSpan
                            // normalizes, so the time lands between 10:00 and 58:59 past the hour.
                            // Example: 1234 seconds gives 20 minutes 34 seconds.
                            int min = random.Next(600, 3540);
                            result = new TimeSpan(hours, 00, min);
                        }
                        catch (Exception ex)
                        {
                            AppTrace.Error("SetICommandParameter Random or TimeSpan Exception: " + ex.Message, AppTrace.MODEL_SETTING);
                            return AppConst.kProcFailed;
                        }
                    }
                    times[index] = result;
                }
            }

            // A zero ClientId is filled from the first device UniqueId whose last 16 characters
            // parse to a non-zero hexadecimal value; it stays 0 if none does.
            if (parameter.ClientId == 0)
            {
                parameter.ClientId = ExtractICommandClientIdFromDeviceList();
            }
            AppTrace.Debug("SetICommandParameter: ClientId == " + parameter.ClientId, "[Model][Setting]");

            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                // m_config is checked inside the lock; a null config returns kProcFailed after the
                // times have already been changed in the list.
                if (m_config == null)
                {
                    AppTrace.Debug("SetICommandParameter: m_config == null", AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }

                try
                {
                    m_config.SetICommandParameter(parameter);
                }
                catch (InvalidOperationException ex)
                {
                    AppTrace.Error("SetICommandParameter InvalidOperationException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetICommandParameter Exception: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }

            AppTrace.Debug("Exit SetICommandParameter", AppTrace.MODEL_SETTING);
            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// ICommandへの画質パラメータ通知
        /// </summary>
        /// <param name="recordMode">画質モード</param>
        public int SetICommandRecordingQualityParameter(RecordMode recordMode)
        {
            // Builds the quality list offered through ICommand and, for each entry, the recordable
            // time on the priority partition. DR is listed first unless this is a wireless tuner
            // without DR enabled.
            AppTrace.Debug("Enter SetICommandRecordingQualityParameter", AppTrace.MODEL_SETTING);

            if (!AppConfig.IsIEPG)
            {
                AppTrace.Debug("SetICommandRecordingQualityParameter: AppConfig.IsIEPG == false", AppTrace.MODEL_SETTING);
                return 94;
            }

            // デフォルト値
            ICommandRecordingQualityParameter parameter = new ICommandRecordingQualityParameter();
            parameter.DefaultRecordingQualityIndex = (int)recordMode;

            // 画質リスト、使用可能時間リスト
            var recordingQualityNameList = parameter.RecordingQualityNameList;
            recordingQualityNameList.Clear();
            if (!AppConfig.IsWirelessTuner || AppConfig.IsEnableDRModeInWirelessTuner)
            {
                recordingQualityNameList.Add("DR(最高画質)");
            }
            recordingQualityNameList.Add("HX(高画質)");
            recordingQualityNameList.Add("HS(長時間)");
            recordingQualityNameList.Add("HL(超長時間1)");
            recordingQualityNameList.Add("HE(超長時間2)");

            var storageSpaceList = parameter.StorageSpaceList;
            storageSpaceList.Clear();
            // List position maps to RecordMode by number: position i is (RecordMode)i when DR is
            // listed and (RecordMode)(i + 1) when it is not, so the name list order has to follow
            // RecordMode's numbering.
            for (int i = 0; i < recordingQualityNameList.Count; i++)
            {
                TimeSpan primary = TimeSpan.Zero;
                TimeSpan secondary = TimeSpan.Zero;
                RecordMode eRecordMode = RecordMode.AVC_H;
                if (!AppConfig.IsWirelessTuner || AppConfig.IsEnableDRModeInWirelessTuner)
                {
                    eRecordMode = (RecordMode)i;
                }
                else
                {
                    eRecordMode = (RecordMode)(i + 1);
                }

                int result = GetAvailableRecordingTime(eRecordMode, out primary, out secondary);
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Debug("SetICommandRecordingQualityParameter: errGetAvailableRecordingTime = "
                        + result + ", recordMode = " + (RecordMode)i, AppTrace.MODEL_SETTING);
                }
                // Only the primary time is sent; a failed calculation is logged and sent as zero.
                storageSpaceList.Add(primary);
            }

            // スレッド保護する
            lock (LayerManager.s_syncSdk)
            {
                if (m_config == null)
                {
                    AppTrace.Debug("SetICommandRecordingQualityParameter: m_config == null", AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }

                try
                {
                    m_config.SetICommandRecordingQualityParameter(parameter);
                }
                catch (InvalidOperationException ex)
                {
                    AppTrace.Error("SetICommandRecordingQualityParameter InvalidOperationException: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
                catch (Exception ex)
                {
                    AppTrace.Error("SetICommandRecordingQualityParameter Exception: " + ex.Message, AppTrace.MODEL_SETTING);
                    return AppConst.kProcFailed;
                }
            }

            AppTrace.Debug("Exit SetICommandRecordingQualityParameter", AppTrace.MODEL_SETTING);
            return PixResult.kPixResultSucceeded;
        }

        /// <summary>
        /// 自動ブート設定値を取得・設定する
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<Object> AutoBootSetting
        {
            // Exposed as a one-element collection holding a bool; a missing record gives false.
            get
            {
                // 設定値取得
                bool result;
                if (DB.Get(Record.AutoBootSetting, out result))
                {
                    return new System.Collections.ObjectModel.ReadOnlyCollection<Object>(new List<Object>() { result });
                }
                return new System.Collections.ObjectModel.ReadOnlyCollection<Object>(new List<Object>() { false });
            }

            // The event is raised with the incoming collection before the value is saved, so
            // handlers see the new value while the record still holds the old one. value[0] must
            // be a bool, or the cast throws after the event has gone out.
            set
            {
                // 設定変更のイベントを通知
                AppTrace.Debug("ChangeAutoBootSetting イベント発行", AppTrace.MODEL_EVENT);
                EventManager.GetInstance().EventHandler(this,
                    new AppEventArgs(Types.AppEvent.ChangeAutoBootSetting, value));

                // 設定値保存
                DB.Set(Record.AutoBootSetting, (bool)value[0]);
            }
        }

        /// <summary>
        /// 番組表ポップアップ情報取得・設定
        /// </summary>
        public bool IsFocusProgramPopup
        {
            get
            {
                // 設定値取得
                bool result;
                if (DB.Get(Record.IsFocusProgramPopup, out result))
                {
                    return result;
                }
                return IS_FOCUSPROGRAM_POPUP_DEFAULT;
            }
            // The event is raised only when the save succeeds and the value changed.
            set
            {
                // 設定値保存
                bool beforeValue = IsFocusProgramPopup;
                if (DB.Set(Record.IsFocusProgramPopup, value))
                {
                    if (beforeValue != value)
                    {
                        OnAppSettingChanged(ChangedAppSettingType.IsFocusProgramPopup, value);
                    }
                }
            }
        }

        /// <summary>
        /// 番組表サムネイル情報取得・設定
        /// </summary>
        public bool IsProgramThumbnailEnable
        {
            get
            {
                // 設定値取得
                bool result;
                if (DB.Get(Record.IsProgramThumbnailEnable, out result))
                {
                    return result;
                }
                return IS_PROGRAM_THUMBNAIL_DEFAULT;
            }
            // Same rule as IsFocusProgramPopup: the event is raised only when the save succeeds
            // and the value changed.
            set
            {
                // 設定値保存
                bool beforeValue = IsProgramThumbnailEnable;
                if (DB.Set(Record.IsProgramThumbnailEnable, value))
                {
                    if (beforeValue != value)
                    {
                        OnAppSettingChanged(ChangedAppSettingType.IsProgramThumbnailEnable, value);
                    }
                }
            }
        }


        //--------------------------------------------------------------------
        // クラス
        //--------------------------------------------------------------------
        [Serializable]
        private class Settings
        {
            /// <summary>
            /// Holds the two values LoadConfigFile copies into the table. Instance is a static
            /// object created on first access; LoadFromXmlFile replaces it with the loaded one.
            /// </summary>
            private VideoRenderer m_VideoRenderer;
            private bool m_UseSbr;

            [NonSerialized]
            private static Settings _instance;

            /// <summary>
            /// 映像レンダラ取得・設定
            /// </summary>
            public VideoRenderer VideoRenderer
            {
                get
                {
                    return m_VideoRenderer;
                }
                set
                {
                    m_VideoRenderer = value;
                }
            }

            /// <summary>
            /// 音声SBR使用取得・設定
            /// </summary>
            public bool UseSbr
            {
                get
                {
                    return m_UseSbr;
                }
                set
                {
                    m_UseSbr = value;
                }
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public Settings()
            {
                // Defaults of a Settings created through Instance before any file has been loaded.
                m_VideoRenderer = VideoRenderer.EVR;
                m_UseSbr = true;
            }

            [XmlIgnore]
            public static Settings Instance
            {
                get
                {
                    // Created on first access without a lock; assigning Instance replaces the
                    // object for every later reader.
                    if (Settings._instance == null)
                    {
                        Settings._instance = new Settings();
                    }
                    return Settings._instance;
                }
                set
                {
                    Settings._instance = value;
                }
            }

            // XMLファイルから読込む
            public static void LoadFromXmlFile(string path)
            {
                // Opens the file read-only, deserializes a Settings and makes it the shared
                // Instance.
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);

                XmlSerializer serializer = new XmlSerializer(typeof(Settings));

                object obj = serializer.Deserialize(fs);

                fs.Close();

                Settings.Instance = (Settings)obj;
            }

            // XMLファイルに保存する
            public static void SaveToXmlFile(string path)
            {
                // FileMode.Create replaces any existing file before Instance is written.
                FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);

                XmlSerializer serializer = new XmlSerializer(typeof(Settings));

                serializer.Serialize(fs, Settings.Instance);

                fs.Close();
            }
        }

        /// <summary>
        /// DB操作クラス
        /// </summary>
        private class DB
        {
            /// <summary>
            /// bool型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out bool value)
            {
                // Every DB accessor reads or writes record in DBInfo.ModelSettingInfo at index 0
                // through DBManager, one value per record. A failed read returns false with a
                // neutral value.
                int result;
                object[] values = new object[1];
                result = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, record, ref values);
                if (result != AppConst.kProcSucceeded)
                {
                    value = false;
                    return false;
                }

                // The stored object is cast directly; a record holding another type throws
                // InvalidCastException here.
                value = (bool)values[0];
                return true;
            }

            /// <summary>
            /// int型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out int value)
            {
                int result;
                object[] values = new object[1];
                result = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, record, ref values);
                if (result != AppConst.kProcSucceeded)
                {
                    value = 0;
                    return false;
                }
                // int.MaxValue marks an unset value, so it reads as missing with value 0.
                int tempvalue = (int)values[0];
                if (tempvalue == int.MaxValue)
                {
                    value = 0;
                    return false;
                }
                value = tempvalue;
                return true;
            }

            /// <summary>
            /// string型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out string value)
            {
                int result;
                object[] values = new object[1];
                result = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, record, ref values);
                if (result != AppConst.kProcSucceeded)
                {
                    value = null;
                    return false;
                }
                string tempvalue = (string)values[0];
                // Null and empty strings both count as missing; every string-based type below
                // inherits this, so an empty string is never read back.
                if (tempvalue == null || tempvalue.Length == 0)
                {
                    value = null;
                    return false;
                }
                value = tempvalue;
                return true;
            }

            /// <summary>
            /// uint型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out uint value)
            {
                int result;
                object[] values = new object[1];
                result = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, record, ref values);
                if (result != AppConst.kProcSucceeded)
                {
                    value = 0;
                    return false;
                }
                // Stored as int. Negatives and int.MaxValue read as missing, so uint values from
                // 2147483647 upward cannot be read back: Set writes them as int.MaxValue or as
                // negatives.
                int tempvalue = (int)values[0];
                if (tempvalue == int.MaxValue || tempvalue < 0)
                {
                    value = 0;
                    return false;
                }
                value = (uint)tempvalue;
                return true;
            }

            /// <summary>
            /// ushort型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out ushort value)
            {
                int result;
                object[] values = new object[1];
                result = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, record, ref values);
                if (result != AppConst.kProcSucceeded)
                {
                    value = 0;
                    return false;
                }
                int tempvalue = (int)values[0];
                // Accepts only 0 to 65535, besides the int.MaxValue marker check.
                if (tempvalue == int.MaxValue || tempvalue < 0 || UInt16.MaxValue < tempvalue)
                {
                    value = 0;
                    return false;
                }
                value = (ushort)tempvalue;
                return true;
            }

            /// <summary>
            /// byte型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out byte value)
            {
                int result;
                object[] values = new object[1];
                result = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, record, ref values);
                if (result != AppConst.kProcSucceeded)
                {
                    value = 0;
                    return false;
                }
                int tempvalue = (int)values[0];
                // Accepts only 0 to 255, besides the int.MaxValue marker check.
                if (tempvalue == int.MaxValue || tempvalue < 0 || Byte.MaxValue < tempvalue)
                {
                    value = 0;
                    return false;
                }
                value = (byte)tempvalue;
                return true;
            }

            /// <summary>
            /// List&lt;int&gt;型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out List<int> value)
            {
                // Parses a comma-separated string such as "3,17,42" into [3, 17, 42].
                string strValue;
                if (!Get(record, out strValue))
                {
                    value = null;
                    return false;
                }

                value = GetIntListFromString(strValue);
                return true;
            }

            /// <summary>
            /// ChannelInfo型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out ChannelInfo value)
            {
                // Only the ChannelServiceId is stored; it is resolved against the current service
                // list on each read, so a channel no longer listed reads as missing.
                uint channelServiceId;
                if (!Get(record, out channelServiceId))
                {
                    value = null;
                    return false;
                }

                value = GetChannelInfo(channelServiceId);
                if (value == null)
                {
                    AppTrace.Debug("ChannelInfo == null", AppTrace.MODEL_SETTING);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// List&lt;ChannelInfo&gt;型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out List<ChannelInfo> value)
            {
                // A list is stored as comma-separated ChannelServiceIds and resolved against the
                // current services on each read.
                string strValue;
                if (!Get(record, out strValue))
                {
                    value = null;
                    return false;
                }

                value = GetChannelInfoListFromString(strValue);
                if (value == null)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Dictionary&lt;uint, ChannelInfo&gt;型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out Dictionary<uint, ChannelInfo> value)
            {
                // Reads the newer record, whose pairs hold service ids. If it is missing and the
                // record is one of the three RemoteControlNumber records, the matching older
                // Remocon record, whose pairs hold channel service ids, is read and saved under
                // the newer record. Any other record without a value returns false.
                value = null;
                string strValue;
                bool result = Get(record, out strValue);
                if (!result)
                {
                    switch (record)
                    {
                        case Record.RemoteControlNumberTR:
                            result = Get(Record.RemoconNumberTR, out value);
                            break;
                        case Record.RemoteControlNumberBS:
                            result = Get(Record.RemoconNumberBS, out value);
                            break;
                        case Record.RemoteControlNumberCS:
                            result = Get(Record.RemoconNumberCS, out value);
                            break;
                    }
                    if (result && value != null)
                    {
                        // 旧レコードの値を新レコードへ移行する
                        Set(record, value);
                        return true;
                    }

                    value = null;
                    return false;
                }

                // value may be an empty dictionary when no stored pair matches a current service;
                // that still counts as success.
                value = GetChannelInfoDictFromString(record, strValue);
                if (value == null)
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Rectangle型取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Get(Record record, out Rectangle value)
            {
                string strValue;
                if (!Get(record, out strValue))
                {
                    value = Rectangle.Empty;
                    return false;
                }

                // The rectangle is stored as "X,Y,Width,Height"; an all-zero rectangle counts as
                // missing.
                value = GetRectangleFromString(strValue);
                if (value == Rectangle.Empty)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// bool型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, bool value)
            {
                int result;
                object[] values = new object[] { value };
                // Success means DBManager returned kProcSucceeded; the return value is the only
                // error signal.
                result = DBManager.GetInstance().SetValue(DBInfo.ModelSettingInfo, 0, record, values);
                if (result != AppConst.kProcSucceeded)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// int型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, int value)
            {
                int result;
                object[] values = new object[] { value };
                result = DBManager.GetInstance().SetValue(DBInfo.ModelSettingInfo, 0, record, values);
                if (result != AppConst.kProcSucceeded)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// string型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, string value)
            {
                int result;
                object[] values = new object[] { value };
                result = DBManager.GetInstance().SetValue(DBInfo.ModelSettingInfo, 0, record, values);
                if (result != AppConst.kProcSucceeded)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// uint型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, uint value)
            {
                // Converted to int by cast, so values above int.MaxValue wrap to negatives in the
                // default unchecked context, and DB.Get for uint then reads them as missing.
                // Example: UInt32.MaxValue is stored as -1.
                int tempvalue = (int)value;
                return Set(record, tempvalue);
            }

            /// <summary>
            /// ushort型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, ushort value)
            {
                // Widened to int without loss.
                int tempvalue = value;
                return Set(record, tempvalue);
            }

            /// <summary>
            /// byte型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, byte value)
            {
                int tempvalue = value;
                return Set(record, tempvalue);
            }

            /// <summary>
            /// List&lt;int&gt;型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, List<int> value)
            {
                // Null is refused; an empty list is stored as an empty string, which reads back as
                // missing.
                if (value == null)
                {
                    return false;
                }

                return Set(record, GetStringFromIntList(value));
            }

            /// <summary>
            /// ChannelInfo型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, ChannelInfo value)
            {
                // Only the ChannelServiceId is stored; null is refused.
                if (value == null)
                {
                    return false;
                }
                return Set(record, value.ChannelServiceId);
            }

            /// <summary>
            /// List&lt;ChannelInfo&gt;型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, List<ChannelInfo> value)
            {
                // Null is refused; an empty list is stored as a null string.
                if (value == null)
                {
                    return false;
                }

                return Set(record, GetStringFromChannelInfoList(value));
            }

            /// <summary>
            /// Dictionary&lt;uint, ChannelInfo&gt;型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, Dictionary<uint, ChannelInfo> value)
            {
                // Saving one of the three RemoteControlNumber records also saves the same mapping
                // under the matching older Remocon record, in its own format of channel service
                // ids, so both records stay in step. The return value reflects only the record
                // asked for.
                if (value == null)
                {
                    return false;
                }
                switch (record)
                {
                    case Record.RemoteControlNumberTR:
                        Set(Record.RemoconNumberTR, value);
                        break;
                    case Record.RemoteControlNumberBS:
                        Set(Record.RemoconNumberBS, value);
                        break;
                    case Record.RemoteControlNumberCS:
                        Set(Record.RemoconNumberCS, value);
                        break;
                }
                return Set(record, GetStringFromChannelInfoDict(record, value));
            }

            /// <summary>
            /// Rectangle型設定
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="value">値</param>
            /// <returns>結果</returns>
            public static bool Set(Record record, Rectangle value)
            {
                // An empty rectangle becomes a null string.
                return Set(record, GetStringFromRectangle(value));
            }

            /// <summary>
            /// ChannelInfo型取得
            /// </summary>
            /// <param name="channelServiceId">チャンネルID</param>
            /// <returns>ChannelInfo</returns>
            private static ChannelInfo GetChannelInfo(uint channelServiceId)
            {
                // Looks up a service by ChannelServiceId in AppRemoteControlNumberAscending order,
                // skipping None and Engineering services; UInt32.MaxValue returns the first usable
                // service instead.
                List<ChannelInfo> channelList;
                int ret = LayerManager.GetInstance().IProgram.GetServiceList(SortType.AppRemoteControlNumberAscending,
                    out channelList);
                if (ret != PixResult.kPixResultSucceeded)
                {
                    return null;
                }
                // 一つも存在しなかったら
                if (channelList.Count <= 0)
                {
                    return null;
                }
                // 現在のチャンネルIDのリストと比較する
                foreach (ChannelInfo channel in channelList)
                {
                    switch (channel.ServiceType)
                    {
                        case ServiceType.None:
                        case ServiceType.Engineering:
                            // 未使用チャンネルの場合は抜ける
                            continue;
                        default:
                            // 指定サービスが存在していなかったら先頭サービスを返す
                            if (channelServiceId == UInt32.MaxValue)
                            {
                                return channel;
                            }
                            // チャンネルID指定で一致があったらChannelInfo返す
                            if (channel.ChannelServiceId == channelServiceId)
                            {
                                return channel;
                            }
                            break;
                    }
                }
                return null;
            }

            /// <summary>
            /// intリスト変換
            /// </summary>
            /// <param name="str">文字列</param>
            /// <returns>intリスト</returns>
            private static List<int> GetIntListFromString(string str)
            {
                // Null and empty give null. Each comma-separated piece goes through Int32.Parse,
                // so a piece that is not a number throws FormatException to the caller.
                if (str == null)
                {
                    return null;
                }
                if (str.Length == 0)
                {
                    return null;
                }
                // intリスト
                string[] ints = str.Split(new string[] { "," }, StringSplitOptions.None);
                List<int> resulet = new List<int>();
                foreach (string i in ints)
                {
                    resulet.Add(Int32.Parse(i));
                }
                return resulet;
            }

            /// <summary>
            /// string変換
            /// </summary>
            /// <param name="list">intリスト</param>
            /// <returns>文字列</returns>
            private static string GetStringFromIntList(List<int> list)
            {
                if (list == null)
                {
                    return null;
                }
                // Joins with commas and no spaces. Example: [1, 24, 7] gives "1,24,7"; an empty
                // list gives "".
                string str = "";
                bool isFirst = true;
                foreach (int value in list)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        // ","で区切る
                        str += ",";
                    }
                    str += value.ToString();
                }
                return str;
            }

            /// <summary>
            /// ChannelInfoリスト変換
            /// </summary>
            /// <param name="str">文字列</param>
            /// <returns>ChannelInfoリスト</returns>
            private static List<ChannelInfo> GetChannelInfoListFromString(string str)
            {
                if (str == null)
                {
                    return null;
                }
                if (str.Length == 0)
                {
                    return null;
                }
                // 現在のチャンネルIDのリストと比較する
                List<ChannelInfo> channelList;
                // This GetServiceList overload takes no sort order, and the result follows the
                // order it returns.
                int ret = LayerManager.GetInstance().IProgram.GetServiceList(out channelList);
                if (ret != PixResult.kPixResultSucceeded)
                {
                    return null;
                }
                // 一つも存在しなかったら
                if (channelList.Count <= 0)
                {
                    return null;
                }
                List<ChannelInfo> resultList = new List<ChannelInfo>();
                // 値設定
                List<int> ints = GetIntListFromString(str);
                foreach (ChannelInfo channel in channelList)
                {
                    switch (channel.ServiceType)
                    {
                        case ServiceType.None:
                        case ServiceType.Engineering:
                            // 未使用チャンネルの場合は抜ける
                            continue;
                        default:
                            // チャンネルIDに一致したら登録する
                            foreach (int i in ints)
                            {
                                if (channel.ChannelServiceId == i)
                                {
                                    resultList.Add(channel);
                                }
                            }
                            break;
                    }
                }
                return resultList;
            }

            /// <summary>
            /// string変換
            /// </summary>
            /// <param name="channelList">ChannelInfoリスト</param>
            /// <returns>文字列</returns>
            private static string GetStringFromChannelInfoList(List<ChannelInfo> channelList)
            {
                // Null and empty lists both give null. Ids are cast to int, the element type of
                // the stored list.
                if (channelList == null)
                {
                    return null;
                }
                if (channelList.Count == 0)
                {
                    return null;
                }
                List<int> intChannelIds = new List<int>();
                foreach (ChannelInfo info in channelList)
                {
                    intChannelIds.Add((int)info.ChannelServiceId);
                }
                return GetStringFromIntList(intChannelIds);
            }

            /// <summary>
            /// ChannelInfoDict取得
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="str">文字列</param>
            /// <returns>ChannelInfoDict</returns>
            private static Dictionary<uint, ChannelInfo> GetChannelInfoDictFromString(Record record, string str)
            {
                // Decodes alternating numbers "remote number, id, remote number, id". The record
                // decides the id kind: ServiceId for the RemoteControlNumber records,
                // ChannelServiceId for the older Remocon records. Only services of the record's
                // broadcast type are considered.
                if (str == null)
                {
                    return null;
                }
                if (str.Length == 0)
                {
                    return null;
                }
                BroadcastTypes searchBroadcast = BroadcastTypes.None;
                bool isSaveServiceId = true;
                switch (record)
                {
                    case Record.RemoconNumberTR:
                        searchBroadcast = BroadcastTypes.TR;
                        isSaveServiceId = false;
                        break;
                    case Record.RemoconNumberBS:
                        searchBroadcast = BroadcastTypes.BS;
                        isSaveServiceId = false;
                        break;
                    case Record.RemoconNumberCS:
                        searchBroadcast = BroadcastTypes.CS;
                        isSaveServiceId = false;
                        break;
                    case Record.RemoteControlNumberTR:
                        searchBroadcast = BroadcastTypes.TR;
                        break;
                    case Record.RemoteControlNumberBS:
                        searchBroadcast = BroadcastTypes.BS;
                        break;
                    case Record.RemoteControlNumberCS:
                        searchBroadcast = BroadcastTypes.CS;
                        break;
                }
                // 現在のチャンネルIDのリストと比較する
                List<ChannelInfo> channelList;
                int ret = LayerManager.GetInstance().IProgram.GetServiceList(searchBroadcast, out channelList);
                if (ret != PixResult.kPixResultSucceeded)
                {
                    return null;
                }
                // 一つも存在しなかったら
                if (channelList.Count <= 0)
                {
                    return null;
                }
                // サービスIDリスト
                Dictionary<uint, ChannelInfo> resultDict = new Dictionary<uint, ChannelInfo>();
                // 値設定
                List<int> ints = GetIntListFromString(str);
                foreach (ChannelInfo channel in channelList)
                {
                    switch (channel.ServiceType)
                    {
                        case ServiceType.None:
                        case ServiceType.Engineering:
                            // 未使用チャンネルの場合は抜ける
                            continue;
                        default:
                            // チャンネルとサービスIDをペアで登録する
                            int remoteControlNumber = Int32.MaxValue;
                            int passNumber = 0;
                            // For each service the pairs are scanned: even positions hold a remote
                            // number, odd positions an id. Example: "1,1024,2,1032" matched
                            // against a service with ServiceId 1032: 1 is taken, 1024 does not
                            // match and resets it, 2 is taken, 1032 matches, so key 2 maps to that
                            // service. A later pair with the same number overwrites it.
                            foreach (int i in ints)
                            {
                                if (passNumber % 2 == 0)
                                {
                                    // チャンネル
                                    remoteControlNumber = i;
                                }
                                else
                                {
                                    // サービスIDかチャンネルIDのマッチング確認
                                    if ((isSaveServiceId && channel.ServiceId == i) ||
                                        (!isSaveServiceId && channel.ChannelServiceId == i))
                                    {
                                        // チャンネルとペアの場合のみ登録する
                                        if (remoteControlNumber != Int32.MaxValue)
                                        {
                                            resultDict[(uint)remoteControlNumber] = channel;
                                        }
                                    }
                                    else
                                    {
                                        remoteControlNumber = Int32.MaxValue;
                                    }
                                }
                                passNumber++;
                            }
                            break;
                    }
                }
                return resultDict;
            }

            /// <summary>
            /// string変換
            /// </summary>
            /// <param name="record">レコード</param>
            /// <param name="channelInfoDict">リモコン番号とChannelInfoのDictionary</param>
            /// <returns>文字列</returns>
            private static string GetStringFromChannelInfoDict(Record record, Dictionary<uint, ChannelInfo> channelInfoDict)
            {
                if (channelInfoDict == null)
                {
                    return null;
                }
                if (channelInfoDict.Count == 0)
                {
                    return null;
                }

                // Writes each pair as its key followed by the id the record uses: ServiceId for
                // the RemoteControlNumber records, ChannelServiceId for the Remocon records.
                // Example: {4: service with ServiceId 141} under RemoteControlNumberBS gives
                // "4,141". Null and empty dictionaries give null.
                List<int> intChannelInfos = new List<int>();
                foreach (KeyValuePair<uint, ChannelInfo> pair in channelInfoDict)
                {
                    intChannelInfos.Add((int)pair.Key);
                    switch (record)
                    {
                        case Record.RemoteControlNumberTR:
                        case Record.RemoteControlNumberBS:
                        case Record.RemoteControlNumberCS:
                            intChannelInfos.Add((int)pair.Value.ServiceId);
                            break;
                        case Record.RemoconNumberTR:
                        case Record.RemoconNumberBS:
                        case Record.RemoconNumberCS:
                            intChannelInfos.Add((int)pair.Value.ChannelServiceId);
                            break;
                    }
                }
                return GetStringFromIntList(intChannelInfos);
            }

            /// <summary>
            /// Rectangle取得
            /// </summary>
            /// <param name="str">文字列</param>
            /// <returns>Rectangle</returns>
            private static Rectangle GetRectangleFromString(string str)
            {
                if (str == null)
                {
                    return Rectangle.Empty;
                }
                if (str.Length == 0)
                {
                    return Rectangle.Empty;
                }
                // Expects at least four numbers in X, Y, Width, Height order, which
                // GetStringFromRectangle writes.
                List<int> ints = GetIntListFromString(str);
                return new Rectangle
                {
                    X = ints[0],
                    Y = ints[1],
                    Width = ints[2],
                    Height = ints[3],
                };
            }

            /// <summary>
            /// string変換
            /// </summary>
            /// <param name="rect">x、y、width、heightの長方形構造</param>
            /// <returns>文字列</returns>
            private static string GetStringFromRectangle(Rectangle rect)
            {
                // IsEmpty is true only when X, Y, Width and Height are all zero; such a rectangle
                // is written as null.
                if (rect.IsEmpty)
                {
                    return null;
                }
                return GetStringFromIntList(new List<int>() { rect.X, rect.Y, rect.Width, rect.Height });
            }
        }
    }
}
