/*
 * Thin setters for device configuration, each writing one RAM variable through WriteRam with a
 * fixed id and wire type and returning whether a frame was built. As encoded by
 * ParserData.getBytes, type 1 sends one byte, type 2 sends a 16-bit value high byte first, and
 * type 5 sends four bytes. A false result means the value could not be converted and nothing was
 * sent. For example, a negative Int16 given to a type 2 setter makes Convert.ToUInt16 throw, so
 * the setter returns false.
 */
using LANDABEX.classes.Settings;
using System;

using static LANDABEX.Targets.BPC_commands;
using VBDataStruct;


namespace LANDABEX.Targets
{
    public partial class BPC_commands
    {

        #region Comandos Relés
        /// <summary>
        /// Activa / Desactiva relés / señalizaciones
        /// </summary>
        public bool SendEnabledContactStatus(byte _activate)
        {
            bool b = true;

            // Variable 41 takes _activate unchanged as one byte; values 0 to 255 all convert.
            b = WriteRam(41, 1, (object)_activate);

            if (!b)
                return false;

            return b;
        }
        #endregion

        #region Comandos Test

        public bool SendEnabledFactoryMeasures(byte _activate)
        {
            bool b = true;

            // Variable 40, one byte; the result is false only if the frame could not be built.
            b = WriteRam(40, 1, (object)_activate);

            if (!b)
                return false;

            return b;
        }
        #endregion

        #region Comandos Propios

        public bool SendOperationConfig(byte _data)
        {
            bool b = true;

            // Ids 7, 8 and 9 are one-byte settings. Ids 10 to 13 are 16-bit, with the close
            // duration at 10 and the open duration at 11.
            b = WriteRam(7, 1, (object)_data);

            if (!b)
                return false;

            return b;
        }

        public bool SendTriggerConfig(byte _data)
        {
            bool b = true;

            b = WriteRam(8, 1, (object)_data);

            if (!b)
                return false;

            return b;
        }

        public bool SendOpenDurationConfig(Int16 _data)
        {
            bool b = true;

            // Only values from 0 to 32767 get through, e.g. 500 is sent as [0x01, 0xF4].
            b = WriteRam(11, 2, (object)_data);

            if (!b)
                return false;

            return b;
        }

        public bool SendCloseDurationConfig(Int16 _data)
        {
            bool b = true;

            b = WriteRam(10, 2, (object)_data);

            if (!b)
                return false;

            return b;
        }

        public bool SendDebounceConfig(byte _data)
        {
            bool b = true;

            b = WriteRam(9, 1, (object)_data);

            if (!b)
                return false;

            return b;
        }

        public bool SendInterval1Config(Int16 _data)
        {
            bool b = true;

            b = WriteRam(12, 2, (object)_data);

            if (!b)
                return false;

            return b;
        }

        public bool SendInterval2Config(Int16 _data)
        {
            bool b = true;

            b = WriteRam(13, 2, (object)_data);

            if (!b)
                return false;

            return b;
        }

        public bool SendSourceCapRetardadaConfig(byte _data)
        {
            bool b = true;

            b = WriteRam(21, 1, (object)_data);

            if (!b)
                return false;

            return b;
        }
        public bool SendVarDelayCapConfig(uint _data)
        {
            bool b = true;

            // Type 5 sends four bytes. For example, 1000 becomes [0x00, 0x00, 0x03, 0xE8] after
            // the reversal in getBytes on a little-endian host.
            b = WriteRam(22, 5, (object)_data);

            if (!b)
                return false;

            return b;
        }
        public bool SendMovementValueConfig(ushort _data)
        {
            bool b = true;

            // A ushort covers the whole 0 to 65535 range of type 2, so no value fails conversion
            // here.
            b = WriteRam(66, 2, (object)_data);

            if (!b)
                return false;

            return b;
        }
        #endregion
    }
}
