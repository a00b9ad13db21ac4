/*
 * Backs the reception-area settings page with one lazily created shared instance. The instance
 * loads the area from AppSetting, lets the page change it and writes it back. ReadSettings and
 * WriteSettings override the base class hooks. Between those two calls, the AreaCode setter raises
 * IsSettingChanged so the page is known to hold an unsaved edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 受信地域の設定ページ (初回設定の最初のページ。チャンネルスキャンはこの地域で行う)
    /// </summary>
    public class TunerPreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "受信地域";
        private const string _preface = "地上デジタル放送を受信する地域を選んでください。\n地域を変更したときは、チャンネルスキャンをやり直してください。";

        /// <summary>
        /// Created by the first GetInstance call and reused afterwards, so the chosen area stays in
        /// memory when the page is left and reopened.
        /// </summary>
        private static TunerPreferViewModel _tunerPreferViewModel;

        private AreaCode m_areaCode = AreaCode.None;

        private TunerPreferViewModel()
        {
        }

        public static TunerPreferViewModel GetInstance()
        {
            if (_tunerPreferViewModel == null)
            {
                _tunerPreferViewModel = new TunerPreferViewModel();
            }
            return _tunerPreferViewModel;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public string Preface
        {
            get { return _preface; }
        }

        /// <summary>
        /// 選べる地域 (未設定を除く)
        /// </summary>
        public IList<AreaCode> AreaCodeList
        {
            // Builds a new list on every read. It holds every AreaCode value except None, sorted
            // by numeric value rather than by declaration order.
            get { return Enum.GetValues(typeof(AreaCode)).Cast<AreaCode>().Where(code => code != AreaCode.None).OrderBy(code => (int)code).ToList(); }
        }

        /// <summary>
        /// 受信地域
        /// </summary>
        public AreaCode AreaCode
        {
            get { return m_areaCode; }
            set
            {
                // Assigning the current value returns here, so it neither marks the page changed
                // nor raises a notification.
                if (m_areaCode == value)
                {
                    return;
                }
                m_areaCode = value;
                IsSettingChanged = true;
                OnPropertyChanged("AreaCode");
            }
        }

        protected override int ReadSettings()
        {
            // Writes the field directly, not through the setter, so loading stored settings never
            // sets IsSettingChanged. The explicit notification still refreshes the bound view.
            m_areaCode = AppSetting.AreaCode;
            OnPropertyChanged("AreaCode");
            return (int)Result.SUCCESS;
        }

        protected override int WriteSettings()
        {
            AppTrace.Debug("受信地域: " + m_areaCode, CATEGORY);
            AppSetting.AreaCode = m_areaCode;
            return (int)Result.SUCCESS;
        }
    }
}
