/*
 * Groups byte codes and label strings as constants in nested classes, along with a few helpers.
 * Some helpers test test and function codes for equality. Two lookups turn a measurement
 * identifier from IDENTIFIERS into a display label.
 */
using System.Collections.Generic;


namespace LANDABEX.Targets
{
	public class CONST
	{
		/// <summary>
		/// Each ENABLE/DISABLE pair uses 1 for on and 0 for off.
		/// </summary>
		public const byte ENABLE_MEASURES_CICLE = 1;
		public const byte DISABLE_MEASURES_CICLE = 0;

		public const byte ENABLE_RECEIVE_CONTACT_STATUS = 1;
		public const byte DISABLE_RECEIVE_CONTACT_STATUS = 0;

		public const byte ENABLE_RECEIVE_MEASURES = 1;
		public const byte DISABLE_RECEIVE_MEASURES = 0;
		/// <summary>
		/// Holds seven names, and index 6 holds the "Other..." entry. The array is static and
		/// writable, so a change is seen by every reader.
		/// </summary>
		public static string[] PHASE_NAMES = new string[]{"A-B-C",
															"L1-L2-L3",
															"R-S-T",
															"U-V-W",
															"R-Y-B",
															"0-4-8",
															"Other..." };
		
		/// <summary>
		/// Numbering here starts at zero: AUX1 is 0 and AUX2 is 1, unlike TRIGGER, where the AUX
		/// codes start at 2.
		/// </summary>
		public class HARDWARE_ID
		{
			public const byte AUX1 = 0;
			public const byte AUX2 = 1;
		};
		
		public class AUX_CONFIG
		{
			public const byte DRY_CONTACT = 0;
			public const byte V_LOW = 1;
			public const byte V_HIGH = 2;
		};
		
		public class ID_TEST
		{
			public const byte ID_TIME_TEST = 0;
			public const byte ID_RESISTANCE_TEST = 1;

			/// <summary>
			/// Both helpers are plain equality tests, and any code other than 0 or 1 makes both of
			/// them false.
			/// </summary>
			public static bool IsTestWithTime(byte code_)
			{
				return (code_ == ID_TIME_TEST);
			}

			public static bool IsTestResistance(byte code_)
			{
				return (code_ == ID_RESISTANCE_TEST);
			}
		};
		
		public class NFE_VALUE
		{
			/// <summary>
			/// Here OK is 1 and ERROR is 0, while ASW_NFE_ERROR uses 1 for OK and 2 or 3 for
			/// errors.
			/// </summary>
			public const byte OK = 1;
			public const byte ERROR = 0;
		};

        public class INPUT_CONFIG
        {
            /// <summary>
            /// Static and writable; the order of each list fixes the index of every unit.
            /// </summary>
            public static  List<string> UNITS = new List<string>() {
            "V", "mV","A","mA"
            };

            public static List<string> UNITS_DIGITAL = new List<string>() {
            "rev", "mm"
            };
            public const byte NONE = 0;
            public const byte INDEX_ANALOG = 1;
            public const byte INDEX_DIGITAL = 2;
            /// <summary>
            /// ANALOG and DIGITAL repeat the values of INDEX_ANALOG and INDEX_DIGITAL, so the two
            /// pairs compare equal.
            /// </summary>
            public const byte ANALOG = 1;
            public const byte DIGITAL = 2;
            public const byte RANGE_LOW = 0;
            public const byte RANGE_HIGH = 1;
            public const byte DEACTIVATE_RECEIVED = 0;
            public const byte ACTIVATE_RECEIVED = 1;
            public const byte DC_MEASURE = 0;
            public const byte AC_MEASURE = 1;
            public const byte DC_MEASURE_IN_HIGH_NIBBLE = 0;
            /// <summary>
            /// 16 is AC_MEASURE (1) shifted left four bits (0x10), so it sets bit 4 and leaves the
            /// low nibble clear.
            /// </summary>
            public const byte AC_MEASURE_IN_HIGH_NIBBLE = 16;
 
        }


        public class OPERATION
		{
			/// <summary>
			/// Codes run from 1 to 6, and the sequences with two or three steps take the values 3
			/// to 6.
			/// </summary>
			public const byte APERTURA = 1;
			public const byte CIERRE = 2;
			public const byte APERTURA_CIERRE = 3;
			public const byte CIERRE_APERTURA = 4;
            public const byte APERTURA_CIERRE_APERTURA = 5;
            public const byte CIERRE_APERTURA_CIERRE = 6;
		};

		public class ASW_NFE_ERROR
		{
			public const byte NFE_OK = 1;
			public const byte NFE_ERROR_1_SWITCH = 2;
			public const byte NFE_ERROR_2_SWITCH = 3;
		};


		public class ACTION_SUBCMDS
		{
			/// <summary>
			/// Sub-command codes run from 1 to 8 with no gaps.
			/// </summary>
			public const byte ACCION_OPEN_SWITCH				= 1;
			public const byte ACCION_CLOSE_SWITCH				= 2;
			public const byte ACCION_CONFIG_AUX					= 3;
			public const byte ACCION_START_STOP_TEST_TIEMPOS	= 4;
			public const byte ACCION_START_TEST_RCONTACT		= 5;
			public const byte ACCION_ON_TRAVELING				= 6;
			public const byte ACCION_OFF_TRAVELING				= 7;
			public const byte ACCION_CONFIG_INPUT				= 8;
		};

