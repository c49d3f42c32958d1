using System.Collections.Generic;
using ObleLix;
using ObleLix.Controladores;
using ObleLix.Settings;
using VBDataStruct;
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
            formlist.FireEventShowTest += Formlist_FireEventShowTest;
            formlist.setTestList(this);
        }

        /// <summary>
        /// Show: the test on the time-test page in its read-only form (FormShowTestLoaded), decoded
        /// as a test received from the instrument. Nothing when a test page is already open.
        /// </summary>
        private async void Formlist_FireEventShowTest(int index, object _sector)
        {
            Ensayo_extended ensayo = EnsayoParaBD(ListaEnsayos[index]);
            ensayo.SectorviewerOwner = await ensayo.GetdataFromTestReceived((TestSettings)ensayo.Ensayo, false);
            controladorExecuteTest.setTimeTest();
            if (controladorExecuteTest.time.ShowTestLoaded(ensayo))
            {
                controladorExecuteTest.time.Show();
            }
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
                controladorDB.SaveTest_V2_async(EnsayoParaBD(ListaEnsayos[index]), false).Wait();
            }
        }

        /// <summary>
        /// A file test as the database keeps a test received from the instrument: the settings
        /// with their indexes from 0 (TestSettings.CopyFrom; the file numbers them from 1) and the
        /// calibration of the file's EEPROM, the contact states (buffer 0, one byte per sample)
        /// and the coil currents (buffer 3: trip then close, 2000 samples each of two bytes, low
        /// bits first) of the decoded record.
        /// </summary>
        internal Ensayo_extended EnsayoParaBD(Ensayo_extended _ensayo)
        {
            TestSettings settings = new TestSettings();
            settings.CopyFrom(_ensayo.Ensayo);
            if (iochannel.File_ebd.EEPromLoaded)
            {
                settings.CalibracionVRef = iochannel.File_ebd.eeprom.GVref;
                settings.CalibracionITrip = iochannel.File_ebd.eeprom.GITrip;
                settings.CalibracionIClose = iochannel.File_ebd.eeprom.GIClose;
            }
            Ensayo_extended ensayo = new Ensayo_extended(settings);
            ensayo.Model = _ensayo.Model;
            ensayo.TypeTest = 0;

            SectorViewer viewer = _ensayo.SectorviewerOwner;
            int muestras = viewer.select_tiempo() * 10;
            for (int i = 0; i < muestras; i++)
                ensayo.TestResults[ReceivedBuffer.BUFFER_CONTACT_STATUS].Add(viewer.DatosEnsayo[i]);
            ensayo.TestResults.setSizeOfBuffer(ReceivedBuffer.BUFFER_CONTACT_STATUS, (uint)muestras);

            byte[] corrientes = new byte[8000];
            for (int k = 0; k < 2000; k++)
            {
                int p = SectorViewer.PAG_ANALOG_INI * 128 + k * 4;
                corrientes[2 * k] = viewer.DatosEnsayo[p + 3];
                corrientes[2 * k + 1] = viewer.DatosEnsayo[p + 2];
                corrientes[4000 + 2 * k] = viewer.DatosEnsayo[p + 1];
                corrientes[4000 + 2 * k + 1] = viewer.DatosEnsayo[p];
            }
            ensayo.TestResults[ReceivedBuffer.BUFFER_ICLOSE_ITRIP].AddRange(corrientes);
            ensayo.TestResults.setSizeOfBuffer(ReceivedBuffer.BUFFER_ICLOSE_ITRIP, (uint)corrientes.Length);
            return ensayo;
        }
    }
}
