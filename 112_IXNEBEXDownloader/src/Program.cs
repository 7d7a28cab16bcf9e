using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Windows.Forms;
using DortaTor.IXNEBEX.PluginFinder;

namespace IXNEBEXDownloader
{
    internal static class Program
    {
        internal const string AlienAssemblyFolderArg = "/alienAssemblyFolder=";

        /// <summary>
        /// Started by hand, or by the StartIxnebex sequence with one /alienAssemblyFolder="..." per
        /// folder (the host's application folder first, then its plug-in folders): the assemblies
        /// there resolve for the plug-ins loaded here.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            ResolveAlienAssemblies(ParseAlienAssemblyFolders(args));
            Run();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Run()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            SplashScreen splash = new SplashScreen();
            splash.Show();
            splash.Refresh();

            Form1 mainForm = new Form1();
            mainForm.Shown += (s, e) => splash.Close();

            ServiceHost serviceHost = OpenServiceHost(ConfigurationManager.AppSettings["IXNEBEXServiceAddress"]);
            try
            {
                Application.Run(mainForm);
            }
            finally
            {
                if (serviceHost != null)
                {
                    serviceHost.Abort();
                }
            }
        }

        internal static List<string> ParseAlienAssemblyFolders(string[] args)
        {
            return args.Where(a => a.StartsWith(AlienAssemblyFolderArg, StringComparison.OrdinalIgnoreCase))
                       .Select(a => a.Substring(AlienAssemblyFolderArg.Length).Trim().Trim('"'))
                       .Where(folder => folder.Length > 0)
                       .ToList();
        }

        /// <summary>
        /// Reads the name of every DLL in the folders and hands the matching one to the runtime
        /// when an assembly is not found beside this program; a native DLL is loaded at once when
        /// it fits the bitness of this process. The folders are also the repositories in which the
        /// units' panels look for eval-board plug-ins.
        /// </summary>
        internal static List<AssemblyReference> ResolveAlienAssemblies(IEnumerable<string> folders)
        {
            List<AssemblyReference> references = new List<AssemblyReference>();
            foreach (string folder in folders.Where(Directory.Exists))
            {
                foreach (string file in Directory.GetFiles(folder, "*.dll"))
                {
                    try
                    {
                        references.Add(new AssemblyReference(file));
                    }
                    catch (BadImageFormatException)
                    {
                        NativeAssemblyLoader.TryLoadNativeAssembly(file);
                    }
                    catch (FileLoadException e)
                    {
                        Trace.WriteLine(e.Message);
                    }
                }
            }

            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string name = new System.Reflection.AssemblyName(e.Name).Name;
                AssemblyReference match = references.FirstOrDefault(r => r.FullName == e.Name)
                                          ?? references.FirstOrDefault(r => r.Name == name);
                return match == null ? null : match.Assembly;
            };
            PluginFinderBase.AddPluginRepositories(folders.Where(Directory.Exists));
            return references;
        }

        /// <summary>
        /// Hosts IXNEBEXService (both contracts) at the address from the settings; without a
        /// setting, or when the address cannot be taken, the program runs without it.
        /// </summary>
        internal static ServiceHost OpenServiceHost(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }

            ServiceHost host = new ServiceHost(typeof(IXNEBEXService), new Uri(address));
            try
            {
                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
                host.AddServiceEndpoint(typeof(IDPGService), binding, "DPG");
                host.AddServiceEndpoint(typeof(IJesd204CoreService), binding, "Jesd204Core");
                host.Open();
                return host;
            }
            catch (Exception e)
            {
                Trace.WriteLine("IXNEBEX service not hosted at " + address + ": " + e.Message);
                host.Abort();
                return null;
            }
        }
    }
}
