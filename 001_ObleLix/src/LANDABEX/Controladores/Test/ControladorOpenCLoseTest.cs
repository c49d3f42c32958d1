namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// The manual open/close of the breaker must not be used while a test runs: a test run locks
    /// it here and unlocks it when it ends. The app has no open/close page of its own, so the lock
    /// is only kept as state.
    /// </summary>
    public class ControladorOpenCLoseTest
    {
        internal bool IsBlocked { get; private set; }

        internal void BlockScreen(bool _blocked)
        {
            IsBlocked = _blocked;
        }
    }
}
