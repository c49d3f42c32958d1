/*
 * Plain holder for user-entered station, circuit, breaker and operator strings, all starting
 * empty, plus a phase-name index that starts at 1.
 */
namespace ObleLix.Settings
{
    public class UserSettings
    {
        #region members
        public byte IndexPhaseNames { get; set; } = 1;

        public string StationName { get; set; } = string.Empty;

        public string CircuitName { get; set; } = string.Empty;

        public string BreakerReference { get; set; } = string.Empty;

        public string BreakerModel { get; set; } = string.Empty;

        public string OperatorId { get; set; } = string.Empty;

        #endregion
    }
}
