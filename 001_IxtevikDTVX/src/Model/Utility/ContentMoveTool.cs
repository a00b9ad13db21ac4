/*
 * Moves recorded content from one recording partition to another. Initialize starts or activates
 * the SDK and waits for it to be ready, and GetRecordPartitionList offers destination and source
 * candidates. StartMoveContent then runs MoveContent on a BackgroundWorker, which copies every
 * file in the source folder, deletes each source file after its copy completes, and finally points
 * the SDK records on the source partition at the destination. Progress and completion reach the
 * caller through the worker's events, and AbortMoveContent requests cancellation. Uninitialize
 * releases the worker and can shut the SDK down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model.Utility
{
    /// <summary>
    /// 録画番組の移動の経過
    /// </summary>
    public class ContentMoveProgressData
    {
        public ContentMoveProgressData(int numberTransferred, int numberOfFiles)
        {
            this.NumberTransferred = numberTransferred;
            this.NumberOfFiles = numberOfFiles;
        }

        /// <summary>
        /// 移動を終えたファイル数
        /// </summary>
        public int NumberTransferred { get; private set; }

        /// <summary>
        /// 移動するファイル数
        /// </summary>
        public int NumberOfFiles { get; private set; }
    }

    /// <summary>
    /// 録画番組の保存先パーティションにある録画番組データ(そのフォルダのファイル)を別のパーティションへ移動する
    /// </summary>
    public class ContentMoveTool
    {
        /// <summary>
        /// SDKの初期化を待つ秒数
        /// </summary>
        private const int SDK_INIT_TIMEOUT = 120;

        /// <summary>
        /// ファイルのコピー単位
        /// </summary>
        private const int COPY_BUFFER_SIZE = 1024 * 1024;

        /// <summary>
        /// Non-null from StartMoveContent until Uninitialize, which also blocks a second start in
        /// that time.
        /// </summary>
        private BackgroundWorker worker_;

        /// <summary>
        /// 移動の終了を待ってツールを閉じる(シャットダウン等で閉じられた)
        /// </summary>
        public bool ClosePending { get; set; }

        /// <summary>
        /// 移動の中止が要求されている
        /// </summary>
        public bool CancellationPending
        {
            get { return (this.worker_ != null) && this.worker_.CancellationPending; }
        }

        /// <summary>
        /// パーティション一覧を得るためにSDKを起動する(起動済みならそのまま)
        /// </summary>
        /// <returns>SDKの初期化が完了した場合0</returns>
        public int Initialize()
        {
            LayerManager layerManager = LayerManager.GetInstance();
            // If the layer manager already exists it is only activated; otherwise it is fully
            // initialized for the tool.
            if (layerManager.IsSdkInitialized == false)
            {
                if (layerManager.IsLayerManagerInitialized)
                {
                    layerManager.ActivateForRecordMangerTool();
                }
                else
                {
                    layerManager.InitializeForRecordMangerTool();
                }

                // Polls once a second for up to SDK_INIT_TIMEOUT tries, so it gives up after about
                // two minutes.
                for (int i = SDK_INIT_TIMEOUT; (i > 0) && (layerManager.IsSdkInitialized == false); --i)
                {
                    Thread.Sleep(1000);
                }
            }

            // Checked again because the loop can end on timeout as well as on success.
            if (layerManager.IsSdkInitialized == false)
            {
                AppTrace.Error("ContentMoveTool.Initialize: SDK初期化タイムアウト", "[M:ContentMove]");
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 後処理
        /// </summary>
        /// <param name="disposeSdk">SDKも終了する場合true(移動を終えてツールを終える)</param>
        public void Uninitialize(bool disposeSdk)
        {
            // Disposing the worker does not stop it; callers cancel first or wait for completion.
            if (this.worker_ != null)
            {
                this.worker_.Dispose();
                this.worker_ = null;
            }

            if (disposeSdk)
            {
                LayerManager.GetInstance().Dispose();
            }
        }

        /// <summary>
        /// 移動先と移動元の候補
        /// </summary>
        /// <param name="dstPartitionInfoList">録画用パーティション(移動先)</param>
        /// <param name="srcPartitionInfoList">録画番組がある録画用パーティション(移動元)</param>
        /// <returns>取得できた場合0</returns>
        public int GetRecordPartitionList(out List<PartitionInfo> dstPartitionInfoList, out List<PartitionInfo> srcPartitionInfoList)
        {
            // Both lists are created first, so a failure still returns empty lists rather than
            // null.
            dstPartitionInfoList = new List<PartitionInfo>();
            srcPartitionInfoList = new List<PartitionInfo>();

            // SDKが起動していない(Initializeが失敗した)場合は一覧を得られない
            LayerManager layerManager = LayerManager.GetInstance();
            if ((layerManager.IAppSetting == null) || (layerManager.IContent == null))
            {
                return 1;
            }

            List<PartitionInfo> partitions = layerManager.IAppSetting.PartitionList;
            List<RecordInfo> records;
            if ((partitions == null) || (GetRecords(out records) == false))
            {
                return 1;
            }

            // Every partition is a destination candidate, including the one chosen as the source;
            // a partition is a source only if some record's metadata names it.
            foreach (PartitionInfo partition in partitions)
            {
                dstPartitionInfoList.Add(partition);
                if (records.Exists(r => r.Metadata.PartitionId == partition.PartitionId))
                {
                    srcPartitionInfoList.Add(partition);
                }
            }
            return 0;
        }

        /// <summary>
        /// 移動を開始する(別スレッドで行い、経過と終了をイベントで知らせる)
        /// </summary>
        /// <returns>開始した場合0</returns>
        public int StartMoveContent(PartitionInfo srcPartitionInfo, PartitionInfo dstPartitionInfo, ProgressChangedEventHandler progressChanged, RunWorkerCompletedEventHandler runWorkerCompleted)
        {
            // Refuses to start while a worker exists, or when either partition or its folder is
            // missing.
            if ((this.worker_ != null) || (srcPartitionInfo == null) || (dstPartitionInfo == null) ||
                (Directory.Exists(srcPartitionInfo.Path) == false) || (Directory.Exists(dstPartitionInfo.Path) == false))
            {
                return 1;
            }

            this.worker_ = new BackgroundWorker();
            this.worker_.WorkerReportsProgress = true;
            this.worker_.WorkerSupportsCancellation = true;
            // Runs on a worker thread; MoveContent's return value becomes Result in the completion
            // event, and an exception thrown there reaches that event as Error.
            this.worker_.DoWork += (sender, e) => e.Result = this.MoveContent((BackgroundWorker)sender, e, srcPartitionInfo, dstPartitionInfo);
            if (progressChanged != null)
            {
                this.worker_.ProgressChanged += progressChanged;
            }
            if (runWorkerCompleted != null)
            {
                this.worker_.RunWorkerCompleted += runWorkerCompleted;
            }
            this.worker_.RunWorkerAsync();
            return 0;
        }

        /// <summary>
        /// 移動の中止を要求する(コピー中のファイルは移動元に残る)
        /// </summary>
        public void AbortMoveContent()
        {
            if (this.worker_ != null)
            {
                // Cancellation is cooperative: MoveContent notices it before each file and after
                // each chunk it reads.
                this.worker_.CancelAsync();
            }
        }

        /// <summary>
        /// SDKに登録された録画番組の一覧
        /// </summary>
        private static bool GetRecords(out List<RecordInfo> records)
        {
            int result = LayerManager.GetInstance().IContent.GetRecordInfoList(null, null, out records);
            if ((PixResult.IsSuccess(result) == false) || (records == null))
            {
                AppTrace.Error("ContentMoveTool: GetRecordInfoList = " + result, "[M:ContentMove]");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 移動元の録画番組データ(パーティションのフォルダにあるファイル)を1つずつ移動先へコピーして移動元から消し、
        /// 最後に移動元にあった録画番組の保存先をSDKで移動先に変える
        /// </summary>
        /// <returns>すべて移動できた場合0</returns>
        private int MoveContent(BackgroundWorker worker, DoWorkEventArgs e, PartitionInfo srcPartition, PartitionInfo dstPartition)
        {
            List<RecordInfo> records;
            if (GetRecords(out records) == false)
            {
                return 1;
            }

            // Only files directly in the folder are moved; subfolders are not visited.
            string[] files = Directory.GetFiles(srcPartition.Path);
            long totalBytes = 0;
            foreach (string file in files)
            {
                totalBytes += new FileInfo(file).Length;
            }

            long movedBytes = 0;
            byte[] buffer = new byte[COPY_BUFFER_SIZE];
            // The first report gives 0 percent and zero files transferred, before any data is
            // copied.
            worker.ReportProgress(0, new ContentMoveProgressData(0, files.Length));

            for (int i = 0; i < files.Length; i++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    // Canceling between files leaves the files already moved at the destination,
                    // and the SDK locations are not updated.
                    return 1;
                }

                string dstFile = Path.Combine(dstPartition.Path, Path.GetFileName(files[i]));
                bool created = false, copied = false;
                try
                {
                    using (FileStream src = new FileStream(files[i], FileMode.Open, FileAccess.Read))
                    using (FileStream dst = new FileStream(dstFile, FileMode.CreateNew, FileAccess.Write))
                    {
                        // Set only after both streams opened, so the cleanup below deletes only a
                        // file this run created.
                        created = true;
                        int read;
                        while ((read = src.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (worker.CancellationPending)
                            {
                                e.Cancel = true;
                                // Returning here disposes both streams and then lets the finally
                                // block remove the partial destination file, so the source copy
                                // stays intact.
                                return 1;
                            }
                            dst.Write(buffer, 0, read);
                            movedBytes += read;
                            // For example, 3 GB moved of 4 GB is 75 percent, while the file count
                            // still shows i, the number of files already finished.
                            worker.ReportProgress(GetPercentage(movedBytes, totalBytes), new ContentMoveProgressData(i, files.Length));
                        }
                    }
                    copied = true;
                }
                finally
                {
                    // この移動で途中まで書いたファイルだけ移動先から消す(移動元に残る)
                    if (created && (copied == false))
                    {
                        // Removes a partly written file whether the copy was canceled or threw.
                        File.Delete(dstFile);
                    }
                }

                // The source is deleted only after a complete copy.
                File.Delete(files[i]);
                worker.ReportProgress(GetPercentage(movedBytes, totalBytes), new ContentMoveProgressData(i + 1, files.Length));
            }

            // SDKの保存先を移動先に変える
            foreach (RecordInfo record in records)
            {
                if (record.Metadata.PartitionId == srcPartition.PartitionId)
                {
                    int result = LayerManager.GetInstance().IContent.MoveContentLocation(record.ContentId, dstPartition.PartitionId);
                    if (PixResult.IsSuccess(result) == false)
                    {
                        AppTrace.Error("MoveContent: MoveContentLocation(" + record.ContentId + ") = " + result, "[M:ContentMove]");
                        // Stops at the first failure, and records already relocated keep their new
                        // partition.
                        return 1;
                    }
                }
            }
            return 0;
        }

        private static int GetPercentage(long value, long total)
        {
            // Multiplies in long before dividing; a total of zero bytes, for example an empty
            // folder, reports 100.
            return (total > 0) ? (int)(value * 100 / total) : 100;
        }

        #region ファイルのコピー(kernel32 CopyFileEx)

        /// <summary>
        /// CopyFileEx の経過通知の理由
        /// </summary>
        public enum CopyProgressCallbackReason : uint
        {
            /// <summary>
            /// Values passed to CopyProgressRoutine as dwCallbackReason.
            /// </summary>
            CallbackChunkFinished = 0x00000000,
            CallbackStreamSwitch = 0x00000001,
        }

        /// <summary>
        /// CopyFileEx の経過通知への応答
        /// </summary>
        public enum CopyProgressResult : uint
        {
            /// <summary>
            /// Returned from CopyProgressRoutine to tell CopyFileEx how to go on.
            /// </summary>
            Continue = 0,
            Cancel = 1,
            Stop = 2,
            Quiet = 3,
        }

        /// <summary>
        /// CopyFileEx の動作
        /// </summary>
        [Flags]
        public enum CopyFileFlags : uint
        {
            /// <summary>
            /// Bits that can be combined and passed as dwCopyFlags.
            /// </summary>
            CopyFileFailIfExists = 0x00000001,
            CopyFileRestartable = 0x00000002,
            CopyFileOpenSourceForWrite = 0x00000004,
            CopyFileAllowDecryptedDestination = 0x00000008,
        }

        /// <summary>
        /// CopyFileEx の経過通知
        /// </summary>
        public delegate CopyProgressResult CopyProgressRoutine(
            long TotalFileSize,
            long TotalBytesTransferred,
            long StreamSize,
            long StreamBytesTransferred,
            uint dwStreamNumber,
            CopyProgressCallbackReason dwCallbackReason,
            IntPtr hSourceFile,
            IntPtr hDestinationFile,
            IntPtr lpData);

        /// <summary>
        /// 経過を通知しながらファイルをコピーする(pbCancelを0以外にすると中止)
        /// </summary>
        /// <returns>成功した場合0以外(失敗はGetLastError)</returns>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int CopyFileEx(string lpExistingFileName, string lpNewFileName, CopyProgressRoutine lpProgressRoutine, IntPtr lpData, ref int pbCancel, CopyFileFlags dwCopyFlags);

        #endregion
    }
}
