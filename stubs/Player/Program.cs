// Stand-in for the Unity player: starts scene StartGame (or the one named), then reads one command
// a line from standard input until quit or the end of input.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Session session = new Session(Console.Out);
        session.Start(args.Length > 0 ? args[0] : "StartGame");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            if (!session.Run(line))
            {
                break;
            }
        }
    }
}
