using System.Collections.Generic;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 書込終了５分前となり，書込が終了していない番組のコンテンツIDを取得するデリゲート
	/// </summary>
	public delegate int GetWritingContentInfoDelegate(out List<uint> contentIds);

	/// <summary>
	/// 書込終了５分前となり，書込が終了していない回数を取得するデリゲート
	/// </summary>
	public delegate int GetRemainWritingContentCountDelegate();
}
