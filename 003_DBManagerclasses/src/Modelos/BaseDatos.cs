/*
 * Entity Framework Core context over a SQLite file, with tables for stations, breakers, test
 * plans, tests and a model record. OpenOrCreate stores the file path and, once per process until
 * Close, points the connection at that file and builds the schema if the file is missing. OpenComm
 * and CloseComm wrap the raw connection so that ExistsTable can query sqlite_master directly. The
 * state properties read that same connection.
 */
using System;
using System.IO;
using System.Linq;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using System.Data;

namespace DBManager.classes.Modelos
{
    public  class BaseDatos:DbContext
    {
        
        public const string EXTENSION_DB = ".dbx";
        public DbSet<Stations> Stations { get; set; }
        public DbSet<Breakers> Breakers { get; set; }
        public DbSet<TestPlan> TestPlans { get; set; }
        public DbSet<Test> Tests { get; set; }
        public DbSet<ModelDB> ModeloBD { get; set; }

        protected string nombreDB = string.Empty;
        /// <summary>
        /// Setting the full path also refreshes NombreBDOnlyName, so 'dir/plant.dbx' gives
        /// 'plant.dbx'; null or empty clears it.
        /// </summary>
        public string NombreBD
        {
            get
            {
                return nombreDB;
            }
            set
            {
                 nombreDB = value;
                 NombreBDOnlyName = string.IsNullOrEmpty(value) ? string.Empty : Path.GetFileName(value);
            }
        }
        public string NombreBDOnlyName { get; protected set; } =string.Empty;
        public BaseDatos()
        {}

        /// <summary>
        /// Opens only when the connection is not already open, so ExistsTable can call it whatever
        /// the current state is.
        /// </summary>
        public void OpenComm()
        {
            if (!IsDBOpen)
                this.Database.GetDbConnection().Open();
        }

        public void CloseComm()
        {
            if (IsDBOpen)
                this.Database.GetDbConnection().Close();

        }
        /// <summary>
        /// Reads table names until the first one that contains _table as a substring, so asking for
        /// 'Test' also matches 'TestPlans'. Any exception returns false. The finally block closes
        /// the connection even if it was open before the call.
        /// </summary>
        public bool ExistsTable(string _table)
        {
            bool result = false;
            try
            {
                OpenComm();
                var cmd = Database.GetDbConnection().CreateCommand();
                cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
                using (var reader = cmd.ExecuteReader())
                {
                    while (!result && reader.Read())
                        result = !reader.IsDBNull(0) && reader.GetString(0).Contains(_table);
                }
            }
            catch
            {
                result = false;
            }
            finally
            {
                CloseComm();
            }

            return result;
        }

        /// <summary>
        /// Create sets this from IsDBOpen at that moment; later opens or closes do not update it.
        /// </summary>
        public bool IsOpen { get; set; }
        
        public bool IsDBOpen
        {
            get
            {

                return Database.GetDbConnection().State == ConnectionState.Open;
            }
        }

        public ConnectionState DBStatus
        {
            get
            {
                return Database.GetDbConnection().State;
            }
        }

        public void OpenOrCreate(string _filename)
        {
          NombreBD = _filename;
          Create();
        }

        /// <summary>
        /// Static, so the guard is shared by every BaseDatos instance: after one instance runs
        /// Create, the others skip it until some instance calls Close.
        /// </summary>
        private static bool _created = false;
        protected void Create()
        {
            if (!_created)
            {
                _created = true;
                // Sets the path directly on the connection so that it matches NombreBD even if the
                // options were built earlier.
                Database.GetDbConnection().ConnectionString = "Data Source=" + this.NombreBD + ";";
                // The schema is built only for a new file; an existing file is used as it is.
                if (!File.Exists(NombreBD))
                    Database.EnsureCreated();
                IsOpen = IsDBOpen;
            }
        }

        /// <summary>
        /// Resetting _created and the name lets the next OpenOrCreate configure a different file.
        /// </summary>
        public void Close()
        {
            Database.GetDbConnection().Close();
            _created = false;
            NombreBD = string.Empty;
             
        }

        /// <summary>
        /// EF reads NombreBD here when it configures the context, so the name must be set before
        /// the context is first used.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite("Data Source=" + this.NombreBD + ";");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
         
        }
    }
}
