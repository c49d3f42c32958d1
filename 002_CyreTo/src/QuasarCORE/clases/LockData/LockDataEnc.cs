/*
 * Holds lock command records for a device and turns each one into the fixed binary layouts sent to
 * the device, and keeps every device's records in a list indexed by command Id. LockDataEnc stores
 * the fields as strings; when FechaAccion is set, it parses that text into dateTimeAction, which
 * feeds the BCD date bytes used by Get and GetAsBytes. LockDataEncListByID keeps two views of the
 * same records: CMDs in the order they were added, and a sorted list keyed by numeric Id. XML
 * serialization writes only the public CMDs list, so after loading, UpdateFromCMDatLoad must
 * rebuild the sorted view before Id lookups work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using Seltetec.clases;
using CoreNETStandard.clases;
using CoreNETStandard.clases.LockData;
using CyreTo;
using System.Collections;
using System.Globalization;

namespace QuasarCORE.clases.LockData
{
    /// <summary>
    /// Keeps every field as text, so numeric conversion and date parsing happen only when the
    /// binary forms are built.
    /// </summary>
    public class LockDataEnc
    {
        public const uint NUM_START_DEFAULT = 5;
        private string IdField;

        private byte modelDevice;

        private string CodCmdField;

        private string FuncionField;

        /// <remarks/>
        private string NumSerieField;

        private string FechaAccionField;

        private string NumEjecucionesField;
        private bool isDBdata;

        /// <summary>
        /// The last device status text stored with this record; SOAPController fills it while the
        /// device is connected and reuses it when it is not.
        /// </summary>
        private string quasarStatus;

        public string QuasarStatus
        {
            get
            {
                return quasarStatus;
            }
            set
            {
                quasarStatus = value;
            }
        }
        /// <remarks/>
        public string Id
        {
            get
            {
                return this.IdField;
            }
            set
            {
                this.IdField = value;
            }
        }

        /// <remarks/>
        public string CodCmd
        {
            get
            {
                return this.CodCmdField;
            }
            set
            {
                this.CodCmdField = value;
            }
        }

        /// <remarks/>
        public string Funcion
        {
            get
            {
                return this.FuncionField;
            }
            set
            {
                this.FuncionField = value;
            }
        }

        /// <remarks/>
        public string NumSerie
        {
            get
            {
                return this.NumSerieField;
            }
            set
            {
                this.NumSerieField = value;
            }
        }

        /// <summary>
        /// Set by setDataTime from FechaAccion and read by GetDateAsBytes; DateTime.MinValue marks
        /// a date that could not be parsed.
        /// </summary>
        public DateTime dateTimeAction { get; set; }

        /// <remarks/>
        public string FechaAccion
        {
            get
            {
                return this.FechaAccionField;
            }
            set
            {
                this.FechaAccionField = value;

                setDataTime();
            }
        }

        /// <summary>
        /// Tries Spanish day/month order first and falls back to US month/day order, so ambiguous
        /// text is read as day/month. If both fail, or the text is null, it stores MinValue and
        /// logs the exception instead of throwing.
        /// </summary>
        public void setDataTime()
        {
            try
            {
                try
                {
                    // The outer try catches the exception when the second parse also fails.
                    dateTimeAction = DateTime.Parse(new String(this.FechaAccionField.ToArray()), new CultureInfo("es-ES"), DateTimeStyles.AllowInnerWhite);
                }
                catch
                {
                    dateTimeAction = DateTime.Parse(this.FechaAccionField, new CultureInfo("en-US"), DateTimeStyles.AllowInnerWhite);
                }
            }

            catch (Exception _exce)
            {
                // MinValue encodes as year 01, month 01, day 01 in GetDateAsBytes, so a bad date
                // still produces bytes.
                dateTimeAction = DateTime.MinValue;
                TraceLog.Write(_exce);
            }
        }
        /// <remarks/>
        public string NumEjecuciones
        {
            get
            {
                return this.NumEjecucionesField;
            }
            set
            {
                this.NumEjecucionesField = value;
            }
        }

        /// <remarks/>
        public bool IsDBData
        {
            get
            {
                return this.isDBdata;
            }
            set
            {
                this.isDBdata = value;
            }
        }
        public byte ModelDevice
        {
            get
            {
                return modelDevice;
            }
            set
            {
                modelDevice = value;
            }
        }

        /// <summary>
        /// return data in string
        /// </summary>
        /// <returns>string with data</returns>
        public string Print()
        {
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("Id: " + IdField);
            stb.AppendLine("CodCmd: " + CodCmdField);
            stb.AppendLine("Funcion: " + FuncionField);
            stb.AppendLine("NumSerie: " + NumSerieField);
            stb.AppendLine("FechaAccion: " + FechaAccionField);
            stb.AppendLine("NumEjecuciones: " + NumEjecucionesField);
            stb.AppendLine(String.Format("ModelDevice: {0}", ModelDevice));
            stb.AppendLine("------------------------------");

            return stb.ToString();
        }
        /// <summary>
        /// Return uint array with all the fields on the impact format
        /// </summary>
        /// <returns>uint array[4]</returns>
        public uint[] Get(ref bool error)
        {
            // Returns four words: Id, CodCmd, Funcion, then either the execution count (commands
            // 0x04 and 0x05) or the packed date for every other command. Any conversion failure
            // sets error to true and returns the partly filled array.
            uint[] retval = new uint[4];
            try
            {
                retval[0] = HelperToConvert.AsEnglishUInt(this.Id);
                retval[1] = HelperToConvert.AsEnglishUInt(this.CodCmd);
                retval[2] = HelperToConvert.AsEnglishUInt(this.Funcion);
                if (retval[1] == 0x04 || retval[1] == 0x05)
                    retval[3] = HelperToConvert.AsEnglishUInt(this.NumEjecucionesField);
                else
                {
                    byte[] dataDate = GetDateAsBytes();
                    // Packs the four BCD date bytes big-endian, so year BCD 0x24, month 0x12, day
                    // 0x07, weekday 0x03 gives 0x24120703.
                    retval[3] = (((uint)dataDate[0]) << 24) + (((uint)dataDate[1]) << 16) + (((uint)dataDate[2]) << 8) + ((uint)dataDate[3]);
                }

                error = false;
            }
            catch
            {
                error = true;
            }
            return retval;
        }

        public byte[] GetAsBytes(ref bool error)
        {
            // Builds a 10-byte frame: bytes 0-3 hold the Id big-endian, byte 4 the command, byte 5
            // the Funcion status, and bytes 6-9 a payload chosen by command. Unlike Get, only
            // command 0x03 carries the date; commands other than 0x03, 0x04 and 0x05 get four zero
            // bytes.
            byte[] retval = new byte[10];
            try
            {
                //Set ID
                uint id = HelperToConvert.AsEnglishUInt(this.Id);
                // The Id is split most significant byte first; 0x01020304 becomes 01 02 03 04.
                retval[0] = (byte) (id >> 24 & 0xFF);
                retval[1] = (byte)(id >> 16 & 0xFF);
                retval[2] = (byte)(id >> 8 & 0xFF);
                retval[3] = (byte)(id & 0xFF);
                //Set Cmd
                retval[4] =(byte) HelperToConvert.AsEnglishUInt(this.CodCmd);
                //Set Status
                retval[5] = (byte)HelperToConvert.AsEnglishUInt(this.Funcion);
                //Set DateTime or Num. Executions
                if (retval[4] == 0x04 || retval[4] == 0x05)
                {
                    //Set Num. Executions
                    uint Executions = HelperToConvert.AsEnglishUInt(this.NumEjecuciones);
                    // The execution count uses the same big-endian order as the Id.
                    retval[6] = (byte)(Executions >> 24 & 0xFF);
                    retval[7] = (byte)(Executions >> 16 & 0xFF);
                    retval[8] = (byte)(Executions >> 8 & 0xFF);
                    retval[9] = (byte)(Executions & 0xFF);
                } else if (retval[4] == 0x03)
                {
                    //Set DateTime
                    byte[] dataDate = GetDateAsBytes();
                    retval[6] = dataDate[0];
                    retval[7] = dataDate[1];
                    retval[8] = dataDate[2];
                    retval[9] = dataDate[3];
                }
                else
                {
                    // These bytes are already zero from the new array; the assignments make the
                    // empty payload explicit.
                    retval[6] = 0x00;
                    retval[7] = 0x00;
                    retval[8] = 0x00;
                    retval[9] = 0x00;
                }
                error = false;
            }
            catch
            {
                error = true;
            }
            return retval;
        }
        /// <summary>
        /// Encodes the date as four BCD bytes, one decimal digit per nibble: a two-digit year, the
        /// month, the day and DayOfWeek. For example, month 12 becomes (1&lt;&lt;4)+2 = 0x12.
        /// </summary>
        protected byte[] GetDateAsBytes()
        {
            //Set DateTime
            byte[] dataDate = new byte[4] { 0, 0, 0, 0 };
            //Byte-0(year), Byte-1(Month), Byte-2(Day), Byte-3(DayOfWeek)
            byte year = (byte) (dateTimeAction.Year % 100);
            dataDate[0] = (byte)(((year / 10) << 4) + (year % 10));
            dataDate[1] = (byte)(((dateTimeAction.Month / 10)<<4) + (dateTimeAction.Month % 10));
            dataDate[2] = (byte)((((int)dateTimeAction.Day / 10) << 4) + ((int)dateTimeAction.Day % 10));
            // DayOfWeek runs from 0 for Sunday to 6 for Saturday, so this byte is always 0x00 to
            // 0x06.
            dataDate[3] = (byte)(((((byte)(int)dateTimeAction.DayOfWeek) / 10) << 4) + ((byte)(int)dateTimeAction.DayOfWeek % 10));
            return dataDate;
        }
        
    }

    /// <summary>
    /// Use to handle data with ID and list of all Cmds sended on every ID in accending order
    /// </summary>
    public class LockDataEncListByID
    {
        /// <summary>
        /// The device serial number; it matches the key under which SOAPController stores this
        /// list.
        /// </summary>
        public uint SN;
        /// <summary>
        /// Cmd ID start by "begins #" and start by "1" the next "2" the nextbi "3"... until the last.
        /// </summary>
        internal SortedList<uint, LockDataEnc> listSortedIDandCMDs { get; set; }
        /// <summary>
        /// List of all commands in the order they were added
        /// </summary>
        public List<LockDataEnc> CMDs { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        public LockDataEncListByID()
        {
            // Both collections start empty so Add, Clear and XML deserialization can use them at
            // once.
            listSortedIDandCMDs = new SortedList<uint, LockDataEnc>();
            CMDs = new List<LockDataEnc>();
        }

        /// <summary>
        /// Adds the items in order and stops at the first one whose Id does not convert; items
        /// added before that failure stay in both collections. The error returned is a generic
        /// system error, not the conversion error.
        /// </summary>
        internal Error AddRange(LockDataEnc[] _data)
        {
            Error err = new Error();
            bool errbool = false;
            foreach (LockDataEnc item in _data)
            {
                errbool |= Add(item).HasError;
                if (errbool)
                {
                    err.setErrorCode((int)Errors_Codes._SYSTEM_ERROR);
                    break;
                }
            }
            return err;
        }
        /// <summary>
        /// add LockDataEnc in sortedlist, if item already exist, then ignore it
        /// </summary>
        /// <param name="_data">data to save in sorted list</param>
        /// <returns>Error code, set to OK if finish ok, otherwise set to error</returns>
        internal Error Add(LockDataEnc _data)
        {
            Error err = new Error();

            uint id = 0;
            try
            {
                // A null Id converts to 0 here, so it is stored under key 0 and not reported as an
                // error.
                id = Convert.ToUInt32(_data.Id);
            }
            catch (Exception _exc)
            {
                err.setError(_exc);
                id = 0;
            }

            if (!err.HasError)
            {
                // A duplicate Id is skipped silently and still reports no error, so the first
                // record for an Id wins in both collections.
                if (!listSortedIDandCMDs.ContainsKey(id))
                {
                    listSortedIDandCMDs.Add(id, _data);
                    this.CMDs.Add(_data);
                }
            }

            return err;
        }
        /// <summary>
        /// Rebuilds the sorted index from CMDs after XML loading, because the internal sorted list
        /// is not serialized. When the same Id appears more than once, the earliest entry in CMDs
        /// is kept.
        /// </summary>
        internal void UpdateFromCMDatLoad()
        {
            listSortedIDandCMDs.Clear();
            foreach (LockDataEnc item in this.CMDs)
            {
                // Uses a different converter than Add, so Ids are parsed the same way as in the
                // binary builders.
                uint id = HelperToConvert.AsEnglishValue<uint>(item.Id);
                if (!listSortedIDandCMDs.ContainsKey(id))
                {
                    listSortedIDandCMDs.Add(id, item);
                }
            }
        }

        internal void Clear()
        {
            // The null check covers a sorted list that was never assigned; CMDs is assumed to
            // exist.
            listSortedIDandCMDs?.Clear();
            CMDs.Clear();
        }

        /// <summary>
        /// Return the data serialized as Xml in base64
        /// </summary>
        /// <returns></returns>
        internal string GetEncrypted()
        {
            // Returns this list as XML, encoded as Base64 text, or an empty string if
            // serialization throws; the Error built in the catch is not returned.
            string retval = string.Empty;
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(LockDataEncListByID));

                MemoryStream memStream = new MemoryStream();

                ser.Serialize(new StreamWriter(memStream), this);
                memStream.Position = 0;

                byte[] read = new byte[memStream.Length];
                memStream.Read(read, 0, read.Length);
                memStream.Close();
                // Base64 makes the XML bytes safe to store as plain text; GetDecrypted reverses
                // this step.
                retval = Convert.ToBase64String(read);
            }
            catch (Exception e)
            {
                Error err = new Error();
                err.setError(e);
            }
            return retval;
        }

        internal static LockDataEncListByID GetDecrypted(string _dataEnc)
        {
            // Reverses GetEncrypted: Base64 to bytes, then XML to an object. The sorted index
            // comes back empty until UpdateFromCMDatLoad runs.
            LockDataEncListByID retval = null;
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(LockDataEncListByID));

                MemoryStream memStream = new MemoryStream();
                byte[] read = System.Convert.FromBase64String(_dataEnc);
                memStream.Write(read, 0, read.Length);
                memStream.Position = 0;
                retval = (LockDataEncListByID)ser.Deserialize(memStream);
            }
            catch (Exception e)
            {
                Error err = new Error();
                err.setError(e);
                // Bad Base64 or bad XML gives an empty list, never null, so callers need no null
                // check.
                retval = new LockDataEncListByID();
            }
            return retval;
        }
    }
}
