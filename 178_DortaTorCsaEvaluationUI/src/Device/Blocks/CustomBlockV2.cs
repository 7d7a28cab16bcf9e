using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Enums;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.Validation;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Xml.Linq;
using System;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// Custom block with color settings and dynamic diagram.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.UI.Device.Blocks.CustomBlock" />
    public class CustomBlockV2 : CustomBlock
    {
        /// <summary>
        /// Both commands are created once in the constructor and only act while a view is
        /// displayed.
        /// </summary>
        private Command setStrokeColorCommand;
        private Command setFillColorCommand;

        private Color primaryStrokeColor;
        private Color primaryFillColor;
        private string customPathView;
        private bool updatingContent;
        private string selectedCustomPath;

        /// <summary>
        /// Defaults are kept as strings so saved and loaded values go through the same
        /// ColorConverter parsing.
        /// </summary>
        private readonly string defaultStrokeColor = Colors.Black.ToString();
        private readonly string defaultFillColor = Colors.LightBlue.ToString();


        public CustomBlockV2()
        {
            this.ConfigureCommands();
        }

        /// <summary>
        /// Gets the type of editor used to modify properties.
        /// </summary>
        /// <value>
        /// The type of the properties editor.
        /// </value>
        public override Type PropertiesEditorType
        {
            get
            {
                return typeof(CustomBlockV2PropertyEditor);
            }
        }

        /// <summary>
        /// Gets or sets the primary stroke color of the block.
        /// </summary>
        /// <value>
        /// The primary stroke color of the block.
        /// </value>
        public Color PrimaryStrokeColor
        {
            get { return primaryStrokeColor; }
            set
            {
                if (primaryStrokeColor != value)
                {
                    primaryStrokeColor = value;
                    this.OnPropertyChanged(nameof(this.PrimaryStrokeColor));
                }
            }
        }

        /// <summary>
        /// Gets or sets the primary fill color of the block.
        /// </summary>
        /// <value>
        /// The primary fill color of the block.
        /// </value>
        public Color PrimaryFillColor
        {
            get { return primaryFillColor; }
            set
            {
                if (primaryFillColor != value)
                {
                    primaryFillColor = value;
                    this.OnPropertyChanged(nameof(this.PrimaryFillColor));
                }
            }
        }

        /// <summary>
        /// Gets or sets the custom path of the selected diagram.
        /// </summary>
        /// <value>
        /// The custom path.
        /// </value>
        public string SelectedCustomPath
        {
            get { return selectedCustomPath; }
            set
            {
                // Null or empty values are ignored, so a selection can never be cleared here.
                // Loading data without the attribute keeps the previous selection.
                if (selectedCustomPath != value && !string.IsNullOrEmpty(value))
                {
                    selectedCustomPath = value;
                    // Without a device only the file name is stored; the displayed path is
                    // resolved later through UpdateFrame.
                    if (this.PropertyManager?.Device != null)
                    {
                        this.UpdateFrame();
                    }

                    // UpdateFrame runs first, so listeners of this notification already see the
                    // new CustomPathView.
                    this.OnPropertyChanged(nameof(this.SelectedCustomPath));
                }
            }
        }

        /// <summary>
        /// Gets or sets the custom path of the currently displayed diagram.
        /// </summary>
        /// <value>
        /// The custom path.
        /// </value>
        public string CustomPathView
        {
            get { return customPathView; }
            set
            {
                // Null or empty is ignored. If UpdateFrame finds no matching file, the previously
                // displayed view stays.
                if (customPathView != value && !string.IsNullOrEmpty(value))
                {
                    customPathView = value;
                    this.OnPropertyChanged(nameof(this.CustomPathView));
                }
            }
        }

        /// <summary>
        /// Gets the possible custom view values for the block which will be the valid XAML files associated with the device.
        /// </summary>
        /// <value>
        /// The custom view values.
        /// </value>
        public IEnumerable<string> CustomViews
        {
            get
            {
                // Only file names are exposed. UpdateFrame maps a chosen name back to the full
                // plugin path.
                return this.PropertyManager?.Device is IPluginArtefact device
                    ? device.GetPluginFiles(PluginFileType.CustomView).Select(Path.GetFileName)
                    : Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether content is being updated from Plugin file changes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if content is being updated; otherwise, <c>false</c>.
        /// </value>
        public bool UpdatingContent
        {
            get { return updatingContent; }
            set
            {
                if (updatingContent != value)
                {
                    updatingContent = value;
                    this.OnPropertyChanged(nameof(this.UpdatingContent));
                }
            }
        }


        /// <summary>
        /// Gets the set stroke color command.
        /// </summary>
        /// <value>
        /// The set stroke color command.
        /// </value>
        public ICommand SetStrokeColorCommand => this.setStrokeColorCommand;

        /// <summary>
        /// Gets the set fill color command.
        /// </summary>
        /// <value>
        /// The set fill color command.
        /// </value>
        public ICommand SetFillColorCommand => this.setFillColorCommand;

        /// <summary>
        /// Updates the frame.
        /// </summary>
        public void UpdateFrame()
        {
            if (this.PropertyManager?.Device is IPluginArtefact device)
            {
                var files = device.GetPluginFiles(PluginFileType.CustomView);
                // Only the file name is matched, ignoring case, so of two plugin files with the
                // same name in different folders the first one listed wins.
                this.CustomPathView = files.FirstOrDefault(file => Path.GetFileName(file).EqualsOrdinal(this.SelectedCustomPath, true));
            }
        }

        /// <summary>
        /// Serializes the block information for saving.
        /// </summary>
        /// <param name="info">The element that receives the block information.</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                base.SerializeBlockInformation(info);

                // Colours are written only while a view is displayed. Otherwise the defaults are
                // saved, and colours chosen without a view are lost on reload.
                string fillColor = string.IsNullOrEmpty(this.CustomPathView) ? this.defaultFillColor : this.PrimaryFillColor.ToString();
                string strokeColor = string.IsNullOrEmpty(this.CustomPathView) ? this.defaultStrokeColor : this.PrimaryStrokeColor.ToString();

                // The attribute is named CustomPathView but holds the selected file name, not the
                // displayed full path. Loading strips any directory part again.
                info.SetAttributeValue(nameof(this.CustomPathView), this.SelectedCustomPath);
                info.SetAttributeValue(nameof(this.PrimaryStrokeColor), strokeColor);
                info.SetAttributeValue(nameof(this.PrimaryFillColor), fillColor);
            }
        }

        /// <summary>
        /// Deserializes the block information from saving.
        /// </summary>
        /// <param name="info">The element that holds the block information.</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                base.DeserializeBlockInformation(info);

                // Missing attributes fall back to the defaults. A value ColorConverter cannot
                // parse throws when converted below.
                string primaryFillColor = info.AttributeValue<string>(nameof(this.PrimaryFillColor), this.defaultFillColor);
                string primaryStrokeColor = info.AttributeValue<string>(nameof(this.PrimaryStrokeColor), this.defaultStrokeColor);
                // The selection is applied before the colours. With a device present this already
                // resolves the displayed path.
                this.SelectedCustomPath = Path.GetFileName(info.AttributeValue(nameof(this.CustomPathView), string.Empty));

                this.PrimaryStrokeColor = (Color)ColorConverter.ConvertFromString(primaryStrokeColor);
                this.PrimaryFillColor = (Color)ColorConverter.ConvertFromString(primaryFillColor);
            }
        }

        /// <summary>
        /// Changes the color of the frame, with user-defined file.
        /// Updates Diagram in both Device folder and Solution folder, if available.
        /// </summary>
        /// <param name="type">The type.</param>
        private void ChangeColor(string type)
        {
            this.UpdatingContent = true;

            string tempLocation = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName()) + ".xaml";
            
            // Any type other than "Stroke" (any case) uses the fill colour. The type is also used
            // as the XAML attribute name, which matches case-sensitively, so callers must pass
            // exactly "Stroke" or "Fill".
            Color color = type.EqualsOrdinal("Stroke", true) ? this.PrimaryStrokeColor : this.PrimaryFillColor;

            Action<XElement> onElementUpdate = n =>
            {
                // Only elements that already declare the attribute are recoloured. None is added,
                // so shapes relying on inherited values keep them.
                if (n.Attribute(type) != null)
                {
                    n.SetAttributeValue(type, color.ToString());
                }
            };

            try
            {
                ExceptionExtensions.ThrowOnError(() =>
                {
                    // The edited document is read from the displayed file and later saved back over
                    // that same path.
                    var customView = XDocument.Load(this.CustomPathView);
                    customView.Descendants().ForEach(onElementUpdate);

                    // This must run first. It leaves CustomPathView on the original path, whose file
                    // name the solution copy then reuses.
                    this.UpdateLoadedPluginDiagram(tempLocation, this.CustomPathView, customView);
                    this.UpdateSolutionFolderDiagram(customView);
                },
                ex => new IOException("Error Loading XAML File", ex));
            }
            finally
            {
                this.UpdatingContent = false;
            }
        }

        /// <summary>
        /// Updates the loaded plugin diagram, directly updating the UI diagram.
        /// </summary>
        /// <param name="tempLocation">The location of the last temp save.</param>
        /// <param name="tempCustomPathView">The temporary custom path view.</param>
        /// <param name="customView">The custom view.</param>
        private void UpdateLoadedPluginDiagram(string tempLocation, string tempCustomPathView, XDocument customView)
        {
            // Change the view, to delete the path, in case the file is already in use
            customView.Save(tempLocation);
            this.CustomPathView = tempLocation;

            // Save the new location
            customView.Save(tempCustomPathView);

            // Set the new view/file
            this.CustomPathView = tempCustomPathView;
        }

        /// <summary>
        /// Updates the solution folder diagram, by searching for the current root folder.
        /// </summary>
        /// <param name="customView">The custom view.</param>
        private void UpdateSolutionFolderDiagram(XDocument customView)
        {
            // Stops the search after the first folder holding a solution file has been updated.
            bool done = false;
            // Check the current location
            // Title has the form ######.- FolderName
            // Look for .sln in up to four parent folders
            var currentLocation = Directory.GetParent(Application.Current.MainWindow.Title.Split('-').Last().TrimStart()).FullName;
            // Checks at most four folders: the one above the path taken from the window title and
            // three of its ancestors. It stops early at the drive root. If no .sln is found,
            // nothing is saved and no error is raised.
            for (int i = 0; i < 4 && !string.IsNullOrEmpty(currentLocation) && !done; i++)
            {
                // The .sln extension is matched ignoring case.
                if (Directory.GetFiles(currentLocation).Any(file => file.EndsWithOrdinal(".sln", true)))
                {
                    this.DoUpdateDiagramContentFile(customView, currentLocation);
                    done = true;
                }

                currentLocation = Directory.GetParent(currentLocation)?.FullName;
            }
        }

        /// <summary>
        /// Does the actual work to update a diagram content file that is at the given location.
        /// </summary>
        /// <param name="customView">The custom view to save.</param>
        /// <param name="activeFolder">The active folder which is the solution folder.</param>
        private void DoUpdateDiagramContentFile(XDocument customView, string activeFolder)
        {
            // The CustomBlock folder is never created here. When it is absent, a validation error
            // is set instead and nothing is written.
            string folder = Path.Combine(activeFolder, "CustomBlock");
            if (Directory.Exists(folder))
            {
                // The copy keeps the displayed view's file name.
                string fileName = Path.Combine(folder, Path.GetFileName(this.CustomPathView));
                customView.Save(fileName);

                // A successful save removes an earlier missing-folder error.
                this.Validation.ClearErrors(() => this.CustomPathView);
            }
            else
            {
                this.Validation.AddError(() => this.CustomPathView, ValidationMessageCode.BadInput, "Error saving custom block view. Could not find the CustomBlock folder!");
            }
        }

        /// <summary>
        /// Configures the commands.
        /// </summary>
        private void ConfigureCommands()
        {
            // CanExecute is always true. The null check is the only guard, so without a view the
            // command is enabled but does nothing.
            this.setStrokeColorCommand = new Command(this, (obj) => true, (obj) =>
            {
                if (this.CustomPathView != null)
                {
                    this.ChangeColor("Stroke");
                }
            });

            this.setFillColorCommand = new Command(this, (obj) => true, (obj) =>
            {
                if (this.CustomPathView != null)
                {
                    this.ChangeColor("Fill");
                }
            });
        }
    }
}
