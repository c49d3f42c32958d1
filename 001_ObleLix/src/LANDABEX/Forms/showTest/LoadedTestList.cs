/*
 * `LoadedTestList` is a list view bound to its own observable collection and draws each
 * `LoadedTestModel` with a `LoadedTestRow`, so adding or removing items updates the rows shown.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LANDABEX.Forms.showTest
{
    public class LoadedTestList : ListView
    {
        private ObservableCollection<LoadedTestModel> lista;
        public ObservableCollection<LoadedTestModel> List { get { return lista; } }

        public LoadedTestList()
        {
            lista = new ObservableCollection<LoadedTestModel>();

            // The collection is bound once here, so later adds and removals through `List` or
            // `Add` show up without rebinding.
            ItemsSource = lista;
            ItemTemplate = new DataTemplate(typeof(LoadedTestRow));
        }
        
        private void CreateVisualStates()
        {
            
        }
        
        public void Add(LoadedTestModel _data)
        {
            lista.Add(_data);
        }

    }
   
    public class LoadedTestModel
    {
        public string Img { get; set; }
        public uint Id;
        public string Name { get; set; }
        public string Description { get; set; }
        public string text2 { get; set; }
        public string text3 { get; set; }
        public string text4 { get; set; }
        /// <summary>
        /// Carries whatever object the row came from; callers get it back through the form's
        /// events.
        /// </summary>
        public object sector { get; set; }
        public object row { get; set; }

        public LoadedTestModel()
        {
        }
    }
   

}
