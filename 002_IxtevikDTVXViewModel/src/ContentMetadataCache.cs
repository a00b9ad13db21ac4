/*
 * Keeps a list of content metadata with the time it was stored and reports when it should be
 * refreshed. The list goes stale once the expire span has passed, or, from hour 5 onward, if it
 * was stored on an earlier day or before hour 4 today.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Caching;

namespace Ixtevik.DTV_X.ViewModel
{
    internal class ContentMetadataCache
    {
        public const int StartHour = 4;
        private DateTime createdDate_;
        private List<ContentMetadata> metadatas_;
        /// <summary>
        /// The only constructor always overwrites this five-minute default.
        /// </summary>
        private TimeSpan expire_ = new TimeSpan(0, 5, 0);
        public ContentMetadataCache(List<ContentMetadata> datas, TimeSpan expire)
        {
            createdDate_ = DateTime.Now;
            metadatas_ = datas;
            expire_ = expire;
        }
        public TimeSpan Expire
        {
            get
            {
                return expire_;
            }
            set
            {
                expire_ = value;
            }
        }
        public bool IsExpired
        {
            get
            {
                var now = DateTime.Now;
                // Example: stored at 23:00, checked at 05:00 the next day, it is expired whatever
                // the span.
                if (now.Hour > StartHour)
                {
                    if (now.Date > createdDate_.Date)
                        return true;
                    else if (now.Date == createdDate_.Date)
                    {
                        // Stored at 03:00 and checked at 05:00 the same day, the list is also
                        // expired.
                        if (createdDate_.Hour < StartHour)
                            return true;
                    }
                }
                var span = now - createdDate_;
                return span > Expire;
            }
        }

        public List<ContentMetadata> Cache
        {
            get
            {
                return metadatas_;
            }
            set
            {
                // Assigning a new list restarts its expiry clock.
                createdDate_ = DateTime.Now;
                metadatas_ = value;
            }
        }

    }
}
