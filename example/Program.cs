using System;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace renrovia.Example
{
    /// <summary>
    /// Does AutoCAD's part for the plug-in: opens the drawing named by the first argument (a new empty
    /// drawing without one), then reads command names from standard input and runs the plug-in's
    /// command of that name, until the end of input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Application.DocumentManager.Open(args[0]);
            }
            else
            {
                Application.DocumentManager.Add("");
            }
            while (true)
            {
                Console.Write("\nCommand: ");
                string name = Console.ReadLine();
                if (name == null)
                {
                    break;
                }
                name = name.Trim();
                MethodInfo command = Find(name);
                if (command == null)
                {
                    Console.Write("Unknown command \"" + name + "\".");
                }
                else
                {
                    command.Invoke(null, null);
                }
            }
            Console.WriteLine();
        }

        // The public static method of the plug-in whose [CommandMethod] name matches, case-insensitive.
        private static MethodInfo Find(string name)
        {
            foreach (Type type in typeof(TeklaBeamCommands).Assembly.GetExportedTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    CommandMethodAttribute attribute = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (attribute != null && string.Equals(attribute.GlobalName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return method;
                    }
                }
            }
            return null;
        }
    }
}
