// Plain stand-in for the recommendation and viewing-analytics cloud service (Ixtevik.CognitiveModel),
// a sign-in service that is not in this tree and cannot be reached from here. It answers as the
// service does while no user is signed in: it holds no recommendations, preview points or programme
// images, accepts no reservations, and the client keeps its hourly schedule of server updates.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixtevik.CognitiveModel
{
    /// <summary>Broadcast wave of a programme, as the service names it.</summary>
    public enum Broadcasting { Other, TR, BS, CS, ADTV }

    /// <summary>A programme the service names: its broadcast, service and start time.</summary>
    public class UserRecommendedProgram
    {
        public Broadcasting Broadcasting { get; set; }

        public uint ServiceId { get; set; }

        public DateTime StartTime { get; set; }
    }

    public class CognitiveService
    {
        /// <summary>How often the client synchronises with the server.</summary>
        private static readonly TimeSpan ServerUpdateInterval = TimeSpan.FromHours(1);

        private static readonly CognitiveService s_instance = new CognitiveService();

        private CognitiveService()
        {
        }

        public static CognitiveService Instance
        {
            get { return s_instance; }
        }

        /// <summary>Whether a user is signed in: never, here.</summary>
        public bool IsSignedIn
        {
            get { return false; }
        }

        /// <summary>When the client next synchronises with the server.</summary>
        public DateTime GetNextServerUpdateTime()
        {
            return DateTime.Now + ServerUpdateInterval;
        }

        /// <summary>The signed-in user's recommended programmes, at most maxCount; null without a signed-in user.</summary>
        public Task<HashSet<UserRecommendedProgram>> GetUserRecommendedProgramsAsync(uint maxCount)
        {
            return Task.FromResult<HashSet<UserRecommendedProgram>>(null);
        }

        /// <summary>Preview points of the services by service id; null without a signed-in user.</summary>
        public Task<Dictionary<ushort, uint>> GetPreviewPointsAsync(Broadcasting broadcasting, IEnumerable<ushort> serviceIds)
        {
            return Task.FromResult<Dictionary<ushort, uint>>(null);
        }

        /// <summary>Images (JPEG) of the programmes; null without a signed-in user.</summary>
        public Task<Dictionary<UserRecommendedProgram, byte[]>> GetProgramImagesAsync(IEnumerable<UserRecommendedProgram> programs)
        {
            return Task.FromResult<Dictionary<UserRecommendedProgram, byte[]>>(null);
        }

        /// <summary>Sends reservations of these programmes; false (not sent) without a signed-in user.</summary>
        public Task<bool> SendAddReservationsAsync(IEnumerable<UserRecommendedProgram> programs)
        {
            return Task.FromResult(false);
        }

        /// <summary>Withdraws the reservations of these programmes; false (not sent) without a signed-in user.</summary>
        public Task<bool> SendDeleteReservationsAsync(IEnumerable<UserRecommendedProgram> programs)
        {
            return Task.FromResult(false);
        }
    }
}
