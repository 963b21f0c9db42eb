// Part of the stand-in for the drive (a G120XA, a device that is not here): its S7 link.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Drive
{
    /// <summary>
    /// The drive's S7 link (ISO-on-TCP, RFC 1006): it accepts the COTP connection, answers S7
    /// "setup communication", and "read var" / "write var" for area DB (0x84) as the drive maps its
    /// parameters: DB number = parameter number, byte offset = drive object * 1024 + index, 4 bytes
    /// big-endian (a 16-bit value in the last two). An item for a parameter the drive does not have
    /// (or not on that drive object) gets return code 0x0A, object does not exist; an index it does
    /// not have, or another length, 0x05, address out of range.
    /// </summary>
    public class S7Link
    {
        readonly ParameterStore store;
        readonly TcpListener listener;

        public S7Link(ParameterStore store, string endpoint)
        {
            this.store = store;
            string[] parts = endpoint.Split(':');
            listener = new TcpListener(IPAddress.Parse(parts[0]), parts.Length > 1 ? int.Parse(parts[1]) : 102);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
        }

        public void Run()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte[] cotp = Receive(stream);
                        if (cotp[1] == 0xE0)          // connection request: confirm with the same parameters
                        {
                            byte[] confirm = (byte[])cotp.Clone();
                            confirm[1] = 0xD0;
                            confirm[2] = cotp[4]; confirm[3] = cotp[5];
                            confirm[4] = 0x00; confirm[5] = 0x02;
                            Send(stream, confirm);
                        }
                        else if (cotp[1] == 0xF0 && cotp.Length >= 13 && cotp[3] == 0x32 && cotp[4] == 0x01)
                        {
                            Send(stream, Answer(cotp));
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        byte[] Answer(byte[] cotp)
        {
            int paramLength = cotp[9] << 8 | cotp[10];
            int dataLength = cotp[11] << 8 | cotp[12];
            byte[] param = new byte[paramLength];
            byte[] data = new byte[dataLength];
            Array.Copy(cotp, 13, param, 0, paramLength);
            Array.Copy(cotp, 13 + paramLength, data, 0, dataLength);

            var replyParam = new List<byte>();
            var replyData = new List<byte>();
            if (param[0] == 0xF0)
            {
                replyParam.AddRange(param);
                // The reply keeps the caller's job counts but always offers a PDU length of 480
                // (0x01E0), whatever length was asked for. A real S7 partner answers with a length
                // no larger than the one requested.
                replyParam[6] = 0x01; replyParam[7] = 0xE0;
            }
            else if (param[0] == 0x04 || param[0] == 0x05)
            {
                int count = param[1];
                replyParam.Add(param[0]);
                replyParam.Add((byte)count);
                int at = 0;
                for (int i = 0; i < count; i++)
                {
                    int item = 2 + i * 12;
                    int amount = param[item + 4] << 8 | param[item + 5];
                    int db = param[item + 6] << 8 | param[item + 7];
                    int area = param[item + 8];
                    int offset = (param[item + 9] << 16 | param[item + 10] << 8 | param[item + 11]) / 8;
                    Parameter p = area == 0x84 ? store.Find(db) : null;
                    int index = offset % 1024;
                    byte code = p == null || p.DriveObject != offset / 1024 ? (byte)0x0A
                        : amount != 4 || (!p.IsArray && index != 0) || index >= p.Values.Count ? (byte)0x05 : (byte)0xFF;
                    bool last = i == count - 1;
                    if (param[0] == 0x04)
                    {
                        if (code != 0xFF) { replyData.AddRange(new byte[] { code, 0x00, 0x00, 0x00 }); continue; }
                        uint v = p.Values[index];
                        replyData.AddRange(new byte[] { 0xFF, 0x04, 0x00, 0x20, (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
                    }
                    else
                    {
                        int bytes = (data[at + 1] == 0x04 ? (data[at + 2] << 8 | data[at + 3]) / 8 : data[at + 2] << 8 | data[at + 3]);
                        if (code == 0xFF && bytes == 4)
                            store.Change(p, index, (uint)(data[at + 4] << 24 | data[at + 5] << 16 | data[at + 6] << 8 | data[at + 7]));
                        else if (code == 0xFF)
                            code = 0x05;
                        replyData.Add(code);
                        at += 4 + bytes + (bytes % 2 == 1 && !last ? 1 : 0);
                    }
                }
            }
            var reply = new List<byte> { 0x02, 0xF0, 0x80, 0x32, 0x03, 0x00, 0x00, cotp[7], cotp[8] };
            reply.AddRange(new[] { (byte)(replyParam.Count >> 8), (byte)replyParam.Count, (byte)(replyData.Count >> 8), (byte)replyData.Count, (byte)0, (byte)0 });
            reply.AddRange(replyParam);
            reply.AddRange(replyData);
            return reply.ToArray();
        }

        static byte[] Receive(Stream stream)
        {
            byte[] header = ReadExactly(stream, 4);
            return ReadExactly(stream, (header[2] << 8 | header[3]) - 4);
        }

        static byte[] ReadExactly(Stream stream, int count)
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

        static void Send(Stream stream, byte[] cotp)
        {
            byte[] frame = new byte[cotp.Length + 4];
            frame[0] = 3;
            frame[2] = (byte)(frame.Length >> 8);
            frame[3] = (byte)frame.Length;
            Array.Copy(cotp, 0, frame, 4, cotp.Length);
            stream.Write(frame, 0, frame.Length);
        }
    }
}
