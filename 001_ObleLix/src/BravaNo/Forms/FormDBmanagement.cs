/*
 * Builds the five buttons of the databases page on an inner grid: the Boton helper gives each one
 * a relative font size, its own color and white text, and AddControls2Grid lays them out in two
 * rows inside the first cell of the page grid.
 */
using ObleLix.clases.Utils;
using ObleLix.Controles;
using ObleLix.Forms;
using Xamarin.Forms;

namespace BravaNo.Forms
{
    /// <summary>
    /// The databases page: create, open, close and delete database files, and the list of the
    /// tests stored in the open one. Its controller enables the buttons by the database state.
    /// </summary>
    public class FormDBmanagement : FormCloseBase
    {
        /// <summary>
        /// These button fields stay null until AddControls2Grid creates them, so handlers can be
        /// attached only after it has run.
        /// </summary>
        internal SELLEZOButton bCreateNewDB;
        internal SELLEZOButton bOpenDB;
        internal SELLEZOButton bClose;
        internal SELLEZOButton bDelete;
        internal SELLEZOButton bImportTestFromDB;

        public FormDBmanagement() : base()
        {
        }

        protected override void AddControls2Grid()
        {
            bCreateNewDB = Boton("New database", Color.DarkGreen);
            bOpenDB = Boton("Open database", Color.DarkCyan);
            bClose = Boton("Close database", Color.DarkCyan);
            bDelete = Boton("Delete databases", Color.DarkRed);
            bImportTestFromDB = Boton("Stored tests", Color.DarkCyan);

            Grid botones = new Grid { Padding = SizeUtils.RequestWidth(20), RowSpacing = 10, ColumnSpacing = 10 };
            // Children.Add takes the column, then the row: three buttons go on row 0 and two on
            // row 1, leaving that row's third cell empty.
            botones.Children.Add(bCreateNewDB, 0, 0);
            botones.Children.Add(bOpenDB, 1, 0);
            botones.Children.Add(bClose, 2, 0);
            botones.Children.Add(bDelete, 0, 1);
            botones.Children.Add(bImportTestFromDB, 1, 1);
            grid.Children.Add(botones, 0, 0);
        }

        private SELLEZOButton Boton(string _text, Color _color)
        {
            SELLEZOButton b = SELLEZOButton.Factory(_text, FontUtils.getRelativeFontSize(UIConstant.SMCBUTTON_FONTSIZE_1));
            b.setMainColor(_color);
            b.TextColor = Color.White;
            return b;
        }
    }
}
