// Example: builds the S210 drives of the device list in a new engineering project (true) or in the
// project whose file is given (false):  S210Create.exe true | S210Create.exe false <project file>
using Drive_S210;

static class Program
{
    static void Main(string[] args)
    {
        new S210DAL().BeginCreatS210(bool.Parse(args[0]), args.Length > 1 ? args[1] : null);
    }
}
