// Stand-in for the breaker analyzer instrument: the time test. From the operation, coil pulse durations,
// intervals, debounce and record length the app wrote (variables 7, 9-14) and the breaker timings option,
// it records the breaker it stands for: contact states at 10 samples per ms (buffer 0), the analog input
// with a travel transducer on it, high and low range (buffers 1 and 2), the close and trip coil currents
// at 1 sample per ms (buffer 3) and the coil channels' zero-current levels (buffer 4).
using System;
using System.Collections.Generic;

namespace Instrument
{
    public partial class InstrumentOptions
    {
        /// <summary>Breaker timings: ms from the trip command to the opening of main contacts 1-3.</summary>
        public double[] OpenTimeMs = { 30.0, 30.6, 31.2 };
        /// <summary>ms from the close command to the closing of main contacts 1-3.</summary>
        public double[] CloseTimeMs = { 55.0, 55.8, 56.5 };
        /// <summary>ms a main contact spends on its pre-insertion resistor before it closes (0: none).</summary>
        public double PreInsertionMs = 0;
        /// <summary>ms the auxiliary contacts follow main contact 1 (aux 1 an 'a' contact, aux 2 a 'b' contact).</summary>
        public double AuxDelayMs = 3.0;
        /// <summary>On closing, each main contact bounces open this long, 0.5 ms after it closes (0: clean).</summary>
        public double CloseBounceMs = 0;
        /// <summary>Peak coil currents, in amperes.</summary>
        public double ClosePeakAmps = 5.0, TripPeakAmps = 4.0;
        /// <summary>Volts the coil current channels read at zero current (sent as the test's offsets).</summary>
        public float CoilOffsetVolts = 1.2795f;
        /// <summary>The travel transducer: volts with the breaker open and closed.</summary>
        public double TravelOpenVolts = 0.5, TravelClosedVolts = 4.5;
        /// <summary>ms the instrument takes past the record length before it reports the test done.</summary>
        public int TimeTestProcessingMs = 1000;
    }

    public partial class InstrumentServer
    {
        const byte BUFFER_CONTACTS = 0, BUFFER_ANAH = 1, BUFFER_ANAL = 2, BUFFER_COILS = 3;
        static readonly int[] RecordLengths = { 200, 400, 800, 1600, 2000 };
        const int COIL_SAMPLES = 2016, COIL_CLOSE_OFFSET = 4000;
        // The coil current channel: amperes per volt and the ADC (10 bits over 2.512 V).
        const double COIL_GAIN = 0.017777777777777778, V_REF = 2.512;
        // The analog input's ranges: volts = counts x gain - offset, 12 bits.
        const double GAIN_RH = 0.002786402, OFFSET_RH = 5.675694, GAIN_RL = 0.0005995896, OFFSET_RL = 1.22131908;

        /// <summary>A variable as the app wrote it: one byte, or a big-endian 16-bit word; def if never written.</summary>
        int VariableValue(ushort id, int def)
        {
            if (!variables.TryGetValue(id, out byte[] v) || v.Length < 3) return def;
            return v[1] >= 2 && v.Length >= 4 ? (v[2] << 8) | v[3] : v[2];
        }

        /// <summary>Record length in ms from variable 14 (1-5; 200 ms unless written).</summary>
        int RecordMs()
        {
            int i = VariableValue(14, 1);
            return RecordLengths[Math.Max(1, Math.Min(5, i)) - 1];
        }

        /// <summary>How long a started test runs before it is done: a time test records its whole length first.</summary>
        int TestRunMs()
        {
            lock (state) return runningTestId == TEST_TIME ? RecordMs() + options.TimeTestProcessingMs : 300;
        }

        /// <summary>The operations of variable 7: 1 O, 2 C, 3 O-C, 4 C-O, 5 O-C-O, 6 C-O-C.</summary>
        static readonly string[] Sequences = { "O", "C", "OC", "CO", "OCO", "COC" };

        class Operation { public char Kind; public double At; public double Pulse; }

