/*
 * Turns typed method calls into one-line text requests and passes them to an abstract transport,
 * which runs them and returns a string. Each builder writes a command name, a space, then
 * Key=Value pairs joined by ", ", and hands the result to the one-argument Run. It returns Run's
 * string unchanged, without parsing it. A subclass supplies both Run overloads, RunForResponse and
 * the timeout, context, output and debugging properties, so all sending, waiting and error
 * handling lives there. Longer overloads of a command append one more pair, int values follow a
 * literal 'd prefix, and string values are inserted exactly as given.
 */
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Remoting.Loader;
using System;

namespace DortaTor.Csa.Evaluation.Remoting
{
    /// <summary>
    /// Holds no fields, so all state sits in the subclass behind the abstract properties. The
    /// non-abstract methods only build strings, and none of them reads the timeout, ContextPath,
    /// OutputFormat or DebuggingEnabled properties. Those settings can shape a request only through
    /// the subclass's Run. A subclass that implements the abstract members gets the whole builder
    /// surface below without further code.
    /// </summary>
    public abstract class EvaluationRequestClient
    {
        #region Class Properties

        /// <summary>
        /// Abstract int whose unit and point of use are set by the subclass. No member of this
        /// class reads it, so changing it affects only the subclass's own connect logic and never
        /// the text of a request.
        /// </summary>
        public abstract int ConnectionTimeout { get; set; }

        /// <summary>
        /// Abstract send timeout, also an int with a unit chosen by the subclass. Builders do not
        /// pass it along, so a long request such as a WriteRegisterMap with many pairs has no
        /// special handling here.
        /// </summary>
        public abstract int SendTimeout { get; set; }

        /// <summary>
        /// Abstract receive timeout. Commands that carry their own WaitTimeout pair send that value
        /// inside the request text, separately from this property. The two are not linked or
        /// checked against each other in this class.
        /// </summary>
        public abstract int ReceiveTimeout { get; set; }

        /// <summary>
        /// Abstract context string. The builders call only the one-argument Run and never pass
        /// ContextPath, so any effect it has on a request comes from how the subclass implements
        /// Run.
        /// </summary>
        public abstract string ContextPath { get; set; }

        /// <summary>
        /// Format selector whose values are defined outside this class. Builders return Run's
        /// string as it is, so code that parses results must match whatever format is selected
        /// here.
        /// </summary>
        public abstract RequestExecutorOutput OutputFormat { get; set; }

        /// <summary>
        /// Abstract flag with no reader in this class. Builders produce the same request text
        /// whether it is true or false.
        /// </summary>
        public abstract bool DebuggingEnabled { get; set; }

        #endregion

        #region Client Access Methods

        /// <summary>
        /// Send method used by every builder in this class. It receives a fully formatted line such
        /// as "GetRegisterCount " or "GetBitfield BitfieldName=X, PageIndex=2". Its return value
        /// goes straight back to the caller. An implementation has to accept the three shapes
        /// produced below: a name with a trailing space, a name with Key=Value pairs, and a bare @
        /// token.
        /// </summary>
        public abstract string Run(string request);

        /// <summary>
        /// Overload that takes a separate context string ahead of the request. No builder here
        /// calls it, so it is reached only when a caller invokes it directly with a request it
        /// formatted itself.
        /// </summary>
        public abstract string Run(string context, string request);

        /// <summary>
        /// Returns a RemotingResponse instead of a raw string. The builders do not use it, so a
        /// caller who needs that type must format the request itself in the same Name Key=Value
        /// form and pass it here.
        /// </summary>
        public abstract RemotingResponse RunForResponse(string request);

        #endregion

        #region Direct API Support

        /// <summary>
        /// Builders start here, and each is a single string interpolation with no checks. A null
        /// string interpolates as empty text, so AddByComponentId(null) sends "AddByComponentId
        /// ComponentId=" instead of throwing before Run is reached.
        /// </summary>
        public string AddByComponentId(string componentId) =>
            this.Run($"AddByComponentId ComponentId={componentId}");

        /// <summary>
        /// AddAll is a string, not a bool, so its text goes out exactly as typed.
        /// AddByComponentId("C", "true") sends "AddByComponentId ComponentId=C, AddAll=true", and
        /// the receiver decides which spellings it accepts.
        /// </summary>
        public string AddByComponentId(string componentId, string addAll) =>
            this.Run($"AddByComponentId ComponentId={componentId}, AddAll={addAll}");

        /// <summary>
        /// Sends one HardwareId pair. RemoveByHardwareId further down builds the same key, so the
        /// same id text produces matching key names in both requests.
        /// </summary>
        public string AddByHardwareId(string hardwareId) =>
            this.Run($"AddByHardwareId HardwareId={hardwareId}");

        /// <summary>
        /// First of a chain of AddCustomSpur overloads. Each adds one pair at the end, in the fixed
        /// order SettingsId, SpurName, SpurFrequency, SingleSideBand, SpurUnits,
        /// IsExcludedFromNoise, IsEnabled, AnalysisName. There are no optional parameters, so
        /// sending a later key means also supplying every earlier value.
        /// </summary>
        public string AddCustomSpur(string settingsId) =>
            this.Run($"AddCustomSpur SettingsId={settingsId}");

        /// <summary>
        /// Adds SpurName after SettingsId. The same two keys start EnableCustomSpur and
        /// RemoveCustomSpur, so a name given here can be repeated there with the same key.
        /// </summary>
        public string AddCustomSpur(string settingsId, string spurName) =>
            this.Run($"AddCustomSpur SettingsId={settingsId}, SpurName={spurName}");

        /// <summary>
        /// The frequency is a string, so no number formatting or culture applies. "1.5" goes out as
        /// SpurFrequency=1.5 whatever the current culture's decimal separator is.
        /// </summary>
        public string AddCustomSpur(string settingsId, string spurName, string spurFrequency) =>
            this.Run($"AddCustomSpur SettingsId={settingsId}, SpurName={spurName}, SpurFrequency={spurFrequency}");

        /// <summary>
        /// SingleSideBand is a string flag placed after the frequency. Its accepted spellings are
        /// decided by the receiver, not here.
        /// </summary>
        public string AddCustomSpur(string settingsId, string spurName, string spurFrequency, string singleSideBand) =>
            this.Run($"AddCustomSpur SettingsId={settingsId}, SpurName={spurName}, SpurFrequency={spurFrequency}, SingleSideBand={singleSideBand}");

        /// <summary>
        /// SpurUnits comes after SingleSideBand. To set units, the caller therefore has to pass a
        /// side-band value too, even if the default is wanted.
        /// </summary>
        public string AddCustomSpur(string settingsId, string spurName, string spurFrequency, string singleSideBand, string spurUnits) =>
            this.Run($"AddCustomSpur SettingsId={settingsId}, SpurName={spurName}, SpurFrequency={spurFrequency}, SingleSideBand={singleSideBand}, SpurUnits={spurUnits}");

        /// <summary>
        /// IsExcludedFromNoise is sent as text, like every other flag in this chain. Argument order
        /// follows the parameter list exactly, so swapping two string arguments produces no compile
        /// error and only changes which key gets which text.
        /// </summary>
        public string AddCustomSpur(string settingsId, string spurName, string spurFrequency, string singleSideBand, string spurUnits, string isExcludedFromNoise) =>
            this.Run($"AddCustomSpur SettingsId={settingsId}, SpurName={spurName}, SpurFrequency={spurFrequency}, SingleSideBand={singleSideBand}, SpurUnits={spurUnits}, IsExcludedFromNoise={isExcludedFromNoise}");

        /// <summary>
        /// IsEnabled appears here and in EnableCustomSpur under the same key name. This overload
        /// sets it together with the rest of the spur definition in a single request.
        /// </summary>
        public string AddCustomSpur(string settingsId, string spurName, string spurFrequency, string singleSideBand, string spurUnits, string isExcludedFromNoise, string isEnabled) =>
            this.Run($"AddCustomSpur SettingsId={settingsId}, SpurName={spurName}, SpurFrequency={spurFrequency}, SingleSideBand={singleSideBand}, SpurUnits={spurUnits}, IsExcludedFromNoise={isExcludedFromNoise}, IsEnabled={isEnabled}");

        /// <summary>
        /// Longest AddCustomSpur form. With arguments S, N, F, B, U, E, T, A it sends
        /// "AddCustomSpur SettingsId=S, SpurName=N, SpurFrequency=F, SingleSideBand=B, SpurUnits=U,
        /// IsExcludedFromNoise=E, IsEnabled=T, AnalysisName=A".
        /// </summary>
        public string AddCustomSpur(string settingsId, string spurName, string spurFrequency, string singleSideBand, string spurUnits, string isExcludedFromNoise, string isEnabled, string analysisName) =>
            this.Run($"AddCustomSpur SettingsId={settingsId}, SpurName={spurName}, SpurFrequency={spurFrequency}, SingleSideBand={singleSideBand}, SpurUnits={spurUnits}, IsExcludedFromNoise={isExcludedFromNoise}, IsEnabled={isEnabled}, AnalysisName={analysisName}");

        /// <summary>
        /// Sends an EvalBoard pair. The virtual-plugin and RemoveAdded builders use the same
        /// EvalBoard key, so one board string fits all of them.
        /// </summary>
        public string AddHardwarePlugin(string evalBoard) =>
            this.Run($"AddHardwarePlugin EvalBoard={evalBoard}");

        /// <summary>
        /// Appends AddAll as text after EvalBoard. The ordering matches AddByComponentId's AddAll
        /// overload, with the flag last.
        /// </summary>
        public string AddHardwarePlugin(string evalBoard, string addAll) =>
            this.Run($"AddHardwarePlugin EvalBoard={evalBoard}, AddAll={addAll}");

        /// <summary>
        /// Chain keyed by VectorExtensionId, then VectorName, then VectorOverrideParameters. Each
        /// longer overload repeats the earlier pairs and adds one more.
        /// </summary>
        public string AddOverrideVector(string vectorExtensionId) =>
            this.Run($"AddOverrideVector VectorExtensionId={vectorExtensionId}");

        public string AddOverrideVector(string vectorExtensionId, string vectorName) =>
            this.Run($"AddOverrideVector VectorExtensionId={vectorExtensionId}, VectorName={vectorName}");

        /// <summary>
        /// The whole override set travels as one value with no quoting or escaping. Any comma or
        /// equals sign inside it is sent as literal text after VectorOverrideParameters=.
        /// </summary>
        public string AddOverrideVector(string vectorExtensionId, string vectorName, string vectorOverrideParameters) =>
            this.Run($"AddOverrideVector VectorExtensionId={vectorExtensionId}, VectorName={vectorName}, VectorOverrideParameters={vectorOverrideParameters}");

