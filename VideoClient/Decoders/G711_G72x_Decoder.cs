/*
 * Turns camera sound into 16-bit little-endian PCM, written two bytes per sample. decode reads the
 * input byte by byte. Depending on CurrentBitStream, which is fixed in the constructor, it either
 * expands each byte with a G.711 table or unpacks 3, 4 or 5-bit ADPCM codes and passes each one to
 * decodeAdpcm. decodeAdpcm predicts a sample from the State history and adds the dequantized
 * difference, then update adapts the step size and the predictor. The bit buffer and State stay in
 * the instance between decode calls, so each stream needs its own decoder.
 */
using System;
using System.IO;
using vi;

namespace Decoders
{
    /// <summary>
    /// Sound of IP cameras to 16-bit PCM (little-endian): G.711 u-law and A-law, G.726 at 24, 32
    /// and 40 kbit/s (ADPCM after ITU-T G.726, codes packed from the least significant bit as in
    /// RTP). The ADPCM state carries over from packet to packet.
    /// </summary>
    public class G711_G72x_Decoder : IDisposable
    {
        /// <summary>
        /// _64kbps selects u-law and ALaw selects A-law; the other three members set the ADPCM code
        /// width in decode to 3, 4 or 5 bits.
        /// </summary>
        public enum BitStream
        {
            _64kbps,
            _24kbps,
            _32kbps,
            _40kbps,
            ALaw,
        }

        private readonly ILogSystem logSystem;
        private readonly State state = new State();
        /// <summary>
        /// Bits already read but not yet used as a code, lowest first; together with bitCount they
        /// keep a code that is split across a packet boundary until the next decode call.
        /// </summary>
        private int bitBuffer;
        private int bitCount;

        public G711_G72x_Decoder(BitStream bitStream, ILogSystem logSystem)
        {
            CurrentBitStream = bitStream;
            this.logSystem = logSystem;
        }

        public BitStream CurrentBitStream { get; private set; }

