/*
 * Shared static list of selected items with no duplicates. Add skips an item already present and
 * Remove ignores one that is absent, both comparing with Contains.
 */
using System.Collections.Generic;

namespace ObleLix.controles.InterfacesControls
{
    public class SELLEZOSelectables
    {
        public static List<ISelectable> SelectedList = new List<ISelectable>();


        public static void Add(ISelectable _selectable)
        {
            if (!SelectedList.Contains(_selectable))
            {
                SelectedList.Add(_selectable);
            }
        }

        public static void Remove(ISelectable _selectable)
        {
            if (SelectedList.Contains(_selectable))
            {
                SelectedList.Remove(_selectable);
            }
        }

        public static void Clear()
        {
            SelectedList.Clear();
        }
    }
}
