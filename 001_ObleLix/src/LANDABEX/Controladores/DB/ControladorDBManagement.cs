/*
 * Lets the user open, close, create and delete database files and browse, view, load or delete the
 * tests stored in the open database. Every action starts from a button on one FormDBmanagement;
 * the controller builds it in Init and drops it when the form closes. Opening first moves files
 * from two older device folders into the current database folder, then offers a picker. The picker
 * is FileManager2 below Android API level 33 and a CustomPopup list from 33 up. After each action
 * CheckButtonImportEnabled syncs the buttons with controladorDB.IsSelected. Tests from the open
 * database are shown in FormLoadedtestList, whose events rebuild a time or resistance test on
 * controladorExecuteTest.
 */
using System;
using System.Threading;
using LANDABEX.Forms.showTest;
using System.IO;
using System.Collections.Generic;
using Android.OS;
using Seltetec.clases;
using System.Threading.Tasks;
using Xamarin.Forms;
using ObleLix.Forms;
using ObleLix.Forms.Dialogs;
using ObleLix.Forms.Dialogs;
using ScreenDetectDALBELIO.Alsaria_filemanager;
using LANDABEX.CustomControls;
using CyreTo;
using static ObleLix.MVC;
using BravaNo.Forms;
using ObleLix.Controladores;
using DBManager.classes.Modelos;
using LANDABEX.clases.Traduccion;
using LANDABEX.classes.Utils;
using LANDABEX.classes.IOChannel;
using ObleLix.Forms.MessageShow;
using VBDataStruct;
using ObleLix.clases;
using Seltetec.Componentes;
using ObleLix.customcontrols.CustomForms;
using ObleLix.Settings;
using Seltetec.CoreSettings;

namespace LANDABEX.Controladores.DB
{
    public class ControladorDBManagement : ControladorBase
    {
        /// <summary>
        /// Signature of the one-shot callback run after a database opens successfully, used only
        /// when FireEvent is true.
        /// </summary>
        public delegate void EventIsOpen();
        /// <summary>
        /// The management form, or null before Init and after the form closes;
        /// CheckButtonImportEnabled and Show do nothing while it is null.
        /// </summary>
        internal FormDBmanagement formLocal = null;

        internal FormDBmanagement form { get => formLocal; }

        /// <summary>
        /// Set by a caller together with FireEventIsOpen before opening; both are reset after every
        /// picker result, accepted or not.
        /// </summary>
        public bool FireEvent = false;
        public EventIsOpen FireEventIsOpen = null;

        public ControladorDBManagement()
        {          
            
        }

        /// <summary>
        /// Only drops the reference; the handlers attached in createPages and setEvents stay on the
        /// old form object.
        /// </summary>
        internal void DisposeForms()
        {
            formLocal = null;
        }

        /// <summary>
        /// A direct cast, so it throws InvalidCastException if the application's main page is of
        /// another type.
        /// </summary>
        public MainFormNavigation getMainPage() 
        {
            return (MainFormNavigation)Application.Current.MainPage;
        }

        /// <summary>
        /// Order matters: the old form is dropped, a new one is built and wired, and only then can
        /// the buttons be synced, since CheckButtonImportEnabled needs a non-null form.
        /// </summary>
        public override void Init()
        {
            DisposeForms();
            createPages();
            CheckButtonImportEnabled();
        }

        /// <summary>
        /// Shows the form without a modal. If the form was closed and not rebuilt by Init, nothing
        /// happens; any exception's message is read into a local and then dropped.
        /// </summary>
        internal async override void Show()
        {
            try
            {
                if (formLocal != null)
                {                 
                    await App.Instance.MDPage.ShowNoModal(formLocal, false);
                }
            }
            catch (Exception e)
            {
                String str = e.Message;
            }
        }

        /// <summary>
        /// Builds a new form, hooks its close event so the reference is cleared, sets the
        /// translated title plus a period, then wires the buttons.
        /// </summary>
        protected override void createPages()
        {
            formLocal = new FormDBmanagement();
            formLocal.FireFormClosed += FormLocal_FireFormClosed;

            formLocal.setTitle(translate.get(85) + ".");
            setEvents();
        }

