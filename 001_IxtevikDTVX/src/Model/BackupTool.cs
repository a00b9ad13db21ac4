/*
 * Manages backup archives of the settings database, kept in a folder beside the common data
 * folder. ClearBackup deletes both application and SDK backup files while holding DBManager's
 * backup mutex. VerifyDBBackupTime compares the newest archive's timestamp, which
 * GetBackupArchives parses from the file name, with the backup time stored in the database.
 * GetBackupArchives returns only application archives, sorted newest first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

using Ixtevik.Tracer;
using Ixtevik.DTV_X.DB;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>
    /// 設定DBのバックアップ(バックアップフォルダの *_backup_YYYYMMDDhhmmss.tar)
    /// </summary>
    public class BackupTool
    {
        /// <summary>
        /// バックアップファイル名の日時の書式
        /// </summary>
        internal const string BACKUP_TIME_FORMAT = "yyyyMMddHHmmss";

        /// <summary>
        /// バックアップフォルダ(設定DBのフォルダと並ぶ DBManager.BACKUP_DIRECTORY_NAME)
        /// </summary>
        internal static string BackupFolder
        {
            // Joins the parent of the common data folder with the backup folder name, so the
            // backup folder sits beside the data folder.
            get { return Path.Combine(Path.GetDirectoryName(DBManager.GetCommonDataFolder()), DBManager.BACKUP_DIRECTORY_NAME); }
        }

        /// <summary>
        /// すべてのバックアップ(アプリと旧形式のSDKのもの)を削除する
        /// </summary>
        public void ClearBackup()
        {
            string folder = BackupFolder;
            // When the folder is missing there is nothing to delete, and no mutex is taken.
            if (Directory.Exists(folder) == false)
            {
                return;
            }

            Mutex mutex;
            // Deletion runs only under the backup mutex; if the mutex cannot be taken, the error
            // is traced and nothing is deleted.
            if (DBManager.EnterBackupMutex(out mutex) == false)
            {
                AppTrace.Error("ClearBackup: バックアップミューテックス取得失敗", "[M:Backup]");
                return;
            }

            try
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    string name = Path.GetFileName(file);
                    if (Regex.IsMatch(name, DBManager.APPLICATION_BACKUP_FILE_PATTERN) || Regex.IsMatch(name, DBManager.SDK_BACKUP_FILE_PATTERN))
                    {
                        // A file that cannot be deleted is traced and skipped, so the remaining
                        // files are still removed.
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception ex)
                        {
                            AppTrace.Error("ClearBackup: " + ex.ToString(), "[M:Backup]");
                        }
                    }
                }
            }
            finally
            {
                // Released in finally, so an exception while listing the files does not leave the
                // mutex held.
                DBManager.ReleaseBackupMutex(ref mutex);
            }
        }

        /// <summary>
        /// 設定DBに記録された最後のバックアップ時刻が、最新のバックアップファイルと一致するか
        /// (一致しない場合、設定DBはバックアップ後に失われたか置き換えられた)
        /// </summary>
        /// <returns>一致する、またはバックアップが無い場合true</returns>
        public bool VerifyDBBackupTime()
        {
            List<KeyValuePair<string, DateTime>> archives = GetBackupArchives();
            // With no archives there is nothing to compare against, so the database is treated as
            // matching.
            if (archives.Count == 0)
            {
                return true;
            }

            object[] obj = new object[1];
            // A failed read of the stored time counts as a mismatch.
            if (DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, Record.DBBackupTime, ref obj) != 0)
            {
                return false;
            }

            // archives[0] is the newest. Its time is formatted back to the 14-digit text and
            // compared with the stored string; a stored value that is not a string never matches.
            return archives[0].Value.ToString(BACKUP_TIME_FORMAT) == (obj[0] as string);
        }

        /// <summary>
        /// アプリのバックアップファイルと日時の一覧(新しい順)
        /// </summary>
        internal static List<KeyValuePair<string, DateTime>> GetBackupArchives()
        {
            List<KeyValuePair<string, DateTime>> archives = new List<KeyValuePair<string, DateTime>>();
            string folder = BackupFolder;
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    string name = Path.GetFileName(file);
                    if (Regex.IsMatch(name, DBManager.APPLICATION_BACKUP_FILE_PATTERN))
                    {
                        // The 14-character stamp follows the APPLICATION_BACKUP_FILENAME prefix
                        // directly. Files whose stamp does not parse are left out of the list.
                        string stamp = name.Substring(DBManager.APPLICATION_BACKUP_FILENAME.Length, BACKUP_TIME_FORMAT.Length);
                        DateTime time;
                        if (DateTime.TryParseExact(stamp, BACKUP_TIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                        {
                            archives.Add(new KeyValuePair<string, DateTime>(file, time));
                        }
                    }
                }
            }
            // The reversed comparison puts the newest archive first.
            archives.Sort((a, b) => b.Value.CompareTo(a.Value));
            return archives;
        }
    }
}
