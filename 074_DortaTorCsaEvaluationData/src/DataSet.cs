using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Interfaces;

namespace DortaTor.Csa.Evaluation.Data
{
    /// <summary>
    /// Provides the implementation of a dataset that can hold multiple types of series data and allows to categorize them according to their source,
    /// provides lookup functionalities for series according to those source entities. 
    /// </summary>
    public class DataSet : IXElementSerializable, IMergeableDataSet, IDataSet
    {
        internal const string ReservedSeriesId = "AB4BBA13-1CB3-4E2F-9801-97A62A74A3F9";

        /// <summary>
        /// This counter is shared by all instances. Interlocked keeps ids distinct across threads,
        /// and the first instance gets "1".
        /// </summary>
        private static long nextUniqueId;
        private string name = null;
        private XElement sourceConfiguration = null;
        private readonly object syncObj = new object();
        /// <summary>
        /// Two indexes hold the same SeriesItem objects, one keyed by type id and one by source
        /// path. AddItem and RemoveItem keep both in step, and every item must be in both.
        /// </summary>
        private readonly StringKeyDictionary<List<SeriesItem>> seriesItemsStore = new StringKeyDictionary<List<SeriesItem>>();
        private readonly StringKeyDictionary<List<SeriesItem>> seriesSourcesLookup = new StringKeyDictionary<List<SeriesItem>>();

        /// <summary>
        /// Creates an instance of this type.
        /// </summary>
        public DataSet( )
        {
            UniqueId = Interlocked.Increment( ref nextUniqueId ).ToString( );
        }

        /// <summary>
        /// Raised when any of the series items in this dataset have changed.
        /// </summary>
        public event EventHandler<SeriesItemChangeEventArgs> SeriesItemsChanged;

        /// <summary>
        /// Raised when the name of this dataset has changed.
        /// </summary>
        public event EventHandler NameChanged;

        /// <summary>
        /// The name of this dataset.
        /// </summary>
        public string Name
        {
            get
            {
                lock ( syncObj )
                {
                    return name;
                }
            }
            set
            {
                // Event args are created under the lock but raised after it is released, so
                // handlers never run while syncObj is held. e stays null when the value is
                // unchanged, so no event fires.
                EventArgs e = null;
                lock ( syncObj )
                {
                    if ( name != value )
                    {
                        name = value;
                        e = new EventArgs( );
                    }
                }

                e?.Raise( this, ref NameChanged );
            }
        }

        /// <summary>
        /// The unique id assigned to this instance.
        /// </summary>
        public string UniqueId { get; }

        /// <summary>
        /// Gets a list of available series sources.
        /// </summary>
        public IEnumerable<string> SeriesSources
        {
            get
            {
                lock ( syncObj )
                {
                    // The empty-list check is needed because RenameSeriesSourcePath can leave an
                    // empty list under the old path. The result is copied with ToList so callers
                    // enumerate it outside the lock.
                    return seriesSourcesLookup.Keys.Where( key => seriesSourcesLookup[key].Any( ) ).SortByAlphaNumeric(s => s).ToList();
                }
            }
        }

        /// <summary>
        /// Deprecated. Gets a list of series sources that are not filtered out by the source level filter.
        /// </summary>
        [Obsolete("This property is obsolete. Filtered series sources are now supported per analysis. Use GetFilteredSeriesTypeSources(string seriesTypeId) instead!")]
        public IEnumerable<string> FilteredSeriesSources
        {
            get
            {
                lock ( syncObj )
                {
                    return seriesSourcesLookup.Keys.Where( key => seriesSourcesLookup[key].Any( ) && !IsFiltered( key ) ).SortByAlphaNumeric( key => key ).ToList( );
                }
            }
        }

        /// <summary>
        /// Gets a list of all matching series type ids known in this data source.
        /// </summary>
        public IEnumerable<string> SeriesTypeIds
        {
            get
            {
                lock ( syncObj )
                {
                    // Ids are listed whether or not their items are loaded.
                    return seriesItemsStore.Keys.ToList( );
                }
            }
        }

        /// <summary>
        /// Gets a list of all allowed series sources, i.e., the sources allowed to participate in an analysis. A source can be filtered out by setting the filter property of any of the series to true.
        /// </summary>
        public IEnumerable<string> GetFilteredSeriesTypeSources( string seriesTypeId )
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( seriesTypeId, nameof( seriesTypeId ) );

            // A source with no item of this type is not filtered, so it appears here. Together
            // with GetDisallowedSeriesTypeSources, every non-empty source lands in exactly one of
            // the two lists.
            lock ( syncObj )
            {
                return seriesSourcesLookup.Keys.Where( key => seriesSourcesLookup[key].Any( ) && !IsFiltered( key, seriesTypeId ) ).SortByAlphaNumeric( key => key ).ToList( );
            }
        }

