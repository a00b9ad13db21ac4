namespace Ixtevik.DTV_X.Types
{
	/// <summary>アプリケーション設定変更種別</summary>
	public enum ChangedAppSettingType
	{
		/// <summary>不明</summary>
		Unknown,
		/// <summary>録画モード</summary>
		RecordMode,
		/// <summary>録画パーティション</summary>
		RecordPartition,
		/// <summary>スキップ操作種別のリモコン設定</summary>
		RemoconSkipType,
		/// <summary>フォーカス中の番組が放送直後の放送番組詳細科目であるか</summary>
		IsFocusProgramPopup,
		/// <summary>認知機能の表示・非表示設定</summary>
		CognitiveEnable,
		/// <summary>スマートスピーカー機能のオン・オフ</summary>
		SmartSpeakerEnable,
		/// <summary>スマートスピーカー機能のデバイス名</summary>
		SmartSpeakerDeviceName,
		/// <summary>番組表サムネイルのオンオフ設定</summary>
		IsProgramThumbnailEnable,
		/// <summary>スキップ秒数設定の設定値の変更を指示する</summary>
		Segment,
		/// <summary>アンテナ電源供給設定</summary>
		AntennaPower,
		/// <summary>番組持ち出し設定</summary>
		DetachableContent,
	}
}
