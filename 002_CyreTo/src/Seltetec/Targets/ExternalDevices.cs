/*
 * Parses device records received over the bus into DeviceBUSCAN objects and collects the ones that
 * decode cleanly. ExternalDevices.Add builds a fresh DeviceBUSCAN, lets Decode fill it from the
 * byte array, and keeps it only when the returned result is OK; otherwise it logs the error.
 * Decode reads fixed offsets: a detected flag, a bus id, three letter bytes and six serial bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyreTo;
using Seltetec;

namespace Seltetec.Targets
{
    public class ExternalDevices
    {
        public List<DeviceBUSCAN> ListOfDevices;

        public ExternalDevices()
        {
            ListOfDevices = new List<DeviceBUSCAN>();
        }

        public bool Add(ref byte[] datareceived)
        {
            // 00 00 07 11223344556677     serie AA
            DeviceBUSCAN d = new DeviceBUSCAN();
            // Decode indexes up to offset 11, so the array must hold at least 12 bytes; a shorter
            // one throws here instead of coming back as an error result.
            clases.ActionResult action = d.Decode(ref datareceived);
            if (action.IsOk)
            {
                ListOfDevices.Add(d);
            }
            else
            {
                TraceLog.WriteError(action.getError());
            }
            return action.IsOk;
        }
    }

    public class DeviceBUSCAN
    {
        private const byte POS_DETECTED = 1;
        private const byte POS_ID_BUS = 2;

        private const byte POS_3LETTERS_DEVICE = 3;
        private const byte SIZE_3LETTERS_DEVICE = 3;

        private const byte POS_SERIAL_NUMBER_DEVICE = 6;
        private const byte SIZE_SERIAL_NUMBER_DEVICE = 6;

        public bool detected;
        public byte idBus;
        public byte[] Device3letters = new byte[3];
        private UInt32 serialNumberasInt = 0; public UInt32 SerialNumberasInt { get { return serialNumberasInt; } }
        public string SerialNumberasString = string.Empty;

        public DeviceBUSCAN()
        {
            Reset();
        }
        public void Reset()
        {
            detected = false;
            idBus = 0;
            Device3letters = new byte[3];
            serialNumberasInt = 0;
            SerialNumberasString = string.Empty;
        }
        internal clases.ActionResult Decode(ref byte[] datareceived)
        {
            // 00 00 07 11223344556677     serie AA
            clases.ActionResult result = new clases.ActionResult();
            Reset();
            // Byte 0 is not read; any nonzero value at offset 1 counts as detected.
            detected = datareceived[POS_DETECTED] > 0;
            idBus = datareceived[POS_ID_BUS];
            for (int i = 0; i < SIZE_3LETTERS_DEVICE; i++)
            {
                Device3letters[i] = datareceived[POS_3LETTERS_DEVICE + i];
            }
            StringBuilder tmp_num = new StringBuilder();
            for (int j = 0; j < SIZE_SERIAL_NUMBER_DEVICE; j++)
            {
                // Each serial byte is appended as its decimal text, so bytes 1,2,3,4,5,6 give
                // "123456", and a byte of 12 adds two digits.
                tmp_num.Append(datareceived[POS_SERIAL_NUMBER_DEVICE + j]);
            }
            SerialNumberasString = tmp_num.ToString();
            try
            {
                // A digit string too large for UInt32 throws and becomes an error result, leaving
                // serialNumberasInt at 0 from Reset.
                serialNumberasInt = Convert.ToUInt32(SerialNumberasString);
            }
            catch (Exception err)
            {
                result.setError(err);
            }

            return result;
        }
    }
}
