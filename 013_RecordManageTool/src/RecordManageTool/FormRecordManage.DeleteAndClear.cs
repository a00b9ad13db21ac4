/*
 * Handles the destructive operations of the record management form: deleting all recorded
 * contents, clearing the bad group table of devices on a worker thread, finishing a background
 * content move, and restoring while the linked service's SDK is paused. Both button handlers first
 * refuse to act while runningContentMoveTool_ is set. Most paths end the tool with
 * Application.Exit, some after starting the launcher with Preview. The delete path keeps the form
 * open only when DeleteAllContents reports keepAlive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Model.Utility;

namespace RecordManageTool
{
    public partial class FormRecordManage
    {
        /// <summary>
        /// Declared unsafe because keepAlive is passed to DeleteAllContents by address, which lets
        /// that call report that the tool should stay open after a failure.
        /// </summary>
        private unsafe void buttonDeleteRec_Click(object sender, EventArgs e)
        {
            if (this.runningContentMoveTool_ != null)
            {
                return;
            }

            if (MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.REC_INFO_DEL_START_CONFIRM), "", MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
                return;
            }

            this.InitProgressBar(100);
            this.Enabled = false;
            // 再描画しなければ，セットさせたプログレスバーが表示されない
            Application.DoEvents();

            bool keepAlive = false;
            // On success the end message is shown, the launcher is started with Preview and the
            // tool exits; the launch result is not checked.
            if (this.DeleteAllContents(0, 100, &keepAlive))
            {
                MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.TOOL_END_MSG));

                // ツール起動
                bool succeeded;
                ProcessUtility.Run(LAUNCHER_FILE_NAME + ".exe", "Preview", false, out succeeded);
                Application.Exit();
                return;
            }

            if (keepAlive)
            {
                // ワイヤレスTVユニットとの通信が切れた: もう一度削除できるようにツールを残す
                this.SetProgressValue(0, true);
                this.Enabled = true;
                return;
            }

            // Any other failure exits without a further message from this handler.
            Application.Exit();
        }

        private void buttonClearBadTable_Click(object sender, EventArgs e)
        {
            // Does nothing while a move runs or when no device needs initialising.
            if ((this.runningContentMoveTool_ != null) || (this.bgtList_ == null) || (this.bgtList_.Count == 0))
            {
                return;
            }

            // 初期化するデバイスの一覧(UniqueIdの先頭8文字がデバイスの型を表す)
            StringBuilder builder = new StringBuilder(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.TOOL_CLEAR_BADTABLE_CONFIRM_MSG));
            builder.AppendLine();
            foreach (DeviceInfo info in this.bgtList_.Values)
            {
                // A null UniqueId is treated as empty. The first 8 characters look up a display
                // name in deviceAlphaDic_. An id shorter than 8 characters, or one with no entry,
                // is shown as it is, so "ABC" appears as ・ABC.
                string uniqueId = info.UniqueId ?? string.Empty;
                string name;
                if ((uniqueId.Length < 8) || (this.deviceAlphaDic_.TryGetValue(uniqueId.Substring(0, 8), out name) == false))
                {
                    name = uniqueId;
                }
                builder.AppendLine();
                builder.Append("・");
                builder.Append(name);
            }

            if (MessageBox.Show(builder.ToString(), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
            {
                return;
            }

            // Runs only after the user confirms the warning that lists every device to be
            // initialised.
            this.ClearBadTable(this.bgtList_);
        }

        /// <summary>
        /// 録画番組の移動が終わった(完了、中止、失敗)
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Re-posts the same sender and arguments to the UI thread and returns, so the rest
                // of the method always runs on the form's thread.
                this.BeginInvoke(new RunWorkerCompletedEventHandler(this.BackgroundWorker_RunWorkerCompleted), sender, e);
                return;
            }

            ContentMoveTool tool = this.runningContentMoveTool_;
            bool closePending = (tool != null) && tool.ClosePending;
            // Success needs a run that was not cancelled, has no error, and has a Result that is a
            // boxed int equal to 0. Any other Result, including null or a non-int, counts as
            // failure.
            bool succeeded = (e.Cancelled == false) && (e.Error == null) && (e.Result is int) && ((int)e.Result == 0);

            // 終了要求(シャットダウン等)で中止した場合はメッセージを出さない
            if (closePending == false)
            {
                if (e.Cancelled)
                {
                    MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.TOOL_MOVE_CANCELED_MSG));
                }
                else if (succeeded)
                {
                    this.SetProgressValue(this.progressBar1.Maximum, true);
                    MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.TOOL_END_MSG));
                }
                else
                {
                    if (e.Error != null)
                    {
                        Debug.WriteLine(e.Error.ToString());
                    }
                    MessageBox.Show(GetAppDefinedMessage(APPLICATION_DEFINED_MESSAGE.TOOL_MOVE_CANCEL_FAILED_MSG));
                }
            }

            if (tool != null)
            {
                // The tool is uninitialised and the field cleared whether the move succeeded,
                // failed or was cancelled.
                tool.Uninitialize(true);
            }
            this.runningContentMoveTool_ = null;

            // The launcher starts only after a successful move that was not ended by a close
            // request.
            if (succeeded && (closePending == false))
            {
                // ツール起動
                bool started;
                ProcessUtility.Run(LAUNCHER_FILE_NAME + ".exe", "Preview", false, out started);
            }

            // 移動中に無効にしたボタンは戻さず、ツールを終了する
            Application.Exit();
        }

        /// <summary>
        /// 連携サービスが起動している場合の復元: サービスのSDKを止めている間に復元する
        /// </summary>
        private void RestoreProc(object sender, out DateTime latestTime)
        {
            latestTime = default(DateTime);

            // The SDK is paused first. The finally block reactivates it on every path, including
            // the early return taken when it does not stop.
            this.ChangeServiceSDKStatus(false);
            try
            {
                // サービスのSDKが止まるまで待つ(最大120秒)
                for (int i = SDK_INIT_TIMEOUT; (i > 0) && this.IsServiceSDKActive(); --i)
                {
                    Thread.Sleep(1000);
                }

                // Polling runs once a second for at most SDK_INIT_TIMEOUT tries. If the SDK is
                // still active, no restore is tried and result_ records RESTORE_ERROR_OTHER.
                if (this.IsServiceSDKActive())
                {
                    this.result_ = (uint)RESTORE_ERROR_OTHER;
                    return;
                }

                RestoreTool tool = new RestoreTool();
                this.result_ = (uint)tool.ExtractTarArchive(out latestTime);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                this.result_ = (uint)RESTORE_ERROR_OTHER;
            }
            finally
            {
                this.ChangeServiceSDKStatus(true);
            }
        }

        /// <summary>
        /// デバイス初期化(BGTクリア)タスク
        /// </summary>
        private void ClearBadTableThreadProc(object state)
        {
            ClearBadTableTaskInfo taskInfo = (ClearBadTableTaskInfo)state;
            try
            {
                // Each device id is cleared in turn. A failing device sets Failed but does not
                // stop the loop, so the remaining devices are still tried.
                LayerManager layerManager = LayerManager.GetInstance();
                foreach (uint deviceId in taskInfo.BgtList.Keys)
                {
                    int result = layerManager.ClearBadGroupTable(deviceId);
                    if (PixResult.IsSuccess(result) == false)
                    {
                        Debug.WriteLine("ClearBadGroupTable(" + deviceId + ") = " + result);
                        taskInfo.Failed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                taskInfo.Failed = true;
            }
            finally
            {
                // Signalled in finally so the waiting side is released even when an exception ends
                // the loop early.
                taskInfo.CompleteEvent.Set();
            }
        }
    }
}