        /// <summary>
        /// Same first two keys as AddOverrideVector, under a different command name, with no
        /// overrides pair.
        /// </summary>
        public string AddVector(string vectorExtensionId) =>
            this.Run($"AddVector VectorExtensionId={vectorExtensionId}");

        public string AddVector(string vectorExtensionId, string vectorName) =>
            this.Run($"AddVector VectorExtensionId={vectorExtensionId}, VectorName={vectorName}");

        /// <summary>
        /// Sends one name/value pair per call. This class keeps no list of the overrides sent, so
        /// each call stands alone.
        /// </summary>
        public string AddVectorParameterOverride(string parameterName, string parameterValue) =>
            this.Run($"AddVectorParameterOverride ParameterName={parameterName}, ParameterValue={parameterValue}");

        /// <summary>
        /// Mirrors AddHardwarePlugin key for key, differing only in the command name.
        /// </summary>
        public string AddVirtualPlugin(string evalBoard) =>
            this.Run($"AddVirtualPlugin EvalBoard={evalBoard}");

        public string AddVirtualPlugin(string evalBoard, string addAll) =>
            this.Run($"AddVirtualPlugin EvalBoard={evalBoard}, AddAll={addAll}");

        /// <summary>
        /// Takes no arguments, so the request is the name plus a trailing space,
        /// "ApplyVectorParameterOverrides ". No data from earlier AddVectorParameterOverride calls
        /// is carried in it.
        /// </summary>
        public string ApplyVectorParameterOverrides() =>
            this.Run("ApplyVectorParameterOverrides ");

        /// <summary>
        /// Marked Obsolete, so callers get a compiler warning that names ExecuteWizardAction. It
        /// still sends its own ApplyWizardSettings command with WizardId and ButtonText, not an
        /// ExecuteWizardAction request.
        /// </summary>
        [Obsolete("Use ExecuteWizardAction instead!")]
        public string ApplyWizardSettings(string wizardId, string buttonText) =>
            this.Run($"ApplyWizardSettings WizardId={wizardId}, ButtonText={buttonText}");

        /// <summary>
        /// First of an AsyncRawCaptureToFile chain in the key order ExportPath, Tag,
        /// UseCompression, Redirect, ExportMode, ExportSessionFile. With no arguments it sends the
        /// name and a trailing space.
        /// </summary>
        public string AsyncRawCaptureToFile() =>
            this.Run("AsyncRawCaptureToFile ");

        public string AsyncRawCaptureToFile(string exportPath) =>
            this.Run($"AsyncRawCaptureToFile ExportPath={exportPath}");

        /// <summary>
        /// Tag also appears in WaitOnRawCaptureToFile and the capture-to-file builders. This class
        /// does not link those calls, so matching a wait to a capture depends on the caller passing
        /// the same tag text to both.
        /// </summary>
        public string AsyncRawCaptureToFile(string exportPath, string tag) =>
            this.Run($"AsyncRawCaptureToFile ExportPath={exportPath}, Tag={tag}");

        /// <summary>
        /// UseCompression is a string flag inserted verbatim after Tag.
        /// </summary>
        public string AsyncRawCaptureToFile(string exportPath, string tag, string useCompression) =>
            this.Run($"AsyncRawCaptureToFile ExportPath={exportPath}, Tag={tag}, UseCompression={useCompression}");

        public string AsyncRawCaptureToFile(string exportPath, string tag, string useCompression, string redirect) =>
            this.Run($"AsyncRawCaptureToFile ExportPath={exportPath}, Tag={tag}, UseCompression={useCompression}, Redirect={redirect}");

        /// <summary>
        /// ExportMode is the same key used by DataCaptureToFile, PullCaptureDataToFile and
        /// ExportStoreDataToFile, so one mode string fits all of them.
        /// </summary>
        public string AsyncRawCaptureToFile(string exportPath, string tag, string useCompression, string redirect, string exportMode) =>
            this.Run($"AsyncRawCaptureToFile ExportPath={exportPath}, Tag={tag}, UseCompression={useCompression}, Redirect={redirect}, ExportMode={exportMode}");

        /// <summary>
        /// Longest form. It appends ExportSessionFile after ExportMode, giving six pairs in the
        /// chain's fixed order.
        /// </summary>
        public string AsyncRawCaptureToFile(string exportPath, string tag, string useCompression, string redirect, string exportMode, string exportSessionFile) =>
            this.Run($"AsyncRawCaptureToFile ExportPath={exportPath}, Tag={tag}, UseCompression={useCompression}, Redirect={redirect}, ExportMode={exportMode}, ExportSessionFile={exportSessionFile}");

        /// <summary>
        /// Argument-free builders like this one send the name followed by one space. The space is
        /// part of the literal, so removing it changes the exact text the transport receives.
        /// </summary>
        public string AutoApply() =>
            this.Run("AutoApply ");

        /// <summary>
        /// Sends "CheckState ". The result is Run's string, unparsed.
        /// </summary>
        public string CheckState() =>
            this.Run("CheckState ");

        /// <summary>
        /// Sends only the command name. No vector names are tracked here, so nothing local is
        /// cleared alongside it.
        /// </summary>
        public string ClearAllVectors() =>
            this.Run("ClearAllVectors ");

        /// <summary>
        /// Sends "ClearStore ". Data sets named in earlier calls are not tracked by this class.
        /// </summary>
        public string ClearStore() =>
            this.Run("ClearStore ");

        public string ClosePluginManager() =>
            this.Run("ClosePluginManager ");

        /// <summary>
        /// CloseScript and the script builders around it send plain commands. This class keeps no
        /// record of which script is open.
        /// </summary>
        public string CloseScript() =>
            this.Run("CloseScript ");

        /// <summary>
        /// Takes no file path. SaveSession and SaveSessionAs further down handle saving separately.
        /// </summary>
        public string CloseSession() =>
            this.Run("CloseSession ");

        /// <summary>
        /// Sends one VectorName pair. RemoveVector uses the same key.
        /// </summary>
        public string CopyVector(string vectorName) =>
            this.Run($"CopyVector VectorName={vectorName}");

        /// <summary>
        /// The path is not checked or normalised here. A relative path is sent as typed, and
        /// resolving it is left to whatever handles the request.
        /// </summary>
        public string CreateEvalSystemDump(string filePath) =>
            this.Run($"CreateEvalSystemDump FilePath={filePath}");

        /// <summary>
        /// Two forms. The bare one sends "CreateNewSession ", and the next one adds SkipOnExisting
        /// as text.
        /// </summary>
        public string CreateNewSession() =>
            this.Run("CreateNewSession ");

        public string CreateNewSession(string skipOnExisting) =>
            this.Run($"CreateNewSession SkipOnExisting={skipOnExisting}");

        /// <summary>
        /// MaxSamples and WaitTimeout are both required, and both are strings, so no 'd prefix is
        /// added. DataCaptureToFile("1024", "5000") sends "DataCaptureToFile MaxSamples=1024,
        /// WaitTimeout=5000". Any unit for the timeout is set by the receiver.
        /// </summary>
        public string DataCaptureToFile(string maxSamples, string waitTimeout) =>
            this.Run($"DataCaptureToFile MaxSamples={maxSamples}, WaitTimeout={waitTimeout}");

        /// <summary>
        /// Adds ExportPath third. PullAllCaptureDataToFile puts ExportPath first instead, so moving
        /// a call between the two builders means reordering its arguments.
        /// </summary>
        public string DataCaptureToFile(string maxSamples, string waitTimeout, string exportPath) =>
            this.Run($"DataCaptureToFile MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ExportPath={exportPath}");

        /// <summary>
        /// FileFormat follows ExportPath, matching the order used by ExportStoreDataToFile and
        /// ImportSampleData.
        /// </summary>
        public string DataCaptureToFile(string maxSamples, string waitTimeout, string exportPath, string fileFormat) =>
            this.Run($"DataCaptureToFile MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ExportPath={exportPath}, FileFormat={fileFormat}");

        public string DataCaptureToFile(string maxSamples, string waitTimeout, string exportPath, string fileFormat, string tag) =>
            this.Run($"DataCaptureToFile MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ExportPath={exportPath}, FileFormat={fileFormat}, Tag={tag}");

        /// <summary>
        /// Longest form, ending with ExportMode after Tag, six pairs in total.
        /// </summary>
        public string DataCaptureToFile(string maxSamples, string waitTimeout, string exportPath, string fileFormat, string tag, string exportMode) =>
            this.Run($"DataCaptureToFile MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ExportPath={exportPath}, FileFormat={fileFormat}, Tag={tag}, ExportMode={exportMode}");

        /// <summary>
        /// The shortest DataCaptureToStore form already needs four values: MaxSamples, WaitTimeout,
        /// ReplacePrevious and UseWaitOnCapture, all sent as text.
        /// </summary>
        public string DataCaptureToStore(string maxSamples, string waitTimeout, string replacePrevious, string useWaitOnCapture) =>
            this.Run($"DataCaptureToStore MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ReplacePrevious={replacePrevious}, UseWaitOnCapture={useWaitOnCapture}");

        /// <summary>
        /// Adds Tag as the fifth pair. PullAllCaptureDataToStore puts DataSetName in the same
        /// position, so the two are not interchangeable by position.
        /// </summary>
        public string DataCaptureToStore(string maxSamples, string waitTimeout, string replacePrevious, string useWaitOnCapture, string tag) =>
            this.Run($"DataCaptureToStore MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ReplacePrevious={replacePrevious}, UseWaitOnCapture={useWaitOnCapture}, Tag={tag}");

        /// <summary>
        /// StorePath is appended after Tag. The path text is not validated.
        /// </summary>
        public string DataCaptureToStore(string maxSamples, string waitTimeout, string replacePrevious, string useWaitOnCapture, string tag, string storePath) =>
            this.Run($"DataCaptureToStore MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ReplacePrevious={replacePrevious}, UseWaitOnCapture={useWaitOnCapture}, Tag={tag}, StorePath={storePath}");

        /// <summary>
        /// MergeMode is last. ImportSampleData uses the same key, so one mode string fits both.
        /// </summary>
        public string DataCaptureToStore(string maxSamples, string waitTimeout, string replacePrevious, string useWaitOnCapture, string tag, string storePath, string mergeMode) =>
            this.Run($"DataCaptureToStore MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ReplacePrevious={replacePrevious}, UseWaitOnCapture={useWaitOnCapture}, Tag={tag}, StorePath={storePath}, MergeMode={mergeMode}");

        /// <summary>
        /// The bare form sends no SubsystemName. Which subsystem that targets is decided by the
        /// receiver.
        /// </summary>
        public string DeleteSubsystem() =>
            this.Run("DeleteSubsystem ");

