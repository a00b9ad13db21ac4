using System.Threading.Tasks;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// チャプター編集プログラムのインターフェース
	/// </summary>
	public interface IChapterEditor
	{
		Task CloseEditor();
		/// <summary>編集プログラムを録画 contentId の編集で起動する</summary>
		int StartEditor(uint contentId);
		/// <summary>編集プログラムが動いているか (起動したプロセス、または同名のプロセス)</summary>
		bool IsEditorActive();
	}
}
