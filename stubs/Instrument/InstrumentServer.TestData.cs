// Stand-in for the breaker analyzer instrument: the test results it sends on the data pipe (TCP 1662).
// A completed test leaves its buffers waiting; when the app opens its pipe session (IOControl 9) they go
// out on its pipe connection, followed by status 255 (internal stop) on the command channel. Each test
// type makes its own buffers in TestFrames (the resistance test here); other senders of pipe frames
// (such as stored tests) use SendOnPipe.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Instrument
{
    public partial class InstrumentOptions
    {
        /// <summary>Static resistance of main contacts 1-3, in ohms.</summary>
        public float[] ContactResistance = { 85e-6f, 92e-6f, 88e-6f };
        /// <summary>Current the resistance test injects, in amperes.</summary>
        public float TestCurrent = 100f;
        /// <summary>Milliseconds between status 28 (starting) and 3 (in progress).</summary>
        public int StartingMs = 100;
        /// <summary>The status a run ends with: 4 (done) unless the breaker fails it (e.g. 1 error during test,
        /// 21 fail test) or the run stops inside (255).</summary>
        public byte EndStatus = InstrumentServer.STATUS_DONE;
        /// <summary>Faults: this many result frames, counted from the last, never reach the pipe.</summary>
        public int ResultFramesLost = 0;
        /// <summary>Faults: the last result frame carries fewer bytes than a record.</summary>
        public bool ResultFrameShort = false;
    }

    public partial class InstrumentServer
    {
        public const byte TEST_TIME = 0, TEST_RESISTANCE = 1;
        public const byte BUFFER_RESULT_VARIABLES = 4;
        public const byte STATUS_INTERNAL_STOP = 255;
        const int PIPE_WAIT_MS = 2000;

        // Range of the sense voltage: 0 = 10 V, 1 = 1 V, 2 = 100 mV, 3 = 10 mV, 4 = 1 mV full scale.
        static readonly float[] RangeFullScale = { 10f, 1f, 0.1f, 0.01f, 0.001f };

        byte runningTestId;
        readonly List<byte[]> resultFrames = new List<byte[]>();

        /// <summary>The value of a variable as the app last wrote it (its first byte), 0 if never written.</summary>
        public int VariableValue(ushort id)
        {
            lock (state) return VariableByte(id);
        }

        /// <summary>Action 4/5 (sub id 0): the test the next start runs.</summary>
        void PrepareTest(byte[] d)
        {
            if (d.Length > 1) runningTestId = d[1];
        }

        /// <summary>A test's run ended: returns the status it ends with. Done (4): its buffers wait for the app's
        /// pipe session; any other end status leaves no data.</summary>
        byte OnTestDone()
        {
            lock (state)
            {
                resultFrames.Clear();
                if (options.EndStatus == STATUS_DONE) resultFrames.AddRange(TestFrames(runningTestId));
                return options.EndStatus;
            }
        }

        /// <summary>The buffers a completed test leaves, each as a pipe frame.</summary>
        List<byte[]> TestFrames(byte testId)
        {
            var frames = new List<byte[]>();
            if (testId == TEST_RESISTANCE) frames.AddRange(ResistanceFrames());
            if (testId == TEST_TIME) frames.AddRange(TimeTestFrames());
            int keep = Math.Max(0, frames.Count - options.ResultFramesLost);
            frames.RemoveRange(keep, frames.Count - keep);
            return frames;
        }

        /// <summary>One 17-byte record per main contact into buffer 4: range, Vsns = R x I, Isns, offsets 0
        /// (floats little-endian).</summary>
        List<byte[]> ResistanceFrames()
        {
            var frames = new List<byte[]>();
            for (int i = 0; i < 3; i++)
            {
                float isns = options.TestCurrent;
                float vsns = options.ContactResistance[i] * isns;
                byte range = 0;
                while (range < RangeFullScale.Length - 1 && vsns < RangeFullScale[range + 1]) range++;
                var record = new List<byte> { range };
                record.AddRange(BitConverter.GetBytes(vsns));
                record.AddRange(BitConverter.GetBytes(isns));
                record.AddRange(BitConverter.GetBytes(0f));
                record.AddRange(BitConverter.GetBytes(0f));
                byte[] payload = record.ToArray();
                if (options.ResultFrameShort && i == 2) Array.Resize(ref payload, 10);
                frames.Add(PipeFrame(BUFFER_RESULT_VARIABLES, payload));
            }
            return frames;
        }

        /// <summary>A data-pipe frame. Length rule (the app's PipeTCP reads the same): "###", byte 3 (0), byte 4 = the
        /// buffer, then the payload length as 4 bytes little-endian, then the payload.</summary>
        public static byte[] PipeFrame(byte buffer, byte[] payload)
        {
            var f = new List<byte> { (byte)'#', (byte)'#', (byte)'#', 0, buffer };
            f.AddRange(BitConverter.GetBytes(payload.Length));
            f.AddRange(payload);
            return f.ToArray();
        }

        /// <summary>IOControl 9: the app opens its pipe session. A test's buffers waiting go out, then 255.</summary>
        void OpenPipeSession(Session session)
        {
            byte[][] frames;
            lock (state)
            {
                frames = resultFrames.ToArray();
                resultFrames.Clear();
            }
            if (frames.Length == 0) return;
            Run(() =>
            {
                SendOnPipe(frames);
                SendIrq(session, Packet(0x2A, STATUS_INTERNAL_STOP));
            });
        }

        /// <summary>Sends frames on the newest pipe connection, waiting up to 2 s for the app to connect.</summary>
        bool SendOnPipe(IEnumerable<byte[]> frames)
        {
            Socket pipe = null;
            int t0 = Environment.TickCount;
            while (pipe == null && Environment.TickCount - t0 < PIPE_WAIT_MS)
            {
                lock (sessions) if (pipeClients.Count > 0) pipe = pipeClients[pipeClients.Count - 1];
                if (pipe == null) Thread.Sleep(10);
            }
            if (pipe == null) { Log("1662: no pipe connection for the data"); return false; }
            try
            {
                foreach (var f in frames)
                {
                    Log("1662 -> frame buffer " + f[4] + ", " + (f.Length - 9) + " bytes");
                    pipe.Send(f);
                }
            }
            catch (SocketException) { return false; }
            return true;
        }
    }
}