        /// <summary>Each operation and when it is commanded: the second after interval 1, the third after interval 2.</summary>
        List<Operation> Operations()
        {
            string seq = Sequences[Math.Max(1, Math.Min(6, VariableValue(7, 1))) - 1];
            int closePulse = VariableValue(10, 100), openPulse = VariableValue(11, 100);
            int[] intervals = { VariableValue(12, 300), VariableValue(13, 300) };
            var ops = new List<Operation>();
            double t = 0;
            for (int i = 0; i < seq.Length; i++)
            {
                if (i > 0) t += intervals[i - 1];
                ops.Add(new Operation { Kind = seq[i], At = t, Pulse = seq[i] == 'C' ? closePulse : openPulse });
            }
            return ops;
        }

        /// <summary>State changes of one contact: (time ms, state) in order.</summary>
        List<KeyValuePair<double, int>> ContactEvents(List<Operation> ops, int phase)
        {
            var ev = new List<KeyValuePair<double, int>>();
            foreach (var op in ops)
            {
                if (op.Kind == 'O')
                {
                    ev.Add(new KeyValuePair<double, int>(op.At + options.OpenTimeMs[phase], 0));
                    continue;
                }
                double close = op.At + options.CloseTimeMs[phase];
                if (options.PreInsertionMs > 0) ev.Add(new KeyValuePair<double, int>(close - options.PreInsertionMs, 1));
                ev.Add(new KeyValuePair<double, int>(close, 2));
                if (options.CloseBounceMs > 0)
                {
                    ev.Add(new KeyValuePair<double, int>(close + 0.5, 0));
                    ev.Add(new KeyValuePair<double, int>(close + 0.5 + options.CloseBounceMs, 2));
                }
            }
            return ev;
        }

        /// <summary>The state at time t ms: the last event at or before it.</summary>
        static int StateAt(List<KeyValuePair<double, int>> ev, int initial, double t)
        {
            int s = initial;
            foreach (var e in ev) if (e.Key <= t + 1e-9) s = e.Value;
            return s;
        }

        /// <summary>The buffers of a completed time test, as pipe frames.</summary>
        List<byte[]> TimeTestFrames()
        {
            int recordMs;
            List<Operation> ops;
            lock (state) { recordMs = RecordMs(); ops = Operations(); }
            bool closedAtStart = ops[0].Kind == 'O';
            int mainInitial = closedAtStart ? 2 : 0;

            var mains = new List<KeyValuePair<double, int>>[3];
            for (int p = 0; p < 3; p++) mains[p] = ContactEvents(ops, p);
            // Aux 1 ('a') is closed while the breaker is; aux 2 ('b') the other way round.
            var aux = new List<KeyValuePair<double, int>>();
            foreach (var op in ops)
                aux.Add(new KeyValuePair<double, int>(op.At + (op.Kind == 'O' ? options.OpenTimeMs[0] : options.CloseTimeMs[0]) + options.AuxDelayMs, op.Kind == 'O' ? 0 : 1));

            // Sample k stands at (k - 1) x 0.1 ms: the first sample is taken just before the command, so the
            // record holds one sample more than 10 per ms.
            var contacts = new byte[recordMs * 10 + 1];
            for (int k = 0; k < contacts.Length; k++)
            {
                double t = Math.Round((k - 1) * 0.1, 1);
                int b = 0;
                for (int p = 0; p < 3; p++)
                {
                    // 11 open, 10 on the resistor, 00 closed.
                    int s = StateAt(mains[p], mainInitial, t);
                    int bits = s == 0 ? 3 : s == 1 ? 2 : 0;
                    b |= bits << (2 * p);
                }
                int a = StateAt(aux, closedAtStart ? 1 : 0, t);
                if (a == 1) b |= 0x40;
                else b |= 0x80;
                contacts[k] = (byte)b;
            }

            var coils = new byte[COIL_SAMPLES * 4];
            var anah = new List<byte>();
            var anal = new List<byte>();
            for (int i = 0; i < COIL_SAMPLES; i++)
            {
                double ic = 0, io = 0;
                foreach (var op in ops)
                {
                    if (op.Kind == 'C') ic += CoilAmps(i - op.At, op.Pulse, options.CloseTimeMs[0], options.ClosePeakAmps);
                    else io += CoilAmps(i - op.At, op.Pulse, options.OpenTimeMs[0], options.TripPeakAmps);
                }
                if (i < COIL_CLOSE_OFFSET / 2)
                {
                    PutCoilSample(coils, 2 * i, io);
                    PutCoilSample(coils, COIL_CLOSE_OFFSET + 2 * i, ic);
                }
                if (i < recordMs)
                {
                    double v = TravelVolts(ops, closedAtStart, i);
                    PutWord(anah, (v + OFFSET_RH) / GAIN_RH);
                    PutWord(anal, (v + OFFSET_RL) / GAIN_RL);
                }
            }
            var offsets = new List<byte>(BitConverter.GetBytes(options.CoilOffsetVolts));
            offsets.AddRange(BitConverter.GetBytes(options.CoilOffsetVolts));

            return new List<byte[]>
            {
                PipeFrame(BUFFER_CONTACTS, contacts),
                PipeFrame(BUFFER_ANAH, anah.ToArray()),
                PipeFrame(BUFFER_ANAL, anal.ToArray()),
                PipeFrame(BUFFER_COILS, coils),
                PipeFrame(BUFFER_RESULT_VARIABLES, offsets.ToArray()),
            };
        }

