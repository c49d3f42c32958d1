/*
 * Fixed option lists for breaker fields, each a public static string array that callers can index
 * or offer as choices. The arrays are writable, so a change made by one caller is seen by every
 * other reader.
 */
namespace DBManager.classes.Modelos
{
    public class BreakerContants
    {
         
        /// <summary>
        /// Six phase-labelling schemes: five join three names with '-', and the last uses ','.
        /// </summary>
        public static string[] PHASE_NAMES = { "A-B-C", "L1-L2-L3", "R-S-T", "U-V-W", "R-Y-B", "0,4,8" };
        public static string[] INSTALLATION = { "INDOOR", "OUTDOOR" };
        public static string[] CIRCUIT_BREAKER_TYPE = { "Bulk Oil Circuit breaker (OCB)", "Minimum Oil Circuit Breakers (MOCB)", "Vacuum Circuit Breaker (VCB)", "Live Tank SF6 Circuit Breaker", "Dead Tank SF6 Circuit Breaker", "Gas Insulated Switchgear (GIS)", "Air-Blast Circuit Breaker (ABCB)", "Air Circuit Breaker (ACB)", "Generator Circuit Breaker", "Withdrawable Circuit Breaker (WCB)", "Fixed Circuit Breaker (FCB)" };
        public static string[] ARC_EXTINGUISHING_MEDIUM = { "SF6", "SF6-N2", "SF6-CF4", "CO2", "OIL", "VACCUM", "AIR" };
        public static string[] RATED_FILLING_GAS_PRESSURE = { "PA", "KPA", "BAR", "PSI" };
        public static string[] TOTAL_MASS = { "KG", "LBS", "T" };
        public static string[] CLASSIFICATION = { "M2", "C2", "E2" };
        public static string[] ENERGY_STORAGE_SYSTEM = { "SPRING", "HYDRAULIC", "MAGNETIC", "PNEUMATIC" };
    }
}
