// Stand-in for Burn, WiX's native engine, which runs only on Windows. Start: mono Burn.exe [switches].
namespace Burn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return new BurnEngine(args).Run();
        }
    }
}
