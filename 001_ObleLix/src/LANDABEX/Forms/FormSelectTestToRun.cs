/*
 * Shows the list of tests the user can start, with a bold header on top and a settings button in a
 * floating menu. CreateGrid adds a short header row above a list row ten times taller.
 * AddControls2Grid fills those rows and then calls LoadTests to add entries. Each entry is a
 * TestModel added to TestList's observable collection, which the ListView renders through TestRow
 * cells. Each cell copies the image, name and description when its binding context is set.
 */
using ObleLix.Controles;
using System;
using static ObleLix.MVC;
using PrilaFen.Controls;
using ObleLix.Forms;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using ObleLix.clases.Utils;

namespace LANDABEX.Forms
{
    public class FormSelectTestToRun:FormCloseBase
    {
        internal Label Header;
        internal TestList listOfTest;
        internal FloatingButtonMenu b_;
        internal SELLEZOButton bsettings;
        const int SIZE_BT = 150;

        public FormSelectTestToRun() 
        {
            // Sets the page title from translated text once at construction.
            Cargar_cadenas();
        }
        public override void Cargar_cadenas()
        {
            this.setTitle(controladorTraduccion.get(5));
 
        }
        protected override Grid CreateGrid()
        {
            base.CreateGrid();
            // Rows weighted 1 to 10 give the header a tenth of the list's height.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1,GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10,GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star) });
            grid.Padding=new Thickness(20,2,20,2);

            return grid;
        }
        protected override void AddControls2Grid()
        {
            Header=new Label
            {
                HorizontalTextAlignment=TextAlignment.Start,
                FontSize=24,
                FontAttributes=FontAttributes.Bold,
                TextColor=Color.Maroon
            };

           listOfTest = new TestList();
            // Fixed 100-unit rows match the height each TestRow sets for itself, so every row is
            // the same size.
            listOfTest.RowHeight=100;
           listOfTest.HasUnevenRows=false;

            Header.Text=controladorTraduccion.get(43).ToUpper()+":";

            b_=new FloatingButtonMenu(gridbase);
            b_.setImage("menu24.png");
            b_.setWidth(120);

            bsettings=new SELLEZOButton();
            bsettings.ImageSource="sett";
            bsettings.setMainColor(Color.DarkCyan);

            bsettings.WidthRequest=150;
            b_.Add(bsettings);

            grid.Children.Add(Header,0,0);
            grid.Children.Add(listOfTest,0,1);

            // Tests are loaded only after the list has been created and placed, since LoadTests
            // adds straight into listOfTest.
            LoadTests();

        }

        protected void LoadTests()
        {
            TestModel test_model = new TestModel();
            // Id takes one of TestModel's constants so a chosen row can be told apart without
            // relying on its translated display text.
            test_model.Id=TestModel.TIME_TEST;
            test_model.Img="Testtime";
            test_model.Name=clases.Traduccion.translate.get(42).ToUpper();
            test_model.Description=clases.Traduccion.translate.get(76);
            listOfTest.Add(test_model);

            // The time test is always offered; the resistance test only when the hardware is not a
            // 600 model, so those units list a single entry.
            if(!Seltetec.Versiones_hardware.Is600Model)
            {
                test_model=new TestModel();
                test_model.Id=TestModel.RESISTANCE_TEST;
                test_model.Img="resistor";
                test_model.Name=clases.Traduccion.translate.get(94).ToUpper();
                test_model.Description=clases.Traduccion.translate.get(90);
                listOfTest.Add(test_model);
            }



        }
    }

    public class TestList: ListView
    {
        /// <summary>
        /// Bound as ItemsSource, so each Add raises a collection change and the ListView shows the
        /// new row without resetting its source.
        /// </summary>
        ObservableCollection<TestModel> lista;

        public TestList()
        {

            lista=new ObservableCollection<TestModel>();
            ItemsSource=lista;
            ItemTemplate=new DataTemplate(typeof(TestRow));
        }

        void CreateVisualStates()
        {

        }

        public void Add(TestModel _data)
        {
            lista.Add(_data);
        }


    }


    public class TestModel
    {
        public const uint TIME_TEST = 1;
        public const uint RESISTANCE_TEST = 2;
        /// <summary>
        /// Plain field and properties with no change notification; rows read them once when bound,
        /// so editing a model after adding it does not update its row.
        /// </summary>
        public uint Id;
        public string Img { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class TestRow:ViewCell
    {
        Grid grid;
        Label text;
        Label detail;
        Image imagen;

        public TestRow()
        {
            this.Height=100;
            grid=new Grid();
            grid.Padding=new Thickness(2,0,2,0);
            grid.HorizontalOptions=LayoutOptions.FillAndExpand;
            grid.VerticalOptions=LayoutOptions.FillAndExpand;
            // Three star columns weighted 3:5:10 hold the image, the name and the description; the
            // description gets 10 of every 18 parts of the width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3,GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5,GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10,GridUnitType.Star) });

            imagen=new Image
            {
                VerticalOptions=LayoutOptions.Center,
                HorizontalOptions=LayoutOptions.Center
            };
            imagen.Aspect=Aspect.AspectFit;

            text=new Label
            {
                TextColor=Color.Navy,
                FontSize=FontUtils.getRelativeFontSize(36),
                FontAttributes=FontAttributes.Bold,
                VerticalOptions=LayoutOptions.Center,
                HorizontalOptions=LayoutOptions.Start
            };


            detail=new Label
            {
                TextColor=Color.Maroon,
                FontSize=FontUtils.getRelativeFontSize(18),
                FontAttributes=FontAttributes.Bold,
                VerticalOptions=LayoutOptions.Center,
                HorizontalOptions=LayoutOptions.Start
            };

            grid.Children.Add(imagen,0,0);
            grid.Children.Add(text,1,0);
            grid.Children.Add(detail,2,0);

            this.View=grid;


        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Values are copied by hand because the labels have no bindings; a cell whose context
            // becomes null keeps the text it showed before.
            if(BindingContext!=null)
            {

                TestModel _data = BindingContext as TestModel;

                imagen.Source=_data.Img;
                detail.Text=_data.Description;
                text.Text=_data.Name;
            }
        }
    }

}
