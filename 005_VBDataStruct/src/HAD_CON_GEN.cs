/*
 * Moves breaker test records between a line-based hex text image and in-memory objects, with the
 * VB-style string helpers and shared codes this needs. Each image line reads "Ln: nnn - " followed
 * by up to 128 bytes, each written as two hex digits and a space. Floats travel as four-byte
 * big-endian single-precision patterns through FloatToAsc and AscToFloat. Initialize or Inicializa
 * allocates a Sector; LoadFat then fills Fat from the allocation line, and LoadCompressTest
 * consumes lines in Fat order to fill Ensayo. ExportarDatos writes the same layout back,
 * EEProm.ProcesarEEprom decodes a settings block the same way, and the static EnsErroneo and
 * sError report status.
 */
namespace VBDataStruct;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
/// <summary>
/// StandardModule lets Visual Basic callers use these members without naming the class; from C#
/// they are ordinary static members.
/// </summary>
[StandardModule()]
public sealed class HAD_CON_GEN
{
    // Estados del Interface UART
    public const short IDLE = 0;
    public const short ENVIANDO_COMANDO = 1;
    public const short COMANDO_ENVIADO = 2;
    public const short REPETIR_COMANDO = 3;
    public const short RECIBIENDO_PAG_FLASH = 4;
    public const short REPETIR_PAG_FLASH = 5;
    public const short PAGINA_FLASH_OK = 6;
    public const short PAGINA_FLASH_ERROR = 7;
    public const short ENVIANDO_PAG_FLASH = 8;
    public const short RECIBIENDO_EEPROM = 9;
    public const short ENVIANDO_EEPROM = 10;
    // ASM51_b
    public const short RECIBIENDO_VARRAM = 11;
    // Caracteres USART
    public const short CTRL_DAT_SIGUIENTE = 0x31;
    public const short CTRL_REPEAT_LAST_PAG = 0x2D;
    public const short CTRL_NEXT_PAG = 0x2E;
    public const short CTRL_ERROR_TX = 0x2F;
    public const short CTRL_ACEPTADO = 0x30;
    public const short CTRL_END = 0x32;
    public const short CTRL_REPET_LAST = 1;
    // Comandos USART
    public const short CMD_RELOAD_EEPROM = 2;
    public const short CMD_FLASH_DWLOAD = 3;
    // Downloading to uP Non-volatile memory
    public const short CMD_FLASH_UPLOAD = 4;
    // Uploading from uP Non-volatile memory
    public const short CMD_NBYTE_EEPROM_DWLOAD = 5;
    public const short CMD_NBYTE_EEPROM_UPLOAD = 6;
    public const short CMD_CAL = 7;
    // ASM51_b
    public const short CMD_RD_VAR_RAM = 8;
    // Número de datos en la Cmd
    public const short NUM_DATOS_CMD = 12;
    // Timeouts
    public const short TIMEOUT_RX = 5;
    public const short TIMEOUT_TX = 5;
    // Número de páginas de FLASH
    public const short NUM_PAGS_FLASH = 256;
    // Variable numbers definition
    public const short VARNUMMAX = 23;
    /// <summary>
    /// Variable numbers run from 1 here up to 23 at COUNT_TIEMPOS_RETARDO, which is the value
    /// VARNUMMAX holds.
    /// </summary>
    public const short CALOFFSETI = 1;
    public const short CALOFFSETV = 2;
    public const short CALV = 3;
    public const short CALI = 4;
    public const short ICALTRIP = 5;
    public const short ICALCLOSE = 6;
    public const short OPERATION = 7;
    public const short Trigger = 8;
    public const short Debounce = 9;
    public const short DURATION_CLOSE = 10;
    public const short DURATION_OPEN = 11;
    public const short INTERVAL_1 = 12;
    public const short INTERVAL_2 = 13;
    public const short RecLength = 14;
    public const short STATION_NAME = 15;
    public const short BREAKER_MFT = 16;
    public const short BREAKER_REF = 17;
    public const short BREAKER_MOD = 18;
    public const short CIRCUIT_NAME = 19;
    public const short OPERATOR_ID = 20;
    public const short SOURCE_CAP_RETARDADA = 21;
    public const short VAR_DELAY_CAP = 22;
    public const short COUNT_TIEMPOS_RETARDO = 23;
    // Constantes de conversión CAD-Valor real
    public const double VREF = 2.495d;
    public const double GAINV = 19.6686d;
    public const double GAINI = 0.196686d;
    public const double GAINCLOSE = 0.04092d;
    public const double GAINTRIP = 0.04092d;
    // Comunication Interface Status
    public static short CommEstado;
    // Comando to send
    private static byte Comando;
    // Number of command Bytes sent
    private static short NumByteEnviado;
    // Calculated CML
    private static short Checksum;
    // Provisional checksum
    private static short CheckSumProv;
    // Array with the Command data
    private static short[] CmdDatos = new short[13];
    // The string that is sent through the serial port
    private static string CadenaEnvio;
    public static bool HandlerDesactivado = false;
    private static bool DesactivarEventos;
    public static string SepDecimales;
    /// <summary>
    /// Sector.Inicializa clears this flag and Sector.LoadCompressTest sets it when a test date does
    /// not start with a digit; being static, it is shared by every Sector instance rather than kept
    /// per sector.
    /// </summary>
    public static bool EnsErroneo;
    /// <summary>
    /// Holds the message of the exception that stopped ExportarDatos; each call empties it first,
    /// so it is empty after a successful export.
    /// </summary>
    private static string sError;
    private static byte[] GenBuff = new byte[501];
    // Functions
    public static char Chr(int v) => Convert.ToChar(v);

    /// <summary>
    /// VB-style Mid with a 1-based start: Mid("ABCD", 2) gives "BCD". Substring throws when start
    /// is 0 or more than one past the end.
    /// </summary>
    public static string Mid(string cadena, int start) => cadena.Substring(start - 1);

    /// <summary>
    /// 1-based Mid with a length. When start lies past the end it returns a one-character NUL
    /// string instead of throwing, and this pads short text fields with 00 bytes during export;
    /// otherwise start+len-1 must stay within the string or Substring throws. Example: Mid("AB", 3,
    /// 1) gives "\0" and Mid("AB", 2, 1) gives "B".
    /// </summary>
    public static string Mid(string cadena, int start, int len) => (start <= cadena.Length) ? cadena.Substring(start - 1, len) : Conversions.ToString(Chr(0));

    public static string InStr(int start, string cadena, string to_found) => Conversions.ToString((cadena.IndexOf(to_found)) + 1);

    /// <summary>
    /// Unlike the three-argument overload, this returns the 0-based ordinal index as text, or "-1"
    /// when absent. The NUL-cutting expressions rely on this: a NUL at index 5 makes Left keep 5
    /// characters, while a NUL at index 0 fails the &gt; 0 test and the whole string is kept, NULs
    /// included.
    /// </summary>
    public static string InStr(string cadena, string to_found) => Conversions.ToString(cadena.IndexOf(to_found, StringComparison.Ordinal));

    /// <summary>
    /// Throws when len exceeds the string length; callers pass lengths taken from the same string.
    /// </summary>
    public static string Left(string cadena, int len) => cadena.Substring(0, len);

    /// <summary>
    /// Both branches are already evaluated as arguments before the choice is made, as with VB's
    /// IIf.
    /// </summary>
    private static object IIf(bool v1, object TruePart, object FalsePart) => (v1) ? TruePart : FalsePart;
    // En vb "&hMALA77" :  --> overflow
    // C#    "&hD0D0" : -> overflow
    // VB Transforma los "D0D0" en una variable byte!
    public static double Val(string v) => Convert.ToDouble(Convert.ToInt32(v.ToUpper().Replace("&H", ""), 16));

    /// <summary>
    /// Like the string overload, parses the text as base-16 after upper-casing it and removing
    /// "&amp;H", so "&amp;H1F" and "1f" both give 31. Convert.ToInt32 with base 16 throws on
    /// characters that are not hex digits, and reads eight-digit values with the top bit set as
    /// negative numbers.
    /// </summary>
    public static double Val(object v_) => Convert.ToDouble(Convert.ToInt32(Convert.ToString(RuntimeHelpers.GetObjectValue(v_)).ToUpper().Replace("&H", ""), 16));

    /// <summary>
    /// Returns the character code, not a parsed digit: Val('7') is 55.
    /// </summary>
    public static double Val(char v) => Convert.ToDouble(v);

