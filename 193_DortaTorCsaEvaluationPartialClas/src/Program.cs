using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;

namespace DortaTor.Csa.Evaluation.PartialClassGenerator
{
    /// <summary>
    /// DortaTor.Csa.Evaluation.PartialClassGenerator.exe TYPE PLUGINFOLDER OUTPUTFOLDER: boots the plug-in system
    /// without a window (<see cref="Registrar"/>) and writes the generated code of TYPE (see <see cref="TypeAction"/>)
    /// for the plug-in in PLUGINFOLDER into OUTPUTFOLDER.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var action = args.Length == 3 ? TypeAction.GetTypeActions().FirstOrDefault(a => a.Name.EqualsIgnoreCase(args[0])) : null;
            if (action == null)
            {
                PrintUsage();
                return 1;
            }

            try
            {
                using (var registrar = new Registrar())
                {
                    registrar.RegisterComponents();
                    action.Generate(new DeviceInfoProvider(registrar.Resolve<PluginRepository>(), registrar.Resolve<IChipFactory>()), args[1], args[2]);
                }

                return 0;
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine($"Error generating {args[0]}:\r\n{ex}");
                Console.Error.WriteLine($"Error: {ex.Message}");
                return -1;
            }
        }

        private static void PrintUsage()
        {
            Console.WriteLine("Syntax: DortaTor.Csa.Evaluation.PartialClassGenerator TYPE PLUGINFOLDER OUTPUTFOLDER");
            Console.WriteLine("  TYPE: " + string.Join(" | ", TypeAction.GetTypeActions().Select(a => a.Name)));
        }
    }
}
