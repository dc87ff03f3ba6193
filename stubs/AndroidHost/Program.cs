// The phone from the command line: AndroidHost [--data] DIR [--tablet]; then one line at a time
// from stdin (tap X, type X TEXT, back, resume, quit), each answered with the new screen.
using System;
using System.IO;

namespace ValsaVio.AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            var tablet = false;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--tablet") tablet = true;
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (!args[i].StartsWith("--")) data = args[i];
                else
                {
                    Console.Error.WriteLine("usage: AndroidHost [--data] DIR [--tablet]");
                    return 2;
                }
            }
            data ??= Environment.GetEnvironmentVariable("VALSAVIO_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "valsavio-data");

            using var phone = Phone.Start(data, tablet);
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                if (line == "quit") break;
                var note = phone.Input(line);
                Console.WriteLine("> " + line);
                if (note != null) Console.WriteLine("! " + note);
                Console.WriteLine(phone.Screen());
            }
            return 0;
        }
    }
}
