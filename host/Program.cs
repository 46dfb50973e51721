using System;
using System.Text;

/// <summary>
/// The start: `dotnet run --project host -- [--save DIR] [--seed N] [--beta 0]` builds TitleScene, prints the screen,
/// then carries out the commands read from standard input, one a line, until its end.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string save = "save";
        int seed = 1;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--save": save = args[i + 1]; break;
                case "--seed": seed = int.Parse(args[i + 1]); break;
                case "--beta": SceneBuilder.BetaVersion = args[i + 1] != "0"; break;
                default: Console.Error.WriteLine("usage: host [--save DIR] [--seed N] [--beta 0]"); return 2;
            }
        }
        Console.OutputEncoding = Encoding.UTF8;
        Console.InputEncoding = Encoding.UTF8;
        GameSession session = GameSession.Start(save, seed);
        Print(session.StartMessages);
        Print(session.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected && line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line.Trim());
            }
            Print(session.Do(line));
        }
        session.Quit();
        return 0;
    }

    private static void Print(string text)
    {
        if (text.Length > 0)
        {
            Console.WriteLine(text);
        }
    }
}
