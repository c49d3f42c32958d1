using System;
using QuasarCORE.clases.LockData;
using Seltetec;
using Seltetec.Componentes;

namespace CoreNETStandard.clases.LockData
{
    /// <summary>
    /// Lock state the device reported in its last 0x37 record (and, in timeforlocked, the text of
    /// its last 0x3D record).
    /// </summary>
    public class InfoStatus
    {
        /// <summary>
        /// Set when the user asked for the status, so that the next reply is only shown.
        /// </summary>
        public static bool IsCheckedForStatusByUser = false;

        /// <summary>
        /// True when the last record reported the device locked.
        /// </summary>
        public static bool IsDeviceLocked = false;

        public uint Id;

        private byte locked;
        public byte Locked
        {
            get { return locked; }
            set
            {
                locked = value;
                IsDeviceLocked = locked != 0;
            }
        }

        public byte ProgrammedLocked;
        public ushort LockedFunctions;
        public ushort LockProgrammedFunctions;
        public string timeforlocked = String.Empty;

        /// <summary>
        /// Clears the fields of the 0x37 record.
        /// </summary>
        public void Reset()
        {
            Id = 0;
            Locked = 0;
            ProgrammedLocked = 0;
            LockedFunctions = 0;
            LockProgrammedFunctions = 0;
        }

        public string getStatusString()
        {
            return String.Format("Id:{0};Locked:{1};ProgrammedLocked:{2};LockedFunctions:{3};LockProgrammedFunctions:{4};{5}",
                Id, Locked, ProgrammedLocked, LockedFunctions, LockProgrammedFunctions, timeforlocked);
        }

        /// <summary>
        /// The device's current lock record for the connected serial. CodCmd "-1" marks it as a
        /// record of the device's state, never to be sent back to it as a command.
        /// </summary>
        public LockDataEnc GetDataEnc()
        {
            return new LockDataEnc
            {
                Id = HelperToConvert.AsEnglishString<uint>(Id),
                CodCmd = "-1",
                Funcion = HelperToConvert.AsEnglishString<ushort>(LockedFunctions),
                NumSerie = Versiones_mentor_software.stringSerialNumber,
                ModelDevice = (byte)Versiones_hardware.Model_device,
                QuasarStatus = getStatusString()
            };
        }

        /// <summary>
        /// Asks the device for its lock record (cmd 0x37); the answer comes back as IRQ 0x37.
        /// </summary>
        public void SendRequestStatus()
        {
            CYMEVIA700Core.Device.Targets.Mainbus.BPC_SEND_requestLOCKED();
        }
    }
}
