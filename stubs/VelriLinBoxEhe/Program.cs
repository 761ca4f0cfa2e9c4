// Stand-in for the E-Health editor (VelriLinBoxEhe.exe), a separate program that cannot be had here.
// It does only what its caller, EHealthInstall.StartEhe, can observe: it writes the arguments it was
// started with to its console and to arguments.txt in its own folder.
using System;
using System.IO;

namespace VelriLinBoxEhe
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var arguments = string.Join(Environment.NewLine, args);
            Console.WriteLine(arguments);
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "arguments.txt"), arguments);
        }
    }
}
