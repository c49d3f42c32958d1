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
            setValuesForResistance(_ensayo);
        }

        internal void setValuesForResistance(Ensayo_extended _ensayo)
        {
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
            for (int i = 0; i < resistencias.Length; i++)
                resistencias[i].Text = string.Format("R{0}: {1}", i + 1, SIN_DATOS);
        }
    }
}
