namespace Seltetec.clases.Utils
{
    public static class fnc_Math
    {
        /// <summary>
        /// Four bytes to float in native (little-endian) order.
        /// </summary>
        public static float Array2FloatConverter(byte[] array)
        {
            return MentorCORE.fnc_Math.Array2Float(array);
        }
    }
}
