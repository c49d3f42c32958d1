/*
 * Android renderer that gives a ShadowButton distinct pressed and released looks. Element is cast
 * to ShadowButton, so other button types throw. The background tint comes from a two-entry state
 * list, and touch events switch elevation, text color and tint between the button's up and down
 * values.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Object = Java.Lang.Object;
using View = Android.Views.View;
using Button = Xamarin.Forms.Button;

namespace ObleLix.controles
{
    public class MaterialButtonRenderer : ButtonRenderer
    {

        ColorStateList myList;
        /// <summary>
        /// Entries are matched in order: the first applies when the button is disabled, the second
        /// when it is enabled.
        /// </summary>
        int[][] states = new int[][] {
                new int[] { -Android.Resource.Attribute.StateEnabled }, // disabled
                new int[] { Android.Resource.Attribute.StateEnabled }, // enabled

            };

        int[] colors = new int[] {
                (int)( Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid( Xamarin.Forms.Color.DarkMagenta)),
                (int)( Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid( Xamarin.Forms.Color.DarkOrange)),

            };
        float Elevation_;
        ShadowButton shadowButton;

        public MaterialButtonRenderer(Context ctx) : base(ctx)
        {
            
            myList = new ColorStateList(states, colors);

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            var    btn = (ShadowButton)Element;
            shadowButton = btn;

            // An empty state animator animates nothing, so elevation changes only through
            // Control_Touch.
            Control.StateListAnimator= new StateListAnimator();
            setBGColor( shadowButton.ColorUp);

            Elevation_ = btn.Elevation;
            
            Control.Elevation= Elevation_;

            Control.Touch    += Control_Touch;
         
         
        }

        /// <summary>
        /// Replaces only the enabled entry, so a disabled button keeps the DarkMagenta tint.
        /// </summary>
        protected void setBGColor(Xamarin.Forms.Color _color)
        {
            colors[1] = (int)  _color.ToAndroid();
            myList = new ColorStateList(states, colors);

            this.Control.BackgroundTintList = myList;

        }

        public override void OnDrawForeground(Android.Graphics.Canvas canvas)
        {
            base.OnDrawForeground(canvas);
        }

        private void Control_Touch(object sender, View.TouchEventArgs e)
        {
            // Setting Handled to false lets the touch continue to normal processing, so Clicked
            // still fires.
            e.Handled = false;
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    Control.Elevation = 0.0f;
                    shadowButton.TextColor = shadowButton.FontColorDown;
                    setBGColor( shadowButton.ColorDown);

                    UpdateLayout();
                    break;

                // Release also re-enables the element and restores the elevation stored in
                // OnElementChanged.
                case MotionEventActions.Up:                   
                    Element.IsEnabled = true;
                    shadowButton.TextColor = shadowButton.FontColorUp;
                    setBGColor( shadowButton.ColorUp);                    
                    Control.Elevation = Elevation_;
                    UpdateLayout();
                    break;
            }
        }
    }
}
