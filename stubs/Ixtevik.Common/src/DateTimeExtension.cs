// Stands in for the maker's common library (Ixtevik.Common), which is not in this tree:
// the DateTime extension the view models use to hand times to the remote UI.
using System;

namespace Ixtevik.Common
{
    public static class DateTimeExtension
    {
        /// <summary>Unix time (seconds since 1970-01-01 UTC) of a time; a time of unspecified kind is taken as local.</summary>
        public static long ToUnixTime(this DateTime dateTime)
        {
            DateTime utc = dateTime.Kind == DateTimeKind.Utc ? dateTime : dateTime.ToUniversalTime();
            return new DateTimeOffset(utc).ToUnixTimeSeconds();
        }
    }
}
