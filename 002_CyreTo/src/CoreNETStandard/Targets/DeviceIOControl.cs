using System;

namespace CoreNETStandard.Targets
{
    public delegate void FuncionIOControl(byte iocode);

    /// <summary>
    /// IOControl frames the device sends unasked ("1" + code + payload) arrive here and are passed
    /// on as their code through FireFuncionIOControl (e.g. 0x80 show, 0x81 hide the USB panel).
    /// </summary>
    public class DeviceIOControl
    {
        public IOControlListener MentorWMListener;

        public event FuncionIOControl FireFuncionIOControl;

        public bool IsFireFuncionIOControlAssigned { get { return FireFuncionIOControl != null; } }

        public DeviceIOControl()
        {
            Init();
        }

        /// <summary>
        /// Starts a new listener for the session; the subscribers of FireFuncionIOControl stay.
        /// </summary>
        public void Init()
        {
            MentorWMListener = new IOControlListener(this);
        }

        internal void Fire(byte _iocode)
        {
            FireFuncionIOControl?.Invoke(_iocode);
        }
    }

    public class IOControlListener
    {
        private DeviceIOControl owner;

        internal IOControlListener(DeviceIOControl _owner)
        {
            owner = _owner;
        }

        /// <summary>
        /// Takes a whole frame; its characters 1-2 are the code in hex. Frames whose code does not
        /// parse are ignored.
        /// </summary>
        public void FireFuncionIOControl(ref string s)
        {
            byte iocode;
            try
            {
                iocode = Convert.ToByte(s.Substring(1, 2), 16);
            }
            catch
            {
                return;
            }
            owner.Fire(iocode);
        }
    }
}
