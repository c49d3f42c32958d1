/*
 * Entity for one recorded test under a test plan (IdTestPlan). It holds settings, timings, header
 * text about the station and breaker, and raw capture buffers as byte arrays. Calibration values
 * live in a float array of MAX_POS entries that EF does not map; only the CalibrationValuesBytes
 * column is stored. Nothing here converts between the two, so the bytes must be filled before
 * saving and unpacked after loading.
 */
using System;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DBManager.classes.Modelos
{
    public class Test
    {
       
        /// <summary>
        /// Index positions into CalibrationValues. Position 11 is skipped, and every position is
        /// below MAX_POS (50).
        /// </summary>
        public const int POS_CAL_VREF = 0;
        public const int POS_CAL_ISENSE = 1;
        public const int POS_CAL_ICLOSE = 2;
        public const int POS_CAL_ITRIP = 3;
        public const int POS_CAL_K_ANALOG = 4;

        public const int POS_CALIBRACIONGANANCIARANGOH = 5;
        public const int POS_CALIBRACIONGANANCIARANGOL = 6;
        public const int POS_CALIBRACIONOFFSETRANGOH = 7;
        public const int POS_CALIBRACIONOFFSETRANGOL = 8;
        public const int POS_VALOR_MOVIMIENTO = 9;
        public const int POS_VALOR_FIRMWARE = 10;
        public const int POS_ENCODER_SETTS = 12;
        public const int MAX_POS = 50;




        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string Name { get; set; }
        public ushort ModelDevice { get; set; } = 700;
        public byte TypeTest { get; set; }
 

        [ForeignKey("TestPlanForeignKey")]
        public int IdTestPlan { get; set; }



        public DateTime Date { get; set; }
        public string Comment { get; set; }
        public bool CommentToReport { get; set; }
        public byte Operacion { get; set; }//0 TRIP  1 CLOSE
        public byte Trigger { get; set; }
        public byte RecLength { get; set; }
        public byte Debounce { get; set; }
        public short DurClose { get; set; }
        public short DurOpen { get; set; }
        public short Interval1 { get; set; }
        public short Interval2 { get; set; }
        public string Rcnt1 { get; set; }
        public string Rcnt2 { get; set; }
        public string Rcnt3 { get; set; }
        /// <summary>
        /// Fecha and Hora are free-text strings kept separate from the Date column.
        /// </summary>
        public string Fecha { get; set; }
        public string Hora { get; set; }

        public float OffsetTrip { get; set; }
        public float OffsetClose { get; set; }
        public byte Modo_Aux1 { get; set; }//0...4
        public byte Modo_Aux2 { get; set; }//0...4
        public double NumFabricacion { get; set; }
        /// <summary>
        /// Each new Test gets its own 50-entry array of zeros, so positions up to 49, such as
        /// POS_ENCODER_SETTS (12), are in range. Values written here are not saved unless they are
        /// copied into CalibrationValuesBytes.
        /// </summary>
        [NotMapped]
        public float[] CalibrationValues { get; set; } = new float[MAX_POS];

        public bool IdTestDelayed { get; set; }
        #region idtestdelay
        /// <summary>
        /// RETARDED CAPACITANCE
        /// </summary>
        public byte SourceCapRetardada { get; set; }
        public float VarDelayCap { get; set; }

        public int CountTiemposRetardo { get; set; }

        #endregion idtestdelay

        public string NombreEstacion { get; set; }
        public string NombreCircuito { get; set; }
        public string RefInterrtptor { get; set; }
        public string Fabricante { get; set; }

        public string Modelo { get; set; }

        public string Company { get; set; } = "";
        public string Contact { get; set; } = "";
        public string ID_Operador { get; set; }
         

        /// <summary>
        /// These buffers are stored as blob columns; this class places no rule on their length or
        /// layout.
        /// </summary>
        public byte[] BufferContactStatus { get; set; }
        public byte[] BufferEncoderAnaH { get; set; }
        public byte[] BufferEncoderAnaLow { get; set; }
        public byte[] BufferICloseITrip { get; set; }
        public byte[] BufferResultVariables { get; set; }

        public byte[] CalibrationValuesBytes { get; set; }
        
        
    }
}
