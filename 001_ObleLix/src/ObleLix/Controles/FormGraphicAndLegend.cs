/*
 * Builds a horizontal header: a shadowed frame holding an image, and beside it four stacked bold
 * text lines whose text and font size callers set after construction. The constructor sets the
 * outer layout and then calls Init, which creates every child, so the setters depend on Init
 * having run. All sizes pass through SizeUtils and FontUtils, which read the static screen size,
 * so Utils.Init must run first or those sizes come out as zero. Once EggEnabled is set, taps on
 * the image or frame count toward raising FireEventPushed.
 */
using System;
using Xamarin.Forms;
using ObleLix.clases.Utils;

namespace ObleLix.Controles
{
  public class FormGraphicAndLegend : StackLayout
  {
    /// <summary>
    /// Design font sizes, scaled by FontUtils.getRelativeFontSize: TAM_FUENTE3 (92) is used for
    /// linea1 and TAM_FUENTE (80) for the other three lines; on a display 767 units high the factor
    /// is 1, so 92 stays 92.
    /// </summary>
    private const int TAM_FUENTE = 80;
    private const int TAM_FUENTE2 = 76;
    private const int TAM_FUENTE3 = 92;
    private const int TAM_FUENTE4 = 120;

    public delegate void EventPushed();
    /// <summary>
    /// Raised from Tap1_Tapped when the tap count passes its threshold; taps are ignored while no
    /// handler is attached.
    /// </summary>
    public event EventPushed FireEventPushed;

    private Image image;
    private Frame sllogo;
    internal Label linea1;
      internal Label linea2;
      internal Label linea3;
      internal Label linea4;

      /// <summary>
      /// Counts taps made while EggEnabled is on and is not reset in this class, so after a firing
      /// it stays at 6 and, if EggEnabled is set again, the next tap fires at once.
      /// </summary>
      protected   int counter = 0;
      internal bool EggEnabled = false;

      /// <summary>
      /// Vertical layout units for the label column before scaling: linea1 starts at 40 and is 130
      /// tall, linea2 starts at 40+100=140, linea3 at 210 and linea4 at 280, each 85 tall, so each
      /// line starts before the previous one ends.
      /// </summary>
      private const int HEIGHT1 = 130, HEIGHT1LESSER = 100, HEIGHT2 = 85, HEIGHT2LESSER = 70, OFFSETY= 40;

    /*****************************************************************************************************************/

    public FormGraphicAndLegend ()
    {
        this.Orientation = StackOrientation.Horizontal;
        this.VerticalOptions = LayoutOptions.Start;
        this.HorizontalOptions = LayoutOptions.StartAndExpand;
        Padding = new Thickness(SizeUtils.RequestWidth(20), SizeUtils.RequestHeight(20), SizeUtils.RequestWidth(20), SizeUtils.RequestHeight(2));
        Margin = 5.0;

        Init();
    }

    internal void setImage(string _image)
    {
        // A string converts implicitly to an ImageSource, so a file name or URI can be passed.
        image.Source = _image;
    }

    private void Tap1_Tapped(object sender, EventArgs e)
    {
      // From counter 0, taps one to six raise counter to 6, and the seventh tap, seeing 6 > 5,
      // fires the event and clears EggEnabled.
      if (EggEnabled && FireEventPushed != null)
      {
          if (counter > 5)
          {
              FireEventPushed();
              EggEnabled = false;
          }
          else counter++;
      }
    }

      internal void setLocalFireEventPushed()
      {
          // Adds FunctionTapped only when no handler is attached, so repeated calls do not stack
          // it; in every case the null check in Tap1_Tapped then passes.
          if(FireEventPushed == null ) 
            FireEventPushed += FunctionTapped;
      }
      protected async void FunctionTapped()
      {
      }