		public class ADJ_SUBCMDS
		{
			/// <summary>
			/// Only the values 7 and 9 are defined here.
			/// </summary>
			public const byte START_ADJUST = 7;
			public const byte WRITE_START_VALUES_TO_EEPROM = 9;
		};


		public class GENERIC_READ_SUBCMDS
		{
			/// <summary>
			/// This class and GENERIC_WRITE_POSITIONS give the same names the same values, 0 and 8.
			/// GENERIC_READ_SUBCMDS_SIZEOFDATA pairs those names with its own values, 6 and 8.
			/// </summary>
			public const byte SERIALNUMBER  = 0;
			public const byte DATETIME      = 8;
		};

		public class GENERIC_WRITE_POSITIONS
		{
			public const byte SERIALNUMBER  = 0;
			public const byte DATETIME      = 8;
		};
		
		public class GENERIC_READ_SUBCMDS_SIZEOFDATA
		{
			public const byte SERIALNUMBER  = 6;
			public const byte DATETIME      = 8;
		};

		
		public class FUNCTION_SUBCMDS
		{
			public const byte FUNCTION_GET_FAT_TCE = 1;
			public const byte FUNCTION_REQUEST_TEST_TCE = 2;
			public const byte FUNCTION_ERASE_TEST_TCE = 3;

			/// <summary>
			/// True only when cmd is 20 and _sub is 1, 2 or 3. For example,
			/// IsFunctionSubcommand(20, 2) is true, while (21, 2) and (20, 4) are false.
			/// </summary>
			public static bool IsFunctionSubcommand(byte cmd, byte _sub)
			{
				return (((_sub == FUNCTION_GET_FAT_TCE) ||
						 (_sub == FUNCTION_REQUEST_TEST_TCE) ||
						 (_sub == FUNCTION_ERASE_TEST_TCE)) &&
						 cmd == 20);
			}

		};

		public class TRIGGER
		{
			/// <summary>
			/// TRIGGER.MOVEMENT is 7 but SOURCE_CAP_RETARDADA.MOVEMENT is 5, so the two classes
			/// cannot be swapped.
			/// </summary>
			public const byte OPERATION	= 1;
			public const byte AUX1_ON	= 2;
			public const byte AUX1_OFF	= 3;
			public const byte AUX2_ON	= 4;
			public const byte AUX2_OFF	= 5;
			public const byte DELAYED	= 6;
			public const byte MOVEMENT	= 7;
		};
		
		public class SOURCE_CAP_RETARDADA
		{
			public const byte NO_SOURCE					= 0;
			public const byte TRIGGER_MAIN_CONTACT		= 1;
			public const byte TRIGGER_AUX_CONTACT		= 2;
			
			public const byte TRIGGER_ANY_CONTACT		= 3;
			public const byte TIME						= 4;
			public const byte MOVEMENT					= 5;
		};
		
		public class REC_LENGTH
		{
			/// <summary>
			/// Codes 1 to 5 carry the length in their names; the code itself is not the length.
			/// </summary>
			public const byte REC_LENGTH_200 = 1;
			public const byte REC_LENGTH_400 = 2;
			public const byte REC_LENGTH_800 = 3;
			public const byte REC_LENGTH_1600 = 4;
			public const byte REC_LENGTH_2000 = 5;
		};

		public class DEBOUCES
		{
			/// <summary>
			/// Codes start at 1, even for the 0 ms option.
			/// </summary>
			public const byte _0_MS = 1;
			public const byte _0_5_MS = 2;
			public const byte _1_MS = 3;
			public const byte _2_MS = 4;
		};

		public class IDENTIFIERS_STRING
		{

