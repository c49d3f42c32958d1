/*
 * Entity for one circuit breaker row. It holds nameplate data, rated values, operating mechanism
 * details, and coil and motor supply settings. Its property initialisers supply the defaults for a
 * new object. Each breaker points to its station through IdStation, which ServiceBreakers filters
 * on. Initialize builds a default name from Id and stamps the current time, so the name only
 * carries a real number once the database has assigned Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
 
namespace DBManager.classes.Modelos
{
    public class Breakers
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        /// <summary>
        /// Before the row is saved, Id is still 0, so the name reads 'Circuit breaker 0'. After
        /// SaveChanges sets the generated Id, for example 12, a second call gives 'Circuit breaker
        /// 12'.
        /// </summary>
        public void Initialize()
        {
            Name = string.Format("Circuit breaker {0}", Id);
            Date = DateTime.Now;
        }
        public string Name { get; set; } = string.Empty;
        public DateTime Date { get; set; }
        public bool CommentToReport { get; set; }

        public string Feeder { get; set; } = string.Empty;
        public string Installation { get; set; } = string.Empty;
        public string PhaseNames { get; set; } = string.Empty;
        public string PhaseName1 { get; set; } = string.Empty;
        public string PhaseName2 { get; set; } = string.Empty;
        public string PhaseName3 { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;

        public string Manufacturer { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        public double YearOfManufacturer { get; set; } = 2000;
        public string TYpeDesignation { get; set; } = string.Empty;
        /// <summary>
        /// Holds the Id of the owning Stations row. ServiceBreakers looks up and deletes breakers
        /// by this value, and ServiceBreakers.BuscarOAñadeBreakers fills it when it adds a breaker.
        /// </summary>
        [ForeignKey("StationForeignKey")]
        public int IdStation { get; set; }
        public string CircuitBreakerType { get; set; } = string.Empty;
        public string ArcExtinguishMedium { get; set; } = string.Empty;
        public double RatedVoltage { get; set; } = 1;
        public double RatedLightning { get; set; } = 1;
        public double RatedFrequency { get; set; } = 1;
        public double RatedNormalcurrent { get; set; } = 1;
        public double RatedShortCircuitbreakingCurrent { get; set; } = 1;
        public double RatedshortTimeWithstandCurrent { get; set; } = 1;
        public double RatedDurationShortCircuit { get; set; } = 1;
        public uint RatedfillingGasPressure { get; set; } = 1;
        public uint RatedfillingGasPressureUnit1 { get; set; } = 1;
        public uint RatedfillingGasPressureUnit2 { get; set; } = 1;
        public string TotalMass { get; set; } = string.Empty;
        public string TotalMassUnit { get; set; } = string.Empty;
        public string MassOfSelected { get; set; } = string.Empty;
        public string MassOfSelectedUnit { get; set; } = string.Empty;
        public string VolumnofSelected { get; set; } = string.Empty;
        public string VolumnofSelectedUnit { get; set; } = string.Empty;
        public string Classification { get; set; } = string.Empty;
        public string OMEnergyStorageSystem { get; set; } = string.Empty;
        public string OMTypeDesignation { get; set; } = string.Empty;
        public string OMSerialNumer { get; set; } = string.Empty;


        public bool Preinsertion_Resitors { get; set; }

        /// <summary>
        /// Opening and Closing default to 1, and the five AC flags below default to 0; all are
        /// stored as single bytes.
        /// </summary>
        public byte Opening { get; set; } = 1;
        public byte Closing { get; set; } = 1;
        public byte OpeningCoin1AC { get; set; } = 0;
        public byte OpeningCoin2AC { get; set; } = 0;
        public byte ClosingCoin1AC { get; set; } = 0;
        public byte ClosingCoin2AC { get; set; } = 0;
        public byte MotorAC { get; set; } = 0;

        /// <summary>
        /// Each coil and the motor has a value and a frequency, defaulting to 125 and 50.
        /// </summary>
        public double OpeningCoin1 { get; set; } = 125;
        public double OpeningCoin2 { get; set; } = 125;
        public double OpeningCoin1Freq { get; set; } = 50;
        public double OpeningCoin2Freq { get; set; } = 50;

        public double ClosingCoin1 { get; set; } = 125;
        public double ClosingCoin2 { get; set; } = 125;
        public double ClosingCoin1Freq { get; set; } = 50;
        public double ClosingCoin2Freq { get; set; } = 50;
        public double Motor { get; set; } = 125;
        public double MotorFreq { get; set; } = 50;
    }
}