        private void FormLocal_FireFormClosed()
        {
            DisposeForms();
        }

        /// <summary>
        /// Must run after formLocal is created; each call adds handlers to the current form only.
        /// </summary>
        private void setEvents()
        {
            formLocal.bClose.Clicked += BCloseDB_Clicked;
            formLocal.bOpenDB.Clicked += BOpenDB_Clicked;
            formLocal.bDelete.Clicked += BDelete_Clicked;
            formLocal.bCreateNewDB.Clicked += BCreateNewDB_Clicked;
            formLocal.bImportTestFromDB.Clicked += BImportFromDB_Clicked;
        }

        /// <summary>
        /// Does nothing when no database is open. Otherwise it closes it, stores whatever name
        /// controladorDB reports after closing, and re-enables the open, delete and create buttons.
        /// </summary>
        private void BCloseDB_Clicked(object sender, EventArgs e)
        {
            if (controladorDB.IsSelected)
            {
                controladorDB.Close();
                controladorAppSettings.Save(controladorDB.NombreBD);
                CheckButtonImportEnabled();
            }
        }

        /// <summary>
        /// The result of the folder migration is ignored here, so a failed move still leads on to
        /// the picker.
        /// </summary>
        private void BOpenDB_Clicked(object sender, EventArgs e)
        {
            CopiarDBfromDeviceDirectories();

            OpenDIalogForDB();

            CheckButtonImportEnabled();
        }

