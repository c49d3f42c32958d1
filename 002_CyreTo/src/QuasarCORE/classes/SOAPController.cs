/*
 * Central process-wide store that syncs lock commands between the server, local XML storage and
 * the connected device, keyed by device serial number. CheckData asks the SOAP "GetLockData"
 * service for records newer than the highest stored Id and merges them into the per-serial
 * LockDataEncListByID tables. When the device reports its state, SetDataReceived compares the
 * device's Id with the highest stored Id. It stores newer records and pushes stored commands the
 * device has not yet seen. SaveOnlyLastElement then trims the table to that last record, and Save
 * and Load persist the whole table through XmlSOAPManager.
 */
using QuasarCORE.clases;
using QuasarCORE.clases.LockData;
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Seltetec;
using Seltetec.clases;
using Seltetec.Componentes;
using CoreNETStandard.clases;
using CoreNETStandard.clases.LockData;
using CyreTo;

namespace QuasarCORE.classes
{
    /// <summary>
    /// Controller for SOAP Requeriments
    /// </summary>
    public class SOAPController
    {

        /// <summary>
        /// Maps a uint serial number to that device's LockDataEncListByID; the keys are boxed
        /// uints, so lookups must use uint values.
        /// </summary>
        private Hashtable tablaLockDataEncBySN;
        /// <summary>
        /// Get internal variable "table data" encrypted with ID for every data old
        /// </summary>
        internal CMDMamager CmdManager;
        
        /// <summary>
        /// The shared instance behind Instancia, created on first access.
        /// </summary>
        protected static SOAPController instance;
        public DateTime checktime;
        public bool NeedToCheck;
        /// <summary>
        /// Text form of the last check date; ConvertStringToDateTime parses it into checktime.
        /// </summary>
        public string CheckLastDate { get; set;} = String.Empty;
        private const int MAX_DAY_TO_CHECK = 1;
        protected SOAPController()
        {
            tablaLockDataEncBySN = new Hashtable();
            CmdManager = new CMDMamager();
        }
        public bool IsDeviceLocked { get; set; }
        public bool NeedToUpdateTime { get; set; }
        /// <summary>
        /// Parses CheckLastDate with the current culture. On failure it sets checktime to now and
        /// returns false.
        /// </summary>
        public bool ConvertStringToDateTime()
        {
            try
            {
                checktime = Convert.ToDateTime(CheckLastDate);
            }
            catch (Exception)
            {

                checktime = DateTime.Now;
                return false;
            }
            return true;
        }
        internal string GetdateToNowTime()
        {
            return DateTime.Now.ToShortDateString();
        }
        /// <summary>
        /// Sets CheckLastDate to the short-date text of DateTime's default value and parses it
        /// back, so checktime becomes the earliest date.
        /// </summary>
        internal void UpdateToMinimalTime()
        {
            CheckLastDate = default(DateTime).ToShortDateString();
            ConvertStringToDateTime();
        }

        /// <summary>
        /// Every path returns true, so the check methods that call this never skip because of it.
        /// </summary>
        public bool HasToCheckCommands()
        {
            bool retval = false;
            try
            {
                retval = true;
            }
            catch
            {
                retval = true;
            }
            return retval;
        }

        /// <summary>
        /// Lazily creates the single controller on first use; every other member reaches the shared
        /// table through this instance.
        /// </summary>
        public static SOAPController Instancia
        {
            get
            {
                if (instance == null)
                {
                    instance = new SOAPController();
                }
                return instance;
            }
        }
        internal Hashtable TableData
        {
            get
            {
                return tablaLockDataEncBySN;
            }
        }
        /// <summary>
        /// Add to internal dictionary the SN with list of data
        /// </summary>
        /// <param name="_sn">serial number to add</param>
        /// <param name="_data">LockDataEncListByID with all data LockData format</param>
        /// <returns>Error Code, if finish ok, return OK and default status, otherwise error will be codified</returns>
        internal Error Add(string _sn, LockDataEncListByID _data)
        {
            // Registers a new serial number; a serial that does not parse as a US-culture uint is
            // reported as an error and nothing is stored.
            Error err = new Error();
            uint liSN = 0;
            try
            {
                liSN = Convert.ToUInt32(_sn, new System.Globalization.CultureInfo("en-US"));
            }
            catch (Exception _exc)
            {
                err.setError(_exc);
                liSN = 0;
            }

            if (!err.HasError)
            {
                if (!tablaLockDataEncBySN.ContainsKey(liSN))
                {
                    tablaLockDataEncBySN.Add(liSN, _data);
                }
                else
                {
                    // An existing serial is never replaced; the caller gets
                    // _SERIALNUMBER_ALREADY_EXIST and the old list stays.
                    err.setErrorCode((int)Errors_Codes._SERIALNUMBER_ALREADY_EXIST);
                }
            };
            return err;
        }

