/*
 * Process-wide singleton that creates, owns and hands out every functional model of the
 * application, plus the logger they share. The static instance is built once at type
 * initialization, and Instance marks it initialized on first access. Construction order matters:
 * the log list model comes first so the logger that wraps it exists before the remaining models
 * are built, each receiving this root. Dispose releases each owned model and then the base.
 */
using Ixtevik.Common;
using Ixtevik.MvvmToolkit;

namespace Ixtevik.STVXCognitive.Model
{
    /// <summary>
    /// モデルルート
    /// </summary>
    public class ModelRoot : ModelBase
    {
        #region フィールド
        //================================================
        private static readonly ModelRoot _modelRoot = new ModelRoot();
        /// <summary>
        /// Set only by InternalInitialize; the check in Instance is not locked, so two first
        /// callers may both run it, which only sets this flag.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// Wraps _logListModel and is handed out as IPixLogger.
        /// </summary>
        private PixLogger _logger;
        #endregion


        #region フィールド
        //================================================
        private PlatformModel _platformModel = null;

        private BootModel _bootModel = null;
        private DeviceModel _deviceModel = null;
        private LogListModel _logListModel = null;
        private CollaboAppModel _collaboAppMode = null;
        private UserInfoModel _userInfoModel = null;
        private CognitiveWrapperModel _cognitiveModel = null;
        #endregion


        #region コンストラクタ／デストラクタ
        //================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private ModelRoot()
        {
            _logListModel = new LogListModel(this);
            // LogListModel returns _logListModel, so this must follow the line above; in the other
            // order the logger would get null and only trace, never filling the list.
            _logger = new PixLogger(LogListModel);
            // Each model receives this root while its constructor is still running, so fields
            // assigned on later lines are still null at that point; for example, _bootModel is
            // null while UserInfoModel is being built.
            _userInfoModel = new UserInfoModel(this);
            _platformModel = new PlatformModel(this);
            _collaboAppMode = new CollaboAppModel(this);
            _deviceModel = new DeviceModel(this);
            _bootModel = new BootModel(this);
            _cognitiveModel = new CognitiveWrapperModel(this);
        }


        /// <summary>
        /// デストラクタ
        /// </summary>
        public override void Dispose()
        {
            // The null-conditional calls let Dispose proceed past any field that is null.
            _platformModel?.Dispose();
            _cognitiveModel?.Dispose();
            _userInfoModel?.Dispose();
            _deviceModel?.Dispose();
            _bootModel?.Dispose();
            _collaboAppMode?.Dispose();
            // The log list model is released after every other model.
            _logListModel?.Dispose();
            base.Dispose();
        }
        #endregion


        #region プロパティ
        //================================================
        /// <summary>
        /// モデルルートのインスタンスを取得する
        /// </summary>
        public static ModelRoot Instance
        {
            get
            {
                // The static field is created when the type is initialized, so only the flag needs
                // checking here.
                if (!_modelRoot._isInitialized)
                {
                    _modelRoot.InternalInitialize();
                }
                return _modelRoot;
            }
        }

        /// <summary>
        /// ブートモデルを取得する
        /// </summary>
        public BootModel BootModel { get { return _bootModel; } }

        /// <summary>
        /// OS情報モデルを取得する
        /// </summary>
        public PlatformModel PlatformModel { get { return _platformModel; } }

        /// <summary>
        /// ログリストモデルを取得する
        /// </summary>
        public LogListModel LogListModel { get { return _logListModel; } }
        /// <summary>
        /// コラボアプリモデルを取得する
        /// </summary>
        public CollaboAppModel CollaboAppModel { get { return _collaboAppMode; } }

        /// <summary>
        /// デバイスモデルを取得する
        /// </summary>
        public DeviceModel DeviceModel { get { return _deviceModel; } }

        /// <summary>
        /// ユーザの情報モデルを取得する
        /// </summary>
        public UserInfoModel UserInfoModel { get { return _userInfoModel; } }

        /// <summary>
        /// 認識モデルを取得する
        /// </summary>
        public CognitiveWrapperModel CognitiveModel { get { return _cognitiveModel; } }

        /// <summary>
        /// ロガーを取得する
        /// </summary>
        public IPixLogger Logger { get { return _logger; } }
        #endregion


        #region メソッド
        //================================================
        /// <summary>
        /// モデルルートを初期化する
        /// </summary>
        private void InternalInitialize()
        {
            // Initialization currently consists of setting the flag alone.
            _isInitialized = true;
        }
        #endregion
    }
}
