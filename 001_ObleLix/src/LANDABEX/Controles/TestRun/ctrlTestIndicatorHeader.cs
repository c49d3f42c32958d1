using LANDABEX.classes.Settings;
using LANDABEX.Forms.OpenClose;
using Xamarin.Forms;

namespace LANDABEX.Controles.TestRun
{
    /// <summary>
    /// Header of a test run page: the test status (testStatus) and the states of the three main
    /// contacts and the two auxiliaries as the instrument streams them.
    /// </summary>
    public class ctrlTestIndicatorHeader : StackLayout
    {
        internal IndicatorHeaderControl testStatus;
        Label contactos;

        public ctrlTestIndicatorHeader()
        {
            Orientation = StackOrientation.Vertical;
            testStatus = new IndicatorHeaderControl();
            contactos = new Label { TextColor = Color.Navy };
            Children.Add(testStatus);
            Children.Add(contactos);
        }

        internal void setContactStatus(HardwareStatus _status)
        {
            contactos.Text = string.Format("C1 {0}  C2 {1}  C3 {2}  AUX1 {3}  AUX2 {4}",
                Estado(_status.Contact1), Estado(_status.Contact2), Estado(_status.Contact3),
                _status.Aux1 != 0 ? "ON" : "OFF", _status.Aux2 != 0 ? "ON" : "OFF");
        }

        static string Estado(byte _contact)
        {
            switch (_contact)
            {
                case HardwareStatus.CLOSED:
                    return "closed";
                case HardwareStatus.PREINJECTION:
                    return "R";
                default:
                    return "open";
            }
        }

        internal void Dispose()
        {
            Children.Clear();
        }
    }
}
