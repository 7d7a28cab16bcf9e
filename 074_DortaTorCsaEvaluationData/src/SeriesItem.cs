/*
 * Holds one data series for a source path and type id, along with a filter flag and a results
 * collection. The series may be loaded, meaning the object is held, or unloaded, meaning only its
 * type and an export path are known. IsLoaded reports which state the item is in. Every mutable
 * property raises ItemChanged only when its value actually changes.
 */
using System;

using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.Data
{
    public class SeriesItem
    {
        private bool isFiltered;
        private object series;
        private string sourcePath;
        /// <summary>
        /// Starts as the shared empty collection, so Results is not null until an internal caller
        /// assigns null.
        /// </summary>
        private IDeviceParameterCollection results = DeviceParameterCollection.Empty;

        /// <summary>
        /// Builds a loaded item, with SeriesType taken from the runtime type of the given object.
        /// </summary>
        public SeriesItem(string sourcePath, string typeId, object series)
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty(sourcePath, "sourcePath");
            ExceptionHelpers.AssertStringNotNullOrEmpty(typeId, "typeId");
            ExceptionHelpers.AssertParameterNotNull(series, "series");
            this.sourcePath = sourcePath;
            TypeId = typeId;
            SeriesType = series.GetType();
            Series = series;
        }

        /// <summary>
        /// Builds an unloaded item: series stays null, so IsLoaded is false. exportPath is not
        /// checked and may be null.
        /// </summary>
        public SeriesItem(string sourcePath, string typeId, Type seriesType, string exportPath)
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty(sourcePath, "sourcePath");
            ExceptionHelpers.AssertStringNotNullOrEmpty(typeId, "typeId");
            ExceptionHelpers.AssertParameterNotNull(seriesType, "seriesType");
            this.sourcePath = sourcePath;
            TypeId = typeId;
            SeriesType = seriesType;
            ExportPath = exportPath;
        }

        public event EventHandler<DataChangeEventArgs> ItemChanged;

        public string TypeId { get; private set; }

        public string SourcePath
        {
            get => sourcePath;
            internal set
            {
                // A null or empty value is ignored, so the path keeps its last non-empty value. An
                // equal value raises no event.
                if (sourcePath != value && !string.IsNullOrEmpty(value))
                {
                    sourcePath = value;
                    new DataChangeEventArgs().Raise(this, ref ItemChanged);
                }
            }
        }

        public string ExportPath { get; set; }

        public bool IsLoaded => series != null;

        public Type SeriesType { get; private set; }

        public object Series
        {
            get => series;
            internal set
            {
                // This is a reference comparison on object, so assigning a different but equal
                // instance still raises ItemChanged.
                if (series != value)
                {
                    // Assigning null unloads the item but leaves SeriesType at the last loaded
                    // type, so the type is still known after unloading.
                    if (value != null)
                    {
                        SeriesType = value.GetType();
                    }
                    series = value;
                    new DataChangeEventArgs().Raise(this, ref ItemChanged);
                }
            }
        }

        public bool IsFiltered
        {
            get => isFiltered;
            set
            {
                if (isFiltered != value)
                {
                    isFiltered = value;
                    new DataChangeEventArgs().Raise(this, ref ItemChanged);
                }
            }
        }

        public IDeviceParameterCollection Results
        {
            get => results;
            internal set
            {
                // Reference comparison: a new collection with the same contents still counts as a
                // change and raises the event.
                if (!ReferenceEquals(results, value))
                {
                    results = value;
                    new DataChangeEventArgs().Raise(this, ref ItemChanged);
                }
            }
        }
    }
}
