/*
 * Restores the setting DB folder from the tar backups that BackupTool lists, all while holding the
 * backup mutex so no backup runs at the same time. Archives are tried in list order, and the first
 * one that IsValidArchive accepts is extracted. Before extraction the model is shut down through
 * LayerManager, so its shutdown writes cannot overwrite the restored files. The return value tells
 * whether the first entry was used, an older one was used, or nothing could be restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

using ICSharpCode.SharpZipLib.Tar;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.DB;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>
    /// 設定DBのバックアップからの復元
    /// </summary>
    public class RestoreTool
    {
        /// <summary>
        /// 最新のバックアップで復元した
        /// </summary>
        public const int RESULT_SUCCESS = 0;

        /// <summary>
        /// 最新のバックアップに問題があり、それより古いバックアップで復元した
        /// </summary>
        public const int RESULT_OLDER_BACKUP = 1;

        /// <summary>
        /// 復元できるバックアップファイルが無い(ER001)
        /// </summary>
        public const int ERROR_INVALID_FILE_STATE = 8196;

        /// <summary>
        /// バックアップ処理中などで復元を始められない(ER003)
        /// </summary>
        public const int ERROR_OTHER = 8197;

        /// <summary>
        /// どのバックアップファイルも展開できない(ER002)
        /// </summary>
        public const int ERROR_DECOMPRESS = 8198;

        /// <summary>
        /// 展開できる最新のバックアップを設定DBのフォルダへ展開する
        /// </summary>
        /// <param name="latestTime">復元に使ったバックアップの日時</param>
        /// <returns>RESULT_SUCCESS, RESULT_OLDER_BACKUP またはエラー</returns>
        public int ExtractTarArchive(out DateTime latestTime)
        {
            // Callers only see a real time when a restore succeeds; every error return leaves this
            // as the default.
            latestTime = default(DateTime);

            Mutex mutex;
            // Without the mutex, restore reports ERROR_OTHER at once instead of waiting for a
            // running backup.
            if (DBManager.EnterBackupMutex(out mutex) == false)
            {
                AppTrace.Error("ExtractTarArchive: バックアップミューテックス取得失敗", "[M:Restore]");
                return ERROR_OTHER;
            }

            try
            {
                // The code treats index 0 as the latest backup, because only i == 0 yields
                // RESULT_SUCCESS.
                List<KeyValuePair<string, DateTime>> archives = BackupTool.GetBackupArchives();
                if (archives.Count == 0)
                {
                    AppTrace.Error("ExtractTarArchive: バックアップファイルなし", "[M:Restore]");
                    return ERROR_INVALID_FILE_STATE;
                }

                for (int i = 0; i < archives.Count; i++)
                {
                    // Validation reads the whole archive before anything is touched, so a damaged
                    // backup never stops the model or writes partial files.
                    if (IsValidArchive(archives[i].Key) == false)
                    {
                        AppTrace.Error("ExtractTarArchive: 展開できないバックアップ " + archives[i].Key, "[M:Restore]");
                        continue;
                    }

                    // 終了処理が設定DBを書くので、展開前にモデルを終了し、復元したファイルを残す
                    LayerManager.GetInstance().Dispose();
                    // Once the model has been disposed, an exception from opening or extracting
                    // propagates to the caller, and the finally block still releases the mutex.
                    using (FileStream stream = File.OpenRead(archives[i].Key))
                    using (TarArchive archive = TarArchive.CreateInputTarArchive(stream, Encoding.UTF8))
                    {
                        // Entries are written into the common data folder and replace files that
                        // have the same names.
                        archive.ExtractContents(DBManager.GetCommonDataFolder());
                    }

                    latestTime = archives[i].Value;
                    // For example, if the first archive fails validation and the second passes, i
                    // is 1, so the result is RESULT_OLDER_BACKUP and latestTime is the second
                    // archive's time.
                    return (i == 0) ? RESULT_SUCCESS : RESULT_OLDER_BACKUP;
                }

                // Reached only when every listed archive failed validation.
                return ERROR_DECOMPRESS;
            }
            finally
            {
                // Runs on every return path, including the early error returns inside the try.
                DBManager.ReleaseBackupMutex(ref mutex);
            }
        }

        /// <summary>
        /// 最後まで読めて、各ファイルが欠けておらず、設定DBファイルを含むバックアップか
        /// </summary>
        private static bool IsValidArchive(string path)
        {
            // A valid archive must contain an entry for the model setting file; a readable archive
            // without it is still rejected.
            bool hasSettingFile = false;
            try
            {
                using (FileStream stream = File.OpenRead(path))
                using (TarInputStream tar = new TarInputStream(stream, Encoding.UTF8))
                {
                    byte[] buffer = new byte[64 * 1024];
                    TarEntry entry;
                    while ((entry = tar.GetNextEntry()) != null)
                    {
                        long size = 0;
                        int read;
                        // Reading each entry to its end detects truncated data that a header-only
                        // scan would miss.
                        while ((read = tar.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            size += read;
                        }
                        // Any entry whose readable bytes differ from its header size makes the
                        // whole archive invalid.
                        if (size != entry.Size)
                        {
                            return false;
                        }

                        // Names are normalised so that "./x", ".\x" and "x" all compare equal to
                        // MODEL_SETTING_FILE.
                        string name = entry.Name.Replace('\\', '/');
                        if (name.StartsWith("./"))
                        {
                            name = name.Substring(2);
                        }
                        hasSettingFile |= (name == DBManager.MODEL_SETTING_FILE);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read or format error is logged and counts as invalid, so the caller moves on
                // to the next archive.
                AppTrace.Error("IsValidArchive: " + ex.ToString(), "[M:Restore]");
                return false;
            }
            return hasSettingFile;
        }
    }
}
