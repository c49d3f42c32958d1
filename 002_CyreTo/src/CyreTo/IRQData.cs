/*
 * Carries one notification payload from the IRQ dispatcher to WinMSG subscribers, in typed slots
 * plus an Available flag.
 */
namespace CyreTo
{
    public class IRQData
    {
        /// <summary>
        /// Shallow copy: both instances share the same objectData reference.
        /// </summary>
        internal virtual object Clone()
        {
            IRQData data = new IRQData();
            data.doubleData = doubleData;
            data.boolData = boolData;
            data.Available = Available;
            data.objectData = objectData;
            data.stringData = stringData;
            data.integerData = integerData;
            return data;
        }

        /// <summary>
        /// Returns every slot to its initial value, with Available false.
        /// </summary>
        internal virtual void Clear()
        {
            doubleData = 0.0;
            integerData = 0;
            objectData = null;
            boolData = false;
            stringData = string.Empty;
            Available = false;
        }

        public object objectData = null;
        public double doubleData = 0.0f;
        public bool boolData = false;
        public int integerData = 0;
        public string stringData = string.Empty;
        public bool Available = false;

        internal void activar()
        {
            Available = true;
        }
    }
}