        internal void Clear()
        {
            tablaLockDataEncBySN?.Clear();
        }

        /// <summary>
        /// get lastdata data from sn
        /// </summary>
        /// <param name="_sn">string with int 32 valie valide</param>
        /// <returns>data from SortedList from GenericCMDLockData by SN</returns>
        internal LockDataEnc GetLastData(string _sn)
        {
            // Returns the record with the highest Id stored for the serial, or null when the
            // serial converts to 0 or has no table.
            LockDataEnc ret = null;
            uint item = HelperToConvert.AsEnglishUInt(_sn);
            LockDataEncListByID subTablaLockDataEncBySN = null;
            if (item != 0  && TableData.ContainsKey(item))
            {
                subTablaLockDataEncBySN = TableData[item] as LockDataEncListByID;
                ret = new LockDataEnc();
                ret.Id = "0";
            }

            if (subTablaLockDataEncBySN != null)
            {
                // The sorted list is ordered by ascending Id, so Last() is the newest command.
                ret = subTablaLockDataEncBySN.listSortedIDandCMDs.Last().Value;
            }

            return ret;
        }
        /// <summary>
        /// Method that activate the cehe for internet an will start to find comand pendientes
        /// </summary>
        /// <returns>true if finish ok or false is have some error</returns>
        public async Task<bool> StartCheck(bool saveDataReceived)
        {
            // The disable flag is the only thing that can make this return early, and it returns
            // true without contacting the server.
            NeedToCheck = HasToCheckCommands();
            if (!NeedToCheck || StatusDevice.DisablecheckLockDataToServer)
            {
                return true;
            }
            bool retval = false;
            // With an empty table, nothing is checked and the method returns false.
            if (TableData.Count > 0)
            {
                await Task.Run(async () =>
                {
                    if (ConnectionManager.IsConnectedToInternet())
                    {
                        bool error = false;
                        // Every stored serial is queried, even if an earlier one failed; failures
                        // are only combined for the save decision.
                        foreach (DictionaryEntry item in TableData)
                        {
                            string sn = Convert.ToString(item.Key);
                            Error err = await CheckData(sn);
                            error |= err.HasError;
                        }
                        if (!error && saveDataReceived)
                        {
                            Save();
                        }
                        // True means the device was online and the loop ran, not that every query
                        // succeeded.
                        retval = true;
                    }
                    else
                    {
                        retval = false;
                    }
                    return;
                });
            }
            return retval;
        }