        /// <summary>A coil's current t ms after its command: it rises as the coil's L/R (3 ms) allows, to the peak at a
        /// third of the mechanism time, falls to 60 % as the armature moves (at 60 % of it), comes back to 90 % of the
        /// peak and holds until the pulse ends.</summary>
        static double CoilAmps(double t, double pulse, double mechanism, double peak)
        {
            if (t < 0 || t >= pulse) return 0;
            const double tau = 3;
            double t1 = mechanism / 3, t2 = mechanism * 0.6, t3 = t2 + 5;
            if (t < t1) return peak * (1 - Math.Exp(-t / tau)) / (1 - Math.Exp(-t1 / tau));
            if (t < t2) return peak - 0.4 * peak * (t - t1) / (t2 - t1);
            if (t < t3) return 0.6 * peak + 0.3 * peak * (t - t2) / (t3 - t2);
            return 0.9 * peak;
        }

        /// <summary>10-bit counts, left-aligned in a little-endian word, over the channel's zero-current level.</summary>
        void PutCoilSample(byte[] buffer, int at, double amps)
        {
            int counts = (int)Math.Round((amps * COIL_GAIN + options.CoilOffsetVolts) * 1024 / V_REF);
            counts = Math.Max(0, Math.Min(1023, counts));
            int word = counts << 6;
            buffer[at] = (byte)word;
            buffer[at + 1] = (byte)(word >> 8);
        }

        static void PutWord(List<byte> buffer, double counts)
        {
            int c = Math.Max(0, Math.Min(4095, (int)Math.Round(counts)));
            buffer.Add((byte)c);
            buffer.Add((byte)(c >> 8));
        }

        /// <summary>The transducer moves over 12 ms around main contact 1's change: 8 ms before to 4 ms after.</summary>
        double TravelVolts(List<Operation> ops, bool closedAtStart, double t)
        {
            double v = closedAtStart ? options.TravelClosedVolts : options.TravelOpenVolts;
            foreach (var op in ops)
            {
                double change = op.At + (op.Kind == 'O' ? options.OpenTimeMs[0] : options.CloseTimeMs[0]);
                double from = v, to = op.Kind == 'O' ? options.TravelOpenVolts : options.TravelClosedVolts;
                if (t < change - 8) break;
                v = t >= change + 4 ? to : from + (to - from) * (t - (change - 8)) / 12;
            }
            return v;
        }
    }
}
