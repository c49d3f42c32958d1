using Xamarin.Forms;

namespace ObleLix.Controles
{
    /// <summary>
    /// List of CustomTreeRow nodes. A row's first and second buttons report their node through
    /// setFireEventPushButton and setFireEventPushButton2, raised as FireEventPushButton and
    /// FireEventPushButton2.
    /// </summary>
    public class CustomTreeViewList : ListView
    {
        public delegate void EventPushButton(IListNodeCustom node);
        public event EventPushButton FireEventPushButton;
        public event EventPushButton FireEventPushButton2;

        internal void setFireEventPushButton(IListNodeCustom _node)
        {
            FireEventPushButton?.Invoke(_node);
        }

        internal void setFireEventPushButton2(IListNodeCustom _node)
        {
            FireEventPushButton2?.Invoke(_node);
        }
    }

    /// <summary>
    /// List of switch rows (SwitchCustomTreeRow); each item is an image, a text and its on/off
    /// state.
    /// </summary>
    public class CustomList : ListView
    {
        public class Listcustomiten
        {
            public string image { get; set; }
            public string text { get; set; }
            public bool IsON { get; set; }
        }
    }
}
