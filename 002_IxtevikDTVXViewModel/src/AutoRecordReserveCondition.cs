/*
 * Holds a numeric id and a search condition name, both fixed by the constructor and exposed only
 * through getters, in a serializable class.
 */
using System;

namespace Ixtevik.DTV_X.ViewModel
{
    [Serializable]
    public class AutoRecordReserveCondition
    {
        private int m_id;
        public int Id { get { return m_id; } }

        private string m_searchConditionName;
        public string SearchConditionName { get { return m_searchConditionName; } }

        public AutoRecordReserveCondition(int id, string searchConditionName)
        {
            m_id = id;
            m_searchConditionName = searchConditionName;
        }
    }
}
