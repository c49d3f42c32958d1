using System.Threading.Tasks;

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// The time test run (test id 0). Its page, run and plots come with the time-test issue; until
    /// then it has no page, so Init says there is nothing to show.
    /// </summary>
    public partial class ControladorExecuteTimeTest : ControladorExecuteTestBase
    {
        public ControladorExecuteTimeTest() : base()
        {
            TestID = 0;
        }

        public Task<bool> Init()
        {
            return Task.FromResult(false);
        }
    }
}
