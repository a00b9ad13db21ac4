/*
 * Starts, finds and stops companion executables in the application module folder, one subclass per
 * program name. A program counts as running if the process started here has not exited, or if any
 * process with the same name exists. Start launches the exe, raises RunningChanged and the
 * optional start AppEvent, and hooks Exited so that termination is reported the same way. Close
 * asks the window to close and falls back to killing the process on a background task. The started
 * Process is shared state, guarded by locking on the instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// モデルが起動、監視する別プログラム (アプリのフォルダにある exe)
	/// </summary>
	public abstract class ChildProcess : IDisposable
	{
		/// <summary>
		/// 閉じるよう求めてから強制終了するまでの待ち時間 (ms)
		/// </summary>
		private const int CLOSE_WAIT = 10000;

		private Process m_process;

		/// <param name="programName">プログラム名 (拡張子なし)</param>
		/// <param name="startedEvent">起動したときに通知するイベント (無ければ null)</param>
		/// <param name="terminatedEvent">終了したときに通知するイベント (無ければ null)</param>
		protected ChildProcess(string programName, AppEvent? startedEvent, AppEvent? terminatedEvent)
		{
			this.ProgramName = programName;
			this.StartedEvent = startedEvent;
			this.TerminatedEvent = terminatedEvent;
		}

		public string ProgramName { get; private set; }
		private AppEvent? StartedEvent { get; set; }
		private AppEvent? TerminatedEvent { get; set; }

		/// <summary>
		/// 自分が起動したもの、または既に動いている同名のプロセス
		/// </summary>
		private Process FindProcess()
		{
			// The lock guards m_process against Start and Dispose running on other threads.
			lock (this)
			{
				if (m_process != null && !m_process.HasExited)
				{
					return m_process;
				}
			}
			// Falls back to any process with the same name, so a copy started elsewhere also
			// counts as running and can be closed.
			return Process.GetProcessesByName(this.ProgramName).FirstOrDefault();
		}

		/// <summary>
		/// 起動した、または終了したときに通知する
		/// </summary>
		public event EventHandler RunningChanged;

		public bool IsRunning
		{
			get { return FindProcess() != null; }
		}

		/// <summary>
		/// プログラムを起動する
		/// </summary>
		/// <param name="eventArgs">起動・終了の通知 (AppEventArgs.Args) に添える値</param>
		public int Start(string arguments, params object[] eventArgs)
		{
			// A second launch is refused, even when the running copy was started outside this
			// instance.
			if (IsRunning)
			{
				return AppResult.ALREADY_PROCESSING;
			}
			string path = Path.Combine(ConfigManager.AppModuleFolder, this.ProgramName + ".exe");
			if (!File.Exists(path))
			{
				AppTrace.Error("ChildProcess.Start: " + path + " がない", "[M:Process]");
				return AppConst.kProcNotSupported;
			}
			Process process;
			try
			{
				// With UseShellExecute false, the exe is started directly with the given argument
				// string.
				process = Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = false });
				lock (this)
				{
					m_process = process;
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("ChildProcess.Start: " + e.Message, "[M:Process]");
				return AppConst.kProcFailed;
			}
			// The same argument list goes with both the start notification and the termination
			// notification.
			ReadOnlyCollection<object> args = new ReadOnlyCollection<object>(eventArgs);
			Notify(this.StartedEvent, args);
			// すぐ終わるプログラムでも、終了は起動の後に通知する
			process.Exited += (s, e) => Notify(this.TerminatedEvent, args);
			// Exited is raised only while this is set.
			process.EnableRaisingEvents = true;
			return PixResult.EDTV_SUCCESS;
		}

		private void Notify(AppEvent? appEvent, ReadOnlyCollection<object> args)
		{
			// The handler is copied to a local, so one removed on another thread between the check
			// and the call does not lead to a null call.
			EventHandler handler = this.RunningChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
			// Subclasses built with null events, such as the extract and thumbnail programs, raise
			// only RunningChanged.
			if (appEvent.HasValue)
			{
				EventManager.GetInstance().EventHandler(this, new AppEventArgs(appEvent.Value, args));
			}
		}

		/// <summary>
		/// 閉じるよう求め、force か終わらなければ強制終了する
		/// </summary>
		public Task Close(bool force)
		{
			Process process = FindProcess();
			if (process == null)
			{
				return Task.FromResult(0);
			}
			return Task.Run(() =>
			{
				try
				{
					// CloseMainWindow returns false when the process has no main window, and the
					// process is then killed at once. A window that does not close within 10 s
					// also leads to Kill.
					if (!force && process.CloseMainWindow() && process.WaitForExit(CLOSE_WAIT))
					{
						return;
					}
					// The process may have ended since the close attempt, and killing an exited
					// process throws.
					if (!process.HasExited)
					{
						process.Kill();
						process.WaitForExit(CLOSE_WAIT);
					}
				}
				catch (Exception e)
				{
					// Errors are only traced, so the returned task still completes normally.
					AppTrace.Error("ChildProcess.Close " + this.ProgramName + ": " + e.Message, "[M:Process]");
				}
			});
		}

		/// <summary>
		/// Releases only the Process handle; the program itself keeps running.
		/// </summary>
		public void Dispose()
		{
			lock (this)
			{
				if (m_process != null)
				{
					m_process.Dispose();
					m_process = null;
				}
			}
		}
	}

	/// <summary>
	/// チャプター編集プログラム
	/// </summary>
	public class EditorProcess : ChildProcess
	{
		public const string EDITOR_PROGRAM_NAME = "STVXEditor";

		public EditorProcess()
			: base(EDITOR_PROGRAM_NAME, AppEvent.EditorProcessStarted, AppEvent.EditorProcessTerminated)
		{
		}
	}

	/// <summary>
	/// 書込プログラム
	/// </summary>
	public class WriterProcess : ChildProcess
	{
		public const string WRITER_PROGRAM_NAME = "STVXWriter";

		public WriterProcess()
			: base(WRITER_PROGRAM_NAME, AppEvent.WriterProcessStarted, AppEvent.WriterProcessTerminated)
		{
		}
	}

	/// <summary>
	/// 特徴量抽出を別プロセスで行うプログラム
	/// </summary>
	public class ExtractProcess : ChildProcess
	{
		public const string EXTRACT_PROGRAM_NAME = "STVXExtract";

		public ExtractProcess()
			: base(EXTRACT_PROGRAM_NAME, null, null)
		{
		}
	}

	/// <summary>
	/// サムネイル作成を別プロセスで行うプログラム
	/// </summary>
	public class ThumbnailProcess : ChildProcess
	{
		public const string THUMBNAIL_PROGRAM_NAME = "STVXThumbnail";

		public ThumbnailProcess()
			: base(THUMBNAIL_PROGRAM_NAME, null, null)
		{
		}
	}
}