			/// <summary>
			/// Maps the nine identifiers 24 to 32 to labels; for example, Get(26) gives "TH. AMB.".
			/// Any other value, including non-measure identifiers, gives an empty string.
			/// </summary>
			public static string Get(int pos)
			{
				string ret = string.Empty;
				switch (pos)
				{
					case (int)CONST.IDENTIFIERS.byteMedidaVBAT:
						ret = "V BAT.";
						break;

					case (int)CONST.IDENTIFIERS.byteMedidaIBAT:
						ret = "I BAT.";
						break;

					case (int)CONST.IDENTIFIERS.byteMedidaTHAMB:
						ret = "TH. AMB.";
						break;

					case (int)CONST.IDENTIFIERS.byteMedida3V3:
						ret = "+3V3";
						break;

					case (int)CONST.IDENTIFIERS.byteMedida5V:
						ret = "+5V";
						break;

					case (int)CONST.IDENTIFIERS.byteMedidaFREE:
						ret = "FREESNS";
						break;

					case (int)CONST.IDENTIFIERS.byteMedida3V3Chg:
						ret = "+3V3CHG";
						break;

					case (int)CONST.IDENTIFIERS.byteMedida5VChg:
						ret = "+5VCHG";
						break;

					case (int)CONST.IDENTIFIERS.byteMedida5VBus:
						ret = "+5VBUS";
						break;
				}
				return ret;
			}
			/// <summary>
			/// Uses the same switch without 24 and 25, which now return empty, and adds 65
			/// (byteVarStatusDCOk) mapped to "+16V5CHG".
			/// </summary>
			public static string GetCYMEVIA600(int pos)
			{
				string ret = string.Empty;
				switch (pos)
				{
					case (int)CONST.IDENTIFIERS.byteMedidaTHAMB:
						ret = "TH. AMB.";
						break;

					case (int)CONST.IDENTIFIERS.byteMedida3V3:
						ret = "+3V3";
						break;

					case (int)CONST.IDENTIFIERS.byteMedida5V:
						ret = "+5V";
						break;

					case (int)CONST.IDENTIFIERS.byteMedidaFREE:
						ret = "FREESNS";
						break;

					case (int)CONST.IDENTIFIERS.byteMedida3V3Chg:
						ret = "+3V3CHG";
						break;

					case (int)CONST.IDENTIFIERS.byteMedida5VChg:
						ret = "+5VCHG";
						break;

					case (int)CONST.IDENTIFIERS.byteMedida5VBus:
						ret = "+5VBUS";
						break;
					case (int)CONST.IDENTIFIERS.byteVarStatusDCOk:
						ret = "+16V5CHG";
						break;
				}
				return ret;
			}

		} ;



		/// <summary>
		/// Type tags run from 1 to 5, and 0 is unused.
		/// </summary>
		public class VARIABLE_TYPE
		{
			public const byte CHAR_TYPE		= 1;
			public const byte INT_TYPE		= 2;
			public const byte FLOAT_TYPE	= 3;
			public const byte ASCII_TYPE	= 4;
			public const byte LONG_TYPE	= 5;
		};

		/// <summary>
		/// Identifiers are byte-sized. Values 1 to 32 run without gaps, 33 to 37 and 39 are
		/// unassigned, and 40 to 66 run on. The label lookups cast these values to int for their
		/// switch cases.
		/// </summary>
		public enum IDENTIFIERS : byte
		{
			byteCallOffsetI				= 1,
			byteCallOffsetV				= 2,
			byteCallV					= 3,
			byteCallI					= 4,
			byteICallTrip				= 5,
			byteIcallClose				= 6,
			byteOperation				= 7,
			byteTrigger					= 8,
			byteDebounce				= 9,
			byteDuration_Close			= 10,
			byteDuration_Open			= 11,
			byteInterval_1				= 12,
			byteInterval_2				= 13,
			byteRecLength				= 14,
			byteStation_Name			= 15,
			byteBreaker_Mft				= 16,
			byteBreaker_Ref				= 17,
			byteBreaker_Mod				= 18,
			byteCircuit_Name			= 19,
			byteOperador_Id				= 20,
			byteSourceCapRetardada		= 21,
			byteVarDelayCap				= 22,
			byteCountTiemposRetardo		= 23,

			/// <summary>
			/// Values 24 to 32 are the ones that IDENTIFIERS_STRING.Get labels.
			/// </summary>
			byteMedidaVBAT				= 24,
			byteMedidaIBAT				= 25,
			byteMedidaTHAMB				= 26,
			byteMedida3V3				= 27,
			byteMedida5V				= 28,
			byteMedidaFREE				= 29,
			byteMedida3V3Chg			= 30,
			byteMedida5VChg				= 31,
			byteMedida5VBus				= 32,
			byteTypeEncoderANorDIG		= 38,
			byteEnabledMeasures			= 40,
			byteActivateContactStatusReceive = 41,
			byteActivateReceiveMeasures = 42,
			byteBatteryPercentMeasure	= 43,
			byteTCEEncode1				= 44,
			byteTCEEncode2				= 45,
			byteTCEEncode3				= 46,
			byteTCETipoTransuctor		= 47,
			byteTCERelacionConversion	= 48,
			byteTCESeleccionEncoder		= 49,
			byteTCETestSaved			= 50,
			byteGananciaVRef			= 51,
			byteGananciaISense			= 52,
			byteGananciaIClose			= 53,
			byteGananciaITrip			= 54,
			byteSeleccionINPUTRange		= 55,
			byteSeleccionInputFREERunningMode = 56,
			byteSeleccionRangeAnalog	= 57,
			byteSampleRateMonitores		= 58,
			byteSampleRateCorrientes	= 59,
			byteSampleRateExternas		= 60,
			byteGananciaRangeHAnalogInput = 61,
			byteGananciaRangeLAnalogInput = 62,
			byteOffsetRangeHAnalogInput	= 63,
			byteOffsetRangeLAnalogInput	= 64,
			/// <summary>
			/// GetCYMEVIA600 also labels this identifier.
			/// </summary>
			byteVarStatusDCOk = 65,
			byteVarMovementToStart = 66

		};
	};

}
