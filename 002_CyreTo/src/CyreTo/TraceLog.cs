/*
 * Provides a static text logger that appends to Logfile.txt inside UtilPath.DevicePath. Each line
 * opens the file, appends and closes it again, so no handle is held between writes. Init truncates
 * the file once per process. The Write overloads build a "[TYPE]: message" line, optionally
 * preceded by a date banner. PilaCmd and SELLEZOQueue are small first-in, first-out wrappers over
 * Queue.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
 
using VBDataStruct;

 
namespace CyreTo
{
    public class TraceLog
    {
        /// <summary>
        /// Only Stop and Write2file touch this writer. WriteLine uses its own writer for each call.
        /// </summary>
        private static StreamWriter sw = null;
        private const String file = "Logfile.txt";
        /// <summary>
        /// Makes Init act only once, so a second call does not erase lines already logged.
        /// </summary>
        private static Boolean initStart = false;
        public static PilaCmd pila = new PilaCmd();
        static TextWriter f;


        public static String EngineName
        {
            get;
            set;
        }

        /// <summary>
        /// MINIMAL has no label in Write's switch, so it prints as INFO, and it never gets the date
        /// banner.
        /// </summary>
        public enum Flag
        {
            INFO = 0,
            ERROR = 1,
            EXCEPTION = 2, 
            CUSTOM = 3, 
            MINIMAL=4,
            DEBUG = 5,
        }
 

        private static String GetFile()
        {
             
            return Path.Combine(UtilPath.DevicePath, file);
        }
        /// <summary>
        /// Truncates the file and then writes the first entry, with a banner.
        /// </summary>
        public static void Init()
        {
            if (!initStart)
            {
               
                ResetFile();
                Write(Flag.INFO , "Log init.");
                initStart = true;
            }
        }

        protected static void ResetFile()
        {
            // File.CreateText creates the file, or empties an existing one. The using block closes
            // it at once.
            using (File.CreateText(GetFile()))  { }
        }

        protected static void ResetFile_backup()
        {
            StreamWriter sw = new StreamWriter(GetFile(), false);
            sw.Close();
        }

        static   Boolean salida = false;
        public static void Stop()
        {
   
            if (sw != null) sw.Close() ;
            sw = null;
        }

        /// <summary>
        /// This overload always prints the date banner before the line.
        /// </summary>
        public static void Write(Flag type, String msg)
        {
            Write(type, msg, String.Empty, true);
        }
        /// <summary>
        /// Writes without the date banner.
        /// </summary>
        public static void WriteInfo(Flag type, String msg)
        {
            Write(type, msg, String.Empty, false);
        }

        public static void WriteError(String msg)
        {
            Write(Flag.ERROR, msg, String.Empty, false);
        }

        public static void Write(Flag type, String msg, Boolean _printDate)
        {
            Write(type, msg, String.Empty ,_printDate) ;
        }



        /// <summary>
        /// For example, Write(Flag.ERROR, "x", "y", true) appends a banner line and then "
        /// &gt;&gt;&gt; [ERROR]: x" with "y" on the next line. That second line carries no "
        /// &gt;&gt;&gt; " prefix, because both parts go through a single WriteLine call.
        /// </summary>
        public static void Write(Flag type, String msg, String msg2, Boolean _printDate)
        {
            StringBuilder result = new StringBuilder();
            String stype = String.Empty;

            switch (type)
            {
                case Flag.CUSTOM: stype = "CUSTOM"; break;
                case Flag.ERROR: stype = "ERROR"; break;
                case Flag.EXCEPTION: stype = "EXCEPTION"; break;
                case Flag.DEBUG: stype = "DEBUG"; break;
                default: stype = "INFO"; break;
            }


            result.Append(String.Format("[{0}]: {1}", stype, msg));
            if (msg2 != String.Empty) result.Append(String.Format("\n{0}", msg2));

            String saux = result.ToString();
 

            // MINIMAL suppresses the banner even when _printDate is true.
            if (type != Flag.MINIMAL) {
                if (_printDate) PrintLog();
             }
            WriteLine(saux);
        }

        /// <summary>
        /// Logs the exception's message, followed by its stack trace on the following lines.
        /// </summary>
        public static void Write(Exception exc)
        {
            Write(Flag.EXCEPTION, exc.Message, exc.StackTrace, true);
        }

        private static void PrintLog()
        {
            // The banner uses the short date and time formats of the current culture.
            WriteLine("   #### " + DateTime.Now.ToShortDateString() + "::" + DateTime.Now.ToShortTimeString() + " #### ");
        }

         

        public static void WriteLine(String msg)
        {
            using (StreamWriter w = File.AppendText(GetFile()))
            {
                w.WriteLine(" >>> " + msg);
             }
            

        }

        public static void WriteLine_backup(String msg)
        {
            StreamWriter sw = new StreamWriter(GetFile(), true);
            sw.WriteLine(" >>> " + msg);
            sw.Close();
        }
        private static void WriteLine(StringBuilder msg)
        {
            WriteLine(msg.ToString());


        }
        /// <summary>
        /// Does nothing unless sw is already non-null. In that case it opens a new appending
        /// writer, drains pila in FIFO order into the file, and closes the writer.
        /// </summary>
        public static void Write2file()
        {
            if (sw != null)
            {
                sw = new StreamWriter(GetFile(), true); 
                while (pila.Count > 0)
                {
                    String comando = pila.GetCmd();
                    sw.WriteLine(comando);
                }
                sw.Close();
                pila.Clear();
            }
        }
    }

    /// <summary>
    /// A FIFO queue of strings. Instancia lazily creates one shared object, which is a different
    /// object from TraceLog.pila.
    /// </summary>
    public class PilaCmd
    {
        private Queue<String> PilaCMD = new Queue<String>();
        private static PilaCmd instancia;
        
        public static PilaCmd Instancia
        {
            get
            {
                if (instancia == null) instancia = new PilaCmd();
                return instancia;
            }
        }
        public Int32 Count { get { return PilaCMD.Count; } }

        public void Clear()
        {
            PilaCMD.Clear();
        }

        public String GetCmd()
        {
            // Returns an empty string when the queue is empty instead of throwing.
            if (PilaCMD.Count <= 0) return String.Empty;
            return PilaCMD.Dequeue();
        }

        public void PutCmd(String comando)
        {

                PilaCMD.Enqueue(comando);
 
        }


    }

    /// <summary>
    /// A generic FIFO wrapper. Unlike PilaCmd.GetCmd, popData on an empty queue throws
    /// InvalidOperationException, because it calls Queue.Dequeue directly.
    /// </summary>
    public class SELLEZOQueue<T>
    {
        private Queue<T> pila = new Queue<T>();
        public Int32 Count { get { return pila.Count; } }

        public void Clear()
        {
            pila.Clear();
        }

  

        public T popData()
        {
            return  pila.Dequeue();

        }

        public void pushData(T data)
        {
            pila.Enqueue(data);
        }
    }
}
