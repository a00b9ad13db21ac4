/*
 * Wraps one B-CAS card contract for display in the settings view: device ids, a dash-grouped CAS
 * id, the contract id, the editable contract status, the card state and CasInfo. State-dependent
 * properties compute their display strings from CasState and CasInfo each time they are read.
 * Setting either of those two properties therefore changes what CasId, CasStateString, IsValidCard
 * and CardDiscrimination return. The id itself is formatted only once, in the constructor, through
 * ConvertCasId.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;
using System;
using System.Collections.Generic;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// B-CASカード情報クラス
    /// </summary>
    public class CasContract
    {
        /// <summary>チューナデバイスID</summary>
        private readonly IList<UInt32> m_deviceIds;

        /// <summary>CAS ID</summary>
        private readonly string m_casId;

        /// <summary>契約ID</summary>
        private readonly UInt32 m_casContractId;

        /// <summary>
        /// 有料番組契約状態リスト(あり,なし)
        /// </summary>
        private readonly IList<string> m_casContractStatusList = new List<string>
        {
            // 有料番組契約状態
            "あり",
            "なし"
        };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CasContract(IList<UInt32> deviceIds, string casId, UInt32 casContractId, ContractStatus contractStatus, CasInfo casInfo, CasState casState)
        {
            this.m_deviceIds = deviceIds;
            // Formatting happens here once; CasId later only decides whether to expose the
            // formatted text.
            this.m_casId = this.ConvertCasId(casId);
            this.m_casContractId = casContractId;
            this.ContractStatus = contractStatus;
            this.CasInfo = casInfo;
            this.CasState = casState;
        }

        public IList<UInt32> DeviceIds
        {
            get { return this.m_deviceIds; }
        }

        public string CasId
        {
            get
            {
                String casIdString = string.Empty;

                // The formatted id is shown only for a card in the Valid state; any other state
                // gives an empty string.
                if (this.CasState == CasState.Valid)
                {
                    casIdString = this.m_casId;
                }

                return casIdString;
            }
        }

        public UInt32 CasContractId
        {
            get { return this.m_casContractId; }
        }

        public CasInfo CasInfo { get; set; }

        public CasState CasState { get; set; }

        public string CasStateString
        {
            get
            {
                switch (this.CasState)
                {
                    case CasState.Error:
                        return "使用できないカードです。";
                    case CasState.Invalid:
                        return "無効なカードです。";
                    case CasState.NotInsert:
                        return "カードが挿入されていません。";
                    case CasState.Valid:
                        return "正常です。";
                    default:
                        // A CasState value outside the four handled cases is traced as an error
                        // and shown as an empty string.
                        AppTrace.Error("ありえない状態", "[ViewModel] [Setting]");
                        return "";
                }
            }
        }

        public string CardDiscrimination
        {
            get
            {
                if (this.CasInfo == null)
                {
                    return string.Empty;
                }

                // MakerType becomes the character with that code, and Version is zero-padded to
                // three digits. For example, MakerType 65 and Version 7 give "A007".
                var makerType = Convert.ToChar(this.CasInfo.CasId.MakerType).ToString();
                return makerType + this.CasInfo.CasId.Version.ToString("000");
            }
        }

        public ContractStatus ContractStatus { get; set; }

        public IList<string> CasContractStatusList
        {
            get { return this.m_casContractStatusList; }
        }

        /// <summary>
        /// A card counts as valid only in the Valid state.
        /// </summary>
        public bool IsValidCard
        {
            get
            {
                if (this.CasState != CasState.Valid)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsEnabledCardDiscrimination
        {
            get
            {
                // True whenever CardDiscrimination yields text, which needs a non-null CasInfo.
                if (!string.IsNullOrEmpty(this.CardDiscrimination))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Shown in place of the id when the source id is null or empty.
        /// </summary>
        private string InvalidCasIdString => "不明";

        /// <summary>
        /// CAS IDの文字列を変換する
        /// </summary>
        /// <param name="casId">CAS ID</param>
        /// <returns>変換したCAS ID</returns>
        public string ConvertCasId(string casId)
        {
            if (string.IsNullOrEmpty(casId))
            {
                return this.InvalidCasIdString;
            }

            // Splits the first 20 characters into five groups of four joined by dashes, e.g.
            // "12345678901234567890" becomes "1234-5678-9012-3456-7890". Characters past the 20th
            // are dropped. A non-empty id shorter than 20 characters makes Substring throw
            // ArgumentOutOfRangeException.
            return casId.Substring(0, 4) + "-" + casId.Substring(4, 4) + "-" + casId.Substring(8, 4) + "-" + casId.Substring(12, 4) + "-" + casId.Substring(16, 4);
        }
    }
}
