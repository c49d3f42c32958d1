// Stand-in for the breaker analyzer instrument: the identity and settings it starts with.
using System;

namespace Instrument
{
    /// <summary>What the instrument stand-in is at power-on. Everything it answers is computed from these and
    /// from what the app writes afterwards.</summary>
    public partial class InstrumentOptions
    {
        /// <summary>Six digits, stored in the instrument's EEPROM at address 0.</summary>
        public string SerialNumber = "123456";
        /// <summary>7 = the 700 (discovery id "HAG"), 6 = the 600 ("HAH").</summary>
        public byte Model = 7;
        public float FirmwareVersion = 1.25f;
        public byte BoardModel = 3;
        public uint MicroControllerId = 0x0A1B2C3D;
        public byte MicroControllerRevision = 1;
        /// <summary>Wi-Fi module firmware major, minor, patch.</summary>
        public byte[] WifiFirmware = { 19, 6, 1 };
        /// <summary>0 means a locally administered MAC made from the serial number.</summary>
        public ulong MacAddress = 0;
        public float BatteryVolts = 12.6f;
        public float BatteryAmps = 0.4f;
        public bool BatteryCharging = false;
        /// <summary>Starts with the lock in force (the lock Id stays as given).</summary>
        public bool StartLocked = false;
        public uint LockId = 0;
        /// <summary>Folder served as the USB stick in the instrument's port; null: no stick.</summary>
        public string UsbFolder = null;
        /// <summary>Receives one line per frame in and out; null for silence.</summary>
        public Action<string> Log = null;

        public ulong EffectiveMac
        {
            get { return MacAddress != 0 ? MacAddress : 0x020000000000UL | (ulong.Parse(SerialNumber) & 0xFFFFFFFFUL); }
        }
    }
}