    /// <summary>
    /// Conversions.ToChar takes the first character, so only that character decides and
    /// IsNumeric("1x") is true.
    /// </summary>
    public static bool IsNumeric(string v) => char.IsNumber(Conversions.ToChar(v));
    // Parsea un string y lo pasa a valor Float
    public static double AscToFloat(ref string cadena)
    {
        // Decodes text of the form "HH HH HH HH" into a double by reading the single-precision bit
        // layout by hand: a sign bit, an 8-bit biased exponent split across the first two bytes,
        // and 23 fraction bits. Text shorter than 11 characters yields 0. Example: "3F 80 00 00"
        // gives sign +1, exponent 127 and fraction 0, so 1.0, while "C0 00 00 00" gives -2.0.
        if (cadena.Length < 11)
            return 0d;
        // A first hex digit above 7 means the sign bit is set.
        short ValSig = (short)((Val("&H" + Left(cadena, 1)) > 7d) ? -1 : 1);
        // The low seven bits of the first byte are the exponent's upper bits, and doubling shifts
        // them left one place: for 3F, 0x3F & 0x7F is 63, and 63 doubled is 126.
        byte byte0 = (byte)(((long)Math.Round(Val("&H0" + Left(cadena, 2))) & 0x7F) * 2);
        // The high bit of the second byte is the exponent's lowest bit, and it is set when that
        // byte's first hex digit is 8 or more; with "80" the 126 above becomes 127.
        if (Val("&H" + Mid(cadena, 4, 1)) > 7d)
            byte0 = (byte)(byte0 + 1);
        // An all-ones exponent marks infinity or NaN in this layout; both become ±1E38 here.
        if ((byte0 == 255))
            return 1E+38d * ValSig;
        // Masking with 0x7F drops the exponent bit and leaves the top seven fraction bits, so "80"
        // gives 0.
        int mant = (int)((long)Math.Round(Val("&H0" + Mid(cadena, 4, 2))) & 0x7F);
        // Aqui I tengo  el primer mant como el número Int equivalente del 2º Byte de "cadena" (con la máscara aplicada)
        string cad_bin = Right(("0" + Hex(mant)), 2);
        // Hasta aquí tengo el 2º byte en binario
        cad_bin += Mid(cadena, 7, 2);
        cad_bin += Mid(cadena, 10, 2);
        // Aqui tengo apilados los 3 bytes menos significativos en "cad_bin"
        if ((byte0 == 0) & (Operators.CompareString(cad_bin, "000000", false) == 0))
            return 0d;
        // Six hex digits become 24 bits. The first bit sits where the masked exponent bit was, so
        // it is always 0, and the loop below starts reading at the second character.
        cad_bin = HexToBin(ref cad_bin);
        double ValMant = 0.0d;
        sbyte n;
        n = 1;
        // Bit n+1 of the string has weight 2^-n for n from 1 to 23, so a string starting "01" adds
        // 0.5 and one starting "001" adds 0.25.
        do
        {
            if (Operators.CompareString(Mid(cad_bin, n + 1, 1), "1", false) == 0)
                ValMant += Math.Pow(2.0d, -n);
            n = (sbyte)(n + 1);
        }
        while (n <= 23);
        // A non-zero exponent adds the implicit leading 1; with exponent 0 the fraction stands
        // alone and is scaled by 2^-127.
        if (byte0 != 0)
            ValMant += 1.0d;
        // Exponente Byte
        return (ValSig * Math.Pow(2.0d, byte0 - 127) * ValMant);
    }

    /// <summary>
    /// Gives uppercase hex without leading zeros, so Hex(10) is "A"; CompletaCeros supplies the
    /// padding.
    /// </summary>
    public static string Hex(int value) => Conversion.Hex(value);

    /// <summary>
    /// Convert.ToByte on a char throws OverflowException for codes above 255, so any text passed
    /// here must stay within Latin-1; AscRes handles Ω before calling it.
    /// </summary>
    public static int Asc(string value) => Convert.ToByte(value[0]);

    /// <summary>
    /// Maps Ω to 0x19, the byte AddAscii turns back into Ω when a test is loaded, and passes every
    /// other character to Asc.
    /// </summary>
    private static int AscRes(string value) => value == "Ω" ? 0x19 : Asc(value);

    /// <summary>
    /// Maps device codes 26 to 30 to ª, º, Ñ, a backslash and ¿; any other code becomes the
    /// character with that value, so bytes 128 to 255 read as Latin-1.
    /// </summary>
    public static string Caracter(ref byte Codigo)
    {
        string Caracter = default;
        switch (Codigo)
        {
            case 26:
                {
                    Caracter = "ª";
                    break;
                }

            case 27:
                {
                    Caracter = "º";
                    break;
                }

            case 28:
                {
                    Caracter = "Ñ";
                    break;
                }

            case 29:
                {
                    Caracter = @"\";
                    break;
                }

            case 30:
                {
                    Caracter = "¿";
                    break;
                }

            default:
                {
                    Caracter = Conversions.ToString(Chr(Codigo));
                    break;
                }
        }

        return Caracter;
    }
    // Convierte el valor Hex de "cadena" por su equivalente binario y lo retorna

    public static string HexToBin(ref string cadena)
    {
        // Turns each hex digit into four bits. The caller's string is upper-cased in place because
        // it is passed by ref. Characters outside 0-9 and A-F match no case and are dropped
        // without error. Example: "a3" gives "10100011".
        string HexToBin = default;
        cadena = cadena.ToUpper();
        string NuevaCad = "";
        short n;
        var loopTo = (short)(cadena.Length - 1);
        for (n = 0; n <= loopTo; n = (short)(n + 1))
        {
            switch (Mid(cadena, n + 1, 1))
            {
                case "0":
                    {
                        NuevaCad += "0000";
                        break;
                    }

                case "1":
                    {
                        NuevaCad += "0001";
                        break;
                    }

                case "2":
                    {
                        NuevaCad += "0010";
                        break;
                    }

                case "3":
                    {
                        NuevaCad += "0011";
                        break;
                    }

                case "4":
                    {
                        NuevaCad += "0100";
                        break;
                    }

                case "5":
                    {
                        NuevaCad += "0101";
                        break;
                    }

                case "6":
                    {
                        NuevaCad += "0110";
                        break;
                    }

                case "7":
                    {
                        NuevaCad += "0111";
                        break;
                    }

                case "8":
                    {
                        NuevaCad += "1000";
                        break;
                    }

                case "9":
                    {
                        NuevaCad += "1001";
                        break;
                    }

                case "A":
                    {
                        NuevaCad += "1010";
                        break;
                    }

                case "B":
                    {
                        NuevaCad += "1011";
                        break;
                    }

                case "C":
                    {
                        NuevaCad += "1100";
                        break;
                    }

                case "D":
                    {
                        NuevaCad += "1101";
                        break;
                    }

                case "E":
                    {
                        NuevaCad += "1110";
                        break;
                    }

                case "F":
                    {
                        NuevaCad += "1111";
                        break;
                    }
            }
        }

        HexToBin = NuevaCad;
        return HexToBin;
    }

    /// <summary>
    /// Throws when len exceeds the length, so callers prepend zeros first, as in Right("0" +
    /// Hex(mant), 2).
    /// </summary>
    public static string Right(string cadena, int len) => cadena.Substring(cadena.Length - len);

    /// <summary>
    /// Floor division, so Divide(-1, 256) is -1 rather than 0.
    /// </summary>
    internal static double Divide(ref double Numero, ref double Entre) => Math.Floor(Numero / Entre);

    /// <summary>
    /// Floored modulo that takes the divisor's sign: Modulo(300, 256) is 44 and Modulo(-1, 256) is
    /// 255. ExportarDatos uses it to peel off low bytes.
    /// </summary>
    public static double Modulo(ref double De, ref double Modul) => De - Modul * Divide(ref De, ref Modul);

