using System.Collections.Generic;
using ObleLix.Controladores;
using Seltetec.clases;
using LANDABEX.classes.IOChannel;
using LANDABEX.Forms.showTest;
using static ObleLix.MVC;

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// The tests of one legacy test file: Open reads the file through iochannel, Init builds the
    /// list page in its file mode (import buttons instead of Delete) and Show puts it on screen.
    /// </summary>
    class ControladorTest : ControladorBase
    {
        internal IO_Landabex iochannel;
        internal FormLoadedtestList formlist = null;

        internal List<Ensayo_extended> ListaEnsayos { get { return iochannel.listaEnsayos; } }

        internal ControladorTest()
        {
            iochannel = new IO_Landabex();
        }

        internal Error Open(string _filepath)
        {
            return iochannel.Load(_filepath);
        }

        public override void Init()
        {
            createPages();
        }

        internal async override void Show()
        {
            await App.Instance.MDPage.ShowNoModal(formlist, false);
        }

        protected override void createPages()
        {
            formlist = new FormLoadedtestList();
            formlist.setDeleteButtonVisible(false);
            formlist.FireEventSelectedTest += Formlist_FireEventSelectedTest;
            formlist.setTestList(this);
        }

        /// <summary>
        /// Import selected / Import all: raised on a worker thread once for each test to import,
        /// index being its place in ListaEnsayos. Import needs an open database; without one
        /// nothing is saved.
        /// </summary>
        private void Formlist_FireEventSelectedTest(int index, object _sector)
        {
            if (controladorDB.IsSelected)
            {
                controladorDB.SaveTest_V2_async(ListaEnsayos[index], false).Wait();
            }
        }
    }
}
