/*
 * Wraps the shared cloud service to fetch recommendations, preview points and program images, and
 * to send reservations. Image requests run in the background and are keyed by broadcast type,
 * service id and start time. Each image is cached together with the program's end time, set on the
 * program, and announced through ProgramThumbnailUpdate one program at a time.
 * SetProgramInfoFromCache reads this cache, and CleanupExpiredCache drops entries whose end time
 * has passed. Reservation sends are skipped when not signed in; otherwise they run in the
 * background with optional retries and log failures instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Ixtevik.CognitiveModel;
using Ixtevik.Common;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;
using Ixtevik.WebSocket;
using Ixtevik.WebSocket.Data;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// クラウド機能(おすすめ・視聴分析サービス)のラッパー。
    /// 番組画像のキャッシュ、おすすめ番組・視聴ポイントの問い合わせ、予約の送信を行う。
    /// </summary>
    public class CognitiveWrapper
    {
        /// <summary>ログカテゴリ</summary>
        private static readonly string Category = "[VM:CognitiveWrap]";

        /// <summary>送信に失敗した予約を再送する回数</summary>
        private const int SendRetryCount = 3;

        /// <summary>再送の間隔</summary>
        private static readonly TimeSpan SendRetryInterval = TimeSpan.FromSeconds(10);

        /// <summary>クラウドサービス</summary>
        private readonly CognitiveService service_ = CognitiveService.Instance;

        /// <summary>番組画像のキャッシュ(キーは放送波・サービスID・開始時刻、値は画像と番組終了時刻)</summary>
        private readonly ConcurrentDictionary<string, Tuple<byte[], DateTime>> thumbnailCache_ =
            new ConcurrentDictionary<string, Tuple<byte[], DateTime>>();

        /// <summary>番組サムネイル更新通知(引数は画像を設定した番組)</summary>
        public event DtvEventHandler ProgramThumbnailUpdate;

        /// <summary>
        /// 番組サムネイルを表示する設定かどうか
        /// </summary>
        public bool IsProgramThumbnailEnable
        {
            get
            {
                IAppSetting setting = LayerManager.GetInstance().IAppSetting;
                // Returns false when no app setting is available.
                return setting != null && setting.IsProgramThumbnailEnable;
            }
        }

        /// <summary>
        /// 次にクラウドサーバと同期する時刻
        /// </summary>
        public DateTime GetNextServerUpdateTime()
        {
            return service_.GetNextServerUpdateTime();
        }

        /// <summary>
        /// ユーザーのおすすめ番組を取得する(最大 maxCount 件、取得できないときは null)
        /// </summary>
        public Task<HashSet<UserRecommendedProgram>> GetUserRecommendedProgramsAsync(uint maxCount)
        {
            return service_.GetUserRecommendedProgramsAsync(maxCount);
        }

        /// <summary>
        /// サービスごとの視聴ポイントを取得する(取得できないときは null)
        /// </summary>
        public Task<Dictionary<ushort, uint>> GetPreviewPoint(BroadcastType type, List<ushort> serviceIds)
        {
            // The BroadcastType goes through the utility conversion first, then through
            // ToBroadcasting to the cloud's enum.
            return service_.GetPreviewPointsAsync(ToBroadcasting(Utility.Convert.ToBroadcastingType(type)), serviceIds);
        }

        /// <summary>
        /// キャッシュにある番組画像を番組情報に設定する
        /// </summary>
        /// <param name="program">番組情報</param>
        /// <param name="onlyNeeded">true のとき needThumbnail の番組にだけ画像を設定する</param>
        /// <returns>キャッシュに番組情報があったとき true</returns>
        public bool SetProgramInfoFromCache(Program program, bool onlyNeeded)
        {
            string key = ToCacheKey(program);
            Tuple<byte[], DateTime> entry;
            // A program with no service info or start date has no key, so it never matches the
            // cache.
            if (key == null || !thumbnailCache_.TryGetValue(key, out entry))
            {
                return false;
            }
            // Returns true whenever an entry exists, even when onlyNeeded leaves a program that
            // does not need a thumbnail unchanged.
            if (!onlyNeeded || program.needThumbnail)
            {
                // Replaces any existing ThumbnailInfo. The byte array is the same one held in the
                // cache.
                program.thumbnailInfo = new ThumbnailInfo { image = entry.Item1 };
            }
            return true;
        }

        /// <summary>
        /// 番組画像をクラウドに要求する。届いた画像はキャッシュし、番組ごとに ProgramThumbnailUpdate で通知する。
        /// </summary>
        /// <param name="programs">needThumbnail の番組の画像を要求する</param>
        public void GetProgramsInfoRequest(IEnumerable<Program> programs)
        {
            Dictionary<string, Program> requests = new Dictionary<string, Program>();
            foreach (Program program in programs.Where(p => p != null && p.needThumbnail))
            {
                string key = ToCacheKey(program);
                if (key != null)
                {
                    // Keyed by the cache key, so programs sharing a key produce one request, and
                    // the last such program wins.
                    requests[key] = program;
                }
            }
            // Returns without starting a background task when no program needs an image.
            if (requests.Count == 0)
            {
                return;
            }

            // Runs on the thread pool, so the method returns before any image arrives, and the
            // update events fire on that thread.
            Task.Run(async () =>
            {
                try
                {
                    // ToUserRecommendedProgram reads serviceInfo and startDate.Value, which a
                    // non-null key has already shown to be present.
                    Dictionary<string, UserRecommendedProgram> targets = requests.ToDictionary(r => r.Key, r => ToUserRecommendedProgram(r.Value));
                    Dictionary<UserRecommendedProgram, byte[]> images = await service_.GetProgramImagesAsync(targets.Values).ConfigureAwait(false);
                    if (images == null)
                    {
                        AppTrace.Debug("[INFO] GetProgramsInfoRequest, no images from the service.", Category);
                        return;
                    }
                    foreach (KeyValuePair<string, UserRecommendedProgram> target in targets)
                    {
                        byte[] image;
                        // A program with no returned image, or a null one, is skipped and not
                        // cached.
                        if (!images.TryGetValue(target.Value, out image) || image == null)
                        {
                            continue;
                        }
                        Program program = requests[target.Key];
                        // The indexer overwrites an existing entry for the same key.
                        thumbnailCache_[target.Key] = Tuple.Create(image, ToEndTime(program));
                        program.thumbnailInfo = new ThumbnailInfo { image = image };
                        // Each program gets its own event, carrying a one-element read-only
                        // collection.
                        ProgramThumbnailUpdate?.Invoke(this, new ReadOnlyCollection<object>(new List<object>() { program }));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions inside the background task are logged and not rethrown, so the
                    // caller never sees them.
                    AppTrace.Error("[EXCEPTION] GetProgramsInfoRequest, " + ex.ToString(), Category);
                }
            });
        }

        /// <summary>
        /// 放送の終わった番組の画像をキャッシュから破棄する
        /// </summary>
        public void CleanupExpiredCache()
        {
            DateTime now = DateTime.Now;
            // ConcurrentDictionary allows removal while it is being enumerated, so entries can be
            // dropped inside this loop.
            foreach (KeyValuePair<string, Tuple<byte[], DateTime>> entry in thumbnailCache_)
            {
                // An entry is dropped once its stored end time is earlier than the current local
                // time.
                if (entry.Value.Item2 < now)
                {
                    Tuple<byte[], DateTime> removed;
                    thumbnailCache_.TryRemove(entry.Key, out removed);
                }
            }
        }

        /// <summary>
        /// 予約した番組をクラウドに送る
        /// </summary>
        /// <param name="contents">予約の番組</param>
        /// <param name="retry">失敗したとき再送するか</param>
        public void SendAddReservations(IEnumerable<ContentMetadata> contents, bool retry)
        {
            // The service's send method is passed as the delegate, so both send methods share the
            // filtering and retry logic.
            Send("SendAddReservations", contents, retry, service_.SendAddReservationsAsync);
        }

        /// <summary>
        /// 予約を解除した番組をクラウドに送る
        /// </summary>
        /// <param name="contents">予約を解除する番組</param>
        /// <param name="retry">失敗したとき再送するか</param>
        public void SendDeleteReservations(IEnumerable<ContentMetadata> contents, bool retry)
        {
            Send("SendDeleteReservations", contents, retry, service_.SendDeleteReservationsAsync);
        }

        /// <summary>
        /// 番組をクラウドに送る(サインインしていないときは送らない)
        /// </summary>
        private void Send(string name, IEnumerable<ContentMetadata> contents, bool retry,
            Func<IEnumerable<UserRecommendedProgram>, Task<bool>> send)
        {
            if (contents == null)
            {
                return;
            }
            // Null entries are dropped, and only broadcast type, service id and start time are
            // sent.
            List<UserRecommendedProgram> programs = contents.Where(cm => cm != null).Select(cm => new UserRecommendedProgram
            {
                Broadcasting = ToBroadcasting(cm.BroadcastingType),
                ServiceId = cm.ServiceId,
                StartTime = cm.ProgramStartTime,
            }).ToList();
            if (programs.Count == 0)
            {
                return;
            }
            // When not signed in, the programs are logged and discarded, with no later resend.
            if (!service_.IsSignedIn)
            {
                AppTrace.Debug(string.Format("[INFO] {0}, not signed in, {1} programs not sent.", name, programs.Count), Category);
                return;
            }

            Task.Run(async () =>
            {
                // With retry there are 4 attempts, otherwise 1. Four failures mean three 10-second
                // waits, about 30 seconds, before the final error log.
                int attempts = retry ? SendRetryCount + 1 : 1;
                for (int i = 0; i < attempts; i++)
                {
                    try
                    {
                        // A false result and an exception both count as a failed attempt.
                        if (await send(programs).ConfigureAwait(false))
                        {
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        AppTrace.Error(string.Format("[EXCEPTION] {0}, {1}", name, ex), Category);
                    }
                    // No wait follows the last attempt.
                    if (i + 1 < attempts)
                    {
                        await Task.Delay(SendRetryInterval).ConfigureAwait(false);
                    }
                }
                AppTrace.Error(string.Format("[ERROR] {0}, {1} programs could not be sent.", name, programs.Count), Category);
            });
        }

        /// <summary>
        /// 番組情報をクラウドの番組に変換する
        /// </summary>
        private static UserRecommendedProgram ToUserRecommendedProgram(Program program)
        {
            return new UserRecommendedProgram
            {
                Broadcasting = ToBroadcasting(Utility.Convert.ToBroadcastingType((BroadcastType)program.serviceInfo.broadcastType)),
                ServiceId = program.serviceInfo.serviceId,
                StartTime = PixUtility.ToLocalTime(program.startDate.Value),
            };
        }

        /// <summary>
        /// キャッシュのキー(番組を特定できないときは null)
        /// </summary>
        private static string ToCacheKey(Program program)
        {
            if (program == null || program.serviceInfo == null || program.startDate == null)
            {
                return null;
            }
            return string.Format("{0}:{1}:{2}", program.serviceInfo.broadcastType, program.serviceInfo.serviceId, program.startDate.Value);
        }

        /// <summary>
        /// キャッシュの有効期限(番組の終了時刻、不明なときは開始時刻)
        /// </summary>
        private static DateTime ToEndTime(Program program)
        {
            // Falls back to the start time when endDate is null.
            return PixUtility.ToLocalTime((program.endDate ?? program.startDate).Value);
        }

        /// <summary>
        /// 放送波をクラウドの放送波に変換する
        /// </summary>
        private static Broadcasting ToBroadcasting(BroadcastingType type)
        {
            switch (type)
            {
                case BroadcastingType.TR:
                    return Broadcasting.TR;
                case BroadcastingType.BS:
                    return Broadcasting.BS;
                case BroadcastingType.CS:
                    return Broadcasting.CS;
                case BroadcastingType.ADTV:
                    return Broadcasting.ADTV;
                default:
                    // Other and any value outside the four named ones map to Broadcasting.Other.
                    return Broadcasting.Other;
            }
        }
    }
}
