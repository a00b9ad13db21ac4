using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.Model
{
  /// <summary>サムネイル機能のインターフェース</summary>
  public interface IThumbnail
  {
    /// <summary>サムネイル生成状態取得APIを呼び出す</summary>
    int GetState(uint contentId, out ThumbnailState state);
    /// <summary>サムネイル動画生成可能かどうか判定する</summary>
    int IsCreatable(uint contentId, out bool isCreatable);
    /// <summary>サムネイル動画生成を開始する</summary>
    int StartCreate(uint contentId);
    /// <summary>サムネイル動画生成を中断する</summary>
    int AbortCreate(uint contentId);
    /// <summary>進行中のサムネイル動画生成を中断する</summary>
    void AbortAllCreate();
  }
}
