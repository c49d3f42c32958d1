/*
 * Contract for an encoder-style control that can be activated, step values up or down, report its
 * increment and selectable target, and raise FireEventEncoder.
 */
using static Android.Graphics.ImageDecoder;

namespace ObleLix.controles.InterfacesControls
{
    /// <summary>
    /// Signature of FireEventEncoder, carrying the change amount as a double.
    /// </summary>
    public delegate void EventEncoder(double increment);

    public interface IEncoder
    {
        void IncrActivo();

        void DecrActivo();

        void Aumentar();
        void Disminuir();

        ISelectable getSelectable();

        bool Activo { get; set; }
        bool Editable { get; set; }

        int Tipo { get; set; }

        double incremento();

        bool IsSelectable();

        void set(bool _activo);
        event EventEncoder FireEventEncoder;

        void setActivoFromWheel(bool v);

        int Indexer { get; set; }
    }



}