        /// <summary>
        /// Moves files from two older folders into UtilPath.DBPath. Each folder has its own try, so
        /// a failure in the first folder still lets the second one run; any exception is stored in
        /// the returned Error.
        /// </summary>
        internal Error CopiarDBfromDeviceDirectories()
        {
            Error e = new Error();
            try
            {
                string currentPath = UtilPath.DBPath;
                // If DBPath lacks the "CYMEVIA-X00-TX" segment, both old paths equal the current
                // folder. Every file then already exists at its target, so nothing is copied or
                // deleted.
                string old600Path = UtilPath.DBPath.Replace("CYMEVIA-X00-TX", "CYMEVIA-600-T");
                string old700TXPath = UtilPath.DBPath.Replace("CYMEVIA-X00-TX", "CYMEVIA-700-TR");

                try
                {
                    if (Directory.Exists(old600Path))
                    {
                        IEnumerable<string> all_files = Directory.EnumerateFiles(old600Path);

                        foreach (string file_tocopy in all_files)
                        {
                            string newFile = Path.Combine(currentPath, Path.GetFileName(file_tocopy));

                            // A file whose name already exists in the current folder is skipped
                            // and stays in the old folder, so an existing database is never
                            // overwritten.
                            if (!File.Exists(newFile))
                            {
                                File.Copy(file_tocopy, newFile, true);

                                // Copy then delete makes this a move. If the copy throws, the
                                // delete is skipped and the loop for that folder stops there,
                                // leaving the rest of its files in place.
                                File.Delete(file_tocopy);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    e.setError(ex);
                }

                try 
                { 
                    if (Directory.Exists(old700TXPath))
                    {
                        IEnumerable<string> all_files = Directory.EnumerateFiles(old700TXPath);

                        foreach (string file_tocopy in all_files)
                        {
                            string newFile = Path.Combine(currentPath, Path.GetFileName(file_tocopy));

                            if (!File.Exists(newFile))
                            {
                                File.Copy(file_tocopy, newFile, true);

                                File.Delete(file_tocopy);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    e.setError(ex);
                }
            }
            catch (Exception ex)
            {
                e.setError(ex);
            }

            return e;

        }

        /// <summary>
        /// Picks the picker by API level. Both pickers start at UtilPath.DBPath and end in a
        /// handler that opens the chosen file: Fm_FireEventSelected for FileManager2 and
        /// Fc_FireEventSelected for the popup.
        /// </summary>
        public async void OpenDIalogForDB()
        {            
            if (Convert.ToInt16(Build.VERSION.Sdk) < 33)
            {
                FileManager2 fm = null;
                // The file manager is built and subscribed inside Task.Run, off the caller's
                // thread; Show is then called after the await, back on the caller's context.
                await Task.Run(() =>
                {
                    fm = new FileManager2();
                    fm.FireEventSelected += Fm_FireEventSelected;
                });

                fm.Show(UtilPath.DBPath, false, translate.get(10) + " (.dbx):");
            }
            else
            {
                try
                {
                    // The loading toast covers the time spent building the list and is hidden once
                    // the popup is shown.
                    await ToastDlg.ShowLoading();

                    var control = new CheckedListView();
                    // Set to one selection for opening, while the delete popup makes no such call
                    // and keeps the list's own setting.
                    control.SetOneSelection(true);
                    control.setRootPath(UtilPath.DBPath);

                    var pop = new CustomPopup(Fc_FireEventSelected, control);
                    pop.setHeaderText(translate.get(10) + " (.dbx):", 16);
                    pop.setHeaderColor(Color.Navy);
                    pop.setHeaderTextColor(Color.White);
                    pop.setFooterColor(Color.WhiteSmoke);
                    pop.setFooterTextColor(Color.Black);
                    // Accept starts disabled and is turned on by the handler below once a row is
                    // checked.
                    pop.setAcceptButtonEnabled(false);
                    // ORs IsChecked over every row after each change. For example, rows unchecked,
                    // checked and unchecked give true and enable Accept; when all are unchecked it
                    // is disabled again.
                    control.FireEventChangedSelected += (SELLEZOSwitchCell _element)=> {
                        bool isChecked = false;
                        foreach (DataFile df in control.List)
                        {
                            isChecked |= df.IsChecked;
                        }

                        pop.setAcceptButtonEnabled(isChecked);
                    };

                    pop.Show();

                    ToastDlg.Hide();

                }
                catch (Exception e)
                {
                    string str = e.StackTrace;
                }
            }
        }

        /// <summary>
        /// On accept, tries to open each checked row in list order. Each success may raise the
        /// one-shot callback, stores the name and awaits loading the model before the next row.
        /// </summary>
        private async void Fc_FireEventSelected(bool accepted, View control)
        {
            if (accepted)
            {
                MsgBox.MessageShow(translate.get(8) + "...", true);
                CheckedListView list = (CheckedListView)control;

                foreach (DataFile elem in list.List)
                {
                    if (elem.IsChecked)
                    {
                        bool ret = false;
                        await Task.Run(() =>
                        {
                            // OpenDB runs on a background thread so the busy message stays
                            // responsive; ret is read only after the await completes.
                            ret = controladorDB.OpenDB(elem.fullpath);
                        });
                        if (ret)
                        {
                            if (FireEvent)
                            {
                                FireEventIsOpen?.Invoke();
                            }

                            controladorAppSettings.Save(controladorDB.NombreBD);

                            await controladorDB.FuncLoadModelDBAsync();
                        }
                    }
                }
                // Hides the busy message shown above; this only runs on the accepted path.
                MsgBox.MessageShow(false);
            }
            // The one-shot open callback is cleared whether the popup was accepted or cancelled,
            // so it never fires on a later, unrelated open.
            FireEvent = false;
            FireEventIsOpen = null;
            CheckButtonImportEnabled();
        }

        /// <summary>
        /// A null or empty path means nothing was chosen. Then no open is tried, but the callback
        /// is still reset and the buttons are synced.
        /// </summary>
        private async void Fm_FireEventSelected(string _fileoDir)
        {
            if (!string.IsNullOrEmpty(_fileoDir))
            {
                string file = _fileoDir;
                MsgBox.MessageShow(translate.get(8) + "...", true);
                bool ret = false;
                await Task.Run(() =>
                {
                    // The path is copied into a local before the lambda, and the open runs on a
                    // background thread.
                    ret = controladorDB.OpenDB(file);
                });
                if (ret)
                {
                    if (FireEvent)
                    {
                        FireEventIsOpen?.Invoke();
                    }

                    controladorAppSettings.Save(controladorDB.NombreBD);

                    await controladorDB.FuncLoadModelDBAsync();
                }

                MsgBox.MessageShow(false);
            }

            FireEvent = false;
            FireEventIsOpen = null;
            CheckButtonImportEnabled();
        }

        /// <summary>
        /// With a database open: Open, Delete and Create are disabled while Import and Close are
        /// enabled. With none open, each flag is the reverse.
        /// </summary>
        private void CheckButtonImportEnabled()
        {
            if (formLocal != null)
            {
                formLocal.bOpenDB.IsEnabled = !controladorDB.IsSelected;
                formLocal.bDelete.IsEnabled = !controladorDB.IsSelected;
                formLocal.bCreateNewDB.IsEnabled = !controladorDB.IsSelected;
                formLocal.bImportTestFromDB.IsEnabled = controladorDB.IsSelected;
                formLocal.bClose.IsEnabled = controladorDB.IsSelected;
            }
        }

        /// <summary>
        /// An exception from the dialog or creation counts as failure, and then the buttons are not
        /// synced.
        /// </summary>
        protected async void BCreateNewDB_Clicked(object sender, EventArgs e)
        {
            bool ret = true;
            try
            {
                ret = await CreateDatabase();
            }
            catch (Exception ex)
            {
                ret = false;
            }

            if (ret)
            {
                CheckButtonImportEnabled();
            }
        }

        /// <summary>
        /// Asks for a name and only goes on when dp.ok equals 1; any other value returns false. A
        /// null, empty or whitespace name shows the error alert and returns false.
        /// </summary>
        protected async Task<bool> CreateDatabase() 
        {
            SELLEZO.dataPass dp = await new InputQuestionDialog().ShowInputQuestionDlg(formLocal.EncoderContainer,translate.get(82), translate.get(83), "", 60);
            int dialog_ok = dp.ok;
            string name = dp.pass;
            if (dialog_ok == 1)
            {
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrWhiteSpace(name))
                {
                    // For example, the name plant1 becomes plant1.dbx inside UtilPath.DBPath.
                    string _newfile = Path.Combine(UtilPath.DBPath, name + ".dbx");
                    bool ret = true;

                    if (File.Exists(Path.Combine(UtilPath.DBPath, _newfile)))
                    {
                        // DisplayAlert yields true for the Yes button. Answering No leaves ret
                        // false and returns false without touching the file.
                        ret = await App.Current.MainPage.DisplayAlert(translate.getWarning(), translate.get(87), translate.getYes(), translate.getNo());
                    }

                    if (ret)
                    {
                        MsgBox.MessageShow(translate.get(86) + " " + translate.get(85).ToLower(), true);

                        // Set only after the new database is created, seeded and recorded.
                        AutoResetEvent evento = new AutoResetEvent(false);
                        await Task.Run(() =>
                        {
                            // Creation and seeding run on a background thread. If CreateDBFilename
                            // fails, ret stays false and the event is never set.
                            ret = controladorDB.CreateDBFilename(_newfile);
                            if (ret)
                            {
                                // Services must exist before servicesModeloBD is used. The new
                                // database is then seeded with one MODEL700 row, with Wait
                                // blocking this background thread until the insert ends.
                                controladorDB.CreateServices();

                                controladorDB.servicesModeloBD.Agregar(new ModelDB { ModelValue = (ushort)ModelsDB.MODEL700 }).Wait();

                                // se guarda la base de datos en el fichero de configuracion global.
                                controladorAppSettings.Save(controladorDB.NombreBD);

                                // Reads the model table back. A null result or an empty list gives
                                // 0, and otherwise the first row's ModelValue is used; after the
                                // insert above this is the MODEL700 row.
                                List<ModelDB> resulst = controladorDB.servicesModeloBD.ObtenerTabla().Result;
                                controladorDB.ModelOfDB = (ushort)(resulst != null ? resulst.Count <= 0 ? 0 : resulst[0].ModelValue : 0);

                                ret = true;

                                evento.Set();
                            }
                        });

                        // The Task.Run is already awaited, so on success the event is set and this
                        // returns at once; after a failed creation it waits the full 5000 ms
                        // timeout.
                        evento.WaitOne(5000);

                        MsgBox.MessageShow(false);

                        return ret;
                    }

                    return false;
                }

                await App.Instance.MainPage.DisplayAlert(translate.getError(), translate.get(77), translate.getClose());
                return false;
            }
            return false;
        }

        /// <summary>
        /// Builds a delete list in the same way as the open popup, with a dark red header.
        /// Confirmation and deletion happen in ActionSelected.
        /// </summary>
        private async void BDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                await ToastDlg.ShowLoading();

                var control = new CheckedListView();
                control.setRootPath(UtilPath.DBPath);

                var pop = new CustomPopup(ActionSelected, control);
                pop.setHeaderText(translate.get(59) + " (.dbx):", 16);
                pop.setHeaderColor(Color.DarkRed);
                pop.setHeaderTextColor(Color.White);
                pop.setFooterColor(Color.WhiteSmoke);
                pop.setFooterTextColor(Color.Black);
                pop.setAcceptButtonEnabled(false);
                control.FireEventChangedSelected += (SELLEZOSwitchCell _element) => {
                    bool isChecked = false;
                    foreach (DataFile df in control.List)
                    {
                        isChecked |= df.IsChecked;
                    }

                    pop.setAcceptButtonEnabled(isChecked);
                };

                pop.Show();

                ToastDlg.Hide();
            }
            catch(Exception ex) { 
                var stack = ex.StackTrace;
            }
        }

        /// <summary>
        /// After accept, asks a second yes/no question, then deletes every checked file except the
        /// one that is currently open.
        /// </summary>
        private async void ActionSelected(bool accepted, View control)
        {
            if (accepted)
            {
                bool ret = await App.Current.MainPage.DisplayAlert(StatusLANDABEX.DEVICE_NAME, translate.get(81), translate.getYes(), translate.getNo());
                if (ret)
                {
                    CheckedListView list = (CheckedListView)control;
                    bool isSelected = controladorDB.IsSelected;

                    foreach (DataFile elem in list.List)
                    {
                        if (elem.IsChecked)
                        {
                            // Equivalent to "nothing open, or this is not the open file". For
                            // example, with a.dbx open and a.dbx and b.dbx checked, only b.dbx is
                            // deleted.
                            if ((isSelected && elem.fullpath != controladorDB.NombreBD) || !isSelected)
                            {
                                FileInfo file = new FileInfo(elem.fullpath);
                                // FileInfo.Delete does nothing if the file is already gone, so a
                                // row whose file vanished causes no error.
                                file.Delete();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignores the click when no database is open; otherwise it reads every test in the open
        /// database and hands them to the list form.
        /// </summary>
        private async void BImportFromDB_Clicked(object sender, EventArgs e) 
        {
            if (!controladorDB.IsSelected)
            {
                return;
            }

            await ToastDlg.ShowLoading();
            List<DBManager.classes.Modelos.Test> array = await controladorDB.servicesTests.ObtenerTabla();

            LoadTests(array.ToArray());

            ToastDlg.Hide();
        }

        /// <summary>
        /// Wires the load, delete and show events before the list is filled, then queues the form's
        /// display on the main thread.
        /// </summary>
        internal async void LoadTests(DBManager.classes.Modelos.Test[] _testfile) {

            MsgBox.MessageShow(translate.get(284) + "...", true);

            FormLoadedtestList formlist = new FormLoadedtestList();
            formlist.FireEventLoadTest += Formlist_FireEventSelectedTestFromDB;
            formlist.FireEventDeleteTest += Formlist_FireEventDeleteTest;
            formlist.FireEventShowTest += Formlist_FireEventShowTest;
            formlist.setTestList(_testfile);

            // BeginInvokeOnMainThread only queues the call, so the busy message below may be
            // hidden before the list appears.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.Instance.MDPage.ShowNoModal(formlist, false);               
            });

            MsgBox.MessageShow(false);
        }

        /// <summary>
        /// Shows a stored test using local settings objects. A time test also rebuilds its encoder
        /// plot; a resistance test skips that step. The form is shown only when ShowFromDBtest
        /// returns true.
        /// </summary>
        private async void Formlist_FireEventShowTest(int index, object _o)
        {
            await ToastDlg.ShowLoading();

            DBManager.classes.Modelos.Test test = (DBManager.classes.Modelos.Test)_o;
            MsgBox.MessageShow(translate.get(284) + "...", true);

            DBUtilTest dbTest = new LANDABEX.classes.Utils.DBUtilTest();
            // Fresh settings objects are used here, so viewing a test leaves the device-wide test
            // and encoder settings untouched. The load path below fills CYMEVIA700Core.Device.settings
            // instead.
            TestSettings testSettings = new ObleLix.Settings.TestSettings();
            EncoderSettings encoder = new Seltetec.CoreSettings.EncoderSettings();

            dbTest.LoadTestSettingsFromDBtest(testSettings, test, true);

            bool ret;
            // The test type chooses between the time controller and the resistance controller;
            // setTimeTest or setResistanceTest must run before the matching controller is used.
            if (controladorExecuteTest.IsTimeTest(test.TypeTest))
            {
                dbTest.LoadEncoderSettingsFromDBtest(encoder, test);

                controladorExecuteTest.setTimeTest();
                
                ret = controladorExecuteTest.time.ShowFromDBtest(testSettings, encoder);

                // Buffers and calibration values go into the controller's ensayo_ejecutado before
                // GetdataFromTestReceived reads that test.
                dbTest.Loadbuffers(controladorExecuteTest.time.ensayo_ejecutado, test);
                dbTest.LoadCalibrationValues(controladorExecuteTest.time.ensayo_ejecutado, test);
                // A fresh test has no SectorviewerOwner yet; GetdataFromTestReceived builds the
                // one that replaces it, with the CYMEVIA-500 gains for such a test.
                if (controladorExecuteTest.time.ensayo_ejecutado.IsCYMEVIA500Test)
                {
                    controladorExecuteTest.time.ensayo_ejecutado.SectorviewerOwner?.SetValuesAsCYMEVIA500();
                }

                SectorViewer sectorviewer = await controladorExecuteTest.time.ensayo_ejecutado.GetdataFromTestReceived(testSettings, false);
                // An encoder source is checked in order: travelling, then voltage measure, then
                // current measure. If none matches, IsOk stays false and no encoder data is
                // plotted.
                if (!encoder.IsNotSelected)
                {
                    bool IsOk = false;
                    Controladores.Test.ControladorEncoderReceived controlEnc = new Controladores.Test.ControladorEncoderReceived(testSettings, encoder);
                    Ensayo_extended sctest = controladorExecuteTest.time.ensayo_ejecutado;


                    if (encoder.IsTravellingSelected)
                    {
                        IsOk = controlEnc.GetData(sctest, testSettings);

                    }
                    else
                    {
                        if (encoder.IsVoltageMeasureSelected)
                        {
                            IsOk = controlEnc.GetDataForVoltageMeasure(sctest, testSettings, encoder);
                        }
                        else
                        {
                            if (encoder.IsCurrentMeasureSelected)
                            {
                                IsOk = controlEnc.GetDataForCurrentMeasure(sctest, testSettings, encoder);
                            }
                        }
                    }

                    if (IsOk)
                    {
                        try
                        {
                            // Needs both the encoder data and the sector viewer's time selection;
                            // any exception is stored in a local Error and plotting is skipped.
                            controladorExecuteTest.time.form.plotEncoder.setDataForEncoder(sctest.DatoEnc, sectorviewer.select_tiempo(sectorviewer.TagEnsayo), sctest.TestResults.GetSizeOfBuffer((byte)3));

                        }
                        catch (Exception ex)
                        {
                            Error err = new Error();
                            err.setError(ex);
                        }
                    }
                }

                // The sector viewer is stored on the test only after encoder plotting, which reads
                // it through the local variable.
                controladorExecuteTest.time.ensayo_ejecutado.SectorviewerOwner = sectorviewer;

                // A false result from ShowFromDBtest leaves the test loaded but not shown.
                if (ret)
                {                    
                    controladorExecuteTest.time.form.IsRefreshPlotEnabledAtLoading = true;
                    controladorExecuteTest.time.form.plotEncoder.Invalidate(false);
                    controladorExecuteTest.time.form.plotEncoder.CheckYScaleEncoder(controladorExecuteTest.time.ensayo_ejecutado);
                    controladorExecuteTest.time.form.plotEncoder.SetLabelForLegend(encoder);
                    controladorExecuteTest.time.Show();

                    controladorExecuteTest.time.form.setSaveButtonEnabled(true);
                }
                try
                {
                    // Any exception from the pretrigger-line check is caught and dropped, so the
                    // busy message and toast are still hidden below.
                    controladorExecuteTest.time.ComprobarLineaDePretrigger(testSettings);
                }
                catch { }
            }
            else
            {
                // The resistance path has no encoder step; GetdataFromTestReceived is called with
                // true instead of false.
                controladorExecuteTest.setResistanceTest();
                ret = controladorExecuteTest.resistencia.ShowFromDBtest(testSettings);

                dbTest.Loadbuffers(controladorExecuteTest.resistencia.ensayo_ejecutado, test);
                dbTest.LoadCalibrationValues(controladorExecuteTest.resistencia.ensayo_ejecutado, test);
                if (controladorExecuteTest.resistencia.ensayo_ejecutado.IsCYMEVIA500Test)
                {
                    controladorExecuteTest.resistencia.ensayo_ejecutado.SectorviewerOwner?.SetValuesAsCYMEVIA500();
                }

                SectorViewer sectorviewer = await controladorExecuteTest.resistencia.ensayo_ejecutado.GetdataFromTestReceived(testSettings, true);
                controladorExecuteTest.resistencia.ensayo_ejecutado.SectorviewerOwner = sectorviewer;

                if (ret)
                {
                    controladorExecuteTest.resistencia.form.IsRefreshPlotEnabledAtLoading = true;
                    controladorExecuteTest.resistencia.Show();

                    controladorExecuteTest.resistencia.form.setSaveButtonEnabled(true);
                }
            }

            MsgBox.MessageShow(false);
            ToastDlg.Hide();
        }

        /// <summary>
        /// Deletes one stored test by Id with the database connection opened first. Exceptions go
        /// to TraceLog, and the finally block closes the connection on every path.
        /// </summary>
        private async void Formlist_FireEventDeleteTest(int index, Object _o) 
        {
            try
            {
                controladorDB.BD.OpenComm();
                DBManager.classes.Modelos.Test test = (DBManager.classes.Modelos.Test)_o;
                await controladorDB.servicesTests.Eliminar(test.Id);
            }
            catch(Exception e)
            {
                TraceLog.Write(e);
            }
            finally
            {
                controladorDB.BD.CloseComm();
            }
        }
        /// <summary>
        /// Loads a stored test into the device-wide settings in CYMEVIA700Core.Device.settings, so
        /// later runs see these settings. Apart from that it matches the show path, but uses
        /// InitFromDBtest, encoder calls without settings arguments, and no toast or pretrigger
        /// check.
        /// </summary>
        private async void Formlist_FireEventSelectedTestFromDB(int index, Object _o)
        {
            DBManager.classes.Modelos.Test test = (DBManager.classes.Modelos.Test)_o;
            MsgBox.MessageShow(translate.get(284) + "...", true);

            DBUtilTest dbTest = new DBUtilTest();

            dbTest.LoadTestSettingsFromDBtest(CYMEVIA700Core.Device.settings.testSettings, test);

            bool ret;
            if (controladorExecuteTest.IsTimeTest(test.TypeTest))
            {
                controladorExecuteTest.setTimeTest();
                ret = controladorExecuteTest.time.InitFromDBtest();

                dbTest.Loadbuffers(controladorExecuteTest.time.ensayo_ejecutado, test);
                dbTest.LoadCalibrationValues(controladorExecuteTest.time.ensayo_ejecutado, test);
                if (controladorExecuteTest.time.ensayo_ejecutado.IsCYMEVIA500Test)
                {
                    controladorExecuteTest.time.ensayo_ejecutado.SectorviewerOwner?.SetValuesAsCYMEVIA500();
                }

                SectorViewer sectorviewer = await controladorExecuteTest.time.ensayo_ejecutado.GetdataFromTestReceived(CYMEVIA700Core.Device.settings.testSettings, false);

                if (!CYMEVIA700Core.Device.settings.encoderSettings.IsNotSelected)
                {
                    bool IsOk = false;
                    // The parameterless constructor is used here, while the show path passes its
                    // local settings to the other constructor.
                    Controladores.Test.ControladorEncoderReceived controlEnc = new Controladores.Test.ControladorEncoderReceived();
                    Ensayo_extended sctest = controladorExecuteTest.time.ensayo_ejecutado;


                    if (CYMEVIA700Core.Device.settings.encoderSettings.IsTravellingSelected)
                    {
                        IsOk = controlEnc.GetData(sctest);

                    }
                    else
                    {
                        if (CYMEVIA700Core.Device.settings.encoderSettings.IsVoltageMeasureSelected)
                        {
                            IsOk = controlEnc.GetDataForVoltageMeasure(sctest);
                        }
                        else
                        {
                            if (CYMEVIA700Core.Device.settings.encoderSettings.IsCurrentMeasureSelected)
                            {
                                IsOk = controlEnc.GetDataForCurrentMeasure(sctest);
                            }
                        }
                    }

                    if (IsOk)
                    {
                        try
                        {
                            controladorExecuteTest.time.form.plotEncoder.setDataForEncoder(sctest.DatoEnc, sectorviewer.select_tiempo(sectorviewer.TagEnsayo), sctest.TestResults.GetSizeOfBuffer((byte)3));
                        }
                        catch (Exception ex)
                        {
                            Error err = new Error();
                            err.setError(ex);
                        }
                    }
                }

                controladorExecuteTest.time.ensayo_ejecutado.SectorviewerOwner = sectorviewer;

                if (ret)
                {
                    controladorExecuteTest.time.form.IsRefreshPlotEnabledAtLoading = true;
                    controladorExecuteTest.time.Show();

                    controladorExecuteTest.time.form.setSaveButtonEnabled(true);
                }
            }
            else
            {
                controladorExecuteTest.setResistanceTest();
                ret = controladorExecuteTest.resistencia.InitFromDBtest();

                dbTest.Loadbuffers(controladorExecuteTest.resistencia.ensayo_ejecutado, test);
                dbTest.LoadCalibrationValues(controladorExecuteTest.resistencia.ensayo_ejecutado, test);
                if (controladorExecuteTest.resistencia.ensayo_ejecutado.IsCYMEVIA500Test)
                {
                    controladorExecuteTest.resistencia.ensayo_ejecutado.SectorviewerOwner?.SetValuesAsCYMEVIA500();
                }

                SectorViewer sectorviewer = await controladorExecuteTest.resistencia.ensayo_ejecutado.GetdataFromTestReceived(CYMEVIA700Core.Device.settings.testSettings, true);
                controladorExecuteTest.resistencia.ensayo_ejecutado.SectorviewerOwner = sectorviewer;

                if (ret)
                {
                    controladorExecuteTest.resistencia.form.IsRefreshPlotEnabledAtLoading = true;
                    controladorExecuteTest.resistencia.Show();

                    controladorExecuteTest.resistencia.form.setSaveButtonEnabled(true);
                }
            }
            MsgBox.MessageShow(false);
        }
    }
}
