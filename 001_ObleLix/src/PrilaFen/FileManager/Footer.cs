/*
 * Builds the chooser dialog's bottom bar: three flat text buttons that FileChooser reaches through
 * the internal fields to attach Click handlers. Only cancel and selectDir are added as children,
 * in that order, so Cancel sits to the left of Ok. createDir is created and styled but is not
 * placed in this layout.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace PrilaFen.FileManager
{
    public class Footer : LinearLayout
    {

        internal Android.Widget.Button selectDir;
        internal Android.Widget.Button createDir;
        internal Android.Widget.Button cancel;
        public Footer(Context _context) : base(_context)
        {
            this.Orientation = Orientation.Horizontal;
            this.SetBackgroundColor(Color.White);
            // Each button is 100 pixels wide with a transparent background, so only its coloured
            // text shows.
            this.selectDir = new Button(_context);
            this.selectDir.SetWidth(100);
            this.selectDir.SetBackgroundColor(Color.Transparent);
            this.selectDir.SetForegroundGravity(GravityFlags.End);
            this.selectDir.Text = "Ok";
            this.selectDir.SetTextColor(Color.DarkRed);
            this.cancel = new Button(_context);
            this.cancel.SetWidth(100);
            this.cancel.SetBackgroundColor(Color.Transparent);
            this.cancel.SetForegroundGravity(GravityFlags.End);
            this.cancel.Text = "Cancel";
            this.cancel.SetTextColor(Color.DarkBlue);
            this.createDir = new Button(_context);
            this.createDir.SetWidth(100);
            this.createDir.SetBackgroundColor(Color.Transparent);
            this.createDir.SetForegroundGravity(GravityFlags.End);
            this.createDir.Text = "Create DIR...";
            this.createDir.SetTextColor(Color.DarkRed);
           
            LinearLayout.LayoutParams linearText = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent);
            this.AddView(cancel, linearText);
            this.AddView(selectDir, linearText);
            
            // End gravity, set both on the layout params and on the bar itself, pushes the buttons
            // to the right edge; FileChooser passes its own params when it adds the bar.
            LinearLayout.LayoutParams linearParams = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            linearParams.Gravity = GravityFlags.End;
            this.LayoutParameters = linearParams;
            this.SetGravity(GravityFlags.End);
        }
    }
}
