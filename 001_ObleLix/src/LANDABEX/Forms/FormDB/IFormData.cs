using OxyPlot;
using OxyPlot.Axes;
using SELLEZO.Scope;
using ObleLix.StoreControlsLayout;
using GuiResolution.Components;
using static OxyPlot.Axes.Axis;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

using static LANDABEX.XamlExtensions;
using GuiResolution.global;
using VBDataStruct;
using Forms.classes;
using ObleLix.Forms;
using ObleLix.Sound;
using LANDABEX.classes;
using Rectangle = Xamarin.Forms.Rectangle;
using FormView = Xamarin.Forms.View;
using ObleLix.Scope;
using Seltetec.Scope;
using Application = Xamarin.Forms.Application;
using Point = OxyPlot.Point;
using ScreenElementGraph = Seltetec.Scope.ScreenElementGraph;

namespace LANDABEX.Forms.FormDB
{
    /// <summary>
    /// SetData takes an untyped object, so each implementer must cast it to the type it expects.
    /// setTitle and the no-selection label are refreshed separately.
    /// </summary>
    public interface IFormData {
        void setTitle();
        void SetData(object _data);
        void setLabelNoSelectionVisible(bool visible);
    }
}