      internal void Init()
      {
          image = new Image() { Aspect = Aspect.AspectFit,} ;
          sllogo = new Frame()
          {
              VerticalOptions = LayoutOptions.Start,
              HorizontalOptions = LayoutOptions.FillAndExpand,
              Padding = new Thickness(0, 0, 0, 0),
              Margin = 5,
          };



          // One recognizer instance is attached to both the image and the frame around it, so taps
          // on either reach Tap1_Tapped.
          var tapGestureRecognizer1 = new TapGestureRecognizer();
          tapGestureRecognizer1.Tapped += Tap1_Tapped;
          image.GestureRecognizers.Add(tapGestureRecognizer1);
          sllogo.HeightRequest = SizeUtils.RequestHeight(200);
          sllogo.WidthRequest = SizeUtils.RequestWidth(500);

          sllogo.HasShadow = true;
          sllogo.Content = (image);
          sllogo.GestureRecognizers.Add(tapGestureRecognizer1);

          linea1 = new Label
          {
              Text = "",
              TextColor = Color.DimGray,
              FontSize = FontUtils.getRelativeFontSize(TAM_FUENTE3),
              FontAttributes = FontAttributes.Bold,
              BackgroundColor=Color.Transparent
          };

          linea2 = new Label
          {
              Text = "",
              TextColor = Color.Maroon,
              FontSize = FontUtils.getRelativeFontSize(TAM_FUENTE),
              FontAttributes = FontAttributes.Bold,
              BackgroundColor = Color.Transparent
          };

          linea3 = new Label
          {
              Text = "",
              TextColor =  Color.Black ,
              FontSize = FontUtils.getRelativeFontSize(TAM_FUENTE),
              FontAttributes = FontAttributes.Bold,
              BackgroundColor = Color.Transparent
          };

          linea4 = new Label
          {
              Text = "",
              TextColor =  Color.Navy , 
              FontSize = FontUtils.getRelativeFontSize(TAM_FUENTE),
              FontAttributes = FontAttributes.Bold,
              BackgroundColor = Color.Transparent
          };
          
          // Only linea1 gets this embedded font family; the other lines keep the platform default.
          this.linea1.FontFamily = "Oswald_Bold.ttf#Oswald_Bold";

          RelativeLayout rl = new RelativeLayout
          {
              Margin  = new Thickness(0, 0, 0, 0),
              Padding = new Thickness(0, 0, 0, 0),
          };
          rl.BackgroundColor = Color.Transparent;
          rl.HeightRequest = SizeUtils.RequestHeight(400);
          rl.WidthRequest  = SizeUtils.RequestWidth (500);

          // Each label sits at x 0 and spans the layout's requested width of RequestWidth(500);
          // its y and height come from the unit constants, scaled by RequestHeight each time the
          // layout evaluates the constraints.
          rl.Children.Add(this.linea1, 
               Constraint.RelativeToParent((parent) => { return 0; }),
               Constraint.RelativeToParent((parent) => { return SizeUtils.RequestHeight(OFFSETY); }),
               Constraint.RelativeToParent((parent) => { return parent.WidthRequest; }),
               Constraint.RelativeToParent((parent) => { return SizeUtils.RequestHeight(HEIGHT1); }));

          rl.Children.Add(this.linea2,
               Constraint.RelativeToParent((parent) => { return 0; }),
               Constraint.RelativeToParent((parent) => { return SizeUtils.RequestHeight(OFFSETY + HEIGHT1LESSER); }),
               Constraint.RelativeToParent((parent) => { return parent.WidthRequest; }),
               Constraint.RelativeToParent((parent) => { return SizeUtils.RequestHeight(HEIGHT2); }));

          rl.Children.Add(this.linea3,
               Constraint.RelativeToParent((parent) => { return 0; }),
               Constraint.RelativeToParent((parent) => { return SizeUtils.RequestHeight(OFFSETY + HEIGHT1LESSER + HEIGHT2LESSER); }),
               Constraint.RelativeToParent((parent) => { return parent.WidthRequest; }),
               Constraint.RelativeToParent((parent) => { return SizeUtils.RequestHeight(HEIGHT2); }));

          rl.Children.Add(this.linea4,
               Constraint.RelativeToParent((parent) => { return 0; }),
               Constraint.RelativeToParent((parent) => { return SizeUtils.RequestHeight(OFFSETY + HEIGHT1LESSER + HEIGHT2LESSER + HEIGHT2LESSER); }),
               Constraint.RelativeToParent((parent) => { return parent.WidthRequest; }),
               Constraint.RelativeToParent((parent) => { return SizeUtils.RequestHeight(HEIGHT2); }));

          this.Children.Add(this.sllogo);
          this.Children.Add(rl);

      }
      internal void initLine1()
      {
      }

    internal void settext1(string _text)
    {
      linea1.Text = _text;
    } 
    
    internal void settext2(string _text)
    {
      linea2.Text = _text;
    }

    internal void settext3(string _text)
    {
      linea3.Text = _text;
    }

    internal void settext4(string _text)
    {
      linea4.Text = _text;
    }
    internal void setsize1(int size_)
    {
      linea1.FontSize = FontUtils.getRelativeFontSize(size_);
    }

    internal void setsize2(int size_)
    {
      linea2.FontSize = FontUtils.getRelativeFontSize(size_);
    }

    internal void setsize3(int size_)
    {
      linea3.FontSize = FontUtils.getRelativeFontSize(size_);
    }

    internal void setsize4(int size_)
    {
      linea4.FontSize = FontUtils.getRelativeFontSize(size_);
    }

    }
}
