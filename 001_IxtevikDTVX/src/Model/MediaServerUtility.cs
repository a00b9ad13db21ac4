/*
 * Marks content as in use for the media server by keeping a named global mutex open for each
 * content id. It also tests whether the server is running a DTCP-IP move by checking whether that
 * mutex name exists. Having an open handle is the signal; the shown code never acquires a mutex.
 */
using System.Collections.Generic;
using System.Threading;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// メディアサーバーとのコンテンツの使用状態のやり取り (コンテンツごとの名前付き Mutex があれば使用中)
	/// </summary>
	public static class MediaServerUtility
	{
		private const string MUTEX_NAME_FORMAT = @"Global\MediaServer_{0}_{1}";

		private static readonly Dictionary<uint, Mutex> s_mutexes = new Dictionary<uint, Mutex>();

		private static string GetMutexName(uint contentId, AppServerStatus status)
		{
			// Status fills {0} and the id fills {1}, so status comes first in the name.
			return string.Format(MUTEX_NAME_FORMAT, status, contentId);
		}

		/// <summary>
		/// コンテンツを使用中にする (CancelMutex まで)
		/// </summary>
		public static void StartMutex(uint contentId, AppServerStatus status)
		{
			lock (s_mutexes)
			{
				// Any earlier handle for the id is closed first, so a second call with another
				// status replaces the marker; the nested lock is allowed because C# locks are
				// reentrant.
				CancelMutex(contentId);
				s_mutexes[contentId] = new Mutex(false, GetMutexName(contentId, status));
				AppTrace.Debug("StartMutex: " + GetMutexName(contentId, status), "[M:MediaServer]");
			}
		}

		/// <summary>
		/// StartMutex で使用中にしたコンテンツを解放する
		/// </summary>
		public static void CancelMutex(uint contentId)
		{
			lock (s_mutexes)
			{
				Mutex mutex;
				if (s_mutexes.TryGetValue(contentId, out mutex))
				{
					s_mutexes.Remove(contentId);
					mutex.Close();
				}
			}
		}

		/// <summary>
		/// メディアサーバーがコンテンツを DTCP-IP ムーブ中かどうか
		/// </summary>
		public static bool IsUsingDTCPIPMOVE(uint contentId)
		{
			Mutex mutex;
			// The handle is only needed to learn that the name exists, so it is closed right away.
			if (Mutex.TryOpenExisting(GetMutexName(contentId, AppServerStatus.DtcpIpMove), out mutex))
			{
				mutex.Close();
				return true;
			}
			return false;
		}
	}
}
