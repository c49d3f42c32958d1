/*
 * Android renderer for SELLEZOButton that raises the native button's elevation and, while a touch
 * moves, sets the background back to the control's MainColor.
 */
using Android.Content;
using Android.Views;
using ObleLix.Controles;
using ObleLix.Droid;
using System;
using Xamarin.Forms.Platform.Android;
using EventArgs = System.EventArgs;

namespace ObleLix.Droid
{
    public class SELLEZOAndroidButtonRenderer : ButtonRenderer
    {
        private SELLEZOButton controlAsociado;
        private bool pushed;

        public SELLEZOAndroidButtonRenderer(Context _context) : base(_context)
        {
            // Clears the view's will-not-draw flag so Android runs its drawing pass.
            this.SetWillNotDraw(false);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null && e.NewElement != null)
            {
                // Runs only on first attachment; the cast throws if the element is not a
                // SELLEZOButton.
                controlAsociado = (SELLEZOButton)e.NewElement;
                
                var button = this.Control as global::Android.Widget.Button;
                button.Elevation = 10;
                button.Touch +=new EventHandler<global::Android.Views.View.TouchEventArgs>(fncTouch);
            }
        }  

         protected  void fncTouch(object sender, global::Android.Views.View.TouchEventArgs e2)
         {
      
             MotionEvent ev = e2.Event;
             if (ev.Action == MotionEventActions.Move )
             {
               controlAsociado.BackgroundColor = controlAsociado.MainColor;
               pushed = false;
            }

         // Leaving the event unhandled lets the native button still process the touch, including
         // clicks.
         e2.Handled = false;
     }
   }
}
