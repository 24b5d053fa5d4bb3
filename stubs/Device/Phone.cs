// Stand-in for the phone: loads the app, starts its launcher activity and takes the typed device commands
// of DESIGN.md, one a line, printing the screen after each.
using System;
using System.IO;
using Android.StandIn;

namespace Device
{
    /// <summary>
    /// The device's console: a command interpreter over the Android stand-in's driver.
    /// </summary>
    public static class Phone
    {
        public static int Main(string[] args)
        {
            // The app's private storage survives between starts, so a registered device starts registered.
            Android.App.Application.DataFolder = Environment.GetEnvironmentVariable("VOYAGE_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
            Console.WriteLine(typeof(Voyage.Resource).Assembly.GetName().Name + " on the device stand-in");
            Console.WriteLine(Driver.Run("start " + string.Join(" ", args)));
            Session(Console.In, Console.Out);
            return 0;
        }

        /// <summary>
        /// Runs each command line until `quit` or the end of the input; a failed command prints its error.
        /// </summary>
        public static void Session(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                output.Write("> " + line + Environment.NewLine);
                try
                {
                    output.WriteLine(Driver.Run(line));
                }
                catch (Exception e)
                {
                    output.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
            }
        }
    }
}
