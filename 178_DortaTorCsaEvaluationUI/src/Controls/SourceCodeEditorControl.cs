using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;

namespace DortaTor.Csa.Evaluation.UI.Controls
{
    /// <summary>
    /// The script editor of the script node view: a plain multi-line text editor in a fixed-width font.
    /// </summary>
    public class SourceCodeEditorControl : TextBox, IDisposable
    {
        public SourceCodeEditorControl()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            FontFamily = new FontFamily("Consolas");
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        /// <summary>
        /// Gets or sets the language of the script shown.
        /// </summary>
        public string SourceLanguage { get; set; }

        /// <summary>
        /// Shows the text read from <paramref name="reader"/>.
        /// </summary>
        public async Task LoadFromStream(TextReader reader)
        {
            Text = await reader.ReadToEndAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Gives the lines of the text shown now, split as they are enumerated.
        /// </summary>
        public IEnumerable<string> GetLazyLines()
        {
            return ReadLines(Text);
        }

        public void Dispose()
        {
            Clear();
        }

        private static IEnumerable<string> ReadLines(string text)
        {
            using (var reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    yield return line;
                }
            }
        }
    }
}
