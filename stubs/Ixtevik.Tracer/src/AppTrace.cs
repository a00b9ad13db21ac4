// Stand-in for the maker's trace library Ixtevik.Tracer (AppTrace), which is not among the parts.
// It writes one timestamped line per call, with level and category, to <TraceLogFolder>/<process>.log
// and, when TraceToConsole is true, to the console. Both settings are read from the program's
// App.config appSettings; without TraceLogFolder no file is written.
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Ixtevik.Tracer
{
	/// <summary>
	/// Application trace: Debug, Info, Warn, Error and Fatal lines with a category.
	/// </summary>
	public static class AppTrace
	{
		/// <summary>
		/// Category of the model's settings.
		/// </summary>
		public const string MODEL_SETTING = "[M:setting]";
		/// <summary>
		/// Category of the model's events.
		/// </summary>
		public const string MODEL_EVENT = "[M:event]";

		/// <summary>
		/// appSettings key naming the folder of the log file.
		/// </summary>
		private const string LOG_FOLDER_KEY = "TraceLogFolder";
		/// <summary>
		/// appSettings key that turns console output on ("true").
		/// </summary>
		private const string CONSOLE_KEY = "TraceToConsole";

		private static readonly object s_sync = new object();
		private static bool s_initialized;
		private static StreamWriter s_writer;
		private static bool s_toConsole;

		/// <summary>
		/// Reads the settings and opens the log file. Later calls do nothing; the first trace
		/// line calls it when nobody has.
		/// </summary>
		public static void Initialize()
		{
			lock (s_sync)
			{
				if (s_initialized)
				{
					return;
				}
				s_initialized = true;

				bool toConsole;
				s_toConsole = bool.TryParse(ConfigurationManager.AppSettings[CONSOLE_KEY], out toConsole) && toConsole;

				string folder = ConfigurationManager.AppSettings[LOG_FOLDER_KEY];
				if (string.IsNullOrEmpty(folder))
				{
					return;
				}
				try
				{
					Directory.CreateDirectory(folder);
					string path = Path.Combine(folder, Process.GetCurrentProcess().ProcessName + ".log");
					s_writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
					s_writer.AutoFlush = true;
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("AppTrace: cannot open the log in " + folder + ": " + e.Message);
				}
			}
		}

		public static void Debug(string message, string category)
		{
			Write("DEBUG", message, category);
		}

		public static void Info(string message, string category)
		{
			Write("INFO", message, category);
		}

		public static void Warn(string message, string category)
		{
			Write("WARN", message, category);
		}

		public static void Error(string message, string category)
		{
			Write("ERROR", message, category);
		}

		public static void Fatal(string message, string category)
		{
			Write("FATAL", message, category);
		}

		private static void Write(string level, string message, string category)
		{
			Initialize();
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2,-5} {3} {4}",
				DateTime.Now, Thread.CurrentThread.ManagedThreadId, level, category, message);
			lock (s_sync)
			{
				if (s_writer != null)
				{
					s_writer.WriteLine(line);
				}
				if (s_toConsole)
				{
					Console.WriteLine(line);
				}
			}
		}
	}
}
