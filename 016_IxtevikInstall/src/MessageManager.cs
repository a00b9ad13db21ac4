/*
 * Connects the installer logic to its user interface through three events: progress status, errors
 * and yes/no confirmation. The message texts the installer shows are kept here as static strings.
 * NotitfyStatus and NotifyError raise their event only when a handler is attached, and they ignore
 * its return value. Confirm turns the handler's DialogResult into a bool.
 */
using System.Windows.Forms;

namespace Ixtevik.Install
{
	/// <summary>
	/// インストールの進捗、エラー、確認を処理するデリゲートを管理する。
	/// </summary>
	internal class MessageManager
	{
		/// <summary>
		/// StatusNotifiedイベントで呼び出すメソッドを定義するデリゲート。
		/// </summary>
		/// <param name="message">通知するメッセージ。</param>
		/// <returns>
		/// デリゲート毎に定義。<br/>
		/// TRUEは正常終了、FALSEはエラー終了。
		/// </returns>
		public delegate bool StatusNotifiedDelegate(string message);
		/// <summary>
		/// ConfirmRequiredイベントで呼び出すメソッドを定義するデリゲート。
		/// </summary>
		/// <param name="message">通知するメッセージ。</param>
		/// <returns>
		/// デリゲート毎に定義。
		/// </returns>
		public delegate DialogResult ConfirmRequiredDelegate(string message);
		/// <summary>
		/// ErrorNotifiedイベントで呼び出すメソッドを定義するデリゲート。
		/// </summary>
		/// <param name="message">通知するメッセージ。</param>
		/// <returns>
		/// デリゲート毎に定義。
		/// </returns>
		public delegate DialogResult ErrorNotifiedDelegate(string message);

		public static readonly string STARTUP_MESSAGE = "インストール中です・・・";		//インストールの開始メッセージ
		/// <summary>
		/// Static initializers run in textual order, so STARTUP_MESSAGE must stay above the two
		/// fields built from it; otherwise they would concatenate null and lose the suffix.
		/// </summary>
		public static readonly string STARTUP_MESSAGE_FOR_APP = "アプリケーションを" + STARTUP_MESSAGE;		//インストールの開始メッセージ
		public static readonly string STARTUP_MESSAGE_FOR_DRIVER = "ドライバーを" + STARTUP_MESSAGE;		//インストールの開始メッセージ
		public static readonly string FINISH_MESSAGE = "インストールが完了しました。";		//インストールの完了メッセージ
		public static readonly string ERROR_MESSAGE = "インストールに失敗しました。";		//インストールの失敗メッセージ
		public static readonly string ALREADY_EXIST_MESSAGE = "最新バージョンがすでにインストールされています。\nインストールを中止します。";		//インストールしているバージョンが最新バージョンだった場合のメッセージ
		public static readonly string OTHER_EXIST_MESSAGE = "競合するバージョンがインストールされています。";	// 他のバージョンがインストールされていた場合のメッセージ
		public static readonly string UPDATE_OKCANCEL_MESSAGE = "古いバージョンがインストールされています。\nアップデートを行いますか?";		//古いバージョンがインストールされている場合のメッセージ
		/// <summary>
		/// These three OS messages share the same text, so whichever one a caller picks shows the
		/// user the same wording.
		/// </summary>
		public static readonly string UNSUPPORTED_OS_MESSAGE_NOXP = "インストールを実行できません。\nこのOSには対応していません。";						//インストールしているOSがXP以外の場合のメッセージ
		public static readonly string UNSUPPORTED_OS_MESSAGE_NOXP_NOVISTA = "インストールを実行できません。\nこのOSには対応していません。";		//インストールしているOSがXP、Vista以外の場合のメッセージ
		public static readonly string UNSUPPORTED_OS_MESSAGE_NOXP_NOVISTA_NOSEVEN = "インストールを実行できません。\nこのOSには対応していません。";		//インストールしているOSがXP、Vista、win7以外の場合のメッセージ
		public static readonly string NOT_EXIST_BOARD_MESSAGE = "インストールが実行できません。\nキャプチャーボードが見つかりません。";			// 搭載しているボードがなかった場合のメッセージ
		public static readonly string ALL_ABORT_MESSAGE = "インストールが失敗、または中止されました。";
		public static readonly string ALL_FINISH_MESSAGE = "すべてのインストールが完了しました。";
		public static readonly string REBOOT_OKCANCEL_MESSAGE = "OSの再起動が必要です。再起動を行いますか?";						//インストールしたらOSの再起動が必要となる場合のメッセージ
		public static readonly string CANNOT_FINISH_APPLICATION = "アプリケーションが終了できませんでした。";

		/// <summary>
		/// インストールの進捗通知時に発生させるイベント。
		/// </summary>
		public event StatusNotifiedDelegate StatusNotified;
		/// <summary>
		/// ユーザーへの確認を促すときに発生させるイベント。
		/// </summary>
		public event ConfirmRequiredDelegate ConfirmRequired;
		/// <summary>
		/// エラーが起きたときに発生させるイベント。
		/// </summary>
		public event ErrorNotifiedDelegate ErrorNotified;

		/// <summary>
		/// StatusNotifedイベントを発生させる。
		/// </summary>
		/// <param name="message">通知するメッセージ。</param>
		public void NotitfyStatus(string message)
		{
			// Handlers run on the calling thread; during Install that is the thread-pool thread
			// running DoInstall, not the thread that runs the form.
			if (this.StatusNotified != null)
			{
				this.StatusNotified(message);
			}
		}

		/// <summary>
		/// ErrorNotifiedイベントを発生させる。
		/// </summary>
		/// <param name="message">通知するメッセージ。</param>
		public void NotifyError(string message)
		{
			if (this.ErrorNotified != null)
			{
				this.ErrorNotified(message);
			}
		}

		/// <summary>
		/// ConfirmRequeiredイベントを発生させる。
		/// </summary>
		/// <param name="message">確認するメッセージ。</param>
		/// <returns>同意する場合、TRUE。</returns>
		public bool Confirm(string message)
		{
			DialogResult result = DialogResult.Cancel;
			if (this.ConfirmRequired != null)
			{
				// When several handlers are attached, only the last one's DialogResult is kept, as
				// with any multicast delegate.
				result = this.ConfirmRequired(message);
				// Only OK counts as consent. Yes, No, Cancel or any other result, and having no
				// handler at all, all give false.
				if (result == DialogResult.OK)
				{
					return true;
				}
			}
			return false;
		}
	}
}
