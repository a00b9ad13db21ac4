/*
 * Lists the audio decode modes, PCM or AAC; Unknown is zero, the default.
 */
namespace Ixtevik.DTV_X.ViewModel {
    public enum AudioDecodeModeType {
        Unknown,
        PCM,
        AAC
    }
}
