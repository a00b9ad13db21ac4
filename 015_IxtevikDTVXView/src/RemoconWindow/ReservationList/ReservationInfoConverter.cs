/*
 * Turns reservation properties into display text or visibility values for a reservation list
 * through WPF binding. The binding's ConverterParameter names the source property. Convert looks
 * that name up in a static table of lambdas shared by every instance, and the matching lambda
 * casts the bound value to the type it expects and formats it. Times show seconds only when they
 * are non-zero, spans print as hour and minute counts, channel numbers hide the uint.MaxValue
 * marker, and recording modes map to short or bracketed labels. Conversion runs one way only,
 * because ConvertBack always throws.
 */
namespace Ixtevik.DTV_X.View.RemoconWindow.ReservationList {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Ixtevik.DigitalTV.Type;
    using Ixtevik.DTV_X.Config;
    using Ixtevik.DTV_X.Types;
    using Ixtevik.DTV_X.View.SubWindow;
    using Ixtevik.DTV_X.ViewModel;

    /// <summary>
    /// 予約情報表示用の型変換を行うクラスです。
    /// </summary>
    internal class ReservationInfoConverter : System.Windows.Data.IValueConverter {
        #region フィールド定義

        /// <summary>
        /// 型変換で行う変換処理をディレゲートとして登録している列挙子に
        /// 処理を追加登録する場合は、それぞれのプロセスで実装してください。
        /// </summary>
        private static Dictionary<string, Converter<object, object>> s_converters = new Dictionary<string, Converter<object, object>>(16) {
            {"IsDuplicatedReservation", value =>ContentInfoConverter.ToVisibility((bool)value)},
            {"IsPreparing", value => ContentInfoConverter.ToVisibility((ReservationState)value == ReservationState.PrepareExecute)},
            {"IsExecuting", value => ContentInfoConverter.ToVisibility((ReservationState)value == ReservationState.Execute)},
            {"IsReserve", value => ContentInfoConverter.ToVisibility((uint)value == uint.MaxValue)},
            {"StartTime",value =>{ DateTime startTime=(DateTime)value;return startTime.Second==0?startTime.ToString("yyyy/M/d(ddd) H:mm").Trim():startTime.ToString("yyyy/M/d(ddd) H:mm:ss").Trim();}},
            {"EndTime", value =>{ DateTime endTime=(DateTime)value;return endTime.Second==0?endTime.ToString("H:mm").Trim():endTime.ToString("H:mm:ss").Trim(); } },
            {"Duration",value =>{
                    // Unlike the other entries, this one returns an empty string for a value that
                    // is not a TimeSpan instead of throwing a cast exception.
                    if (!(value is TimeSpan)) return string.Empty;
                    TimeSpan ts=(TimeSpan)value;
                    // The final Trim removes the leading space before the opening bracket.
                    System.Text.StringBuilder sb=new System.Text.StringBuilder(" (");
                    // Days are folded into hours so that spans longer than a day stay in one hour
                    // count, and seconds are dropped. Example: 1 day 2 h 5 min gives hours 26 and
                    // the text "(26時間5分)", while 45 min gives "(45分)".
                    int hours=ts.Days*24+ts.Hours;
                    int minutes=ts.Minutes;
                    if (hours>0) {
                        // The d format does not pad, so 1 h 5 min prints "1時間5分", not "1時間05分".
                        sb.AppendFormat("{0:d}時間{1:d}分",hours,minutes);
                    } else {
                        sb.AppendFormat("{0:d}分",minutes);
                    }
                    sb.Append(")");
                    return sb.ToString().Trim();
                }
            },
            {"Broadcasting",value =>{
                    string broadcasting=string.Empty;
                    BroadcastingType broadcastingType=(BroadcastingType)value;
                    // Any broadcasting type other than TR, BS and CS returns an empty string.
                    switch (broadcastingType) {
                        case BroadcastingType.TR:
                            broadcasting="地上D";
                            break;
                        case BroadcastingType.BS:
                            broadcasting="ＢＳ";
                            break;
                        case BroadcastingType.CS:
                            broadcasting="ＣＳ";
                            break;
                        default:
                            return string.Empty;
                    }
                    return broadcasting.Trim();
                }
            },
            {"DigitalNumber", value =>{
                    uint number = (uint)value;
                    // uint.MaxValue marks a missing number and shows as nothing. Other numbers are
                    // zero-padded to three digits, so 4 becomes "004" and 1234 stays "1234".
                    if (uint.MaxValue == number) return string.Empty;
                    return string.Format("{0:D3}", number).Trim();
                }
            },
            {"BranchNumber", value =>{
                    uint number = (uint)value;
                    // A branch number that is present gets a leading hyphen, so 2 becomes "-2",
                    // ready to follow the three-digit channel number.
                    return uint.MaxValue==number?string.Empty:"-"+number.ToString().Trim();
                }
            },
            {"GenreInforList", value =>{
                    string genreName="";
                    // The as cast gives null for any value that is not a genre list. That value
                    // then falls through to the "なし" label, the same as an empty list or an empty
                    // first genre name.
                    List<Ixtevik.DigitalTV.Genre> genreList=value as List<Ixtevik.DigitalTV.Genre>;
                    if (null!=genreList && genreList.Count>=1) {
                        // Only the first genre is shown, and any further entries are ignored.
                        Ixtevik.DigitalTV.Genre genre=genreList[0];
                        genreName=genre.GenreName;
                    }
                    return string.IsNullOrEmpty(genreName)?"なし":genreName.Trim();
                }
            },
            {"ReserveRecordMode", value =>{
                    string reserveRecordMode=null;
                    RecordMode recordMode=(RecordMode)value;
                    // Each AVC mode maps to a two-letter code: AVC_H to HX, AVC_M to HS, AVC_L to
                    // HL and AVC_LL to HE. DR keeps its own name.
                    switch (recordMode) {
                        case RecordMode.DR:
                            reserveRecordMode = "DR";
                            break;
                        case RecordMode.AVC_H:
                            reserveRecordMode = "HX";
                            break;
                        case RecordMode.AVC_M:
                            reserveRecordMode = "HS";
                            break;
                        case RecordMode.AVC_L:
                            reserveRecordMode = "HL";
                            break;
                        case RecordMode.AVC_LL:
                            reserveRecordMode = "HE";
                            break;
                    }
                    return reserveRecordMode.Trim();
                }
            },
            {"RecordModeSetting", value =>{
                    string recordModeSetting = null;
                    RecordMode recordMode=(RecordMode)value;
                    switch (recordMode) {
                        case RecordMode.DR:
                            recordModeSetting = "[DR(最高画質)]";
                            break;
                        case RecordMode.AVC_H:
                            recordModeSetting = "[HX(高画質)]";
                            break;
                        case RecordMode.AVC_M:
                            recordModeSetting = "[HS(長時間)]";
                            break;

                        case RecordMode.AVC_L:
                            recordModeSetting = "[HL(超長時間1)]";
                            // The AVC_L label depends on the configured disabled recording mode,
                            // which is read on every conversion. A change in AppConfig therefore
                            // shows at the next binding update.
                            if(AppConfig.GetDisabledRecMode == DisabledRecMode.GR) {
                                recordModeSetting = "[HL(超長時間)]";
                            }
                            break;
                        case RecordMode.AVC_LL:
                            recordModeSetting = "[HE(超長時間2)]";
                            break;
                    }
                    return recordModeSetting.Trim();
                }
            },
            {"PrimaryPartitionRecordableTime", value=>{
                // Uses the same hour and minute formatting as Duration but without parentheses.
                // This entry casts directly, so a value that is not a TimeSpan throws.
                TimeSpan timeStpan = (TimeSpan)value;
                int hours = timeStpan.Days * 24 + timeStpan.Hours;
                int minutes = timeStpan.Minutes;
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                if (hours > 0) {
                    builder.AppendFormat("{0:d}時間{1:d}分", hours, minutes);
                } else {
                    builder.AppendFormat("{0:d}分", minutes);
                }
                return builder.ToString().Trim();
                }
            },
        };
        #endregion

