using Xamarin.Forms;

namespace ObleLix.customcontrols
{
    /// <summary>
    /// Label that reports touches as numbered events: a tap is CLICKED; in NUMEDIT mode a swipe to
    /// the right is INCR and to the left DEC (SELLEZONumEdit moves its cursor with them). While
    /// IsSELLEZOEventBlocked is set no event is raised.
    /// </summary>
    public class SELLEZOLabel : Label
    {
        public const int CLICKED = 0;
        public const int INCR = 1;
        public const int DEC = 2;

        public enum MODE
        {
            NORMAL,
            NUMEDIT
        }

        public delegate void EventSELLEZO(int _eventnumber);
        public event EventSELLEZO FireSELLEZOEvent;
        // Forms has no long-press gesture; a platform renderer would raise it (none is registered).
        public event EventSELLEZO FireLongPress;

        public bool IsSELLEZOEventBlocked { get; set; }

        private MODE workingMode = MODE.NORMAL;
        private SwipeGestureRecognizer swipeDerecha, swipeIzquierda;

        public SELLEZOLabel()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Lanzar(CLICKED);
            GestureRecognizers.Add(tap);
        }

        public MODE WorkingMode
        {
            get { return workingMode; }
            set
            {
                workingMode = value;
                if (workingMode == MODE.NUMEDIT && swipeDerecha == null)
                {
                    swipeDerecha = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
                    swipeDerecha.Swiped += (s, e) => Lanzar(INCR);
                    swipeIzquierda = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
                    swipeIzquierda.Swiped += (s, e) => Lanzar(DEC);
                    GestureRecognizers.Add(swipeDerecha);
                    GestureRecognizers.Add(swipeIzquierda);
                }
            }
        }

        private void Lanzar(int _evento)
        {
            if (IsSELLEZOEventBlocked) return;
            FireSELLEZOEvent?.Invoke(_evento);
        }
    }
}
