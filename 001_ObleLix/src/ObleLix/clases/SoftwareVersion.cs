/*
 * Reads the executing assembly's version once and caches it. Device_software gives the full
 * four-part version, and Device_software_3First gives the first three parts.
 */
using System;

namespace ObleLix.clases
{
    public class SoftwareVersion
    {
        private static System.Reflection.AssemblyName Ensamblado = null;
        protected static string V_software = System.String.Empty;
        protected static string V_software_3First = System.String.Empty;


        /// <summary>
        /// The AssemblyName is fetched on first use and reused afterward. There is no lock, so
        /// concurrent first calls may each fetch it.
        /// </summary>
        public static System.Reflection.AssemblyName Devolver_ensamblado()
        {
            if (Ensamblado == null)
            {
                System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
                Ensamblado = a.GetName();
            }
            return Ensamblado;
        }

        public static string Device_software
        {
            get { if (V_software == System.String.Empty)
                {
                    V_software = Devolver_ensamblado().Version.ToString();
                }
                return V_software;
            }
        }
        public static string Device_software_3First
        {
            get
            {
                if (V_software_3First == System.String.Empty)
                {
                    System.Version version = Devolver_ensamblado().Version;
                    V_software_3First = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
                }
                return V_software_3First;
            }
        }
    }
}