        public string DeleteSubsystem(string subsystemName) =>
            this.Run($"DeleteSubsystem SubsystemName={subsystemName}");

        /// <summary>
        /// EnableCustomSpur chain with keys SettingsId, SpurName, IsEnabled, AnalysisName. It
        /// shares its first two keys and the last one with AddCustomSpur.
        /// </summary>
        public string EnableCustomSpur(string settingsId) =>
            this.Run($"EnableCustomSpur SettingsId={settingsId}");

        public string EnableCustomSpur(string settingsId, string spurName) =>
            this.Run($"EnableCustomSpur SettingsId={settingsId}, SpurName={spurName}");

        /// <summary>
        /// IsEnabled is text, so "false" and "False" are sent differently. Matching is up to the
        /// receiver.
        /// </summary>
        public string EnableCustomSpur(string settingsId, string spurName, string isEnabled) =>
            this.Run($"EnableCustomSpur SettingsId={settingsId}, SpurName={spurName}, IsEnabled={isEnabled}");

        /// <summary>
        /// Adds AnalysisName last, in the same final position it has in AddCustomSpur and
        /// RemoveCustomSpur.
        /// </summary>
        public string EnableCustomSpur(string settingsId, string spurName, string isEnabled, string analysisName) =>
            this.Run($"EnableCustomSpur SettingsId={settingsId}, SpurName={spurName}, IsEnabled={isEnabled}, AnalysisName={analysisName}");

        /// <summary>
        /// Replacement named by the Obsolete attribute on ApplyWizardSettings. It sends WizardId,
        /// then optionally ActionId and PreserveDisplayMode.
        /// </summary>
        public string ExecuteWizardAction(string wizardId) =>
            this.Run($"ExecuteWizardAction WizardId={wizardId}");

        public string ExecuteWizardAction(string wizardId, string actionId) =>
            this.Run($"ExecuteWizardAction WizardId={wizardId}, ActionId={actionId}");

        /// <summary>
        /// Longest form. It appends PreserveDisplayMode as text after ActionId.
        /// </summary>
        public string ExecuteWizardAction(string wizardId, string actionId, string preserveDisplayMode) =>
            this.Run($"ExecuteWizardAction WizardId={wizardId}, ActionId={actionId}, PreserveDisplayMode={preserveDisplayMode}");

        /// <summary>
        /// The bare form sends no RegisterMapName.
        /// </summary>
        public string ExportRegisters() =>
            this.Run("ExportRegisters ");

        public string ExportRegisters(string registerMapName) =>
            this.Run($"ExportRegisters RegisterMapName={registerMapName}");

        /// <summary>
        /// CsvPath is the same key ImportRegisters sends, so one path string fits both directions.
        /// </summary>
        public string ExportRegisters(string registerMapName, string csvPath) =>
            this.Run($"ExportRegisters RegisterMapName={registerMapName}, CsvPath={csvPath}");

        /// <summary>
        /// Four values are required: ExportPath, FileFormat, DataSetName and SeriesTypeId. A fifth
        /// overload appends ExportMode.
        /// </summary>
        public string ExportStoreDataToFile(string exportPath, string fileFormat, string dataSetName, string seriesTypeId) =>
            this.Run($"ExportStoreDataToFile ExportPath={exportPath}, FileFormat={fileFormat}, DataSetName={dataSetName}, SeriesTypeId={seriesTypeId}");

        public string ExportStoreDataToFile(string exportPath, string fileFormat, string dataSetName, string seriesTypeId, string exportMode) =>
            this.Run($"ExportStoreDataToFile ExportPath={exportPath}, FileFormat={fileFormat}, DataSetName={dataSetName}, SeriesTypeId={seriesTypeId}, ExportMode={exportMode}");

        /// <summary>
        /// Typed getters from here on come in pairs: one sends only ParameterId, the other appends
        /// PageIndex. The type word is carried in the command name, and the value comes back as
        /// Run's string, so callers convert it themselves.
        /// </summary>
        public string GetBigIntEnumParameter(string parameterId) =>
            this.Run($"GetBigIntEnumParameter ParameterId={parameterId}");

