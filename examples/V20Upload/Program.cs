// Example: uploads all V20 parameters over USS, on the serial port given as argument, into the
// Excel backup.
using V20_Parameter_Upload_cn;

static class Program
{
    static void Main(string[] args)
    {
        new V20_Upload_cn().Upload_cn(args[0]);
    }
}