        /// <summary>
        /// Gets a list of all disallowed series sources, i.e., the sources not allowed to participate in an analysis. A source can be filtered out by setting the filter property of any of the series to true.
        /// </summary>
        public IEnumerable<string> GetDisallowedSeriesTypeSources( string seriesTypeId )
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( seriesTypeId, nameof(seriesTypeId) );

            lock ( syncObj )
            {
                return seriesSourcesLookup.Keys.Where( key => seriesSourcesLookup[key].Any( ) && IsFiltered( key, seriesTypeId ) ).SortByAlphaNumeric( key => key ).ToList( );
            }
        }

        /// <summary>
        /// Gets all series data of given type stored in this database.
        /// </summary>
        /// <typeparam name="T">The series data type.</typeparam>
        public IEnumerable<T> GetAllSeries<T>( )
        {
            lock ( syncObj )
            {
                // Items that are not loaded are skipped, and OfType drops series not assignable to
                // T.
                return seriesItemsStore.Values.SelectMany( items => items ).Where( item => item.IsLoaded ).Select( item => item.Series ).OfType<T>( ).ToList( );
            }
        }

        /// <summary>
        /// Gets all series data of given type stored in this database having the specified series type id.
        /// </summary>
        public IEnumerable<T> GetAllSeries<T>( string seriesTypeId)
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( seriesTypeId, nameof(seriesTypeId) );

            lock ( syncObj )
            {
                if ( seriesItemsStore.TryGetValue( seriesTypeId, out var list ) )
                {
                    return list.Where( item => item.IsLoaded ).Select( item => item.Series ).OfType<T>( ).ToList( );
                }
                else
                    return Enumerable.Empty<T>( );
            }
        }

        /// <summary>
        /// Gets the series of type T for the specified series source and path.
        /// </summary>
        /// <typeparam name="T">The series data type.</typeparam>
        /// <param name="sourcePath">The lookup path for the series.</param>
        /// <returns>The series.</returns>
        public T GetSeries<T>( string sourcePath )
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( sourcePath, nameof( sourcePath ) );

            lock ( syncObj )
            {
                if ( seriesSourcesLookup.TryGetValue( sourcePath, out List<SeriesItem> list ) )
                {
                    // OrderBy is stable, so among equally ranked series the list order decides.
                    // With T = Base and a list holding Derived then Base, Base is returned.
                    return list.Where( item => item.IsLoaded ).Select( item => item.Series ).OfType<T>( ).OrderBy( series => series.GetType() == typeof(T) ? 0 : 1 /* series of exactly type T are preferred over derived types */ ).FirstOrDefault( );
                }
                else
                    return default;
            }
        }

        /// <summary>
        /// Gets the series of type T for the specified series source and path and with the specified series type id.
        /// </summary>
        /// <typeparam name="T">The series data type.</typeparam>
        /// <param name="sourcePath">The lookup path for the series.</param>
        /// <param name="seriesTypeId">The series type id.</param>
        /// <returns>The series.</returns>
        public T GetSeries<T>( string sourcePath, string seriesTypeId )
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( sourcePath, nameof( sourcePath ) );
            ExceptionHelpers.AssertStringNotNullOrEmpty( seriesTypeId, nameof( seriesTypeId ) );

            lock ( syncObj )
            {
                if ( seriesSourcesLookup.TryGetValue( sourcePath, out List<SeriesItem> list ) )
                {
                    // This returns the first loaded item of the requested type. Unlike the
                    // one-argument overload, it does not prefer exact type matches.
                    return list.Where( item => item.TypeId.EqualsOrdinal( seriesTypeId, true ) && item.IsLoaded ).Select( item => item.Series ).OfType<T>( ).FirstOrDefault( );
                }
                else
                    return default;
            }
        }

        /// <summary>
        /// Deprecated. Sets the filter state for the specified source, all series from that source are filtered or are not filtered.
        /// </summary>
        /// <param name="sourcePath">The series source path.</param>
        /// <param name="filterOut">A value indicating whether to filter the source or not.</param>
        [Obsolete("This property is obsolete. Filtering series sources are now supported per analysis. Use SetFilter(string sourcePath, string seriesTypeId, bool filterOut) instead!")]
        public void SetFilter( string sourcePath, bool filterOut )
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( sourcePath, nameof(sourcePath) );

            SeriesItemChangeEventArgs e = null;
            lock ( syncObj )
            {
                foreach ( SeriesItem item in seriesSourcesLookup[sourcePath] )
                {
                    if ( item.IsFiltered != filterOut )
                    {
                        item.IsFiltered = filterOut;
                        // At most one event is raised however many items change. "All" stands in
                        // for the type id because every type at the source is affected.
                        e ??= new SeriesItemChangeEventArgs( sourcePath, "All", SeriesItemChangeKind.FilterUpdate);
                    }
                }
            }

            e?.Raise( this, ref SeriesItemsChanged );
        }

        /// <summary>
        /// Sets the filter state for the specified source and series. The request data series for the source are filtered or are not filtered.
        /// </summary>
        /// <param name="sourcePath">The series source path.</param>
        /// <param name="seriesTypeId">The series type id.</param>
        /// <param name="filterOut">A value indicating whether to filter the source or not.</param>
        public void SetFilter( string sourcePath, string seriesTypeId, bool filterOut )
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( sourcePath, nameof(sourcePath) );
            ExceptionHelpers.AssertStringNotNullOrEmpty( seriesTypeId, nameof(seriesTypeId) );

            SeriesItemChangeEventArgs e = null;
            lock ( syncObj )
            {
                foreach ( SeriesItem item in seriesSourcesLookup[sourcePath].Where(s=> s.TypeId.EqualsOrdinal(seriesTypeId, true) ) )
                {
                    if ( item.IsFiltered != filterOut )
                    {
                        item.IsFiltered = filterOut;
                        e ??= new SeriesItemChangeEventArgs( sourcePath, seriesTypeId, SeriesItemChangeKind.FilterUpdate);
                    }
                }
            }

            e?.Raise( this, ref SeriesItemsChanged );
        }

        /// <summary>
        /// Deprecated. Gets a value indicating whether to filter the specified source.
        /// </summary>
        /// <param name="sourcePath">The series source path.</param>
        /// <returns>True if the source is to be filtered, otherwise false.</returns>
        [Obsolete("This property is obsolete. Filtering series sources are now supported per analysis. Use IsFiltered(string sourcePath, string seriesTypeId) instead!")]
        public bool IsFiltered( string sourcePath )
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( sourcePath, nameof(sourcePath) );

            lock ( syncObj )
            {
                if ( seriesSourcesLookup.TryGetValue( sourcePath, out var list ) )
                {
                    // An empty list, which a rename can leave behind, counts as not filtered.
                    return list.Count != 0 && list.All( item => item.IsFiltered );
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to filter the specified series.
        /// </summary>
        /// <param name="sourcePath">The series source path.</param>
        /// <param name="seriesTypeId">The series type id.</param>
        /// <returns>True if the series is to be filtered, otherwise false.</returns>
        public bool IsFiltered( string sourcePath, string seriesTypeId )
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( sourcePath, nameof(sourcePath) );
            ExceptionHelpers.AssertStringNotNullOrEmpty( seriesTypeId, nameof(seriesTypeId) );

            lock ( syncObj )
            {
                if ( seriesSourcesLookup.TryGetValue( sourcePath, out var list ) )
                {
                    var series = list.Where( s => s.TypeId.EqualsOrdinal( seriesTypeId, true ) );
                    // Any is required because All is true on an empty sequence. Without it, a
                    // source with no item of this type would report as filtered.
                    return series.Any()  && series.All( item => item.IsFiltered );
                }

                return false;
            }
        }

        /// <summary>
        /// Stores the series data of arbitrary type in this dataset for the given series source and path.
        /// </summary>
        /// <param name="sourcePath">The lookup path for the series.</param>
        /// <param name="seriesTypeId">The series type identifier.</param>
        /// <param name="series">The series data.</param>
        public void StoreSeries( string sourcePath, string seriesTypeId, object series )
        {
            sourcePath.AssertNotNullOrEmpty( nameof( sourcePath ) );
            seriesTypeId.AssertNotNullOrEmpty( nameof( seriesTypeId ) );
            series.AssertNotNull( nameof( series ) );

            SeriesItemChangeEventArgs e = null;
            lock ( syncObj )
            {
                SeriesItem item = GetSeriesItem( sourcePath, seriesTypeId );
                if ( item is null )
                {
                    item = new SeriesItem( sourcePath, seriesTypeId, series );
                    item.IsFiltered = IsFiltered( sourcePath, seriesTypeId );

                    AddItem( item );

                    e = new SeriesItemChangeEventArgs( item.SourcePath, item.TypeId, SeriesItemChangeKind.Added );
                }
                else
                {
                    // This is a reference comparison. Storing the same instance raises nothing,
                    // while an equal but distinct instance raises SeriesDataUpdate.
                    if ( item.Series != series )
                    {
                        item.Series = series;

                        e = new SeriesItemChangeEventArgs( item.SourcePath, item.TypeId, SeriesItemChangeKind.SeriesDataUpdate );
                    }
                }
            }

            e?.Raise(this, ref SeriesItemsChanged );
        }

        /// <summary>
        /// Stores the device parameter results for the element corresponding to the given sourcepath and seriesTypeId, if such element exists.
        /// </summary>
        /// <param name="sourcePath">The device path.</param>
        /// <param name="seriesTypeId">The series type identifier.</param>
        /// <param name="results">The parameters.</param>
        public void StoreResults( string sourcePath, string seriesTypeId, IDeviceParameterCollection results )
        {
            sourcePath.AssertNotNullOrEmpty( nameof( sourcePath ) );
            seriesTypeId.AssertNotNullOrEmpty( nameof( seriesTypeId ) );
            results.AssertNotNull( nameof( results ) );

            SeriesItemChangeEventArgs e = null;
            lock ( syncObj )
            {
                // The merge routines share this helper and call it under the lock they already
                // hold. It throws before any event is created when no item exists.
                e = DoStoreResults( sourcePath, seriesTypeId, results );
            }

            e?.Raise( this, ref SeriesItemsChanged );
        }

        /// <summary>
        /// Gets the device parameter results corresponding to the element with SourcePath=<paramref name="sourcePath"/> and SeriesTypeId=<paramref name="seriesTypeId"/>, if such element exists.
        /// </summary>
        /// <param name="sourcePath">The device path.</param>
        /// <param name="seriesTypeId">The series type identifier.</param>
        /// <returns>The parameter collection.</returns>
        public IDeviceParameterCollection GetResults( string sourcePath, string seriesTypeId )
        {
            sourcePath.AssertNotNullOrEmpty( nameof( sourcePath ) );
            seriesTypeId.AssertNotNullOrEmpty( nameof( seriesTypeId ) );

            lock ( syncObj )
            {
                SeriesItem item = GetSeriesItem( sourcePath, seriesTypeId );
                // An item that exists but is not loaded also throws. The merge routines depend on
                // InvalidOperationException being the only failure signal here.
                if ( item is null || !item.IsLoaded )
                {
                    throw new InvalidOperationException( "No series with Path={0} and TypeId={1} could be found, results could not be obtained!".FormatCurrent( sourcePath, seriesTypeId ) );
                }

                return item.Results;
            }
        }

        /// <inheritdoc />
        public void Clear( )
        {
            // Events are collected before clearing, because the lists are gone afterwards. They
            // are raised as one combined event, and an empty dataset raises nothing. Name and
            // stored configuration are kept.
            List<SeriesItemChangeEventArgs> eventQueue = new List<SeriesItemChangeEventArgs>();
            lock ( syncObj )
            {
                seriesItemsStore.Values.ForEach( list => { list.ForEach( item => { eventQueue.Add( new SeriesItemChangeEventArgs( item.SourcePath, item.TypeId, SeriesItemChangeKind.Removed ) ); } ); } );
                seriesItemsStore.Clear( );
                seriesSourcesLookup.Clear( );
            }
            if ( eventQueue.Any() )
            {
                new MultiSeriesItemChangeEventArgs( eventQueue ).Raise( this, ref SeriesItemsChanged );
            }
        }
        
        /// <summary>
        /// Stores the complete configuration used to create this dataset. At a later point <see cref="LoadConfiguration"/> can be used to restore the stored configuration.
        /// </summary>
        /// <param name="config">The configuration</param>
        public void StoreConfiguration( IXElementSerializable config )
        {
            ExceptionHelpers.AssertParameterNotNull( config, nameof(config) );

            lock ( syncObj )
            {
                // The configuration is captured in serialized form at call time.
                sourceConfiguration = config.SerializeNode( );
            }
        }

        /// <summary>
        /// Loads the stored configuration into the given target configuration instance. Note that an appropriate concrete type is expected to be passed as target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <exception cref="ArgumentNullException">Target can not be null.</exception>
        /// <exception cref="InvalidOperationException">No configuration was stored that could be restored!</exception>
        public void LoadConfiguration( IXElementSerializable target )
        {
            ExceptionHelpers.AssertParameterNotNull( target, nameof(target) );

            lock ( syncObj )
            {
                if ( sourceConfiguration is null )
                {
                    throw new InvalidOperationException( "No configuration was stored to load!" );
                }

                // The target must be a concrete type able to read this element.
                target.DeSerializeNode( sourceConfiguration );
            }
        }

        /// <summary>
        /// Overrides the default path used to export a specific series.
        /// </summary>
        public void SetExportPath( string sourcePath, string seriesTypeId, string exportPath )
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( sourcePath, nameof(sourcePath) );
            ExceptionHelpers.AssertStringNotNullOrEmpty( seriesTypeId, nameof(seriesTypeId) );

            var item = GetSeriesItem( sourcePath, seriesTypeId );
            if ( item is null )
            {
                throw new InvalidOperationException( "No series with Path={0} and TypeId={1} could be found, export path could not be set!".FormatCurrent( sourcePath, seriesTypeId ) );
            }

            // A null export path is accepted; only the lookup keys are validated.
            item.ExportPath = exportPath;
        }

        /// <summary>
        /// Gets the previously overriden path used to export a specific series.
        /// </summary>
        public string GetExportPath( string sourcePath, string seriesTypeId )
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty( sourcePath, nameof(sourcePath) );
            ExceptionHelpers.AssertStringNotNullOrEmpty( seriesTypeId, nameof(seriesTypeId) );

            var item = GetSeriesItem( sourcePath, seriesTypeId );
            if ( item is null )
            {
                throw new InvalidOperationException( "No series with Path={0} and TypeId={1} could be found, export path could not be found!".FormatCurrent( sourcePath, seriesTypeId ) );
            }

            // Items loaded through DeSerializeNode get an empty string when the attribute was
            // missing.
            return item.ExportPath;
        }

        /// <summary>
        /// Merges databases.
        /// </summary>
        public void Merge( IDataSet other, MergeOption mode )
        {
            // Every mode handled below assigns this, and the default case throws, so it is never
            // null at the check after the lock.
            IEnumerable<SeriesItemChangeEventArgs> eventsArgs = null;

            lock ( syncObj )
            {
                switch ( mode )
                {
                    case MergeOption.AppendOnly:
                    case MergeOption.AppendOrOverwrite:
                    case MergeOption.AppendOrRename:

                        // The three append modes share one routine. The mode only matters when an
                        // existing series cannot absorb the incoming one.
                        eventsArgs = DoMergeAppend( other, mode );
                        break;

                    case MergeOption.Rename:

                        eventsArgs = DoMergeRename( other );
                        break;

                    case MergeOption.Overwrite:

                        eventsArgs = DoMergeOverwrite( other );
                        break;

                    default:
                        throw new NotImplementedException( "This feature is not yet implemented" );
                }
            }

            // One combined event is raised after the lock is released.
            if ( eventsArgs.Any( ) )
            {
                new MultiSeriesItemChangeEventArgs( eventsArgs ).Raise( this, ref SeriesItemsChanged );
            }
        }

        #region XElementSerializable

        /// <inheritdoc />
        public XElement SerializeNode( )
        {
            var dataElement = new XElement( "DataSet" );
            dataElement.SetAttributeValue( "Name", Name );

            var sourcesElement = new XElement( "SeriesSources" );

            // SeriesSources takes the lock itself and returns sorted, non-empty sources, so the
            // output order is alpha-numeric.
            foreach ( string sourcePath in SeriesSources )
            {
                var sourceElement = new XElement( "Source" );
                sourceElement.SetAttributeValue( "SourcePath", sourcePath );

                foreach ( SeriesItem item in seriesSourcesLookup[sourcePath] )
                {
                    // This attribute is written once per item onto the same Source element, so the
                    // last item's type decides the value written. DeSerializeNode applies that
                    // single value to every item of the source.
                    sourceElement.SetAttributeValue( "IsFiltered", IsFiltered( sourcePath, item.TypeId ) );
                    
                    var seriesItemElement = new XElement( "SeriesItem" );
                    seriesItemElement.SetAttributeValue( "TypeId", item.TypeId );
                    // The assembly-qualified name lets Type.GetType resolve the type outside the
                    // declaring assembly. The series data itself is not written, only its type and
                    // export path.
                    seriesItemElement.SetAttributeValue( "ActualType", item.SeriesType.AssemblyQualifiedName );
                    seriesItemElement.SetAttributeValue( "ExportPath", item.ExportPath );

                    sourceElement.Add(seriesItemElement);
                }
                
                sourcesElement.Add( sourceElement );
            }

            dataElement.Add( sourcesElement );

            var sourceConfigElement = new XElement( "SourceConfiguration" );
            // XContainer.Add ignores null, so the element stays empty when no configuration was
            // stored. On load, FirstOrDefault then restores null.
            sourceConfigElement.Add( sourceConfiguration ); // sourceConfiguration is either void or a serialized IXElementSerializable

            dataElement.Add( sourceConfigElement );

            return dataElement;
        }

        /// <inheritdoc />
        public void DeSerializeNode( XElement element )
        {
            // A missing Name attribute keeps the current name. The setter raises NameChanged only
            // if the value differs.
            Name = element.AttributeValue( "Name", Name );

            // Load sources
            var sourcesElement = element.Element( "SeriesSources" );
            // The SeriesSources and SourceConfiguration child elements are both expected to be
            // present.
            foreach ( var sourceElement in sourcesElement.Elements( "Source" ) )
            {
                string sourcePath = sourceElement.AttributeValue( "SourcePath", string.Empty );

                // Load series items in this source
                foreach ( var seriesItemElement in sourceElement.Elements( "SeriesItem" ) )
                {
                    string typeId = seriesItemElement.AttributeValue( "TypeId", string.Empty );
                    // Type.GetType with a single string argument returns null when the name cannot
                    // be resolved.
                    Type seriesType = Type.GetType( seriesItemElement.AttributeValue( "ActualType", string.Empty ) );
                    string exportPath = seriesItemElement.AttributeValue( "ExportPath", string.Empty );

                    var item = new SeriesItem( sourcePath, typeId, seriesType, exportPath );
                    
                    // Existing items are not cleared first, so loading into a non-empty dataset
                    // adds to it. AddItem raises no event.
                    AddItem( item );

                    // This must follow AddItem because SetFilter looks the source up. It raises
                    // FilterUpdate only where the stored flag differs from the item's current
                    // state.
                    SetFilter( sourcePath, typeId, sourceElement.AttributeValue("IsFiltered", false) );
                }
            }

            // Load configuration
            sourceConfiguration = element.Element( "SourceConfiguration" ).Elements( ).FirstOrDefault( );
        }
        #endregion

        /// <summary>
        /// Renames the source path of the series corrensponding to the current source path specified. No action is taken in case no element corresponding to the current source path exists, or the new source path equals the current one.
        /// </summary>
        /// <returns>True if the rename operation succeeded. False if it did not, either because no element could be found with the current source path or the new source path equals the current one.</returns>
        public bool RenameSeriesSourcePath(string currentSourcePath, string seriesTypeId, string newSourcePath)
        {
            currentSourcePath.AssertNotNullOrEmpty( nameof( currentSourcePath ) );
            seriesTypeId.AssertNotNullOrEmpty( nameof( seriesTypeId ) );
            newSourcePath.AssertNotNullOrEmpty( nameof( newSourcePath ) );

            // The comparison ignores case, so a rename that only changes letter case returns
            // false. For example, "Dev1" to "DEV1" returns false.
            if ( currentSourcePath.EqualsIgnoreCase( newSourcePath ) )
                return false;

            lock ( syncObj )
            {
                SeriesItem item = GetSeriesItem( currentSourcePath, seriesTypeId );
                if ( item is null )
                    return false;

                // The old path keeps its key even when its list becomes empty, unlike RemoveItem.
                // seriesItemsStore needs no change because it is keyed by type id.
                item.SourcePath = newSourcePath;

                if ( !seriesSourcesLookup.ContainsKey( newSourcePath ) )
                    seriesSourcesLookup[newSourcePath] = new List<SeriesItem>();

                seriesSourcesLookup[currentSourcePath].Remove( item );
                seriesSourcesLookup[newSourcePath].Add( item );

                // A rename is reported as a Removed and Added pair rather than a separate change
                // kind.
                new MultiSeriesItemChangeEventArgs( new[] { new SeriesItemChangeEventArgs( currentSourcePath, seriesTypeId, SeriesItemChangeKind.Removed ),
                                                    new SeriesItemChangeEventArgs( newSourcePath, seriesTypeId, SeriesItemChangeKind.Added ) } ).Raise( this, ref SeriesItemsChanged );
            }

            return true;
        }

        /// <summary>
        /// Removes the series corrensponding to search filter.
        /// </summary>
        /// <param name="sourcePath">Source path.</param>
        /// <param name="seriesTypeId">SeriesTypeId.</param>
        /// <returns>True if the removing the series succeeded. False if it did not, either because no element could be found with the source path or the SeriesTypeId specified.</returns>
        public bool RemoveSeries( string sourcePath, string seriesTypeId )
        {
            sourcePath.AssertNotNullOrEmpty( nameof( sourcePath ) );
            seriesTypeId.AssertNotNullOrEmpty( nameof( seriesTypeId ) );

            lock ( syncObj )
            {
                SeriesItem item = GetSeriesItem( sourcePath, seriesTypeId );

                if ( item is null )
                    return false;

                // RemoveItem also drops keys whose lists become empty.
                RemoveItem( item );

                new SeriesItemChangeEventArgs( sourcePath, seriesTypeId, SeriesItemChangeKind.Removed ).Raise( this, ref SeriesItemsChanged );
            }
            return true;
        }

        /// <summary>
        /// Gets an instance of <see cref="SeriesItem"/> corresponding to the given source path and series type id.
        /// </summary>
        /// <remarks>
        /// This may return <c>null</c> or an instance with <see cref="SeriesItem.IsLoaded"/> equal to <c>false</c> in case the series does not exist or was delayload.
        /// </remarks>
        public SeriesItem GetSeriesItem(string sourcePath, string seriesTypeId)
        {
            // This returns the first item of the given type at the source, or null when the source
            // is unknown or holds no such item.
            if ( seriesSourcesLookup.TryGetValue(sourcePath, out List<SeriesItem> list) )
            {
                return list.FirstOrDefault(item => item.TypeId.EqualsOrdinal(seriesTypeId, true));
            }

            return null;
        }

        // Mutator method to add a series item to the store
        private void AddItem(SeriesItem item)
        {
            // Lists are created on first use for a new type id or source path.
            if ( !seriesItemsStore.ContainsKey( item.TypeId ) )
            {
                seriesItemsStore[item.TypeId] = new List<SeriesItem>( );
            }

            if ( !seriesSourcesLookup.ContainsKey( item.SourcePath ) )
            {
                seriesSourcesLookup[item.SourcePath] = new List<SeriesItem>( );
            }


            seriesItemsStore[item.TypeId].Add( item );
            seriesSourcesLookup[item.SourcePath].Add( item );
        }

        // Mutator method to remove a series item from the store
        private void RemoveItem( SeriesItem item )
        {
            // Lists that become empty are removed, so each id in SeriesTypeIds has at least one
            // item, which may not be loaded.
            if ( seriesItemsStore.ContainsKey( item.TypeId ) )
            {
                seriesItemsStore[item.TypeId].Remove( item );
                if ( !seriesItemsStore[item.TypeId].Any( ) )
                {
                    seriesItemsStore.Remove( item.TypeId );
                }
            }

            if ( seriesSourcesLookup.ContainsKey( item.SourcePath ) )
            {
                seriesSourcesLookup[item.SourcePath].Remove( item );
                if ( !seriesSourcesLookup[item.SourcePath].Any( ) )
                {
                    seriesSourcesLookup.Remove( item.SourcePath );
                }
            }
        }

        private SeriesItemChangeEventArgs DoStoreResults( string sourcePath, string seriesTypeId, IDeviceParameterCollection results )
        {
            SeriesItem item = GetSeriesItem( sourcePath, seriesTypeId );
            if ( item is null )
            {
                throw new InvalidOperationException( "No series with Path={0} and TypeId={1} could be found, results could not be stored!".FormatCurrent( sourcePath, seriesTypeId ) );
            }

            item.Results = results;

            // ResultsUpdate is reported even when the same collection is stored again.
            return new SeriesItemChangeEventArgs( item.SourcePath, item.TypeId, SeriesItemChangeKind.ResultsUpdate );
        }

        // Returns the change events produced by the merge
        private IEnumerable<SeriesItemChangeEventArgs> DoMergeAppend( IDataSet other, MergeOption option )
        {
            List<SeriesItemChangeEventArgs> eventQueue = new List<SeriesItemChangeEventArgs>();

            // Every source and type pair of the other dataset is tried. GetSeries returns null for
            // missing or unloaded pairs, and those are skipped.
            foreach ( string sourcePath in other.SeriesSources )
            {
                foreach ( string dataId in other.SeriesTypeIds )
                {
                    var series = other.GetSeries<object>( sourcePath, dataId );
                    if ( series != null )
                    {
                        var item = GetSeriesItem( sourcePath, dataId );
                        var dataSource = item?.Series as IAppendable;

                        // When the existing series implements IAppendable and accepts the incoming
                        // data, it is appended in every append mode. Results are not merged on
                        // this branch, because the results step sits only in the else branch.
                        if ( dataSource != null && dataSource.IsAppendable(series) )
                        {
                            item.Series = dataSource.AppendFrom( series );

                            eventQueue.Add( new SeriesItemChangeEventArgs( sourcePath, dataId, SeriesItemChangeKind.SeriesDataAppend ) );
                        }
                        else
                        {
                            // An absent item is added in every append mode.
                            if ( item is null )
                            {
                                item = new SeriesItem( sourcePath, dataId, series );
                                item.IsFiltered = IsFiltered( sourcePath, dataId );
                                
                                AddItem( item );
                                eventQueue.Add( new SeriesItemChangeEventArgs( item.SourcePath, item.TypeId, SeriesItemChangeKind.Added ) );

                            }
                            else if ( option == MergeOption.AppendOrOverwrite )
                            {
                                item.Series = series;
                                item.IsFiltered = IsFiltered( sourcePath, dataId );
                                
                                eventQueue.Add( new SeriesItemChangeEventArgs( item.SourcePath, item.TypeId, SeriesItemChangeKind.SeriesDataUpdate ) );
                            }
                            else if ( option == MergeOption.AppendOrRename )
                            {
                                // The renamed path appends the other dataset's name in lower case.
                                // Source "Dev1" from a dataset named "Run B" becomes "Dev1(run
                                // b)".
                                item = new SeriesItem( sourcePath + "(" + other.Name.ToLowerInvariant( ) + ")", dataId, series );
                                item.IsFiltered = IsFiltered( sourcePath, dataId );
                                
                                AddItem( item );
                                eventQueue.Add( new SeriesItemChangeEventArgs( item.SourcePath, item.TypeId, SeriesItemChangeKind.Added ) );
                            }
                            else
                            {
                                // AppendOnly leaves an existing, non-appendable item and its
                                // results untouched.
                                continue;
                            }

                            // Try merge results
                            try
                            {
                                // GetResults throws InvalidOperationException when the item is
                                // missing or not loaded. The catch treats that as "no results" and
                                // keeps the merged series.
                                IDeviceParameterCollection results = other.GetResults( sourcePath, dataId );
                                var resultsArgs = DoStoreResults( item.SourcePath, item.TypeId, results );
                                eventQueue.Add(resultsArgs);
                            }
                            catch (InvalidOperationException )
                            {
                                // Intentionally ignored if results could not be found for any reason
                            }
                        }
                    }
                }

            }

            return eventQueue;
        }

        // Returns the change events produced by the merge
        private IEnumerable<SeriesItemChangeEventArgs> DoMergeRename( IDataSet other )
        {
            // Rename mode builds its suffix from the other dataset's name, so it refuses the merge
            // before changing anything when that name equals this one's (ignoring case) or already
            // occurs in an existing source. For example, other named "B" with an existing source
            // "Dev(B)" throws.
            if ( Name.EqualsIgnoreCase( other.Name ) || SeriesSources.Any( s => s.Contains( other.Name, true ) ) )
            {
                throw new InvalidOperationException( "The merged dataset name '" + other.Name + "' is not sufficiently unique and name collisions could occur on rename!" );
            }

            List<SeriesItemChangeEventArgs> eventQueue = new List<SeriesItemChangeEventArgs>();

            string suffix = "(" + other.Name.ToLowerInvariant( ) + ")";

            foreach ( string sourcePath in other.SeriesSources )
            {
                // Every incoming series is added under a new path, so existing items are never
                // touched.
                string newSourcePath = sourcePath + suffix;
                foreach ( string dataId in other.SeriesTypeIds )
                {
                    var series = other.GetSeries<object>( sourcePath, dataId );
                    if ( series != null )
                    {
                        var item = new SeriesItem( newSourcePath, dataId, series );
                        item.IsFiltered = IsFiltered( sourcePath, dataId );

                        AddItem( item );
                        eventQueue.Add( new SeriesItemChangeEventArgs( newSourcePath, dataId, SeriesItemChangeKind.Added ) );

                        // Try merge results
                        try
                        {
                            IDeviceParameterCollection results = other.GetResults( sourcePath, dataId );
                            var resultsArgs = DoStoreResults( newSourcePath, dataId, results );
                            eventQueue.Add(resultsArgs);
                        }
                        catch (InvalidOperationException )
                        {
                            // Intentionally ignored if results could not be found for any reason
                        }
                    }
                }
            }

            return eventQueue;
        }

        // Returns the change events produced by the merge
        private IEnumerable<SeriesItemChangeEventArgs> DoMergeOverwrite( IDataSet other )
        {
            List<SeriesItemChangeEventArgs> eventQueue = new List<SeriesItemChangeEventArgs>();

            foreach ( string sourcePath in other.SeriesSources )
            {
                foreach ( string typeId in other.SeriesTypeIds )
                {
                    var series = other.GetSeries<object>( sourcePath, typeId );
                    if ( series != null )
                    {
                        // Items present only in this dataset stay. Results are replaced only when
                        // the other dataset has them.
                        var item = GetSeriesItem( sourcePath, typeId );

                        if ( item is null )
                        {
                            item = new SeriesItem( sourcePath, typeId, series );
                            item.IsFiltered = IsFiltered( sourcePath, typeId );

                            AddItem( item );
                            eventQueue.Add( new SeriesItemChangeEventArgs( sourcePath, typeId, SeriesItemChangeKind.Added ) );
                        }
                        else
                        {
                            // Unlike StoreSeries, this replaces the series and raises
                            // SeriesDataUpdate even when the same instance is already stored.
                            item.Series = series;
                            item.IsFiltered = IsFiltered( sourcePath, typeId );

                            eventQueue.Add( new SeriesItemChangeEventArgs( item.SourcePath, item.TypeId, SeriesItemChangeKind.SeriesDataUpdate ) );
                        }

                        // Try merge results
                        try
                        {
                            IDeviceParameterCollection results = other.GetResults( sourcePath, typeId );
                            var resultsArgs = DoStoreResults( sourcePath, typeId, results );

                            eventQueue.Add( resultsArgs );
                        }
                        catch ( InvalidOperationException )
                        {
                            // Intentionally ignored if results could not be found for any reason
                        }
                    }
                }
            }

            return eventQueue;
        }
    }
}
