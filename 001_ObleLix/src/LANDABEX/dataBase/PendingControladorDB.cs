using System.Threading.Tasks;
using DBManager.classes.Modelos;
using LANDABEX.classes.IOChannel;
using Seltetec.clases;

// The database controller of issue 10, in the smallest form the test-file pages (issue 11) name,
// so they build before it lands. Issue 10's ControladorDB replaces it: this file goes then.
namespace LANDABEX.dataBase
{
    public class ControladorDB
    {
        public BaseDatos BD = null;

        public bool IsSelected { get { return false; } }

        public Task<Error> SaveTest_V2_async(Ensayo_extended _ensayo, bool _fromUser)
        {
            return Task.FromResult(new Error());
        }
    }
}
