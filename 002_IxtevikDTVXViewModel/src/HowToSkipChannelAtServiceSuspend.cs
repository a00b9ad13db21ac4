/*
 * Channel-skip choice for a suspended service, with explicit values 0 through 2.
 */
namespace Ixtevik.DTV_X.ViewModel {
    public enum HowToSkipChannelAtServiceSuspend {
        NotSkipChannel = 0,    ///< 何もしない(停波するのが前提)
        ChannelUp = 1,         ///< 予約番組はチャンネルアップする
        ChannelDown = 2        ///< 予約番組はチャンネルダウンする
    }
}
