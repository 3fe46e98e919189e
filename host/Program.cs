// The engine's part: starts the player loop on a first scene and reads the typed commands.
namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
