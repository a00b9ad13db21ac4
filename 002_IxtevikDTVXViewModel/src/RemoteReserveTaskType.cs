/*
 * Lists the kinds of remote recording-reservation task processing (set, delete and update), with
 * Unknown as zero for when no such processing is under way.
 */
namespace Ixtevik.DTV_X.ViewModel {
    using Ixtevik.Common;
    using Ixtevik.DigitalTV;
    using System.Windows;
    using Ixtevik.DTV_X.Model;
    using Ixtevik;
    using Ixtevik.Tracer;

    /// <summary>
    /// リモート予約タスクの処理の種類
    /// </summary>
    public enum RemoteReserveTaskType {
        Unknown = 0,        // 取得処理中以外
        SetRemoteReservation = 1,        // リモート予約タスクのポッピング処理(リモート録画予約設定)
        DeleteRemoteReservation = 2,        // リモート予約タスクのポッピング処理中(リモート録画予約削除)
        UpdateRemoteReservation = 3,    // リモート予約タスクのポッピング処理中(リモート録画予約更新)
    }
}
