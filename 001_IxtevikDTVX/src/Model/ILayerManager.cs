/*
 * Declares the model lifecycle (Initialize, Activate, Inactivate, and CanInactivate) and one
 * read-only accessor per model controller; consumers reach settings, content, reservations,
 * extraction, the chapter editor and the rest only through these properties.
 */
using Ixtevik.DigitalTV;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// モデルの起動、停止とコントローラの取得
	/// </summary>
	public interface ILayerManager
	{
		int Initialize(bool isSlave, InitParameter initParameter, bool inProcessExtract);
		int Activate(InitParameter initParameter);
		int Inactivate();
		bool CanInactivate(bool isexceptBackTask);
		bool IsSdkInitialized { get; }
		IAppSetting IAppSetting { get; }
		IArib IArib { get; }
		IContent IContent { get; }
		IProgram IProgram { get; }
		IScan IScan { get; }
		IReserve IReserve { get; }
		IRemoteReserve IRemoteReserve { get; }
		IPowerMode IPowerMode { get; }
		ISignalLevel ISignalLevel { get; }
		IExtract IExtract { get; }
		IDetect IDetect { get; }
		IThumbnail IThumbnail { get; }
		IChapterEditor IChapterEditor { get; }
		IWriter IWriter { get; }
		ISmartSpeaker ISmartSpeaker { get; }
	}
}
