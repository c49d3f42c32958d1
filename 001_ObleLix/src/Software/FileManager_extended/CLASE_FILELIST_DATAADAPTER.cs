/*
 * Feeds a list of Data rows to an Android list view. The adapter keeps a reference to the caller's
 * list, so indices and Count follow that list. A row view is reused when Android passes back a
 * DataRowView, and is then refilled by Update.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Software.FileManager_extended
{
    public class Data
    {
        public bool IsDir;
        public string fullPath = String.Empty;
        public string Name = String.Empty;
    }

    public class DataAdapter : BaseAdapter<Data>
    {
        List<Data> items;
        Activity context;
        public DataAdapter(Activity context, List<Data> items)
        {
            this.context = context;
            this.items = items;
        }
        /// <summary>
        /// The row position doubles as its id, so an id changes when rows are inserted or removed
        /// before it.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override Data this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Data item = items[position];

            var view = (convertView as DataRowView) ?? new DataRowView(this.context);
            Data a = items[position];
            view.Update(a);
            return view;
        }
    }
}