        public void decode(Stream inputData, Stream decodedData)
        {
            int b;
            // Reading stops at the end of inputData and nothing is flushed, so leftover bits wait
            // for the next call.
            while ((b = inputData.ReadByte()) >= 0)
            {
                switch (CurrentBitStream)
                {
                    case BitStream._64kbps:
                        writeSample(decodedData, ulaw2linear((byte)b));
                        break;
                    case BitStream.ALaw:
                        writeSample(decodedData, alaw2linear((byte)b));
                        break;
                    default:
                        int bits = CurrentBitStream == BitStream._24kbps ? 3 : CurrentBitStream == BitStream._32kbps ? 4 : 5;
                        // Each new byte goes above the leftover bits. With 3-bit codes, the first
                        // byte yields two codes and leaves 2 bits. The second makes 10 bits,
                        // giving three codes and leaving 1. The third makes 9 bits for three more,
                        // so three bytes give eight samples.
                        bitBuffer |= b << bitCount;
                        bitCount += 8;
                        while (bitCount >= bits)
                        {
                            int code = bitBuffer & ((1 << bits) - 1);
                            bitBuffer >>= bits;
                            bitCount -= bits;
                            writeSample(decodedData, decodeAdpcm(code, bits));
                        }
                        break;
                }
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Low byte first; a sample outside the 16-bit range would keep only its low 16 bits.
        /// </summary>
        private static void writeSample(Stream output, int sample)
        {
            output.WriteByte((byte)sample);
            output.WriteByte((byte)(sample >> 8));
        }

        #region G.711

        public static int ulaw2linear(byte u)
        {
            // The byte is inverted first: for 0xFF this gives u = 0 and t = 0x84 with no shift, so
            // the result is 0. When the top bit of the inverted byte is set, the result is
            // negative.
            u = (byte)~u;
            int t = ((u & 0x0F) << 3) + 0x84;
            t <<= (u & 0x70) >> 4;
            return (u & 0x80) != 0 ? 0x84 - t : t - 0x84;
        }

        public static int alaw2linear(byte a)
        {
            // Trace for 0xD5: after the XOR, a is 0x80, so t = 0, and segment 0 makes t = 8; since
            // the top bit is set the result is +8, and with it clear the result would be -8.
            a ^= 0x55;
            int t = (a & 0x0F) << 4;
            int seg = (a & 0x70) >> 4;
            switch (seg)
            {
                case 0: t += 8; break;
                case 1: t += 0x108; break;
                default: t += 0x108; t <<= seg - 1; break;
            }
            return (a & 0x80) != 0 ? t : -t;
        }

        #endregion

        #region G.726

        /// <summary>
        /// Adaptive state of one decoder, changed by update after every ADPCM code. It holds the
        /// last six quantized differences and the last two reconstructed samples in the compact
        /// float form made by toFloat, the predictor coefficients a and b, and the step-size and
        /// speed-control values.
        /// </summary>
        private class State
        {
            public int yl = 34816;
            public short yu = 544;
            public short dms, dml, ap;
            public short[] a = new short[2];
            public short[] b = new short[6];
            public short[] pk = new short[2];
            public short[] dq = { 32, 32, 32, 32, 32, 32 };
            public short[] sr = { 32, 32 };
            public bool td;
        }

        private static readonly short[] power2 = { 1, 2, 4, 8, 0x10, 0x20, 0x40, 0x80, 0x100, 0x200, 0x400, 0x800, 0x1000, 0x2000, 0x4000 };

        private static readonly short[] dqlntab24 = { -2048, 135, 273, 373, 373, 273, 135, -2048 };
        private static readonly short[] witab24 = { -128, 960, 4384, 18624, 18624, 4384, 960, -128 };
        private static readonly short[] fitab24 = { 0, 0x200, 0x400, 0xE00, 0xE00, 0x400, 0x200, 0 };

        private static readonly short[] dqlntab32 = { -2048, 4, 135, 213, 273, 323, 373, 425, 425, 373, 323, 273, 213, 135, 4, -2048 };
        private static readonly short[] witab32 = { -12, 18, 41, 64, 112, 198, 355, 1122, 1122, 355, 198, 112, 64, 41, 18, -12 };
        private static readonly short[] fitab32 = { 0, 0, 0, 0x200, 0x200, 0x200, 0x600, 0xE00, 0xE00, 0x600, 0x200, 0x200, 0x200, 0, 0, 0 };

        private static readonly short[] dqlntab40 = { -2048, -66, 28, 104, 169, 224, 274, 318, 358, 395, 429, 459, 488, 514, 539, 566,
            566, 539, 514, 488, 459, 429, 395, 358, 318, 274, 224, 169, 104, 28, -66, -2048 };
        private static readonly short[] witab40 = { 448, 448, 768, 1248, 1280, 1312, 1856, 3200, 4512, 5728, 7008, 8960, 11456, 14080, 16928, 22272,
            22272, 16928, 14080, 11456, 8960, 7008, 5728, 4512, 3200, 1856, 1312, 1280, 1248, 768, 448, 448 };
        private static readonly short[] fitab40 = { 0, 0, 0, 0, 0, 0x200, 0x200, 0x200, 0x200, 0x200, 0x400, 0x600, 0x800, 0xA00, 0xC00, 0xC00,
            0xC00, 0xC00, 0xA00, 0x800, 0x600, 0x400, 0x200, 0x200, 0x200, 0x200, 0x200, 0, 0, 0, 0, 0 };

        private int decodeAdpcm(int code, int bits)
        {
            short[] dqlntab, witab, fitab;
            int wiShift = 0;
            switch (bits)
            {
                case 3: dqlntab = dqlntab24; witab = witab24; fitab = fitab24; break;
                case 4: dqlntab = dqlntab32; witab = witab32; fitab = fitab32; wiShift = 5; break;
                default: dqlntab = dqlntab40; witab = witab40; fitab = fitab40; break;
            }
            // Both predictors read State before update changes it, so these steps must stay in
            // this order.
            short sezi = (short)predictorZero(state);
            short sez = (short)(sezi >> 1);
            short sei = (short)(sezi + predictorPole(state));
            short se = (short)(sei >> 1);
            short y = (short)stepSize(state);
            // The top bit of the code is the sign, and the whole code indexes the tables, so with
            // 4 bits code 8 is negative and reads dqlntab32[8]. reconstruct returns a negative
            // difference as its magnitude minus 0x8000, and the mask on the next line recovers the
            // magnitude: 100 comes back as -32668, and -32668 & 0x3FFF is 100.
            short dq = (short)reconstruct((code & (1 << (bits - 1))) != 0, dqlntab[code], y);
            short sr = (short)(dq < 0 ? se - (dq & 0x3FFF) : se + dq);
            short dqsez = (short)(sr - se + sez);
            update(bits, y, witab[code] << wiShift, fitab[code], dq, sr, dqsez, state);
            // The reconstructed signal is scaled by 4 and clamped to the 16-bit range.
            return Math.Max(-32768, Math.Min(32767, sr << 2));
        }

        /// <summary>
        /// Counts the leading table entries that are not above val; on power2 this is the bit
        /// length, so 5 gives 3.
        /// </summary>
        private static int quan(int val, short[] table)
        {
            int i = 0;
            while (i < table.Length && val >= table[i])
                i++;
            return i;
        }

        /// <summary>
        /// Multiplies a coefficient by a value in the compact float form through separate exponents
        /// and mantissas; the sign comes from the XOR of the two inputs.
        /// </summary>
        private static int fmult(int an, int srn)
        {
            int anmag = an > 0 ? an : ((-an) & 0x1FFF);
            int anexp = quan(anmag, power2) - 6;
            int anmant = anmag == 0 ? 32 : anexp >= 0 ? anmag >> anexp : anmag << -anexp;
            int wanexp = anexp + ((srn >> 6) & 0xF) - 13;
            int wanmant = (anmant * (srn & 0x3F) + 0x30) >> 4;
            int retval = wanexp >= 0 ? ((wanmant << wanexp) & 0x7FFF) : (wanmant >> -wanexp);
            return (an ^ srn) < 0 ? -retval : retval;
        }

        private static int predictorZero(State s)
        {
            int sezi = fmult(s.b[0] >> 2, s.dq[0]);
            for (int i = 1; i < 6; i++)
                sezi += fmult(s.b[i] >> 2, s.dq[i]);
            return sezi;
        }

        private static int predictorPole(State s)
        {
            return fmult(s.a[1] >> 2, s.sr[1]) + fmult(s.a[0] >> 2, s.sr[0]);
        }

        /// <summary>
        /// Once ap reaches 256, the fast step size is used alone; below that, the slow one is moved
        /// toward it by ap/4 sixty-fourths of the difference.
        /// </summary>
        private static int stepSize(State s)
        {
            if (s.ap >= 256)
                return s.yu;
            int y = s.yl >> 6;
            int dif = s.yu - y;
            int al = s.ap >> 2;
            if (dif > 0)
                y += (dif * al) >> 6;
            else if (dif < 0)
                y += (dif * al + 0x3F) >> 6;
            return y;
        }

        private static int reconstruct(bool sign, int dqln, int y)
        {
            short dql = (short)(dqln + (y >> 2));
            if (dql < 0)
                return sign ? -0x8000 : 0;
            int dex = (dql >> 7) & 15;
            int dqt = 128 + (dql & 127);
            int dq = (dqt << 7) >> (14 - dex);
            return sign ? dq - 0x8000 : dq;
        }

        /// <summary>
        /// The exponent is the bit length, followed by six mantissa bits, so 5 gives (3 &lt;&lt; 6)
        /// + 40 = 232. A negative value is marked by subtracting 0x400.
        /// </summary>
        private static short toFloat(int mag, bool negative)
        {
            int exp = quan(mag, power2);
            int f = (exp << 6) + ((mag << 6) >> exp);
            return (short)(negative ? f - 0x400 : f);
        }

        private static void update(int codeSize, int y, int wi, int fi, short dq, short sr, short dqsez, State s)
        {
            short pk0 = (short)(dqsez < 0 ? 1 : 0);
            int mag = dq & 0x7FFF;

            int ylint = s.yl >> 15;
            int ylfrac = (s.yl >> 10) & 0x1F;
            int thr1 = (32 + ylfrac) << ylint;
            int thr2 = ylint > 9 ? 31 << 10 : thr1;
            int dqthr = (thr2 + (thr2 >> 1)) >> 1;
            // tr is set only when the previous update set td and the difference is large; it then
            // zeroes every predictor coefficient and forces ap to 256 further down.
            bool tr = s.td && mag > dqthr;

            s.yu = (short)(y + ((wi - y) >> 5));
            // The fast step size is kept between 544 and 5120.
            if (s.yu < 544) s.yu = 544;
            else if (s.yu > 5120) s.yu = 5120;
            s.yl += s.yu + ((-s.yl) >> 6);

            short a2p = 0;
            if (tr)
            {
                s.a[0] = s.a[1] = 0;
                for (int i = 0; i < 6; i++)
                    s.b[i] = 0;
            }
            else
            {
                int pks1 = pk0 ^ s.pk[0];
                a2p = (short)(s.a[1] - (s.a[1] >> 7));
                if (dqsez != 0)
                {
                    int fa1 = pks1 != 0 ? s.a[0] : -s.a[0];
                    if (fa1 < -8191) a2p -= 0x100;
                    else if (fa1 > 8191) a2p += 0xFF;
                    else a2p += (short)(fa1 >> 5);

                    if ((pk0 ^ s.pk[1]) != 0)
                    {
                        if (a2p <= -12160) a2p = -12288;
                        else if (a2p >= 12416) a2p = 12288;
                        else a2p -= 0x80;
                    }
                    else if (a2p <= -12416) a2p = -12288;
                    else if (a2p >= 12160) a2p = 12288;
                    else a2p += 0x80;
                }
                s.a[1] = a2p;

                s.a[0] -= (short)(s.a[0] >> 8);
                if (dqsez != 0)
                    s.a[0] += (short)(pks1 == 0 ? 192 : -192);
                int a1ul = 15360 - a2p;
                if (s.a[0] < -a1ul) s.a[0] = (short)-a1ul;
                else if (s.a[0] > a1ul) s.a[0] = (short)a1ul;

                for (int i = 0; i < 6; i++)
                {
                    s.b[i] -= (short)(s.b[i] >> (codeSize == 5 ? 9 : 8));
                    if ((dq & 0x7FFF) != 0)
                        s.b[i] += (short)((dq ^ s.dq[i]) >= 0 ? 128 : -128);
                }
            }

            // The histories shift by one, so index 0 holds the newest value, which predictorZero
            // and predictorPole read for the next code.
            for (int i = 5; i > 0; i--)
                s.dq[i] = s.dq[i - 1];
            s.dq[0] = mag == 0 ? (short)(dq >= 0 ? 0x20 : unchecked((short)0xFC20)) : toFloat(mag, dq < 0);

            s.sr[1] = s.sr[0];
            if (sr == 0) s.sr[0] = 0x20;
            else if (sr > 0) s.sr[0] = toFloat(sr, false);
            else if (sr > -32768) s.sr[0] = toFloat(-sr, true);
            else s.sr[0] = unchecked((short)0xFC20);

            s.pk[1] = s.pk[0];
            s.pk[0] = pk0;

            if (tr) s.td = false;
            else s.td = a2p < -11776;

            // dms and dml are short and long running averages of fi. When they differ enough, or
            // the step size is small, or td is set, ap grows toward 0x200; otherwise it decays
            // toward zero.
            s.dms += (short)((fi - s.dms) >> 5);
            s.dml += (short)(((fi << 2) - s.dml) >> 7);

            if (tr)
                s.ap = 256;
            else if (y < 1536 || s.td || Math.Abs((s.dms << 2) - s.dml) >= (s.dml >> 3))
                s.ap += (short)((0x200 - s.ap) >> 4);
            else
                s.ap += (short)((-s.ap) >> 4);
        }

        #endregion
    }
}
