/*
 * Contracts for a custom list row's display data: texts, image, model number, button label and
 * state, and its CustomTreeRow, plus an integer user value.
 */
namespace ObleLix.Controles
{
    public interface IListNodeCustom
    {
        string text { get; set; }
        string detail { get; set; }
        string image { get; set; }
        int model { get; set; }
        string textButton { get; set; }
        bool buttonEnabled { get; set; }
        CustomTreeRow row { get; set; }
        string textsecondDetail { get; set; }
    }

    interface IUseritem
    {
        int UserValue { get; set; }
    }

}
