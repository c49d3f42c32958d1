/*
 * Collects received bytes one at a time, then decodes a 17-byte record into a range code and four
 * floats (sense voltage, sense current and two offsets), and formats each as text. Three shared
 * instances come from the static ArrayContactsDEBUG property, which creates them on first access,
 * and InitBuffers resets them. Callers add bytes with AddData and then call Decode, which sets
 * ErrorDecoding. Each formatting method returns "ERROR DEC." while that flag is set.
 */
using System;
using System.Collections.Generic;
using Seltetec.clases;

using CoreNETStandard.clases;


namespace ObleLix.Settings
{                
    public class Contactos700
    {
        /// <summary>
        /// One range byte plus four 4-byte floats: 1 + 4 × 4 = 17.
        /// </summary>
        public const int TAM_BUFFER = 17;
        public const int NUM_CONTACTOS = 3;

        internal byte RangoVsns; // 0 (10V) - 4 (1mV)        
        internal float Vsns; // V        
        internal float Isns; // A        
        internal float OffsetV; // mV        
        internal float OffsetI; // mV

        internal Boolean ErrorDecoding;

        private byte[] buffer = null;

        private List<byte> buffer_rec;               

        /// <summary>
        /// Backing store for ArrayContactsDEBUG; stays null until that property is first read.
        /// </summary>
        protected static Contactos700[] arrayValues_ = null;

        protected Contactos700()
        {
            Init();
        }

        public static void InitBuffers()
        {
            // Reading ArrayContactsDEBUG here creates the three instances if they do not exist
            // yet, so this call works even on first use.
            for (int i = 0; i < Contactos700.ArrayContactsDEBUG.Length; i++)
            {
                Contactos700.ArrayContactsDEBUG[i].Init();
            }
        }

        public static Contactos700[] ArrayContactsDEBUG
        {
            get
            {
                if (arrayValues_ == null)
                {
                    arrayValues_ = new Contactos700[3];
                    for (int i = 0; i < arrayValues_.Length; i++)
                    {
                        arrayValues_[i] = new Contactos700();
                    }
                }

                return arrayValues_;
            }
        }

        /// <summary>
        /// Zeroes the decoded values and reuses the existing receive list by clearing it. The
        /// constructor calls this so that AddData always has a list to append to. ErrorDecoding is
        /// not changed here.
        /// </summary>
        internal void Init()
        {
            RangoVsns = 0;
            Vsns = 0;           
            Isns = 0;           
            OffsetV = 0;            
            OffsetI = 0;

            buffer = null;

            if (buffer_rec == null)
            {
                buffer_rec = new List<byte>();
            }
            else
            {
                buffer_rec.Clear();
            }
        }

        public void AddData(byte _data)
        {
            buffer_rec.Add(_data);
        }

        public Boolean Decode()
        {
            Seltetec.clases.Error clsError = new Seltetec.clases.Error();
        
            // Copies the accumulated bytes without clearing the list, so later AddData calls
            // append after them until Init runs.
            buffer = buffer_rec.ToArray();

            if (buffer != null)
            {
                // A record shorter than 17 bytes gets error code -10 and leaves the previous
                // values in place. Bytes past the 17th are ignored.
                if (buffer.Length >= TAM_BUFFER)
                {
                    try
                    {
                        int inde = 0;
                        RangoVsns = buffer[inde];
                        inde++;
                        // BitConverter reads in the machine's byte order. The four floats start at
                        // offsets 1, 5, 9 and 13, so the last one ends at index 16.
                        Vsns = BitConverter.ToSingle(buffer, inde);
                        inde += 4;
                        Isns = BitConverter.ToSingle(buffer, inde);
                        inde += 4;
                        OffsetV = BitConverter.ToSingle(buffer, inde);
                        inde += 4;
                        OffsetI = BitConverter.ToSingle(buffer, inde);
                        inde += 4;
                    }
                    catch (Exception ee)
                    {
                        clsError.setError(ee);
                    }
                }
                else clsError.setErrorCode(-10);
            }
            else clsError.setErrorCode(-1);
            // The flag is what the formatting methods check. The return value gives the caller the
            // same outcome from the Error object.
            ErrorDecoding = clsError.HasError;
            return clsError.IsOk;
        }

        public String RangoVsnsAsString()
        {
            String ret = String.Empty;
            if (!ErrorDecoding)
            {
                // Codes 0 to 4 map to ranges from 10 V down to 1 mV, matching the field comment.
                // Any other byte shows as "Invalid".
                switch (RangoVsns)
                {
                    case 0:
                        ret = "R10V";
                        break;
                    case 1:
                        ret = "R1V";
                        break;
                    case 2:
                        ret = "R100mV";
                        break;
                    case 3:
                        ret = "R10mV";
                        break;
                    case 4:
                        ret = "R1mV";
                        break;
                    default:
                        ret = "Invalid";
                        break;                        
                }
                return ret;
            }
            else return "ERROR DEC.";
        }

        public String VsnsAsString()
        {
            String ret = String.Empty;
            if (!ErrorDecoding)
            {
                // Vsns is shown only when the range code is valid, with six decimals in volts.
                switch (RangoVsns)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        ret = HelperToConvert.AsEnglishString<float>(Vsns, "{0:F6} V");
                        break;                    
                    default:
                        ret = "Invalid";
                        break;                        
                }
                return ret;
            }
            else return "ERROR DEC.";
        }

        public String IsnsAsString()
        {            
            if (!ErrorDecoding)
            {                
                // Unlike Vsns, the current is formatted whatever the range code is.
                return HelperToConvert.AsEnglishString<float>(Isns, "{0:F3} A");
            }
            else return "ERROR DEC.";
        }
        public String OffsetVAsString()
        {
            if (!ErrorDecoding)
            {
                return HelperToConvert.AsEnglishString<float>(OffsetV, "{0:F2} mV");
            }
            else return "ERROR DEC.";
        }
        public String OffsetIAsString()
        {
            if (!ErrorDecoding)
            {
                // The current offset is labelled in mV, as its field comment also states.
                return HelperToConvert.AsEnglishString<float>(OffsetI, "{0:F2} mV");
            }
            else return "ERROR DEC.";
        }
    }
}
