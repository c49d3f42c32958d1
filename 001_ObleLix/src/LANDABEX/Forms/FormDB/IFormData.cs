/*
 * Contract for form views that set their title, receive a data object of any type, and toggle a
 * no-selection label.
 */
using OxyPlot;
using OxyPlot.Axes;
using static OxyPlot.Axes.Axis;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

using VBDataStruct;
using ObleLix.Forms;
using LANDABEX.classes;
using Rectangle = Xamarin.Forms.Rectangle;
using FormView = Xamarin.Forms.View;
using Application = Xamarin.Forms.Application;

namespace LANDABEX.Forms.FormDB
{
    public interface IFormData {
        void setTitle();
        void SetData(object _data);
        void setLabelNoSelectionVisible(bool visible);
    }
}
