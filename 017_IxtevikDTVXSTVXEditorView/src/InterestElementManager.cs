/*
 * One process-wide object, set by the slider's markers and read by the chapter control panel. The
 * setter ignores a reassignment of the same reference, so InterestChanged fires only on a real
 * change, passing the new value on the setter's thread.
 */
using System;

namespace Ixtevik.DTV_X.STVXEditor.View
{
    /// <summary>
    /// 操作の対象として注目している要素 (クリックしたスライダーの区間マーカー)。
    /// GOP 送り・戻しはこの要素の区間に働く。無いときは null
    /// </summary>
    public static class InterestElementManager
    {
        private static object s_interest;

        /// <summary>注目している要素が変わった (引数は新しい要素、無ければ null)</summary>
        public static event Action<object> InterestChanged;

        public static object Interest
        {
            get { return s_interest; }
            set
            {
                if (ReferenceEquals(s_interest, value))
                {
                    return;
                }
                s_interest = value;
                Action<object> handler = InterestChanged;
                if (handler != null)
                {
                    handler(value);
                }
            }
        }
    }
}
