/*
 * Holds the pair passed when the reservation panel opens: the kind of opening and the content it
 * applies to. RemoconCustomReservationInfo.initialize reads both.
 */
using System;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.RemoconWindow.ReservationInfo
{
    public class CustomReservationInfoOpeningParam
    {
        private CustomReservationInfoType m_type;
        private ContentMetadata m_data;

        public ContentMetadata Data { get { return this.m_data; } }

        public CustomReservationInfoType Type { get { return this.m_type; } }

        public CustomReservationInfoOpeningParam(CustomReservationInfoType type, ContentMetadata data)
        {
            this.m_type = type;
            this.m_data = data;
        }
    }
}
