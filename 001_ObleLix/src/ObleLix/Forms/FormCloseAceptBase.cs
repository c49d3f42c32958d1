using ObleLix.clases.Utils;
using ObleLix.Controles;
using LANDABEX.clases.Traduccion;

namespace ObleLix.Forms
{
    /// <summary>
    /// Close page whose bottom bar offers Accept (bacept) beside Cancel: Cancel leaves without
    /// raising FirePushedAcceptButton.
    /// </summary>
    public class FormCloseAceptBase : FormCloseBase
    {
        internal SELLEZOButton bcancel;

        public FormCloseAceptBase() : base()
        {
            bacept.Text = translate.getOk();
            bcancel = SELLEZOButton.Factory(translate.getCancel(), FontUtils.getRelativeFontSize(UIConstant.SMCBUTTON_FONTSIZE_1), idBig: false);
            bcancel.Clicked += async (s, e) => { await Navigation.PopAsync(); };
            slButtons.Children.Insert(0, bcancel);
        }
    }
}
