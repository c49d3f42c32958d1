using System;
using ObleLix;
using ObleLix.Controladores;
using ObleLix.Forms.Dialogs;
using LANDABEX.Forms;
using Xamarin.Forms;

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// "Execute test" on the main menu: the page listing the tests, and the choice of one, which
    /// opens its run page.
    /// </summary>
    public class ControladorSelectTest : ControladorBase
    {
        FormSelectTestToRun form;

        public override void Init()
        {
            form = new FormSelectTestToRun();
            form.listOfTest.ItemSelected += ListOfTest_ItemSelected;
            form.bsettings.Clicked += Bsettings_Clicked;
        }

        private async void Bsettings_Clicked(object sender, EventArgs e)
        {
            await ToastDlg.ShowLoading();
            MVC.controladorSettings.Init();
            MVC.controladorSettings.Show();
            ToastDlg.Hide();
        }

        internal override async void Show()
        {
            await App.Instance.MDPage.ShowNoModal(form, false);
        }

        /// <summary>
        /// TestModel numbers the tests 1 (time) and 2 (resistance); the instrument and the
        /// database number them 0 and 1 (CONST.ID_TEST), so one is taken off.
        /// </summary>
        private async void ListOfTest_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            TestModel test = e.SelectedItem as TestModel;
            if (test == null) return;
            // Cleared so the same test can be chosen again when the user comes back.
            form.listOfTest.SelectedItem = null;

            byte idTest = (byte)(test.Id - 1);

            await ToastDlg.ShowLoading();
            ControladorExecuteTest execute = MVC.controladorExecuteTest;
            if (execute.IsTimeTest(idTest))
            {
                execute.setTimeTest();
                if (await execute.time.Init())
                    execute.time.Show();
            }
            else
            {
                execute.setResistanceTest();
                if (await execute.resistencia.Init())
                    execute.resistencia.Show();
            }
            ToastDlg.Hide();
        }
    }
}
