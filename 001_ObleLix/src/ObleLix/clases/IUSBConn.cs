/*
 * Connection contracts: a state setter taking a short code and a payload, extended with a
 * basic-or-advanced control screen mode.
 */
using ObleLix.Controles;

namespace ObleLix.clases
{
    public interface IConnection: IUSBConn
    {
        MODO_PANTALLA_CONTROLES ModoPantallaControles { get; set; }
    }

    public interface IUSBConn {
        void setState(short state, object o);
    }

    public enum MODO_PANTALLA_CONTROLES
    {
        BASIC_CONTROL = 0, ADVANCED_FUNCTION = 1
    }

}
