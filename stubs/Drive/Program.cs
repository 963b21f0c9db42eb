// Stand-in for the drive (a G120XA or a V20), which is a device and not here. It holds the drive's
// parameters, seeded from a plain text file, and answers on its links as the drive does: USS on a
// serial line (one end of a pseudo-terminal pair made by socat). Each change it receives prints
// one line: parameter, index, value and drive object.
//
//   mono Drive.exe <seed file> [--uss <serial device>]
using System;
using System.Threading;

namespace Drive
{
    static class Program
    {
        static int Main(string[] args)
        {
            var store = new ParameterStore();
            store.LoadSeed(args[0]);
            var links = new System.Collections.Generic.List<Thread>();
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--uss")
                {
                    var uss = new UssLink(store, args[i + 1]);
                    links.Add(new Thread(uss.Run));
                }
            }
            foreach (Thread t in links) t.Start();
            Console.WriteLine("ready");
            foreach (Thread t in links) t.Join();
            return 0;
        }
    }
}
