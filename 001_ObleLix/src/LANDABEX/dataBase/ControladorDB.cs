using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CyreTo;
using DBManager.classes.Modelos;
using DBManager.classes.Services;
using Microsoft.EntityFrameworkCore;
using LANDABEX.classes.IOChannel;
using LANDABEX.classes.Utils;
using Seltetec.clases;

namespace LANDABEX.dataBase
{
    /// <summary>
    /// The database the app works with: one .dbx file (SQLite) at a time, with the services over
    /// its tables. A database is selected while BD holds a file name; Close drops it.
    /// </summary>
    public class ControladorDB
    {
        public BaseDatos BD = null;

        public ServiceStations servicesStations;
        public ServiceBreakers servicesBreakers;
        public ServiceTestPlan servicesTestPlan;
        public ServiceTests servicesTests;
        public ServiceModelDB servicesModeloBD;

        /// <summary>
        /// The model value of the ModelDB row of the open database (0 when it has none).
        /// </summary>
        public ushort ModelOfDB = 0;

        public ControladorDB()
        {
        }

        /// <summary>
        /// BD.IsOpen only tells the connection state right after creation, so the file name is
        /// what says a database is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return BD != null && !string.IsNullOrEmpty(BD.NombreBD); }
        }

        /// <summary>
        /// Full path of the selected database, empty when none.
        /// </summary>
        public string NombreBD
        {
            get { return BD != null ? BD.NombreBD : string.Empty; }
        }

        /// <summary>
        /// Opens an existing file. The previous context is closed first: BaseDatos keeps its
        /// "created" flag static, so a new context would otherwise skip its set-up.
        /// </summary>
        public bool OpenDB(string _fullPath)
        {
            try
            {
                Close();
                if (!File.Exists(_fullPath))
                    return false;

                BD = new BaseDatos();
                BD.OpenOrCreate(_fullPath);
                // A file that is not one of these databases is not opened.
                if (!BD.ExistsTable("Tests"))
                {
                    Close();
                    return false;
                }
                CreateServices();
                return true;
            }
            catch (Exception e)
            {
                TraceLog.Write(e);
                Close();
                return false;
            }
        }

        /// <summary>
        /// Creates a new, empty database in the file. An existing file (the user agreed to
        /// overwrite it) is deleted first, because BaseDatos opens an existing file as it is.
        /// </summary>
        public bool CreateDBFilename(string _fullPath)
        {
            try
            {
                Close();
                if (File.Exists(_fullPath))
                    File.Delete(_fullPath);

                BD = new BaseDatos();
                BD.OpenOrCreate(_fullPath);
                return File.Exists(_fullPath);
            }
            catch (Exception e)
            {
                TraceLog.Write(e);
                Close();
                return false;
            }
        }

        public void CreateServices()
        {
            servicesStations = new ServiceStations(BD);
            servicesBreakers = new ServiceBreakers(BD);
            servicesTestPlan = new ServiceTestPlan(BD);
            servicesTests = new ServiceTests(BD);
            servicesModeloBD = new ServiceModelDB(BD);
        }

        public void Close()
        {
            if (BD != null)
            {
                // The pooled connection goes too, so the file is left whole (no -wal/-shm files
                // beside it) and free to be deleted.
                Microsoft.Data.Sqlite.SqliteConnection.ClearPool((Microsoft.Data.Sqlite.SqliteConnection)BD.Database.GetDbConnection());
                BD.Close();
                BD.Dispose();
                BD = null;
            }
            ModelOfDB = 0;
        }

        public async Task FuncLoadModelDBAsync()
        {
            List<ModelDB> lista = await servicesModeloBD.ObtenerTabla();
            ModelOfDB = (ushort)(lista != null && lista.Count > 0 ? lista[0].ModelValue : 0);
        }

        /// <summary>
        /// Stores a test under its station, breaker (the circuit) and test plan (the breaker
        /// reference), each found by name or added, with its settings, the received buffers and
        /// the calibration values. _fromUser is true when the save button asked for it.
        /// </summary>
        public async Task<Error> SaveTest_V2_async(Ensayo_extended _ensayo, bool _fromUser)
        {
            Error err = new Error();
            try
            {
                var e = _ensayo.Ensayo;
                Stations estacion = await servicesStations.BuscarOAñadeSations(e.NombreEstacion ?? string.Empty);
                Breakers interruptor = await servicesBreakers.BuscarOAñadeBreakers(e.NombreCircuito ?? string.Empty, estacion);
                TestPlan plan = await servicesTestPlan.BuscarOAñadeTestPlan(e.RefInterrtptor ?? string.Empty, interruptor);

                Test test = new DBUtilTest().CreateDBtest(_ensayo);
                test.IdTestPlan = plan.Id;
                test.Name = e.NombreEstacion + " - " + e.NombreCircuito;
                test.Date = DateTime.Now;

                await servicesTests.Agregar(test);
            }
            catch (Exception ex)
            {
                err.setError(ex);
                TraceLog.Write(ex);
            }
            return err;
        }
    }
}
