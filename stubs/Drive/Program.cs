// Stand-in for the drive (a G120XA or a V20), which is a device and not here. It holds the drive's
// parameters, seeded from a plain text file (and, for the G120XA, defined by its parameter list
// workbook), and answers on its links as the drive does: USS on a serial line (one end of a
// pseudo-terminal pair made by socat) and S7 on TCP (address and port, 127.0.0.1:102 if none is
// given). Each change it receives prints one line: parameter, index, value and drive object.
//
//   mono Drive.exe <seed file> [--list <parameter list .xlsx>] [--uss <serial device>] [--s7 [<address:port>]]
using System;
using System.Collections.Generic;
using System.Threading;

namespace Drive
{
    static class Program
    {
        static int Main(string[] args)
        {
            var store = new ParameterStore();
            string list = null, uss = null, s7 = null;
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--list") list = args[++i];
                else if (args[i] == "--uss") uss = args[++i];
                else if (args[i] == "--s7") s7 = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "127.0.0.1:102";
            }
            if (list != null) store.LoadList(list);
            store.LoadSeed(args[0]);
            var links = new List<Thread>();
            if (uss != null) links.Add(new Thread(new UssLink(store, uss).Run));
            if (s7 != null) links.Add(new Thread(new S7Link(store, s7).Run));
            foreach (Thread t in links) t.Start();
            Console.WriteLine("ready");
            foreach (Thread t in links) t.Join();
            return 0;
        }
    }
}
