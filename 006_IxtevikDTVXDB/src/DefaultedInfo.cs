using System;
using System.Runtime.Serialization;

namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// A stored info class whose fields have defaults (set by ResetDB).
    /// </summary>
    [Serializable]
    public abstract class DefaultedInfo
    {
        /// <summary>
        /// Sets every field to its default.
        /// </summary>
        public abstract void ResetDB(Company company);

        /// <summary>
        /// DBManager passes the company as the context: a field that an older file lacks keeps its default.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            if (context.Context is Company)
            {
                ResetDB((Company)context.Context);
            }
        }
    }
}
