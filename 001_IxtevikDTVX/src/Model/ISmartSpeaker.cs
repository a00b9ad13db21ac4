namespace Ixtevik.DTV_X.Model
{
	/// <summary>スマートスピーカー連携機能のインターフェース</summary>
	public interface ISmartSpeaker
    {
		/// <summary>Bluetooth/Wi-Fiのオンオフを自動連携に伝える</summary>
		int NotifyDeviceChanged();

        /// <summary>自動連携モードと地デジ録画状態をスマートスピーカー設定へ反映</summary>
        int NotifyStatusChanged();

		/// <summary>スマートスピーカーと連携を開始する</summary>
		int Activate(string name, string text);

		/// <summary>スマートスピーカーと連携を停止する</summary>
		int Deactivate(string name, string text);
    }
}
