namespace DortaTor.Csa.Remoting.ConsoleClient
{
    using System;

    /// <summary>
    /// Program class containing the main entry point.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Main entry point.
        /// </summary>
        /// <param name="args">Optional connection arguments used to open a connection at startup.</param>
        public static void Main(string[] args)
        {
            // The culture is set before any client exists. If this fails, startup stops with exit
            // code -1 once ENTER is pressed.
            try
            {
                DortaTor.Csa.EnvironmentUtility.SetDefaultThreadCurrentCulture();
            }
            catch(InvalidOperationException ex)
            {
                Console.WriteLine("Initialization error:");
                Console.WriteLine(ex.Message);
                Console.WriteLine("\r\nPress ENTER to exit...");
                Console.ReadLine();
                Environment.Exit(-1);
            }

            // Run returns only when standard input ends.
            new ConsoleClient(args).Run();
        }
    }
}
