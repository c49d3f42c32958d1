/*
 * Builds a database browsing page on a 3 by 3 grid: back and next arrows top left, an index image,
 * a bold header, and a list area where a station list and a hidden breaker list share the same
 * cells. The add and delete buttons go into a floating menu attached to the grid, not into grid
 * cells. That menu's layout is refreshed once every other child is in place.
 */
using ObleLix.clases.Utils;
using ObleLix.Controles;
using PrilaFen.Controls;
using Shared.Controls;
using Xamarin.Forms;

namespace LANDABEX.FormDB
{
    public class FormDBList : ObleLix.Forms.BaseContentPage
    {
        Grid grid;
        internal SELLEZOButton bAdd;
        internal SELLEZOButton bDelete;

        internal SELLEZOImageButton buttonBack;
        internal SELLEZOImageButton buttonNext;
        internal Image Indeximage;
        internal Label Header;

        FloatingButtonMenu b_;
        internal CustomList<DBManager.classes.Modelos.Stations> ListStations;
        internal CustomList<DBManager.classes.Modelos.Breakers> ListBreakers;
        internal CustomList<DBManager.classes.Modelos.TestPlan> ListTestplan;
        internal CustomList<DBManager.classes.Modelos.Test> ListTests;

        /// <summary>
        /// The grid field must be assigned before createControls runs, because that method adds
        /// children to the field itself and builds the floating menu on it.
        /// </summary>
        public FormDBList()
        {
            grid=Shared.Controls.GridFactory.createGrid(3, 3, new double[] { 0.8, 0.6, 10 }, new double[] { 8, 2, 0.02 });
            createControls(grid);
            Content=grid;
        }


        protected void createControls(Grid _grid)
        {

            StackLayout slayout = new StackLayout
            {
                Orientation=StackOrientation.Horizontal,
                Padding=2
            };

            int size = 50;

            // Both action buttons get a relative font size and a scaled width, then are handed to
            // the floating menu instead of the grid.
            bAdd=SELLEZOButton.Factory(clases.Traduccion.translate.get(230),FontUtils.getRelativeFontSize(14),"",false,SELLEZOButton.ENUM_TYPE_IMG.png);
            bAdd.TamañoModificable=true;
            bAdd.WidthRequest=SizeUtils.RequestWidth(100);
            bDelete=SELLEZOButton.Factory(clases.Traduccion.translate.get(231),FontUtils.getRelativeFontSize(14),"",false,SELLEZOButton.ENUM_TYPE_IMG.png);
            bDelete.WidthRequest=SizeUtils.RequestWidth(100);
            bDelete.TamañoModificable=true;

            bAdd.setMainColor(Color.DarkGreen);
            bDelete.setMainColor(Color.DarkGreen);

            b_=new FloatingButtonMenu(grid);
            b_.setImage("menu24");
            b_.setWidth(240);
            b_.Add(bAdd);
            b_.Add(bDelete);



            buttonBack=new SELLEZOImageButton
            {
                BackgroundColor=Color.Transparent,
                ImageSource="arrowleft",
                HeightRequest=size,
                WidthRequest=size
            };



            buttonNext=new SELLEZOImageButton
            {
                BackgroundColor=Color.Transparent,
                ImageSource="arrowright",
                HeightRequest=size,
                WidthRequest=size
            };
            buttonBack.ImageName="goback24";
            buttonNext.ImageName="gonext24";
            buttonBack.CornerRadius=15;
            buttonNext.CornerRadius=15;
            buttonNext.BorderColor=Color.Black;

            slayout.Children.Add(buttonBack);
            slayout.Children.Add(buttonNext);
            slayout.WidthRequest=size;
            slayout.HeightRequest=size;

            grid.Children.Add(slayout,0,0);


            Indeximage=new Image();
            Indeximage.Source="breaker2";
            Header=new Label
            {
                Text="Station",
                FontAttributes=FontAttributes.Bold,
                FontSize=20,
                TextColor=Color.Maroon
            };

            // Grid.Children.Add(view, left, right, top, bottom) uses exclusive ends: the image
            // covers column 1 over rows 0 and 1, and the header sits in column 0 of row 1.
            grid.Children.Add(Indeximage,1,2,0,2);
            grid.Children.Add(Header,0,1,1,2);

            ListStations=new CustomList<DBManager.classes.Modelos.Stations>();
            // Stations and breakers lists are stacked in the same cells, columns 0 and 1 of row 2;
            // breakers start hidden so stations show first, and switching lists means flipping
            // IsVisible on both.
            grid.Children.Add(ListStations,0,2,2,3);

            ListBreakers=new CustomList<DBManager.classes.Modelos.Breakers>();
            grid.Children.Add(ListBreakers,0,2,2,3);
            ListBreakers.IsVisible=false;

            // A dim gray strip down column 2 across all three rows acts as a divider.
            grid.Children.Add(new BoxView() { Color=Color.DimGray,WidthRequest=0.1 },2,3,0,3);


            // Called last so the floating menu is laid out after every other child is in the grid.
            ShowFloatingButton();

        }

        protected void ShowFloatingButton()
        {
            // Does nothing when the menu has not been created.
            b_?.UpdateLayoutInParent();

        }
    }
}
