/*
 * Holds what a CAS info view shows: the device info, a card-inserted flag, and the card ID. The
 * card ID is reformatted once, in the constructor, into five dash-separated groups of four
 * characters. All three values are read-only after construction.
 */
using Ixtevik.DigitalTV;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    public class CasInfoViewModel
    {
        private readonly DeviceInfo m_deviceInfo;
        private readonly string m_casId;
        private readonly bool m_isInserted;

        public CasInfoViewModel(DeviceInfo deviceInfo, string casId, bool isInserted)
        {
            m_isInserted = isInserted;
            m_deviceInfo = deviceInfo;
            m_casId = this.ConvertCasId(casId);
        }

        public DeviceInfo DeviceInfo
        {
            get
            {
                return m_deviceInfo;
            }
        }

        public string CasId
        {
            get
            {
                return m_casId;
            }
        }

        public bool IsInserted
        {
            get
            {
                return m_isInserted;
            }
        }
        
        private string NotInsertedString
        {
            get
            {
                return "カードが挿入されていません";
            }
        }

        /// <summary>
        /// Null or empty input gives the NotInsertedString text. Otherwise the first 20 characters
        /// are split into groups of four, so "12345678901234567890" becomes
        /// "1234-5678-9012-3456-7890", and anything past the twentieth character is dropped. Input
        /// of 1 to 19 characters makes Substring throw; that is traced and gives an empty string.
        /// </summary>
        private string ConvertCasId(string casId)
        {
            if (string.IsNullOrEmpty(casId) == true)
            {
                return NotInsertedString;
            }
            try
            {
                return casId.Substring(0, 4) + "-" +
                    casId.Substring(4, 4) + "-" +
                    casId.Substring(8, 4) + "-" +
                    casId.Substring(12, 4) + "-" +
                    casId.Substring(16, 4);
            }
            catch (System.ArgumentOutOfRangeException ex)
            {
                AppTrace.Error(ex.Message, "[ViewModel][CasInfo]");
                return string.Empty;
            }
        }
    }
}
