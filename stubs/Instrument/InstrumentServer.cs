// Stand-in for the breaker analyzer instrument: UDP discovery (6501), the command channel (TCP 1661,
// '$'-terminated ASCII frames of nibble-swapped 16-byte packets) and the data pipe (TCP 1662), all bound
// to 127.0.0.1 and answering only requests that come from 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Instrument
{
    public partial class InstrumentServer
    {
        public const int DISCOVERY_PORT = 6501;
        public const int COMMAND_PORT = 1661;
        public const int PIPE_PORT = 1662;
        const byte TARGET = 7;
        const byte TYPE_CMD = 0x20;

        public const byte STATUS_IN_PROGRESS = 3, STATUS_DONE = 4, STATUS_ABORTED = 5, STATUS_STARTING = 28, STATUS_LOCKED = 225;

        readonly InstrumentOptions options;
        readonly object state = new object();
        // EEPROM: the serial number (6 ASCII digits) lives at address 0.
        readonly byte[] eeprom = new byte[256];
        // Variables as the app wrote them: id -> [type, length, value...].
        readonly Dictionary<ushort, byte[]> variables = new Dictionary<ushort, byte[]>();
        TimeSpan clockOffset;
        byte mainContacts;                       // 0 open, 1 closed
        readonly byte[] auxSetting = { 1, 1 };   // 0 ON, 1 OFF, 2 PTP
        float inputVolts;

        // Lock: the Id only grows; a lock is programmed by date (CodCmd 3) or by executions (4, 5).
        uint lockId;
        bool locked, lockProgrammed;
        ushort lockedFunctions, programmedFunctions;
        DateTime? lockDate;
        uint? executionsLeft;
        uint executionsProgrammed;

        Socket udp;
        TcpListener commandListener, pipeListener;
        readonly List<Session> sessions = new List<Session>();
        readonly List<Socket> pipeClients = new List<Socket>();
        readonly List<Thread> threads = new List<Thread>();
        volatile bool running;

        class Session
        {
            public Socket Sock;
            public readonly object SendLock = new object();
            public bool IrqEnabled;
            public byte[] PendingPoll;
            public bool TestRunning;
            public int TestGeneration;
            public int NextBatteryTick;
        }

        public InstrumentServer(InstrumentOptions _options)
        {
            options = _options ?? new InstrumentOptions();
            Encoding.ASCII.GetBytes(options.SerialNumber.PadLeft(6, '0').Substring(0, 6)).CopyTo(eeprom, 0);
            lockId = options.LockId;
            locked = options.StartLocked;
            // Calibration values a factory-adjusted unit holds: gains 1, offsets 0.
            foreach (ushort id in new ushort[] { 3, 4, 5, 6, 51, 52, 53, 54, 61, 62 }) SetVariable(id, 3, BitConverter.GetBytes(1f));
            foreach (ushort id in new ushort[] { 1, 2, 63, 64 }) SetVariable(id, 3, BitConverter.GetBytes(0f));
            InitTce();
        }

        public InstrumentOptions Options { get { return options; } }

        /// <summary>The serial number as the instrument currently holds it.</summary>
        public string SerialNumber { get { lock (state) return Encoding.ASCII.GetString(eeprom, 0, 6); } }

        public uint LockId { get { lock (state) return lockId; } }

        public bool IsLocked { get { lock (state) return IsLockedNow(); } }

        public void Start()
        {
            running = true;
            udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            udp.Bind(new IPEndPoint(IPAddress.Loopback, DISCOVERY_PORT));
            commandListener = Listen(COMMAND_PORT);
            pipeListener = Listen(PIPE_PORT);
            Run(DiscoveryLoop);
            Run(() => AcceptLoop(commandListener, CommandSession));
            Run(() => AcceptLoop(pipeListener, PipeSession));
        }

        public void Stop()
        {
            running = false;
            try { udp?.Close(); } catch { }
            try { commandListener?.Stop(); } catch { }
            try { pipeListener?.Stop(); } catch { }
            lock (sessions)
            {
                foreach (var s in sessions) Close(s.Sock);
                foreach (var s in pipeClients) Close(s);
            }
            Thread[] all;
            lock (threads) all = threads.ToArray();
            foreach (var t in all) t.Join(2000);
        }

        static TcpListener Listen(int port)
        {
            var l = new TcpListener(IPAddress.Loopback, port);
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start();
            return l;
        }

        void Run(ThreadStart body)
        {
            var t = new Thread(body) { IsBackground = true };
            lock (threads) { threads.RemoveAll(x => !x.IsAlive); threads.Add(t); }
            t.Start();
        }

        static void Close(Socket s)
        {
            try { s.Shutdown(SocketShutdown.Both); } catch { }
            try { s.Close(); } catch { }
        }

        static bool FromLoopback(EndPoint ep)
        {
            return ((IPEndPoint)ep).Address.Equals(IPAddress.Loopback);
        }

        void Log(string line)
        {
            options.Log?.Invoke(line);
        }

        #region UDP discovery

        void DiscoveryLoop()
        {
            var buffer = new byte[4096];
            while (running)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try { n = udp.ReceiveFrom(buffer, ref from); }
                catch { if (running) continue; else break; }
                if (!FromLoopback(from)) continue;
                string text = Encoding.UTF8.GetString(buffer, 0, n);
                if (!text.StartsWith("HELLO CYMEVIA")) continue;
                // The greeting names the port the app listens on ("Wait on port=6502").
                Match m = Regex.Match(text, @"port=(\d+)");
                int port = m.Success ? int.Parse(m.Groups[1].Value) : ((IPEndPoint)from).Port;
                string reply = string.Format("SN{0} ID={1};", SerialNumber, options.Model == 6 ? "HAH" : "HAG");
                try { udp.SendTo(Encoding.ASCII.GetBytes(reply), new IPEndPoint(IPAddress.Loopback, port)); } catch { }
                Log("udp <- " + text.Trim() + " -> " + reply);
            }
        }

        #endregion

        #region TCP listeners

        void AcceptLoop(TcpListener listener, Action<Socket> handler)
        {
            while (running)
            {
                Socket s;
                try { s = listener.AcceptSocket(); }
                catch { break; }
                if (!FromLoopback(s.RemoteEndPoint)) { Close(s); continue; }
                Run(() => handler(s));
            }
        }

        /// <summary>Port 1662: a plain byte pipe; every block received is acknowledged with one 0xFF byte.</summary>
        void PipeSession(Socket s)
        {
            lock (sessions) pipeClients.Add(s);
            var buffer = new byte[4096];
            try
            {
                int n;
                while (running && (n = s.Receive(buffer)) > 0)
                {
                    Log("1662 <- " + n + " bytes");
                    if (UsbPipeReceived(s, buffer, n)) continue;
                    NetworkPipeData(buffer, n);
                    s.Send(new byte[] { 0xFF });
                }
            }
            catch { }
            lock (sessions) pipeClients.Remove(s);
            Close(s);
        }

        /// <summary>Port 1661: frames end with '$'; the first char is the type (1 IOControl, 2 polling read, 3 write).</summary>
        void CommandSession(Socket s)
        {
            var session = new Session { Sock = s };
            lock (sessions) sessions.Add(session);
            Run(() => Ticker(session));
            var buffer = new byte[4096];
            var pending = new StringBuilder();
            try
            {
                int n;
                while (running && (n = s.Receive(buffer)) > 0)
                {
                    pending.Append(Encoding.ASCII.GetString(buffer, 0, n));
                    string all = pending.ToString();
                    int end;
                    while ((end = all.IndexOf('$')) >= 0)
                    {
                        string frame = all.Substring(0, end);
                        all = all.Substring(end + 1);
                        if (frame.Length > 0)
                        {
                            Log("1661 <- " + frame);
                            HandleFrame(session, frame);
                        }
                    }
                    pending.Clear().Append(all);
                }
            }
            catch { }
            lock (state) session.TestRunning = false;
            lock (sessions) sessions.Remove(session);
            Close(s);
        }

        void Send(Session session, string frame, bool log = true)
        {
            if (log) Log("1661 -> " + frame);
            // Each frame goes out whole with its terminator in one write.
            lock (session.SendLock)
            {
                try { session.Sock.Send(Encoding.ASCII.GetBytes(frame + "$")); } catch { }
            }
        }

        void SendIrq(Session session, byte[] packet, bool log = true)
        {
            if (session.IrqEnabled) Send(session, "500" + Encode(packet), log);
        }

        /// <summary>Every 200 ms: the contact-status stream while variable 41 is 1; every 5 s: the battery.</summary>
        void Ticker(Session session)
        {
            while (running && session.Sock.Connected)
            {
                Thread.Sleep(200);
                byte[] status = null, battery = null;
                lock (state)
                {
                    if (!session.IrqEnabled) continue;
                    if (VariableByte(41) == 1) status = ContactStatus();
                    if (Environment.TickCount - session.NextBatteryTick >= 0)
                    {
                        session.NextBatteryTick = Environment.TickCount + 5000;
                        battery = Battery();
                    }
                }
                if (status != null) SendIrq(session, status, false);
                if (battery != null) SendIrq(session, battery);
            }
        }

        #endregion

        #region Frames

        void HandleFrame(Session session, string frame)
        {
            switch (frame[0])
            {
                case '1':
                    {
                        // The code is 2 decimal digits (2 hex digits for the commands that wait for an answer;
                        // both forms agree for 4, 5 and 7).
                        if (frame.Length < 3 || !int.TryParse(frame.Substring(1, 2), out int code)) return;
                        if (HandleUsb(session, code, frame)) break;
                        if (HandleNetworkIOControl(code, frame)) break;
                        HandleIOControl(session, code);
                        break;
                    }
                case '2':
                    {
                        // Polling read: echo the counter; byte 0 = 0 means "nothing ready, ask again".
                        if (frame.Length < 3) return;
                        byte[] reply;
                        lock (state) { reply = session.PendingPoll ?? Packet(0); session.PendingPoll = null; }
                        Send(session, "2" + frame.Substring(1, 2) + Encode(reply));
                        break;
                    }
                case '3':
                    {
                        int count = frame.Length >= 3 ? frame[2] - '0' : 0;
                        for (int i = 0; i < count && frame.Length >= 3 + 32 * (i + 1); i++)
                        {
                            byte[] p = Decode(frame.Substring(3 + 32 * i, 32));
                            if (p != null) HandleCommand(session, p);
                        }
                        break;
                    }
            }
        }

        void HandleIOControl(Session session, int code)
        {
            switch (code)
            {
                case 8: // reset: interrupts off, streaming off, any test aborted
                    lock (state)
                    {
                        session.IrqEnabled = false;
                        session.TestRunning = false;
                        session.PendingPoll = null;
                        SetVariable(41, 1, new byte[] { 0 });
                    }
                    break;
                case 9: OpenPipeSession(session); break;
                case 4:
                case 5:
                case 7: // the IOControls the app waits on: acknowledge with a non-zero first byte
                    Send(session, "1" + code.ToString("D2") + Encode(Packet(1)));
                    break;
            }
        }

        void HandleCommand(Session session, byte[] p)
        {
            if (p[15] != TARGET || p[14] != TYPE_CMD) return;
            int n = Math.Min(p[13] & 0x0F, 12);
            bool polling = (p[13] & 0x10) != 0;
            var d = new byte[n];
            Array.Copy(p, 1, d, 0, n);
            byte[] reply;
            lock (state) reply = Execute(session, p[0], d);
            if (reply == null) return;
            if (polling) { lock (state) session.PendingPoll = reply; }
            else SendIrq(session, reply);
        }

        /// <summary>Applies one command to the instrument's state; returns the answer packet, if the command has one.</summary>
        byte[] Execute(Session session, byte cmd, byte[] d)
        {
            switch (cmd)
            {
                case 0x0F: // generic write: addrH addrL len data
                    if (d.Length >= 3)
                    {
                        int addr = (d[0] << 8) | d[1];
                        for (int i = 0; i < d[2] && 3 + i < d.Length && addr + i < eeprom.Length; i++) eeprom[addr + i] = d[3 + i];
                    }
                    return null;
                case 0x10: // generic read: addrH addrL size -> 0x2B; address 8 is the clock
                    {
                        if (d.Length < 3) return null;
                        int addr = (d[0] << 8) | d[1];
                        var r = new List<byte> { d[0], d[1] };
                        if (addr == 8) r.AddRange(ClockBcd());
                        else for (int i = 0; i < Math.Min((int)d[2], 10) && addr + i < eeprom.Length; i++) r.Add(eeprom[addr + i]);
                        return Packet(0x2B, r.ToArray());
                    }
                case 0x21: // interrupts on/off; the battery report follows at once
                    session.IrqEnabled = d.Length > 0 && d[0] != 0;
                    session.NextBatteryTick = Environment.TickCount;
                    return null;
                case 0x23:
                    {
                        var r = new List<byte>(BitConverter.GetBytes(options.FirmwareVersion)) { options.Model, options.BoardModel };
                        return Packet(0x2F, r.ToArray());
                    }
                case 0x2E: // NFE: value 1 (ok), code 0, command, sub-command
                    return Packet(0x30, 1, 0, 0x2E, 0);
                case 0x35: // date and time, BCD: YY MM DD DOW hh mm ss
                    if (d.Length >= 7)
                    {
                        try
                        {
                            var t = new DateTime(2000 + Bcd(d[0]), Bcd(d[1]), Bcd(d[2]), Bcd(d[4]), Bcd(d[5]), Bcd(d[6]));
                            clockOffset = t - DateTime.Now;
                        }
                        catch (ArgumentException) { }
                    }
                    return null;
                case 0x37:
                    {
                        bool l = IsLockedNow();
                        return Packet(0x37, (byte)(lockId >> 24), (byte)(lockId >> 16), (byte)(lockId >> 8), (byte)lockId,
                            (byte)(l ? 1 : 0), (byte)(lockProgrammed ? 1 : 0),
                            (byte)(lockedFunctions >> 8), (byte)lockedFunctions, (byte)(programmedFunctions >> 8), (byte)programmedFunctions);
                    }
                case 0x38:
                    WriteLock(d);
                    return null;
                case 0x3A:
                    return Packet(0x3A, options.WifiFirmware);
                case 0x3B:
                    {
                        ulong mac = options.EffectiveMac;
                        return Packet(0x3B, (byte)(mac >> 40), (byte)(mac >> 32), (byte)(mac >> 24), (byte)(mac >> 16), (byte)(mac >> 8), (byte)mac);
                    }
                case 0x3D:
                    return LockStatus(d);
                case 0x3E:
                    {
                        uint id = options.MicroControllerId;
                        return Packet(0x3E, (byte)id, (byte)(id >> 8), (byte)(id >> 16), (byte)(id >> 24), options.MicroControllerRevision);
                    }
                case 0x11: // variable read -> idH idL type len value; an unknown id answers type 0
                    {
                        if (d.Length < 2) return null;
                        ushort id = (ushort)((d[0] << 8) | d[1]);
                        var r = new List<byte> { d[0], d[1] };
                        if (variables.TryGetValue(id, out byte[] v)) r.AddRange(v);
                        else r.AddRange(new byte[] { 0, 0 });
                        return Packet(0x11, r.Count > 12 ? r.GetRange(0, 12).ToArray() : r.ToArray());
                    }
                case 0x12: // variable write: idH idL type len value
                    if (d.Length >= 4)
                    {
                        int len = Math.Min(d[3], d.Length - 4);
                        var value = new byte[len];
                        Array.Copy(d, 4, value, 0, len);
                        SetVariable((ushort)((d[0] << 8) | d[1]), d[2], value);
                    }
                    return null;
                case 0x0E: // action: sub d1 d2
                    if (d.Length < 1) return null;
                    switch (d[0])
                    {
                        case 1: mainContacts = 0; break;
                        case 2: mainContacts = 1; break;
                        case 3: if (d.Length >= 3 && d[1] < 2) auxSetting[d[1]] = d[2]; break;
                        case 4:
                        case 5: PrepareTest(d); StartOrStopTest(session); break;
                    }
                    return null;
                case 0x14: // stored-test functions: refused while locked
                    if (d.Length >= 1 && (d[0] == 2 || d[0] == 3) && IsLockedNow())
                        return Packet(0x30, 0, STATUS_LOCKED, 0x14, d[0], d.Length > 1 ? d[1] : (byte)0);
                    return StoredTestFunction(session, d);
            }
            return null;
        }

        #endregion

        #region State

        void SetVariable(ushort id, byte type, byte[] value)
        {
            var v = new byte[2 + value.Length];
            v[0] = type;
            v[1] = (byte)value.Length;
            value.CopyTo(v, 2);
            variables[id] = v;
        }

        int VariableByte(ushort id)
        {
            return variables.TryGetValue(id, out byte[] v) && v.Length > 2 ? v[2] : 0;
        }

        DateTime Now { get { return DateTime.Now + clockOffset; } }

        byte[] ClockBcd()
        {
            DateTime t = Now;
            return new[] { ToBcd(t.Year % 100), ToBcd(t.Month), ToBcd(t.Day), ToBcd((int)t.DayOfWeek), ToBcd(t.Hour), ToBcd(t.Minute), ToBcd(t.Second), (byte)0 };
        }

        byte[] ContactStatus()
        {
            byte measures = (byte)(VariableByte(42) & 0x01);
            var r = new List<byte> { mainContacts, mainContacts, mainContacts };
            r.Add((byte)(auxSetting[0] == 0 ? 1 : 0));
            r.Add((byte)(auxSetting[1] == 0 ? 1 : 0));
            r.Add((byte)(auxSetting[0] & 0x0F));
            r.Add((byte)(auxSetting[1] & 0x0F));
            r.Add(measures);
            r.AddRange(BitConverter.GetBytes(measures != 0 ? inputVolts : 0f));
            return Packet(0x13, r.ToArray());
        }

        byte[] Battery()
        {
            var r = new List<byte>(BitConverter.GetBytes(options.BatteryVolts));
            r.AddRange(BitConverter.GetBytes(options.BatteryAmps));
            r.Add((byte)(options.BatteryCharging ? 1 : 0));
            return Packet(0x31, r.ToArray());
        }

        /// <summary>Volts the analog input reads while measures are enabled (variable 42).</summary>
        public float InputVolts { get { lock (state) return inputVolts; } set { lock (state) inputVolts = value; } }

        /// <summary>The lock takes effect once its date has come or its executions are used up; it never lifts.</summary>
        bool IsLockedNow()
        {
            if (!locked && lockProgrammed &&
                ((lockDate.HasValue && Now.Date >= lockDate.Value) || (executionsLeft.HasValue && executionsLeft.Value == 0)))
            {
                locked = true;
                lockedFunctions = programmedFunctions;
            }
            return locked;
        }

        /// <summary>0x38: Id(4, big-endian) CodCmd Funcion data(4). Accepted only with an Id greater than the stored one.
        /// CodCmd 3 locks at a BCD date (YY MM DD DOW); 4 and 5 lock after a count of executions. Other codes (such as
        /// 2, unlock) are refused: the stand-in has no way to tell a genuine unlock.</summary>
        void WriteLock(byte[] d)
        {
            if (d.Length != 10) return;
            uint id = (uint)((d[0] << 24) | (d[1] << 16) | (d[2] << 8) | d[3]);
            byte cod = d[4];
            if (id <= lockId) { Log("lock record Id " + id + " refused (Id " + lockId + ")"); return; }
            switch (cod)
            {
                case 3:
                    try { lockDate = new DateTime(2000 + Bcd(d[6]), Bcd(d[7]), Bcd(d[8])); }
                    catch (ArgumentException) { Log("lock record Id " + id + " refused (bad date)"); return; }
                    break;
                case 4:
                case 5:
                    executionsProgrammed = (uint)((d[6] << 24) | (d[7] << 16) | (d[8] << 8) | d[9]);
                    executionsLeft = executionsProgrammed;
                    break;
                default:
                    Log("lock record Id " + id + " refused (CodCmd " + cod + ")");
                    return;
            }
            lockId = id;
            lockProgrammed = true;
            programmedFunctions = d[5];
            Log("lock record Id " + id + " accepted (CodCmd " + cod + ")");
        }

        /// <summary>0x3D: mode 2 = programmed lock date and today's date (BCD); mode 1 = executions left and
        /// the count the lock was programmed with; mode 0 = nothing programmed.</summary>
        byte[] LockStatus(byte[] d)
        {
            var r = new byte[10];
            if (d.Length >= 2) { r[0] = d[0]; r[1] = d[1]; }
            if (lockDate.HasValue)
            {
                DateTime t = lockDate.Value, now = Now;
                r[2] = ToBcd(t.Year % 100); r[3] = ToBcd(t.Month); r[4] = ToBcd(t.Day);
                r[5] = 2;
                r[7] = ToBcd(now.Year % 100); r[8] = ToBcd(now.Month); r[9] = ToBcd(now.Day);
            }
            else if (executionsLeft.HasValue)
            {
                uint left = executionsLeft.Value;
                r[2] = (byte)(left >> 16); r[3] = (byte)(left >> 8); r[4] = (byte)left;
                r[5] = 1;
                r[6] = (byte)(executionsProgrammed >> 24); r[7] = (byte)(executionsProgrammed >> 16);
                r[8] = (byte)(executionsProgrammed >> 8); r[9] = (byte)executionsProgrammed;
            }
            return Packet(0x3D, r);
        }

        /// <summary>Action 4 starts a test, or stops the one running. Locked: status 225 and no test. Otherwise
        /// statuses 28, 3, then its end status (OnTestDone; 5 if stopped first); each start uses one counted execution.</summary>
        void StartOrStopTest(Session session)
        {
            if (session.TestRunning)
            {
                session.TestRunning = false;
                session.TestGeneration++;
                SendIrq(session, Packet(0x2A, STATUS_ABORTED));
                return;
            }
            if (IsLockedNow())
            {
                SendIrq(session, Packet(0x2A, STATUS_LOCKED));
                return;
            }
            if (executionsLeft.HasValue) executionsLeft--;
            session.TestRunning = true;
            int generation = ++session.TestGeneration;
            SendIrq(session, Packet(0x2A, STATUS_STARTING));
            Run(() =>
            {
                Thread.Sleep(options.StartingMs);
                lock (state) { if (!session.TestRunning || session.TestGeneration != generation) return; }
                SendIrq(session, Packet(0x2A, STATUS_IN_PROGRESS));
                Thread.Sleep(TestRunMs());
                lock (state)
                {
                    if (!session.TestRunning || session.TestGeneration != generation) return;
                    session.TestRunning = false;
                }
                SendIrq(session, Packet(0x2A, OnTestDone()));
            });
        }

        #endregion

        #region Packets

        /// <summary>16 bytes: command, up to 12 data bytes, control (data count), type 0x20, target 7.</summary>
        static byte[] Packet(byte cmd, params byte[] data)
        {
            var p = new byte[16];
            p[0] = cmd;
            int n = Math.Min(data.Length, 12);
            Array.Copy(data, 0, p, 1, n);
            p[13] = (byte)n;
            p[14] = TYPE_CMD;
            p[15] = TARGET;
            return p;
        }

        /// <summary>Each byte as two hex chars, low nibble first.</summary>
        public static string Encode(byte[] packet)
        {
            var sb = new StringBuilder(32);
            foreach (byte b in packet) sb.Append(((byte)((b << 4) | (b >> 4))).ToString("X2"));
            return sb.ToString();
        }

        public static byte[] Decode(string s)
        {
            var p = new byte[s.Length / 2];
            for (int i = 0; i < p.Length; i++)
            {
                if (!byte.TryParse(new string(new[] { s[2 * i + 1], s[2 * i] }), System.Globalization.NumberStyles.HexNumber, null, out p[i])) return null;
            }
            return p;
        }

        static int Bcd(byte b) { return (b >> 4) * 10 + (b & 0x0F); }

        static byte ToBcd(int v) { return (byte)(((v / 10) << 4) | (v % 10)); }

        #endregion
    }
}
