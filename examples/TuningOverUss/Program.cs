// Example: the G120XA one-button commissioning over USS on the serial port given as argument.
using G120XA_Onebuttontuning;

static class Program
{
    static void Main(string[] args)
    {
        new Onebuttontuing().OneButtonTuning(args[0]);
    }
}
