/*
 * Callback contract for a USB file view: refresh the listing, receive file content as text or
 * bytes, show errors, set the USB path and visibility, and signal completion.
 */
namespace FileManagerDALBELIO.clases
{
    public interface IUSBListener
    {
        void actualizarListado();
        void setContentFile(string file);
        void setContentFile(byte[] datos_);
        void showErrorMSG(string _serror);
        void SetUSBVisible(bool _visibleUSB);
        void sendFile(string[] _data);
        void unsetTimeError();
        void setUSBPath(string _path, bool _active);
      

        void MessageShow(bool show_);
        void ProcessFinished(bool _pedirListado);
    }
}
