// Stand-in for the breaker analyzer instrument: its USB stick, served from a folder (InstrumentOptions.UsbFolder).
// The app's USB file manager asks with IOControl frames on 1661 (codes 11-24; names and sizes as data
// frames) and gets text records ('@' + type in hex + '#' fields + '$') and raw file bytes on the 1662 pipe.
// Plug and unplug are the IOControl frames 0x80 and 0x81 on 1661.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Instrument
{
    public partial class InstrumentServer
    {
        const int USB_GET_FILES = 11, USB_SEND_CONTENT = 12, USB_UP = 13, USB_DOWN = 14, USB_FILENAME_TO_SEND = 15,
            USB_MKDIR = 16, USB_DELETE = 17, USB_NAME_COPY = 18, USB_SIZE_COPY = 19, USB_CHECK = 22, USB_GET_CWD = 23, USB_CWD_SIZE = 24;
        const int USB_READ_CHUNK = 1000, USB_WRITE_ACK = 1024;

        readonly object usbLock = new object();
        bool usbUnplugged;
        // The current directory, relative to the stick's root, '/' separated ("" is the root).
        string usbCwd = "";
        // Data frames are reassembled by their length field: code -> text so far.
        readonly Dictionary<int, StringBuilder> usbData = new Dictionary<int, StringBuilder>();
        byte[] usbReading;
        int usbReadSent;
        string usbExportName;
        uint usbExportSize;
        List<byte> usbExportData;
        Socket usbExportPipe;

        /// <summary>A stick is in the USB port: a folder is given and it has not been pulled out.</summary>
        public bool UsbPlugged { get { lock (usbLock) return options.UsbFolder != null && !usbUnplugged; } }

        /// <summary>Plugs the stick in or pulls it out; the app is told with IOControl 0x80 / 0x81.</summary>
        public void SetUsbPlugged(bool _plugged)
        {
            lock (usbLock) usbUnplugged = !_plugged;
            Session[] all;
            lock (sessions) all = sessions.ToArray();
            foreach (var s in all) SendUsbPresence(s);
        }

        void SendUsbPresence(Session session)
        {
            Send(session, (UsbPlugged ? "180" : "181") + new string('0', 32));
        }

        /// <summary>Hook for the USB file manager's IOControl codes; false for every other code.</summary>
        bool HandleUsb(Session session, int code, string frame)
        {
            switch (code)
            {
                case USB_CHECK:
                    SendUsbPresence(session);
                    return true;
                case USB_GET_FILES:
                case USB_SEND_CONTENT:
                case USB_UP:
                case USB_GET_CWD:
                case USB_CWD_SIZE:
                    lock (usbLock) UsbCommand(code, null);
                    return true;
                case USB_DOWN:
                case USB_FILENAME_TO_SEND:
                case USB_MKDIR:
                case USB_DELETE:
                case USB_NAME_COPY:
                case USB_SIZE_COPY:
                    lock (usbLock)
                    {
                        string text = UsbDataFrame(code, frame);
                        if (text != null) UsbCommand(code, text);
                    }
                    return true;
            }
            return false;
        }

        /// <summary>"1" code(2) packet(1+) length(3) data(28): returns the whole text once its last piece is in.</summary>
        string UsbDataFrame(int code, string frame)
        {
            if (frame.Length < 3 + 1 + 3 + 28) return null;
            int packDigits = frame.Length - 3 - 3 - 28;
            if (!int.TryParse(frame.Substring(3, packDigits), out int pack) || !int.TryParse(frame.Substring(3 + packDigits, 3), out int length)) return null;
            if (pack == 0 || !usbData.ContainsKey(code)) usbData[code] = new StringBuilder();
            StringBuilder sb = usbData[code];
            sb.Append(frame.Substring(frame.Length - 28));
            if (sb.Length < length) return null;
            usbData.Remove(code);
            return sb.ToString(0, length);
        }

        void UsbCommand(int code, string text)
        {
            if (text != null) Log("usb " + code + " \"" + text + "\"");
            // Without a stick every request fails, but for those that go on with bytes already announced.
            if (!UsbPlugged && code != USB_SEND_CONTENT && code != USB_GET_CWD)
            {
                UsbReply("@FE#USB not found$");
                return;
            }
            string cwd = options.UsbFolder == null ? null : Path.Combine(options.UsbFolder, usbCwd);
            switch (code)
            {
                case USB_GET_FILES:
                    {
                        var dir = new DirectoryInfo(cwd);
                        var sb = new StringBuilder();
                        foreach (var d in dir.GetDirectories().Where(x => UsbName(x.Name)).OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase))
                            sb.Append(UsbEntry(0x10, 0, d.LastWriteTime, d.Name));
                        foreach (var f in dir.GetFiles().Where(x => UsbName(x.Name)).OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase))
                            sb.Append(UsbEntry(0x20, (uint)f.Length, f.LastWriteTime, f.Name));
                        sb.Append("@FF$");
                        UsbReply(sb.ToString());
                        break;
                    }
                case USB_UP:
                    {
                        int cut = usbCwd.LastIndexOf('/');
                        usbCwd = cut < 0 ? "" : usbCwd.Substring(0, cut);
                        UsbReply("@FF$");
                        break;
                    }
                case USB_DOWN:
                    if (!UsbName(text) || !Directory.Exists(Path.Combine(cwd, text))) UsbReply("@FE#Directory not found$");
                    else
                    {
                        usbCwd = usbCwd == "" ? text : usbCwd + "/" + text;
                        UsbReply("@FF$");
                    }
                    break;
                case USB_CWD_SIZE:
                    UsbReply("@02#" + UsbCwdText().Length.ToString("X") + "$");
                    break;
                case USB_GET_CWD:
                    UsbSend(Encoding.ASCII.GetBytes(UsbCwdText()));
                    break;
                case USB_FILENAME_TO_SEND:
                    if (!UsbName(text) || !File.Exists(Path.Combine(cwd, text))) UsbReply("@FE#File not found$");
                    else
                    {
                        usbReading = File.ReadAllBytes(Path.Combine(cwd, text));
                        usbReadSent = 0;
                        UsbReply("@02#" + usbReading.Length.ToString("X") + "$");
                    }
                    break;
                case USB_SEND_CONTENT:
                    // Each request gets the next 1000 bytes; the one after the last piece closes the transfer.
                    if (usbReading == null) break;
                    if (usbReadSent >= usbReading.Length) { usbReading = null; break; }
                    int n = Math.Min(USB_READ_CHUNK, usbReading.Length - usbReadSent);
                    Log("1662 -> " + n + " bytes");
                    UsbSend(usbReading.Skip(usbReadSent).Take(n).ToArray());
                    usbReadSent += n;
                    break;
                case USB_MKDIR:
                    if (!UsbName(text)) UsbReply("@FE#Invalid name$");
                    else if (Directory.Exists(Path.Combine(cwd, text)) || File.Exists(Path.Combine(cwd, text))) UsbReply("@FE#Already exists$");
                    else
                    {
                        Directory.CreateDirectory(Path.Combine(cwd, text));
                        UsbReply("@FF$");
                    }
                    break;
                case USB_DELETE:
                    {
                        string path = UsbName(text) ? Path.Combine(cwd, text) : null;
                        if (path != null && File.Exists(path)) { File.Delete(path); UsbReply("@FF$"); }
                        else if (path != null && Directory.Exists(path))
                        {
                            if (Directory.EnumerateFileSystemEntries(path).Any()) UsbReply("@FE#Directory not empty$");
                            else { Directory.Delete(path); UsbReply("@FF$"); }
                        }
                        else UsbReply("@FE#File not found$");
                        break;
                    }
                case USB_NAME_COPY:
                    usbExportName = text;
                    break;
                case USB_SIZE_COPY:
                    if (usbExportName == null || !UsbName(usbExportName)) { UsbReply("@FE#Invalid name$"); break; }
                    usbExportSize = uint.Parse(text, NumberStyles.HexNumber);
                    usbExportData = new List<byte>();
                    usbExportPipe = UsbPipe();
                    UsbReply("@FD#0$");
                    if (usbExportSize == 0) UsbExportEnd();
                    break;
            }
        }

        /// <summary>Hook for the 1662 pipe: the bytes of a file being exported to the stick go here, not to the ack.</summary>
        bool UsbPipeReceived(Socket s, byte[] buffer, int n)
        {
            lock (usbLock)
            {
                if (usbExportData == null || s != usbExportPipe) return false;
                for (int i = 0; i < n && usbExportData.Count < usbExportSize; i++)
                {
                    usbExportData.Add(buffer[i]);
                    if (usbExportData.Count % USB_WRITE_ACK == 0 && usbExportData.Count < usbExportSize)
                        UsbReply("@FD#" + usbExportData.Count.ToString("X") + "$");
                }
                if (usbExportData.Count >= usbExportSize) UsbExportEnd();
                return true;
            }
        }

        void UsbExportEnd()
        {
            File.WriteAllBytes(Path.Combine(options.UsbFolder, usbCwd, usbExportName), usbExportData.ToArray());
            Log("usb stored " + usbExportName + " (" + usbExportData.Count + " bytes)");
            usbExportData = null;
            usbExportName = null;
            usbExportPipe = null;
            UsbReply("@FF$");
        }

        /// <summary>A bare ASCII name that the text records can carry and that stays inside the current folder.</summary>
        static bool UsbName(string name)
        {
            return !string.IsNullOrEmpty(name) && name != "." && name != ".." && name.All(c => c >= ' ' && c < 0x7F && c != '#' && c != '$' && c != '/' && c != '\\');
        }

        string UsbCwdText()
        {
            return "/" + usbCwd;
        }

        /// <summary>@01#attributes#size#FAT date#FAT time#name$ (all hex but the name).</summary>
        static string UsbEntry(int attributes, uint size, DateTime t, string name)
        {
            int date = ((t.Year - 1980) << 9) | (t.Month << 5) | t.Day;
            int time = (t.Hour << 11) | (t.Minute << 5) | (t.Second / 2);
            return string.Format("@01#{0:X2}#{1:X}#{2:X4}#{3:X4}#{4}$", attributes, size, date, time, name);
        }

        /// <summary>The pipe client the app opened last; it may still be connecting, so wait a little for it.</summary>
        Socket UsbPipe()
        {
            for (int i = 0; i < 100; i++)
            {
                lock (sessions) if (pipeClients.Count > 0) return pipeClients[pipeClients.Count - 1];
                Thread.Sleep(20);
            }
            return null;
        }

        void UsbReply(string text)
        {
            Log("1662 -> " + text);
            UsbSend(Encoding.ASCII.GetBytes(text));
        }

        void UsbSend(byte[] data)
        {
            Socket s = UsbPipe();
            if (s == null) return;
            try { lock (s) s.Send(data); } catch { }
        }
    }
}
