/*
 * Resolves the plugin install and cache folders from application settings, falling back to
 * defaults under the local application data folder. Each path is expanded, created if absent and
 * tested for writability, then kept in a static field. A failed lookup throws and leaves the field
 * null, so the next access tries again.
 */
namespace DortaTor.Csa.Plugins {
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.IO;
	using NuGet;

	public static class PluginSettings {

		private static string pluginCachePath;
		private static string pluginInstallPath;

		public static string PluginInstallPath {
			get { return pluginInstallPath??(pluginInstallPath = GetConfigFolder("PluginInstallPath", "%LocalAppData%\\DortaTor\\ACE\\Plugins")); }
		}
		public static string PluginCachePath {
			get { return pluginCachePath ?? (pluginCachePath = GetConfigFolder("PluginInstallCache", "%LocalAppData%\\DortaTor\\ACE\\Cache\\Plugins")); }
		}

		/// <summary>
		/// Lists the install folder first, then the "Plugins" folder beside the executable.
		/// </summary>
		public static IEnumerable<string> PluginFolders {
			get {
				if (PluginInstallPath != null)
					yield return PluginInstallPath;
				yield return Path.Combine(CommonExtensions.GetExecutablePath(null), "Plugins");
			}
		}
		private static string GetConfigFolder(string settingName, string defaultvalue) {
			// The default is used only when the setting is absent. A setting present but empty
			// still reaches the throw below.
			string folder = ConfigurationManager.AppSettings[settingName]??defaultvalue;
			if (string.IsNullOrEmpty(folder))
				throw new Exception(string.Format("Application configuration setting \"{0}\" is missing.", settingName));
			try {
				folder = Path.GetFullPath(Environment.ExpandEnvironmentVariables(folder));
				if (!Directory.Exists(folder)) {
					Directory.CreateDirectory(folder);
				}
				// Writing and deleting both a file and a subfolder checks that both kinds of entry
				// can be created here.
				string tempFilePath = Path.Combine(folder,"ace.writetest.txt");
				File.WriteAllText(tempFilePath, string.Empty);
				File.Delete(tempFilePath);

				tempFilePath = Path.Combine(folder, "ace.writetest");
				Directory.CreateDirectory(tempFilePath);
				Directory.Delete(tempFilePath);

				return folder;
			} catch (Exception e) {
				// Any failure is rethrown as a plain Exception carrying only the original message.
				throw new Exception(string.Format("Cannot access folder specified by application setting \"{0}\": \r\n{1}.", settingName, e.Message));
			}
		}
	}
}
