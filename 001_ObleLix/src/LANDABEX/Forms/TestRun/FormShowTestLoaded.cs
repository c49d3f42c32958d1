/*
 * Reuses the time test run page as a read-only viewer: the constructor hides the run, save and
 * settings controls and removes save and settings from the floating menu.
 */
using System.Collections.Generic;

namespace LANDABEX.Forms.TestRun
{
    public class FormShowTestLoaded: FormTimeTestRun
    {
        public FormShowTestLoaded()
        {
            setModeViewer();
        }

        protected void setModeViewer()
        {

            HeaderIndicator.IsVisible=false;
            bsettings.IsVisible=false;
            bSave.IsVisible=false;
            bStart.IsVisible=false;
            bStop.IsVisible=false;

            b_.Remove(bSave);
            b_.Remove(bsettings);
        }

        protected override Xamarin.Forms.Grid CreateGrid()
        {
            grid=base.CreateGrid();
            // The near-zero star weight collapses the first row.
            grid.RowDefinitions[0].Height=new Xamarin.Forms.GridLength(0.000002,Xamarin.Forms.GridUnitType.Star);
            return grid;

        }
    }
}
