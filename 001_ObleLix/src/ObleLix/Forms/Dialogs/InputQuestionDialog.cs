using System.Threading.Tasks;
using Xamarin.Forms;

namespace ObleLix.Forms.Dialogs
{
    /// <summary>
    /// Asks the user for a text over the page's grid (SELLEZO.Dialog's input box) and takes the
    /// box away once it is answered.
    /// </summary>
    public class InputQuestionDialog
    {
        public async Task<SELLEZO.dataPass> ShowInputQuestionDlg(Grid parent_, string sheader, string squestion, string svalue, int _lengthString)
        {
            SELLEZO.dataPass dp = await new SELLEZO.Dialog().ShowInputQuestionDlg(parent_, sheader, squestion, svalue, _lengthString);
            SELLEZO.Dialog.DisposeDLG(parent_);
            return dp;
        }
    }
}
