/*
 * Finds, in every loaded assembly, the compiled XAML pages stored under a theme folder. Each one
 * is added as a merged dictionary of the application's resources, in assembly order and then
 * resource order.
 */
using System;
using System.Collections;
using System.Linq;
using System.Resources;
using System.Windows;

namespace DortaTor.Csa.UI.Themes
{
    /// <summary>
    /// Merges the theme dictionaries that the loaded assemblies compile under "themes/&lt;theme&gt;/".
    /// </summary>
    public static class ApplicationThemeExtensions
    {
        public static void MergeThemeDictionaries(this Application application, string theme)
        {
            var folder = "themes/" + theme.ToLowerInvariant() + "/";
            // Dynamic assemblies are skipped because they cannot return manifest resource streams.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                var name = assembly.GetName().Name;
                using (var stream = assembly.GetManifestResourceStream(name + ".g.resources"))
                {
                    // An assembly without compiled WPF resources has no such stream, so there is
                    // nothing to merge from it.
                    if (stream == null)
                    {
                        continue;
                    }

                    using (var reader = new ResourceReader(stream))
                    {
                        // Keys are matched with Contains, so the theme folder may sit below other
                        // folders. WPF stores these keys in lower case, which is why the theme
                        // name is lowered.
                        var pages = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key)
                            .Where(k => k.Contains(folder) && k.EndsWith(".baml", StringComparison.Ordinal)).ToList();
                        foreach (var page in pages)
                        {
                            var source = new Uri($"pack://application:,,,/{name};component/{page.Substring(0, page.Length - 5)}.xaml");
                            application.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = source });
                        }
                    }
                }
            }
        }
    }
}
