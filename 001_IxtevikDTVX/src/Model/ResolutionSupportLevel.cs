namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// この PC の画面が高解像度の放送 (4K) を表示できる程度
	/// </summary>
	public enum ResolutionSupportLevel
	{
		None,
		Partial,
		Full,
	}
}
