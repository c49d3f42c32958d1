// Stand-in for Refractored.FabControl: the floating action button as a plain Forms view whose
// Clicked the host's touch raises.
using System;
using Xamarin.Forms;

namespace Refractored.FabControl
{
    public enum FloatingActionButtonSize
    {
        Normal,
        Mini,
    }

    public class FloatingActionButtonView : View
    {
        public string ImageName { get; set; }
        public Color ColorNormal { get; set; }
        public Color ColorPressed { get; set; }
        public bool HasShadow { get; set; }
        public FloatingActionButtonSize Size { get; set; }

        public event EventHandler Clicked;

        /// <summary>What a touch on the button does.</summary>
        public void SendClicked()
        {
            if (IsEnabled) Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
