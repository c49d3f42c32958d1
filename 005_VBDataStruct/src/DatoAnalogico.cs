/*
 * Plain data holder: four public float fields and one unsigned size field, without behaviour.
 */
namespace VBDataStruct {
    public class DatoAnalogico {
        public float Ic;
        public float Io;
        public float IcFilt;
        public float IoFilt;
        public uint RealSize;
    }
}