    public static short ExportarDatos(ref Sector SectorDat, ref StringBuilder sb, ref string DatosEEProm)
    {
        sError = string.Empty;
        short ExportarDatos = default;
        try
        {
            string Cadena;
            string Dir;
            string Hx;
            // Every byte is written as two hex digits, so Ceros stays 2 for every CompletaCeros
            // call.
            short Ceros = 2;
            short i, n;
            short k, p, s;
            double N, tmp1, tmp2, resto;
            // Each exported test needs a DatosBin with 128 bytes per data line, as
            // LoadCompressTest builds it, and string fields that are not null, because Mid reads
            // their Length.
            var loopTo = (short)(SectorDat.NEnsayos - 1);
            for (n = 0; n <= loopTo; n = (short)(n + 1))
            {
                var EnsTmp = SectorDat.Ensayo[n];
                var aux = SectorDat.Ensayo[n];
                k = 0;
                var loopTo1 = (short)(SectorDat.Fat[n, 1] - 4);
                for (p = SectorDat.Fat[n, 0]; p <= loopTo1; p = (short)(p + 1))
                {
                    // Three-digit line numbers make the prefix "Ln: 000 - " 10 characters long,
                    // and the padding arithmetic below depends on that length.
                    Dir = "Ln: " + string.Format("{0:000}", p) + " - ";
                    short i1 = 1;
                    do
                    {
                        // k advances by 128 per line, so line Fat[n,0]+j shows bytes 128j to
                        // 128j+127 of DatosBin.
                        Hx = Hex(EnsTmp.DatosBin[(short)(i1 + k - 1)]);
                        Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                        i1 = (short)(i1 + 1);
                    }
                    while (i1 <= 128);
                    k = (short)(k + 128);
                    AppendLine(sb, Dir);
                }

                // A field shorter than 52 characters ends in 00 bytes, because once i passes its
                // end Mid returns a NUL string, and Asc of that is 0.
                Dir = "Ln: " + string.Format("{0:000}", SectorDat.Fat[n, 1] - 3) + " - ";
                var loopTo2 = (short)Math.Round(52.0d);
                for (i = 1; i <= loopTo2; i = (short)(i + 1))
                {
                    Hx = Hex(Asc(Mid(aux.Modelo, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                var loopTo3 = (short)Math.Round(52.0d);
                for (i = 1; i <= loopTo3; i = (short)(i + 1))
                {
                    Hx = Hex(Asc(Mid(aux.ID_Operador, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                // Dir.Length minus the 10-character prefix counts three characters per byte
                // written so far, and (384 - i) / 3 more FF bytes bring the line to 128 bytes. Two
                // 52-byte fields take 312 characters, so 24 FF bytes are added.
                i = (short)(Dir.Length - 10);
                // 384 Total del campo -------> (384-I) /3 Bytes por poner
                var loopTo4 = (short)((384 - i) / 3);
                for (i = 1; i <= loopTo4; i = (short)(i + 1))
                    Dir += "FF ";
                AppendLine(sb, Dir);
                Dir = "Ln: " + string.Format("{0:000}", SectorDat.Fat[n, 1] - 2) + " - ";
                var loopTo5 = (short)Math.Round(52.0d);
                for (i = 1; i <= loopTo5; i = (short)(i + 1))
                {
                    Hx = Hex(Asc(Mid(aux.RefInterrtptor, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                var loopTo6 = (short)Math.Round(52.0d);
                for (i = 1; i <= loopTo6; i = (short)(i + 1))
                {
                    Hx = Hex(Asc(Mid(aux.Fabricante, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                i = (short)(Dir.Length - 10);
                // 384 Total del campo -------> (384-I) /3 Bytes por poner
                var loopTo7 = (short)((384 - i) / 3);
                for (i = 1; i <= loopTo7; i = (short)(i + 1))
                    Dir += "FF ";
                AppendLine(sb, Dir);
                Dir = "Ln: " + string.Format("{0:000}", SectorDat.Fat[n, 1] - 1) + " - ";
                var loopTo8 = (short)Math.Round(52.0d);
                for (i = 1; i <= loopTo8; i = (short)(i + 1))
                {
                    Hx = Hex(Asc(Mid(aux.NombreEstacion, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                var loopTo9 = (short)Math.Round(52.0d);
                for (i = 1; i <= loopTo9; i = (short)(i + 1))
                {
                    Hx = Hex(Asc(Mid(aux.NombreCircuito, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                i = (short)(Dir.Length - 10);
                // 384 Total del campo -------> (384-I) /3 Bytes por poner
                var loopTo10 = (short)((384 - i) / 3);
                for (i = 1; i <= loopTo10; i = (short)(i + 1))
                    Dir += "FF ";
                AppendLine(sb, Dir);
                Dir = "Ln: " + string.Format("{0:000}", SectorDat.Fat[n, 1]) + " - ";
                // Parameter line, which LoadCompressTest reads back in the same order: four single
                // bytes, then DurClose, DurOpen, Interval1 and Interval2, each as high byte then
                // low byte.
                Hx = Hex(EnsTmp.Operacion);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(aux.Trigger);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(aux.RecLength);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(EnsTmp.Debounce);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                // Integer division and remainder split the short: a DurClose of 300 becomes 01
                // then 2C.
                Hx = Hex(EnsTmp.DurClose / 256);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(EnsTmp.DurClose % 256);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(EnsTmp.DurOpen / 256);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(EnsTmp.DurOpen % 256);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(EnsTmp.Interval1 / 256);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(EnsTmp.Interval1 % 256);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(EnsTmp.Interval2 / 256);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(EnsTmp.Interval2 % 256);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                var loopTo11 = (short)Math.Round(6.0d);
                for (i = 1; i <= loopTo11; i = (short)(i + 1))
                {
                    // Each resistance field sends its first six characters through AscRes, so Ω
                    // becomes 0x19; Fecha and Hora below use Asc, with 8 and 5 characters.
                    Hx = Hex(AscRes(Mid(aux.Rcnt1, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                var loopTo12 = (short)Math.Round(6.0d);
                for (i = 1; i <= loopTo12; i = (short)(i + 1))
                {
                    Hx = Hex(AscRes(Mid(aux.Rcnt2, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                var loopTo13 = (short)Math.Round(6.0d);
                for (i = 1; i <= loopTo13; i = (short)(i + 1))
                {
                    Hx = Hex(AscRes(Mid(aux.Rcnt3, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                var loopTo14 = (short)Math.Round(8.0d);
                for (i = 1; i <= loopTo14; i = (short)(i + 1))
                {
                    Hx = Hex(Asc(Mid(aux.Fecha, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                var loopTo15 = (short)Math.Round(5.0d);
                for (i = 1; i <= loopTo15; i = (short)(i + 1))
                {
                    Hx = Hex(Asc(Mid(aux.Hora, i, 1)));
                    Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                }
                tmp1 = EnsTmp.OffsetTrip;
                tmp2 = EnsTmp.OffsetClose;
                // FloatToAsc already returns four space-separated pairs, so only the separators
                // are added here. tmp1 and tmp2 are copies, because FloatToAsc overwrites its ref
                // argument.
                Dir += FloatToAsc(ref tmp1) + " " + FloatToAsc(ref tmp2) + " ";
                Hx = Hex(aux.Modo_Aux1);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(aux.Modo_Aux2);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                N = EnsTmp.NumFabricacion;
                Cadena = "";
                // Peels four bytes off N, least significant first, and puts each in front of the
                // previous one so the text comes out big-endian. Example: 66000 gives D0 and
                // leaves N at 257, then 01 and N at 1, then 01 and N at 0, then 00, producing "00
                // 01 01 D0 ".
                for (i = 0; i <= 3; i = (short)(i + 1))
                {
                    tmp1 = 256.0d;
                    Hx = Hex((int)Math.Round(Modulo(ref N, ref tmp1)));
                    Cadena = CompletaCeros(ref Hx, ref Ceros) + " " + Cadena;
                    tmp1 = N;
                    tmp2 = 256.0d;
                    // Subtracting the remainder before dividing leaves an exact multiple of 256. A
                    // fractional N, as VarDelayCap can hold, puts its fraction into the lowest
                    // byte, where Math.Round rounds half to even.
                    resto = tmp1 - Modulo(ref N, ref tmp2);
                    tmp1 = 256.0d;
                    N = Divide(ref resto, ref tmp1);
                }

                Dir += Cadena;
                // The delayed-test marker is 0x44, the character 'D' that LoadCompressTest checks
                // for; with any other byte, here FF, no delay fields are read back.
                Dir += EnsTmp.IdTestDelayed ? "44 " : "FF ";
                Hx = Hex(aux.SourceCapRetardada);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                N = EnsTmp.VarDelayCap;
                Cadena = "";
                for (i = 0; i <= 3; i = (short)(i + 1))
                {
                    tmp1 = 256.0d;
                    Hx = Hex((int)Math.Round(Modulo(ref N, ref tmp1)));
                    Cadena = CompletaCeros(ref Hx, ref Ceros) + " " + Cadena;
                    tmp1 = N;
                    tmp2 = 256.0d;
                    resto = tmp1 - Modulo(ref N, ref tmp2);
                    tmp1 = 256.0d;
                    N = Divide(ref resto, ref tmp1);
                }

                Dir += Cadena;
                N = EnsTmp.CountTiemposRetardo;
                Cadena = "";
                for (i = 0; i <= 3; i = (short)(i + 1))
                {
                    tmp1 = 256.0d;
                    Hx = Hex((int)Math.Round(Modulo(ref N, ref tmp1)));
                    Cadena = CompletaCeros(ref Hx, ref Ceros) + " " + Cadena;
                    tmp1 = N;
                    tmp2 = 256.0d;
                    resto = tmp1 - Modulo(ref N, ref tmp2);
                    tmp1 = 256.0d;
                    N = Divide(ref resto, ref tmp1);
                }

                Dir += Cadena;
                // The same padding rule as the text lines applies here: the parameter fields take
                // 67 bytes, so 61 FF bytes follow.
                i = (short)(Dir.Length - 10);
                s = (short)((384 - i) / 3); // 384 Total del campo -------> (384-I) /3 Bytes por poner
                var loopTo16 = s;
                for (i = 1; i <= loopTo16; i = (short)(i + 1))
                    Dir += "FF ";
                AppendLine(sb, Dir);
                EnsTmp = null;
            }

            short p0;
            if (SectorDat.NEnsayos > 0)
            {
                p0 = (short)(SectorDat.Fat[SectorDat.NEnsayos - 1, 1] + 1);
            }
            else
            {
                p0 = 0;
            }

            var loopTo17 = (short)254.0d;
            for (p = p0; p <= loopTo17; p = (short)(p + 1))
            {
                Dir = "Ln: " + string.Format("{0:000}", p) + " - ";
                for (i = 0; i <= 127; i = (short)(i + 1))
                    Dir += "FF ";
                AppendLine(sb, Dir);
            }

            Dir = "Ln: 255 - ";
            k = 0;
            var loopTo19 = (short)63.0d;
            for (s = 1; s <= loopTo19; s = (short)(s + 1))
            {
                if (SectorDat.Fat[s, 0] == 0)
                {
                    if (SectorDat.Fat[0, 1] == 0)
                    {
                        k = -1;
                    }
                    break;
                }

                k = s;
            }

            // Each entry is written as two bytes, its start line and its end line.
            var loopTo20 = k;
            for (s = 0; s <= loopTo20; s = (short)(s + 1))
            {
                Hx = Hex(SectorDat.Fat[s, 0]);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
                Hx = Hex(SectorDat.Fat[s, 1]);
                Dir += CompletaCeros(ref Hx, ref Ceros) + " ";
            }
            // The fill count comes from NEnsayos, not k, so the line reaches exactly 128 bytes
            // only when NEnsayos equals k + 1, the number of pairs written.
            var loopTo21 = (short)(128 - SectorDat.NEnsayos * 2); // 128 Total del Campo
            for (s = 1; s <= loopTo21; s = (short)(s + 1))
                Dir += "FF ";
            AppendLine(sb, Dir);
            // The settings block is appended after the prefix "EEPRom " exactly as it was passed
            // in.
            Dir = "EEPRom " + DatosEEProm;
            AppendLine(sb, Dir);
            ExportarDatos = 1;
        }
        catch (Exception ex1)
        {
            // Any exception, such as one from a null field or from a Mid that runs past a string's
            // end, ends the export with 0 and leaves its text in sError.
            ProjectData.SetProjectError(ex1);
            var ex = ex1;
            sError = ex.Message;
            ExportarDatos = 0;
            ProjectData.ClearProjectError();
        }

        return ExportarDatos;
    }
    // Methods
    private static void AppendLine(StringBuilder sb, string cad)
    {
        // Wraps each line in double quotes and ends it with a line break.
        sb.AppendLine(string.Format("\"{0}\"", cad));
    }
    // Le añade ceros ala izquierda a una expresión string según de los ceros que  se le
    // indiquen
    public static string CompletaCeros(ref string Expresion, ref short Ceros)
    {
        // Left-pads with zeros up to Ceros characters and returns longer strings unchanged: "A"
        // with 2 gives "0A", and "1F4" with 2 stays "1F4". Neither ref argument is changed.
        string CompletaCeros = Expresion;
        if (Expresion.Length < Ceros)
        {
            var loopTo = (short)(Ceros - Expresion.Length);
            for (short n = 1; n <= loopTo; n = (short)(n + 1))
                CompletaCeros = "0" + CompletaCeros;
        }

        return CompletaCeros;
    }
    // Parsea un Valor Float y lo pasa a String

    public static string FloatToAsc(ref double Valor)
    {
        string FloatToAsc = default;
        // Encodes a double as four hex pairs in single-precision layout: a sign bit, an exponent
        // biased by 127, then 23 fraction bits that are cut off rather than rounded. Valor is
        // overwritten, first with its absolute value and then with the leftover fraction, so
        // callers pass a copy. Example: 2.0 has exponent 1, biased to 128; its low bit 0 goes into
        // the second byte and 128 / 2 = 64 forms the first byte, giving "40 00 00 00", while -2.0
        // gives "C0 00 00 00".
        short ValSig = (short)Math.Sign(Valor);
        Valor = Math.Abs(Valor);
        // Zero maps to the all-zero pattern, and negative zero does too, because Math.Sign gives 0
        // for it.
        if (Valor == 0.0d)
        {
            FloatToAsc = "00 00 00 00";
        }
        else if (Valor > 1.0E+39d)
        {
            // Magnitudes above 1E+39 are written as infinity, with the matching sign bit.
            FloatToAsc = ValSig == 1 ? "7F 80 00 00" : "FF 80 00 00";
        }
        else if (Valor == 1.0d)
        {
            // 1.0 is written as a fixed pattern with exponent 127 and a zero fraction.
            FloatToAsc = ValSig == 1 ? "3F 80 00 00" : "BF 80 00 00";
        }
        else
        {
            // El numero va a ser normalizado
            short Exp = (short)Int(Math.Log(Valor) / Math.Log(2.0d));
            // Exp is the floor of log2(Valor), taken through Int: 0.1 gives -4, and Valor becomes
            // 1.6, so taking away the implicit 1 leaves a fraction of 0.6 for the bit loop.
            Valor /= Math.Pow(2.0d, Exp);
            Valor -= 1.0d;
            Exp = (short)(Exp + 127);
            short n;
            string Mant = "";
            var loopTo = (short)22;

            // Each doubling moves the next fraction bit above the binary point, and 23 passes
            // produce the fraction bits, most significant first: 0.6 gives 1 with 0.2 left, then
            // 0, 0, 1, 1 and so on.
            for (n = 0; n <= loopTo; n = (short)(n + 1))
            {
                Valor *= 2.0d;
                if (Valor >= 1.0d)
                {
                    Mant += "1";
                    Valor -= 1.0d;
                }
                else
                {
                    Mant += "0";
                }
            }

            // Aqui guardo el bit + sig de Exp
            short Bit_Exp = (short)(Exp % 2);
            Exp = (short)Int(Exp / 2.0d);
            // Aqui meto el bit menos sig de la mantisa2
            if (ValSig == -1)
            {
                // Adding 128 sets the sign bit in the first byte for negative values.
                Exp = (short)(Exp + 128);
            }

            string tmp = Right("0" + Hex(Exp), 2) + " ";
            // The exponent's low bit goes ahead of the 23 fraction bits, making 24 bits that
            // BinToHex turns into six hex digits.
            Mant = Convert.ToString(Bit_Exp).TrimStart() + Mant;
            Mant = BinToHex(ref Mant);
            // Right keeps six digits after zero-padding, and the three Mid calls split them into
            // the last three pairs.
            Mant = Right("00000000" + Mant, 6);
            tmp += Mid(Mant, 1, 2) + " ";
            tmp += Mid(Mant, 3, 2) + " ";
            tmp += Mid(Mant, 5, 2);
            FloatToAsc = tmp;
        }

        return FloatToAsc;
    }

    private static int Int(double value)
    {
        // Floors rather than truncates, so Int(-3.32) is -4; FloatToAsc relies on this for values
        // below 1.
        return (int)Math.Floor(value);
    }
    // Converse hasta 4 dígitos Hex con sus cuatro digitos binarios
    public static string BinToHex(ref string cadena)
    {
        string BinToHex = default;
        // Converts a bit string to hex four bits at a time, working from the right end after
        // left-padding with zeros to a multiple of 8 so every group is complete. Example: "101"
        // becomes "00000101" and then "05". Because the string is passed by ref, the caller's
        // string is replaced by the padded one. A group that is not made of 0s and 1s matches no
        // case and adds nothing.
        cadena = cadena.ToUpper();
        string NuevaCad = "";
        short n;
        // Ajuste a 8
        short Mod8 = (short)(cadena.Length % 8);
        if (Mod8 != 0)
        {
            cadena = new string('0', 8 - Mod8) + cadena;
        }

        // n is the 1-based start of the rightmost group not yet read, and each digit goes in front
        // of the output, so the hex keeps the input's order.
        for (n = (short)(cadena.Length - 3); n >= 1; n = (short)(n + -4))
        {
            switch (Mid(cadena, n, 4))
            {
                case "0000":
                    {
                        NuevaCad = "0" + NuevaCad;
                        break;
                    }

                case "0001":
                    {
                        NuevaCad = "1" + NuevaCad;
                        break;
                    }

                case "0010":
                    {
                        NuevaCad = "2" + NuevaCad;
                        break;
                    }

                case "0011":
                    {
                        NuevaCad = "3" + NuevaCad;
                        break;
                    }

                case "0100":
                    {
                        NuevaCad = "4" + NuevaCad;
                        break;
                    }

                case "0101":
                    {
                        NuevaCad = "5" + NuevaCad;
                        break;
                    }

                case "0110":
                    {
                        NuevaCad = "6" + NuevaCad;
                        break;
                    }

                case "0111":
                    {
                        NuevaCad = "7" + NuevaCad;
                        break;
                    }

                case "1000":
                    {
                        NuevaCad = "8" + NuevaCad;
                        break;
                    }

                case "1001":
                    {
                        NuevaCad = "9" + NuevaCad;
                        break;
                    }

                case "1010":
                    {
                        NuevaCad = "A" + NuevaCad;
                        break;
                    }

                case "1011":
                    {
                        NuevaCad = "B" + NuevaCad;
                        break;
                    }

                case "1100":
                    {
                        NuevaCad = "C" + NuevaCad;
                        break;
                    }

                case "1101":
                    {
                        NuevaCad = "D" + NuevaCad;
                        break;
                    }

                case "1110":
                    {
                        NuevaCad = "E" + NuevaCad;
                        break;
                    }

                case "1111":
                    {
                        NuevaCad = "F" + NuevaCad;
                        break;
                    }
            }
        }

        BinToHex = NuevaCad;
        return BinToHex;
    }

    // Structues
    public struct EEProm
    {
        // Consumed capacity
        public float CConsumida;
        // Useful capacity
        public float CUtil;
        // Contrast level
        public byte NivelContraste;
        // Language selected
        public byte Idioma;
        // Max and min contrast level
        public byte NivelContMax, NivelContMin;
        // Calibrating parameters
        public float GVref;
        public float GInten;
        public float GIClose;
        public float GITrip;
        // Number of fabrication
        public int NumFab;
        // Company Information
        public string Empresa;
        public string Contacto;

        /// <summary>
        /// Parses the settings text into this struct's fields and returns true, or false when the
        /// text is empty or any step throws. Every field is reset first, so empty input leaves them
        /// zero or empty; after an exception, the fields read before it keep their values. As a
        /// struct method it changes the instance it is called on, so calling it on a copy leaves
        /// the original unchanged.
        /// </summary>
        public bool ProcesarEEprom(StringBuilder eeprom_string)
        {
            string datos_eeprom;
            datos_eeprom = eeprom_string.ToString();
            // Variables del resultado final
            CConsumida = 0f;
            CUtil = 0f;
            NivelContraste = 0;
            Idioma = 0;
            NivelContMax = 0;
            NivelContMin = 0;
            GVref = 0f;
            GInten = 0f;
            GIClose = 0f;
            GITrip = 0f;
            // Conversions.ToInteger parses "000.000" as the number 0, so NumFab starts at 0 like
            // the other fields.
            NumFab = (int)Conversions.ToInteger("000.000");
            Empresa = "";
            Contacto = "";
            bool ProcesarEEprom;
            if (datos_eeprom.Length == 0)
            {
                ProcesarEEprom = false;
            }
            else
            {
                try
                {
                    string Cadena;
                    short i = 1;
                    // Layout by 1-based character position: two floats of 12 characters each (11
                    // plus a separator) at 1 and 13, four single bytes at 25, 28, 31 and 34, four
                    // more floats from 37 to 84, the four-byte NumFab at 85, and two 52-byte text
                    // fields at 97 and 253.
                    Cadena = Mid(datos_eeprom, i, 12);
                    CConsumida = (float)AscToFloat(ref Cadena);
                    i = (short)(i + 12);
                    Cadena = Mid(datos_eeprom, i, 12);
                    CUtil = (float)AscToFloat(ref Cadena);
                    i = (short)(i + 12);
                    // Conversions.ToByte accepts the VB "&H" prefix, so "&H1F" gives 31; Trim
                    // removes surrounding spaces before the hex parse.
                    NivelContraste = Conversions.ToByte("&H" + Mid(datos_eeprom, i, 2).Trim());
                    i = (short)(i + 3);
                    Idioma = Conversions.ToByte("&H" + Mid(datos_eeprom, i, 2).Trim());
                    i = (short)(i + 3);
                    NivelContMax = Conversions.ToByte("&H" + Mid(datos_eeprom, i, 2).Trim());
                    i = (short)(i + 3);
                    NivelContMin = Conversions.ToByte("&H" + Mid(datos_eeprom, i, 2).Trim());
                    i = (short)(i + 3);
                    Cadena = Mid(datos_eeprom, i, 12);
                    GVref = (float)AscToFloat(ref Cadena);
                    i = (short)(i + 12);
                    Cadena = Mid(datos_eeprom, i, 12);
                    GInten = (float)AscToFloat(ref Cadena);
                    i = (short)(i + 12);
                    Cadena = Mid(datos_eeprom, i, 12);
                    GIClose = (float)AscToFloat(ref Cadena);
                    i = (short)(i + 12);
                    Cadena = Mid(datos_eeprom, i, 12);
                    GITrip = (float)AscToFloat(ref Cadena);
                    i = (short)(i + 12);
                    Cadena = "";
                    short j;
                    var loopTo = (short)11;
                    // Steps by 3 across the four byte fields and joins their digits, so "00 01 01
                    // D0 " becomes "000101D0", which Val reads as 66000. Values from 80000000 up
                    // come back negative from Val's Int32 parse.
                    for (j = 0; j <= loopTo; j = (short)(j + 3))
                        Cadena += Mid(datos_eeprom, i + j, 2).Trim();
                    i = (short)(i + 12);
                    NumFab = (int)Math.Round(Val("&H" + Cadena));
                    Cadena = "";
                    byte Codigo;
                    var loopTo1 = (short)51;

                    // A loop bound of 51 reads 52 bytes, 156 characters, and each byte goes
                    // through Caracter.
                    for (j = 0; j <= loopTo1; j = (short)(j + 1))
                    {
                        Codigo = Conversions.ToByte("&H" + Mid(datos_eeprom, i + j * 3, 2).Trim());
                        Cadena += Caracter(ref Codigo);
                    }

                    // Cuts the text at its first NUL using the 0-based InStr overload; a field
                    // whose first byte is 00 fails the > 0 test and keeps all 52 characters.
                    Empresa = Left(Cadena, Conversions.ToInteger(IIf(Conversions.ToDouble(InStr(Cadena, Conversions.ToString(Chr(0)))) > 0d, InStr(Cadena, Conversions.ToString(Chr(0))), Cadena.Length)));
                    // Padding with NULs back to 52 characters returns Empresa to the full field
                    // width: the text, followed by NULs.
                    Empresa = Empresa.PadRight(Cadena.Length, Chr(0));
                    i = (short)(i + 156);
                    Cadena = "";

                    for (j = 0; j <= loopTo1; j = (short)(j + 1))
                    {
                        Codigo = Conversions.ToByte("&H" + Mid(datos_eeprom, i + j * 3, 2).Trim());
                        Cadena += Caracter(ref Codigo);
                    }

                    Contacto = Left(Cadena, Conversions.ToInteger(IIf(Conversions.ToDouble(InStr(Cadena, Conversions.ToString(Chr(0)))) > 0d, InStr(Cadena, Conversions.ToString(Chr(0))), Cadena.Length)));
                    Contacto = Contacto.PadRight(Cadena.Length, Chr(0));
                    ProcesarEEprom = true;
                }
                catch (Exception ex1)
                {
                    ProjectData.SetProjectError(ex1);
                    var ex = ex1;
                    ProcesarEEprom = false;
                    ProjectData.ClearProjectError();
                }
            }

            return ProcesarEEprom;
        }
    }

    /// <summary>
    /// Holds one test: its raw sample bytes in DatosBin plus the settings and text fields carried
    /// by its four trailing image lines. LoadCompressTest fills it and ExportarDatos writes it
    /// back, and the name helpers below turn its stored codes into display text.
    /// </summary>
    public class Ensayos_Comprimidos
    {
        /// <summary>
        /// Holds 128 bytes for each data line of the test, in line order.
        /// </summary>
        public byte[] DatosBin;
        // Operation
        public byte Operacion;
        // Trigger port
        public byte Trigger;
        // Recording length
        public byte RecLength;
        // Debounce time
        public byte Debounce;
        // Duration Time (miliseconds)
        public short DurClose;
        public short DurOpen;
        // Time Between two consecutive operations (miliseconds)
        // For multimedia test procedure
        public short Interval1;
        public short Interval2;
        // Binnary value of Resistances
        public string Rcnt1;
        public string Rcnt2;
        public string Rcnt3;
        public string Fecha;
        public string Hora;
        // Current Offset parameter (trip and close)
        public float OffsetTrip;
        public float OffsetClose;
        // Mode of operation AUX1 and AUX2
        public byte Modo_Aux1;
        public byte Modo_Aux2;
        // Fabrication Number
        public double NumFabricacion;
        // Delayed Test
        public bool IdTestDelayed;
        /// <summary>
        /// LoadCompressTest reads this and the two fields below only after the 'D' marker byte and
        /// sets them to zero otherwise.
        /// </summary>
        public byte SourceCapRetardada;
        public float VarDelayCap;
        public int CountTiemposRetardo;
        // Station Name
        public string NombreEstacion;
        // Circuit Name
        public string NombreCircuito;
        // Interrupter Reference
        public string RefInterrtptor;
        // Breaker Brand (fabricant)
        public string Fabricante;
        // Breaker Model
        public string Modelo;
        // Operator identification
        public string ID_Operador;

        public Ensayos_Comprimidos()
        {
        }
        // Generate tests name on the operation parameter index
        public string OperacionName(ref byte Indice)
        {
            // Codes 1 to 6 name the open and close sequence; any other code returns null.
            string OperacionName = default;
            switch (Indice)
            {
                case 1:
                    {
                        OperacionName = "O";
                        break;
                    }

                case 2:
                    {
                        OperacionName = "C";
                        break;
                    }

                case 3:
                    {
                        OperacionName = "O - C";
                        break;
                    }

                case 4:
                    {
                        OperacionName = "C - O";
                        break;
                    }

                case 5:
                    {
                        OperacionName = "O - C - O";
                        break;
                    }

                case 6:
                    {
                        OperacionName = "C - O - C";
                        break;
                    }
            }

            return OperacionName;
        }
        // Generate tests name on the operation parameter index
        public string OperacionNameByIndexZero(ref byte Indice)
        {
            // Gives the same names shifted down by one, for codes 0 to 5; any other code returns
            // null.
            string OperacionNameByIndexZero = default;
            switch (Indice)
            {
                case 0:
                    {
                        OperacionNameByIndexZero = "O";
                        break;
                    }

                case 1:
                    {
                        OperacionNameByIndexZero = "C";
                        break;
                    }

                case 2:
                    {
                        OperacionNameByIndexZero = "O - C";
                        break;
                    }

                case 3:
                    {
                        OperacionNameByIndexZero = "C - O";
                        break;
                    }

                case 4:
                    {
                        OperacionNameByIndexZero = "O - C - O";
                        break;
                    }

                case 5:
                    {
                        OperacionNameByIndexZero = "C - O - C";
                        break;
                    }
            }

            return OperacionNameByIndexZero;
        }
        // Generate tests name on the operation parameter index
        public string TriggerName(byte Indice)
        {
            // The text comes from this instance's Trigger field, codes 1 to 7. Code 6 appends the
            // delayed-capture source, and source 3 shows VarDelayCap in seconds with one decimal.
            // Unlisted codes return null, and an unlisted source leaves just "Delayed ".
            string TriggerName = default;
            switch (Trigger)
            {
                case 1:
                    {
                        TriggerName = "Operation";
                        break;
                    }

                case 2:
                    {
                        TriggerName = "Aux1_ON";
                        break;
                    }

                case 3:
                    {
                        TriggerName = "Aux1_OFF";
                        break;
                    }

                case 4:
                    {
                        TriggerName = "Aux2_ON";
                        break;
                    }

                case 5:
                    {
                        TriggerName = "Aux2_OFF";
                        break;
                    }

                case 6:
                    {
                        TriggerName = "Delayed ";
                        switch (SourceCapRetardada)
                        {
                            case 0:
                                {
                                    TriggerName += "to Main Contacts Operation";
                                    break;
                                }

                            case 1:
                                {
                                    TriggerName += "to Aux Operation";
                                    break;
                                }

                            case 2:
                                {
                                    TriggerName += "to any Contacts Operation";
                                    break;
                                }

                            case 3:
                                {
                                    TriggerName += string.Format("{0:0.0}s from Operation", VarDelayCap);
                                    break;
                                }

                            case 4:
                                {
                                    TriggerName += "To Movement detected";
                                    break;
                                }
                        }

                        break;
                    }

                case 7:
                    {
                        TriggerName = "Movement";
                        break;
                    }
            }

            return TriggerName;
        }
        // Generate tests name on the operation parameter index
        public string TriggerNameByIndexZero(byte _Indice)
        {
            string TriggerNameByIndexZero = default;
            // Takes a 0-based code and switches on _Indice + 1, so codes 0 to 6 are named and
            // higher ones return null. For code 0 on a delayed test the source numbering differs
            // from code 5: source 0 gives "Operation", sources 1 to 3 append contact text and
            // source 4 shows VarDelayCap in seconds, while code 5 shows source 3 in ms.
            switch (_Indice + 1)
            {
                case 1:
                    {
                        if (IdTestDelayed)
                        {
                            TriggerNameByIndexZero = "Delayed ";
                            switch (SourceCapRetardada)
                            {
                                case 0:
                                    {
                                        TriggerNameByIndexZero = "Operation";
                                        break;
                                    }

                                case 1:
                                    {
                                        TriggerNameByIndexZero += "to Main Contacts Operation";
                                        break;
                                    }

                                case 2:
                                    {
                                        TriggerNameByIndexZero += "to Aux Operation";
                                        break;
                                    }

                                case 3:
                                    {
                                        TriggerNameByIndexZero += "to any Contacts Operation";
                                        break;
                                    }

                                case 4:
                                    {
                                        TriggerNameByIndexZero += string.Format("{0:0.0}s from Operation", VarDelayCap);
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            TriggerNameByIndexZero = "Operation";
                        }

                        break;
                    }

                case 2:
                    {
                        TriggerNameByIndexZero = "Aux1_ON";
                        break;
                    }

                case 3:
                    {
                        TriggerNameByIndexZero = "Aux1_OFF";
                        break;
                    }

                case 4:
                    {
                        TriggerNameByIndexZero = "Aux2_ON";
                        break;
                    }

                case 5:
                    {
                        TriggerNameByIndexZero = "Aux2_OFF";
                        break;
                    }

                case 6:
                    {
                        TriggerNameByIndexZero = "Delayed ";
                        switch (SourceCapRetardada)
                        {
                            case 0:
                                {
                                    TriggerNameByIndexZero += "to Main Contacts Operation";
                                    break;
                                }

                            case 1:
                                {
                                    TriggerNameByIndexZero += "to Aux Operation";
                                    break;
                                }

                            case 2:
                                {
                                    TriggerNameByIndexZero += "to any Contacts Operation";
                                    break;
                                }

                            case 3:
                                {
                                    TriggerNameByIndexZero += string.Format("{0:0.0} ms from Operation", VarDelayCap);
                                    break;
                                }

                            case 4:
                                {
                                    TriggerNameByIndexZero += "To Movement detected";
                                    break;
                                }
                        }

                        break;
                    }

                case 7:
                    {
                        TriggerNameByIndexZero = "Movement";
                        break;
                    }
            }

            return TriggerNameByIndexZero;
        }
        // Gets the time (seconds) of a test debounce
        public string GetDebounce()
        {
            double Tmp;
            // Debounce counts half-second steps, and 1.5 s is shown as 2.0: codes 1, 3 and 4 give
            // "0.5", "2.0" and "2.0". The format uses the current culture's decimal separator.
            Tmp = Debounce * 0.5d;
            if (Tmp == 1.5d)
            {
                Tmp = 2.0d;
            }

            return string.Format("{0:0.0}", Tmp);
        }
        // Convert Date from european to local format
        // Ex: DD/MM/YY  to MM/DD/YY
        // Or  DD-MM-YY to MM-DD-YY
        public string ConvFechaFromEuropToLocal(string fecha)
        {
            string tmp_Time;
            int day, month;
            bool bar1 = false, bar2 = false;
            char bar_sim = default;
            // The date needs at least 8 characters, because the second IndexOf scans indices 3 to
            // 7 and throws ArgumentOutOfRangeException on shorter text. The first separator must
            // be at index 1 or 2 and the second within 3 to 7; '/' is tried before '-', and text
            // matching neither returns an empty string.
            if ((fecha.IndexOf("/", 0, 3) > 0) & (fecha.IndexOf("/", 3, 5) > 0))
            {
                bar1 = true;
                bar_sim = '/';
            }
            else if ((fecha.IndexOf("-", 0, 3) > 0) & (fecha.IndexOf("-", 3, 5) > 0))
            {
                bar2 = true;
                bar_sim = '-';
            }

            if (!(bar1 | bar2))
            {
                tmp_Time = "";
            }
            else
            {
                // Day is the text before the first separator, month the text between the two, and
                // the rest is added to 2000: "05/11/21" gives day 5, month 11 and year 2021.
                // ToShortDateString then follows the current culture's order, and an impossible
                // day or month throws from the DateTime constructor.
                day = (int)Math.Round(double.Parse(fecha.Substring(0, fecha.IndexOf(bar_sim, 0, 3)), CultureInfo.InvariantCulture));
                tmp_Time = fecha.Substring((fecha.IndexOf(bar_sim, 0, 3) + 1));
                month = (int)Math.Round(double.Parse(tmp_Time.Substring(0, tmp_Time.IndexOf(bar_sim, 0, 3)), CultureInfo.InvariantCulture));
                tmp_Time = tmp_Time.Substring((tmp_Time.IndexOf(bar_sim, 0, 3) + 1));
                tmp_Time = new DateTime((int)Math.Round(2000d + double.Parse(tmp_Time, CultureInfo.InvariantCulture)), month, day).ToShortDateString();
            }

            return tmp_Time;
        }

        public string ValorResistencia(string Valor)
        {
            string tmpValor;
            short I, len;
            try
            {
                tmpValor = "";
                // When a marker text appears anywhere in Valor it is returned whole, checked in
                // the order Vsns, R~~, R>>; InStr gives "0" for a missing marker.
                if (Conversions.ToDouble(InStr(1, Valor, "Vsns")) != 0d)
                {
                    tmpValor = "Vsns";
                }
                else if (Conversions.ToDouble(InStr(1, Valor, "R~~")) != 0d)
                {
                    tmpValor = "R~~";
                }
                else if (Conversions.ToDouble(InStr(1, Valor, "R>>")) != 0d)
                {
                    tmpValor = "R>>";
                }
                else
                {
                    len = (short)Valor.Length;
                    var loopTo = len;
                    for (I = 1; I <= loopTo; I = (short)(I + 1))
                    {

                        if (((Mid(Valor, I, 1)[0] < 46) | (Mid(Valor, I, 1)[0] > 57)))
                        {
                            break;
                        }
                    }

                    tmpValor = Mid(Valor, 1, I - 1);
                }
            }
            catch (Exception ex1)
            {
                ProjectData.SetProjectError(ex1);
                var ex = ex1;
                tmpValor = "";
                ProjectData.ClearProjectError();
            }

            return tmpValor;
        }

        public byte UnidadesResistencia(ref string Valor)
        {
            // Starts at 1, becomes 2 when InStr reports character 0x18 in Valor, and becomes 3
            // when it reports "m"; the "m" check runs last, so it wins when both appear.
            byte UnidadesResistencia = 1;
            if (Conversions.ToDouble(InStr(1, Valor, Conversions.ToString(Chr(0x18)))) != 0d)
            {
                UnidadesResistencia = 2;
            }

            if (Conversions.ToDouble(InStr(1, Valor, "m")) != 0d)
            {
                UnidadesResistencia = 3;
            }

            return UnidadesResistencia;
        }

        public string getUnit(string valor)
        {
            // Builds "Ohm", "uOhm" or "mOhm" from UnidadesResistencia; both checks see the same
            // code, so at most one prefix is added. Any exception falls back to "Ohm".
            string getUnit = "Ohm";
            try
            {
                if (UnidadesResistencia(ref valor) == 2)
                {
                    getUnit = "u" + getUnit;
                }

                if (UnidadesResistencia(ref valor) == 3)
                {
                    getUnit = "m" + getUnit;
                }
            }
            catch (Exception ex1)
            {
                ProjectData.SetProjectError(ex1);
                var ex = ex1;
                getUnit = "Ohm"; // Devuelve Ohmios por defecto
                ProjectData.ClearProjectError();
            }

            return getUnit;
        }

        public List<string> Contacts()
        {
            // Returns a new empty list on each call.
            var tests = new List<string>();
            return tests;
        }
    }

    /// <summary>
    /// Holds a sector image in memory: Fat lists up to 64 tests as start and end line numbers,
    /// Ensayo holds the matching records, and NEnsayos counts the entries in use. A default Sector
    /// has null arrays, so Initialize or Inicializa must run before LoadFat, LoadCompressTest or
    /// ExportarDatos.
    /// </summary>
    public struct Sector : ICloneable
    {
        /// <summary>
        /// Row n holds test n's first line in column 0 and last line in column 1; LoadFat keeps the
        /// entries contiguous, each starting one line after the previous one ends.
        /// </summary>
        public byte[,] Fat;
        public Ensayos_Comprimidos[] Ensayo;
        // el número de ensayos
        public short NEnsayos;
        /// <summary>
        /// Allocates fresh, empty arrays; the records in Ensayo stay null until Inicializa creates
        /// them.
        /// </summary>
        public void Initialize()
        {
            // two bytes sorry for the unchanged name
            Fat = new byte[64, 2];
            // 64 tests
            Ensayo = new Ensayos_Comprimidos[64];
        }
        /// <summary>
        /// Reset every data member in var Datos
        /// </summary>
        /// <remarks> </remarks>
        public void Inicializa()
        {
            // Initialize allocates new arrays, so clones made earlier keep their old contents. The
            // method also clears the static EnsErroneo, which every sector shares, and creates 64
            // records whose strings are empty rather than null so that Mid can read them during
            // export.
            Initialize();
            EnsErroneo = false;
            short i = 0;
            do
            {
                Fat[i, 0] = 0;
                Fat[i, 1] = 0;
                i = (short)(i + 1);
            }
            while (i <= 63);
            NEnsayos = 0;
            i = 0;
            do
            {
                Ensayo[i] = new Ensayos_Comprimidos();
                var aux = Ensayo[i];
                aux.Debounce = 0;
                aux.DurClose = 0;
                aux.DurOpen = 0;
                aux.Fabricante = "";
                aux.Fecha = "";
                aux.Hora = "";
                aux.ID_Operador = "";
                aux.Interval1 = 0;
                aux.Interval2 = 0;
                aux.Modelo = "";
                aux.Modo_Aux1 = 0;
                aux.Modo_Aux2 = 0;
                aux.NombreCircuito = "";
                aux.NombreEstacion = "";
                aux.NumFabricacion = 0.0d;
                aux.OffsetClose = 0.0f;
                aux.OffsetTrip = 0.0f;
                aux.Operacion = 0;
                aux.Rcnt1 = "";
                aux.Rcnt2 = "";
                aux.Rcnt3 = "";
                aux.RecLength = 0;
                aux.RefInterrtptor = "";
                aux.Trigger = 0;
                aux.IdTestDelayed = false;
                aux.SourceCapRetardada = 0;
                aux.VarDelayCap = 0f;
                aux.CountTiemposRetardo = 0;
                i = (short)(i + 1);
            }
            while (i <= 63);
        }
        // Clona el sector de datos
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy: the clone shares the Fat array and the Ensayo
            // records with the original, so a change to their contents shows in both, and only
            // NEnsayos is separate.
            object Clone = this.MemberwiseClone();
            return Clone;
        }
        // Carga La Tabla de Asignación de Archivos
        public int LoadFat(string fat)
        {
            // Parses the allocation line, whose text after "- " holds start and end byte pairs,
            // into Fat, and sets NEnsayos to the number of pairs accepted. Reading stops at an FF
            // start byte or after 64 pairs. Every exit returns 1, so NEnsayos is the only result:
            // a rejected pair stops parsing and keeps the pairs accepted before it. Example: "00
            // 05 06 0A FF" gives (0, 5), (6, 10) and NEnsayos 2.
            int LoadFat = default;
            byte Last = 0, Current;
            // This is the pointer to the start of bytes
            string FAT = fat.Substring((fat.IndexOf("-") + 2));
            // Init class variables
            short I = 1, J = 0;
            // The text must end in an FF start byte or hold 64 pairs; otherwise Substring throws
            // when it runs past the end, and this method does not catch that. When the first byte
            // is FF, NEnsayos keeps its earlier value, which is 0 after Inicializa.
            do
            {
                // First AL byte
                Current = Conversions.ToByte("&H" + FAT.Substring(I - 1, 2));
                I = (short)(I + 3);
                if (Current == 255)
                {
                    break;
                }

                if (((Current == 0) | !(Current == Last + 1)) & (I != 4))
                {
                    LoadFat = 1;
                    return LoadFat;
                }

                // Last AL byte
                Last = Conversions.ToByte("&H" + FAT.Substring(I - 1, 2));
                I = (short)(I + 3);
                // The end byte must be greater than the start and must not be FF, which rules out
                // a one-line test and a reversed range.
                if ((Last <= Current) | (Last == 255))
                {
                    LoadFat = 1;
                    return LoadFat;
                }

                Fat[J, 0] = Current;
                Fat[J, 1] = Last;
                NEnsayos = (short)(J + 1);
                J = (short)(J + 1);
            }
            while (J <= 63);
            // 64 tests
            LoadFat = 1;
            return LoadFat;
        }
        /// <summary>
        /// Gets the enumerator pointer for the tests collection
        /// </summary>
        private IEnumerator<string> GetPointer(List<string> lista)
        {
            // The cast boxes the List's struct enumerator once, so every GetValue call advances
            // the same object; a copied struct enumerator would not keep its position between
            // calls.
            return (IEnumerator<string>)lista.GetEnumerator();
        }

        private string GetValue(IEnumerator<string> pointer)
        {
            // The result of MoveNext is not checked: once the list runs out, Current is null and
            // the next Mid or InStr on it throws, so the list must hold every line
            // LoadCompressTest reads.
            pointer.MoveNext();
            return pointer.Current;
        }

        /// <summary>
        /// Reads NEnsayos tests from the lines in tests, in Fat order and mirroring ExportarDatos.
        /// For test n it reads Fat[n,1] - Fat[n,0] - 3 data lines, then the text lines for
        /// Modelo/ID_Operador, RefInterrtptor/Fabricante and NombreEstacion/NombreCircuito, then
        /// the parameter line. The line numbers in the text are skipped, not checked, so the list
        /// must begin at test 0's first data line with no lines between tests. Errors surface as
        /// exceptions; otherwise it returns 1.
        /// </summary>
        public int LoadCompressTest(List<string> tests)
        {
            int n;
            short p, I;
            string aux = "";
            string Cadena;
            byte[] tmp_bytes;
            short len;
            var pointer = GetPointer(tests);
            var loopTo = (short)(NEnsayos - 1);
            for (n = 0; n <= loopTo; n = (short)(n + 1))
            {
                var aux_ens = Ensayo[n];
                Cadena = "";
                // Allocates 128 bytes per data line; with Fat[n] = (0, 5) that is 2 lines, or 256
                // bytes. A range of exactly five lines gives an empty array, and a shorter range
                // gives a negative size, which throws.
                tmp_bytes = new byte[((Fat[n, 1] - 4 - Fat[n, 0] + 1) * 128 - 1 + 1)];
                int t = 0;
                var loopTo1 = (short)(Fat[n, 1] - 4);
                for (len = Fat[n, 0]; len <= loopTo1; len = (short)(len + 1))
                {
                    aux = GetValue(pointer);
                    // InStr gives the 1-based position of the first "-", and adding 2 skips it and
                    // the space after it: in "Ln: 003 - 1A 2B" the "-" is at 9 and the data starts
                    // at 11.
                    aux = Mid(aux, (int)Math.Round(Conversions.ToDouble(InStr(1, aux, "-")) + 2.0d));
                    var loopTo2 = (short)127;
                    for (p = 0; p <= loopTo2; p = (short)(p + 1))
                        checked
                        {
                            // Byte p starts at character p*3 + 1 of the line's data.
                            tmp_bytes[t + p] = Conversions.ToByte("&H" + Mid(aux, (int)(p * 3 + 1), 2));
                        }

                    t = checked(t + 128);
                }

                aux_ens.DatosBin = tmp_bytes;
                // *** reading name ***
                aux = GetValue(pointer);
                aux = Mid(aux, (int)Math.Round(Conversions.ToDouble(InStr(1, aux, "-")) + 2.0d));
                Cadena = "";
                byte Codigo;
                var loopTo3 = (short)51;
                // The first text line holds Modelo in bytes 0 to 51 and ID_Operador in bytes 52 to
                // 103; each byte goes through Caracter and each field is cut at its first NUL,
                // with no padding back to 52 as ProcesarEEprom does.
                for (p = 0; p <= loopTo3; p = (short)(p + 1))
                {
                    Codigo = Conversions.ToByte("&H" + Mid(aux, (int)(p * 3 + 1), 2));
                    Cadena += Caracter(ref Codigo);
                }

                aux_ens.Modelo = Left(Cadena, Conversions.ToInteger(IIf(Conversions.ToDouble(InStr(Cadena, Conversions.ToString(Chr(0)))) > 0d, InStr(Cadena, Conversions.ToString(Chr(0))), Cadena.Length)));
                Cadena = "";
                byte Codigo_1;
                var loopTo4 = (short)103;
                for (p = 52; p <= loopTo4; p = (short)(p + 1))
                {
                    Codigo_1 = Conversions.ToByte("&H" + Mid(aux, (int)(p * 3 + 1), 2));
                    Cadena += Caracter(ref Codigo_1);
                }

                aux_ens.ID_Operador = Left(Cadena, Conversions.ToInteger(IIf(Conversions.ToDouble(InStr(Cadena, Conversions.ToString(Chr(0)))) > 0d, InStr(Cadena, Conversions.ToString(Chr(0))), Cadena.Length)));
                // *** reading RefInterruptor ***
                aux = GetValue(pointer);
                aux = Mid(aux, (int)Math.Round(Conversions.ToDouble(InStr(1, aux, "-")) + 2.0d));
                Cadena = "";
                byte Codigo_2;
                var loopTo5 = (short)51;
                for (p = 0; p <= loopTo5; p = (short)(p + 1))
                {
                    Codigo_2 = Conversions.ToByte("&H" + Mid(aux, (int)(p * 3 + 1), 2));
                    Cadena += Caracter(ref Codigo_2);
                }

                aux_ens.RefInterrtptor = Left(Cadena, Conversions.ToInteger(IIf(Conversions.ToDouble(InStr(Cadena, Conversions.ToString(Chr(0)))) > 0d, InStr(Cadena, Conversions.ToString(Chr(0))), Cadena.Length)));
                Cadena = "";
                byte Codigo_3;
                var loopTo6 = (short)103;
                for (p = 52; p <= loopTo6; p = (short)(p + 1))
                {
                    Codigo_3 = Conversions.ToByte("&H" + Mid(aux, (int)(p * 3 + 1), 2));
                    Cadena += Caracter(ref Codigo_3);
                }

                aux_ens.Fabricante = Left(Cadena, Conversions.ToInteger(IIf(Conversions.ToDouble(InStr(Cadena, Conversions.ToString(Chr(0)))) > 0d, InStr(Cadena, Conversions.ToString(Chr(0))), Cadena.Length)));
                // *** reading StationName ***
                aux = GetValue(pointer);
                aux = Mid(aux, (int)Math.Round(Conversions.ToDouble(InStr(1, aux, "-")) + 2.0d));
                Cadena = "";
                byte Codigo_4;
                var loopTo7 = (short)51;
                for (p = 0; p <= loopTo7; p = (short)(p + 1))
                {
                    Codigo_4 = Conversions.ToByte("&H" + Mid(aux, (int)(p * 3 + 1), 2));
                    Cadena += Caracter(ref Codigo_4);
                }

                aux_ens.NombreEstacion = Left(Cadena, Conversions.ToInteger(IIf(Conversions.ToDouble(InStr(Cadena, Conversions.ToString(Chr(0)))) > 0d, InStr(Cadena, Conversions.ToString(Chr(0))), Cadena.Length)));
                Cadena = "";
                byte Codigo_5;
                var loopTo8 = (short)103;
                for (p = 52; p <= loopTo8; p = (short)(p + 1))
                {
                    Codigo_5 = Conversions.ToByte("&H" + Mid(aux, (int)(p * 3 + 1), 2));
                    Cadena += Caracter(ref Codigo_5);
                }

                aux_ens.NombreCircuito = Left(Cadena, Conversions.ToInteger(IIf(Conversions.ToDouble(InStr(Cadena, Conversions.ToString(Chr(0)))) > 0d, InStr(Cadena, Conversions.ToString(Chr(0))), Cadena.Length)));

                // *** reading params ***
                aux = GetValue(pointer);
                aux = Mid(aux, (int)Math.Round(Conversions.ToDouble(InStr(1, aux, "-")) + 2.0d));
                I = 1;
                aux_ens.Operacion = Conversions.ToByte("&H" + Mid(aux, I, 2));
                I = (short)(I + 3);
                aux_ens.Trigger = Conversions.ToByte("&H" + Mid(aux, I, 2));
                I = (short)(I + 3);
                aux_ens.RecLength = Conversions.ToByte("&H" + Mid(aux, I, 2));
                I = (short)(I + 3);
                aux_ens.Debounce = Conversions.ToByte("&H" + Mid(aux, I, 2));
                I = (short)(I + 3);
                // High byte times 256 plus low byte, so 01 2C gives 300; the checked conversion
                // makes values above 32767 throw OverflowException instead of wrapping to a
                // negative short.
                aux_ens.DurClose = checked((short)Math.Round(Conversions.ToByte("&H" + Mid(aux, I, 2)) * 256.0d + Conversions.ToByte("&H" + Mid(aux, I + 3, 2))));
                I = (short)(I + 6);
                aux_ens.DurOpen = checked((short)Math.Round(Conversions.ToByte("&H" + Mid(aux, I, 2)) * 256.0d + Conversions.ToByte("&H" + Mid(aux, I + 3, 2))));
                I = (short)(I + 6);
                aux_ens.Interval1 = checked((short)Math.Round(Conversions.ToByte("&H" + Mid(aux, I, 2)) * 256.0d + Conversions.ToByte("&H" + Mid(aux, I + 3, 2))));
                I = (short)(I + 6);
                aux_ens.Interval2 = checked((short)Math.Round(Conversions.ToByte("&H" + Mid(aux, I, 2)) * 256.0d + Conversions.ToByte("&H" + Mid(aux, I + 3, 2))));
                I = (short)(I + 6);
                Cadena = "";
                var Codigo_6 = new StringBuilder();
                var loopTo9 = (short)5;
                for (len = 0; len <= loopTo9; len = (short)(len + 1))
                    Codigo_6.Append(AddAscii(Conversions.ToByte("&H" + Mid(aux, (len * 3 + I), 2))));
                Cadena = Codigo_6.ToString();
                // A field with no 0x19 byte gets a trailing Ω, making it seven characters long;
                // export sends only the first six again.
                if (!Cadena.Contains("Ω"))
                    Cadena += "Ω";
                I = (short)(I + 18);
                aux_ens.Rcnt1 = Cadena;
                Cadena = "";
                Codigo_6.Clear();
                var loopTo10 = (short)5;
                for (len = 0; len <= loopTo10; len = (short)(len + 1))
                    Codigo_6.Append(AddAscii(Conversions.ToByte("&H" + Mid(aux, (len * 3 + I), 2))));
                Cadena = Codigo_6.ToString();
                if (!Cadena.Contains("Ω"))
                    Cadena += "Ω";
                I = (short)(I + 18);
                aux_ens.Rcnt2 = Cadena;
                Cadena = "";
                Codigo_6.Clear();
                var loopTo11 = (short)5;
                for (len = 0; len <= loopTo11; len = (short)(len + 1))
                    Codigo_6.Append(AddAscii(Conversions.ToByte("&H" + Mid(aux, (len * 3 + I), 2))));
                Cadena = Codigo_6.ToString();
                if (!Cadena.Contains("Ω"))
                    Cadena += "Ω";
                I = (short)(I + 18);
                aux_ens.Rcnt3 = Cadena;
                Cadena = "";
                Codigo_6.Clear();
                var loopTo12 = (short)7;
                for (len = 0; len <= loopTo12; len = (short)(len + 1))
                    Cadena += Conversions.ToString(Chr(Conversions.ToByte("&H" + Mid(aux, (len * 3 + I), 2))));
                I = (short)(I + 24);
                // A date whose first character is not a digit sets the static EnsErroneo, but the
                // record is still stored and loading goes on.
                if (!IsNumeric(Mid(Cadena, 1, 2)))
                {
                    EnsErroneo = true;
                }

                // Lo saco de aquí porque parece que no siempre los últimos 
                // 3 bytes son ceros y no se puede fiar en DatosBin(16383) Está en el 383 del sector
                aux_ens.Fecha = Cadena;
                Cadena = "";
                Codigo_6.Clear();
                var loopTo13 = (short)4;
                for (len = 0; len <= loopTo13; len = (short)(len + 1))
                    Cadena += Conversions.ToString(Chr(Conversions.ToByte("&H" + Mid(aux, (len * 3 + I), 2))));
                I = (short)(I + 15);
                aux_ens.Hora = Cadena;
                // aux1 refers to the same record as aux_ens because Ensayos_Comprimidos is a
                // class.
                var aux1 = aux_ens;
                string arg = Mid(aux, I, 12);
                aux1.OffsetTrip = (float)AscToFloat(ref arg);
                I = (short)(I + 12);
                aux1 = aux_ens;
                arg = Mid(aux, I, 12);
                aux1.OffsetClose = (float)AscToFloat(ref arg);
                I = (short)(I + 12);
                aux_ens.Modo_Aux1 = Conversions.ToByte("&H" + Mid(aux, I, 2));
                I = (short)(I + 3);
                aux_ens.Modo_Aux2 = Conversions.ToByte("&H" + Mid(aux, I, 2));
                I = (short)(I + 3);
                // Reads four bytes, most significant first: 00 01 01 D0 gives 66000, reversing the
                // byte peeling in ExportarDatos.
                aux_ens.NumFabricacion = Val("&H" + Mid(aux, I, 2)) * 256.0d * 256.0d * 256.0d + Val("&H" + Mid(aux, I + 3, 2)) * 256.0d * 256.0d + Val("&H" + Mid(aux, I + 6, 2)) * 256.0d + Val("&H" + Mid(aux, I + 9, 2));
                I = (short)(I + 12);
                {
                    byte tmp_ = Conversions.ToByte("&H" + Mid(aux, I, 2));
                    I = (short)(I + 3);
                    // The marker byte is compared with 'D', code 0x44, the value ExportarDatos
                    // writes for delayed tests; any other value sets the three delay fields to
                    // zero.
                    if (tmp_ == 'D')
                    {
                        aux_ens.IdTestDelayed = true;
                        aux_ens.SourceCapRetardada = Conversions.ToByte("&H" + Mid(aux, I, 2));
                        I = (short)(I + 3);
                        aux_ens.VarDelayCap = (float)(Val("&H" + Mid(aux, I, 2)) * 256.0d * 256.0d * 256.0d + Val("&H" + Mid(aux, I + 3, 2)) * 256.0d * 256.0d + Val("&H" + Mid(aux, I + 6, 2)) * 256.0d + Val("&H" + Mid(aux, I + 9, 2)));
                        I = (short)(I + 12);
                        // The checked conversion throws OverflowException when the four bytes
                        // exceed int.MaxValue, which happens when the first byte is 80 or more.
                        aux_ens.CountTiemposRetardo = checked((int)Math.Round(Val("&H" + Mid(aux, I, 2)) * 256.0d * 256.0d * 256.0d + Val("&H" + Mid(aux, I + 3, 2)) * 256.0d * 256.0d + Val("&H" + Mid(aux, I + 6, 2)) * 256.0d + Val("&H" + Mid(aux, I + 9, 2))));
                        I = (short)(I + 12);
                    }
                    else
                    {
                        aux_ens.IdTestDelayed = false;
                        aux_ens.SourceCapRetardada = 0;
                        aux_ens.VarDelayCap = 0f;
                        aux_ens.CountTiemposRetardo = 0;
                    }
                }

                aux_ens = null;
            }

            // Each run that completes returns 1.
            return 1;
        }

        private char AddAscii(byte _data)
        {
            char AddAscii = default;
            // Reverses AscRes for resistance text: 0x18 becomes µ, 0x19 becomes Ω, and any other
            // byte becomes its own character.
            if (_data == 0x18)
            {
                AddAscii = 'µ';
            }
            else if (_data == 0x19)
            {
                AddAscii = 'Ω';
            }
            else
            {
                AddAscii = Chr(_data);
            }

            return AddAscii;
        }
    }
    // Si se añaden campos cambiar los FabricaTest
    public struct Operac
    {
        public short Posicion;
        public string Opr;
    }
}
