/*
 * Wraps one broadcast station as a selectable item whose name shows as すべて for ServiceId 0.
 * Equality compares both ServiceId and ServiceName, so a selection survives the station list being
 * rebuilt with new instances.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// 放送局の選択肢 (ServiceId 0 は「すべて」)
    /// </summary>
    public class BroadcastStationViewModel : ViewModel
    {
        public BroadcastStationViewModel(CommonSearchCondition.BroadCastStation broadcastStation)
        {
            BroadcastStation = broadcastStation;
        }

        /// <summary>
        /// 検索の放送局一覧 (SearchContentsListViewModel.BroadcastServiceList) の放送局
        /// </summary>
        public BroadcastStationViewModel(ChannelInfo channel)
            : this(new CommonSearchCondition.BroadCastStation { ServiceId = channel.ServiceId, ServiceName = channel.ServiceName })
        {
        }

        public CommonSearchCondition.BroadCastStation BroadcastStation { get; private set; }

        public string Name
        {
            get { return BroadcastStation.ServiceId == 0 ? "すべて" : BroadcastStation.ServiceName; }
        }

        /// <summary>
        /// 同じ放送局 (ServiceId と名前が同じ) なら等しい。放送局一覧は作り直されるので、選択はこれで比べる
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as BroadcastStationViewModel;
            return other != null && other.BroadcastStation.ServiceId == BroadcastStation.ServiceId
                && other.BroadcastStation.ServiceName == BroadcastStation.ServiceName;
        }

        public override int GetHashCode()
        {
            // Equal items always share a ServiceId, so hashing on it alone stays consistent with
            // Equals; stations with the same ID but different names just share a hash.
            return BroadcastStation.ServiceId;
        }

        public override string ToString()
        {
            // Lets a plain list or combo box show the same text as Name.
            return Name;
        }
    }
}
