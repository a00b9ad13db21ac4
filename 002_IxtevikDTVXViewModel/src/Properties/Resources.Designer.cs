namespace Ixtevik.DTV_X.ViewModel.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラス。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ixtevik.DTV_X.ViewModel.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Cognitive のライセンス同意画面 に類似した文字列を検索します。
        /// </summary>
        internal static string CognitiveLicenseAgreement {
            get {
                return ResourceManager.GetString("CognitiveLicenseAgreement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ComponentContentList.html に類似した文字列を検索します。
        /// </summary>
        internal static string ContentListUrl {
            get {
                return ResourceManager.GetString("ContentListUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   コンテンツ一覧 に類似した文字列を検索します。
        /// </summary>
        internal static string ContentListWindowTitle {
            get {
                return ResourceManager.GetString("ContentListWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ComponentDataServiceControl.html に類似した文字列を検索します。
        /// </summary>
        internal static string DataServiceControlUrl {
            get {
                return ResourceManager.GetString("DataServiceControlUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   データ伝送制御指示受信状態 に類似した文字列を検索します。
        /// </summary>
        internal static string DataServiceControlWindowTitle {
            get {
                return ResourceManager.GetString("DataServiceControlWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ComponentEpg.html に類似した文字列を検索します。
        /// </summary>
        internal static string EpgUrl {
            get {
                return ResourceManager.GetString("EpgUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} の番組表  に類似した文字列を検索します。
        /// </summary>
        internal static string EpgWindowTitle {
            get {
                return ResourceManager.GetString("EpgWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （オフライン） に類似した文字列を検索します。
        /// </summary>
        internal static string OfflineTitlePostfix {
            get {
                return ResourceManager.GetString("OfflineTitlePostfix", resourceCulture);
            }
        }
        
        /// <summary>
        ///  System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap pc_description_01 {
            get {
                object obj = ResourceManager.GetObject("pc_description_01", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///  System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap pc_description_02 {
            get {
                object obj = ResourceManager.GetObject("pc_description_02", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   EPG.html?type={0}?id={1}?yoyaku=1?channelServiceId={2}?channelName={3} に類似した文字列を検索します。
        /// </summary>
        internal static string PopupAutoRecordReservaionUrl {
            get {
                return ResourceManager.GetString("PopupAutoRecordReservaionUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PopupContentSearchCondition.html に類似した文字列を検索します。
        /// </summary>
        internal static string PopupContentSearchConditionUrl {
            get {
                return ResourceManager.GetString("PopupContentSearchConditionUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EPG.html?type={0}?id={1}?yoyaku=1?channelServiceId={2}?channelName=test に類似した文字列を検索します。
        /// </summary>
        internal static string PopupProgramReservationUrl {
            get {
                return ResourceManager.GetString("PopupProgramReservationUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PopupProgramSearchCondition.html に類似した文字列を検索します。
        /// </summary>
        internal static string PopupProgramSearchConditionUrl {
            get {
                return ResourceManager.GetString("PopupProgramSearchConditionUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EPG.html?type={0}?id={1}?yoyaku=1?channelServiceId={2}?channelName= に類似した文字列を検索します。
        /// </summary>
        internal static string PopupTimerReservationUrl {
            get {
                return ResourceManager.GetString("PopupTimerReservationUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ComponentReservationIndex.html に類似した文字列を検索します。
        /// </summary>
        internal static string ReservationListUrl {
            get {
                return ResourceManager.GetString("ReservationListUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   予約一覧 に類似した文字列を検索します。
        /// </summary>
        internal static string ReservationListWindowTitle {
            get {
                return ResourceManager.GetString("ReservationListWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ComponentSearchResultList.html に類似した文字列を検索します。
        /// </summary>
        internal static string SearchResultListUrl {
            get {
                return ResourceManager.GetString("SearchResultListUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   検索結果一覧 に類似した文字列を検索します。
        /// </summary>
        internal static string SearchResultListWindowTitle {
            get {
                return ResourceManager.GetString("SearchResultListWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ComponentViewerBrowser.html に類似した文字列を検索します。
        /// </summary>
        internal static string ViewerBrowserUrl {
            get {
                return ResourceManager.GetString("ViewerBrowserUrl", resourceCulture);
            }
        }
    }
}
