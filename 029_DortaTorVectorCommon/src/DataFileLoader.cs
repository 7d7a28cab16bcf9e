using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DortaTor.IXNEBEX.PluginFinder;
using Microsoft.Win32;

namespace DortaTor.Vector.Common
{
	/// <summary>
	/// User Control that allows the user to add/remove Data File panels
	/// </summary>
	public partial class DataFileLoader : UserControl, IVectorGeneratorParent, IDataVectorProvider
	{
		#region Members
		/// <summary>
		/// Extended properties for the user control.  Useful for some inherited controls
		/// with specific properties to expose.  All extended properties will be saved 
		/// in the xml config file, but only loaded by the inherited control method
		/// </summary>
		public Dictionary<string, object> ExtendedProperties { get; } = new Dictionary<string, object>();

		/// <summary>
		/// Oldest first. BringToFront puts each new control at index 0 of panel_parent.Controls, so
		/// that collection runs newest first.
		/// </summary>
		List<VectorGeneratorControl> loadedFiles = new List<VectorGeneratorControl>();
		ArrayList tempData = new ArrayList();
		/// <summary>
		/// Display numbers only grow; a removed vector's number is not reused.
		/// </summary>
		int fileNumber = 1;
		private readonly PluginFinder<IVectorGeneratorFactory> vectorGeneratorPluginFinder = new PluginFinder<IVectorGeneratorFactory>("DortaTor.Vector.Generator.", null);
		private readonly PluginFinder<IVectorFileFactory> vectorFilePluginFinder = new PluginFinder<IVectorFileFactory>("DortaTor.VectorFile.", null);
		#endregion
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="DataFileLoader"/> class.
		/// </summary>
		public DataFileLoader()
		{
			InitializeComponent();
			refreshPreviousFiles();

			//Hook into events to bubble up to our consumer of this class
			LoadedFilesChanged += () => VectorsChanged?.Invoke(this, new EventArgs());
		}

		#endregion
		#region Events And Delegates
		/// <summary>
		/// Delegate for the loaded files changed event.
		/// </summary>
		public delegate void dLoadedFilesChanged();
		/// <summary>
		/// Occurs when [loaded files changed].
		/// </summary>
		public event dLoadedFilesChanged LoadedFilesChanged;
		#endregion

		#region IDataVectorProvider Members
		/// <summary>
		/// Occurs when the vectors combination changes.
		/// </summary>
		public event EventHandler VectorsChanged;
		#endregion

		#region IDataVectorProvider Members
		/// <summary>
		/// All vectors in combination with all child vector provider items
		/// </summary>
		/// <value>
		/// The vectors.
		/// </value>
		public IEnumerable<IDataVector> Vectors => loadedFiles.Where(f => f.Vectors != null).SelectMany(f => f.Vectors);

		/// <summary>
		/// All vector combinatios with all child vector provider items.
		/// </summary>
		/// <value>
		/// The complex vectors.
		/// </value>
		public IEnumerable<ComplexDataVectorPair> ComplexVectors => loadedFiles.OfType<IDataVectorProvider>().SelectMany(p => p.ComplexVectors);
		#endregion

		#region Porperties
		/// <summary>
		/// All files that have been loaded
		/// </summary>
		public IDataVector[] LoadedFiles => Vectors.ToArray();

