// Replacement for the Sharp7 S7 client library, which no registry serves: own code with only the
// members the files call. It speaks S7 over ISO-on-TCP (RFC 1006) on TCP port 102: TPKT and a COTP
// connection request (local TSAP 0x0100, remote TSAP 0x0300 + rack * 0x20 + slot), then COTP data
// transfer carrying the S7 "setup communication" job and, for a multi-variable request, one
// "read var" or "write var" job with all its items (S7ANY addresses, byte transport size, bit
// address = start * 8). Codes: 0 is done; anything else is an error that ErrorText describes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace Sharp7
{
    public static class S7Consts
    {
        public const int S7AreaDB = 0x84;
    }

    public class S7Client
    {
        /// <summary>
        /// Unlike Sharp7, whose codes put ISO and client errors in higher bits (its ISO connect
        /// error is 0x00010000), these numbers are this stub's own, so compare results only with
        /// these constants or through ErrorText.
        /// </summary>
        public const int ErrConnect = 0x0001;
        public const int ErrNotConnected = 0x0002;
        public const int ErrIsoConnect = 0x0003;
        public const int ErrNegotiate = 0x0004;
        public const int ErrTransport = 0x0005;
        public const int ErrJob = 0x0006;
        /// <summary>An item's S7 return code other than success: ErrItem + the code.</summary>
        public const int ErrItem = 0x0100;

        const int Port = 102;
        const int TimeoutMs = 3000;
        TcpClient tcp;
        NetworkStream stream;
        ushort pduReference;

        public bool Connected { get { return stream != null && tcp.Connected; } }

        public int ConnectTo(string address, int rack, int slot)
        {
            Disconnect();
            tcp = new TcpClient { ReceiveTimeout = TimeoutMs, SendTimeout = TimeoutMs };
            try
            {
                if (!tcp.ConnectAsync(address, Port).Wait(TimeoutMs)) { Disconnect(); return ErrConnect; }
            }
            catch (AggregateException) { Disconnect(); return ErrConnect; }
            catch (SocketException) { Disconnect(); return ErrConnect; }
            stream = tcp.GetStream();
            // The high byte 0x03 is the basic connection type; Sharp7 connects as a PG by default,
            // with remote TSAP 0x0100 + rack * 0x20 + slot.
            int remoteTsap = 0x0300 + rack * 0x20 + slot;
            byte[] request = {
                0x11, 0xE0, 0x00, 0x00, 0x00, 0x01, 0x00,           // COTP CR, no class
                0xC0, 0x01, 0x0A,                                   // TPDU size 1024
                0xC1, 0x02, 0x01, 0x00,                             // calling (local) TSAP
                0xC2, 0x02, (byte)(remoteTsap >> 8), (byte)remoteTsap };
            try
            {
                Send(request);
                byte[] confirm = Receive();
                if (confirm.Length < 2 || confirm[1] != 0xD0) { Disconnect(); return ErrIsoConnect; }
                // Only the setup reply's first byte is checked; Sharp7 also reads the negotiated
                // PDU length from it, while this stub never reads that length.
                byte[] setup = Job(new byte[] { 0xF0, 0x00, 0x00, 0x01, 0x00, 0x01, 0x01, 0xE0 }, new byte[0]);
                if (setup == null || setup[0] != 0xF0) { Disconnect(); return ErrNegotiate; }
            }
            catch (IOException) { Disconnect(); return ErrIsoConnect; }
            return 0;
        }

        public string ErrorText(int code)
        {
            switch (code)
            {
                case 0: return "OK";
                case ErrConnect: return "TCP : Connection failed";
                case ErrNotConnected: return "CLI : Client not connected";
                case ErrIsoConnect: return "ISO : Connection refused by the partner";
                case ErrNegotiate: return "CLI : PDU negotiation failed";
                case ErrTransport: return "TCP : Connection lost or timed out";
                case ErrJob: return "CPU : Job refused";
            }
            if ((code & ~0xFF) == ErrItem)
            {
                switch (code & 0xFF)
                {
                    case 0x01: return "CPU : Hardware fault";
                    case 0x03: return "CPU : Access to the object not allowed";
                    case 0x05: return "CPU : Address out of range";
                    case 0x06: return "CPU : Data type not supported";
                    case 0x07: return "CPU : Data type inconsistent";
                    case 0x0A: return "CPU : Object does not exist";
                }
                return "CPU : Item error 0x" + (code & 0xFF).ToString("X2");
            }
            return "CLI : Unknown error 0x" + code.ToString("X");
        }

        /// <summary>Closes the connection, if there is one; 0.</summary>
        public int Disconnect()
        {
            if (tcp != null) tcp.Close();
            tcp = null;
            stream = null;
            return 0;
        }

        void Send(byte[] cotp)
        {
            int length = cotp.Length + 4;
            byte[] frame = new byte[length];
            frame[0] = 3;
            frame[2] = (byte)(length >> 8);
            frame[3] = (byte)length;
            Array.Copy(cotp, 0, frame, 4, cotp.Length);
            stream.Write(frame, 0, frame.Length);
        }

        byte[] Receive()
        {
            byte[] header = ReadExactly(4);
            return ReadExactly((header[2] << 8 | header[3]) - 4);
        }

        byte[] ReadExactly(int count)
        {
            byte[] data = new byte[count];
            for (int done = 0; done < count;)
            {
                int n = stream.Read(data, done, count - done);
                if (n <= 0) throw new IOException("connection closed");
                done += n;
            }
            return data;
        }

        /// <summary>
        /// Sends one S7 job and returns the reply's parameter and data parts together, or null when
        /// the partner answers with an error.
        /// </summary>
        internal byte[] Job(byte[] parameters, byte[] data)
        {
            var pdu = new List<byte> { 0x02, 0xF0, 0x80, 0x32, 0x01, 0x00, 0x00 };
            pduReference++;
            pdu.AddRange(new[] { (byte)(pduReference >> 8), (byte)pduReference });
            pdu.AddRange(new[] { (byte)(parameters.Length >> 8), (byte)parameters.Length, (byte)(data.Length >> 8), (byte)data.Length });
            pdu.AddRange(parameters);
            pdu.AddRange(data);
            Send(pdu.ToArray());
            byte[] reply = Receive();
            // COTP DT (3 bytes), then the S7 header of an ack-data (12 bytes, with error class and code)
            if (reply.Length < 15 || reply[3] != 0x32 || reply[4] != 0x03 || reply[13] != 0 || reply[14] != 0) return null;
            byte[] rest = new byte[reply.Length - 15];
            Array.Copy(reply, 15, rest, 0, rest.Length);
            return rest;
        }

        /// <summary>Runs a read (0x04) or write (0x05) job for all items: 0, or the error that stopped it.</summary>
        internal int Transfer(byte function, List<S7MultiVar.Item> items, int[] results)
        {
            if (!Connected) return ErrNotConnected;
            var parameters = new List<byte> { function, (byte)items.Count };
            var data = new List<byte>();
            for (int i = 0; i < items.Count; i++)
            {
                S7MultiVar.Item it = items[i];
                int bitAddress = it.Start * 8;
                parameters.AddRange(new byte[] { 0x12, 0x0A, 0x10, (byte)it.WordLen, (byte)(it.Amount >> 8), (byte)it.Amount,
                    (byte)(it.DbNumber >> 8), (byte)it.DbNumber, (byte)it.Area, (byte)(bitAddress >> 16), (byte)(bitAddress >> 8), (byte)bitAddress });
                if (function == 0x05)
                {
                    int bits = it.Amount * 8;
                    data.AddRange(new byte[] { 0x00, 0x04, (byte)(bits >> 8), (byte)bits });
                    for (int b = 0; b < it.Amount; b++) data.Add(it.Buffer[b]);
                    if (it.Amount % 2 == 1 && i < items.Count - 1) data.Add(0);
                }
            }
            byte[] reply;
            try
            {
                reply = Job(parameters.ToArray(), data.ToArray());
            }
            catch (IOException) { Disconnect(); return ErrTransport; }
            if (reply == null || reply.Length < 2 || reply[0] != function) return ErrJob;
            int at = 2;
            for (int i = 0; i < items.Count; i++)
            {
                byte code = reply[at];
                results[i] = code == 0xFF ? 0 : ErrItem | code;
                if (function == 0x05) { at++; continue; }
                if (code != 0xFF) { at += 4; continue; }
                int length = reply[at + 1] == 0x04 ? (reply[at + 2] << 8 | reply[at + 3]) / 8 : (reply[at + 2] << 8 | reply[at + 3]);
                Array.Copy(reply, at + 4, items[i].Buffer, 0, Math.Min(length, items[i].Buffer.Length));
                at += 4 + length + (length % 2 == 1 && i < items.Count - 1 ? 1 : 0);
            }
            return 0;
        }
    }

    public class S7MultiVar
    {
        internal class Item
        {
            public int Area, WordLen, DbNumber, Start, Amount;
            public byte[] Buffer;
        }

        readonly S7Client client;
        readonly List<Item> items = new List<Item>();
        public int[] Results = new int[0];

        public S7MultiVar(S7Client client)
        {
            this.client = client;
        }

        /// <summary>
        /// Unlike Sharp7, this never returns false: Sharp7's Add refuses items beyond its maximum
        /// of 20, but this stub adds every item.
        /// </summary>
        public bool Add(int area, int wordLen, int dbNumber, int start, int amount, ref byte[] buffer)
        {
            items.Add(new Item { Area = area, WordLen = wordLen, DbNumber = dbNumber, Start = start, Amount = amount, Buffer = buffer });
            return true;
        }

        public int Read() { return Run(0x04); }

        public int Write() { return Run(0x05); }

        int Run(byte function)
        {
            Results = new int[items.Count];
            int r = client.Transfer(function, items, Results);
            if (r != 0)
                for (int i = 0; i < Results.Length; i++) Results[i] = r;
            return r;
        }
    }
}