        /// <summary>
        /// PageIndex here is a string and gets no 'd prefix. GetBigIntEnumParameter("P", "2") sends
        /// "GetBigIntEnumParameter ParameterId=P, PageIndex=2".
        /// </summary>
        public string GetBigIntEnumParameter(string parameterId, string pageIndex) =>
            this.Run($"GetBigIntEnumParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetBigIntParameter(string parameterId) =>
            this.Run($"GetBigIntParameter ParameterId={parameterId}");

        public string GetBigIntParameter(string parameterId, string pageIndex) =>
            this.Run($"GetBigIntParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        /// <summary>
        /// Looks up a bitfield by name, with an optional PageIndex string. ReadBitfield further
        /// down builds the same keys under a different command name.
        /// </summary>
        public string GetBitfield(string bitfieldName) =>
            this.Run($"GetBitfield BitfieldName={bitfieldName}");

        public string GetBitfield(string bitfieldName, string pageIndex) =>
            this.Run($"GetBitfield BitfieldName={bitfieldName}, PageIndex={pageIndex}");

        /// <summary>
        /// Sends "GetBitfieldCount ". The count arrives as text in Run's result.
        /// </summary>
        public string GetBitfieldCount() =>
            this.Run("GetBitfieldCount ");

        /// <summary>
        /// Contains is required here, unlike GetBitfields, whose bare form sends no filter. Sort is
        /// an optional second text pair.
        /// </summary>
        public string GetBitfieldNames(string contains) =>
            this.Run($"GetBitfieldNames Contains={contains}");

        public string GetBitfieldNames(string contains, string sort) =>
            this.Run($"GetBitfieldNames Contains={contains}, Sort={sort}");

        /// <summary>
        /// Has a bare form and a Sort form. There is no Contains key, so filtering by name goes
        /// through GetBitfieldNames.
        /// </summary>
        public string GetBitfields() =>
            this.Run("GetBitfields ");

        public string GetBitfields(string sort) =>
            this.Run($"GetBitfields Sort={sort}");

        /// <summary>
        /// The bool getters send their value request in the same ParameterId and PageIndex shape.
        /// The returned text is not turned into a bool here.
        /// </summary>
        public string GetBoolEnumParameter(string parameterId) =>
            this.Run($"GetBoolEnumParameter ParameterId={parameterId}");

        public string GetBoolEnumParameter(string parameterId, string pageIndex) =>
            this.Run($"GetBoolEnumParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetBoolParameter(string parameterId) =>
            this.Run($"GetBoolParameter ParameterId={parameterId}");

        public string GetBoolParameter(string parameterId, string pageIndex) =>
            this.Run($"GetBoolParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetByteEnumParameter(string parameterId) =>
            this.Run($"GetByteEnumParameter ParameterId={parameterId}");

        public string GetByteEnumParameter(string parameterId, string pageIndex) =>
            this.Run($"GetByteEnumParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetByteParameter(string parameterId) =>
            this.Run($"GetByteParameter ParameterId={parameterId}");

        public string GetByteParameter(string parameterId, string pageIndex) =>
            this.Run($"GetByteParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        /// <summary>
        /// Chain with keys SourcePath, then SeriesTypeId. The bare form sends neither, leaving the
        /// choice to the receiver.
        /// </summary>
        public string GetDataSeries() =>
            this.Run("GetDataSeries ");

        public string GetDataSeries(string sourcePath) =>
            this.Run($"GetDataSeries SourcePath={sourcePath}");

        /// <summary>
        /// SeriesTypeId is the key also sent by ExportStoreDataToFile and ImportStoreDataFromFile.
        /// </summary>
        public string GetDataSeries(string sourcePath, string seriesTypeId) =>
            this.Run($"GetDataSeries SourcePath={sourcePath}, SeriesTypeId={seriesTypeId}");

        public string GetDecimalEnumParameter(string parameterId) =>
            this.Run($"GetDecimalEnumParameter ParameterId={parameterId}");

        public string GetDecimalEnumParameter(string parameterId, string pageIndex) =>
            this.Run($"GetDecimalEnumParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetDecimalParameter(string parameterId) =>
            this.Run($"GetDecimalParameter ParameterId={parameterId}");

        public string GetDecimalParameter(string parameterId, string pageIndex) =>
            this.Run($"GetDecimalParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        /// <summary>
        /// Range getters use the same two-key shape as the plain getters, and only the command name
        /// changes. Calling the wrong type word therefore reaches the receiver as a different
        /// command, not as a compile error.
        /// </summary>
        public string GetDecimalRangeParameter(string parameterId) =>
            this.Run($"GetDecimalRangeParameter ParameterId={parameterId}");

        public string GetDecimalRangeParameter(string parameterId, string pageIndex) =>
            this.Run($"GetDecimalRangeParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetDoubleEnumParameter(string parameterId) =>
            this.Run($"GetDoubleEnumParameter ParameterId={parameterId}");

        public string GetDoubleEnumParameter(string parameterId, string pageIndex) =>
            this.Run($"GetDoubleEnumParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetDoubleParameter(string parameterId) =>
            this.Run($"GetDoubleParameter ParameterId={parameterId}");

        public string GetDoubleParameter(string parameterId, string pageIndex) =>
            this.Run($"GetDoubleParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetDoubleRangeParameter(string parameterId) =>
            this.Run($"GetDoubleRangeParameter ParameterId={parameterId}");

        public string GetDoubleRangeParameter(string parameterId, string pageIndex) =>
            this.Run($"GetDoubleRangeParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        /// <summary>
        /// Untyped enum getter alongside the typed enum getters. It uses the same ParameterId and
        /// PageIndex keys.
        /// </summary>
        public string GetEnumParameter(string parameterId) =>
            this.Run($"GetEnumParameter ParameterId={parameterId}");

        public string GetEnumParameter(string parameterId, string pageIndex) =>
            this.Run($"GetEnumParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetFloatEnumParameter(string parameterId) =>
            this.Run($"GetFloatEnumParameter ParameterId={parameterId}");

        public string GetFloatEnumParameter(string parameterId, string pageIndex) =>
            this.Run($"GetFloatEnumParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetFloatParameter(string parameterId) =>
            this.Run($"GetFloatParameter ParameterId={parameterId}");

        public string GetFloatParameter(string parameterId, string pageIndex) =>
            this.Run($"GetFloatParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetFloatRangeParameter(string parameterId) =>
            this.Run($"GetFloatRangeParameter ParameterId={parameterId}");

        public string GetFloatRangeParameter(string parameterId, string pageIndex) =>
            this.Run($"GetFloatRangeParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        /// <summary>
        /// Both PortName and PinName are required, and there is no PageIndex overload. ReadGpio
        /// builds the same two keys under another name.
        /// </summary>
        public string GetGpio(string portName, string pinName) =>
            this.Run($"GetGpio PortName={portName}, PinName={pinName}");

        /// <summary>
        /// Same keys as GetGpio, under the direction command name.
        /// </summary>
        public string GetGpioDirection(string portName, string pinName) =>
            this.Run($"GetGpioDirection PortName={portName}, PinName={pinName}");

        public string GetIntegerRangeParameter(string parameterId) =>
            this.Run($"GetIntegerRangeParameter ParameterId={parameterId}");

        public string GetIntegerRangeParameter(string parameterId, string pageIndex) =>
            this.Run($"GetIntegerRangeParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetIntEnumParameter(string parameterId) =>
            this.Run($"GetIntEnumParameter ParameterId={parameterId}");

        public string GetIntEnumParameter(string parameterId, string pageIndex) =>
            this.Run($"GetIntEnumParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetIntParameter(string parameterId) =>
            this.Run($"GetIntParameter ParameterId={parameterId}");

        public string GetIntParameter(string parameterId, string pageIndex) =>
            this.Run($"GetIntParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        /// <summary>
        /// Obsolete, with a warning that names GetParameterState. It still sends a GetParameter
        /// request.
        /// </summary>
        [Obsolete("Use \"GetParameterState\" instead.")]
        public string GetParameter(string parameterId) =>
            this.Run($"GetParameter ParameterId={parameterId}");

        /// <summary>
        /// Sends a ParameterId pair only. Unlike the typed getters, it has no PageIndex overload.
        /// </summary>
        public string GetParameterState(string parameterId) =>
            this.Run($"GetParameterState ParameterId={parameterId}");

        /// <summary>
        /// The int address is written after a literal 'd. GetRegister(16) sends "GetRegister
        /// Address='d16", and -1 gives "Address='d-1", with the minus sign taken from the current
        /// culture's number format.
        /// </summary>
        public string GetRegister(int address) =>
            this.Run($"GetRegister Address='d{address}");

        /// <summary>
        /// Int address with a string page. Only the address gets the 'd prefix, so GetRegister(16,
        /// "2") sends "Address='d16, PageIndex=2".
        /// </summary>
        public string GetRegister(int address, string pageIndex) =>
            this.Run($"GetRegister Address='d{address}, PageIndex={pageIndex}");

        /// <summary>
        /// The string overload adds no prefix. GetRegister("16") sends "Address=16", which differs
        /// in text from GetRegister(16), so any notation the receiver needs must be in the string
        /// itself.
        /// </summary>
        public string GetRegister(string address) =>
            this.Run($"GetRegister Address={address}");

        public string GetRegister(string address, string pageIndex) =>
            this.Run($"GetRegister Address={address}, PageIndex={pageIndex}");

        /// <summary>
        /// Contains is required, and Sort is optional. This mirrors the GetBitfieldNames pair.
        /// </summary>
        public string GetRegisterAddresses(string contains) =>
            this.Run($"GetRegisterAddresses Contains={contains}");

        public string GetRegisterAddresses(string contains, string sort) =>
            this.Run($"GetRegisterAddresses Contains={contains}, Sort={sort}");

        /// <summary>
        /// Sends "GetRegisterCount ". The number comes back as text.
        /// </summary>
        public string GetRegisterCount() =>
            this.Run("GetRegisterCount ");

        /// <summary>
        /// Has bare and Sort forms, matching GetBitfields.
        /// </summary>
        public string GetRegisters() =>
            this.Run("GetRegisters ");

        public string GetRegisters(string sort) =>
            this.Run($"GetRegisters Sort={sort}");

        /// <summary>
        /// These argument-free builders each send just their name and a space. Their results are
        /// plain strings from Run.
        /// </summary>
        public string GetSeriesTypeIds() =>
            this.Run("GetSeriesTypeIds ");

        public string GetSourcePaths() =>
            this.Run("GetSourcePaths ");

        public string GetStartupPath() =>
            this.Run("GetStartupPath ");

        public string GetStringEnumParameter(string parameterId) =>
            this.Run($"GetStringEnumParameter ParameterId={parameterId}");

        public string GetStringEnumParameter(string parameterId, string pageIndex) =>
            this.Run($"GetStringEnumParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetStringParameter(string parameterId) =>
            this.Run($"GetStringParameter ParameterId={parameterId}");

        public string GetStringParameter(string parameterId, string pageIndex) =>
            this.Run($"GetStringParameter ParameterId={parameterId}, PageIndex={pageIndex}");

        public string GetUIContext() =>
            this.Run("GetUIContext ");

        /// <summary>
        /// Wizard lookups take the WizardId string as sent. GetWizardParameter adds ParameterId,
        /// the same key used by SetWizardParameter.
        /// </summary>
        public string GetWizard(string wizardId) =>
            this.Run($"GetWizard WizardId={wizardId}");

        public string GetWizardParameter(string wizardId, string parameterId) =>
            this.Run($"GetWizardParameter WizardId={wizardId}, ParameterId={parameterId}");

        public string GetWizardState(string wizardId) =>
            this.Run($"GetWizardState WizardId={wizardId}");

        /// <summary>
        /// The bare form sends no CsvPath. The next overload sends the path verbatim.
        /// </summary>
        public string ImportRegisters() =>
            this.Run("ImportRegisters ");

        public string ImportRegisters(string csvPath) =>
            this.Run($"ImportRegisters CsvPath={csvPath}");

        /// <summary>
        /// ImportSampleData chain in the order ImportPath, FileFormat, DataSetName, FileFilter,
        /// MergeMode. The bare form sends only the name and a space.
        /// </summary>
        public string ImportSampleData() =>
            this.Run("ImportSampleData ");

        public string ImportSampleData(string importPath) =>
            this.Run($"ImportSampleData ImportPath={importPath}");

        public string ImportSampleData(string importPath, string fileFormat) =>
            this.Run($"ImportSampleData ImportPath={importPath}, FileFormat={fileFormat}");

        public string ImportSampleData(string importPath, string fileFormat, string dataSetName) =>
            this.Run($"ImportSampleData ImportPath={importPath}, FileFormat={fileFormat}, DataSetName={dataSetName}");

        /// <summary>
        /// FileFilter comes after DataSetName. The filter text is inserted unchanged, including any
        /// wildcard characters.
        /// </summary>
        public string ImportSampleData(string importPath, string fileFormat, string dataSetName, string fileFilter) =>
            this.Run($"ImportSampleData ImportPath={importPath}, FileFormat={fileFormat}, DataSetName={dataSetName}, FileFilter={fileFilter}");

        public string ImportSampleData(string importPath, string fileFormat, string dataSetName, string fileFilter, string mergeMode) =>
            this.Run($"ImportSampleData ImportPath={importPath}, FileFormat={fileFormat}, DataSetName={dataSetName}, FileFilter={fileFilter}, MergeMode={mergeMode}");

        /// <summary>
        /// Takes exactly five values: ImportPath, FileFormat, DataSetName, SeriesTypeId,
        /// FileFilter. SeriesTypeId sits before FileFilter here, a position ImportSampleData does
        /// not have.
        /// </summary>
        public string ImportStoreDataFromFile(string importPath, string fileFormat, string dataSetName, string seriesTypeId, string fileFilter) =>
            this.Run($"ImportStoreDataFromFile ImportPath={importPath}, FileFormat={fileFormat}, DataSetName={dataSetName}, SeriesTypeId={seriesTypeId}, FileFilter={fileFilter}");

        /// <summary>
        /// Most List builders send only their name and a space. Each returns Run's string
        /// untouched, so splitting it into items is left to the caller.
        /// </summary>
        public string ListAddedHardwarePlugins() =>
            this.Run("ListAddedHardwarePlugins ");

        public string ListAddedVirtualPlugins() =>
            this.Run("ListAddedVirtualPlugins ");

        public string ListAvailableContexts() =>
            this.Run("ListAvailableContexts ");

        public string ListDataSets() =>
            this.Run("ListDataSets ");

        public string ListDeviceSequences() =>
            this.Run("ListDeviceSequences ");

        public string ListGeneratedVectors() =>
            this.Run("ListGeneratedVectors ");

        public string ListHardwareIds() =>
            this.Run("ListHardwareIds ");

        public string ListHardwarePlugins() =>
            this.Run("ListHardwarePlugins ");

        public string ListSupportedScripts() =>
            this.Run("ListSupportedScripts ");

        /// <summary>
        /// Adds ScriptLanguage as text. OpenScript uses the same key in its third position.
        /// </summary>
        public string ListSupportedScripts(string scriptLanguage) =>
            this.Run($"ListSupportedScripts ScriptLanguage={scriptLanguage}");

        public string ListVectorExtensionIds() =>
            this.Run("ListVectorExtensionIds ");

        public string ListVirtualPlugins() =>
            this.Run("ListVirtualPlugins ");

        /// <summary>
        /// WizardId is required. The second overload adds AvailableOnly as a text flag.
        /// </summary>
        public string ListWizardActions(string wizardId) =>
            this.Run($"ListWizardActions WizardId={wizardId}");

        public string ListWizardActions(string wizardId, string availableOnly) =>
            this.Run($"ListWizardActions WizardId={wizardId}, AvailableOnly={availableOnly}");

        /// <summary>
        /// ListWizardParameters chain of WizardId, IncludeAll, IncludeReadOnly, IncludeHidden,
        /// IncludeDisabled. Each flag can be sent only after all the earlier ones.
        /// </summary>
        public string ListWizardParameters(string wizardId) =>
            this.Run($"ListWizardParameters WizardId={wizardId}");

        public string ListWizardParameters(string wizardId, string includeAll) =>
            this.Run($"ListWizardParameters WizardId={wizardId}, IncludeAll={includeAll}");

        public string ListWizardParameters(string wizardId, string includeAll, string includeReadOnly) =>
            this.Run($"ListWizardParameters WizardId={wizardId}, IncludeAll={includeAll}, IncludeReadOnly={includeReadOnly}");

        public string ListWizardParameters(string wizardId, string includeAll, string includeReadOnly, string includeHidden) =>
            this.Run($"ListWizardParameters WizardId={wizardId}, IncludeAll={includeAll}, IncludeReadOnly={includeReadOnly}, IncludeHidden={includeHidden}");

        /// <summary>
        /// Longest form with four text flags. For example W, a, b, c, d sends "ListWizardParameters
        /// WizardId=W, IncludeAll=a, IncludeReadOnly=b, IncludeHidden=c, IncludeDisabled=d".
        /// </summary>
        public string ListWizardParameters(string wizardId, string includeAll, string includeReadOnly, string includeHidden, string includeDisabled) =>
            this.Run($"ListWizardParameters WizardId={wizardId}, IncludeAll={includeAll}, IncludeReadOnly={includeReadOnly}, IncludeHidden={includeHidden}, IncludeDisabled={includeDisabled}");

        public string ListWizards() =>
            this.Run("ListWizards ");

        /// <summary>
        /// The bare form sends no Path. NavigateToRelativePath below always needs one.
        /// </summary>
        public string NavigateToPath() =>
            this.Run("NavigateToPath ");

        public string NavigateToPath(string path) =>
            this.Run($"NavigateToPath Path={path}");

        /// <summary>
        /// Uses the same Path key as NavigateToPath but a different command. The path text is not
        /// combined with anything here.
        /// </summary>
        public string NavigateToRelativePath(string path) =>
            this.Run($"NavigateToRelativePath Path={path}");

        public string OpenPluginManager(string pluginSearchId) =>
            this.Run($"OpenPluginManager PluginSearchId={pluginSearchId}");

        /// <summary>
        /// OpenScript chain of FilePath, ScriptTypeId, ScriptLanguage, Encoding, AsNew. The bare
        /// form sends only the name and a space.
        /// </summary>
        public string OpenScript() =>
            this.Run("OpenScript ");

        public string OpenScript(string filePath) =>
            this.Run($"OpenScript FilePath={filePath}");

        public string OpenScript(string filePath, string scriptTypeId) =>
            this.Run($"OpenScript FilePath={filePath}, ScriptTypeId={scriptTypeId}");

        public string OpenScript(string filePath, string scriptTypeId, string scriptLanguage) =>
            this.Run($"OpenScript FilePath={filePath}, ScriptTypeId={scriptTypeId}, ScriptLanguage={scriptLanguage}");

        /// <summary>
        /// Encoding is passed as a string name, not a System.Text.Encoding, so no lookup or
        /// validation happens here.
        /// </summary>
        public string OpenScript(string filePath, string scriptTypeId, string scriptLanguage, string encoding) =>
            this.Run($"OpenScript FilePath={filePath}, ScriptTypeId={scriptTypeId}, ScriptLanguage={scriptLanguage}, Encoding={encoding}");

        public string OpenScript(string filePath, string scriptTypeId, string scriptLanguage, string encoding, string asNew) =>
            this.Run($"OpenScript FilePath={filePath}, ScriptTypeId={scriptTypeId}, ScriptLanguage={scriptLanguage}, Encoding={encoding}, AsNew={asNew}");

        /// <summary>
        /// Sends one FilePath pair. SaveSessionAs uses the same key for writing.
        /// </summary>
        public string OpenSession(string filePath) =>
            this.Run($"OpenSession FilePath={filePath}");

        /// <summary>
        /// Chain ordered ExportPath, MaxSamples, FileFormat, WaitTimeout, Tag, ExportMode. The
        /// positions differ from DataCaptureToFile, which starts with MaxSamples and WaitTimeout.
        /// </summary>
        public string PullAllCaptureDataToFile() =>
            this.Run("PullAllCaptureDataToFile ");

        public string PullAllCaptureDataToFile(string exportPath) =>
            this.Run($"PullAllCaptureDataToFile ExportPath={exportPath}");

        public string PullAllCaptureDataToFile(string exportPath, string maxSamples) =>
            this.Run($"PullAllCaptureDataToFile ExportPath={exportPath}, MaxSamples={maxSamples}");

        public string PullAllCaptureDataToFile(string exportPath, string maxSamples, string fileFormat) =>
            this.Run($"PullAllCaptureDataToFile ExportPath={exportPath}, MaxSamples={maxSamples}, FileFormat={fileFormat}");

        /// <summary>
        /// WaitTimeout comes fourth here, after FileFormat. A caller copying arguments from
        /// DataCaptureToFile has to reorder them.
        /// </summary>
        public string PullAllCaptureDataToFile(string exportPath, string maxSamples, string fileFormat, string waitTimeout) =>
            this.Run($"PullAllCaptureDataToFile ExportPath={exportPath}, MaxSamples={maxSamples}, FileFormat={fileFormat}, WaitTimeout={waitTimeout}");

        public string PullAllCaptureDataToFile(string exportPath, string maxSamples, string fileFormat, string waitTimeout, string tag) =>
            this.Run($"PullAllCaptureDataToFile ExportPath={exportPath}, MaxSamples={maxSamples}, FileFormat={fileFormat}, WaitTimeout={waitTimeout}, Tag={tag}");

        public string PullAllCaptureDataToFile(string exportPath, string maxSamples, string fileFormat, string waitTimeout, string tag, string exportMode) =>
            this.Run($"PullAllCaptureDataToFile ExportPath={exportPath}, MaxSamples={maxSamples}, FileFormat={fileFormat}, WaitTimeout={waitTimeout}, Tag={tag}, ExportMode={exportMode}");

        /// <summary>
        /// Same four required pairs as DataCaptureToStore. The fifth is DataSetName instead of Tag.
        /// </summary>
        public string PullAllCaptureDataToStore(string maxSamples, string waitTimeout, string replacePrevious, string useWaitOnCapture) =>
            this.Run($"PullAllCaptureDataToStore MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ReplacePrevious={replacePrevious}, UseWaitOnCapture={useWaitOnCapture}");

        public string PullAllCaptureDataToStore(string maxSamples, string waitTimeout, string replacePrevious, string useWaitOnCapture, string dataSetName) =>
            this.Run($"PullAllCaptureDataToStore MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ReplacePrevious={replacePrevious}, UseWaitOnCapture={useWaitOnCapture}, DataSetName={dataSetName}");

        public string PullAllCaptureDataToStore(string maxSamples, string waitTimeout, string replacePrevious, string useWaitOnCapture, string dataSetName, string storePath) =>
            this.Run($"PullAllCaptureDataToStore MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ReplacePrevious={replacePrevious}, UseWaitOnCapture={useWaitOnCapture}, DataSetName={dataSetName}, StorePath={storePath}");

        /// <summary>
        /// Longest form, ending StorePath then MergeMode, seven pairs in total.
        /// </summary>
        public string PullAllCaptureDataToStore(string maxSamples, string waitTimeout, string replacePrevious, string useWaitOnCapture, string dataSetName, string storePath, string mergeMode) =>
            this.Run($"PullAllCaptureDataToStore MaxSamples={maxSamples}, WaitTimeout={waitTimeout}, ReplacePrevious={replacePrevious}, UseWaitOnCapture={useWaitOnCapture}, DataSetName={dataSetName}, StorePath={storePath}, MergeMode={mergeMode}");

        /// <summary>
        /// PullCaptureDataToFile chain that begins with ChannelId and then follows
        /// PullAllCaptureDataToFile's key order shifted by one place.
        /// </summary>
        public string PullCaptureDataToFile() =>
            this.Run("PullCaptureDataToFile ");

        public string PullCaptureDataToFile(string channelId) =>
            this.Run($"PullCaptureDataToFile ChannelId={channelId}");

        public string PullCaptureDataToFile(string channelId, string exportPath) =>
            this.Run($"PullCaptureDataToFile ChannelId={channelId}, ExportPath={exportPath}");

        public string PullCaptureDataToFile(string channelId, string exportPath, string maxSamples) =>
            this.Run($"PullCaptureDataToFile ChannelId={channelId}, ExportPath={exportPath}, MaxSamples={maxSamples}");

        public string PullCaptureDataToFile(string channelId, string exportPath, string maxSamples, string fileFormat) =>
            this.Run($"PullCaptureDataToFile ChannelId={channelId}, ExportPath={exportPath}, MaxSamples={maxSamples}, FileFormat={fileFormat}");

        public string PullCaptureDataToFile(string channelId, string exportPath, string maxSamples, string fileFormat, string waitTimeout) =>
            this.Run($"PullCaptureDataToFile ChannelId={channelId}, ExportPath={exportPath}, MaxSamples={maxSamples}, FileFormat={fileFormat}, WaitTimeout={waitTimeout}");

        public string PullCaptureDataToFile(string channelId, string exportPath, string maxSamples, string fileFormat, string waitTimeout, string tag) =>
            this.Run($"PullCaptureDataToFile ChannelId={channelId}, ExportPath={exportPath}, MaxSamples={maxSamples}, FileFormat={fileFormat}, WaitTimeout={waitTimeout}, Tag={tag}");

        /// <summary>
        /// Longest form, with seven pairs ending in ExportMode. ChannelId text is sent as given.
        /// </summary>
        public string PullCaptureDataToFile(string channelId, string exportPath, string maxSamples, string fileFormat, string waitTimeout, string tag, string exportMode) =>
            this.Run($"PullCaptureDataToFile ChannelId={channelId}, ExportPath={exportPath}, MaxSamples={maxSamples}, FileFormat={fileFormat}, WaitTimeout={waitTimeout}, Tag={tag}, ExportMode={exportMode}");

        /// <summary>
        /// Int address gets the 'd prefix, string address does not, as in GetRegister. There is no
        /// PageIndex overload.
        /// </summary>
        public string RawReadRegister(int address) =>
            this.Run($"RawReadRegister Address='d{address}");

        public string RawReadRegister(string address) =>
            this.Run($"RawReadRegister Address={address}");

        /// <summary>
        /// Address and data are each independently int or string, giving four overloads.
        /// RawWriteRegister(16, 255) sends "RawWriteRegister Address='d16, Data='d255".
        /// </summary>
        public string RawWriteRegister(int address, int data) =>
            this.Run($"RawWriteRegister Address='d{address}, Data='d{data}");

        /// <summary>
        /// A null data argument cannot bind to int, so RawWriteRegister(16, null) resolves to this
        /// overload and sends "Data=" with empty text.
        /// </summary>
        public string RawWriteRegister(int address, string data) =>
            this.Run($"RawWriteRegister Address='d{address}, Data={data}");

        /// <summary>
        /// String address with int data: RawWriteRegister("16", 3) sends "Address=16, Data='d3",
        /// with the prefix on the data only.
        /// </summary>
        public string RawWriteRegister(string address, int data) =>
            this.Run($"RawWriteRegister Address={address}, Data='d{data}");

        public string RawWriteRegister(string address, string data) =>
            this.Run($"RawWriteRegister Address={address}, Data={data}");

        /// <summary>
        /// Same keys as GetBitfield under a different command name, with an optional PageIndex
        /// string.
        /// </summary>
        public string ReadBitfield(string bitfieldName) =>
            this.Run($"ReadBitfield BitfieldName={bitfieldName}");

        public string ReadBitfield(string bitfieldName, string pageIndex) =>
            this.Run($"ReadBitfield BitfieldName={bitfieldName}, PageIndex={pageIndex}");

        /// <summary>
        /// Same PortName and PinName keys as GetGpio.
        /// </summary>
        public string ReadGpio(string portName, string pinName) =>
            this.Run($"ReadGpio PortName={portName}, PinName={pinName}");

        /// <summary>
        /// Int and string address forms with no PageIndex overload, unlike GetRegister.
        /// </summary>
        public string ReadRegister(int address) =>
            this.Run($"ReadRegister Address='d{address}");

        public string ReadRegister(string address) =>
            this.Run($"ReadRegister Address={address}");

        /// <summary>
        /// Sends "RefreshControllers ". No local state is refreshed by this class.
        /// </summary>
        public string RefreshControllers() =>
            this.Run("RefreshControllers ");

        /// <summary>
        /// Takes an EvalBoard and an optional RemoveAll flag, matching AddHardwarePlugin's
        /// EvalBoard and AddAll shape.
        /// </summary>
        public string RemoveAddedHardwarePlugin(string evalBoard) =>
            this.Run($"RemoveAddedHardwarePlugin EvalBoard={evalBoard}");

        public string RemoveAddedHardwarePlugin(string evalBoard, string removeAll) =>
            this.Run($"RemoveAddedHardwarePlugin EvalBoard={evalBoard}, RemoveAll={removeAll}");

        /// <summary>
        /// Virtual-plugin counterpart with the same two keys.
        /// </summary>
        public string RemoveAddedVirtualPlugin(string evalBoard) =>
            this.Run($"RemoveAddedVirtualPlugin EvalBoard={evalBoard}");

        public string RemoveAddedVirtualPlugin(string evalBoard, string removeAll) =>
            this.Run($"RemoveAddedVirtualPlugin EvalBoard={evalBoard}, RemoveAll={removeAll}");

        public string RemoveByHardwareId(string hardwareId) =>
            this.Run($"RemoveByHardwareId HardwareId={hardwareId}");

        /// <summary>
        /// RemoveCustomSpur chain of SettingsId, SpurName, AnalysisName. It skips the frequency and
        /// flag keys that AddCustomSpur carries.
        /// </summary>
        public string RemoveCustomSpur(string settingsId) =>
            this.Run($"RemoveCustomSpur SettingsId={settingsId}");

        public string RemoveCustomSpur(string settingsId, string spurName) =>
            this.Run($"RemoveCustomSpur SettingsId={settingsId}, SpurName={spurName}");

        public string RemoveCustomSpur(string settingsId, string spurName, string analysisName) =>
            this.Run($"RemoveCustomSpur SettingsId={settingsId}, SpurName={spurName}, AnalysisName={analysisName}");

        /// <summary>
        /// Sends one DataSetName pair, the same key used by SetActiveData, the analysis builders
        /// and the store builders.
        /// </summary>
        public string RemoveDataSet(string dataSetName) =>
            this.Run($"RemoveDataSet DataSetName={dataSetName}");

        public string RemoveVector(string vectorName) =>
            this.Run($"RemoveVector VectorName={vectorName}");

        /// <summary>
        /// RunScript chain: bare, then InProcess, then LibraryPaths. It sends no FilePath, so the
        /// script it runs is not named in this request.
        /// </summary>
        public string RunScript() =>
            this.Run("RunScript ");

        public string RunScript(string inProcess) =>
            this.Run($"RunScript InProcess={inProcess}");

        /// <summary>
        /// LibraryPaths is one string. Any separator between several paths is left to the caller
        /// and sent unchanged.
        /// </summary>
        public string RunScript(string inProcess, string libraryPaths) =>
            this.Run($"RunScript InProcess={inProcess}, LibraryPaths={libraryPaths}");

        /// <summary>
        /// Each image format has its own command. The file extension is neither added nor checked
        /// against the chosen format.
        /// </summary>
        public string SaveGraphAsBitmap(string filePath) =>
            this.Run($"SaveGraphAsBitmap FilePath={filePath}");

        public string SaveGraphAsJpeg(string filePath) =>
            this.Run($"SaveGraphAsJpeg FilePath={filePath}");

        public string SaveGraphAsPng(string filePath) =>
            this.Run($"SaveGraphAsPng FilePath={filePath}");

        /// <summary>
        /// The bare save sends no FilePath. SaveSessionAs sends one.
        /// </summary>
        public string SaveSession() =>
            this.Run("SaveSession ");

        public string SaveSessionAs(string filePath) =>
            this.Run($"SaveSessionAs FilePath={filePath}");

        /// <summary>
        /// Both SelectionGroup and ChipName are required. There is no shorter overload.
        /// </summary>
        public string SelectChip(string selectionGroup, string chipName) =>
            this.Run($"SelectChip SelectionGroup={selectionGroup}, ChipName={chipName}");

        /// <summary>
        /// SelectPage chain of PageGroupName, PageIndex, ForceSelect. PageIndex is text here,
        /// unlike some SetBitfield overloads that take an int.
        /// </summary>
        public string SelectPage() =>
            this.Run("SelectPage ");

        public string SelectPage(string pageGroupName) =>
            this.Run($"SelectPage PageGroupName={pageGroupName}");

        public string SelectPage(string pageGroupName, string pageIndex) =>
            this.Run($"SelectPage PageGroupName={pageGroupName}, PageIndex={pageIndex}");

        public string SelectPage(string pageGroupName, string pageIndex, string forceSelect) =>
            this.Run($"SelectPage PageGroupName={pageGroupName}, PageIndex={pageIndex}, ForceSelect={forceSelect}");

        /// <summary>
        /// The bare form sends no ScriptTypeId. The next overload adds it, using the key OpenScript
        /// also sends.
        /// </summary>
        public string SelectScriptRunner() =>
            this.Run("SelectScriptRunner ");

        public string SelectScriptRunner(string scriptTypeId) =>
            this.Run($"SelectScriptRunner ScriptTypeId={scriptTypeId}");

        public string SetActiveData(string dataSetName) =>
            this.Run($"SetActiveData DataSetName={dataSetName}");

        /// <summary>
        /// IsEnabled is required, and AnalysisId is an optional second pair. These are the same
        /// keys StartAnalysis and EnableCustomSpur use.
        /// </summary>
        public string SetAnalysisEnabled(string isEnabled) =>
            this.Run($"SetAnalysisEnabled IsEnabled={isEnabled}");

        public string SetAnalysisEnabled(string isEnabled, string analysisId) =>
            this.Run($"SetAnalysisEnabled IsEnabled={isEnabled}, AnalysisId={analysisId}");

        /// <summary>
        /// Enum setters take EnumValue as text, with an optional PageIndex text. No 'd prefix
        /// applies because neither value is an int.
        /// </summary>
        public string SetBigIntEnumParameter(string parameterId, string enumValue) =>
            this.Run($"SetBigIntEnumParameter ParameterId={parameterId}, EnumValue={enumValue}");

        public string SetBigIntEnumParameter(string parameterId, string enumValue, string pageIndex) =>
            this.Run($"SetBigIntEnumParameter ParameterId={parameterId}, EnumValue={enumValue}, PageIndex={pageIndex}");

        /// <summary>
        /// The int overload limits data to the Int32 range. A value such as 3000000000, above
        /// 2147483647, has to go through the string overload, which sends "Data=3000000000" with no
        /// prefix.
        /// </summary>
        public string SetBigIntParameter(string parameterId, int data) =>
            this.Run($"SetBigIntParameter ParameterId={parameterId}, Data='d{data}");

        public string SetBigIntParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetBigIntParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        /// <summary>
        /// String data is sent as typed. SetBigIntParameter("P", "5") sends "Data=5", while the int
        /// overload with 5 sends "Data='d5".
        /// </summary>
        public string SetBigIntParameter(string parameterId, string data) =>
            this.Run($"SetBigIntParameter ParameterId={parameterId}, Data={data}");

        public string SetBigIntParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetBigIntParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        /// <summary>
        /// SetBitfield offers every combination of int or string Data and int or string PageIndex,
        /// optionally followed by Validate. Only int values receive the 'd prefix.
        /// </summary>
        public string SetBitfield(string bitfieldName, int data) =>
            this.Run($"SetBitfield BitfieldName={bitfieldName}, Data='d{data}");

        /// <summary>
        /// With an int page, SetBitfield("B", 5, 2) sends "BitfieldName=B, Data='d5,
        /// PageIndex='d2". Passing "2" instead selects the next overload and sends "PageIndex=2".
        /// </summary>
        public string SetBitfield(string bitfieldName, int data, int pageIndex) =>
            this.Run($"SetBitfield BitfieldName={bitfieldName}, Data='d{data}, PageIndex='d{pageIndex}");

        public string SetBitfield(string bitfieldName, int data, string pageIndex) =>
            this.Run($"SetBitfield BitfieldName={bitfieldName}, Data='d{data}, PageIndex={pageIndex}");

        /// <summary>
        /// Validate is text appended last. It is available only together with a PageIndex, in
        /// either its int or string form.
        /// </summary>
        public string SetBitfield(string bitfieldName, int data, int pageIndex, string validate) =>
            this.Run($"SetBitfield BitfieldName={bitfieldName}, Data='d{data}, PageIndex='d{pageIndex}, Validate={validate}");

        public string SetBitfield(string bitfieldName, int data, string pageIndex, string validate) =>
            this.Run($"SetBitfield BitfieldName={bitfieldName}, Data='d{data}, PageIndex={pageIndex}, Validate={validate}");

        /// <summary>
        /// String data with no page. SetBitfield("B", "5") sends "Data=5" with no prefix.
        /// </summary>
        public string SetBitfield(string bitfieldName, string data) =>
            this.Run($"SetBitfield BitfieldName={bitfieldName}, Data={data}");

        /// <summary>
        /// String data with an int page. The prefix lands only on PageIndex, giving "Data=5,
        /// PageIndex='d2".
        /// </summary>
        public string SetBitfield(string bitfieldName, string data, int pageIndex) =>
            this.Run($"SetBitfield BitfieldName={bitfieldName}, Data={data}, PageIndex='d{pageIndex}");

        public string SetBitfield(string bitfieldName, string data, string pageIndex) =>
            this.Run($"SetBitfield BitfieldName={bitfieldName}, Data={data}, PageIndex={pageIndex}");

        public string SetBitfield(string bitfieldName, string data, int pageIndex, string validate) =>
            this.Run($"SetBitfield BitfieldName={bitfieldName}, Data={data}, PageIndex='d{pageIndex}, Validate={validate}");

        /// <summary>
        /// Longest all-string form with four pairs. Nothing is prefixed or reformatted.
        /// </summary>
        public string SetBitfield(string bitfieldName, string data, string pageIndex, string validate) =>
            this.Run($"SetBitfield BitfieldName={bitfieldName}, Data={data}, PageIndex={pageIndex}, Validate={validate}");

        public string SetBoolEnumParameter(string parameterId, string enumValue) =>
            this.Run($"SetBoolEnumParameter ParameterId={parameterId}, EnumValue={enumValue}");

        public string SetBoolEnumParameter(string parameterId, string enumValue, string pageIndex) =>
            this.Run($"SetBoolEnumParameter ParameterId={parameterId}, EnumValue={enumValue}, PageIndex={pageIndex}");

        /// <summary>
        /// Bool setters also accept an int. 1 goes out as "Data='d1", and any text given to the
        /// string overload is sent unchanged.
        /// </summary>
        public string SetBoolParameter(string parameterId, int data) =>
            this.Run($"SetBoolParameter ParameterId={parameterId}, Data='d{data}");

        public string SetBoolParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetBoolParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetBoolParameter(string parameterId, string data) =>
            this.Run($"SetBoolParameter ParameterId={parameterId}, Data={data}");

        public string SetBoolParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetBoolParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        public string SetByteEnumParameter(string parameterId, string enumValue) =>
            this.Run($"SetByteEnumParameter ParameterId={parameterId}, EnumValue={enumValue}");

        public string SetByteEnumParameter(string parameterId, string enumValue, string pageIndex) =>
            this.Run($"SetByteEnumParameter ParameterId={parameterId}, EnumValue={enumValue}, PageIndex={pageIndex}");

        /// <summary>
        /// The int data overload writes the full Int32 value after 'd. No byte-range check happens
        /// before sending, so 300 is sent as "Data='d300".
        /// </summary>
        public string SetByteParameter(string parameterId, int data) =>
            this.Run($"SetByteParameter ParameterId={parameterId}, Data='d{data}");

        public string SetByteParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetByteParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetByteParameter(string parameterId, string data) =>
            this.Run($"SetByteParameter ParameterId={parameterId}, Data={data}");

        public string SetByteParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetByteParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        public string SetDecimalEnumParameter(string parameterId, string enumValue) =>
            this.Run($"SetDecimalEnumParameter ParameterId={parameterId}, EnumValue={enumValue}");

        public string SetDecimalEnumParameter(string parameterId, string enumValue, string pageIndex) =>
            this.Run($"SetDecimalEnumParameter ParameterId={parameterId}, EnumValue={enumValue}, PageIndex={pageIndex}");

        /// <summary>
        /// The int overload can send only whole numbers. A fractional value such as 2.5 needs the
        /// string overload, which sends "Data=2.5" exactly as typed.
        /// </summary>
        public string SetDecimalParameter(string parameterId, int data) =>
            this.Run($"SetDecimalParameter ParameterId={parameterId}, Data='d{data}");

        public string SetDecimalParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetDecimalParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetDecimalParameter(string parameterId, string data) =>
            this.Run($"SetDecimalParameter ParameterId={parameterId}, Data={data}");

        public string SetDecimalParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetDecimalParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        public string SetDecimalRangeParameter(string parameterId, int data) =>
            this.Run($"SetDecimalRangeParameter ParameterId={parameterId}, Data='d{data}");

        public string SetDecimalRangeParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetDecimalRangeParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetDecimalRangeParameter(string parameterId, string data) =>
            this.Run($"SetDecimalRangeParameter ParameterId={parameterId}, Data={data}");

        public string SetDecimalRangeParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetDecimalRangeParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        public string SetDoubleEnumParameter(string parameterId, string enumValue) =>
            this.Run($"SetDoubleEnumParameter ParameterId={parameterId}, EnumValue={enumValue}");

        public string SetDoubleEnumParameter(string parameterId, string enumValue, string pageIndex) =>
            this.Run($"SetDoubleEnumParameter ParameterId={parameterId}, EnumValue={enumValue}, PageIndex={pageIndex}");

        /// <summary>
        /// As with the decimal setters, the int form covers whole numbers only. Fractional doubles
        /// go through the string overloads.
        /// </summary>
        public string SetDoubleParameter(string parameterId, int data) =>
            this.Run($"SetDoubleParameter ParameterId={parameterId}, Data='d{data}");

        public string SetDoubleParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetDoubleParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetDoubleParameter(string parameterId, string data) =>
            this.Run($"SetDoubleParameter ParameterId={parameterId}, Data={data}");

        public string SetDoubleParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetDoubleParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        public string SetDoubleRangeParameter(string parameterId, int data) =>
            this.Run($"SetDoubleRangeParameter ParameterId={parameterId}, Data='d{data}");

        public string SetDoubleRangeParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetDoubleRangeParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetDoubleRangeParameter(string parameterId, string data) =>
            this.Run($"SetDoubleRangeParameter ParameterId={parameterId}, Data={data}");

        public string SetDoubleRangeParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetDoubleRangeParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        public string SetEnumParameter(string parameterId, string enumValue) =>
            this.Run($"SetEnumParameter ParameterId={parameterId}, EnumValue={enumValue}");

        public string SetEnumParameter(string parameterId, string enumValue, string pageIndex) =>
            this.Run($"SetEnumParameter ParameterId={parameterId}, EnumValue={enumValue}, PageIndex={pageIndex}");

        public string SetFloatEnumParameter(string parameterId, string enumValue) =>
            this.Run($"SetFloatEnumParameter ParameterId={parameterId}, EnumValue={enumValue}");

        public string SetFloatEnumParameter(string parameterId, string enumValue, string pageIndex) =>
            this.Run($"SetFloatEnumParameter ParameterId={parameterId}, EnumValue={enumValue}, PageIndex={pageIndex}");

        /// <summary>
        /// Float setters follow the same int or string data split. Nothing converts a number to
        /// text with a particular culture here, because strings are passed as typed.
        /// </summary>
        public string SetFloatParameter(string parameterId, int data) =>
            this.Run($"SetFloatParameter ParameterId={parameterId}, Data='d{data}");

        public string SetFloatParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetFloatParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetFloatParameter(string parameterId, string data) =>
            this.Run($"SetFloatParameter ParameterId={parameterId}, Data={data}");

        public string SetFloatParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetFloatParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        public string SetFloatRangeParameter(string parameterId, int data) =>
            this.Run($"SetFloatRangeParameter ParameterId={parameterId}, Data='d{data}");

        public string SetFloatRangeParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetFloatRangeParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetFloatRangeParameter(string parameterId, string data) =>
            this.Run($"SetFloatRangeParameter ParameterId={parameterId}, Data={data}");

        public string SetFloatRangeParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetFloatRangeParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        /// <summary>
        /// All three values are text, with no int overload for the pin state.
        /// </summary>
        public string SetGpio(string portName, string pinName, string data) =>
            this.Run($"SetGpio PortName={portName}, PinName={pinName}, Data={data}");

        /// <summary>
        /// Same keys as SetGpio, including Data, under the direction command name.
        /// </summary>
        public string SetGpioDirection(string portName, string pinName, string data) =>
            this.Run($"SetGpioDirection PortName={portName}, PinName={pinName}, Data={data}");

        /// <summary>
        /// Integer range setter with the usual four overloads of int or string data and an optional
        /// string PageIndex.
        /// </summary>
        public string SetIntegerRangeParameter(string parameterId, int data) =>
            this.Run($"SetIntegerRangeParameter ParameterId={parameterId}, Data='d{data}");

        public string SetIntegerRangeParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetIntegerRangeParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetIntegerRangeParameter(string parameterId, string data) =>
            this.Run($"SetIntegerRangeParameter ParameterId={parameterId}, Data={data}");

        public string SetIntegerRangeParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetIntegerRangeParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        public string SetIntEnumParameter(string parameterId, string enumValue) =>
            this.Run($"SetIntEnumParameter ParameterId={parameterId}, EnumValue={enumValue}");

        public string SetIntEnumParameter(string parameterId, string enumValue, string pageIndex) =>
            this.Run($"SetIntEnumParameter ParameterId={parameterId}, EnumValue={enumValue}, PageIndex={pageIndex}");

        public string SetIntParameter(string parameterId, int data) =>
            this.Run($"SetIntParameter ParameterId={parameterId}, Data='d{data}");

        public string SetIntParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetIntParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetIntParameter(string parameterId, string data) =>
            this.Run($"SetIntParameter ParameterId={parameterId}, Data={data}");

        public string SetIntParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetIntParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        /// <summary>
        /// Both SetRegister overloads require data and pageIndex, and only the address may be an
        /// int. SetRegister(16, "1", "0") sends "Address='d16, Data=1, PageIndex=0".
        /// </summary>
        public string SetRegister(int address, string data, string pageIndex) =>
            this.Run($"SetRegister Address='d{address}, Data={data}, PageIndex={pageIndex}");

        public string SetRegister(string address, string data, string pageIndex) =>
            this.Run($"SetRegister Address={address}, Data={data}, PageIndex={pageIndex}");

        /// <summary>
        /// BitIndex and BitValue are strings, and only the int address gets the 'd prefix. The
        /// four-argument forms append PageIndex.
        /// </summary>
        public string SetRegisterBit(int address, string bitIndex, string bitValue) =>
            this.Run($"SetRegisterBit Address='d{address}, BitIndex={bitIndex}, BitValue={bitValue}");

        public string SetRegisterBit(int address, string bitIndex, string bitValue, string pageIndex) =>
            this.Run($"SetRegisterBit Address='d{address}, BitIndex={bitIndex}, BitValue={bitValue}, PageIndex={pageIndex}");

        public string SetRegisterBit(string address, string bitIndex, string bitValue) =>
            this.Run($"SetRegisterBit Address={address}, BitIndex={bitIndex}, BitValue={bitValue}");

        public string SetRegisterBit(string address, string bitIndex, string bitValue, string pageIndex) =>
            this.Run($"SetRegisterBit Address={address}, BitIndex={bitIndex}, BitValue={bitValue}, PageIndex={pageIndex}");

        public string SetStringEnumParameter(string parameterId, string enumValue) =>
            this.Run($"SetStringEnumParameter ParameterId={parameterId}, EnumValue={enumValue}");

        public string SetStringEnumParameter(string parameterId, string enumValue, string pageIndex) =>
            this.Run($"SetStringEnumParameter ParameterId={parameterId}, EnumValue={enumValue}, PageIndex={pageIndex}");

        /// <summary>
        /// Even for a string parameter the int overload adds the prefix. 42 is sent as "Data='d42",
        /// while the string overload would send "Data=42".
        /// </summary>
        public string SetStringParameter(string parameterId, int data) =>
            this.Run($"SetStringParameter ParameterId={parameterId}, Data='d{data}");

        public string SetStringParameter(string parameterId, int data, string pageIndex) =>
            this.Run($"SetStringParameter ParameterId={parameterId}, Data='d{data}, PageIndex={pageIndex}");

        public string SetStringParameter(string parameterId, string data) =>
            this.Run($"SetStringParameter ParameterId={parameterId}, Data={data}");

        public string SetStringParameter(string parameterId, string data, string pageIndex) =>
            this.Run($"SetStringParameter ParameterId={parameterId}, Data={data}, PageIndex={pageIndex}");

        /// <summary>
        /// Sends "SetToSoftwareDefaults ". No values are passed.
        /// </summary>
        public string SetToSoftwareDefaults() =>
            this.Run("SetToSoftwareDefaults ");

        /// <summary>
        /// Uses the key Value, not Data, for the new setting, after WizardId and ParameterId.
        /// </summary>
        public string SetWizardParameter(string wizardId, string parameterId, string value) =>
            this.Run($"SetWizardParameter WizardId={wizardId}, ParameterId={parameterId}, Value={value}");

        /// <summary>
        /// StartAnalysis chain of DataSetName, AnalysisId, Refresh, AnalysisNodeName. DataSetName
        /// is required in every form.
        /// </summary>
        public string StartAnalysis(string dataSetName) =>
            this.Run($"StartAnalysis DataSetName={dataSetName}");

        public string StartAnalysis(string dataSetName, string analysisId) =>
            this.Run($"StartAnalysis DataSetName={dataSetName}, AnalysisId={analysisId}");

        public string StartAnalysis(string dataSetName, string analysisId, string refresh) =>
            this.Run($"StartAnalysis DataSetName={dataSetName}, AnalysisId={analysisId}, Refresh={refresh}");

        public string StartAnalysis(string dataSetName, string analysisId, string refresh, string analysisNodeName) =>
            this.Run($"StartAnalysis DataSetName={dataSetName}, AnalysisId={analysisId}, Refresh={refresh}, AnalysisNodeName={analysisNodeName}");

        /// <summary>
        /// Takes DataSetName and an optional AnalysisId, matching the first two keys of
        /// StartAnalysis.
        /// </summary>
        public string StopAnalysis(string dataSetName) =>
            this.Run($"StopAnalysis DataSetName={dataSetName}");

        public string StopAnalysis(string dataSetName, string analysisId) =>
            this.Run($"StopAnalysis DataSetName={dataSetName}, AnalysisId={analysisId}");

        public string StopScript() =>
            this.Run("StopScript ");

        /// <summary>
        /// WaitOnAnalysis chain of DataSetName, AnalysisId, WaitTimeout, Blocking. The timeout is
        /// text with no 'd prefix, and how long the call waits depends on the receiver and on Run.
        /// </summary>
        public string WaitOnAnalysis(string dataSetName) =>
            this.Run($"WaitOnAnalysis DataSetName={dataSetName}");

        public string WaitOnAnalysis(string dataSetName, string analysisId) =>
            this.Run($"WaitOnAnalysis DataSetName={dataSetName}, AnalysisId={analysisId}");

        public string WaitOnAnalysis(string dataSetName, string analysisId, string waitTimeout) =>
            this.Run($"WaitOnAnalysis DataSetName={dataSetName}, AnalysisId={analysisId}, WaitTimeout={waitTimeout}");

        /// <summary>
        /// Blocking is the last text flag, the same key WaitOnRawCaptureToFile uses in its third
        /// position.
        /// </summary>
        public string WaitOnAnalysis(string dataSetName, string analysisId, string waitTimeout, string blocking) =>
            this.Run($"WaitOnAnalysis DataSetName={dataSetName}, AnalysisId={analysisId}, WaitTimeout={waitTimeout}, Blocking={blocking}");

        /// <summary>
        /// WaitOnRawCaptureToFile chain of WaitTimeout, Tag, Blocking, ExportPath. The bare form
        /// sends only the name and a space.
        /// </summary>
        public string WaitOnRawCaptureToFile() =>
            this.Run("WaitOnRawCaptureToFile ");

        public string WaitOnRawCaptureToFile(string waitTimeout) =>
            this.Run($"WaitOnRawCaptureToFile WaitTimeout={waitTimeout}");

        /// <summary>
        /// Tag comes second here. To wait on a specific tag the caller must also pass a timeout
        /// value.
        /// </summary>
        public string WaitOnRawCaptureToFile(string waitTimeout, string tag) =>
            this.Run($"WaitOnRawCaptureToFile WaitTimeout={waitTimeout}, Tag={tag}");

        public string WaitOnRawCaptureToFile(string waitTimeout, string tag, string blocking) =>
            this.Run($"WaitOnRawCaptureToFile WaitTimeout={waitTimeout}, Tag={tag}, Blocking={blocking}");

        /// <summary>
        /// ExportPath comes last here but first in AsyncRawCaptureToFile, so argument positions
        /// differ between the two builders.
        /// </summary>
        public string WaitOnRawCaptureToFile(string waitTimeout, string tag, string blocking, string exportPath) =>
            this.Run($"WaitOnRawCaptureToFile WaitTimeout={waitTimeout}, Tag={tag}, Blocking={blocking}, ExportPath={exportPath}");

        /// <summary>
        /// Takes only string data, with optional PageIndex and Validate. Unlike SetBitfield there
        /// are no int overloads, so no 'd prefix is ever added.
        /// </summary>
        public string WriteBitfield(string bitfieldName, string data) =>
            this.Run($"WriteBitfield BitfieldName={bitfieldName}, Data={data}");

        public string WriteBitfield(string bitfieldName, string data, string pageIndex) =>
            this.Run($"WriteBitfield BitfieldName={bitfieldName}, Data={data}, PageIndex={pageIndex}");

        public string WriteBitfield(string bitfieldName, string data, string pageIndex, string validate) =>
            this.Run($"WriteBitfield BitfieldName={bitfieldName}, Data={data}, PageIndex={pageIndex}, Validate={validate}");

        /// <summary>
        /// Same PortName, PinName and Data keys as SetGpio, under a different command name.
        /// </summary>
        public string WriteGpio(string portName, string pinName, string data) =>
            this.Run($"WriteGpio PortName={portName}, PinName={pinName}, Data={data}");

        public string WriteGpioDirection(string portName, string pinName, string data) =>
            this.Run($"WriteGpioDirection PortName={portName}, PinName={pinName}, Data={data}");

        /// <summary>
        /// Same four int or string address and data combinations as RawWriteRegister.
        /// WriteRegister(16, 255) sends "WriteRegister Address='d16, Data='d255".
        /// </summary>
        public string WriteRegister(int address, int data) =>
            this.Run($"WriteRegister Address='d{address}, Data='d{data}");

        public string WriteRegister(int address, string data) =>
            this.Run($"WriteRegister Address='d{address}, Data={data}");

        public string WriteRegister(string address, int data) =>
            this.Run($"WriteRegister Address={address}, Data='d{data}");

        public string WriteRegister(string address, string data) =>
            this.Run($"WriteRegister Address={address}, Data={data}");

        /// <summary>
        /// WriteRegisterMap chain of MapName, ForceWrite, ExcludedAddresses, PageGroupName,
        /// PageIndex, UserChangesOnly, Order. The bare form sends no map name.
        /// </summary>
        public string WriteRegisterMap() =>
            this.Run("WriteRegisterMap ");

        public string WriteRegisterMap(string mapName) =>
            this.Run($"WriteRegisterMap MapName={mapName}");

        public string WriteRegisterMap(string mapName, string forceWrite) =>
            this.Run($"WriteRegisterMap MapName={mapName}, ForceWrite={forceWrite}");

        /// <summary>
        /// ExcludedAddresses is a single string. Several addresses must be joined by the caller,
        /// and any commas among them are sent as literal text.
        /// </summary>
        public string WriteRegisterMap(string mapName, string forceWrite, string excludedAddresses) =>
            this.Run($"WriteRegisterMap MapName={mapName}, ForceWrite={forceWrite}, ExcludedAddresses={excludedAddresses}");

        public string WriteRegisterMap(string mapName, string forceWrite, string excludedAddresses, string pageGroupName) =>
            this.Run($"WriteRegisterMap MapName={mapName}, ForceWrite={forceWrite}, ExcludedAddresses={excludedAddresses}, PageGroupName={pageGroupName}");

        public string WriteRegisterMap(string mapName, string forceWrite, string excludedAddresses, string pageGroupName, string pageIndex) =>
            this.Run($"WriteRegisterMap MapName={mapName}, ForceWrite={forceWrite}, ExcludedAddresses={excludedAddresses}, PageGroupName={pageGroupName}, PageIndex={pageIndex}");

        public string WriteRegisterMap(string mapName, string forceWrite, string excludedAddresses, string pageGroupName, string pageIndex, string userChangesOnly) =>
            this.Run($"WriteRegisterMap MapName={mapName}, ForceWrite={forceWrite}, ExcludedAddresses={excludedAddresses}, PageGroupName={pageGroupName}, PageIndex={pageIndex}, UserChangesOnly={userChangesOnly}");

        /// <summary>
        /// Longest form with seven pairs, ending in Order. Each earlier value has to be supplied to
        /// reach it.
        /// </summary>
        public string WriteRegisterMap(string mapName, string forceWrite, string excludedAddresses, string pageGroupName, string pageIndex, string userChangesOnly, string order) =>
            this.Run($"WriteRegisterMap MapName={mapName}, ForceWrite={forceWrite}, ExcludedAddresses={excludedAddresses}, PageGroupName={pageGroupName}, PageIndex={pageIndex}, UserChangesOnly={userChangesOnly}, Order={order}");

        /// <summary>
        /// The message is interpolated verbatim after TraceMessage=. Commas or equals signs inside
        /// it stay in the sent text.
        /// </summary>
        public string WriteTraceMessage(string traceMessage) =>
            this.Run($"WriteTraceMessage TraceMessage={traceMessage}");

        /// <summary>
        /// These four send a bare token starting with @, with no trailing space and no pairs,
        /// unlike the other argument-free builders. A Run that dispatches on the text has to
        /// recognise both forms.
        /// </summary>
        public string ApplySettings() =>
            this.Run("@ApplySettings");

        public string ReadSettings() =>
            this.Run("@ReadSettings");

        public string DiffSettings() =>
            this.Run("@DiffSettings");

        public string Reset() =>
            this.Run("@Reset");

        #endregion
    }
}
