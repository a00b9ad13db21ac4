/*
 * Starts helper programs kept next to the application, either without waiting or waiting for their
 * exit code; also looks up running processes by name and signals named events. Paths are resolved
 * from the application's base directory by GetFullPath. Both Run overloads build their start
 * information with CreateStartInfo, so each program runs in its own folder. Start failures are
 * logged and returned as false, but only for Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>
    /// 他プロセスの起動・確認
    /// </summary>
    public static class ProcessUtility
    {
        /// <summary>
        /// アプリケーションのフォルダにあるプログラムを起動する(終了は待たない)
        /// </summary>
        /// <param name="fileName">プログラム(アプリケーションのフォルダからの相対パス)</param>
        /// <param name="arguments">引数(nullは引数なし)</param>
        /// <param name="runAsAdministrator">管理者として起動する場合true</param>
        /// <param name="existExe">プログラムのファイルがあった場合true</param>
        /// <returns>起動できた場合true</returns>
        public static bool Run(string fileName, string arguments, bool runAsAdministrator, out bool existExe)
        {
            string path = GetFullPath(fileName);
            // existExe lets the caller tell a missing file apart from a start that failed.
            existExe = File.Exists(path);
            if (existExe == false)
            {
                AppTrace.Debug("ProcessUtility.Run: not found " + path, "[M:Process]");
                return false;
            }

            ProcessStartInfo startInfo = CreateStartInfo(path, arguments);
            if (runAsAdministrator)
            {
                // The runas verb only works through the shell, so UseShellExecute has to be turned
                // back on after CreateStartInfo turned it off.
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
            }

            try
            {
                // Disposing the Process releases only this handle; the started program keeps
                // running.
                using (Process process = Process.Start(startInfo))
                {
                    // Process.Start can return null when no new process was started, and that is
                    // reported as failure.
                    return process != null;
                }
            }
            catch (Win32Exception ex)
            {
                // 管理者への昇格が拒否された場合など
                AppTrace.Error("ProcessUtility.Run: " + ex.ToString(), "[M:Process]");
                return false;
            }
        }

        /// <summary>
        /// アプリケーションのフォルダにあるプログラムを起動し、終了を待つ
        /// </summary>
        /// <param name="fileName">プログラム(アプリケーションのフォルダからの相対パス)</param>
        /// <param name="arguments">引数(nullは引数なし)</param>
        /// <param name="exitCode">プログラムの終了コード</param>
        /// <returns>起動して終了した場合true</returns>
        public static bool Run(string fileName, string arguments, out int exitCode)
        {
            // exitCode stays 0 on every false return, so it only means something when the method
            // returns true.
            exitCode = 0;
            string path = GetFullPath(fileName);
            if (File.Exists(path) == false)
            {
                AppTrace.Debug("ProcessUtility.Run: not found " + path, "[M:Process]");
                return false;
            }

            try
            {
                using (Process process = Process.Start(CreateStartInfo(path, arguments)))
                {
                    if (process == null)
                    {
                        return false;
                    }
                    // Blocks the calling thread, with no timeout, until the program exits.
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                    return true;
                }
            }
            catch (Win32Exception ex)
            {
                AppTrace.Error("ProcessUtility.Run: " + ex.ToString(), "[M:Process]");
                return false;
            }
        }

        /// <summary>
        /// 指定した名前(拡張子なし)のプロセスが起動しているか
        /// </summary>
        public static bool IsRunning(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            foreach (Process process in processes)
            {
                // Each Process returned by GetProcessesByName holds a handle, so every one is
                // disposed even though only the count is used.
                process.Dispose();
            }
            return processes.Length > 0;
        }

        /// <summary>
        /// 指定した名前(拡張子なし)のプロセスのID(起動していなければ0)
        /// </summary>
        public static int GetProcessId(string processName)
        {
            int processId = 0;
            Process[] processes = Process.GetProcessesByName(processName);
            foreach (Process process in processes)
            {
                // With several matches, the id of the first in the returned array is kept and the
                // rest are only disposed.
                if (processId == 0)
                {
                    processId = process.Id;
                }
                process.Dispose();
            }
            return processId;
        }

        /// <summary>
        /// 名前付きイベントをシグナル状態にする(待っている他プロセスへの通知)
        /// </summary>
        /// <param name="eventName">イベント名(例: Global\Editor_Event)</param>
        /// <returns>通知できた場合true</returns>
        public static bool ThrowGlobalEvent(string eventName)
        {
            try
            {
                bool createdNew;
                // Opens the event if another process already created it, or creates it; auto-reset
                // means each Set releases one waiting thread.
                using (EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.AutoReset, eventName, out createdNew))
                {
                    // If no other process holds the event open, it is destroyed when this handle
                    // closes, so the signal only reaches a process that has it open.
                    return handle.Set();
                }
            }
            catch (Exception ex)
            {
                AppTrace.Error("ThrowGlobalEvent: " + ex.ToString(), "[M:Process]");
                return false;
            }
        }

        private static string GetFullPath(string fileName)
        {
            // Path.Combine returns fileName unchanged when it is already rooted, so an absolute
            // path skips the base directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        private static ProcessStartInfo CreateStartInfo(string path, string arguments)
        {
            // A null argument string becomes empty; UseShellExecute is off, so the working
            // directory is used exactly as set.
            ProcessStartInfo startInfo = new ProcessStartInfo(path, arguments ?? string.Empty);
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = Path.GetDirectoryName(path);
            return startInfo;
        }
    }
}
