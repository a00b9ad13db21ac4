/*
 * Declares feature extraction per content id: state and mode queries, extractability, start, abort
 * and feature deletion, plus AbortAllExtract, which returns no result code.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 特徴量抽出のインターフェース
	/// </summary>
	public interface IExtract
	{
		int GetExtractState(uint contentId, out bool isExtracted, out ExtractState state);
		int GetExtractMode(uint contentId, out ExtractMode mode);
		int DeleteFeatureValue(uint contentId);
		int IsExtractable(uint contentId, out bool isExtractable);
		int StartExtract(uint contentId, ExtractMode mode);
		int AbortExtract(uint contentId);
		void AbortAllExtract();
	}
}
