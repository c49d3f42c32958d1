/*
 * Stores a Hashtable of lock-command lists on disk and reads it back. Save writes each entry's
 * encrypted text to a file named after its key plus .lck in UtilPath.LockDataPath; for example,
 * key 1234 gives 1234.lck, and an existing file of that name is overwritten. Load empties the
 * table and refills it from every .lck file there. Instancia hands out one shared object, created
 * on first use. The first exception ends either loop: Save logs it and returns false, and Load
 * returns an Error with code -1.
 */
using System;
using System.Collections;
using System.IO;
using QuasarCORE.clases.LockData;
using Seltetec.clases;
using CyreTo;

namespace QuasarCORE.classes
{
    /// <summary>
    /// Keeps the lock commands of each serial (table: uint serial -> LockDataEncListByID) in
    /// UtilPath.LockDataPath, one file per serial holding LockDataEncListByID.GetEncrypted().
    /// </summary>
    public class XmlSOAPManager
    {
        private const string EXTENSION = ".lck";

        private static XmlSOAPManager instancia;

        public static XmlSOAPManager Instancia
        {
            get
            {
                if (instancia == null)
                {
                    instancia = new XmlSOAPManager();
                }
                return instancia;
            }
        }

        public bool Save(Hashtable _table)
        {
            try
            {
                foreach (DictionaryEntry item in _table)
                {
                    LockDataEncListByID lista = item.Value as LockDataEncListByID;
                    File.WriteAllText(Path.Combine(UtilPath.LockDataPath, Convert.ToString(item.Key) + EXTENSION), lista.GetEncrypted());
                }
                return true;
            }
            catch (Exception ex)
            {
                TraceLog.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Replaces the table's content with what was saved.
        /// </summary>
        public Error Load(Hashtable _table)
        {
            Error err = new Error();
            try
            {
                _table.Clear();
                foreach (string fichero in Directory.GetFiles(UtilPath.LockDataPath, "*" + EXTENSION))
                {
                    LockDataEncListByID lista = LockDataEncListByID.GetDecrypted(File.ReadAllText(fichero));
                    lista.UpdateFromCMDatLoad();
                    // The key is the SN decoded from the file, not the file name. If two files
                    // decode to the same SN, the one read last stays in the table.
                    _table[lista.SN] = lista;
                }
            }
            catch (Exception ex)
            {
                err.setError(ex);
            }
            return err;
        }
    }
}
