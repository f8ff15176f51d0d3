// The start: does the engine's part of starting the game (a skeleton until the build is whole).
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
