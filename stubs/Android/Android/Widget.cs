// Stand-in for Android.Widget (Mono.Android): text views, buttons, layouts, lists with adapters
// and toasts, keeping their state for the host's screen.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }
        public GravityFlags Gravity { get; set; }
        public Color TextColor { get; private set; }

        /// <summary>
        /// Text size, typeface, selectability and width are ignored here. Only Text, Gravity and
        /// TextColor are kept.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) { }
        public void SetTextColor(Color color) => TextColor = color;
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public void SetTextIsSelectable(bool selectable) { }
        public void SetWidth(int pixels) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CheckBox : Button
    {
        public CheckBox(Context context) : base(context) { }
        public bool Checked { get; set; }

        public override bool PerformClick()
        {
            if (!Enabled) return false;
            Checked = !Checked;
            // This returns true whenever the box is enabled, even with no Click handler. Android's
            // CompoundButton toggles and then returns only what View.performClick reports.
            return base.PerformClick() || true;
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public Bitmap Bitmap { get; private set; }

        public void SetImageBitmap(Bitmap bm) => Bitmap = bm;
        /// <summary>
        /// The resource id is ignored, so Bitmap keeps its last value. Android shows the resource's
        /// image.
        /// </summary>
        public void SetImageResource(int resId) { }
        public void SetScaleType(ScaleType scaleType) { }
        public void SetAdjustViewBounds(bool adjust) { }

        public enum ScaleType { CenterInside }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public Orientation Orientation { get; set; }
        public void SetGravity(GravityFlags gravity) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public interface IListAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        /// <summary>As on a touch screen: nothing is selected (touches click rows, they do not select them).</summary>
        public int SelectedItemPosition => -1;

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public IOnItemClickListener OnItemClickListener { get; set; }

        /// <summary>What a touch on row <paramref name="position"/> does.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null && OnItemClickListener == null) return false;
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            OnItemClickListener?.OnItemClick(this, view, position, id);
            return true;
        }

        public interface IOnItemClickListener : IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        /// <summary>
        /// Setting an adapter builds no rows, so ChildCount stays as it was. Android's ListView
        /// asks the adapter for views to show.
        /// </summary>
        public IListAdapter Adapter { get; set; }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
    }

    public interface IAttributeSet : IJavaObject { }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }
    }
}
