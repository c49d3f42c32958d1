/*
 * Shows a test's results as lines of text. setValues chooses the layout: a time test with a
 * decoded SectorViewer gets one line per contact with its timed transitions, plus the coil current
 * peaks. Any other test gets the three static contact resistances. The time lines go into a second
 * stack that is created once and refilled on each call.
 */
using LANDABEX.classes.IOChannel;
using Xamarin.Forms;

namespace LANDABEX.Controles.TestRun
{
    /// <summary>
    /// The results of a test: the static resistance of each main contact, as the test holds it
    /// (Rcnt1..3 of its header).
    /// </summary>
    public class ctrlTestDataResults : StackLayout
    {
        const string SIN_DATOS = "---";
        Label[] resistencias;

        public ctrlTestDataResults()
        {
            Orientation = StackOrientation.Vertical;
            resistencias = new Label[3];
            for (int i = 0; i < resistencias.Length; i++)
            {
                resistencias[i] = new Label { FontSize = 20, TextColor = Color.Navy };
                Children.Add(resistencias[i]);
            }
            clearData();
        }

        internal void setValues(Ensayo_extended _ensayo)
        {
            // TypeTest 0 is the time test, the value ControladorTest gives file tests. Without a
            // decoded SectorViewer the resistance lines are shown instead.
            if (_ensayo.TypeTest == 0 && _ensayo.SectorviewerOwner != null)
                setValuesForTime(_ensayo);
            else
                setValuesForResistance(_ensayo);
        }

        // Channels of SectorViewer.DatoDig (main contacts 1-3, aux 1-2) and their names.
        static readonly int[] CANALES = { 2, 3, 4, 0, 1 };
        static readonly string[] NOMBRES = { "Main 1", "Main 2", "Main 3", "Aux 1", "Aux 2" };

        /// <summary>
        /// A time test: each contact's transitions in order, the state it went to and when (ms from
        /// the operation command), then the close and trip coil current peaks.
        /// </summary>
        internal void setValuesForTime(Ensayo_extended _ensayo)
        {
            VBDataStruct.SectorViewer sv = _ensayo.SectorviewerOwner;
            foreach (Label l in resistencias)
                l.IsVisible = false;
            // The stack is created on the first time test and then reused. Clearing it drops the
            // previous test's lines, so repeated calls do not pile up.
            if (tiempos == null)
            {
                tiempos = new StackLayout { Orientation = StackOrientation.Vertical };
                Children.Add(tiempos);
            }
            tiempos.Children.Clear();
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            for (int i = 0; i < CANALES.Length; i++)
            {
                int canal = CANALES[i];
                string texto = NOMBRES[i] + ":";
                // Opr holds one character per transition, and the loop stops at the shorter of
                // Posicion and Opr's length so neither is overrun. With Posicion 2 and TmpAuxCnt
                // holding 32.0 and 45.5, the line reads "Main 1: <Opr[0]> 32.0 ms <Opr[1]> 45.5
                // ms".
                string opr = sv.PtConct[canal].Opr ?? "";
                for (int k = 0; k < sv.PtConct[canal].Posicion && k < opr.Length; k++)
                    texto += " " + opr[k] + " " + sv.TmpAuxCnt[canal, k].ToString("0.0", ci) + " ms";
                // Posicion 0 means the decoder recorded no transition on this channel, so "---"
                // stands in the line.
                if (sv.PtConct[canal].Posicion == 0)
                    texto += " " + SIN_DATOS;
                tiempos.Children.Add(new Label { FontSize = 18, TextColor = Color.Navy, Text = texto });
            }
            // The peaks come from GetIcMax and GetIoMax and are printed with two decimals in the
            // invariant culture.
            tiempos.Children.Add(new Label { FontSize = 18, TextColor = Color.Navy, Text = "Ic max: " + sv.GetIcMax().ToString("0.00", ci) + " A" });
            tiempos.Children.Add(new Label { FontSize = 18, TextColor = Color.Navy, Text = "Io max: " + sv.GetIoMax().ToString("0.00", ci) + " A" });
        }

        StackLayout tiempos;

        internal void setValuesForResistance(Ensayo_extended _ensayo)
        {
            // A null Rcnt string becomes empty before ValorResistencia and getUnit give the number
            // and unit printed after "R1:", "R2:" and "R3:".
            string[] valores = { _ensayo.Ensayo.Rcnt1, _ensayo.Ensayo.Rcnt2, _ensayo.Ensayo.Rcnt3 };
            for (int i = 0; i < resistencias.Length; i++)
            {
                string valor = valores[i] ?? "";
                resistencias[i].Text = string.Format("R{0}: {1} {2}", i + 1,
                    _ensayo.Ensayo.ValorResistencia(valor), _ensayo.Ensayo.getUnit(valor));
            }
        }

        internal void clearData()
        {
            // The constructor calls this too, so the labels read "R1: ---" and so on before any
            // test is set.
            for (int i = 0; i < resistencias.Length; i++)
                resistencias[i].Text = string.Format("R{0}: {1}", i + 1, SIN_DATOS);
        }
    }
}
