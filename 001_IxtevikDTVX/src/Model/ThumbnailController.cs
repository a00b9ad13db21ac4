/*
 * Forwards thumbnail creation to an SDK IThumbnailCreator through SdkInvoker and remembers which
 * content ids it started. AbortAllCreate aborts every remembered id and then closes the optional
 * ThumbnailProcess; Dispose runs that and drops the creator, after which each call returns
 * kProcFailed.
 */
using System;
using System.Collections.Generic;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// サムネイル作成 (IThumbnailCreator、別プロセスで作るときは ThumbnailProcess)
	/// </summary>
	class ThumbnailController : IThumbnail, IDisposable
	{
		private IThumbnailCreator m_thumbnailCreator;
		private readonly ThumbnailProcess m_process;
		/// <summary>
		/// Ids whose StartCreate succeeded and have not been aborted; locked because it may be used
		/// from several threads.
		/// </summary>
		private readonly HashSet<uint> m_creating = new HashSet<uint>();

		public ThumbnailController(IThumbnailCreator thumbnailCreator)
			: this(thumbnailCreator, null)
		{
		}

		public ThumbnailController(IThumbnailCreator thumbnailCreator, ThumbnailProcess process)
		{
			m_thumbnailCreator = thumbnailCreator;
			m_process = process;
		}

		public void Dispose()
		{
			AbortAllCreate();
			if (m_process != null)
			{
				m_process.Dispose();
			}
			m_thumbnailCreator = null;
		}

		private int Call(string name, Action<IThumbnailCreator> action)
		{
			return SdkInvoker.Invoke(m_thumbnailCreator, name, action);
		}

		public int GetState(uint contentId, out ThumbnailState state)
		{
			return SdkInvoker.Invoke(m_thumbnailCreator, "GetState", c => c.GetState(contentId), out state);
		}

		public int IsCreatable(uint contentId, out bool isCreatable)
		{
			return SdkInvoker.Invoke(m_thumbnailCreator, "IsCreatable", c => c.IsCreatable(contentId), out isCreatable);
		}

		public int StartCreate(uint contentId)
		{
			// An id is tracked only after the SDK accepts the start.
			int result = Call("StartCreate", c => c.StartCreate(contentId));
			if (PixResult.IsSuccess(result))
			{
				lock (m_creating)
				{
					m_creating.Add(contentId);
				}
			}
			return result;
		}

		public int AbortCreate(uint contentId)
		{
			lock (m_creating)
			{
				// The id is removed before the SDK call, so it is no longer tracked even if the
				// abort fails.
				m_creating.Remove(contentId);
			}
			return Call("AbortCreate", c => c.AbortCreate(contentId));
		}

		/// <summary>
		/// 作成を始めたサムネイルをすべて中止する
		/// </summary>
		public void AbortAllCreate()
		{
			uint[] ids;
			lock (m_creating)
			{
				// The ids are copied to an array because AbortCreate removes entries under the
				// same lock.
				ids = new uint[m_creating.Count];
				m_creating.CopyTo(ids);
			}
			foreach (uint id in ids)
			{
				AbortCreate(id);
			}
			if (m_process != null)
			{
				// Blocks the caller until the process close task finishes.
				m_process.Close(true).Wait();
			}
		}
	}
}
