using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV;
using AppRecordState = Ixtevik.DTV_X.Types.AppRecordState;
using AppReservationType = Ixtevik.DTV_X.Types.AppReservationType;
using AppRepeatType = Ixtevik.DTV_X.Types.AppRepeatType;
using AppExtractionState = Ixtevik.DTV_X.Types.AppExtractionState;
using AppEditorialState = Ixtevik.DTV_X.Types.EditorialState;
using RecordMode = Ixtevik.DTV_X.Types.RecordMode;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>予約情報のインターフェース</summary>
    public interface IReserve
    {
        #region 予約情報
        /// <summary>時刻予約登録API呼び出し</summary>
        int SetTimerReservation(AppReservationType reservationType, uint channelServiceId, DateTime startTime, TimeSpan duration,
            AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, string title, bool trackEvent, long iCommandReservationId, out uint reservationId);
        /// <summary>時刻予約修正API呼び出し</summary>
        int SetTimerReservation(uint reservationId, uint channelServiceId, DateTime startTime, TimeSpan duration,
            AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, string title, bool trackEvent, bool enableAutoChange);
        /// <summary>番組予約登録API呼び出し</summary>
        int SetProgramReservation(AppReservationType reservationType, ProgramInfo programInfo, AppRepeatType repeatType,
            RecordMode recordMode, bool isCheckDuplication, bool isDetachable, int autoRecordReserveConditionId, long iCommandReservationId, out uint reservationId);
        /// <summary>番組予約修正API呼び出し</summary>
        int SetProgramReservation(uint reservationId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable);
        /// <summary>番組予約登録 (リレー番組を追従するかを指定する)</summary>
        int SetProgramReservation(AppReservationType reservationType, ProgramInfo programInfo, AppRepeatType repeatType,
            RecordMode recordMode, bool isCheckDuplication, bool isDetachable, int autoRecordReserveConditionId, bool isFollowRelayProgram, out uint reservationId);
        /// <summary>番組予約修正 (リレー番組を追従するかを指定する)</summary>
        int SetProgramReservation(uint reservationId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, bool isFollowRelayProgram);
        /// <summary>繰り返し予約の次の１回を飛ばす</summary>
        int SkipRepeatReservation(uint reservationId);
        /// <summary>予約情報取得API呼び出し</summary>
        int GetReservationInfo(uint reservationId, out ReservationInfoEx reservationInfo);
        /// <summary>予約リスト取得API呼び出し</summary>
        int GetReservationList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems, out List<ReservationInfoEx> reservationList);
        /// <summary>予約リスト(指定時刻内の予約) 取得</summary>
        int GetReservationList(DateTime startTime, DateTime endTime, out List<ReservationInfoEx> list);
        /// <summary>予約リスト(指定時刻内に開始する予約) 取得</summary>
        int GetStartReservationList(DateTime startTime, DateTime endTime, out List<ReservationInfoEx> list);
        /// <summary>予約削除API呼び出し</summary>
        int DeleteReservation(uint reservationId);
        /// <summary>予約を複数件削除API呼び出し</summary>
        int DeleteReservations(uint[] reservationIds);
        /// <summary>予約重複チェックタイマー設定API呼び出し</summary>
        int SetTimerForCheckDuplication(uint reservationId);
        /// <summary>直近の予約を取得する</summary>
        ReservationInfoEx GetNearestReservation();
        /// <summary>実行中の予約を取得する</summary>
        ReservationInfoEx[] GetCurrentReservation();
        /// <summary>番組スキャン予約の時刻を取得する</summary>
        DateTime? GetProgramScanReservation();
        /// <summary>現在の予約と重複するすべての予約ID取得API呼び出し</summary>
        int GetDuplicatedReservation(uint reservationId, out List<uint> duplicatedReservation);
        /// <summary>追加された予約の重複をチェックする</summary>
        void CheckAddedReservation(uint reservationId);
        /// <summary>更新された予約の重複をチェックする</summary>
        void CheckUpdatedReservation(uint reservationId);
        /// <summary>継続録画予約を今の周期で動作することができるか再スキャンして、予約を削除する</summary>
        int RescanSeriesReservation();
        /// <summary>時刻予約を番組予約に変更する</summary>
        int SwitchTimerReservationToProgramReservation();
        /// <summary>時刻予約を番組予約に変更する</summary>
        int SwitchTimerReservationToProgramReservation(uint preReservationId, out uint afterReservationId);
        /// <summary>時刻予約を番組予約に変更するときのブロッキング予約ID</summary>
        uint BlockingSwitchReservationId { get; set; }

        /// <summary>自動録画予約を番組予約に変更する</summary>
        int SwitchAutoRecordReservationToProgramReservation(ReservationInfoEx reservationInfo);

        /// <summary>予約済みのタイトル文字列に埋め込んである"(未)"文字列や"(新)"文字列を除去する</summary>
        string RemoveUntakenProgramInfoSuffix(string reservationTitle);

        /// <summary>重複判定の結果、契約予約であった場合はtrueを返す</summary>
        bool IsDuplicatedContractReservationId(uint reservationId);

        #endregion
    }
}
