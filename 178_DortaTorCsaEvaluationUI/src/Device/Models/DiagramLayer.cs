using System;
using System.Collections.ObjectModel;
using System.Linq;

using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// Model to support contents of diagram layer.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.ViewModelBase" />
    public class DiagramLayer : ViewModelBase
    {

        /// <summary>
        /// Null or empty ids passed to the constructor are replaced by this id, and a layer counts
        /// as default when its id matches it, ignoring case.
        /// </summary>
        public static readonly string DefaultLayerId = "DefaultLayer";

        bool isDefaultLayer;
        bool layerIsVisible;
        string layerId;
        string previousLayerId;

        /// <summary>
        /// Creates a new layer using layerId as unique identifier for the layer.
        /// </summary>
        /// <param name="layerId">UNIQUE name to use as key for layer.</param>
        public DiagramLayer(string layerId) : base()
        {

            this.LayerId = string.IsNullOrEmpty(layerId) ? DefaultLayerId : layerId;
            // Set from the id given at construction only; renaming LayerId later does not update
            // this flag.
            this.IsDefaultLayer = this.LayerId.EqualsOrdinal(DefaultLayerId, true);

            this.LayerIsVisible = true;
        }

        /// <summary>
        /// Creates the default layer
        /// </summary>
        public DiagramLayer() : this(DefaultLayerId) { }

        /// <summary>
        /// Indicates whether the layer is the default layer.
        /// Each diagram must have at least one default layer, and there can only be one default layer.
        /// </summary>
        /// <value><c>true</c> if this layer is default; otherwise, <c>false</c>.</value>
        public bool IsDefaultLayer
        {
            get
            {
                return this.isDefaultLayer;
            }
            set
            {
                if (this.isDefaultLayer != value)
                {
                    this.isDefaultLayer = value;
                    this.OnPropertyChanged(nameof(IsDefaultLayer));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the layer is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if [layer is visible]; otherwise, <c>false</c>.
        /// </value>
        public bool LayerIsVisible
        {
            get
            {
                return this.layerIsVisible;
            }
            set
            {
                if (this.layerIsVisible != value)
                {
                    this.layerIsVisible = value;
                    this.OnPropertyChanged(nameof(LayerIsVisible));
                }
            }
        }

        /// <summary>
        /// ID of the layer -- acts as unique identifier because only one default layer is allowed.
        /// </summary>
        /// <value>The layer identifier.</value>
        public string LayerId
        {
            get
            {
                return this.layerId;
            }
            set
            {
                if (this.layerId != value)
                {
                    // Only the value just before the latest change is kept, so one rename can be
                    // traced; the constructor's own assignment leaves this null.
                    this.previousLayerId = this.layerId;
                    this.layerId = value;
                    this.OnPropertyChanged(nameof(LayerId));
                }
            }
        }

        public string PreviousLayerId
        {
            get { return this.previousLayerId; }
        }

        /// <summary>
        /// Uses the layer argument, not this instance. The count includes the layer itself when it
        /// is in the collection, so two or more matches mean a duplicate. Ids are compared
        /// case-insensitively, so "Top" and "top" clash.
        /// </summary>
        public void ValidateLayerId(ObservableCollection<DiagramLayer> diagramLayers, DiagramLayer layer) 
        {
            // Messages from the previous check are cleared first, so a fixed duplicate no longer
            // shows an error.
            layer.Validation.ClearMessages(layer, "layerId");

            if (diagramLayers.Where(l => l.LayerId.ToLower().EqualsOrdinal(layer.LayerId.ToLower())).Count() >= 2)
            {
                layer.Validation.AddError(layer, "layerId", ValidationMessageCode.DuplicateError, $"The Layer ID entered '{layer.LayerId}' is already used!");
            }
        }

    }
}
