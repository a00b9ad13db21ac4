using System.Threading.Tasks;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// チャプター編集プログラムのインターフェース
	/// </summary>
	public interface IChapterEditor
	{
		Task CloseEditor();
	}
}