        public bool EnableFLAGtoavoidLoop { get; set; }
        /// <summary>
        /// Method that activate the cehe for internet an will start to find comand pendientes
        /// </summary>
        /// <returns>true if finish ok or false is have some error</returns>
        public async Task<bool> StartCheckAfterConnection(bool saveDataReceived, string sn_connected)
        {
            // Same flow as StartCheck, but only the serial equal to sn_connected is queried.
            bool retval = false;
            NeedToCheck = HasToCheckCommands();
            if (!NeedToCheck || StatusDevice.DisablecheckLockDataToServer)
            {
                return true;
            }
            if (TableData.Count > 0)
            {
                await Task.Run(async () =>
                {
                    if (ConnectionManager.IsConnectedToInternet())
                    {
                        bool error = false;
                        foreach (DictionaryEntry item in TableData)
                        {
                            
                            string sn = Convert.ToString(item.Key);
                            // Matches on the decimal text of the uint key, so "1234" matches but
                            // "01234" or text with spaces does not.
                            if (sn_connected == sn)
                            { 
                                Error err = await CheckData(sn);
                                error |= err.HasError;
                            }
                        }
                        if (!error && saveDataReceived)
                        {
                            Save();
                        }
                        retval = true;
                    }
                    else
                    {
                        retval = false;
                    }
                    return;
                });
            }
            return retval;
        }
        public void setCallbackForDataReceived(Action _funcDataRecv)
        {
            CmdManager.funcDataRecv = _funcDataRecv;
        }
        /// <summary>
        /// Runs the check for one serial even when the table is empty. If the server call succeeds,
        /// it then pushes commands the device is missing and trims the stored list to its last
        /// record.
        /// </summary>
        public async Task<bool> StartCheckForcedAfterConnection(bool saveDataReceived, string sn_connected)
        {
            bool retval = false;
            // NeedToCheck is forced on, so only DisablecheckLockDataToServer can skip this method.
            NeedToCheck = true;
            if (!NeedToCheck || StatusDevice.DisablecheckLockDataToServer)
            {
                return true;
            }
            await Task.Run(async () =>
            {
                if (ConnectionManager.IsConnectedToInternet())
                {
                    bool error = false;
                    Error err = new Error();
                    err = await CheckData(sn_connected);
                    error |= err.HasError;
                    if (!error && saveDataReceived)
                    {
                        Save();
                    }
                    // A serial with no local records gives _NO_DATEN_EXIST_FROM_DEVICE, which
                    // counts as failure here, so no commands are sent and nothing is trimmed.
                    if (err.getErrorCode() != (int)Errors_Codes._NO_DATEN_EXIST_FROM_DEVICE)
                        retval = true;
                    else
                        retval = false;
                }
                else
                {
                    retval = false;
                }
                return;
            });
            // The command push and the trim run only after an online check that found local data.
            if (retval)            
            {
                await CheckandSendCMDWithLastID(Versiones_mentor_software.stringSerialNumber);
                await SaveOnlyLastElement(sn_connected);
            }
            
            return retval;
        }

        /// <summary>
        /// Search with SN in GET
        /// </summary>
        /// <param name="_sn"></param>
        /// <param name="_id"></param>
        /// <returns></returns>
        internal async Task<Error> CheckData(string _sn, string _id)
        {
            // The "HAG" model passed here is replaced inside the four-argument overload.
            return await CheckData(_sn, _id, "HAG", "");
        }
        /// <summary>
        /// Search with SN in GET
        /// </summary>
        /// <param name="_sn"></param>
        /// <returns></returns>
        internal async Task<Error> CheckData(string _sn)
        {
            // Uses the newest stored Id as the server's LastId, so the server is asked only for
            // records after it.
            LockDataEnc lastid = GetLastData(_sn);

            //CHeck for status
            string LastStatus = string.Empty;
            // While the device is connected, its current status is copied onto the stored record,
            // so an offline query later can resend the same status.
            if (CYMEVIA700Core.Device.EstaConectado)
            {
                LastStatus = CmdManager.statusRecieved.getStatusString();
                if (lastid != null)
                {
                    lastid.QuasarStatus = LastStatus;
                }
            }
            else
            {
                
                if(lastid != null)
                {
                    LastStatus = lastid.QuasarStatus;
                }
                else
                {
                    LastStatus = "";
                }
            }

            if (lastid != null)
            {
                return await CheckData(_sn, lastid.Id, "HAG", LastStatus);
            }
            else
            {
                // Without a stored record, the server is not queried at all and the caller gets
                // _NO_DATEN_EXIST_FROM_DEVICE.
                Error errNoData = new Error();
                errNoData.setErrorCode((int)Errors_Codes._NO_DATEN_EXIST_FROM_DEVICE);
                return errNoData;
            }
        }
        /// <summary>
        /// Check the data in the server according the Serial Number
        /// </summary>
        /// <param name="_sn">serial number</param>
        /// <param name="_id">id of number in the last get operation(also call GetLastData(<serial number>).Id)</param>
        /// <returns>List of parameters in <list type="LockDataEnc" /></returns>

