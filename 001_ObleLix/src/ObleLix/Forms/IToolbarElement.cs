/*
 * Contract for toolbar items with active and enabled flags and an inactive setter.
 */
namespace ObleLix.Forms
{
    public interface IToolbarElement
    {
        bool Activo
        {
            get;
            set;
        }

        bool IsEnabled
        {
            get;
            set;
        }

        void setInactivo(bool _inactivo);


    }
}
