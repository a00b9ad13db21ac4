/*
 * Puts an IExtractControl behind IExtract, routing each SDK call through SdkInvoker so that every
 * member returns an int result code, and may also own an ExtractProcess. Dispose aborts all
 * extraction, disposes the process and drops the control reference; later calls then hand
 * SdkInvoker a null control.
 */
using System;
using System.Collections.Generic;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 特徴量抽出 (IExtractControl、別プロセスで抽出するときは ExtractProcess)
	/// </summary>
	class ExtractController : IExtract, IDisposable
	{
		private IExtractControl m_extractControl;
		private readonly ExtractProcess m_process;

		public ExtractController(IExtractControl extractControl)
			: this(extractControl, null)
		{
		}

		public ExtractController(IExtractControl extractControl, ExtractProcess process)
		{
			m_extractControl = extractControl;
			m_process = process;
		}

		public void Dispose()
		{
			AbortAllExtract();
			if (m_process != null)
			{
				m_process.Dispose();
			}
			m_extractControl = null;
		}

		/// <summary>
		/// Passes the operation name and the lambda to SdkInvoker and returns its result code, with
		/// the value through out.
		/// </summary>
		private int Call<T>(string name, Func<IExtractControl, T> func, out T value)
		{
			return SdkInvoker.Invoke(m_extractControl, name, func, out value);
		}

		public int GetExtractState(uint contentId, out bool isExtracted, out ExtractState state)
		{
			int result = Call("GetExtractState", c => c.GetExtractState(contentId), out state);
			// isExtracted is true only when the call succeeded and the state is Extracted; after a
			// failed call it is false whatever state holds.
			isExtracted = PixResult.IsSuccess(result) && state == ExtractState.Extracted;
			return result;
		}

		public int GetExtractMode(uint contentId, out ExtractMode mode)
		{
			return Call("GetExtractMode", c => c.GetExtractMode(contentId), out mode);
		}

		public int DeleteFeatureValue(uint contentId)
		{
			return SdkInvoker.Invoke(m_extractControl, "DeleteFeatureValue", c => c.DeleteFeatureValue(contentId));
		}

		/// <summary>
		/// 抽出されておらず、特徴量もないコンテンツなら抽出できる
		/// </summary>
		public int IsExtractable(uint contentId, out bool isExtractable)
		{
			isExtractable = false;
			ExtractState state;
			int result = Call("GetExtractState", c => c.GetExtractState(contentId), out state);
			// A failed state query, or any state other than NotExtracted, returns early with
			// isExtractable false; the returned code may still be a success.
			if (!PixResult.IsSuccess(result) || state != ExtractState.NotExtracted)
			{
				return result;
			}
			bool hasFeatureValue;
			result = Call("HasFeatureValue", c => c.HasFeatureValue(contentId), out hasFeatureValue);
			// Second step: only content with no stored feature value is extractable.
			isExtractable = PixResult.IsSuccess(result) && !hasFeatureValue;
			return result;
		}

		public int StartExtract(uint contentId, ExtractMode mode)
		{
			return SdkInvoker.Invoke(m_extractControl, "StartExtract", c => c.StartExtract(contentId, mode));
		}

		public int AbortExtract(uint contentId)
		{
			return SdkInvoker.Invoke(m_extractControl, "AbortExtract", c => c.AbortExtract(contentId));
		}

		/// <summary>
		/// 実行中の抽出をすべて中止する
		/// </summary>
		public void AbortAllExtract()
		{
			// Copied to a local so the lambda uses the reference checked here even if the field is
			// set to null later.
			IExtractControl control = m_extractControl;
			if (control != null)
			{
				SdkInvoker.Invoke("AbortAllExtract", () => control.AbortAllExtract());
			}
			if (m_process != null)
			{
				// Blocks until the extraction process's Close task has finished.
				m_process.Close(true).Wait();
			}
		}
	}
}
