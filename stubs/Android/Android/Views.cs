// Stand-in for Android.Views (Mono.Android): views keep their state (a property bag and a child
// list) so that the host can show and touch them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        Center = 17,
        End = 8388613,
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
    }

    [Flags]
    public enum SystemUiFlags
    {
        LowProfile = 1,
        HideNavigation = 2,
        ImmersiveSticky = 4096,
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentNavigation = 134217728,
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewStates Visibility { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float Elevation { get; set; }
        public bool Enabled { get; set; } = true;
        public Color BackgroundColor { get; private set; }
        public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
        public Android.Animation.StateListAnimator StateListAnimator { get; set; }
        public StatusBarVisibility SystemUiVisibility
        {
            get => systemUiVisibility;
            set {
                // The system tells the listeners later, and only when the visibility changes.
                if (systemUiVisibility == value) return;
                systemUiVisibility = value;
                StandIns.UiLoop.Post(() => SystemUiVisibilityChange?.Invoke(this, new SystemUiVisibilityChangeEventArgs(value)));
            }
        }
        StatusBarVisibility systemUiVisibility;
        public ViewGroup Parent { get; internal set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// Minimum sizes and SetPadding are dropped here, so they never affect Width or Height as
        /// they would in Android's measuring.
        /// </summary>
        public void SetMinimumHeight(int minHeight) { }
        public void SetMinimumWidth(int minWidth) { }
        public virtual void SetBackgroundColor(Color color) => BackgroundColor = color;
        public virtual void SetPadding(int left, int top, int right, int bottom) { }
        public void SetForegroundGravity(GravityFlags gravity) { }
        public void SetWillNotDraw(bool willNotDraw) { }
        /// <summary>
        /// Only the size is kept. Android also records the position and calls onLayout.
        /// </summary>
        public void Layout(int l, int t, int r, int b) { Width = r - l; Height = b - t; }

        public event EventHandler Click;
#pragma warning disable CS0067 // the app's renderers subscribe; nothing on the headless screen sends raw touches
        public event EventHandler<TouchEventArgs> Touch;
#pragma warning restore CS0067
        public event EventHandler<SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange;

        /// <summary>What a touch on the view does: raises Click.</summary>
        public virtual bool PerformClick()
        {
            if (!Enabled || Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Nothing here draws, so this stub never calls OnDraw or OnDrawForeground. Android calls
        /// them on each redraw.
        /// </summary>
        protected virtual void OnDraw(Canvas canvas) { }
        public virtual void OnDrawForeground(Canvas canvas) { }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class SystemUiVisibilityChangeEventArgs : EventArgs
        {
            public SystemUiVisibilityChangeEventArgs(StatusBarVisibility visibility) { Visibility = visibility; }
            public StatusBarVisibility Visibility { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public IReadOnlyList<View> Children => children;

        public virtual void AddView(View child) => AddView(child, child.LayoutParameters);
        public virtual void AddView(View child, LayoutParams @params)
        {
            // A child without layout parameters keeps null here. Android's ViewGroup gives it
            // defaults from generateDefaultLayoutParams.
            if (@params != null) child.LayoutParameters = @params;
            child.Parent = this;
            children.Add(child);
        }
        public virtual void RemoveView(View view)
        {
            if (children.Remove(view)) view.Parent = null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new ViewGroup(null);
        /// <summary>
        /// Window flags and the layout size are ignored by this stub.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) { }
        public void SetLayout(int width, int height) { }
    }
}

namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object { }
}
