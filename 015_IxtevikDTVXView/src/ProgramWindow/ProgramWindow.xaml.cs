/*
 * Sorts channel lists in place by service ID, in an order chosen by a ProgramListType.
 * SortChannelInfo builds a ChannelInfoComparer for either channel type and sets GetKey after
 * construction. This works because the comparison lambdas call GetKey only when comparing, not
 * when the constructor runs. If GetKey is left unset, it returns 0 for every item and all items
 * compare equal.
 */
using IxtevikCommon;
using Ixtevik.DTV_X.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Ixtevik.TVList;

namespace Ixtevik.DTV_X.View.ProgramWindow
{
    /// <summary>
    /// チャンネル情報を比較するクラスです．
    /// </summary>
    public class ChannelInfoComparer<T> : IComparer<T>
    {
        /// <summary>
        /// T中にある ServiceID を抽出する処理を返します．
        /// </summary>
        public Func<T, UInt16> GetKey { get; set; } = obj => default(UInt16);

        /// <summary>比較処理 </summary>
        private Comparison<T> Comparison { get; set; }

        /// <summary>
        /// コンストラクタです．
        /// </summary>
        /// <param name="type">順序指定</param>
        public ChannelInfoComparer(ProgramListType type)
        {
            if( type == ProgramListType.ViewLogicalChannelNumber)
            {
                // Logical-channel order compares service IDs after Bit reorders their bits; any
                // other type compares the raw IDs.
                this.Comparison = (x, y) => (Bit(this.GetKey(x)).CompareTo(Bit(this.GetKey(y))));
            }
            else
            {
                this.Comparison = (x, y) => (this.GetKey(x).CompareTo(this.GetKey(y)));
            }
                
        }

        /// <summary>
        /// Moves bits 3 to 8 of the 16-bit ID to bits 10 to 15 and bits 9 to 15 to bits 3 to 9,
        /// keeping bits 0 to 2, so sorting goes by bits 3 to 8 first. The shifts drop other bits
        /// through 32-bit overflow: ID 8 maps to 1024 while ID 512 maps to 8, so 512 sorts before
        /// 8.
        /// </summary>
        UInt32 Bit( UInt32 serviceId )
        {
            UInt32 satId = ((serviceId>>3) << 26);
            UInt32 unk = ((serviceId >> 9) << 19);
            UInt32 serv = ((serviceId<<29) >> 13);
            return ( satId | unk | serv ) >> 16;
        }

        /// <summary>
        /// オブジェクトを比較します．
        /// </summary>
        /// <param name="x">比較対象オブジェクト</param>
        /// <param name="y">比較対象オブジェクト</param>
        public int Compare(T x, T y) => this.Comparison(x, y);
    }

    /// <summary>
    /// チャンネル情報を並び変えるための toolbox です．
    /// </summary>
    public static class SortChannelInfo
    {
        /// <summary>
        /// チャンネルリストを並び替えます．
        /// </summary>
        /// <param name="channelList">チャンネルリスト</param>
        /// <param name="type">順序群指定</param>
        public static void Sort(List<Ixtevik.TVList.ChannelInfoLocal> channelList, ProgramListType type)
        {
            // A null list is left alone; List.Sort is not stable, so items with equal keys may
            // change order.
            channelList?.Sort(CreateChannelInfoLocalComparer(type));
        }

        /// <summary>
        /// チャンネルリストを並び替えます．
        /// </summary>
        /// <param name="channelList">チャンネルリスト</param>
        /// <param name="type">順序群指定</param>
        public static void Sort(List<DigitalTV.ChannelInfo> channelList, ProgramListType type)
        {
            channelList?.Sort(CreateChannelInfoComparer(type));
        }

        /// <summary>
        /// ChannelInfo 比較子を作成します．
        /// </summary>
        /// <param name="type">順序群指定</param>
        private static ChannelInfoComparer<DigitalTV.ChannelInfo> CreateChannelInfoComparer(ProgramListType type) => new ChannelInfoComparer<DigitalTV.ChannelInfo>(type)
        {
            GetKey = info => info.ServiceId
        };

        /// <summary>
        /// ChannelInfoLocal 比較子を作成します．
        /// </summary>
        /// <param name="type">順序群指定</param>
        private static ChannelInfoComparer<Ixtevik.TVList.ChannelInfoLocal> CreateChannelInfoLocalComparer(ProgramListType type) => new ChannelInfoComparer<Ixtevik.TVList.ChannelInfoLocal>(type)
        {
            GetKey = info => info.ServiceId
        };
    }
}
