/*
 * Checks two pieces of the binary test data code: SectorViewer decoding a contact-status sample
 * buffer into transition times, and a Sector exported to text and loaded back field by field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VBDataStruct;
using Xunit;

namespace LANDABEX.Tests
{
    public class DataStructTests
    {
        [Fact]
        public void ContactStatusBufferGivesTransitionTimes()
        {
            // 200 ms record at 10 samples/ms; main contact 1 (bits 0-1) closes and aux 1 (bit 6)
            // closes at sample 500; the debounce window is 10 samples.
            var datos = new List<byte>();
            // 2001 samples, index 0 to 2000; the value changes at index 500.
            for (int i = 0; i <= 2000; i++)
                datos.Add(i < 500 ? (byte)0x3F : (byte)0x7C);
            var ensayo = new HAD_CON_GEN.Ensayos_Comprimidos { RecLength = 0, Debounce = 2 };
            var viewer = new SectorViewer();

            Assert.True(viewer.ProcesaDatosBinarios(datos, ensayo));

            Assert.Equal("C", viewer.PtConct[2].Opr);
            // The third argument is the xUnit rounding precision: the time is compared to 3
            // decimal places.
            Assert.Equal(49.9f, viewer.TmpAuxCnt[2, 0], 3);
            Assert.Equal("C", viewer.PtConct[0].Opr);
            Assert.Equal("", viewer.PtConct[3].Opr);
        }

        [Fact]
        public void SectorExportThenLoadGivesTheSameTest()
        {
            var sector = new HAD_CON_GEN.Sector();
            sector.Inicializa();
            sector.NEnsayos = 1;
            sector.Fat[0, 0] = 1;
            sector.Fat[0, 1] = 5;
            var ens = sector.Ensayo[0];
            ens.DatosBin = Enumerable.Range(0, 128).Select(i => (byte)i).ToArray();
            ens.Modelo = "M700"; ens.ID_Operador = "OP1"; ens.RefInterrtptor = "REF9";
            ens.Fabricante = "ACME"; ens.NombreEstacion = "North"; ens.NombreCircuito = "L1";
            ens.Operacion = 1; ens.RecLength = 2; ens.Debounce = 3;
            ens.DurClose = 300; ens.DurOpen = 120; ens.Interval1 = 50;
            ens.Rcnt1 = "123.45"; ens.Fecha = "13/12/26"; ens.Hora = "18:49";
            ens.NumFabricacion = 258;
            var sb = new StringBuilder();
            string eeprom = "";

            // Exports the single test of this sector into sb.
            Assert.Equal(1, HAD_CON_GEN.ExportarDatos(ref sector, ref sb, ref eeprom));

            // Each exported line is trimmed of whitespace and surrounding quotes before it is
            // parsed.
            var lineas = sb.ToString().Split('\n').Select(l => l.Trim().Trim('"')).ToList();
            var leido = new HAD_CON_GEN.Sector();
            leido.Inicializa();
            // LoadFat reads the table from the line that starts "Ln: 255"; the table set above
            // with one test gives NEnsayos 1.
            leido.LoadFat(lineas.First(l => l.StartsWith("Ln: 255")));
            Assert.Equal(1, leido.NEnsayos);
            // The first five lines are passed as the compressed test.
            leido.LoadCompressTest(lineas.Take(5).ToList());
            var r = leido.Ensayo[0];
            Assert.Equal(ens.DatosBin, r.DatosBin);
            Assert.Equal(("M700", "OP1", "REF9", "ACME", "North", "L1"),
                (r.Modelo, r.ID_Operador, r.RefInterrtptor, r.Fabricante, r.NombreEstacion, r.NombreCircuito));
            Assert.Equal((1, 2, 3, 300, 120, 50), ((int)r.Operacion, (int)r.RecLength, (int)r.Debounce, (int)r.DurClose, (int)r.DurOpen, (int)r.Interval1));
            // On load, Rcnt1 gets "Ω" added to the exported "123.45", and NumFabricacion comes
            // back as the double 258.
            Assert.Equal(("123.45Ω", "13/12/26", "18:49", 258d), (r.Rcnt1, r.Fecha, r.Hora, r.NumFabricacion));
        }
    }
}
