using System;
using UnityEngine;

// dotnet run --project play [-- --seed N]: loads the title and plays commands read from standard input.
public static class Program
{
    public static int Main(string[] args)
    {
        int seed = Array.IndexOf(args, "--seed");
        if (seed >= 0 && seed + 1 < args.Length)
        {
            UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
        }
        var host = new Host(Console.Out);
        host.Start();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            if (!host.Run(line)) break;
        }
        return 0;
    }
}