		/// <summary>
		/// Gets or sets a value indicating whether [show resolution control].
		/// </summary>
		/// <value>
		/// <c>true</c> if [show resolution control]; otherwise, <c>false</c>.
		/// </value>
		public bool ShowResolutionControl { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [show add data file button].
		/// </summary>
		/// <value>
		/// <c>true</c> if [show add data file button]; otherwise, <c>false</c>.
		/// </value>
		public bool ShowAddDataFileButton
		{
			get => toolStripButton_addFile.Visible;
			set => toolStripButton_addFile.Visible = value;
		}
		#endregion

		#region IVectorGeneratorParent Members
		/// <summary>
		/// Called when [control clicked].
		/// </summary>
		/// <param name="child">The child.</param>
		/// <param name="modifiers">The modifiers.</param>
		public void ControlClicked(VectorGeneratorControl child, Keys modifiers)
		{
			//No multiselect, remove all selects (no need for multi select, 
			//  this supports selecting a range of vectors)
			if (modifiers != Keys.Control && modifiers != Keys.ControlKey)
			{
				// Shift-click fills the range between the highest selected index and the clicked
				// one; with 1 selected and 4 clicked, 1 to 3 are set here and 4 below.
				if (modifiers == Keys.Shift || modifiers == Keys.ShiftKey)
				{
					//Shift click
					int newSelectedIndex = -1;
					int oldSelectedIndex = -1;
					for (int i = 0; i < loadedFiles.Count; i++)
					{
						// Indexes refer to panel_parent.Controls, which must hold only
						// VectorGeneratorControls or the casts throw.
						if (panel_parent.Controls[i] == child)
							newSelectedIndex = i;
						if (((VectorGeneratorControl)panel_parent.Controls[i]).Selected)
							oldSelectedIndex = i;
					}

					if (newSelectedIndex > oldSelectedIndex && oldSelectedIndex != -1)
						for (int i = oldSelectedIndex; i < newSelectedIndex; i++)
							((VectorGeneratorControl)panel_parent.Controls[i]).Selected = true;
					else if (oldSelectedIndex != -1)
						for (int i = newSelectedIndex; i < oldSelectedIndex; i++)
							((VectorGeneratorControl)panel_parent.Controls[i]).Selected = true;
				}
				else
				{
					for (int i = 0; i < loadedFiles.Count; i++)
						((VectorGeneratorControl)panel_parent.Controls[i]).Selected = false;
				}
			}

			// Runs for every click, so Ctrl-click adds to the selection without clearing it.
			child.Selected = true;
		}

		/// <summary>
		/// Refreshes the loaded files.
		/// </summary>
		public void RefreshLoadedFiles()
		{
			LoadedFilesChanged?.Invoke();
		}
		#endregion

		/// <summary>
		/// Loads the vector configuration from a string
		/// </summary>
		/// <param name="xmltext">The XML string.</param>
		public void LoadVectorConfig(string xmltext)
		{
			// Encoding.ASCII turns characters outside ASCII into '?' before parsing.
			MemoryStream xmldata = new MemoryStream(Encoding.ASCII.GetBytes(xmltext));
			XmlReaderSettings settings = new XmlReaderSettings
			{
				IgnoreWhitespace = true,
				CloseInput = true
			};

			using (XmlReader xml = XmlReader.Create(xmldata, settings))
			{
				// Skips any declaration so ReadStartElement finds the root.
				xml.MoveToContent();
				LoadVectorConfig(xml);
			}
		}

		/// <summary>
		/// Loads the vector configuration from a given xml file.
		/// </summary>
		/// <param name="xml">The XML.</param>
		public void LoadVectorConfig(XmlReader xml)
		{
			var generators = vectorGeneratorPluginFinder.Plugins;

			// Read start element
			xml.ReadStartElement("VectorConfigurationFile");

			//Iterate through items
			do
			{
				xml.MoveToContent();
				bool success = false;
				// The first factory that accepts the element builds and loads the control; later
				// factories are not asked.
				foreach (IVectorGeneratorFactory factory in generators)
				{
					if (factory.ValidXMLConfigFile(xml))
					{
						VectorGeneratorControl newControl = factory.GenerateControl(this);
						// The control is numbered and placed on the panel before its configuration
						// is loaded.
						AddVectorGeneratorControl(newControl);

						newControl.LoadXMLConfig(xml.ReadSubtree());

						// An empty element has no end tag to read, so it is skipped instead.
						if (!xml.IsEmptyElement)
							xml.ReadEndElement();
						else
							xml.Skip();

						success = true;
						break;
					}
				}
				if (!success)
				{
					// An element no factory accepts drains the reader to the end, so no entries
					// after it load.
					do
					{
					} while (xml.Read()); 
				}
			} while (xml.IsStartElement());
		}

		/// <summary>
		/// Saves the vector configuration to an xml file.
		/// </summary>
		/// <param name="xml">The XML.</param>
		public void SaveVectorConfig(XmlWriter xml)
		{
			xml.WriteStartElement("VectorConfigurationFile");
			// Each control writes its own element; this order is the order LoadVectorConfig
			// restores.
			foreach (VectorGeneratorControl c in loadedFiles)
			{
				c.SaveXMLConfig(xml);
			}
			xml.WriteEndElement();
		}

		/// <summary>
		/// Saves the vector configuration to a string.
		/// </summary>
		/// <returns>The config file as a string</returns>
		public string SaveVectorConfig()
		{
			MemoryStream xmldata = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings
			{
				Encoding = Encoding.ASCII
			};
			using (XmlWriter xml = XmlWriter.Create(xmldata, settings))
			{
				xml.WriteStartDocument();
				SaveVectorConfig(xml);
				xml.WriteEndDocument();
			}
			// Read after the using block disposes the writer, so all buffered output has reached
			// the stream.
			return Encoding.ASCII.GetString(xmldata.ToArray());
		}

		#region Button Events
		private void panel_parent_Click(object sender, EventArgs e)
		{
			this.Focus();

			loadedFiles.ForEach(c => c.Selected = false);
		}

		private void toolStripButton_removeAll_Click(object sender, EventArgs e)
		{
			panel_parent.Controls.Clear();
			loadedFiles.ForEach(f => f.Dispose());
			loadedFiles.Clear();
			LoadedFilesChanged?.Invoke();
		}

		private void toolStripButton_removeSelected_Click(object sender, EventArgs e)
		{
			if (loadedFiles.Any(f => f.Selected))
			{
				// FindAll returns a copy, so removing from loadedFiles inside the loop is allowed.
				foreach (VectorGeneratorControl f in loadedFiles.FindAll(f => f.Selected))
				{
					panel_parent.Controls.Remove(f);
					loadedFiles.Remove(f);
					f.Dispose();
				}
				LoadedFilesChanged?.Invoke();
			}
		}

		private void toolStripButton_graph_Click(object sender, EventArgs e)
		{
			if (loadedFiles.Any(f => f.Selected))
			{
				var plot = new Form_graph();
				Cursor = Cursors.WaitCursor;
				try
				{
					foreach (var pair in loadedFiles.Where(f => f.Selected).OfType<IDataVectorProvider>().SelectMany(p => p.ComplexVectors))
					{
						if (pair.IsComplex)
						{
							// The vertical scale is 2 to the power of the in-phase Resolution; a
							// Resolution of 16 gives 65536.
							plot.LoadComplexVector(pair.InPhase.Data, pair.Quadrature.Data,
												   pair.InPhase.DisplayName, pair.Quadrature.DisplayName, Math.Pow(2, pair.InPhase.Resolution), pair.InPhase.SampleRate);
						}
						else
						{
							plot.LoadVector(pair.InPhase.Data, pair.InPhase.DisplayName, Math.Pow(2, pair.InPhase.Resolution), pair.InPhase.SampleRate);
						}
					}

					plot.ShowDialog(this);
				}
				catch (OutOfMemoryException)
				{
					MessageBox.Show("The selected vector is too long to be graphed from within this application.", "Out of Memory", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch (Exception ex2)
				{
					MessageBox.Show(ex2.Message, "Vector Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				finally
				{
					// A form shown with ShowDialog is not disposed on closing, so it is disposed
					// here.
					if (!plot.IsDisposed)
						plot.Dispose();

					Cursor = Cursors.Default;
				}
			}
			else
			{
				MessageBox.Show("No vectors are selected!" + Environment.NewLine + Environment.NewLine + "To select a vector, click the vector number in the upper left corner of each vector's panel. This will cause the outline of the vector to be highlited, which indicates it is selected. To select multiple vectors, hold down the Ctrl key while clicking on the vector numbers.", "Graph Selected Vectors", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		#endregion

		#region Drag/Drop / Add/Remove

		private void panel_parent_DragDrop(object sender, DragEventArgs e)
		{
			// DragEnter accepts only file drops, so the data here is the array of dropped paths.
			var fileDialogPaths = (string[])e.Data.GetData(DataFormats.FileDrop);
			LoadVectorFileControls(fileDialogPaths);
		}

		private void panel_parent_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void toolStripButton_addFile_ButtonClick(object sender, EventArgs e)
		{
			// Each plugin filter must be a whole description|pattern pair for the joined string to
			// be a valid dialog filter.
			openFileDialog1.Filter = string.Join("|", vectorFilePluginFinder.Plugins.Select(p => p.FileExtensionFilter));
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				LoadVectorFileControls(openFileDialog1.FileNames);
			}
		}
		private void previousFile_Click(object sender, EventArgs e)
		{
			// Menu text is "N: path"; Substring(3) drops "1: ", and for "10: " the leftover space
			// is removed by Trim.
			string currentFile = ((ToolStripItem)sender).Text.Substring(3).Trim();
			LoadVectorFileControls(new[] { currentFile });
		}

		private void toolStripDropDownButton1_DropDownOpening(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;

			var items = vectorGeneratorPluginFinder.Plugins;

			// Rebuilt on every opening, so clearing avoids duplicate entries and picks up the
			// current plugins.
			toolStripDropDownButton1.DropDown.Items.Clear();
			foreach (IVectorGeneratorFactory factory in items)
			{
				ToolStripItem item = toolStripDropDownButton1.DropDown.Items.Add(factory.MenuItemString);
				item.Tag = factory;
				item.Click += VectorGeneratorMenuItem_Click;
			}
			Cursor = Cursors.Default;
		}

		void VectorGeneratorMenuItem_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			IVectorGeneratorFactory d = (IVectorGeneratorFactory)((ToolStripItem)sender).Tag;

			VectorGeneratorControl newFileLoader = d.GenerateControl(this);
			AddVectorGeneratorControl(newFileLoader);
			Cursor = Cursors.Default;
		}


		#endregion

		private void panel_parent_ControlAdded(object sender, ControlEventArgs e)
		{
			label_toBegin.Visible = false;
		}

		private void LoadVectorFileControls(IEnumerable<string> filePaths)
		{
			var plugins = vectorFilePluginFinder.Plugins;
			foreach (var file in filePaths)
			{
				string ext = Path.GetExtension(file);
				// The first plugin whose filter text contains the extension wins; files with no
				// match are skipped and not recorded.
				var maker = plugins.FirstOrDefault(p => p.FileExtensionFilter.IndexOf(ext, StringComparison.OrdinalIgnoreCase) >= 0);
				if (maker != null)
				{
					VectorGeneratorControl newControl = maker.GenerateControl(file, this);
					AddVectorFileControl(newControl);
					UpdatePreviousFiles(file);
				}
			}
			refreshPreviousFiles();
		}

		private void AddVectorFileControl(VectorGeneratorControl newFile)
		{
			newFile.DisplayIndex = fileNumber++;
			loadedFiles.Add(newFile);
			panel_parent.Controls.Add(newFile);
			newFile.Dock = DockStyle.Top;
			newFile.BringToFront();

			panel_parent.Refresh();
			LoadedFilesChanged?.Invoke();
			panel_parent.ScrollControlIntoView(newFile);
			panel_parent.Focus();
		}

		private void UpdatePreviousFiles(string currentFile)
		{
			// Registry slots 1 to 10 hold recent files, 1 newest. A file already at slot 4 shifts
			// slots 1 to 3 down to 2 to 4; an unlisted file shifts 1 to 9 down and slot 10 is
			// lost.
			int earliestLocalization = 9;

			//first check to see if the file is in the list already. 
			for (int i = 1; i <= 10; i++)
			{
				if (currentFile == (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\PreviousFiles\\", i.ToString(), string.Empty))
					earliestLocalization = i - 1;
			}

			//Move all other files down one
			for (int i = earliestLocalization; i >= 1; i--)
			{
				string f = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\PreviousFiles\\", i.ToString(), string.Empty);
				// GetValue gives null only when the key is absent, and the empty default when just
				// the slot is; empty slots are still copied.
				if (f != null)
					Registry.SetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\PreviousFiles\\", (i + 1).ToString(), f);
			}

			//Make ourselves #1
			Registry.SetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\PreviousFiles\\", "1", currentFile);
		}

		private void refreshPreviousFiles()
		{
			toolStripButton_addFile.DropDownItems.Clear();

			for (int i = 1; i <= 10; i++)
			{
				string previous = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\PreviousFiles\\", i.ToString(), string.Empty);
				// Missing or empty slots add no item, so the numbers shown can have gaps.
				if (!string.IsNullOrEmpty(previous))
				{
					// previousFile_Click strips this "i: " prefix to recover the path.
					toolStripButton_addFile.DropDownItems.Add(i + ": " + previous).Click += previousFile_Click;
				}
			}
		}

		private void AddVectorGeneratorControl(VectorGeneratorControl newFile)
		{
			newFile.DisplayIndex = fileNumber++;
			try
			{
				newFile.ShowResolutionControl = ShowResolutionControl;
			}
			catch (Exception)
			{
				//Some controls don't support this property
			}
			loadedFiles.Add(newFile);
			panel_parent.Controls.Add(newFile);
			panel_parent.Refresh();
			newFile.Dock = DockStyle.Top;
			newFile.BringToFront();
			Refresh();
			// Raised once per control, so loading a configuration notifies once per entry.
			LoadedFilesChanged?.Invoke();

			panel_parent.ScrollControlIntoView(newFile);
		}
	}
}
