// Until the database issue lands: the members of its types that the test pages' save button
// (ControladorExecuteTestBase.BSave_clicked, FuncionSave) names, so the test pages build and the
// button answers "There is no Database open" instead of failing. Delete this file when that issue
// brings in ControladorDB, Controladores/DB/ControladorDBManagement.cs and ModalPageSave.
using System.Threading.Tasks;
using ObleLix.Controladores;
using Seltetec.clases;

namespace LANDABEX.dataBase
{
    /// <summary>
    /// The open database. None can be opened yet, so none is selected and a save fails.
    /// </summary>
    public class ControladorDB
    {
        const int ERROR_NO_DATABASE = -1;

        public DBManager.classes.Modelos.BaseDatos BD = null;

        internal bool IsSelected
        {
            get { return false; }
        }

        internal Task<Error> SaveTest_V2_async(LANDABEX.classes.IOChannel.Ensayo_extended _ensayo, bool _interactive)
        {
            Error error = new Error();
            error.setErrorCode(ERROR_NO_DATABASE);
            return Task.FromResult(error);
        }
    }
}

namespace LANDABEX.Controladores.DB
{
    /// <summary>
    /// The database page. FireEventIsOpen is run once a database has been opened; no database can
    /// be opened yet, so the open dialog shows nothing.
    /// </summary>
    public class ControladorDBManagement : ControladorBase
    {
        public delegate void EventIsOpen();

        public bool FireEvent = false;
        public EventIsOpen FireEventIsOpen = null;

        public void OpenDIalogForDB()
        {
        }
    }
}

namespace LANDABEX.Forms
{
    /// <summary>
    /// The page that asks for a test's data when it is saved (imported by the test pages).
    /// </summary>
    public class ModalPageSave
    {
    }
}
