/*
 * Follows one content ID's analysis run through the app-wide EventDispatcher events and keeps the
 * content's extraction state, away mode and progress dialog in step with it. The constructor
 * subscribes the handlers. StartExtract marks the content as Extracting, records its extract mode
 * and, when a dialog was requested, opens a cancellable progress dialog whose abort goes to
 * MainWindowViewModel.AbortAutoChapter. ExtractProgress pushes values into that dialog.
 * ExtractComplete maps the error code to a final state, closes the dialogs, unsubscribes, removes
 * this instance from ExtractViewModelList, can delete the recording, and rebuilds intervals after
 * a successful EM_ALL run. Work on the model is done under the MainWindowViewModel.s_syncModel
 * lock.
 */
using System;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
//******************************************************
//	Descriptions :	解析プログレス
//
//
//******************************************************

	/// <summary>
	/// 解析プログレスクラス
	/// </summary>
	public class  ExtractProgressViewModel : ViewModelBase
	{
//-----------------------------------------------
// members
//-----------------------------------------------
		/// <summary>
		/// ダイアログ表示フラグ
		/// </summary>
		private	bool		m_isShowDialog;

		/// <summary>
		/// プログレスダイアログViewModel
		/// </summary>
		private	DialogViewModel		m_progressDialogViewModel;

		/// <summary>
		/// コンテンツID
		/// </summary>
		private	uint		m_contentId = 0xFFFFFFFF;

		/// <summary>
		/// 解析モード
		/// </summary>
		private	ExtractMode		m_extractMode;

		/// <summary>
		/// MainWindowViewModel
		/// </summary>
		private	MainWindowViewModel		m_mainWindowViewModel;
		
		/// <summary>
		/// 解析完了後に録画コンテンツを削除するフラグ
		/// </summary>
		private	bool		m_isDeleteRecordContentAtExtractComplete;

//-----------------------------------------------
// constructor
//-----------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="contentId">コンテンツID</param>
		/// <param name="isShowDialog">プログレスダイアログを表示するかどうか</param>
		/// <param name="mainWindowViewModel">MainWindowViewModel</param>
		public	ExtractProgressViewModel(uint contentId, bool isShowDialog, MainWindowViewModel mainWindowViewModel)
		{
			// Every handler compares args[0] with this ID, so several instances can listen to the
			// same static events and each reacts only to its own content.
			m_contentId = contentId;
			m_isShowDialog = isShowDialog;
			m_mainWindowViewModel = mainWindowViewModel;

			// The dialog is created later, in StartExtract, and only when isShowDialog is true;
			// while it is null the progress and complete handlers skip all dialog work.
			m_progressDialogViewModel = null;

			// Handlers are attached only here, so the instance must exist before StartExtract is
			// raised for its content, or that event is not seen; ExtractComplete detaches them
			// again.
			RegistAppEvent();
		}

//-----------------------------------------------
// attributes
//-----------------------------------------------
		/// <summary>
		/// 解析完了後に録画コンテンツを削除するかどうかを設定する
		/// </summary>
		internal bool IsDeleteRecordContentAtExtractComplete
		{
			// Write-only flag, set under the same lock that ExtractComplete holds when it reads
			// and resets it; if it is set before completion, completion deletes the recording
			// once.
			set
			{
				lock (MainWindowViewModel.s_syncModel)
				{
					m_isDeleteRecordContentAtExtractComplete = value;
				}
			}
		}
//-----------------------------------------------
// methods
//-----------------------------------------------
		/// <summary>
		/// アプリケーションイベントへ登録する
		/// </summary>
		private	void RegistAppEvent()
		{
			EventDispatcher.StartExtract		+= new EventDispatcherHandler(EventDispatcher_StartExtract);
			// m_isShowDialog is assigned only in the constructor, so the guarded subscribe here
			// and the guarded unsubscribe in UnregistAppEvent always match.
			if (m_isShowDialog == true)
			{
				EventDispatcher.ExtractProgress	+= new EventDispatcherHandler(EventDispatcher_ExtractProgress);
			}
			EventDispatcher.ExtractComplete		+= new EventDispatcherHandler(EventDispatcher_ExtractComplete);
		}

		/// <summary>
		/// アプリケーションイベントから解除する
		/// </summary>
		private	void UnregistAppEvent()
		{
			// Removing with a fresh delegate instance works because delegates compare equal by
			// target and method.
			EventDispatcher.StartExtract		-= new EventDispatcherHandler(EventDispatcher_StartExtract);
			if (m_isShowDialog == true)
			{
				EventDispatcher.ExtractProgress	-= new EventDispatcherHandler(EventDispatcher_ExtractProgress);
			}
			EventDispatcher.ExtractComplete		-= new EventDispatcherHandler(EventDispatcher_ExtractComplete);
		}

		/// <summary>
		/// 解析開始イベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="args">コンテンツID</param>
		private	void EventDispatcher_StartExtract(object sender, ReadOnlyCollection<object> args)
		{
			AppTrace.Debug("Enter EventDispatcher_StartExtract(ExtractProgressViewModel)", "[VM:Event]");

			// The cast requires args[0] to be a boxed uint; any other type throws
			// InvalidCastException instead of taking the mismatch branch.
			if ((uint)args[0] != m_contentId)
			{
				AppTrace.Error("EventDispatcher_StartExtract: args[0] is invalid", "[VM:Event]");
				return;
			}

			// Away mode is entered before the SDK check, and CancelAwayMode in ExtractComplete is
			// its counterpart.
			m_mainWindowViewModel.SetAwayMode();
			
			// The state write and the mode read happen together under the lock; m_extractMode
			// later decides whether ExtractComplete rebuilds the interval list and refreshes the
			// contents row.
			lock (MainWindowViewModel.s_syncModel)
			{
				if (LayerManager.GetInstance().IsSdkInitialized == false)
				{
					AppTrace.Error("EventDispatcher_StartExtract: SDK isn't initialized", "[VM:Event]");
					return;
				}

				// 解析中状態にする
				LayerManager.GetInstance().IContent.SetAppExtractionState(m_contentId, AppExtractionState.Extracting);
				// 解析モードを取得する
				LayerManager.GetInstance().IExtract.GetExtractMode(m_contentId, out m_extractMode);
			}

			if (m_isShowDialog == false)
			{
				// プログレスダイアログを表示しない場合は処理を終了する
				AppTrace.Debug("Exit EventDispatcher_StartExtract(ExtractProgressViewModel)", "[VM:Event]");
				return;
			}

			// If CreateDialog returns null, the field stays null and later progress and completion
			// handling simply skips the dialog.
			m_progressDialogViewModel = m_mainWindowViewModel.CreateDialog(MessageID.MSG16_03, DialogType.Cancel_Progress, null);
			if (m_progressDialogViewModel == null)
			{
				AppTrace.Error("EventDispatcher_StartExtract: ProgressDialog is null", "[VM:Event]");
				return;
			}
			// 中止処理のデリゲートを設定する
			m_progressDialogViewModel.AbortProgressDelegateProperty = m_mainWindowViewModel.AbortAutoChapter;
			// ダイアログを表示する
			m_progressDialogViewModel.ShowMessageAsync(null);

			AppTrace.Debug("Exit EventDispatcher_StartExtract(ExtractProgressViewModel)", "[VM:Event]");
		}

		/// <summary>
		/// 解析進捗通知イベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="args">進捗値</param>
		private	void EventDispatcher_ExtractProgress(object sender, ReadOnlyCollection<object> args)
		{
			AppTrace.Debug("Enter EventDispatcher_ExtractProgress(ExtractProgressViewModel)", "[VM:Event]");

			if ((uint)args[0] != m_contentId)
			{
				AppTrace.Error("EventDispatcher_ExtractProgress: args[0] is invalid", "[VM:Event]");
				return;
			}

			// The value must be a boxed int: for example {contentId, 42} sets Progress to 42, but
			// {contentId, 42u} is rejected because a boxed uint is not int.
			if ((args.Count < 2) || !(args[1] is int))
			{
				// 進捗値が指定されていない、または型が違う場合は処理を終了する
				AppTrace.Error("EventDispatcher_ExtractProgress: args[1] is not int", "[VM:Event]");
				return;
			}

			// Progress that arrives before the dialog exists, or after dialog creation failed, is
			// dropped.
			if (m_progressDialogViewModel != null)
			{
				m_progressDialogViewModel.Progress = (int)args[1];
			}

			AppTrace.Debug("Exit EventDispatcher_ExtractProgress(ExtractProgressViewModel)", "[VM:Event]");
		}

		/// <summary>
		/// 解析完了イベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="args">結果</param>
		private	void EventDispatcher_ExtractComplete(object sender, ReadOnlyCollection<object> args)
		{
			// The trace comes after this filter, so completions for other content produce no log
			// here.
			if ((uint)args[0] != m_contentId)
			{
				// 自身のプログレスが解析完了したイベントでない場合は処理を終了する
				return;
			}

			AppTrace.Debug("Enter EventDispatcher_ExtractComplete(ExtractProgressViewModel)", "[VM:Event]");

			m_mainWindowViewModel.CancelAwayMode();

			// Values outside the switch cases map to AppExtractionState.Unknown.
			ExtractErrorCode	result = (ExtractErrorCode)args[1];
			AppTrace.Debug("ExtractComplete: ErrorCode = " + (int)result, "[VM:Event]");

			AppExtractionState	state;
			// For example, Success gives Extracted, BlockedContent gives CanNotExtract, and Abort,
			// StorageFull and MainStreamDeleted all give ExtractFailed.
			switch (result)
			{
			case ExtractErrorCode.Abort:
				state = AppExtractionState.ExtractFailed;
				break;

			case ExtractErrorCode.StorageFull:
			case ExtractErrorCode.MainStreamDeleted:
				state = AppExtractionState.ExtractFailed;
				break;

			case ExtractErrorCode.Success:
				state = AppExtractionState.Extracted;
				break;

			case ExtractErrorCode.BlockedContent:
				state = AppExtractionState.CanNotExtract;
				break;

			default:
				state = AppExtractionState.Unknown;
				break;
			}

			// The progress dialog is closed through its CloseCommand, then any open MSG16_04
			// dialog is closed; the reference is cleared whether or not it was showing.
			if (m_progressDialogViewModel != null)
			{
				// プログレスダイアログが表示済みの場合は閉じる
				if (m_progressDialogViewModel.IsShowDialog == true)
				{
					if (m_progressDialogViewModel.CloseCommand != null) m_progressDialogViewModel.CloseCommand.Execute(null);
					// 中止確認ダイアログがいたら閉じる
					if (m_mainWindowViewModel.CheckSameDialogCreated(MessageID.MSG16_04))
					{
						DialogViewModel abortRequestDialogViewModel = m_mainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG16_04);
						if (abortRequestDialogViewModel != null) abortRequestDialogViewModel.CloseDialog();
					}
				}

				m_progressDialogViewModel = null;
			}

			// After this, no further events reach this instance.
			UnregistAppEvent();

			lock (MainWindowViewModel.s_syncModel)
			{
				// The final state is written only when the SDK is initialized, but list removal
				// and deletion below still run.
				if (LayerManager.GetInstance().IsSdkInitialized == true)
				{
					LayerManager.GetInstance().IContent.SetAppExtractionState(m_contentId, state);
				}

				// 解析ListのDictionaryから自身のViewModelを削除する
				if (m_mainWindowViewModel.ExtractViewModelList.ContainsKey(m_contentId) == true)
				{	// リストから削除する
					// This removes the main window's entry for this instance, so a new run for the
					// same content can register its own view model.
					m_mainWindowViewModel.ExtractViewModelList.Remove(m_contentId);
				}

				// 解析終了後に録画コンテンツを削除する場合は削除する
				if (m_isDeleteRecordContentAtExtractComplete == true)
				{
					AppTrace.Debug("EventDispatcher_ExtractComplete: 録画コンテンツを削除する: contentId=" + m_contentId, "[VM:Event]");
					// A failed deletion is only traced, and the flag is reset either way, so the
					// deletion is attempted at most once.
					int errDeleteRecordContent = m_mainWindowViewModel.SubWindowViewModel.ContentsListViewModel.DeleteRecordContent(m_contentId, false);
					if (PixResult.IsSuccess(errDeleteRecordContent) == false)
					{
						AppTrace.Debug("EventDispatcher_ExtractComplete: errDeleteRecordContent=" + errDeleteRecordContent, "[VM:Event]");
					}
					// フラグを初期化する
					m_isDeleteRecordContentAtExtractComplete = false;
				}
			}

			// NULL解析でエラーなしの場合はインターバルは作成されているので取得する
			if ((m_extractMode == ExtractMode.EM_ALL) &&
			    (result == ExtractErrorCode.Success))
			{
				// The editor's automatic-chapters run (EM_ALL) that ended without error has
				// produced the intervals, so the list is rebuilt from them; other modes or results
				// leave the tab unchanged.
				IntervalsListViewModel intervalsListViewModel;
				// DetectCMInterval returns a new list, which replaces the tab's current one.
				m_mainWindowViewModel.DetectCMInterval(out intervalsListViewModel);
				m_mainWindowViewModel.TabViewModel.IntervalsListViewModel = intervalsListViewModel;
			}

			if (result == ExtractErrorCode.BlockedContent)
			{
				// 記録が途中で終了されているためNULL解析以外ができない場合の処理。
				// ダイアログを表示する。
				DialogViewModel unrecoverableAlertDialogViewModel = m_mainWindowViewModel.CreateDialog(MessageID.MSG16_11, DialogType.Close, null);
				// If the alert dialog cannot be created, the BlockedContent case ends without any
				// message.
				if (unrecoverableAlertDialogViewModel != null)
				{
					// 5秒後に表示を自動で消すタイマーを設定しています
					unrecoverableAlertDialogViewModel.SetTimer(TimeSpan.FromSeconds(5));
					unrecoverableAlertDialogViewModel.ShowMessageSync();
				}
			}

			// This uses the same condition as the interval rebuild above, so the contents row is
			// refreshed only after the new intervals are in place.
			if (m_extractMode == ExtractMode.EM_ALL &&
			    result == ExtractErrorCode.Success)
			{
				// 解析終了後に更新をかける
				m_mainWindowViewModel.SubWindowViewModel.ContentsListViewModel.UpdateExtractionState(m_contentId);
			}

			AppTrace.Debug("Exit EventDispatcher_ExtractComplete(ExtractProgressViewModel)", "[VM:Event]");
		}
	}
}
