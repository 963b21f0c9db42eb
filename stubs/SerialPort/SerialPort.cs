// Replacement for one member of System.IO.Ports.SerialPort, compiled as source into the projects
// that talk over a serial port. Mono's SerialPort throws NotImplementedException when
// ReceivedBytesThreshold is set, which the files do before every read; the threshold only
// matters to the DataReceived event, which they don't use. This class is the framework's
// SerialPort (through the extern alias "framework" that SerialPort.targets gives System.dll) with
// that property kept as a plain value, checked as the framework checks it. A class compiled from
// source takes precedence over the framework's class of the same full name (warning CS0436), so
// the files stay as they are.
extern alias framework;

namespace System.IO.Ports
{
    public class SerialPort : framework::System.IO.Ports.SerialPort
    {
        int receivedBytesThreshold = 1;

        public new int ReceivedBytesThreshold
        {
            get { return receivedBytesThreshold; }
            set
            {
                if (value <= 0) throw new ArgumentOutOfRangeException("value");
                receivedBytesThreshold = value;
            }
        }
    }
}