        #region IValueConverterメンバ
        /// <summary>
        /// 値の変換。
        /// </summary>
        /// <param name="value">バインディング ソースによって生成された値の値</param>
        /// <param name="targetType">バインディング ターゲット プロパティの型</param>
        /// <param name="parameter">使用するコンバータ パラメータ。</param>
        /// <param name="culture">コンバータで使用するカルチャ。文字列型で渡して下さい。</param>
        /// <returns>
        /// ターゲット プロパティに転送される値。
        /// </returns>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The parameter must be a string key registered in the table. An unknown key throws
            // KeyNotFoundException, and a null or non-string parameter becomes a null key through
            // the as cast, which throws ArgumentNullException. The culture argument is ignored, so
            // the day names in StartTime follow the thread's current culture.
            return s_converters[parameter as string](value);
        }

        /// <summary>
        /// 値の逆変換。
        /// </summary>
        /// <param name="value">バインディング ターゲットによって生成された値</param>
        /// <param name="targetType">変換後の型。</param>
        /// <param name="parameter">使用するコンバータ パラメータ。</param>
        /// <param name="culture">コンバータで使用するカルチャ。文字列型で渡して下さい。</param>
        /// <returns>
        /// ソースに転送される値。
        /// </returns>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Bindings that use this converter must not write back to the source, because any
            // reverse conversion throws here.
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
