using System;
using System.Collections.Generic;

namespace ObleLix
{
    /// <summary>
    /// Holds NUM_BUFFER byte lists keyed by the BUFFER_* constants 0..4, plus a separate table of
    /// sizes per buffer.
    /// </summary>
    public class ReceivedBuffer
    {
        #region miembros
        /// <summary>
        /// Buffer simple
        /// </summary>
        public const byte SIMPLE = 0;

        /// <summary>
        /// Contiene los parametros de ensayos del TCE
        /// </summary>
        public const byte FOR_TCE = 1;

        public byte ID;

        /// <summary>
        /// Numero de buffers que vamos a utilizar
        /// </summary>
        public const byte NUM_BUFFER = 5;

        public const int TYPE_POSITION_IN_ARRAY = 4;

        /// <summary>
        /// Buffer que contiene el estado de los contactos
        /// </summary>
        public const byte BUFFER_CONTACT_STATUS = 0;

        /// <summary>
        /// Buffer que corresponde a la entrada ANAH del anlogico
        /// </summary>
        public const byte BUFFER_ENCODER_A_ANAH = 1;

        /// <summary>
        /// Buffer que corresponde a la entrada ANAL del analogico
        /// </summary>
        public const byte BUFFER_ENCODER_B_ANAL = 2;

        /// <summary>
        /// Buffer que corresponde a la entrada ICLOSE y el Itrip del analogico
        /// alternados en sus muestras
        /// </summary>
        public const byte BUFFER_ICLOSE_ITRIP = 3;

        /// <summary>
        /// Buffer que contiene el resultado de las variables
        /// </summary>
        public const byte BUFFER_RESULT_VARIABLES = 4;

        /// <summary>
        /// Bytes de cabecera
        /// </summary>
        public const byte TAM_HEADER_BUFFER = 5;

        protected Dictionary<byte, List<byte>> buffers;

        protected Dictionary<byte, uint> Sizeofbuffers;
        #endregion


        public ReceivedBuffer()
        {
            ID = ReceivedBuffer.SIMPLE;
            buffers = new Dictionary<byte, List<byte>>();
            Sizeofbuffers = new Dictionary<byte, uint>();

            Initialize();
        }

        #region metodos

        /// <summary>
        /// Rebuilds only the data lists. Sizes set through setSizeOfBuffer survive Clear, while
        /// lists the indexer added above 4 are dropped.
        /// </summary>
        protected virtual void Initialize()
        {
            buffers.Clear();

            for (byte i = 0; i < ReceivedBuffer.NUM_BUFFER; i++)
            {
                buffers.Add(i, new List<byte>());
            }
        }

        public void Clear()
        {
            Initialize();
        }

        public void Add(List<byte> data)
        {
        }

        public List<byte> this[int index]
        {
            get
            {
                // Unknown indexes get a new empty list instead of throwing. The index is cast to
                // byte, so 256 addresses buffer 0.
                if (!buffers.ContainsKey((byte)index))
                {
                    buffers.Add((byte)index, new List<byte>());

                }

                return buffers[(byte)index];
            }
        }


        public void setSizeOfBuffer(byte indexBuffer, uint _size)
        {
            // Only BUFFER_ICLOSE_ITRIP is stored as a quarter, with integer division: 800 and 802
            // both store 200. All other sizes are stored as given.
            switch (indexBuffer)
            {
                case ReceivedBuffer.BUFFER_CONTACT_STATUS:
                    break;

                case ReceivedBuffer.BUFFER_ICLOSE_ITRIP:
                    _size /= 4;
                    break;

            }

            if (!Sizeofbuffers.ContainsKey(indexBuffer))
            {
                Sizeofbuffers.Add(indexBuffer, _size);
            }
            else
            {
                Sizeofbuffers[indexBuffer] = _size;
            }
        }

        /// <summary>
        /// An index whose size was never set reads as 0.
        /// </summary>
        public uint GetSizeOfBuffer(byte indexBuffer)
        {
            if (Sizeofbuffers.ContainsKey(indexBuffer))
            {
                return Sizeofbuffers[indexBuffer];
            }
            else
                return 0;

        }
        #endregion
    }//end class buffer



    /// <summary>
    /// Accumulates characters of a reading. Append(byte) maps each byte 0..255 to the char with the
    /// same code, so no text decoding takes place.
    /// </summary>
    public class Resistance700{
       
        public bool IsError;
        public bool UnitFactorFounded;
        
        public System.Text.StringBuilder buffer = new System.Text.StringBuilder();

        public Resistance700()
        {
            Init();
        }
        
        public void Init()
        {
            IsError = false;
            UnitFactorFounded = false;
            buffer.Clear();
        }
        public void Append(char _c)
        {
            buffer.Append(_c);
        }
        public void Append(byte _c)
        {
            buffer.Append((char)_c);
        }
        public int Length{
            get {
                return buffer.Length;
            }
        }
    }//Res700 

}//end namespace
