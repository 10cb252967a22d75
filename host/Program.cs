/*
 * Reads commands one line at a time until input ends and passes each one to a Player that writes
 * to the console. "--prefs FILE" chooses the prefs file.
 */
using System;

namespace FruitGarden.Host
{
    /// <summary>
    /// 控制台入口：每行一条输入命令，输入结束即退出
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--prefs");
            Player player = new Player(Console.Out, i >= 0 ? args[i + 1] : null);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Piped input is echoed with "> " so the output reads as a transcript.
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                player.Execute(line);
            }
        }
    }
}
