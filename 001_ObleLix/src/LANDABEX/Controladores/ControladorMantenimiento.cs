using System;
using BravaNo.Forms;
using ObleLix;
using ObleLix.Controladores;
using ObleLix.Forms.Dialogs;
using Seltetec.clases;

namespace LANDABEX.Controladores
{
    /// <summary>
    /// "Maintenance" on the main menu: the maintenance screen FormMainFM. Its TCE button loads the
    /// instrument's stored tests and shows their list; "import database to local site" moves the
    /// databases of the old device folders into the database folder, as opening a database does.
    /// Import and Share have no code behind them and stay without a handler.
    /// </summary>
    class ControladorMantenimiento : ControladorBase
    {
        internal FormMainFM form;

        public override void Init()
        {
            form = null;
            createPages();
        }

        internal async override void Show()
        {
            if (form != null)
                await App.Instance.MDPage.ShowNoModal(form, false);
        }

        protected override void createPages()
        {
            form = new FormMainFM();
            form.FireFormClosed += () => { form = null; };
            form.bTCETest.Clicked += BTCETest_Clicked;
            form.bImportDBtoLocalSite.Clicked += BImportDBtoLocalSite_Clicked;
        }

        private async void BImportDBtoLocalSite_Clicked(object sender, EventArgs e)
        {
            Error error = MVC.controladorDBManagement.CopiarDBfromDeviceDirectories();
            if (error.HasError)
                await ToastDlg.Show(error.getError(), true);
            else
                await ToastDlg.Show("Databases moved to the local site.");
        }

        /// <summary>
        /// The list is read from the instrument first; a failed read is told and the list shows
        /// what was read.
        /// </summary>
        private async void BTCETest_Clicked(object sender, EventArgs e)
        {
            await ToastDlg.ShowLoading();
            Error error = await MVC.controladorTCE.CargarTCE();
            ToastDlg.Hide();
            if (error.HasError)
                await ToastDlg.Show(error.getError(), true);
            MVC.controladorManagementTestTCE.ShowTCEFormList();
        }
    }
}