        internal async Task<Error> CheckData(string _sn, string _id, string _model, string _status)
        {
            // Queries GetLockData on a worker thread and merges any returned records into the
            // table under the serial. Records whose Id is already stored are ignored by
            // LockDataEncListByID.Add.
            Error err = new Error();

            _status = _status == null ? "" : _status;
            // The model always comes from the hardware version, whatever the caller passed.
            _model = Versiones_hardware.ModelDeviceStringByLockDAta;
            await Task.Run(() =>
            {
                try
                {
                    SOAPHelper hlp = new SOAPHelper("GetLockData");
                    hlp.IsDataEncoded = true;

                    // These four parameter names form the request contract with the GetLockData
                    // service.
                    hlp.parms.Add("LastId", _id);
                    hlp.parms.Add("NumSerie", _sn);
                    hlp.parms.Add("Modelo", _model);
                    hlp.parms.Add("Status", _status);
                    if (hlp.check())
                    {
                        System.Collections.Generic.List<LockDataEnc> Data = hlp.List;

                        if (Data.Count > 0)
                        {
                            uint intSN = 0;
                            try
                            {
                                // Removes whitespace and punctuation before parsing, so "12-34 5"
                                // is stored under 12345.
                                intSN = Convert.ToUInt32((string)String.Concat<char>(_sn.Where(c => !Char.IsWhiteSpace(c) && !Char.IsPunctuation(c))), new System.Globalization.CultureInfo("en-US"));
                                if (!this.TableData.Contains(intSN))
                                {
                                    // A serial not yet in the table gets a new list; otherwise the
                                    // records are appended to the existing list.
                                    LockDataEncListByID lockDataEncList = new LockDataEncListByID();
                                    lockDataEncList.SN = intSN;
                                    lockDataEncList.AddRange(Data.ToArray());
                                    this.TableData.Add(intSN, lockDataEncList);
                                }
                                else
                                {
                                    (this.TableData[intSN] as LockDataEncListByID).AddRange(Data.ToArray());
                                }
                            }
                            catch (Exception _exc)
                            {
                                err.setError(_exc);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    err.setError(e);
                }
                return;
            });
            // No error, including when the server returned nothing, clears the locked flag and
            // asks for a time update.
            if (!err.HasError)
            {
                instance.IsDeviceLocked = false;
                NeedToUpdateTime = true;
            }
            return err;
        }

        /// <summary>
        /// Ensures an empty list exists for the serial; a serial that does not parse is ignored
        /// without an error.
        /// </summary>
        protected void AddIfNewElement(string _sn)
        {
            uint intSN = 0;
            try
            {
                intSN = Convert.ToUInt32(_sn.Trim(), new System.Globalization.CultureInfo("en-US"));
                if (!this.TableData.Contains(intSN))
                {
                    LockDataEncListByID lockDataEncList = new LockDataEncListByID();
                    lockDataEncList.SN = intSN;
                    this.TableData.Add(intSN, lockDataEncList);
                }
            }
            catch (Exception)
            {

                
            }
        }
        /// <summary>
        /// Adds one record under the serial, creating the list when needed; a record whose Id is
        /// already stored is dropped by Add.
        /// </summary>
        internal void AddIfNewElement(string _sn, LockDataEnc newdata)
        {
            uint intSN = 0;
            try
            {
                intSN = Convert.ToUInt32(_sn.Trim(), new System.Globalization.CultureInfo("en-US"));
                if (!this.TableData.Contains(intSN))
                {
                    LockDataEncListByID lockDataEncList = new LockDataEncListByID();
                    lockDataEncList.Add(newdata);
                    lockDataEncList.SN = intSN;
                    this.TableData.Add(intSN, lockDataEncList);
                }
                else
                {
                    (this.TableData[intSN] as LockDataEncListByID).Add(newdata);
                }
            }
            catch (Exception)
            {


            }
        }
        /// <summary>
        /// Save in backup Xml data of SAVE
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            // Writes the whole table, every serial, through XmlSOAPManager.
            return XmlSOAPManager.Instancia.Save(TableData);
        }
        /// <summary>
        /// Behaves exactly like Save; it is the save call used after trimming.
        /// </summary>
        public bool SaveWithTimeToNow()
        {
            return XmlSOAPManager.Instancia.Save(TableData);
        }
        /// <summary>
        /// Call from Load from Xml save data.
        /// The load data affect the internal data and discard odlder saved, For compoenets and clases should read internal data after call this method
        /// NOTE: THIS METOT ARE DDAMAGER
        /// </summary>
        /// <returns>true if finish ok</returns>
        public bool Load()
        {
            // Loading is skipped, and reported as success, when syncing with the server is
            // disabled.
            if (StatusDevice.DisablecheckLockDataToServer)
            {
                return true;
            }
            return !XmlSOAPManager.Instancia.Load(TableData).HasError;
        }

        /// <summary>
        /// A status reply the user asked for is only parsed and the flag is reset; any other data
        /// goes through the full store-and-sync path. As an async void method, its exceptions
        /// cannot be awaited by the caller.
        /// </summary>
        internal async void SetLockDataReceivedFromDevice(byte[] datos)
        {
            // Must be tested before the flag is reset in the else branch, so each user request is
            // handled once.
            if (!InfoStatus.IsCheckedForStatusByUser)
            {
                await SetDataReceived(datos);
            }
            else
            {
                CmdManager.SetDataReceived(datos);
                InfoStatus.IsCheckedForStatusByUser = false;
            }
        }
        /// <summary>
        /// Set Data receives from device. After the data will be saved
        /// </summary>
        /// <param name="datos">Data Bytes</param>
        /// <returns></returns>
        internal async Task SetDataReceived(byte[] datos)
        {

            // Compares the Id the device reports with the newest stored Id: if the device is
            // ahead, or nothing is stored, the record is added and saved. Then the server is
            // checked for that serial. For example, if the device reports 7 and 5 is stored, 7 is
            // saved; if 9 is stored, nothing is saved and the later push sends the newer commands.
            await Task.Run(async () =>
            {
                Error err = CmdManager.SetDataReceived(datos);
                string forceSaveData = string.Empty;
                if (!err.HasError)
                {

                    bool forceSaveCMDIfnew = false;
                    LockDataEnc _lastLockDataEnc = null;
                    try
                    {
                        if (InfoStatus.IsDeviceLocked)
                        {
                            Instancia.IsDeviceLocked = true;
                        }
                        _lastLockDataEnc = CmdManager.statusRecieved.GetDataEnc();
                        // Any exception from here on, such as a missing record, clears both the
                        // save flag and the serial, which skips the server sync below.
                        uint recIDInDataRecived = HelperToConvert.AsEnglishUInt(_lastLockDataEnc.Id);
                        LockDataEnc idLockEncLastSaved = GetLastData(_lastLockDataEnc.NumSerie);
                        forceSaveData = _lastLockDataEnc.NumSerie;
                        if (idLockEncLastSaved == null)
                        {
                            forceSaveCMDIfnew = true;
                        }
                        else
                        {
                            uint lastIDDeviceStoredDevice = HelperToConvert.AsEnglishUInt(idLockEncLastSaved.Id);
                            // Equal Ids leave forceSaveCMDIfnew false, so an unchanged Id stores
                            // nothing.
                            if (recIDInDataRecived > lastIDDeviceStoredDevice)
                            {
                                forceSaveCMDIfnew = true;
                            }
                            else if (recIDInDataRecived < lastIDDeviceStoredDevice)
                            {
                                forceSaveCMDIfnew = false;
                            }
                        }
                        // Id 0 from the device triggers the start-up command sequence, in addition
                        // to the steps above.
                        if (recIDInDataRecived == 0)
                        {
                            Instancia.CmdManager.EnviarCmdId1AndLockAtStart();
                        }
                    }
                    catch
                    {
                        forceSaveCMDIfnew = false;
                        forceSaveData = string.Empty;
                    }
                    // The record is stored and the full table is saved before the server check, so
                    // the server query uses this Id as LastId.
                    if (forceSaveCMDIfnew)
                    {
                        AddIfNewElement(_lastLockDataEnc.NumSerie, _lastLockDataEnc);
                        Save();
                    }
                }
                // Runs only when the device record was read without error, since the catch resets
                // the serial to empty.
                if (forceSaveData != string.Empty)// save data on the fly
                {
                    await StartCheckAfterConnection(true, forceSaveData);
                    // The push and trim run once per controller lifetime; after that, this flag
                    // stays true and later device data only triggers the server check.
                    if (!EnableFLAGtoavoidLoop)
                    {
                        await CheckandSendCMDWithLastID(Versiones_mentor_software.stringSerialNumber);
                        await SaveOnlyLastElement(Versiones_mentor_software.stringSerialNumber);
                        EnableFLAGtoavoidLoop = true;
                    }
                }
                return;
            });

        }

        /// <summary>
        /// Save Only the last Element
        /// </summary>
        private async Task<bool> SaveOnlyLastElement(string sn_connected)
        {
            // Returns false if anything in the trim or save throws.
            bool ret = true;
            await Task.Run(() =>
            {
                try
                {
                    foreach (DictionaryEntry item in TableData)
                    {
                        string sn = Convert.ToString(item.Key);
                        if (sn_connected == sn)
                        {
                            // Only the newest record of the matching serial is kept, so the next
                            // query sends its Id as LastId; other serials keep all their records.
                            LockDataEnc _lastItem = GetLastData(Convert.ToString(item.Key));
                            if (_lastItem != null)
                            {
                                (item.Value as LockDataEncListByID).Clear();
                                (item.Value as LockDataEncListByID).Add(_lastItem);
                            }
                        }

                    }
                    // Saves the whole table, even when no serial matched.
                    SaveWithTimeToNow();
                }
                catch
                {
                    ret = false;
                }
                return;
            });
            return ret; 
        }

        /// <summary>
        /// Metodo interno para asegurar el envio de inforamcion al lock en caso de desbanque de la informacion
        /// </summary>
        public void EnviarCmdUnlockIdZero()
        {
            // Sends an unlock with the fixed arguments "0" and "2".
            CmdManager.EnviarCmdUnlock("0", "2");
        }
        /// <summary>
        /// Send CMD
        /// </summary>
        /// <param name="_sn"></param>
        /// <returns></returns>
        protected async Task<bool> CheckandSendCMDWithLastID(string _sn)
        {
            // Returns true only when the device's Id is below the newest stored Id, meaning the
            // device has missed commands. It sends those commands in ascending Id order.
            bool enviardato = false;

            await Task.Run(() =>
            {
                uint idFromDevice = 0;

                LockDataEnc _lastLockDataEnc = CmdManager.statusRecieved.GetDataEnc();
                LockDataEnc _lastLockDataEncLocalStored = GetLastData(_lastLockDataEnc.NumSerie);
                if (_lastLockDataEncLocalStored == null)
                {
                    enviardato = false;
                }
                else
                {
                    idFromDevice = HelperToConvert.AsEnglishUInt(_lastLockDataEnc.Id);
                    uint idLocalLockData = HelperToConvert.AsEnglishUInt(_lastLockDataEncLocalStored.Id);

                    // Equal Ids, or a device that is ahead, send nothing.
                    if (idFromDevice > idLocalLockData)
                    {
                        enviardato = false;
                    }
                    else
                        if (idFromDevice < idLocalLockData)
                    {
                        enviardato = true;
                    }
                }
                if (enviardato)
                {

                    // Looks up the table with the software serial number, not the serial the
                    // device reported.
                    object listaDatos = TableData[Versiones_mentor_software.SerialNumber];
                    if (listaDatos != null && (listaDatos as LockDataEncListByID).listSortedIDandCMDs.Count > 0)
                    {
                        bool sendDatos = false;
                        // The list is sorted by Id, so for a device at Id 3 with stored Ids 1 to
                        // 6, commands 4, 5 and 6 go out in that order.
                        foreach (var item in (listaDatos as LockDataEncListByID).listSortedIDandCMDs)
                        {
                            if (item.Key > idFromDevice)
                            {
                                // Commands whose CodCmd contains "-1" are skipped, as the existing
                                // comment says.
                                LockDataEnc cmd = item.Value;
                                //Not send "-1" because is a extractor and use in case of pass if broke
                                if (!(cmd.CodCmd.Contains("-1")))
                                {
                                    CYMEVIA700Core.Device.Targets.Mainbus.BPC_WriteDataForLOCKED(cmd);
                                    sendDatos = true;

                                }
                            }
                        }
                        if (sendDatos)
                        {
                            // Requests a status reply after sending, so the device's new Id comes
                            // back through SetLockDataReceivedFromDevice.
                            instance.CmdManager.statusRecieved.SendRequestStatus();
                        }
                    }
                }
                return;
            });
            return enviardato;
        }

        public void SetDataForLockedDate(ref byte[] datos)
        {
            // Passes the buffer by reference, so the command manager can replace it.
            CmdManager.SetDataForLockedDate(ref datos);
        }
    }

}
