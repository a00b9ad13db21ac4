/*
 * Plain data holder for starting a preview: a channel service ID, how to skip channels at service
 * suspend, the IsAssignedServiceId flag and a broadcasting type.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ﾌﾟﾚﾋﾞｭｰを起動に必要な情報を保持する
    /// </summary>
    public class PreviewParameter
    {
        public uint ChannelServiceId{get;set;}
        public HowToSkipChannelAtServiceSuspend SkipChannelAtServiceSuspend { get; set; }
        public bool IsAssignedServiceId { get; set; }
        public BroadcastingType ChangeBroadcastingType { get; set; }
    }
}
