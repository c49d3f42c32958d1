/*
 * Contract for anything that accepts a log message string.
 */
namespace LanvaVia.Controles
{
    public interface ILOGMessage{
        void setMSGLog(string msg);
    }
}
