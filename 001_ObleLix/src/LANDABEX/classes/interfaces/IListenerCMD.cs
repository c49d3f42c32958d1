/*
 * Command-channel contracts: a base received-data flag, a listener that sends data and accepts
 * text or byte-list payloads, and a screen status-code sink.
 */
using System.Collections.Generic;
using LANDABEX.Droid;
using Java.Util;

namespace LANDABEX.classes.interfaces
{
    interface IListenerBase{
        bool datosRecibidos { get; set; }
    }
    interface IListenerCMD : IListenerBase
    {
        void sendDataAsync();
        bool getDataAsync(string data);
        bool getDataAsync(List<byte> data);
    }
    interface IScreenListenerCMD
    {
        void sendstatus(int code_);
        void Invoke_sendstatus(int code_);
    }
}
