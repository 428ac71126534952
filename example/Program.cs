using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// dotnet run --project example -- SCENE, then one command a line on standard input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Commands.Boot(args.Length > 0 ? args[0] : "Menu");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Commands.Run(line);
            }
            Console.Write(Commands.Show());
            Host.Quit();
        }
    }
}
