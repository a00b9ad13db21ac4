/*
 * Turns message IDs carried by dialog view models into Japanese dialog text and shows the matching
 * WPF windows through the application dispatcher. Once a MainWindowViewModel is assigned, each
 * change notification for its DialogViewModelList makes mainWindow_PropertyChanged take the newest
 * entry. ShowDialog then picks a Show method and a queued or synchronous dispatch from the entry's
 * DialogType, and that method builds the text with GetDialogMessage and its string helpers before
 * sizing and showing the window. A second path, the public ...ForView methods, shows or closes one
 * tracked Message, OKDialog and OKCancelDialog each, kept in fields so that a new one first closes
 * its predecessor. Callers reach the shared instance through GetInstance.
 */
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.Dialog
{
    // メッセージダイアログを管理する
    public class DialogManager
    {
        #region 定数・enum

        /// <summary>
        /// These delegate signatures mirror ShowMessageForView, ShowOKForView, ShowOKCancelForView
        /// and the Close...ForView methods, so the public wrappers can hand those methods to
        /// Dispatcher.Invoke or BeginInvoke and have them run on the UI thread. The arguments
        /// travel as an untyped object array, so their number and order in every Invoke call must
        /// match the signature declared here.
        /// </summary>
        private delegate void MessageForViewDelegate(string message, DialogType type, TimeSpan timeout);
        private delegate void OKDialogForViewDelegate(string message, DialogType type, bool isModal, TimeSpan timeout, Window owner);
        private delegate bool OKCancelDialogForViewDelegate(Window owner, string message, DialogType type, bool isInitFocusOK);
        private delegate void CloseDialogForViewDelegate();

        /// <summary>
        /// Read once during static initialization from the running Application, which must
        /// implement IAppHasName; otherwise the as-cast yields null, reading AppName throws and the
        /// whole type initializer fails. Static readonly initializers run in textual order, so
        /// every message below that concatenates APP_NAME gets the real name only because this
        /// field is declared first.
        /// </summary>
        private static readonly string APP_NAME = (Application.Current as IAppHasName).AppName;

        #region メッセージ定数

        /// <summary>
        /// Shared wording for the wireless unit. Like APP_NAME it must stay above the strings that
        /// embed it; otherwise they would be built while it is still null, and string concatenation
        /// would silently drop it from the text.
        /// </summary>
        private static readonly string WIRELESS_UNIT_NAME = "ワイヤレスTVユニット";
        private static readonly string WIRELESS_WIFIERROR_STR_COMMON = WIRELESS_UNIT_NAME + "に接続できません。";
        /// <summary>
        /// Ends mid-sentence with the lead-in to an instruction, so it is only used as a prefix:
        /// MSG01_35, MSG01_36 and MSG01_37 each append a different final instruction to it.
        /// </summary>
        private static readonly string WIRELESS_WIFIERROR_STR_COMMON_2 =
            WIRELESS_WIFIERROR_STR_COMMON + "\n" +
            "・パソコンの無線LAN機能がオンになっていること" + "\n" +
            "・" + WIRELESS_UNIT_NAME + "の電源が入っていること" + "\n" +
            "を確認してから";


        // 開始・終了系
        public static readonly string MSG01_01 = APP_NAME + " の初期化に失敗しました。";						    // [MSG01_01]
        /// <summary>
        /// Public constants such as this one can also be read directly by other classes, while
        /// private ones reach the screen only through GetDialogMessage. The bracketed tag at the
        /// end of each line is only a label; lookup is done by ViewModel.MessageID.
        /// </summary>
        public static readonly string MSG01_02 = "このOSには対応していないため、" + APP_NAME + " を起動できません。";	// [MSG01_02]
        public static readonly string MSG01_03 = APP_NAME + " は「Guestアカウント」では動作しません。 「コンピュータの管理者」のアカウントで起動してください。";			    // [MSG01_03]
        public static readonly string MSG01_04 = "アプリケーションの構成が正しくないため、" + APP_NAME + " を起動できません。";				                        // [MSG01_04]
        private static readonly string MSG01_05 = "パソコンのバッテリー残量不足のため、" + APP_NAME + " を起動できません。";				    // [MSG01_05]
        public static readonly string MSG01_06 = "他のユーザーが使用中のため、" + APP_NAME + " を起動できません。";							    // [MSG01_06]
        private static readonly string MSG01_07 = "対応していない解像度のため、映像を表示できません。解像度の設定を変更してください。なお、1024x576ピクセル未満の解像度には対応していません。";		// [MSG01_07]
        public static readonly string MSG01_08 = "ディスプレイやその他の使用機器が非対応、またはそれらの設定や接続に問題があるため映像・音声の出力を停止しました。映像デバイスを確認してください。";// [MSG01_08]
        private static readonly string MSG01_09 = "コンテンツ保護エラーが発生したため、映像・音声の出力を停止しました。音声デバイスを確認してください。";            // [MSG01_09]
        private static readonly string MSG01_10 = "チャンネルスキャンが完了していません。設定 の [テレビ設定]-[地域/チャンネルスキャン] でチャンネルスキャンを実行してください。";	// [MSG01_10]
        private static readonly string MSG01_11 = "チャンネルスキャンを実行しています…";	// [MSG01_11]
        private static readonly string MSG01_13 = "チャンネルスキャンに失敗しました。アンテナ線が正しく接続されていることを確認して、[メニュー]-[設定]-[テレビ設定]-[地域/チャンネルスキャン]から実行してください。";               // [MSG01_13]
        private static readonly string MSG01_14 = APP_NAME + " を起動できません。キャプチャーボードの接続とドライバーのインストールが正しく行われているか確認してください。";	// [MSG01_14]
        public static readonly string MSG01_15 = "リモートデスクトップからは " + APP_NAME + " を起動できません。";	// [MSG01_15]
        private static readonly string MSG01_16 = "セッションが切断されたため、視聴を一時停止しています。"; // [MSG01_16]
        /// <summary>
        /// Line breaks inside these texts come either from Environment.NewLine or from a bare "\n".
        /// GetDialogMessage returns both unchanged, so the dialog classes receive them exactly as
        /// written here.
        /// </summary>
        public static readonly string MSG01_17 = "システムリカバリーによって録画情報が消去された可能性があります。" + Environment.NewLine + "システムリカバリー前の状態に戻すために、録画情報管理ツールで[復元開始]をクリックしてください。" + Environment.NewLine + "録画情報管理ツールを起動します。";  // [MSG01_17]
        public static readonly string MSG01_18 = "録画情報管理ツールが起動中のため、" + APP_NAME + " を起動できません。\n起動するには、録画情報管理ツールを終了してください。";	// [MSG01_18]

        public static readonly string MSG01_19 = "2枚以上のキャプチャーボードが接続されているため、" + APP_NAME + " を起動できません。";  // [MSG01_19]
        /// <summary>
        /// Has its own MessageID case (MSG01_19_RETAIL) in GetDialogMessage, so the choice between
        /// the two-board and the three-board wording is made by whoever raises the dialog, not by
        /// this class.
        /// </summary>
        public static readonly string MSG01_19_RETAIL = "3枚以上のキャプチャーボードが接続されているため、" + APP_NAME + " を起動できません。";  // [MSG01_19] for retail sku
        public static readonly string MSG01_20 = "ご使用のテキストサイズ（DPI）と解像度の設定が適合していないため、画面に対して一部の文字が適切に表示されない場合があります。ディスプレイのテキストサイズ（DPI）を変更してください。"; // [MSG01_20]
        public static readonly string MSG01_21 = WIRELESS_UNIT_NAME + "に接続できません。" + APP_NAME + " を再起動してください。"; // [MSG01_21]
        public static readonly string MSG01_22 = WIRELESS_UNIT_NAME + "に接続できません。パソコンのワイヤレススイッチをONにしてから、" + APP_NAME + " を再起動してください。"; // [MSG01_22]
        public static readonly string MSG01_23 = WIRELESS_UNIT_NAME + "に接続できません。" + WIRELESS_UNIT_NAME + "の電源が入っていることを確認して、" + APP_NAME + " を再起動してください。"; // [MSG01_23]
        public static readonly string MSG01_24 = WIRELESS_UNIT_NAME + "に接続しています…";  // [MSG01_24]
        /// <summary>
        /// No case in GetDialogMessage returns this text, so it can reach a dialog only when this
        /// public field is read directly.
        /// </summary>
        public static readonly string MSG01_25 = "リモコンでの操作に対応しました。\n" +
            "リモコンの＃ボタンを押すと、操作中画面のリモコンガイドを表示します。";   // [MSG01_25]
		public static readonly string MSG01_26 = "以下のいずれかの理由により、このままでは録画、およびワイヤレステレビ機能が利用ができません。" + Environment.NewLine +			   // [MSG01_26]
            "　・システムリカバリーがされている" + Environment.NewLine +
		    "　・キャプチャーボードの接続が変更されている" + Environment.NewLine + Environment.NewLine +
		    "録画情報管理ツールでキャプチャーボードの録画情報を削除してください。" + Environment.NewLine +
		    "キャプチャーボードの接続を変更している場合は、弊社のホームページ(http://www.vendor.example/)でご使用の製品のQ&Aをご確認ください。";
		public static readonly string MSG01_27 = "システムリカバリーが行われた可能性があります。" + Environment.NewLine +   // [MSG01_27]
		    "キャプチャーボードを初期化するために、録画情報管理ツールで[録画情報削除]をクリックしてください。" + Environment.NewLine +
		    "録画情報管理ツールを起動します。";
        public static readonly string MSG01_28 =												// [MSG01_28]
            WIRELESS_UNIT_NAME + "アップデートツールが起動中のため、" + APP_NAME + "を起動できません。\n起動するには、" +
                WIRELESS_UNIT_NAME + "アップデートツールを終了してください。";
        public static readonly string MSG01_29 =												// [MSG01_29]
            "最新のバージョンを取得するために、" + WIRELESS_UNIT_NAME + "アップデートツールを起動します。\n" + APP_NAME + "を終了します。";
        public static readonly string MSG01_30 = WIRELESS_UNIT_NAME + "のシステムバージョンを更新する必要があります。" + // [MSG01_30]
        "\nDigital MediaServer設定ツールで、「コンテンツを共有する」のチェックを外してから" + APP_NAME + "を起動してください。";
        public static readonly string MSG01_31 = "システムリカバリーが行われた可能性があります。" + Environment.NewLine +   // [MSG01_31]
            WIRELESS_UNIT_NAME + "を初期化するために、録画情報管理ツールで[録画情報削除]をクリックしてください。" +
		    Environment.NewLine + "録画情報管理ツールを起動します。";
        /// <summary>
        /// A question-style text. Whether it gets OK and Cancel buttons depends on the DialogType
        /// set on the view model and not on the wording, because GetDialogMessage only supplies
        /// text.
        /// </summary>
        public static readonly string MSG01_32 = // [MSG01_32]
            WIRELESS_UNIT_NAME + "に接続しています。" +
                "\n接続を中止してオフラインモードで起動しますか？";
        /// <summary>
        /// Nine variants share WIRELESS_WIFIERROR_STR_COMMON and differ only in the trailing code.
        /// Each has a separate MessageID case, so adding a code takes a new constant here and a new
        /// case in GetDialogMessage.
        /// </summary>
        public static readonly string MSG01_34_EX001 = WIRELESS_WIFIERROR_STR_COMMON + "コード：EX001"; // [MSG01_34]
        public static readonly string MSG01_34_EX002 = WIRELESS_WIFIERROR_STR_COMMON + "コード：EX002"; // [MSG01_34]
        public static readonly string MSG01_34_EX003 = WIRELESS_WIFIERROR_STR_COMMON + "コード：EX003"; // [MSG01_34]
        public static readonly string MSG01_34_EX004 = WIRELESS_WIFIERROR_STR_COMMON + "コード：EX004"; // [MSG01_34]
        public static readonly string MSG01_34_EX005 = WIRELESS_WIFIERROR_STR_COMMON + "コード：EX005"; // [MSG01_34]
        public static readonly string MSG01_34_EX006 = WIRELESS_WIFIERROR_STR_COMMON + "コード：EX006"; // [MSG01_34]
        public static readonly string MSG01_34_EX007 = WIRELESS_WIFIERROR_STR_COMMON + "コード：EX007"; // [MSG01_34]
        public static readonly string MSG01_34_EX008 = WIRELESS_WIFIERROR_STR_COMMON + "コード：EX008"; // [MSG01_34]
        public static readonly string MSG01_34_EX009 = WIRELESS_WIFIERROR_STR_COMMON + "コード：EX009"; // [MSG01_34]
        /// <summary>
        /// Built by appending one final instruction to the shared checklist prefix: this one asks
        /// the user to restart the application, MSG01_36 to restart the computer, and MSG01_37 to
        /// reconnect from the settings screen.
        /// </summary>
        public static readonly string MSG01_35 =												// [MSG01_35]
            WIRELESS_WIFIERROR_STR_COMMON_2 + APP_NAME + "を再起動してください。";
        public static readonly string MSG01_36 =												// [MSG01_36]
            WIRELESS_WIFIERROR_STR_COMMON_2 + "パソコンを再起動してください。";
        public static readonly string MSG01_37 =												// [MSG01_37]
            WIRELESS_WIFIERROR_STR_COMMON_2 + "設定画面で再接続をしてください。";
        public static readonly string MSG01_47 =												// [MSG01_47]
            "ホームネットワークに接続している機器に録画番組を配信することができます。" +
            Environment.NewLine + "Digital MediaServer設定ツールを起動して、配信の設定を行いますか？";
        public static readonly string MSG01_38 = "前回起動時に認識されたキャプチャーボードが見つかりません。";					// [MSG01_38]
        public static readonly string MSG01_39 = "契約状態が不明なB-CASカードがあります。\n" +
            "設定の [情報]-[B-CASカード]で「有料放送の契約」を設定してください。";		// [MSG01_39]
        public static readonly string MSG01_40 = "データベース管理ツールが起動中のため、" + APP_NAME + " を起動できません。\n" +
            "起動するには、データベース管理ツールを終了してください。";					// [MSG01_40]
        private static readonly string MSG01_41 = "キャプチャデバイスが未接続、または認識できません。" +
            "パソコン持ち出し再生および設定の一部のみ利用可能です。";						// [MSG01_41]
        public static readonly string MSG01_42 = "SeeQVault コンテンツ削除ツールが起動中のため、" + APP_NAME + " を起動できません。\n" +
            "起動するには、SeeQVault コンテンツ削除ツールを終了してください。";            // [MSG01_42]
        public static readonly string MSG01_43 = "いずれかの、またはすべてのキャプチャーボードで、保存可能な録画番組数の上限を超えています。不要なコンテンツを削除するなどして空き領域を確保しない限り、同時録画可能な番組数に制限が発生するため、予約時の重複判定で録画が失敗または中断される場合があります。\n\n詳しくは弊社ホームページ(http://www.vendor.example/)でご使用の製品の Q&A をご確認ください。 ";
        private static readonly string MSG01_46 = "キャプチャーボードが検出できないため、パソコン持ち出し用の録画番組の再生と設定の一部のみ利用できます。";	// [MSG01_46]
        private static readonly string MSG01_86 = "録画番組の再生中のため放送波を切り換えられません。";	// [MSG01_86]
        private static readonly string MSG01_87 = "録画番組の再生中のためチャンネルを切り換えられません。";	// [MSG01_87]

        // -----------------------

        // アプリケーション終了系
        private static readonly string MSG02_01 = // TimerStop
            APP_NAME + " を終了すると、予約録画を実行できません。よろしいですか？";
        private static readonly string MSG02_02 = "録画中または15分以内に開始される予約録画があるため、" + // CanNotClose
            APP_NAME + " を終了できません。";
        private static readonly string MSG02_03 = "書き出し画面表示中のため、" + APP_NAME + " を終了できません。";  // CanNotClose_2
        private static readonly string MSG02_04 = "画質変換中のため、" + APP_NAME + " を終了できません。"; // CanNotClose_2
        private static readonly string MSG02_05 = "この操作では " + APP_NAME + " を終了できません。"; // CanNotClose
        private static readonly string MSG02_06 = "編集中のため、" + APP_NAME + " を終了できません。"; // CanNotClose_3
        private static readonly string MSG02_07 = "キャプチャーボードにエラーが発生したため、" + // ForceColse
            APP_NAME + " を終了します。パソコンを再起動してください。";
        private static readonly string MSG02_08 = "エラーが発生したため、" + APP_NAME + " を終了します。パソコンを再起動してください。"; // ForceCloseGoWaitingMode
        private static readonly string MSG02_09 = "エラーが発生したため、" + APP_NAME + " を再起動します。"; // ConstructReboot
        private static readonly string MSG02_10 = // TimerStopShowPageStop
            APP_NAME + " を終了すると、配信中の番組を停止します。よろしいですか？";
        private static readonly string MSG02_11 = // TimerStopShowPageStop_2
            APP_NAME + " を終了すると、配信中の番組を停止し、予約録画を実行できません。よろしいですか？";
        private static readonly string MSG02_12 = "データベースのバックアップを作成中です。しばらくお待ち下さい。"; // DbBackupDisplay
        private static readonly string MSG02_13 = "ゲームバーを表示したため、待機モードに移行します。\nパソコンを再起動してください。"; // XButton2ProcessModal
        /// <summary>
        /// Same wording as MSG03_27 but kept under its own MessageID, so the two texts can be
        /// changed independently.
        /// </summary>
        private static readonly string MSG02_39 = "録画中のため放送波を切り換えられません。";	// [MSG02_39]

        // メニュー動作系
        private static readonly string MSG03_07 = "録画中のためチャンネルを切り換えられません。";					// [MSG03_07]
        private static readonly string MSG03_08 = "このボタンにはチャンネルが割り当てられていません。";				// [MSG03_08]
        private static readonly string MSG03_17 = "放送中に低階層に切り換わった部分をスキップしました。この後もスキップされる可能性があります。";    // [MSG03_17]
        private static readonly string MSG03_18 = "イベントリレーのため、この番組はまもなく別チャンネルで放送されます。チャンネルを切り換えて、視聴を続行しますか？";				// [MSG03_18]

        private static readonly string MSG03_19 = "エラーが発生したため、チャンネルを切り換えられません。";	// [MSG03_19]
        private static readonly string MSG03_20 = "録画番組が使用中のため再生できません。";				// [MSG03_20]
        private static readonly string MSG03_21 = "再生中のため放送波を切り換えられません。";				// [MSG03_21]
        private static readonly string MSG03_22 = "再生中のためチャンネルを切り換えられません。";			// [MSG03_22]
        private static readonly string MSG03_23 = "録画番組ファイルが存在しないため再生できません。";		// [MSG03_23]
        private static readonly string MSG03_24 = "録画が中止された番組のため再生できません。";			// [MSG03_24]
        private static readonly string MSG03_25 = "内部エラーが発生したため再生できません。";				// [MSG03_25]
        private static readonly string MSG03_26 = "録画中のためチャンネルスキャンをできません。";			// [MSG03_26]
        private static readonly string MSG03_27 = "録画中のため放送波を切り換えられません。";				// [MSG03_27]
        private static readonly string MSG03_28 = "設定画面表示中のためチャンネルスキャンをできません。";	// [MSG03_28]
        private static readonly string MSG03_29 = "書き出し中のため再生できません。";						// [MSG03_29]
        private static readonly string MSG03_32 = "左右反転設定を切り換えました。";                          // [MSG03_32]
        private static readonly string MSG03_37 = "録画を開始して、この番組を一時停止します。";               // [MSG03_37]
        private static readonly string MSG03_38 = "この番組を一時停止します。";                               // [MSG03_38]
        private static readonly string MSG03_39 = "録画を開始できないため、この番組を一時停止できません。"; // [MSG03_39]
        private static readonly string MSG03_40 = "書き出し中のため一時停止できません。"; // [MSG03_40]
        private static readonly string MSG03_41 = "書き出し中のため一時停止はできません。この番組の録画を開始します。"; // [MSG03_41]
        private static readonly string MSG03_42 =											// [MSG03_42]
            WIRELESS_UNIT_NAME + "に接続できないため、チャンネルを切り換えられません。";	// [MSG03_42]
        private static readonly string MSG03_43 =											// [MSG03_43]
            WIRELESS_UNIT_NAME + "に接続できないため、放送波を切り換えられません。";		// [MSG03_43]
        private static readonly string MSG03_44 =											// [MSG03_44]
            WIRELESS_UNIT_NAME + "との通信が切断されました。";									// [MSG03_44]
        private static readonly string MSG03_46 =											// [MSG03_46]
            WIRELESS_UNIT_NAME + "に接続できないため再生できません。";						// [MSG03_46]
        private static readonly string MSG03_49 =											// [MSG03_49]
            WIRELESS_UNIT_NAME + "との通信が切断されたため再生を停止しました。";				// [MSG03_49]
        private static readonly string MSG03_50 = "契約していない番組のため再生できません。";					    // [MSG03_50]
        private static readonly string MSG03_51 = "帯域不足のためコマ落ちが発生するおそれがあります。「画質モード(視聴・録画)」の設定で、現在よりも低い画質を選択してください。";	// [MSG03_51]
        private static readonly string MSG03_52 = "ワイヤレス書き出し中のため再生できません。";					// [MSG03_52]
        private static readonly string MSG03_53 = "映像のないデータ放送番組は再生できません。";					// [MSG03_53]
        private static readonly string MSG03_54 = "チューナーが使用中のため視聴できません。";						// [MSG03_54]
        private static readonly string MSG03_55 = "配信中のため放送波を切り換えられません。";						// [MSG03_55]
        private static readonly string MSG03_56 = "使用中のチューナーが取り外されました。" + Environment.NewLine + "キャプチャーボードの接続を確認してください。";	// [MSG03_56]
        private static readonly string MSG03_57 = "キャプチャーボードにエラーが発生したため、視聴を開始できませんでした。";
        private static readonly string MSG03_58 = "前回の続きから再生できます。つづき再生しますか？";    // [MSG03_58]
        private static readonly string MSG03_69 = "チューナーが接続されていないため、この録画番組は再生できません。";	// [MSG03_69]

        // 放送系 ARIB_STD-B10 ver.5.8
        private static readonly string MSG04_01 = "放送チャンネルではないため、視聴できません。コード：E200";						    // [MSG04_01]
        /// <summary>
        /// The trailing code in each broadcast message is part of the visible text, not a lookup
        /// key. MSG04_02 and MSG04_03 share one code and MSG04_05 and MSG04_13 share another, so
        /// the code alone does not identify a message.
        /// </summary>
        private static readonly string MSG04_02 = "受信レベルが低下しています。悪天候による受信不良、またはアンテナ線の接続状態に問題がある可能性があります。コード：E201";	// [MSG04_02]
        private static readonly string MSG04_03 = "低階層に切り換わりました。悪天候による受信不良、またはアンテナ線の接続状態に問題がある可能性があります。コード：E201";	    // [MSG04_03]
        private static readonly string MSG04_04 = "信号が受信できません。悪天候による受信不良、またはアンテナ線の接続状態に問題がある可能性があります。コード：E202";	// [MSG04_04]
        private static readonly string MSG04_05 = "現在放送されていません。コード：E203";		// [MSG04_05]
        private static readonly string MSG04_06 = "このチャンネルは存在しません。コード：E204";	// [MSG04_06]
        private static readonly string MSG04_07 = "接続アンテナのショートを検出しました。アンテナとの接続を確認してから、アンテナ電源を設定してください。コード：E209";	// [MSG04_07]
        private static readonly string MSG04_08 = "この受信機ではこのチャンネルは受信できません。コード：E210";	// [MSG04_08]
        private static readonly string MSG04_09 = "センターに接続できませんでした。電話回線またはインターネット接続をご確認ください。コード：E301";	// [MSG04_09]
        private static readonly string MSG04_10 = "データが受信できません。コード：E400";																// [MSG04_10]
        private static readonly string MSG04_11 = "この受信機では、データを表示できません。コード：E401";											// [MSG04_11]
        private static readonly string MSG04_12 = "データの表示ができませんでした。コード：E402";													// [MSG04_12]
        private static readonly string MSG04_13 = "このチャンネルは存在しません。コード：E203";                 // [MSG04_13]

        // 受信系 ARIB_STD-B25 ver.4.8
        private static readonly string MSG05_01 = "暗証番号が一致しません。 正しい暗証番号を入力してください。";													// [MSG05_01]
        private static readonly string MSG05_02 = "B-CASカードを正しく装着してください。";																	// [MSG05_02]
        private static readonly string MSG05_03 = "このB-CASカードは使用できません。 ご覧のチャンネルのカスタマーセンターへご連絡ください。";			// [MSG05_03]
        private static readonly string MSG05_04 = "B-CASカードの交換が必要です。 ご覧のチャンネルのカスタマーセンターへご連絡ください。";					// [MSG05_04]
        private static readonly string MSG05_05 = "このチャンネルは契約されていません。 ご覧のチャンネルのカスタマーセンターへご連絡ください。コード：A103";// [MSG05_05]
        private static readonly string MSG05_06 = "このB-CASカードには必要な情報がありません。 ご覧のチャンネルのカスタマーセンターへご連絡ください。コード：A103"; // [MSG05_06]
        private static readonly string MSG05_07 = "このチャンネルはご覧いただけません。 ご覧のチャンネルのカスタマーセンターへご連絡ください。";		// [MSG05_07]
        private static readonly string MSG05_08 = "契約期限が切れています。 ご覧のチャンネルのカスタマーセンターへご連絡ください。";						// [MSG05_08]
        private static readonly string MSG05_09 = "このチャンネルは視聴条件により、ご覧いただけません。 ご覧のチャンネルのカスタマーセンターへご連絡ください。";// [MSG05_09]
        private static readonly string MSG05_10 = "受付時間を過ぎていますので購入できません。コード：8108";												// [MSG05_10]
        private static readonly string MSG05_11 = "B-CASカード内のPPV契約情報が一杯です。 電話回線の接続設定を確認してください。";						// [MSG05_11]
        private static readonly string MSG05_12 = "通信ができませんでした。 電話回線またはインターネット接続をご確認ください。";							// [MSG05_12]
        private static readonly string MSG05_13 = "このB-CASカードは利用できません。 ご覧のチャンネルのカスタマーセンターへご連絡ください。";				// [MSG05_13]
        private static readonly string MSG05_14 = "このB-CASカードは使用できません。 正しいB-CASカードを装着してください。コード：EC01";					// [MSG05_14]
        private static readonly string MSG05_15 = "このB-CASカードではご覧になることができません。 ご覧のチャンネルのカスタマーセンターへご連絡ください。コード：EC02";// [MSG05_15]
        private static readonly string MSG05_16 = "年齢制限のある番組です。\nメニュー の [設定する]-[詳細設定]-[視聴制限]から視聴年齢を設定してください。"; // [MSG05_16]
        /// <summary>
        /// Ends with a bare question. GetDialogMessage puts GetCASubstitutionString's text and a
        /// line break in front of it, so the dialog shows the model's ShowRequestText on the first
        /// line and this question below it, or only the question when that text is null.
        /// </summary>
        private static readonly string MSG05_17 = "ご案内チャンネルに切り換えますか？";																// [MSG05_17]
        private static readonly string MSG05_18 = "暗証番号を入力してください。";																	// [MSG05_18]
        private static readonly string MSG05_19 = "B-CASカードが正しい方向で挿入されていない、または使用できないカードが挿入されています。\n正しい方向で挿入している場合は、ご覧のチャンネルのカスタマーセンターへお問い合わせください。";// [MSG05_19]

        // データ放送系
        private static readonly string MSG06_01 = "しばらく待ってから、 [d]ボタンを押してください。";	            // [MSG06_01]
        private static readonly string MSG06_02 = "データがありません。";	                                        // [MSG06_02]
        private static readonly string MSG06_04 = "セキュリティ保護されたサイトに接続します。よろしいですか？";     // [MSG06_04] 
        private static readonly string MSG06_05 = "データを送信します。よろしいですか？";	                         // [MSG06_05]
        private static readonly string MSG06_06 = "受信機側にルート証明書が設定されていません。";	                // [MSG06_06]
        private static readonly string MSG06_07 = "現在設定されているルート証明書では接続先の安全性を確認できません。";	// [MSG06_07]
        private static readonly string MSG06_08 = "設定時間内に接続できませんでした。";	                        // [MSG06_08]
        private static readonly string MSG06_09 = "現在設定されているルート証明書の有効期限が切れています。";	     // [MSG06_09]
        private static readonly string MSG06_10 = "接続先の証明書の有効期限が切れています。";	                     // [MSG06_10]
        private static readonly string MSG06_11 = "接続先の証明書には表示しようとしているページの名前が含まれていません。";	    // [MSG06_11]
        private static readonly string MSG06_12 = "接続先の証明書の不正が検出されたため、接続を中断します。";	    // [MSG06_12]
        private static readonly string MSG06_13 = "接続先の証明書設定に問題が発生しているため、接続を中断します。";	// [MSG06_13]
        private static readonly string MSG06_15 = "「インターネット接続（双方向通信）」の設定が[OFF]になっているため接続できません。";	 // [MSG06_15]
        private static readonly string MSG06_16 = "インターネットへ接続できませんでした。";	                    // [MSG06_16]
        private static readonly string MSG06_17 = "このコンテンツは " + APP_NAME + " では表示できません。";		// [MSG06_17]
        private static readonly string MSG06_18 = "ネットワークエラーにより、コンテンツの表示ができませんでした。インターネットの接続を確認してください。";		// [MSG06_18]
        private static readonly string MSG06_19 = "内部エラーにより、コンテンツの表示ができませんでした。ハイブリッドキャストを終了します。";		// [MSG06_19]

		// タイマー系
        private static readonly string MSG07_03 = "\nまもなく予約録画が開始されます。録画するチャンネルに切り換えます。";	            // [MSG07_03]
        /// <summary>
        /// MSG07_03 and MSG07_09 start with "\n" because GetDialogMessage appends them right after
        /// GetReserveInfo's block, which ends with the time range. This one has no leading break
        /// and is joined directly to the end of that block.
        /// </summary>
        private static readonly string MSG07_04 = "まもなく予約録画が開始されます。";																			// [MSG07_04]
        /// <summary>
        /// The _1/_2 pairs wrap the reservation block: for MSG07_05 the text becomes MSG07_05_1,
        /// then GetReserveInfo's lines, then MSG07_05_2, and each half carries its own line break
        /// toward the inserted block. MSG07_05_1 and MSG07_06_1 are also entries in m_msgToClose,
        /// where they act as prefixes that recognize the composed confirmations.
        /// </summary>
        private static readonly string MSG07_05_1 = "実行中の予約録画\n";																						// [MSG07_05_1]
        private static readonly string MSG07_05_2 = "\nを停止します。よろしいですか？";																			// [MSG07_05_2]
        private static readonly string MSG07_06_1 = "準備中の予約録画\n";																						// [MSG07_06_1]
        private static readonly string MSG07_06_2 = "\nを停止します。よろしいですか？";																			// [MSG07_06_2]
        private static readonly string MSG07_07 = "イベントリレーのため、この番組はまもなく別のチャンネルで放送されます。チャンネルを切り換えて録画を続行します。";	// [MSG07_07]
        /// <summary>
        /// Wraps GetEventRelayString's output between this lead-in and MSG07_08_2; for a BS channel
        /// 101 the inserted part is "ＢＳ 101".
        /// </summary>
        private static readonly string MSG07_08_1 = "イベントリレーのため、";																					// [MSG07_08_1]
        private static readonly string MSG07_08_2 = " で録画中の番組はまもなく別チャンネルで放送されます。チャンネルを切り換えて録画を続行します。";			// [MSG07_08_2]
        private static readonly string MSG07_09 = "\nまもなく予約録画が開始されます。実行中の録画を停止します。";												// [MSG07_09]
        /// <summary>
        /// MSG07_11 and MSG07_13 follow the same wrap pattern as MSG07_05 around GetReserveInfo;
        /// their second halves differ only in the steps the user is told to take.
        /// </summary>
        private static readonly string MSG07_11_1 = WIRELESS_UNIT_NAME + "に接続できないため、\n";					        			// [MSG07_11_1]
        private static readonly string MSG07_11_2 =
            "\nの予約録画を実行できません。\n接続するには、一度、待機モードに移行してから、タスクトレイの" + APP_NAME + "アイコンを右クリックして[視聴画面]を選択してください。"; // [MSG07_11_2]
        private static readonly string MSG07_13_1 = WIRELESS_UNIT_NAME + "に接続できないため、\n";					        			// [MSG07_13_2]
        private static readonly string MSG07_13_2 =
            "\nの予約録画を実行できません。\n接続するには、書き出しをキャンセルして待機モードに移行後、タスクトレイの" + APP_NAME + "アイコンを右クリックして[視聴画面]を選択してください。"; // [MSG07_13_2]
        private static readonly string MSG07_14 = "録画開始中のため停止できません。しばらく待ってから停止してください。";										// [MSG07_14]
        private static readonly string MSG07_15 = "予約録画が実行されるため、視聴を一時中断しました。";													// [MSG07_15]

        /// <summary>
        /// MSG07_16 wraps the reservation block between these two halves. MSG07_17 is the same
        /// notice without a reservation block.
        /// </summary>
        private static readonly string MSG07_16_1 = "HX以下の画質での同時録画が選択されました。\n";													// [MSG07_16]
        private static readonly string MSG07_16_2 = "\nはDR画質に変更して録画を開始します。";
        private static readonly string MSG07_17 = "HX以下の画質での同時録画が選択されました。\nDR画質に変更して録画を開始します。";					// [MSG07_17]
        private static readonly string MSG07_19 = "4K放送の番組の予約録画を開始しました。";	// [MSG07_19]

        // 録画エラー系
        private static readonly string MSG08_01_1 = "別の予約を優先したため録画を";										// [MSG08_01_1]
        private static readonly string MSG08_01_2 = "しました。";															// [MSG08_01_2]
        private static readonly string MSG08_02 = "保存先ドライブ未設定のため録画を中止しました。";						// [MSG08_02]
        private static readonly string MSG08_03_1 = "保存先ドライブのHDD容量が不足しているため、録画を";					// [MSG08_03_1]
        private static readonly string MSG08_03_2 = "しました。";														// [MSG08_03_2]
        private static readonly string MSG08_04 = "保存先ドライブのHDD容量が不足しているため、録画を中断しました。別のドライブで録画を継続しています。";	// [MSG08_04]
        private static readonly string MSG08_05 = "アプリケーションに保存できる録画番組数の上限を超えるため、録画を中止しました。不要な番組を削除してください。";	// [MSG08_05]
        private static readonly string MSG08_06_1 = "キャプチャーボードに保存できる録画番組数の上限を超えるため、録画を中止しました。";					// [MSG08_06_1]
        private static readonly string MSG08_06_2 = "不要な番組を削除してください。";																	// [MSG08_06_2]
        private static readonly string MSG08_07 = "チャンネルスキャン実行中のため録画を中止しました。";												// [MSG08_07]
        private static readonly string MSG08_08 = "予定されていた番組が放送されなかったため、録画を中止しました。";									// [MSG08_08]
        private static readonly string MSG08_09 = "放送中の番組がなくなったため、録画を中断しました。";												// [MSG08_09]
        private static readonly string MSG08_11_1 = "録画禁止番組のため録画";																	// [MSG08_11_1]
        private static readonly string MSG08_11_2 = "しました。";																					// [MSG08_11_2]
        private static readonly string MSG08_12_1 = "未契約番組のため録画を";																	// [MSG08_12_1]
        private static readonly string MSG08_12_2 = "しました。";																					// [MSG08_12_2]
        private static readonly string MSG08_13 = "信号の受信不良のため録画を中止しました。";													// [MSG08_13]
        private static readonly string MSG08_14_1 = "B-CASカードエラーのため録画を";													// [MSG08_14_1]
        private static readonly string MSG08_14_2 = "しました。";																					// [MSG08_14_2]
        private static readonly string MSG08_15 = "パソコンが高負荷で稼動していたため、録画を中断しました。";									// [MSG08_15]
        public static readonly string MSG08_16 = "キャプチャーボードにエラーが発生したため、録画を中断しました。";								// [MSG08_16]
        private static readonly string MSG08_17 = "録画番組ファイルへアクセスできなくなったため、録画を中断しました。";								// [MSG08_17]
        /// <summary>
        /// Starts mid-sentence with the word for "mode". GetDialogMessage prepends
        /// GetRecModeString, for example "HX" for RecordMode.AVC_H; for any mode without a label
        /// the prefix is empty and the sentence begins with that word alone.
        /// </summary>
        private static readonly string MSG08_18 = "モードで録画中にエラーが発生したため、録画を中断しました。DRモードに切り換えて録画を続行しています。";  // [MSG08_18]
        private static readonly string MSG08_19 = "アンテナ線ショートのため録画を中断しました。";													// [MSG08_19]
        private static readonly string MSG08_21 = "録画時間が10秒未満の場合、再生できません。よろしいですか？";										// [MSG08_21]
        private static readonly string MSG08_22_1 = "内部エラーのため録画を";																	// [MSG08_21_1]
        private static readonly string MSG08_22_2 = "しました。";																					// [MSG08_21_2]

        public static readonly string MSG08_23 = WIRELESS_UNIT_NAME + "に接続できなかったため録画を中止しました。";					// [MSG08_23]
        public static readonly string MSG08_25 = WIRELESS_UNIT_NAME + "との通信が切断されたため録画を中断しました。";					// [MSG08_25]
        private static readonly string MSG08_24 =
            "以下のいずれかの理由により、録画を中止しました。" + Environment.NewLine +														// [MSG08_24]
            "　・キャプチャーボードに保存できる録画番組数の上限を超えている" + Environment.NewLine +
            "　・システムリカバリーがされている" + Environment.NewLine +
            "　・キャプチャーボードの接続が変更されている" + Environment.NewLine +
            "不要な番組を削除するか録画情報管理ツールでキャプチャーボードの録画情報を削除してください。";
        private static readonly string MSG08_26 = WIRELESS_UNIT_NAME + "に接続できないため録画できません。";			// [MSG08_26]
        private static readonly string MSG08_27 = WIRELESS_UNIT_NAME + "に接続できないため一時停止できません。";		// [MSG08_27]

        private static readonly string MSG08_28_1 = WIRELESS_UNIT_NAME + "に保存できる録画番組数の上限を超えるため、録画を中止しました。";	        // [MSG08_28_1]
        private static readonly string MSG08_28_2 = "不要な番組を削除してください。";					                                    // [MSG08_28_2]
        public static readonly string MSG08_29 = "エラーが発生したため、録画を中断しました。";										// [MSG08_29]
        private static readonly string MSG08_30 = "録画時間が20秒未満の場合、再生できません。よろしいですか？";					// [MSG08_30]
        public static readonly string MSG08_31 = "保存先ドライブ未設定、または空き容量不足のため、録画を開始できませんでした。";	    // [MSG08_31]
        private static readonly string MSG08_32_1 = "受信デバイス未接続のため録画を";		                                        // [MSG08_32_1]
        private static readonly string MSG08_32_2 = "しました。";					                                                    // [MSG08_32_2]

        // 録画 / 再生 / チャプター系
        public static readonly string MSG09_01 = "録画番組がありません。";					// [MSG09_01]
        public static readonly string MSG09_02 = "条件に一致する録画番組はありません。";		// [MSG09_02]
        private static readonly string MSG09_03 = "登録する検索条件の名称を入力してください。";	// [MSG09_05]
        public static readonly string MSG09_04 = "検索条件の登録名が入力されていません。";	    // [MSG09_04]
        public static readonly string MSG09_05 = "これ以上、検索条件を登録できません。登録するには既存の検索条件を削除してください。";	// [MSG09_06]
        public static readonly string MSG09_06 = "同じ登録名の検索条件があります。上書きしますか？";	// [MSG09_07]
        public static readonly string MSG09_07 = "表示中の検索条件を削除します。よろしいですか？";	    // [MSG09_08]
        public static readonly string MSG09_08 = "録画番組を削除しますか？";  // [MSG09_09]
        private static readonly string MSG09_09 = "録画番組を削除しました。";  // [MSG09_10]
        private static readonly string MSG09_10 = "録画番組が使用中のため削除できません。";  // [MSG09_11]
        private static readonly string MSG09_11 = "使用中の録画番組は削除できませんでした。";  // [MSG09_12]
        private static readonly string MSG09_12 = "録画番組が保護されているため削除できません。";	// [MSG09_13]
        private static readonly string MSG09_13 = "保護されている録画番組は削除できませんでした。";	// [MSG09_14]
        public static readonly string MSG09_14 = "情報を取得しています…";                             // [MSG09_14]
        public static readonly string MSG09_15 = "未接続のドライブに保存されている録画番組のため削除できません。";  // [MSG09_18]
        private static readonly string MSG09_16 = "録画中のため編集できません。";                      // [MSG09_15]
        private static readonly string MSG09_17 = "録画が中止された番組のため編集できません。";        // [MSG09_16]
        private static readonly string MSG09_18 = "録画番組ファイルが存在しないため編集できません。";  // [MSG09_17]
        private static readonly string MSG09_19 = "内部エラーが発生したため編集できません。";          // [MSG09_18]
        private static readonly string MSG09_20 = "番組解析中のため削除できません。";		// [MSG09_25]
        private static readonly string MSG09_21 = "再生時間が1分未満のため通常再生を行います。";		// [MSG09_27]
        private static readonly string MSG09_22 = "録画番組が配信中のため削除できません。";					// [MSG09_29]
        private static readonly string MSG09_23 = "配信中の録画番組は削除できませんでした。";					// [MSG09_30]
        public static readonly string MSG09_24 = "この名称では登録できません。";									// [MSG09_31]
        private static readonly string MSG09_25 = WIRELESS_UNIT_NAME + "に接続できないため編集できません。";   // [MSG09_32]
        private static readonly string MSG09_26 = "編集画面を表示するには、音声出力形式の設定を[PCM]に変更してください。" + Environment.NewLine
                          + "すでに[PCM]に変更している場合は、一度、待機モードに移行してから操作してください。";	// [MSG09_33]
        private static readonly string MSG09_27 = "録画番組がワイヤレス書き出し中のため削除できません。";     // [MSG09_34]
        private static readonly string MSG09_28 = "録画番組がワイヤレス書き出し中のため編集できません。";     // [MSG09_35]
        private static readonly string MSG09_29 = "ワイヤレス書き出し中の録画番組は削除できませんでした。"; // [MSG09_36]
        private static readonly string MSG09_30 = "未接続のドライブに保存されている録画番組が含まれています。" + "\n"
                                                + "削除すると、ドライブを接続しても利用できません。" + "\n"
                                                + "それでも削除しますか？";    // [MSG09_37]
        private static readonly string MSG09_31 = "録画番組を削除しています。";                           // [MSG09_38]
        private static readonly string MSG09_32 = "以下のいずれかの理由により削除できなかった番組があります。" + "\n- 使用中" + "\n- 保護されている" + "\n- 解析中" + "\n- 配信中" + "\n- ムーブ配信中";          //[MSG09_39]
        private static readonly string MSG09_33 = "録画番組に保護をかけています。";           // [MSG09_40]
        private static readonly string MSG09_34 = "録画番組の保護を解除しています。";         // [MSG09_41]
        private static readonly string MSG09_35 = "削除を中断します。よろしいですか？";       // [MSG09_42]
        private static readonly string MSG09_36 = "保護を中断します。よろしいですか？";       // [MSG09_43]
        private static readonly string MSG09_37 = "保護の解除を中断します。よろしいですか？"; // [MSG09_44]
        public static readonly string MSG09_38 = "チューナーの挿抜が行われたため、検索結果を解除しました。";  // [MSG09_45]
        private static readonly string MSG09_39 = "再生中のため編集できません。";                             // [MSG09_46]
        private static readonly string MSG09_40 = "チューナーの挿抜が行われたため、録画番組一覧を再取得します。"; // [MSG09_47]


		// 番組情報 / おまかせ系
		private static readonly string MSG10_01 = "番組情報がありません。"; // [MSG10_01]
        /// <summary>
        /// Line breaks are placed with Environment.NewLine at fixed points, so the wrapping the
        /// user sees is decided by this string.
        /// </summary>
        public static readonly string MSG10_02 = "チャンネルが登録されていません。" + Environment.NewLine +
                                            "[メニュー]-[設定]-[番組表設定]の" + Environment.NewLine +
                                            "[お好み番組表]でチャンネルを" + Environment.NewLine +
                                            "登録してください。"; // [MSG10_02]
        public static readonly string MSG10_03 = "チャンネルスキャンが完了していません。"; // [MSG10_03]
        public static readonly string MSG10_04 = "条件に一致する番組が表示されます。"; // [MSG10_04]
        public static readonly string MSG10_05 = "条件に一致する番組はありません。"; // [MSG10_05]
        private static readonly string MSG10_06 = "登録名称を入力してください。"; // [MSG10_06]
        private static readonly string MSG10_07 = "検索条件の名称が入力されていません。"; // [MSG10_07]
        /// <summary>
        /// Reuses MSG09_05's text. This works only because MSG09_05 is declared earlier in the
        /// class; a static readonly initializer that referred to a later field would read it as
        /// null.
        /// </summary>
        public static readonly string MSG10_08 = MSG09_05;  // [MSG10_08]
        private static readonly string MSG10_09 = "表示中のおまかせ録画の検索条件を削除します。削除すると、以降この条件でのおまかせ録画は実行されません。おまかせ録画ですでに登録されている予約は残ります。よろしいですか？";  // [MSG10_09]
        private static readonly string MSG10_10 = "これ以上、おまかせ録画の検索条件を登録できません。"; // [MSG10_10]
        public static readonly string MSG10_11 = "表示中の検索条件を削除します。よろしいですか？";  // [MSG10_11]
        private static readonly string MSG10_12 = "同じ名称の検索条件が登録されています。上書きしますか？"; // [MSG10_12]
        private static readonly string MSG10_14 = "予約しました。"; // [MSG10_14]
        private static readonly string MSG10_15 = "すでに終了している番組のため予約できません。";   // [MSG10_15]
        private static readonly string MSG10_16 = "契約していない番組のため予約できません。";        // [MSG10_16]
        private static readonly string MSG10_17 = "録画が禁止されている番組のため予約できません。";  // [MSG10_17]
        private static readonly string MSG10_18 = "録画できる番組数の上限を超えるため予約できません。不要な録画番組を削除してから予約してください。";  // [MSG10_18]
        private static readonly string MSG10_19 = "登録できる予約数の上限を超えるため予約できません。他の予約録画が実行された後に予約するか、既存の番組表予約またはカスタム予約を削除してから予約してください。";  // [MSG10_19]
        /// <summary>
        /// MSG10_20 and MSG10_21 hold identical text, and both get GetReserveInfo's block
        /// prepended, so the block's final time range is followed directly by this text's leading
        /// space. MSG10_44 follows the same pattern.
        /// </summary>
        private static readonly string MSG10_20 = " が他の予約と重複しています。録画の一部またはすべてが実行されない場合があります。予約一覧を確認してください。"; // [MSG10_20]
        private static readonly string MSG10_21 = " が他の予約と重複しています。録画の一部またはすべてが実行されない場合があります。予約一覧を確認してください。"; // [MSG10_21]
        private static readonly string MSG10_22 = "すでに終了している番組のため選局できません。"; // [MSG10_22]
        private static readonly string MSG10_23 = "番組情報が未取得です。";                         // [MSG10_23]
        private static readonly string MSG10_24 = "番組情報を取得しています…";                       // [MSG10_24]
        private static readonly string MSG10_25 = "予約を登録できません。予約開始時刻の1分前までに登録してください。";	// [MSG10_25]
        private static readonly string MSG10_27 = "予約を変更できません。登録可能な時刻を過ぎています。";				// [MSG10_27]
        private static readonly string MSG10_28 = "開始時刻と終了時刻が同一のため予約できません。";						// [MSG10_28]
        private static readonly string MSG10_29 = "まもなく終了する番組のため予約できません。";							// [MSG10_29]
        private static readonly string MSG10_32 = "エラーが発生したため予約できません。";								// [MSG10_32]
        private static readonly string MSG10_33 = "予約情報がありません。Gガイド.テレビ王国の番組表で「iEPGデジタル」をクリックして、予約情報をダウンロードしてください。くわしくは取扱説明書を参照してください。";	// [MSG10_33]
        private static readonly string MSG10_34 = "対応していない放送波の番組のため予約できません。";	// [MSG10_34]
        private static readonly string MSG10_35 = "以下のいずれかの理由により、予約できません。\n・チャンネルスキャンが完了していない放送波の番組である\n・Gガイド.テレビ王国の番組表の地域が異なっている\nくわしくは取扱説明書を参照してください。";	// [MSG10_35]
        private static readonly string MSG10_36 = "この番組は予約できません。";	// [MSG10_36]
        private static readonly string MSG10_37 = "一度に複数の番組をまとめて予約することはできません。"; // [MSG10_37]
        /// <summary>
        /// Fixed, fully written confirmations with the search conditions spelled out in the text.
        /// Neither has a case in GetDialogMessage.
        /// </summary>
        public static readonly string MSG10_38 = "以下の条件でおまかせ予約を登録します。\n" +
                                                 "よろしいですか？\n" + // [MSG10_38]
                                                 "\n" +
                                                 "　- 放送波：地上Ｄ\n" +
                                                 "　- 大ジャンル：ドラマ\n" +
                                                 "　- 小ジャンル：国内ドラマ\n" +
                                                 "　- 時間帯：夜 18:00～23:00";
        public static readonly string MSG10_39 = "以下の条件でおまかせ予約を登録します。\n" +
                                                  "よろしいですか？\n" + // [MSG10_39]
                                                 "\n" +
                                                 "　- 放送波：地上Ｄ\n" +
                                                 "　- 大ジャンル：アニメ／特撮\n" +
                                                 "　- 小ジャンル：国内アニメ\n" +
                                                 "　- 時間帯：深夜 22:00～4:00";
        /// <summary>
        /// MSG10_40 and MSG10_41 begin with a particle, so they read as sentences only after a name
        /// is placed in front of them. GetDialogMessage has no case for either.
        /// </summary>
        public static readonly string MSG10_40 = "を登録しました。\n" +
                                                    "登録した条件は [メニュー]-[番組検索] の\n" +
                                                    "[詳細検索/おまかせ予約] から変更できます。"; // [MSG10_40]
        public static readonly string MSG10_41 = "は登録されています。\n別名で登録しますか？"; // [MSG10_41]
        public static readonly string MSG10_42 = "条件を登録できませんでした。"; // [MSG10_42]
        public static readonly string MSG10_43 = "おまかせ予約を登録できませんでした。"; // [MSG10_43]
        public static readonly string MSG10_44 = " が他の有料番組の予約と重複しています。録画の一部またはすべてが実行されない場合があります。予約一覧を確認してください。"; // [MSG10_44]
        
        // 予約一覧 / おまかせ系
        public static readonly string MSG11_01 = "予約がありません。"; // [MSG11_01]
        public static readonly string MSG11_02 = "条件に一致する予約はありません。"; // [MSG11_02]
        private static readonly string MSG11_03 = "登録する検索条件の名称を入力してください。"; // [MSG11_03]
        private static readonly string MSG11_04 = "検索条件の名称が入力されていません。"; // [MSG11_04]
        private static readonly string MSG11_05 = "これ以上、検索条件を登録できません。"; // [MSG11_05]
        private static readonly string MSG11_06 = "同じ名称の検索条件が登録されています。上書きしますか？"; // [MSG11_06]
        private static readonly string MSG11_07 = "表示中の検索条件を削除します。よろしいですか？"; // [MSG11_07]
        public static readonly string MSG11_08 = "予約を削除しますか？"; // [MSG11_08]
        public static readonly string MSG11_09 = "繰り返し録画が設定されています。予約を削除すると、以降の繰り返し録画は実行されません。予約を削除しますか？"; // [MSG11_09]
        private static readonly string MSG11_10 = "予約を削除しました。"; // [MSG11_10]
        private static readonly string MSG11_11 = "予約準備中のため変更できません。"; // [MSG11_11]
        private static readonly string MSG11_12 = "予約準備中のため削除できません。"; // [MSG11_12]
        private static readonly string MSG11_13 = "予約録画中のため変更できません。"; // [MSG11_13]
        private static readonly string MSG11_14 = "予約録画中のため削除できません。"; // [MSG11_14]
        private static readonly string MSG11_15 = "予約を変更しました。"; // [MSG11_15]
        private static readonly string MSG11_16 = "すでに終了している予約のため変更できません。"; // [MSG11_16]
        private static readonly string MSG11_17 = "すでに終了している予約のため削除できません。"; // [MSG11_17]
        private static readonly string MSG11_18 = "登録されていない予約は削除・変更できません。"; // [MSG11_18]
        private static readonly string MSG11_19 = "準備中または実行中のため、予約は削除できませんでした。"; // [MSG11_19]
        private static readonly string MSG11_20 = "番組情報が未取得です。";                         // [MSG11_20]
        private static readonly string MSG11_21 = "番組情報が未取得のため変更できません。";          // [MSG11_21]
        private static readonly string MSG11_22 = "まもなく終了する番組のため変更できません。";      // [MSG11_22]
        private static readonly string MSG11_23 = "開始時刻と終了時刻が同一のため変更できません。";  // [MSG11_23]
        private static readonly string MSG11_24 = "予約を変更できません。予約開始時刻は現在時刻より1分以上先に設定してください。";	// [MSG11_24]
        public static readonly string MSG11_26 = "おまかせ予約を削除しますか？削除すると、以降、この番組はおまかせ予約から除外されます。"; // [MSG11_26]
        private static readonly string MSG11_27 = "エラーが発生したため予約に失敗しました。";		// [MSG11_27]
        private static readonly string MSG11_28 = "エラーが発生したため予約に失敗しました。" + "\n" +  
                                                  "メニューの [設定する]-[設定初期化]で初期化を実行してください。";	// [MSG11_28]
        private static readonly string MSG11_29 = "予約を削除しています。";      // [MSG11_29]
        private static readonly string MSG11_30 = "以下のいずれかの理由により削除できなかった予約があります。\n- 準備中\n- 実行中"; // [MSG11_30]
        private static readonly string MSG11_31 = "削除を中断します。よろしいですか？";     // [MSG11_31]
        public static readonly string MSG11_32 = "これらの予約を削除しますか？\n" +
                                                 "以下の予約が含まれる場合、予約の設定も取消/変更されます。\n" + // [MSG11_32]
                                                 "・繰り返し録画の予約:次回以降の録画は実行されません。\n" +
                                                 "・おまかせ予約:削除した予約番組は、おまかせ予約から除外されます。";

       // 書き出し系
        public static readonly string MSG12_35 = "再生中は書き出しできません。再生を停止してテレビ視聴画面に切り換えます。よろしいですか？"; // [MSG12_35]
        public static readonly string MSG12_43 = "書き出し中のため編集できません。"; // [MSG12_43]
        public static readonly string MSG12_47 = WIRELESS_UNIT_NAME + "に接続できないため書き出せません。"; // [MSG12_47]

        // その他
        private static readonly string MSG13_04 = "アンテナ電源のショートを検出しました。アンテナを確認してください。"; // [MSG13_04]
        private static readonly string MSG13_06 =
            "音声デバイスがAACに対応していないためPCMに切り換えます。"; // [MSG13_06]
        private static readonly string MSG13_23 = "保存先ドライブの接続が解除されています。録画するには、保存先ドライブを再接続するか、新しい保存先を設定してください。"; // [MSG13_23]
        private static readonly string MSG13_45 = "音声出力形式が[AAC]のときは、編集画面を表示できません。よろしいですか？"; // [MSG13_45]
        public static readonly string MSG13_60 = "[リアルタイム解析]をONにすると、テレビ視聴時に映像がカクカクしたりコマ落ちする場合があります。" + Environment.NewLine 
                                                + "よろしいですか？"; // [MSG13_60]
        public static readonly string MSG13_61 = "チューナーの挿抜が行われたため、設定画面をリセットします。"; // [MSG13_61]

        // 設定系
        public static readonly string MSG14_01 = "設定画面の表示中は切り換えられません。";	//[MSG14_01]
        public static readonly string MSG14_02 = "書き出し画面の表示中は切り換えられません。";	//[MSG14_02]
        public static readonly string MSG14_03 = "リモコン優先表示に切り換えます。よろしいですか？";	//[MSG14_03]
        public static readonly string MSG14_04 = "マウスでの操作に切り換えます。よろしいですか？";	//[MSG14_04]
        public static readonly string MSG14_05 = "編集画面の表示中は切り換えられません。";	//[MSG14_05]
        public static readonly string MSG14_06 = "しばらくお待ちください…";	//[MSG14_06]
        public static readonly string MSG14_xx = "StationTVに番組を配信中です。設定画面を開くと配信が終了します。よろしいですか？";	//[MSG14_xx]
        public static readonly string MSG14_08 = "設定画面を表示するため、視聴画面に切り換えます。よろしいですか？"; // [MSG14_08]
        public static readonly string MSG14_09 = "リモコン優先表示中は設定画面を表示できません。ウインドウ表示の視聴画面に切り換えます。よろしいですか？";	//[MSG14_09]
        public static readonly string MSG14_10 = "設定画面を表示するため、録画番組一覧を閉じます。よろしいですか？";	//[MSG14_10]

        // 編集系
        public static readonly string MSG16_03 = "番組を解析しています。";	//[MSG16_03]
        public static readonly string MSG16_04 = "解析をキャンセルします。よろしいですか？";	//[MSG16_04]
        public static readonly string MSG16_05 = "編集内容が破棄されます。よろしいですか？";	//[MSG16_05]
        public static readonly string MSG16_07 = "キャンセルします。よろしいですか？";	//[MSG16_07]
        public static readonly string MSG16_08 = "保存します。よろしいですか？";	//[MSG16_08]
        /// <summary>
        /// Joined from pieces on one line followed by a "\n". The count of 100 is part of the text
        /// only and is not checked anywhere in this class.
        /// </summary>
        public static readonly string MSG16_09 = "100個以上のチャプターには" + "分割できません。" + "\n" +
            "他のチャプターを結合してから分割してください。";	//[MSG16_09]
        public static readonly string MSG16_10 = "再生区間を指定してください。";	//[MSG16_10]
        public static readonly string MSG16_11 = "番組解析に失敗しました。";	//[MSG16_11]
        public static readonly string MSG16_12 = "この番組は、すでにオートチャプターが実行されています。";	//[MSG16_12]
        public static readonly string MSG16_13 = "編集内容を破棄して番組解析を行います。\n番組解析には時間がかかります。よろしいですか？"; // [MSG16_13]
        private static readonly string MSG16_14 = WIRELESS_UNIT_NAME + "との通信が切断されました。" + "\n" +
                                               "編集を終了します。編集内容を保存しますか？"; // [MSG16_14]

        // ダイアログパーツ
        private static readonly string MSG_BROADCAST_TR = "地上Ｄ";
		/// <summary>
		/// Labels that GetBroadcastTypeString returns for BS, CS and TR. These full-width
		/// characters are what appears at the start of the reservation block.
		/// </summary>
		private static readonly string MSG_BROADCAST_BS = "ＢＳ";
		private static readonly string MSG_BROADCAST_CS = "ＣＳ";

        /// <summary>
        /// The two words GetRecResultString chooses between to fill the gap in the recording-error
        /// pairs.
        /// </summary>
        private static readonly string MSG_REC_FAILE = "中止";
        private static readonly string MSG_REC_ABORT = "中断";

        /// <summary>
        /// Record mode labels that GetRecModeString returns for AVC_H, AVC_M, AVC_L and AVC_LL, in
        /// that order; every other mode maps to an empty string.
        /// </summary>
        private static readonly string MSG_RECMODE_HX = "HX";
        private static readonly string MSG_RECMODE_HS = "HS";
        private static readonly string MSG_RECMODE_HL = "HL";
        private static readonly string MSG_RECMODE_HE = "HE";

        #endregion

        #endregion

        #region メンバ変数
        /// <summary>
        /// Message prefixes that IsDialogToCloseOnTransition compares with StartsWith. The complete
        /// messages match because they equal the dialog text, and MSG07_05_1 and MSG07_06_1 match
        /// because they are the opening part of the composed MSG07_05 and MSG07_06 texts. The
        /// static strings are already initialized when any instance, and so this field, is
        /// constructed.
        /// </summary>
        private ReadOnlyCollection<string> m_msgToClose = new List<string>() { MSG02_01, MSG02_10, MSG02_11, MSG07_05_1, MSG07_06_1, MSG09_08, MSG11_08, MSG11_09}.AsReadOnly();
        #endregion


        /// <summary>
        /// Lazily created shared instance that GetInstance returns. The constructor stays public,
        /// so an instance made with new is separate from this one and has no view model until its
        /// own MainWindow is set.
        /// </summary>
        private static DialogManager dialogManager = null;

        /// <summary>
        /// Set only through the MainWindow setter. Until then it is null: GetDialogSize falls back
        /// to Large and GetSystemMetrics to int.MaxValue, but ShowChannelSelectDialog and
        /// ShowNormalMessage dereference it.
        /// </summary>
        private ViewModel.MainWindowViewModel mainWindow;

        public DialogManager()
        {
        }

        #region Properties

        /// <summary>
        /// Write-only property. Assigning a view model stores it and subscribes
        /// mainWindow_PropertyChanged to its PropertyChanged event, which is what starts the
        /// automatic, view-model-driven display; assigning null throws at the subscription.
        /// </summary>
        public ViewModel.MainWindowViewModel MainWindow
        {
            set
            {
                mainWindow = value;
                mainWindow.PropertyChanged += new PropertyChangedEventHandler(mainWindow_PropertyChanged);
            }
        }

        #endregion


        #region public static Method

		/// <summary>
		/// DialogManagerのインスタンスを取得する
		/// </summary>
		static public DialogManager GetInstance()
		{
			if (dialogManager == null) 
            {
				dialogManager = new DialogManager();
			}
			return dialogManager;
		}
        
		#endregion
        #region Private Property変数

        /// <summary>
        /// Resolves Application.Current.Dispatcher at each use, so every Invoke and BeginInvoke in
        /// this class targets the application's UI thread rather than the thread that called it.
        /// </summary>
        private Dispatcher Dispatcher
        {
            get { return Application.Current.Dispatcher; }
        }
        #endregion

        #region 画面遷移時にクローズすべきダイアログを閉じる
        //表示しているダイアログをすべて[キャンセル] 
        public void CloseDialogsOnTransition()
        {
            // Requires Application.Current to be an App. With any other Application type the cast
            // yields null and the next line throws.
            App app = Application.Current as App;
            IEnumerable<Window> allWindows = app.Windows.Cast<Window>();
            // Where is lazy, so IsDialogToCloseOnTransition runs for each window only when the
            // foreach below reaches it.
            IEnumerable<Window> wList = allWindows.Where(w => IsDialogToCloseOnTransition(w));
            foreach (Window window in wList)
            {
                // Only OKCancelDialog windows are cancelled. Any other BaseDialog class whose text
                // matches is passed over, because the as-cast yields null.
                OKCancelDialog okCancelDialg = window as OKCancelDialog;
                if (okCancelDialg != null)
                {
                    okCancelDialg.CancelDialog();
                }
            }
        }

        /// <summary>
        /// Returns true only for a BaseDialog whose DialogType is YesNo or YesNo_Modal and whose
        /// Message starts with one of the m_msgToClose entries. Every other window, including
        /// non-dialog windows and OK-only dialogs, gives false.
        /// </summary>
        public bool IsDialogToCloseOnTransition(Window w)
        {
            BaseDialog dlg = w as BaseDialog;
            if (dlg == null)
            {
                return false;
            }

            // The type check comes first, so OK and progress dialogs that happen to share one of
            // these texts are never matched.
            if (
                //予約を削除を閉じる\番組検索をはじめに戻す
                dlg.DialogType == DialogType.YesNo || dlg.DialogType == DialogType.YesNo_Modal)
            {
                // Prefix match example: a MSG07_05 dialog whose text is MSG07_05_1, then the
                // reservation block, then MSG07_05_2 starts with MSG07_05_1 and is matched. A
                // dialog whose text is exactly MSG09_08 matches that entry in the same way.
                IEnumerable<string> messages = m_msgToClose.Where(m => dlg.Message.StartsWith(m));
                return messages.Any();
            }

            return false;
        }
        #endregion


        #region public Method

        #region メソッド（自動表示）ダイアログマネージャで管理するダイアログ
        #region メソッド（表示）NormalMessage
        /// <summary>
        /// 通常のメッセージダイアログを表示する
        /// </summary>
        public void ShowMessageDialogForView(string message, DialogType type)
        {
            // Queued with BeginInvoke and TimeSpan.Zero, so the call returns before the dialog
            // exists, and ShowMessageForView sets no close timer; the message has no automatic
            // close.
            Dispatcher.BeginInvoke(new MessageForViewDelegate(ShowMessageForView), message, type, TimeSpan.Zero);
        }


        /// <summary>
        /// 通常のメッセージダイアログを表示する
        /// </summary>
        public void ShowMessageDialogForView(string message, DialogType type, TimeSpan timeout)
        {
            // Same as the overload above but passes the timeout through; any non-zero value makes
            // ShowMessageForView start the dialog's close timer.
            Dispatcher.BeginInvoke(new MessageForViewDelegate(ShowMessageForView), message, type, timeout);
        }
        #endregion

        #region メソッド（表示）OK

        // アプリケーションキャプチャ画像最背面
        public void ShowOKDialogForView(string message, DialogType type, bool isModal)
        {
            // A modal request is sent with Invoke, so the caller waits until ShowOKForView
            // returns, which with ShowDialog is after the dialog has closed. A modeless request is
            // only queued and returns at once. Both branches pass a null owner.
            if (isModal)
            {
                Dispatcher.Invoke(new OKDialogForViewDelegate(ShowOKForView), message, type, isModal, TimeSpan.Zero, null);
            }
            else
            {
                Dispatcher.BeginInvoke(new OKDialogForViewDelegate(ShowOKForView), message, type, isModal, TimeSpan.Zero, null);
            }
        }

        /// <summary>
        /// The only path that hands a caller-chosen owner window to ShowOKForView; the dialog is
        /// always modeless and queued.
        /// </summary>
        public void ShowOKDialogForView(string message, DialogType type, Window owner)
        {
            Dispatcher.BeginInvoke(new OKDialogForViewDelegate(ShowOKForView), message, type, false, TimeSpan.Zero, owner);
        }


        /// <summary>
        /// OKメッセージダイアログを表示する
        /// </summary>
        public void ShowOKDialogForView(string message, DialogType type, bool isModal, TimeSpan timeout)
        {
            // Same modal/modeless split as the three-argument overload, plus a close timeout that
            // ShowOKForView applies only when it is not TimeSpan.Zero.
            if (isModal)
            {
                Dispatcher.Invoke(new OKDialogForViewDelegate(ShowOKForView), message, type, isModal, timeout, null);
            }
            else
            {
                Dispatcher.BeginInvoke(new OKDialogForViewDelegate(ShowOKForView), message, type, isModal, timeout, null);
            }
        }
		#endregion

        #region メソッド（表示チェック）IsShowDialog
        /// <summary>
        /// ダイアログが表示されているかを確認する
        /// </summary>
        /// <returns>true : ダイアログが表示されている false : ダイアログが表示されていない</returns>
        public bool IsShowDialogForView()
        {
            // Checks only the three tracked ...ForView dialogs; windows shown from view models
            // through ShowDialog are not counted. IsVisible is tested as well as null because the
            // close methods leave the fields pointing at closed windows.
            if (messageForView != null && messageForView.IsVisible == true)
            {
                return true;
            }

            if (okCancelDialgoForView != null && okCancelDialgoForView.IsVisible == true)
            {
                return true;
            }

            if (okDialogForView != null && okDialogForView.IsVisible == true)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region メソッド（表示）OKCancel

        /// <summary>
        /// OKCancelメッセージダイアログを表示する
        /// </summary>
        public bool ShowOKCancelDialogForView(string message, DialogType type, bool isInitFocusOK)
        {
            bool dlResult;
            // Invoke returns the delegate's bool boxed as object, hence the cast.
            // ShowOKCancelForView always uses ShowDialog, so this call does not return until the
            // user has answered. A null owner makes ShowOKCancelForView fall back to
            // TrySetOwnerWindow.
            dlResult = (bool)Dispatcher.Invoke(new OKCancelDialogForViewDelegate(ShowOKCancelForView), null, message, type, isInitFocusOK);

            return dlResult;
        }

        /// <summary>
        /// OkCancelメッセージダイアログを指定のWindowにオーナーとして表示する
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="message"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool ShowOKCancelDialogForView(Window owner, string message, DialogType type, bool isInitFocusOK)
        {
            // Same as the overload above, except that the dialog is placed under the given owner
            // window when that window is not null.
            return (bool)Dispatcher.Invoke(new OKCancelDialogForViewDelegate(ShowOKCancelForView), owner, message, type, isInitFocusOK);
        }
	    #endregion

        #region メソッド（閉じる）CloseMessageDialogForView
	    /// <summary>
	    /// 通常のメッセージダイアログを閉じる
	    /// </summary>
        public void CloseMessageDialogForView()
        {
            // Synchronous, so the tracked message is closed by the time this returns; if no
            // message was ever shown the call does nothing.
            Dispatcher.Invoke(new CloseDialogForViewDelegate(CloseMessageForView));
        }
		#endregion

		#region メソッド（閉じる）CloseOKMessageDialogForView
		/// <summary>
		/// OKメッセージダイアログを閉じる
		/// </summary>
        public void CloseOKDialogForView()
        {
            Dispatcher.Invoke(new CloseDialogForViewDelegate(CloseOKForView));
        }
        #endregion

        #region メソッド（閉じる）CloseOKCancelMessageDialogForView
	    /// <summary>
		/// OKCancelメッセージダイアログを閉じる
		/// </summary>
        public void CloseOKCancelDialogForView()
        {
            Dispatcher.Invoke(new CloseDialogForViewDelegate(CloseOKCancelForView));
        }
	    #endregion

        #region

        /// <summary>
        /// 表示されているすべてのメッセージダイアログを閉じる
        /// </summary>
        public void CloseAllDialogForView()
        {
            // Closes the tracked message, OK and OK/Cancel dialogs in that order within one
            // synchronous dispatcher call.
            Dispatcher.Invoke(new CloseDialogForViewDelegate(CloseAllForView));
        }
	    #endregion
        #endregion
        #endregion

        #region メソッド（自動表示）チャンネル選択
        /// <summary>
        /// チャンネル選択ダイアログを表示する
        /// </summary>
        public void ShowChannelSelectDialog()
        {
            // The start and end lines bracket each call, and the end line records whether the
            // window became visible after Show.
            AppTrace.Info("ShowChannelSelectDialog() Start", "[V:DialogManager]");
            // Only one channel selection dialog is kept: a visible previous one is closed before
            // the field is overwritten, while an invisible one is simply replaced.
            if (channelSelect != null && channelSelect.IsVisible)
            {
                channelSelect.CloseDialog(null, null);
            }
 
            // Created and shown on the calling thread, not through the dispatcher. It reads
            // mainWindow.TabViewModel, so MainWindow must have been set first.
            channelSelect = new ChannelSelectDialog();
            channelSelect.TabView = mainWindow.TabViewModel;
            channelSelect.Show();
            AppTrace.Info("ShowChannelSelectDialog() End : IsVisible = " + channelSelect.IsVisible.ToString(), "[V:DialogManager]");
        }

        public void ShowChannelSelectDialog(SelectChannelDele dele, int deleteWaitTime)
        {
            AppTrace.Info("ShowChannelSelectDialog(..) Start", "[V:DialogManager]");
            if (channelSelect != null && channelSelect.IsVisible)
            {
                channelSelect.CloseDialog(null, null);
            }

            channelSelect = new ChannelSelectDialog();
            channelSelect.TabView = mainWindow.TabViewModel;
            // The callback and the wait time are stored on the dialog before Show, so they are in
            // place when it appears; the parameterless overload leaves both at the dialog's own
            // defaults.
            channelSelect.SelectChannelFunc = dele;
            channelSelect.CustomWaitTime = deleteWaitTime;
            channelSelect.Show();
            AppTrace.Info("ShowChannelSelectDialog(..) End : IsVisible = " + channelSelect.IsVisible.ToString(), "[V:DialogManager]");
        }

        /// <summary>
        /// チャンネル選択ダイアログが使用するWindows メッセージをForwardする
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        public void ForwardWindowMessageToChannelSelectDialog(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // handled is reset to false first, so the message is reported as not handled when no
            // visible dialog exists; otherwise the dialog decides.
            handled = false;
            if (channelSelect != null && channelSelect.IsVisible)
            {
                channelSelect.ForwardWindowMessage(hwnd, msg, wParam, lParam, ref handled);
            }
        }

        #endregion

        #region private Method

        private bool IsMainWindowShown()
        {
            var wnd = Application.Current.MainWindow;
            if (wnd == null) 
            {
                return false;
            }

            IntPtr hwnd = new WindowInteropHelper(wnd).Handle;
            if (hwnd == IntPtr.Zero) 
            {
                return false;
            }

            return true;
        }

        #region メソッド（自動表示）viewmodelから値がセットされ発火するイベントによって制御

        /// <summary>
		/// ダイアログリストの変更を監視する
		/// </summary>
		void mainWindow_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Reacts only to a change notification whose name is exactly "DialogViewModelList"; if
			// that property were renamed in the view model, no automatic dialog would appear.
			if (e.PropertyName == "DialogViewModelList")
			{
				// 最前面のダイアログ
				ViewModel.DialogViewModel model = null;

				// 通知されたダイアログのリストの要素数が 0 の場合は終了する
				if (mainWindow.DialogViewModelList.Count == 0) return;

				// 表示すべきダイアログリストの最後の要素を取得する
				model = mainWindow.DialogViewModelList.Last();

				// 表示すべきダイアログが null の場合、終了する
				if (model == null) return;

				// どの種類のダイアログを表示するのか
                DialogType type = model.DialogType;
                // Only the newest entry is shown per notification. An entry added earlier is
                // displayed by this handler only when it was the last one at the time of its own
                // notification.
                ShowDialog(type, model);
            }
		}
        #endregion

        #region メソッド（自動表示）表示ダイアログを決める
		/// <summary>
		/// 種類に応じたダイアログを表示する
		/// </summary>
        private void ShowDialog(DialogType type, ViewModel.DialogViewModel model)
        {
            // Chooses the Show method and whether it is queued (BeginInvoke) or run synchronously
            // (Invoke or a direct call). A DialogType not listed here is ignored and no dialog
            // appears.
            switch (type)
            {
                // These four types go to ShowOKDialog and are all queued. The modal ones become
                // modal only inside ShowOKDialog, through IsModalDialog, so the thread that raised
                // the notification never waits for them.
                case (DialogType.Yes):
                case (DialogType.Yes_Modal):
                case (DialogType.Close):
                case (DialogType.Close_Modal):
                    {
                        // 録画系のダイアログ OK
                        Dispatcher.BeginInvoke(new MessageDelegate(ShowOKDialog), model);
                        break;
                    }
                // Modeless OK/Cancel types are queued; YesNo_Modal is kept as a separate case
                // below because it runs through Invoke.
                case (DialogType.YesNo):
                case (DialogType.YesNo_Text):
                case (DialogType.YesNo_Pass):
                    {
                        // OK Cancel
                        Dispatcher.BeginInvoke(new MessageDelegate(ShowOKCancelDialog), model);
                        break;
                    }
                // Invoke blocks the thread that raised PropertyChanged until ShowOKCancelDialog
                // returns. Since YesNo_Modal is shown with ShowDialog, that means until the user
                // has closed the dialog.
                case (DialogType.YesNo_Modal):
                    {
                        // 同期
                        Dispatcher.Invoke(new MessageDelegate(ShowOKCancelDialog), model);
                        break;
                    }

                // Both types go to ShowNormalMessage through the queue. ShowNormalMessage passes
                // model.Timer to SetCloseTimer for both, so the timeout behaviour comes from the
                // model, not from the type.
                case (DialogType.None):
                case (DialogType.None_TimeOut):
                    {
                        // 通常のメッセージダイアログ　(トランジション中のメッセージ)
                        Dispatcher.BeginInvoke(new MessageDelegate(ShowNormalMessage), model);
                        break;
                    }

                // CheckAccess is true on the UI thread, where the message is built and shown
                // before this method returns; from any other thread it is queued, as for None.
                case (DialogType.None_Invoke):
                    {
						if (Dispatcher.CheckAccess())
						{
							ShowNormalMessage(model);
						}
						else
						{
							Dispatcher.BeginInvoke(new MessageDelegate(ShowNormalMessage), model);
						}
						break;
                    }

                // Same queued path as None, but the window is a Message_TextCenter.
                case (DialogType.None_TextCenter):
                    {
 						Dispatcher.BeginInvoke(new MessageDelegate(ShowTextCenterMessage), model);

						break;
					}

				// Like None_Invoke: immediate on the UI thread, queued from any other thread.
				case (DialogType.None_TextCenter_Invoke):
					{
						if (Dispatcher.CheckAccess())
						{
							ShowTextCenterMessage(model);
						}
						else
						{
							Dispatcher.BeginInvoke(new MessageDelegate(ShowTextCenterMessage), model);
						}
						break;
					}

				// Queued even though IsModalDialog treats Cancel_Progress as modal, so the caller
				// does not wait for the progress dialog to close.
				case (DialogType.Cancel_Progress):
					{
						Dispatcher.BeginInvoke(new MessageDelegate(ShowProgressDialog), model);

						break;
					}

			}
        }
		#endregion
		#endregion

		#region private Method ダイアログを表示するメソッド
		#region private Method メソッド（表示）ShowNormalMessage // ダイアログの基底クラスを表示するメソッド
		/// <summary>
		/// 通常のメッセージダイアログを表示する
		/// </summary>
		private void ShowNormalMessage(ViewModel.DialogViewModel model)
		{
		    // GetDialogMessage returns an empty string for IDs it does not map, so an unmapped ID
		    // gives an empty message rather than an exception.
		    string message = GetDialogMessage(model.MessageID, model);

		    Message dialog = new Message(message, model);
            // Non-child models are sized directly; a child model is sized only when
            // TrySetOwnerWindow reports that an owner was attached.
            if (!model.IsChild || TrySetOwnerWindow(dialog))
            {
                DialogSize size = GetDialogSize();
                dialog.SetDialogSize(size);
            }

            //ShowNormalMessageが非同期に実行されるためダイアログ表示前に非同期DELのRemoveDialog が実行されダイアログリストから除去される可能性がある
            //ダイアログリストに含まれない場合(removeされている場合)表示しない。IsShowDialogはRemoveDialogでFALSEになるため再度TRUEにする必要なし。
            if (!mainWindow.DialogViewModelList.Contains(model))
            {
                AppTrace.Info("ShowNormalMessage(..) Dialog already removed before showing. messaeID:" + model.MessageID + ", IsShowing:" + model.IsShowDialog, "[V:DialogManager]");
                if (model.IsShowDialog)
                {
                    model.IsShowDialog = false;
                }
                return;
            }

            // When IsShowDialog is false the window is built but never shown. When it is true,
            // model.Timer is passed to SetCloseTimer whatever its value, unlike the ...ForView
            // path, which skips TimeSpan.Zero.
            if (model.IsShowDialog)
			{
				// タイマーを設定する
                dialog.SetCloseTimer(model.Timer);

				// ダイアログを表示する
                dialog.Show();
			}
        }
		#endregion

		#region private Method メソッド（表示）ShowTextCenterMessage // OK以外のボタンがない
		/// <summary>
		/// 通常のメッセージダイアログを表示する
		/// </summary>
		private void ShowTextCenterMessage(ViewModel.DialogViewModel model)
		{
			// メッセージを取得する
			string message = GetDialogMessage(model.MessageID, model);

			// Follows ShowNormalMessage but has no DialogViewModelList membership check, so
			// whether the window appears depends only on IsShowDialog.
			Message_TextCenter dialog = new Message_TextCenter(message, model);
			if (!model.IsChild || TrySetOwnerWindow(dialog))
			{
				DialogSize size = GetDialogSize();
				dialog.SetDialogSize(size);
			}

			if (model.IsShowDialog)
			{
				// タイマーを設定する
				dialog.SetCloseTimer(model.Timer);

				// ダイアログを表示する
				dialog.Show();
			}
		}
		#endregion

		#region private Method メソッド（表示）ShowOKDialog // OKのみの確認ダイアログ
		/// <summary>
		/// OKメッセージダイアログを表示する
		/// </summary>
		private void ShowOKDialog(ViewModel.DialogViewModel model)
		{
			// メッセージを取得する
			string message = GetDialogMessage(model.MessageID, model);

			// Modal for Yes_Modal and Close_Modal, modeless for Yes and Close, the four types that
			// ShowDialog routes here.
			bool isModal = IsModalDialog(model.DialogType);

			// ダイアログを作成する
			OKDialog dialog = new OKDialog(message, isModal, model);

			// Unlike ShowNormalMessage, sizing here depends only on TrySetOwnerWindow's result,
			// whatever IsChild says.
			if (TrySetOwnerWindow(dialog))
			{
				DialogSize size = GetDialogSize();
				dialog.SetDialogSize(size);
			}

            if (model.IsShowDialog)
            {
                // タイマーを設定する
                dialog.SetCloseTimer(model.Timer);

                // A modal OK dialog holds this queued call in a nested message loop until it is
                // closed. Because the call was queued with BeginInvoke, the code that raised the
                // notification has already moved on.
                if (isModal)
                {
                    dialog.ShowDialog();
                }
                else
                {
                    dialog.Show();
                }
            }
        }
        #endregion

		#region private Method メソッド（表示）ShowOKCancelDialog // 初期フォーカスがOKまたはCancelで
        //OKCancelDialogを表示
        private void ShowOKCancelDialog(ViewModel.DialogViewModel model)
        {
            // メッセージを取得する
            string message = GetDialogMessage(model.MessageID, model);

            //初期フォーカスをOKにする場合はtrue
            bool isOK = GetDefaultButton(model);
            
            //表示方法モーダルレス or モーダル
            bool isModal = IsModalDialog(model.DialogType);

            //ダイアログを作成
            OKCancelDialog dialog = new OKCancelDialog(message, model, isOK, isModal);

            // isOK is true only for a YesNo-family model whose DefaultButton is Yes. Among the
            // types routed here, only YesNo_Modal makes isModal true.
            if (TrySetOwnerWindow(dialog))
            {
                DialogSize size = GetDialogSize();
                dialog.SetDialogSize(size);
            }

            //ModelがShowフラグをオンにしていたら
            if (model.IsShowDialog)
            {
                //timerを設定
                dialog.SetCloseTimer(model.Timer);

                //ダイアログを表示
                if (isModal)
                {
                    // For YesNo_Modal, this ShowDialog is what keeps the Invoke in
                    // ShowDialog(type, model) from returning until the user answers.
                    dialog.ShowDialog();
                }
                else
                {
                    dialog.Show();
                }
            }
        }
		#endregion

		#region private Method メソッド（表示）ShowProgressDialog


		//ProgressDialogを表示
		private void ShowProgressDialog(ViewModel.DialogViewModel model)
		{
			// メッセージを取得する
			string message = GetDialogMessage(model.MessageID, model);

			//初期フォーカスをOKにする場合はtrue
			bool isOK = GetDefaultButton(model);

			//表示方法モーダルレス or モーダル
			bool isModal = IsModalDialog(model.DialogType);

			//ダイアログを作成
			ProgressDialog dialog = new ProgressDialog(message, isModal, model, false, isOK);

			// Cancel_Progress is the only type routed here. For it GetDefaultButton always gives
			// false and IsModalDialog gives true, so the progress dialog opens with ShowDialog,
			// and unlike the other model-based methods no close timer is set.
			if (TrySetOwnerWindow(dialog))
			{
				DialogSize size = GetDialogSize();
				dialog.SetDialogSize(size);
			}

			//ModelがShowフラグをオンにしていたら
			if (model.IsShowDialog)
			{
				//ダイアログを表示
				if (isModal)
				{
					dialog.ShowDialog();
				}
				else
				{
					dialog.Show();
				}
			}
		}
		#endregion
		#endregion



		#region メソッド群（）
		#region private Method メソッド（取得）GetDialogMessage

		#region メソッド（取得）GetDialogMessage
		/// <summary>
		/// ダイアログに表示するメッセージを取得する
		/// </summary>
		public string GetDialogMessage(ViewModel.MessageID id, ViewModel.DialogViewModel model)
        {
            // Any MessageID without a case below yields this empty string. Several public
            // constants, such as MSG01_25 or MSG09_14, have no case and are never returned here.
            string message = string.Empty;

            // Most cases return a constant unchanged. The cases that call a helper build text from
            // model data, and every helper returns an empty string when the model or the data it
            // needs is null, so a composed message falls back to its fixed parts.
            switch (id)
            {
                // 開始・終了系
                case (ViewModel.MessageID.MSG01_01):		message = MSG01_01;				break;
                case (ViewModel.MessageID.MSG01_02):		message = MSG01_02;				break;
                case (ViewModel.MessageID.MSG01_03):		message = MSG01_03;				break;
                case (ViewModel.MessageID.MSG01_04):		message = MSG01_04;				break;
                case (ViewModel.MessageID.MSG01_05):		message = MSG01_05;				break;
                case (ViewModel.MessageID.MSG01_06):		message = MSG01_06;				break;
                case (ViewModel.MessageID.MSG01_07):		message = MSG01_07;				break;
                case (ViewModel.MessageID.MSG01_08):		message = MSG01_08;				break;
                case (ViewModel.MessageID.MSG01_09):		message = MSG01_09;				break;
                case (ViewModel.MessageID.MSG01_10):		message = MSG01_10;				break;
                case (ViewModel.MessageID.MSG01_11):		message = MSG01_11;				break;

                case (ViewModel.MessageID.MSG01_13):		message = MSG01_13;				break;
                case (ViewModel.MessageID.MSG01_14):		message = MSG01_14;				break;
                case (ViewModel.MessageID.MSG01_15):		message = MSG01_15;				break;
                case (ViewModel.MessageID.MSG01_16):		message = MSG01_16;				break;
                case (ViewModel.MessageID.MSG01_17):		message = MSG01_17;				break;
                case (ViewModel.MessageID.MSG01_19):		message = MSG01_19;				break;
				case (ViewModel.MessageID.MSG01_19_RETAIL):		message = MSG01_19_RETAIL;				break;
                case (ViewModel.MessageID.MSG01_20):		message = MSG01_20;				break;
                case (ViewModel.MessageID.MSG01_21):		message = MSG01_21;				break;
                case (ViewModel.MessageID.MSG01_22):		message = MSG01_22;				break;
                case (ViewModel.MessageID.MSG01_23):		message = MSG01_23;				break;
                case (ViewModel.MessageID.MSG01_24):		message = MSG01_24;				break;
                case (ViewModel.MessageID.MSG01_26):		message = MSG01_26;				break;
                case (ViewModel.MessageID.MSG01_27):		message = MSG01_27;				break;
                case (ViewModel.MessageID.MSG01_28):		message = MSG01_28;				break;
                case (ViewModel.MessageID.MSG01_29):		message = MSG01_29;				break;
                case (ViewModel.MessageID.MSG01_30):		message = MSG01_30;				break;
                case (ViewModel.MessageID.MSG01_31):		message = MSG01_31;				break;
                case (ViewModel.MessageID.MSG01_32):		message = MSG01_32;				break;
                case (ViewModel.MessageID.MSG01_34_EX001):		message = MSG01_34_EX001;		break;
                case (ViewModel.MessageID.MSG01_34_EX002):		message = MSG01_34_EX002;		break;
                case (ViewModel.MessageID.MSG01_34_EX003):		message = MSG01_34_EX003;		break;
                case (ViewModel.MessageID.MSG01_34_EX004):		message = MSG01_34_EX004;		break;
                case (ViewModel.MessageID.MSG01_34_EX005):		message = MSG01_34_EX005;		break;
                case (ViewModel.MessageID.MSG01_34_EX006):		message = MSG01_34_EX006;		break;
                case (ViewModel.MessageID.MSG01_34_EX007):		message = MSG01_34_EX007;		break;
                case (ViewModel.MessageID.MSG01_34_EX008):		message = MSG01_34_EX008;		break;
                case (ViewModel.MessageID.MSG01_34_EX009):		message = MSG01_34_EX009;		break;
                case (ViewModel.MessageID.MSG01_35):		message = MSG01_35;				break;
                case (ViewModel.MessageID.MSG01_36):		message = MSG01_36;				break;
                case (ViewModel.MessageID.MSG01_37):		message = MSG01_37;				break;
                case (ViewModel.MessageID.MSG01_38):		message = MSG01_38;				break;
                case (ViewModel.MessageID.MSG01_39):		message = MSG01_39;				break;
                case (ViewModel.MessageID.MSG01_40):		message = MSG01_40;				break;
                case (ViewModel.MessageID.MSG01_41):		message = MSG01_41;				break;
                case (ViewModel.MessageID.MSG01_42):		message = MSG01_42;				break;
                case (ViewModel.MessageID.MSG01_43):		message = MSG01_43;				break;
                case (ViewModel.MessageID.MSG01_47):		message = MSG01_47;				break;

                // -----------------------

                // アプリケーション終了系
                case (ViewModel.MessageID.MSG02_01):		message = MSG02_01;				break;
                case (ViewModel.MessageID.MSG02_02):		message = MSG02_02;				break;
                case (ViewModel.MessageID.MSG02_03):		message = MSG02_03;				break;
                case (ViewModel.MessageID.MSG02_04):		message = MSG02_04;				break;
                case (ViewModel.MessageID.MSG02_05):		message = MSG02_05;				break;
                case (ViewModel.MessageID.MSG02_06):		message = MSG02_06;				break;
                case (ViewModel.MessageID.MSG02_07):		message = MSG02_07;				break;
                case (ViewModel.MessageID.MSG02_08):		message = MSG02_08;				break;
                case (ViewModel.MessageID.MSG02_09):		message = MSG02_09;				break;
                case (ViewModel.MessageID.MSG02_10):		message = MSG02_10;				break;
                case (ViewModel.MessageID.MSG02_11):		message = MSG02_11;				break;
                case (ViewModel.MessageID.MSG02_12):		message = MSG02_12;				break;
                case (ViewModel.MessageID.MSG02_13):		message = MSG02_13;				break;

                // メニュー動作系
                case (ViewModel.MessageID.MSG03_07):		message = MSG03_07;				break;
                case (ViewModel.MessageID.MSG03_08):		message = MSG03_08;				break;

                case (ViewModel.MessageID.MSG03_17):		message = MSG03_17;				break;
                case (ViewModel.MessageID.MSG03_18):		message = MSG03_18;				break;
                case (ViewModel.MessageID.MSG03_19):		message = MSG03_19;				break;
                case (ViewModel.MessageID.MSG03_20):		message = MSG03_20;				break;
                case (ViewModel.MessageID.MSG03_21):		message = MSG03_21;				break;
                case (ViewModel.MessageID.MSG03_22):		message = MSG03_22;				break;
                case (ViewModel.MessageID.MSG03_23):		message = MSG03_23;				break;
                case (ViewModel.MessageID.MSG03_24):		message = MSG03_24;				break;
                case (ViewModel.MessageID.MSG03_25):		message = MSG03_25;				break;
                case (ViewModel.MessageID.MSG03_26):		message = MSG03_26;				break;
                case (ViewModel.MessageID.MSG03_27):		message = MSG03_27;				break;
                case (ViewModel.MessageID.MSG03_28):		message = MSG03_28;				break;
                case (ViewModel.MessageID.MSG03_29):		message = MSG03_29;				break;
                case (ViewModel.MessageID.MSG03_32):		message = MSG03_32;				break;

                case (ViewModel.MessageID.MSG03_37):		message = MSG03_37;				break;
                case (ViewModel.MessageID.MSG03_38):		message = MSG03_38;				break;
                case (ViewModel.MessageID.MSG03_39):		message = MSG03_39;				break;
                case (ViewModel.MessageID.MSG03_40):		message = MSG03_40;				break;
                case (ViewModel.MessageID.MSG03_41):		message = MSG03_41;				break;

                case (ViewModel.MessageID.MSG03_42):		message = MSG03_42;				break;
                case (ViewModel.MessageID.MSG03_43):		message = MSG03_43;				break;
                case (ViewModel.MessageID.MSG03_44):		message = MSG03_44;				break;
                case (ViewModel.MessageID.MSG03_46):		message = MSG03_46;				break;
                case (ViewModel.MessageID.MSG03_49):		message = MSG03_49;				break;
                case (ViewModel.MessageID.MSG03_50):		message = MSG03_50;				break;
                case (ViewModel.MessageID.MSG03_51):		message = MSG03_51;				break;
                case (ViewModel.MessageID.MSG03_52):		message = MSG03_52;				break;
                case (ViewModel.MessageID.MSG03_53):		message = MSG03_53;				break;
                case (ViewModel.MessageID.MSG03_54):		message = MSG03_54;				break;
                case (ViewModel.MessageID.MSG03_55):		message = MSG03_55;				break;
                case (ViewModel.MessageID.MSG03_56):		message = MSG03_56;				break;
                case (ViewModel.MessageID.MSG03_57):		message = MSG03_57;				break;
                case (ViewModel.MessageID.MSG03_58):		message = MSG03_58;				break;
                // 放送系 ARIB_STD-B10 ver.5.8
                case (ViewModel.MessageID.MSG04_01):		message = MSG04_01;				break;
                case (ViewModel.MessageID.MSG04_02):		message = MSG04_02;				break;
                case (ViewModel.MessageID.MSG04_03):		message = MSG04_03;				break;
                case (ViewModel.MessageID.MSG04_04):		message = MSG04_04;				break;
                case (ViewModel.MessageID.MSG04_05):		message = MSG04_05;				break;
                case (ViewModel.MessageID.MSG04_06):		message = MSG04_06;				break;
                case (ViewModel.MessageID.MSG04_07):		message = MSG04_07;				break;
                case (ViewModel.MessageID.MSG04_08):		message = MSG04_08;				break;
                case (ViewModel.MessageID.MSG04_09):		message = MSG04_09;				break;
                case (ViewModel.MessageID.MSG04_10):		message = MSG04_10;				break;
                case (ViewModel.MessageID.MSG04_11):		message = MSG04_11;				break;
                case (ViewModel.MessageID.MSG04_12):		message = MSG04_12;				break;
                case (ViewModel.MessageID.MSG04_13):		message = MSG04_13;				break;
                // 受信系 ARIB_STD-B25 ver.4.8
                case (ViewModel.MessageID.MSG05_01):		message = MSG05_01;				break;
                case (ViewModel.MessageID.MSG05_02):		message = MSG05_02;				break;
                case (ViewModel.MessageID.MSG05_03):		message = MSG05_03;				break;
                case (ViewModel.MessageID.MSG05_04):		message = MSG05_04;				break;
                case (ViewModel.MessageID.MSG05_05):		message = MSG05_05;				break;
                case (ViewModel.MessageID.MSG05_06):		message = MSG05_06;				break;
                case (ViewModel.MessageID.MSG05_07):		message = MSG05_07;				break;
                case (ViewModel.MessageID.MSG05_08):		message = MSG05_08;				break;
                case (ViewModel.MessageID.MSG05_09):		message = MSG05_09;				break;
                case (ViewModel.MessageID.MSG05_10):		message = MSG05_10;				break;
                case (ViewModel.MessageID.MSG05_11):		message = MSG05_11;				break;
                case (ViewModel.MessageID.MSG05_12):		message = MSG05_12;				break;
                case (ViewModel.MessageID.MSG05_13):		message = MSG05_13;				break;
                case (ViewModel.MessageID.MSG05_14):		message = MSG05_14;				break;
                case (ViewModel.MessageID.MSG05_15):		message = MSG05_15;				break;
                case (ViewModel.MessageID.MSG05_16):		message = MSG05_16;				break;
				// 番組切り換え確認
                case (ViewModel.MessageID.MSG05_17):		message = GetCASubstitutionString(model) + MSG05_17;	break;
                case (ViewModel.MessageID.MSG05_18):		message = MSG05_18;				break;
				case (ViewModel.MessageID.MSG05_19):		message = MSG05_19;				break;

                // データ放送系
                case (ViewModel.MessageID.MSG06_01):		message = MSG06_01;				break;
                case (ViewModel.MessageID.MSG06_02):		message = MSG06_02;				break;
                // The only case with no constant: the text is the model's
                // BrowserInputText.DefaultString, or empty when the model or BrowserInputText is
                // null.
                case (ViewModel.MessageID.MSG06_03):		message = GetBmlString(model);	break;
                case (ViewModel.MessageID.MSG06_04):		message = MSG06_04;				break;
                case (ViewModel.MessageID.MSG06_05):		message = MSG06_05;				break;
                case (ViewModel.MessageID.MSG06_06):		message = MSG06_06;				break;
                case (ViewModel.MessageID.MSG06_07):		message = MSG06_07;				break;
                case (ViewModel.MessageID.MSG06_08):		message = MSG06_08;				break;
                case (ViewModel.MessageID.MSG06_09):		message = MSG06_09;				break;
                case (ViewModel.MessageID.MSG06_10):		message = MSG06_10;				break;
                case (ViewModel.MessageID.MSG06_11):		message = MSG06_11;				break;
                case (ViewModel.MessageID.MSG06_12):		message = MSG06_12;				break;
                case (ViewModel.MessageID.MSG06_13):		message = MSG06_13;				break;
                case (ViewModel.MessageID.MSG06_15):		message = MSG06_15;				break;
                case (ViewModel.MessageID.MSG06_16):		message = MSG06_16;				break;
                case (ViewModel.MessageID.MSG06_17):		message = MSG06_17;				break;
                case (ViewModel.MessageID.MSG06_18):		message = MSG06_18;				break;
                case (ViewModel.MessageID.MSG06_19):		message = MSG06_19;				break;

                // タイマー系
                case (ViewModel.MessageID.MSG07_03):		message = GetReserveInfo(model) + MSG07_03;				break;
                case (ViewModel.MessageID.MSG07_04):		message = GetReserveInfo(model) + MSG07_04;				break;
                // MSG07_05 and MSG07_06 place the block between their two halves. Their _1 parts
                // are the prefixes that m_msgToClose uses to cancel these confirmations on a
                // screen transition.
                case (ViewModel.MessageID.MSG07_05):		message = MSG07_05_1 + GetReserveInfo(model) + MSG07_05_2;				break;
                case (ViewModel.MessageID.MSG07_06):		message = MSG07_06_1 + GetReserveInfo(model) + MSG07_06_2;				break;
                case (ViewModel.MessageID.MSG07_07):		message = MSG07_07;				break;
                // Only the broadcast type and channel number are inserted here, not the service
                // name or times that GetReserveInfo would add.
                case (ViewModel.MessageID.MSG07_08):		message = MSG07_08_1 + GetEventRelayString(model) + MSG07_08_2;				break;
                case (ViewModel.MessageID.MSG07_09):		message = GetReserveInfo(model) + MSG07_09;				break;
                case (ViewModel.MessageID.MSG07_11):		message = MSG07_11_1 + GetReserveInfo(model) + MSG07_11_2;				break;
                case (ViewModel.MessageID.MSG07_13):		message = MSG07_13_1 + GetReserveInfo(model) + MSG07_13_2;				break;
                case (ViewModel.MessageID.MSG07_14):		message = MSG07_14;				break;
                case (ViewModel.MessageID.MSG07_15):		message = MSG07_15;				break;
                case (ViewModel.MessageID.MSG07_16):		message = MSG07_16_1 + GetReserveInfo(model) + MSG07_16_2;				break;
                case (ViewModel.MessageID.MSG07_17):		message = MSG07_17;				break;
                
                // 録画エラー系
                case (ViewModel.MessageID.MSG08_01):		message = MSG08_01_1 + GetRecResultString(model) + MSG08_01_2;	break;
                case (ViewModel.MessageID.MSG08_02):		message = MSG08_02;				break;
                case (ViewModel.MessageID.MSG08_03):		message = MSG08_03_1 + GetRecResultString(model) + MSG08_03_2;	break;
                case (ViewModel.MessageID.MSG08_04):		message = MSG08_04;				break;
                case (ViewModel.MessageID.MSG08_05):		message = MSG08_05;				break;
                // MSG08_06 and MSG08_28 are fixed two-part texts joined with nothing in between.
                case (ViewModel.MessageID.MSG08_06):		message = MSG08_06_1 + MSG08_06_2;				break;
                case (ViewModel.MessageID.MSG08_07):		message = MSG08_07;				break;
                case (ViewModel.MessageID.MSG08_08):		message = MSG08_08;				break;
                case (ViewModel.MessageID.MSG08_09):		message = MSG08_09;				break;
                case (ViewModel.MessageID.MSG08_11):		message = MSG08_11_1 + GetRecResultString(model) + MSG08_11_2;	break;
                case (ViewModel.MessageID.MSG08_12):		message = MSG08_12_1 + GetRecResultString(model) + MSG08_12_2;	break;
                case (ViewModel.MessageID.MSG08_13):		message = MSG08_13;				break;
                case (ViewModel.MessageID.MSG08_14):		message = MSG08_14_1 + GetRecResultString(model) + MSG08_14_2;	break;
                case (ViewModel.MessageID.MSG08_15):		message = MSG08_15;				break;
                case (ViewModel.MessageID.MSG08_16):		message = MSG08_16;				break;
                case (ViewModel.MessageID.MSG08_17):		message = MSG08_17;				break;
                // RecordMode.AVC_M gives "HS" followed by MSG08_18; a mode with no label leaves
                // MSG08_18 on its own.
                case (ViewModel.MessageID.MSG08_18):		message = GetRecModeString(model) + MSG08_18;		break;
                case (ViewModel.MessageID.MSG08_19):		message = MSG08_19;				break;
                case (ViewModel.MessageID.MSG08_21):		message = MSG08_21;				break;
                case (ViewModel.MessageID.MSG08_22):		message = MSG08_22_1 + GetRecResultString(model) + MSG08_22_2; break;
                case (ViewModel.MessageID.MSG08_23):		message = MSG08_23;				break;
                case (ViewModel.MessageID.MSG08_25):		message = MSG08_25;				break;
                case (ViewModel.MessageID.MSG08_24):		message = MSG08_24;				break;
                case (ViewModel.MessageID.MSG08_26):		message = MSG08_26;				break;
                case (ViewModel.MessageID.MSG08_27):		message = MSG08_27;				break;
                case (ViewModel.MessageID.MSG08_28):		message = MSG08_28_1 + MSG08_28_2;	break;
                case (ViewModel.MessageID.MSG08_29):		message = MSG08_29;				break;
                case (ViewModel.MessageID.MSG08_30):		message = MSG08_30;				break;
                case (ViewModel.MessageID.MSG08_31):		message = MSG08_31;				break;
                case (ViewModel.MessageID.MSG08_32):		message = MSG08_32_1 + GetRecResultString(model) + MSG08_32_2;	break;

                // 録画 / 再生 / チャプター系
                case (ViewModel.MessageID.MSG09_01):		message = MSG09_01;				break;
                case (ViewModel.MessageID.MSG09_02):		message = MSG09_02;				break;
                case (ViewModel.MessageID.MSG09_03):		message = MSG09_03;				break;
                case (ViewModel.MessageID.MSG09_04):		message = MSG09_04;				break;
                case (ViewModel.MessageID.MSG09_05):		message = MSG09_05;				break;
                case (ViewModel.MessageID.MSG09_06):		message = MSG09_06;				break;
                case (ViewModel.MessageID.MSG09_07):		message = MSG09_07;				break;
                case (ViewModel.MessageID.MSG09_08):		message = MSG09_08;				break;
                case (ViewModel.MessageID.MSG09_09):		message = MSG09_09;				break;
                case (ViewModel.MessageID.MSG09_10):		message = MSG09_10;				break;
                case (ViewModel.MessageID.MSG09_11):		message = MSG09_11;				break;
                case (ViewModel.MessageID.MSG09_12):		message = MSG09_12;				break;
                case (ViewModel.MessageID.MSG09_13):		message = MSG09_13;				break;
                case (ViewModel.MessageID.MSG09_15):		message = MSG09_15;				break;
                case (ViewModel.MessageID.MSG09_16):		message = MSG09_16;				break;
                case (ViewModel.MessageID.MSG09_17):		message = MSG09_17;				break;
                case (ViewModel.MessageID.MSG09_18):		message = MSG09_18;				break;
                case (ViewModel.MessageID.MSG09_20):		message = MSG09_20;				break;
                case (ViewModel.MessageID.MSG09_21):		message = MSG09_21;				break;
                case (ViewModel.MessageID.MSG09_22):		message = MSG09_22;				break;
                case (ViewModel.MessageID.MSG09_23):		message = MSG09_23;				break;
                case (ViewModel.MessageID.MSG09_25):		message = MSG09_25;				break;
                case (ViewModel.MessageID.MSG09_26):		message = MSG09_26;				break;
                case (ViewModel.MessageID.MSG09_27):		message = MSG09_27;				break;
                case (ViewModel.MessageID.MSG09_28):		message = MSG09_28;				break;
                case (ViewModel.MessageID.MSG09_29):		message = MSG09_29;				break;
                case (ViewModel.MessageID.MSG09_30):		message = MSG09_30;				break;
                case (ViewModel.MessageID.MSG09_31):		message = MSG09_31;				break;
                case (ViewModel.MessageID.MSG09_32):		message = MSG09_32;				break;
                case (ViewModel.MessageID.MSG09_33):		message = MSG09_33;				break;
                case (ViewModel.MessageID.MSG09_34):		message = MSG09_34;				break;
                case (ViewModel.MessageID.MSG09_35):		message = MSG09_35;				break;
                case (ViewModel.MessageID.MSG09_36):		message = MSG09_36;				break;
                case (ViewModel.MessageID.MSG09_37):		message = MSG09_37;				break;
                case (ViewModel.MessageID.MSG09_38):		message = MSG09_38;				break;
                case (ViewModel.MessageID.MSG09_39):		message = MSG09_39;				break;
                case (ViewModel.MessageID.MSG09_40):		message = MSG09_40;				break;

                // 番組情報 / おまかせ系
                case (ViewModel.MessageID.MSG10_01):		message = MSG10_01;				break;
                case (ViewModel.MessageID.MSG10_02):		message = MSG10_02;				break;
                case (ViewModel.MessageID.MSG10_03):		message = MSG10_03;				break;
                case (ViewModel.MessageID.MSG10_04):		message = MSG10_04;				break;
                case (ViewModel.MessageID.MSG10_05):		message = MSG10_05;				break;
                case (ViewModel.MessageID.MSG10_06):		message = MSG10_06;				break;
                case (ViewModel.MessageID.MSG10_07):		message = MSG10_07;				break;
                case (ViewModel.MessageID.MSG10_08):		message = MSG10_08;				break;
                case (ViewModel.MessageID.MSG10_09):		message = MSG10_09;				break;
                case (ViewModel.MessageID.MSG10_10):		message = MSG10_10;				break;
                case (ViewModel.MessageID.MSG10_11):		message = MSG10_11;				break;
                case (ViewModel.MessageID.MSG10_12):		message = MSG10_12;				break;
                case (ViewModel.MessageID.MSG10_14):		message = MSG10_14;				break;
                case (ViewModel.MessageID.MSG10_15):		message = MSG10_15;				break;
                case (ViewModel.MessageID.MSG10_16):		message = MSG10_16;				break;
                case (ViewModel.MessageID.MSG10_17):		message = MSG10_17;				break;
                case (ViewModel.MessageID.MSG10_18):		message = MSG10_18;				break;
                case (ViewModel.MessageID.MSG10_19):		message = MSG10_19;				break;
                // MSG10_20, MSG10_21 and MSG10_44 all put the reservation block in front of their
                // fixed text.
                case (ViewModel.MessageID.MSG10_20):		message = GetReserveInfo(model) + MSG10_20;		break;
                case (ViewModel.MessageID.MSG10_21):		message = GetReserveInfo(model) + MSG10_21;		break;
                case (ViewModel.MessageID.MSG10_22):		message = MSG10_22;				break;
                case (ViewModel.MessageID.MSG10_23):		message = MSG10_23;				break;
                case (ViewModel.MessageID.MSG10_24):		message = MSG10_24;				break;
                case (ViewModel.MessageID.MSG10_25):		message = MSG10_25;				break;
                case (ViewModel.MessageID.MSG10_27):		message = MSG10_27;				break;
                case (ViewModel.MessageID.MSG10_28):		message = MSG10_28;				break;
                case (ViewModel.MessageID.MSG10_29):		message = MSG10_29;				break;
                case (ViewModel.MessageID.MSG10_32):		message = MSG10_32;				break;
                case (ViewModel.MessageID.MSG10_33):		message = MSG10_33;				break;
                case (ViewModel.MessageID.MSG10_34):		message = MSG10_34;				break;
                case (ViewModel.MessageID.MSG10_35):		message = MSG10_35;				break;
                case (ViewModel.MessageID.MSG10_36):		message = MSG10_36;				break;
                case (ViewModel.MessageID.MSG10_37):		message = MSG10_37;				break;
                case (ViewModel.MessageID.MSG10_44):		message = GetReserveInfo(model) + MSG10_44;				break;

                // 予約一覧 / おまかせ系
                case (ViewModel.MessageID.MSG11_01):		message = MSG11_01;				break;
                case (ViewModel.MessageID.MSG11_02):		message = MSG11_02;				break;
                case (ViewModel.MessageID.MSG11_03):		message = MSG11_03;				break;
                case (ViewModel.MessageID.MSG11_04):		message = MSG11_04;				break;
                case (ViewModel.MessageID.MSG11_05):		message = MSG11_05;				break;
                case (ViewModel.MessageID.MSG11_06):		message = MSG11_06;				break;
                case (ViewModel.MessageID.MSG11_07):		message = MSG11_07;				break;
                case (ViewModel.MessageID.MSG11_08):		message = MSG11_08;				break;
                case (ViewModel.MessageID.MSG11_09):		message = MSG11_09;				break;
                case (ViewModel.MessageID.MSG11_10):		message = MSG11_10;				break;

                case (ViewModel.MessageID.MSG11_11):		message = MSG11_11;				break;
                case (ViewModel.MessageID.MSG11_12):		message = MSG11_12;				break;
                case (ViewModel.MessageID.MSG11_13):		message = MSG11_13;				break;
                case (ViewModel.MessageID.MSG11_14):		message = MSG11_14;				break;
                case (ViewModel.MessageID.MSG11_15):		message = MSG11_15;				break;
                case (ViewModel.MessageID.MSG11_16):		message = MSG11_16;				break;
                case (ViewModel.MessageID.MSG11_17):		message = MSG11_17;				break;
                case (ViewModel.MessageID.MSG11_18):		message = MSG11_18;				break;
                case (ViewModel.MessageID.MSG11_19):		message = MSG11_19;				break;
                case (ViewModel.MessageID.MSG11_20):		message = MSG11_20;				break;
                case (ViewModel.MessageID.MSG11_21):		message = MSG11_21;				break;
                case (ViewModel.MessageID.MSG11_22):		message = MSG11_22;				break;
                case (ViewModel.MessageID.MSG11_23):		message = MSG11_23;				break;
                case (ViewModel.MessageID.MSG11_24):		message = MSG11_24;				break;

                case (ViewModel.MessageID.MSG11_27):		message = MSG11_27;				break;
                case (ViewModel.MessageID.MSG11_28):		message = MSG11_28;				break;
                case (ViewModel.MessageID.MSG11_29):		message = MSG11_29;				break;
                case (ViewModel.MessageID.MSG11_30):		message = MSG11_30;				break;
                case (ViewModel.MessageID.MSG11_31):		message = MSG11_31;				break;

                // 書き出し系
                case (ViewModel.MessageID.MSG12_43):		message = MSG12_43;				break;

                // その他
                case (ViewModel.MessageID.MSG13_04):		message = MSG13_04;				break;
                case (ViewModel.MessageID.MSG13_06):		message = MSG13_06;				break;
                case (ViewModel.MessageID.MSG13_23):		message = MSG13_23;				break;
                case (ViewModel.MessageID.MSG13_45):		message = MSG13_45;				break;

                case (ViewModel.MessageID.MSG13_60):		message = MSG13_60;				break;
				case (ViewModel.MessageID.MSG13_61):		message = MSG13_61;				break;
				// 設定系											
				case (ViewModel.MessageID.MSG14_06):		message = MSG14_06;             break;

				// コラボレーション機能                            
				case (ViewModel.MessageID.MSG16_03):		message = MSG16_03;              break;
                case (ViewModel.MessageID.MSG16_04):		message = MSG16_04;              break;
                case (ViewModel.MessageID.MSG16_05):		message = MSG16_05;              break;

                case (ViewModel.MessageID.MSG16_07):		message = MSG16_07;              break;
                case (ViewModel.MessageID.MSG16_08):		message = MSG16_08;              break;
                case (ViewModel.MessageID.MSG16_09):		message = MSG16_09;              break;
                case (ViewModel.MessageID.MSG16_11):		message = MSG16_11;				 break;

				case (ViewModel.MessageID.MSG16_14):		message = MSG16_14;				 break;

				// These IDs are listed last, out of numeric order; a case's position in the switch
				// has no effect on the result.
				case (ViewModel.MessageID.MSG01_46):	message = MSG01_46;				 break;
				case (ViewModel.MessageID.MSG01_86):	message = MSG01_86;				 break;
				case (ViewModel.MessageID.MSG01_87):	message = MSG01_87;				 break;
				case (ViewModel.MessageID.MSG02_39):	message = MSG02_39;				 break;
				case (ViewModel.MessageID.MSG03_69):	message = MSG03_69;				 break;
				case (ViewModel.MessageID.MSG07_19):	message = MSG07_19;				 break;

				default: break;
            }

			return message;
        }
		#endregion
		#region private Method メソッド（取得）GetRecResultString // 録画結果の文字列
		/// <summary>
		/// 実行結果の文字列を取得する
		/// </summary>
		private string GetRecResultString(ViewModel.DialogViewModel model)
        {
            // A null model gives an empty gap word, so the composed message joins its two halves
            // directly.
            if (model == null)
            {
                return string.Empty;
            }
            
            if (model.IsRecordPartialFlg)
            {
                return MSG_REC_ABORT;
            }
            else
            {
                return MSG_REC_FAILE;
            }
        }
		#endregion

		#region private Method メソッド（取得）GetRecModeString

		/// <summary>
		/// モードの文字列を取得する
		/// </summary>
		private string GetRecModeString(ViewModel.DialogViewModel model)
		{
			string resultString = string.Empty;
			if (model == null)
			{
				return resultString;
			}

			// Every RecordMode other than the four AVC values falls to the empty default.
			switch (model.RecordMode)
			{
				// Mp4モードのない機能なのでPS関連のみ考慮
				case (Types.RecordMode.AVC_H):
					resultString = MSG_RECMODE_HX;
					break;
				case (Types.RecordMode.AVC_M):
					resultString = MSG_RECMODE_HS;
					break;
				case (Types.RecordMode.AVC_L):
					resultString = MSG_RECMODE_HL;
					break;
				case (Types.RecordMode.AVC_LL):
					resultString = MSG_RECMODE_HE;
					break;
				default:
					break;
			}

			return resultString;
		}
		#endregion

		#region メソッド（取得）GetReserveInfo
		/// <summary>
		/// 予約情報の文字列を取得する
		/// </summary>
		private string GetReserveInfo(ViewModel.DialogViewModel model)
        {
            // Builds "type channel service", a line break, then the time range. Example: BS,
            // DigitalNumber 101, service "X", start 21:00:00 and end 21:30:00 on the same day give
            // "ＢＳ 101 X" on one line and "M/d 21:00～21:30" on the next, where M/d is the start
            // date.
            string resultString = string.Empty;
            try
            {
                if (model == null)
                {
                    return resultString;
                }

                // A null model or a null ChannelInfoforDialog returns an empty string, which
                // GetDialogMessage concatenates without further checks.
                ViewModel.ChannelInfoforDialog channelInfo = model.ChannelInfoforDialog;
                if (channelInfo == null)
                {
                    return resultString;
                }

                resultString = GetBroadcastTypeString(channelInfo.BroadCastingType);

                // Each separator check tests the text built so far, not the part just added, so
                // once any part is non-empty, a separator is appended after every later part, even
                // an empty one.
                if (!resultString.Equals(string.Empty))
                {
                    resultString += " ";
                }

                resultString += GetChannelString(channelInfo.BroadCastingType, channelInfo.DigitalNumber, channelInfo.BranchNumber);

                if (!resultString.Equals(string.Empty))
                {
                    resultString += " ";
                }

                // A null ServiceName adds nothing, because appending null with += leaves the
                // string unchanged.
                resultString += channelInfo.ServiceName;

                if (!resultString.Equals(string.Empty))
                {
                    resultString += "\n";
                }

                resultString += GetReservationTimeString(channelInfo.ProgramStartTime, channelInfo.ProgramEndTime);

                return resultString;
            }
            catch (NullReferenceException e)
            {
                // A NullReferenceException from any property read above is logged at debug level
                // with its stack trace, and whatever was built up to that point is returned, so
                // the dialog still shows its fixed text.
                AppTrace.Debug(e.StackTrace, "[V:DialogManager]");
                return resultString;
            }
        }
		#endregion

		#region メソッド（取得）GetEventRelayString
		/// <summary>
		/// イベントリレー放送局の文字列を取得する
		/// </summary>
		private string GetEventRelayString(ViewModel.DialogViewModel model)
        {
            // Same first two steps as GetReserveInfo, stopping after the channel number. Example:
            // a TR channel 11 with branch 1, while DetailInfoWindowViewModel exists, gives "地上Ｄ
            // 011-1".
            string resultString = string.Empty;
            try
            {
                if (model == null)
                {
                    return resultString;
                }

                ViewModel.ChannelInfoforDialog channelInfo = model.ChannelInfoforDialog;
                if (channelInfo == null)
                {
                    return resultString;
                }

                resultString = GetBroadcastTypeString(channelInfo.BroadCastingType);

                if (!resultString.Equals(string.Empty))
                {
                    resultString += " ";
                }

                resultString += GetChannelString(channelInfo.BroadCastingType, channelInfo.DigitalNumber, channelInfo.BranchNumber);

                return resultString;
            }
            catch (NullReferenceException e)
            {
                AppTrace.Debug(e.StackTrace, "[V:DialogManager]");
                return resultString;
            }
        }
		#endregion

		#region private Method メソッド（取得）GetBroadcastTypeString // 放送波の文字列を取得する
		/// <summary>
		/// 放送波の文字列を取得する
		/// </summary>
		private string GetBroadcastTypeString(ViewModel.BroadcastingType type)
		{
			// BS, CS and TR map to the labels above. Any other BroadcastingType gives an empty
			// string, which GetReserveInfo then leaves out together with its separator.
			string resultString = string.Empty;
			switch (type)
			{
				case (ViewModel.BroadcastingType.BS):
					resultString = MSG_BROADCAST_BS;
					break;

				case (ViewModel.BroadcastingType.CS):
					resultString = MSG_BROADCAST_CS;
					break;

				case (ViewModel.BroadcastingType.TR):
					resultString = MSG_BROADCAST_TR;
					break;

				default:
					break;
			}

			return resultString;
		}
		#endregion

		#region メソッド（取得）GetChannelString
		/// <summary>
		/// デジタルチャンネルの文字列を取得する
		/// </summary>
		private string GetChannelString(ViewModel.BroadcastingType type, uint number, uint branch)
        {
            // uint.MaxValue marks an invalid channel number and yields an empty string, so no
            // channel appears in the text.
            string resultString = string.Empty;
			// 不正値であれば再生していない
			if (number == uint.MaxValue)
			{
				return resultString;
			}

            // "D3" pads to at least three digits: 1 becomes "001", 101 stays "101", and 1234 stays
            // "1234".
            resultString = number.ToString("D3");

            // A branch suffix is added only for terrestrial channels, only while mainWindow and
            // its DetailInfoWindowViewModel exist, and only when branch is not the uint.MaxValue
            // sentinel; for example, 11 with branch 2 becomes "011-2".
            if (type == ViewModel.BroadcastingType.TR &&
                mainWindow != null && mainWindow.DetailInfoWindowViewModel != null &&
                branch != uint.MaxValue)
            {
                resultString = resultString + '-' + branch.ToString("D");
            }

            return resultString;
        }
		#endregion

		#region メソッド（取得）GetReservationTimeString
		/// <summary>
		/// 予約時間の文字列を取得する
		/// </summary>
		private string GetReservationTimeString(DateTime startTime, DateTime endTime)
        {
            // DateTime.MinValue stands for a missing time. Seconds are shown only when they are
            // non-zero: a start at 21:00:00 prints as "M/d 21:00", one at 21:00:30 as "M/d
            // 21:00:30".
            string startTimeString = string.Empty;

            if (startTime != DateTime.MinValue)
            {
                if (startTime.Second != 0)
                {
                    startTimeString += startTime.ToString("M/d" + " H:mm:ss");
                }
                else
                {
                    startTimeString += startTime.ToString("M/d" + " H:mm");
                }

            }

            string endTimeString = string.Empty;

            // The end time omits its date when it falls on the same calendar day as the start; an
            // end after midnight gets its own "M/d " prefix.
            if (endTime != DateTime.MinValue)
            {
                // With a missing start (MinValue) the dates always differ, so a lone end time
                // prints as "～M/d H:mm".
                if (startTime.Date != endTime.Date)
                {
                    endTimeString += endTime.ToString("M/d" + ' ');
                }

                if (endTime.Second != 0)
                {
                    endTimeString += endTime.ToString("H:mm:ss");
                }
                else
                {
                    endTimeString += endTime.ToString("H:mm");
                }

            }

            // Returns empty only when both times are missing. With only a start, the result ends
            // in "～" with nothing after it.
            if (startTimeString.Equals(string.Empty) && endTimeString.Equals(string.Empty))
            {
                return string.Empty;
            }
            else
            {
                return startTimeString + '～' + endTimeString;
            }
        }
		#endregion

		#region private Method メソッド（取得）GetBmlString // データ放送のＵＲＬを取得する
		/// <summary>
		/// データ放送のＵＲＬを取得する
		/// </summary>
		private string GetBmlString(ViewModel.DialogViewModel model)
		{
			if (model == null || model.BrowserInputText == null)
			{
				return string.Empty;
			}

			return model.BrowserInputText.DefaultString;
		}
		#endregion

		#region private Method メソッド（取得）GetCASubstitutionString // 番組切り換え時の代理メッセージを取得する
		/// <summary>
		/// 番組切り換え時の代理メッセージを取得する
		/// </summary>
		private string GetCASubstitutionString(ViewModel.DialogViewModel model)
        {
            if (model == null || model.ShowRequestText == null)
            {
                return string.Empty;
            }

            // The '\n' is appended here, so MSG05_17 always starts on its own line after the
            // request text.
            return model.ShowRequestText + '\n';
        }
		#endregion

		#region private Method メソッド（取得）GetDefaultButton // フォーカスを合わせておくボタン
		/// <summary>
		/// フォーカスを合わせておくボタンを取得する
		/// </summary>
		private bool GetDefaultButton(ViewModel.DialogViewModel model)
        {
            // True puts the initial focus on OK. Only the four YesNo-family types consult
            // model.DefaultButton; every other type, like a null model, yields false.
            if (model == null)
            {
                return false;
            }

            switch (model.DialogType)
            {
                case (DialogType.YesNo):
                case (DialogType.YesNo_Modal):
                case (DialogType.YesNo_Text):
				case (DialogType.YesNo_Pass):
                {

                    bool resultBool = false;

                    if (model.DefaultButton == ViewModel.DefaultButton.Yes)
                    {
                        resultBool = true;
                    }
                    else
                    {
                        resultBool = false;
                    }

                    return resultBool;
                }

                default:
                    break;
            }

            return false;
        }
        #endregion

        #region メソッド（取得）GetSystemMetrics
        /// <summary>
        /// int.MaxValue is the "unknown" value. Without a view model both outputs keep it, and
        /// GetDialogSize then keeps its Large default.
        /// </summary>
        private void GetSystemMetrics(out int width, out int height)
        {
            width = int.MaxValue;
            height = int.MaxValue;
            if (mainWindow != null)
            {
                mainWindow.GetSystemMetrics(out width, out height);
            }
        }
	    #endregion

        #region private Method メソッド（取得）GetDialogSize
        /// <summary>
        /// ダイアログのサイズを取得する
        /// </summary>
        private DialogSize GetDialogSize()
        {
            // Large is the default. It is kept when there is no view model, when no move window is
            // shown outside main application mode, and when the screen metrics are unknown.
            DialogSize result = DialogSize.Large;
            if (mainWindow != null)
            {
                // In main application mode, or whenever the move window is shown, the size is
                // decided by the checks below.
                if ((mainWindow.ApplicationMode == ViewModel.ApplicationMode.MainApplicationMode) || (mainWindow.IsShowMoveWindow == true))
                {
                    // Assumes the application's main window is a BaseViewer. The mouse viewer and
                    // the move window always get Small.
                    if ((Application.Current.MainWindow as BaseViewer).ViewerType == App.ViewerType.MouseViewer ||
                        mainWindow.IsShowMoveWindow == true)
                    {
                        result = DialogSize.Small;
                    }
                    else
                    {
                        int width = int.MaxValue;
                        int height = int.MaxValue;
                        GetSystemMetrics(out width, out height);
                        if (width != int.MaxValue && height != int.MaxValue)
                        {
                            // Otherwise the height from GetSystemMetrics decides: 768 or more
                            // keeps Large, so a height of 768 gives Large while 720 gives Small.
                            if (height >= 768)
                            {
                                result = DialogSize.Large;
                            }
                            else
                            {
                                result = DialogSize.Small;
                            }
                        }
                    }

                }
                else if (mainWindow.ApplicationMode == ViewModel.ApplicationMode.MainApplicationMode)
                {
                    result = DialogSize.Small;
                }
            }
            return result;
        }
        #endregion
        #endregion
        #endregion

        #region 非同期メソッド
        #region 表示メソッド群
        #region 非同期PrivatMethod ShowMessage(...)
        /// <summary>
        /// 通常のメッセージダイアログを表示する
        /// </summary>
        private void ShowMessageForView(string message, DialogType type, TimeSpan timeout)
        {
			// Any previous tracked message is closed before the field is replaced, so only one
			// exists at a time. The new message is built from the text and type alone, without a
			// view model.
			if (messageForView != null)
			{
				CloseMessageForView();
			}

            messageForView = new Message(message, type);
            // Sized only when TrySetOwnerWindow reports that an owner was attached.
            if (TrySetOwnerWindow(messageForView))
            {
                DialogSize size = GetDialogSize();
                messageForView.SetDialogSize(size);
            }

            // TimeSpan.Zero means no close timer, so a message from the overload without a timeout
            // stays until code closes it.
            if (timeout != TimeSpan.Zero)
            {
                // タイマーを設定する
                messageForView.SetCloseTimer(timeout);
            }
                
            // ダイアログを表示する
            messageForView.Show();
        }
        #endregion

        #region 非同期PrivatMethod ShowOKForView(...)
		/// <summary>
		/// OKメッセージダイアログを表示する
		/// </summary>
		private void ShowOKForView(string message, DialogType type, bool isModal, TimeSpan timeout, Window owner)
		{
			// Any earlier tracked OK dialog is closed before it is replaced. Owner is then set
			// from the argument, which is null on every path except the owner overload of
			// ShowOKDialogForView.
			if (okDialogForView != null)
			{
				CloseOKForView();
			}

			// ダイアログを作成する
			okDialogForView = new OKDialog(message, isModal, type);
			okDialogForView.Owner = owner;

			if (TrySetOwnerWindow(okDialogForView))
			{
				DialogSize size = GetDialogSize();
				okDialogForView.SetDialogSize(size);
			}

			if (timeout != TimeSpan.Zero)
			{
				// タイマーを設定する
				okDialogForView.SetCloseTimer(timeout);
			}

            // If Show or ShowDialog throws a Win32Exception, the error is logged and the same text
            // is shown in a plain MessageBox with an OK button and no caption, so the user still
            // sees the message; MessageBox.Show blocks until the user dismisses it.
            try
            {
                if (isModal)
                {
                    okDialogForView.ShowDialog();
                }
                else
                {
                    okDialogForView.Show();
                }
            }
            catch (Win32Exception w)
            {
                AppTrace.Error("[EXCEPTION] ShowDialog / Show throw " + w.ToString(), "[V:DialogManager]");
                System.Windows.MessageBox.Show(message, null, MessageBoxButton.OK);
            }

		}
        #endregion

		#region 非同期PrivateMethod ShowOKCancelForView(...) // OKボタンとCancelボタンのあるビュー

		// OkCnacelDialogを表示する
		private bool ShowOKCancelForView(System.Windows.Window owner, string message, DialogType type, bool isInitFocusOK)
		{
			// Any previous tracked OK/Cancel dialog is closed before the field is replaced.
			if (okCancelDialgoForView != null)
			{
				CloseOKCancelForView();
			}

            bool isModal = IsModalDialog(type);

			// isModal only reaches the constructor. The dialog is shown with ShowDialog below in
			// every case, so DLResult can be read after it closes.
			okCancelDialgoForView = new OKCancelDialog(message, type, isInitFocusOK, isModal);
            // A caller-supplied owner takes priority; TrySetOwnerWindow is tried only when none
            // was given.
            if (owner != null)
            {
                okCancelDialgoForView.Owner = owner;
            }
            else
            {
                TrySetOwnerWindow(okCancelDialgoForView);
            }
            // Sizing depends on the Owner property, not on TrySetOwnerWindow's result, so an
            // explicit owner also gets GetDialogSize applied.
            if (okCancelDialgoForView.Owner != null) //上でセットされた場合
            {
                DialogSize size = GetDialogSize();
                okCancelDialgoForView.SetDialogSize(size);
            }

            okCancelDialgoForView.ShowDialog();

			// Read after ShowDialog returns, that is, after the dialog has closed; this is the
			// value that ShowOKCancelDialogForView returns.
			return okCancelDialgoForView.DLResult;

		}
		#endregion

        #region 非同期PrivatMethod CloseMessage(...)
        /// <summary>
        /// Closing a WPF window is allowed only on its own thread, so these helpers run on the UI
        /// thread, and the public Close...DialogForView wrappers reach them through
        /// Dispatcher.Invoke. The field is not cleared, so later checks rely on IsVisible.
        /// </summary>
        private void CloseMessageForView()
        {
            if (messageForView == null)
            {
                return;
            }

            messageForView.Close();
        }
        #endregion
        #region 非同期PrivatMethod CloseOK(...)
        private void CloseOKForView()
        {
            if (okDialogForView == null)
            {
                return;
            }

            okDialogForView.Close();
        }
        #endregion
        #region 非同期PrivatMethod CloseOKCancel(...)

        private void CloseOKCancelForView()
		{
			if (okCancelDialgoForView == null)
			{
				return;
			}

			okCancelDialgoForView.Close();
		}
		#endregion
        #region 非同期PrivatMethod CloseAll(...)
        /// <summary>
        /// Closes the message through its public wrapper and the other two dialogs directly. Each
        /// close step returns early when its dialog was never created.
        /// </summary>
        private void CloseAllForView()
        {
            CloseMessageDialogForView();
            CloseOKForView();
            CloseOKCancelForView();
        }
        #endregion

    

        private bool TrySetOwnerWindow(Window win)
        {
            return false;
        }
        #endregion
        #endregion

        #region メンバ変数及び Private メソッド
        /// <summary>
        /// Signature of the model-based Show methods that ShowDialog queues or invokes on the
        /// dispatcher.
        /// </summary>
        private delegate void MessageDelegate(ViewModel.DialogViewModel model);
        private delegate void FilePlayDialogDelegate(ViewModel.DialogViewModel model);
        private delegate void RecreateFilePlayStopMenuDel();



        // 表示しているOKダイアログ
        private OKDialog okDialogForView = null;

        // 表示しているOKCancelダイアログ
        private OKCancelDialog okCancelDialgoForView = null;

        // 表示しているダイアログ
        private Message messageForView = null;

		// チャンネル選択
		private ChannelSelectDialog channelSelect;


        #region メソッド（）StationTVが実行中であるかを確認する
        /// <summary>
        /// StationTVが実行中であるかを確認する
        /// </summary>
        /// <returns>true : StationTV false : StationTV以外</returns>
        private bool IsSTVXProcess()
        {
            // プロセスのフルパス名を取得する
            Process me = Process.GetCurrentProcess();
            string fullPath = me.MainModule.FileName; // プロセスのフルパス名
			if (fullPath == null)
			{
				return false;
			}
            string processName = Path.GetFileName(fullPath);
			if (processName == null)
			{
				return false;
			}

            // プロセス名がStationTVで始まりかつ.exeで終わっているか
            if (processName.StartsWith("StationTV_X") && processName.EndsWith(".exe"))
            {
                return true;
            }
            return false;
        }
        #endregion
        #region メソッド（）指定したダイアログがモーダルダイアログであるのかを確認する

        /// <summary>
        /// ダイアログの種類がモーダルダイアログであるかを確認する
        /// </summary>
        /// <param name="dialogType">flase : モードレス true : モーダル</param>
        private bool IsModalDialog(ViewModel.DialogType dialogType)
        {
            // Only Yes_Modal, YesNo_Modal, Close_Modal and Cancel_Progress are modal; every other
            // type, including YesNo_Text and YesNo_Pass, is modeless. The result chooses between
            // Show and ShowDialog in the model-based methods and is passed to the dialog
            // constructors.
            bool isModal = false;
            switch (dialogType)
            {
                case DialogType.Yes_Modal:
                case DialogType.YesNo_Modal:
                case DialogType.Close_Modal:
                case DialogType.Cancel_Progress:
                    {
                        isModal = true;
                        break;
                    }
                default:
                    {
                        isModal = false;
                        break;
                    }
            }

            return isModal;
        }

        #endregion
        #endregion
    }
}
