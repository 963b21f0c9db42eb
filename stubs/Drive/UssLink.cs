// Part of the stand-in for the drive (a G120XA or a V20, a device that is not here): its USS link.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Drive
{
    /// <summary>
    /// The drive's USS link on a serial line. A telegram is STX 0x02, LGE (count of the bytes that
    /// follow), ADR, PKE (AK in the high nibble, PNU in the low 11 bits), IND (high byte: parameter
    /// page, low byte: index), PWE (LGE - 6 - PZD bytes: 2 or 4), PZD, then BCC, the XOR of all bytes
    /// before it. The page adds 2000 for bit 0x80, 4000 for each step of bits 0x70 and 32000 for bit
    /// 0x04. Requests: AK 1 read, AK 2 change a 16-bit value (first two PWE bytes), AK 3 change a
    /// 32-bit value. The reply has the request's length: AK 1 (16-bit value) or AK 2 (32-bit value)
    /// with number, index and value, or AK 7 with the error number in the first two PWE bytes:
    /// 0 no such parameter, 3 index beyond the array, 4 index on a parameter that is no array.
    /// As on a USS bus, a telegram starts only after a pause of two character times on the line:
    /// one that follows the previous bytes without that pause is not taken as a telegram. The line
    /// runs at 9600 baud (11 bits a character), so bytes written while earlier ones are still on
    /// the wire follow them without a pause.
    /// </summary>
    public class UssLink
    {
        const double CharacterMs = 11 * 1000.0 / 9600;
        readonly ParameterStore store;
        readonly Stream line;

        public UssLink(ParameterStore store, string device)
        {
            this.store = store;
            line = new FileStream(device, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        }

        public void Run()
        {
            var clock = Stopwatch.StartNew();
            var pending = new List<byte>();
            bool paused = true;        // the line was quiet before pending[0]
            double wireEnd = -1000;    // when the last byte received so far ends on the wire
            var chunk = new byte[512];
            while (true)
            {
                int n = line.Read(chunk, 0, chunk.Length);
                if (n <= 0) return;
                double now = clock.Elapsed.TotalMilliseconds;
                if (pending.Count == 0) paused = now - wireEnd >= 2 * CharacterMs;
                wireEnd = Math.Max(now, wireEnd) + n * CharacterMs;
                for (int i = 0; i < n; i++) pending.Add(chunk[i]);
                while (pending.Count > 0)
                {
                    if (pending[0] != 0x02 || !paused) { pending.Clear(); break; }
                    if (pending.Count < 2 || pending.Count < pending[1] + 2) break;
                    int length = pending[1] + 2;
                    byte[] telegram = pending.GetRange(0, length).ToArray();
                    pending.RemoveRange(0, length);
                    paused = false;
                    byte[] reply = Answer(telegram);
                    if (reply != null)
                    {
                        line.Write(reply, 0, reply.Length);
                        line.Flush();
                    }
                }
            }
        }

        byte[] Answer(byte[] t)
        {
            int pweBytes = t[1] - 6 - store.PzdBytes;
            if (t.Length < 8 || (pweBytes != 2 && pweBytes != 4) || Bcc(t, t.Length - 1) != t[t.Length - 1]) return null;
            int ak = t[3] >> 4;
            int page = t[5];
            int number = ((t[3] & 0x07) << 8 | t[4]) + ((page & 0x80) != 0 ? 2000 : 0) + ((page >> 4) & 7) * 4000 + ((page & 0x04) != 0 ? 32000 : 0);
            int index = t[6];
            if (ak < 1 || ak > 3) return null;

            byte[] r = new byte[t.Length];
            Array.Copy(t, r, 7);
            Parameter p = store.Find(number);
            int error = p == null ? 0 : (!p.IsArray && index != 0) ? 4 : (index >= p.Values.Count) ? 3 : -1;
            if (error >= 0)
            {
                r[3] = (byte)(0x70 | (t[3] & 0x0F));
                r[7] = 0;
                r[8] = (byte)error;
            }
            else
            {
                if (ak == 2) store.Change(p, index, (uint)(t[7] << 8 | t[8]));
                if (ak == 3) store.Change(p, index, pweBytes == 4 ? (uint)(t[7] << 24 | t[8] << 16 | t[9] << 8 | t[10]) : (uint)(t[7] << 8 | t[8]));
                uint v = p.Values[index];
                r[3] = (byte)((p.Is32Bit ? 0x20 : 0x10) | (t[3] & 0x0F));
                if (p.Is32Bit && pweBytes == 4)
                {
                    r[7] = (byte)(v >> 24); r[8] = (byte)(v >> 16); r[9] = (byte)(v >> 8); r[10] = (byte)v;
                }
                else
                {
                    r[7] = (byte)(v >> 8); r[8] = (byte)v;
                }
            }
            r[1] = t[1];
            r[r.Length - 1] = Bcc(r, r.Length - 1);
            return r;
        }

        static byte Bcc(byte[] data, int count)
        {
            byte x = 0;
            for (int i = 0; i < count; i++) x ^= data[i];
            return x;
        }
    }
}
