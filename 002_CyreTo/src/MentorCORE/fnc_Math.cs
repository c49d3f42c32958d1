using System;
using System.Text;

namespace MentorCORE
{
    /// <summary>
    /// Esta clase contiene metodos y reglas comunes
    /// de la aplicacion.
    /// </summary>
	public class fnc_Math
	{
        /// <summary>
        /// Este metodo convierte un valor de tipo float en un array de bytes.
        /// </summary>
        /// <param name="numero_a_convertir">Es un tipo de datos float que se quiere convertir.</param>
        public static byte[] Float2Array(float numero_a_convertir)
        {
            // BitConverter writes the bytes in the machine's native order, so the result is
            // little-endian on the usual x86 and ARM targets.
            return BitConverter.GetBytes(numero_a_convertir);
        }

        /// <summary>
        /// Este metodo convierte un valor de tipo double en un array de bytes.
        ///  Debe estar el modificador UNSAFE en el proyecto.
        /// </summary>
        /// <param name="numero_a_convertir">Es un tipo de datos doble que se quiere convertir.</param>
        public unsafe static void Double2Array(double numero_a_convertir, ref byte[] e)
        {
            // Takes the address of the local copy of the argument, so the bytes read are those of
            // the value as passed in.
            byte* bptr = (byte*)&numero_a_convertir;
            
            // e must already hold at least 8 bytes; a shorter array throws
            // IndexOutOfRangeException part way through, leaving the first bytes written.
            for (int i = 0; i < 8; i++)
            {
                e[i] = *(bptr + i);
            }
        }
        /// <summary>
        /// Este metodo convierte un array de bytes en un tipo de datos float.
        /// Debe estar el modificador UNSAFE en el proyecto.
        /// </summary>
        /// <param name="array">Es el array de bytes que contiene el valor leido a convertir.</param>
        public unsafe static float Array2Float(byte[] array)
        {
            // Pinning stops the collector moving the array while it is read through the raw
            // pointer.
            fixed (byte* aux = array)
            {
                // Reads the first 4 bytes in native byte order; any further bytes are ignored, and
                // an array shorter than 4 reads past its end.
                float* aux2 = (float*)aux;
                return (*aux2);
            }
        }

        /// <summary>
        /// Este metodo convierte un array con datos codificados en complemento a 2 en un array con los datos
        /// codificados en binario natural.
        /// </summary>
        public static byte[] Compl2_a_byte(ref byte[] datos)
        {
            for (int i = 0; i < datos.Length; i++)
            {
                // Undoes the encoding of Byte_a_compl2 one byte at a time: subtracting 1 and then
                // inverting restores the value, so 0xFF becomes 0x01 and 0x00 stays 0x00.
                datos[i] = (byte)((datos[i] - 1) ^ (byte)0xFF);
            }
            // The array passed in is changed in place, and that same array is returned.
            return datos;
        }

        /// <summary>
        /// Este metodo convierte un array con datos codificados en binario natural en un array con los datos
        /// codificados en complemento a 2
        /// </summary>
        public static byte[] Byte_a_compl2(ref byte[] datos)
        {
            for (int i = 0; i < datos.Length; i++)
            {
                // Negates each byte on its own as invert-plus-one, so 0x01 becomes 0xFF and 0x80
                // stays 0x80; no carry passes between bytes.
                datos[i] = (byte)((datos[i]^(byte)0xFF) + 1);
            }
            return datos;
        }

        /// <summary>
        /// Este metodo convierte un array de bytes en un tipo de datos double.
        /// Debe estar el modificador UNSAFE en el proyecto.
        /// </summary>
        /// <param name="array">Es el array de bytes que contiene el valor leido a convertir.</param>
        public unsafe static double Array2Double(byte[] array)
        {
            // Reads the first 8 bytes in native byte order; an array shorter than 8 reads past its
            // end.
            fixed (byte* aux = array)
            {
                double* aux2 = (double*)aux;
                return (*aux2);
            }
        }
	}
}
