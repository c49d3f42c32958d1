/*
 * Contracts for a listener that shows a wheel and for selectable items identified by a Guid and
 * adjusted per type.
 */
using System;



namespace ObleLix.controles.InterfacesControls
{
    public interface IEncoderListener
    {
        void showWheel();

    }
    public interface ISelectable
    {
        System.Guid getID();

        bool IsSelected();

        void Aumentar(int tipo);
        void Disminuir(int tipo);

        void SetValue(int tipo);
    }
}
