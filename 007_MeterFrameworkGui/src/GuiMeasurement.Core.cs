/*
 * Represents one measurement as the root of a GUI unit tree. It owns a CoreScheme that runs over a
 * hidden work directory created per instance, plus the Sources, Graphs and Mathematics folders and
 * a Signals folder that is created when first needed. To save, settings go into four cfg files in
 * a directory and are zipped together with the data files of the output collections; to load, the
 * archive is unzipped into WorkDir and the scheme, core settings and GUI XML are read in that
 * order. Start, Stop and Abort go to CoreScheme, whose state changes come back through
 * OnSourcesStatesChanged and are passed on to the GUI through an AsyncGUIDispatcher. Local change
 * messages keep the Changed flag up to date, and a Word report can be built through Office
 * interop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml;
using MeterFramework.Core;
using MeterFramework.Gui.Helpers;
using ValreNor;
using ValreNor.Xml;
using ValreNor.DockExtension;
using BrireDex.Theme;
using WeifenLuo.WinFormsUI.Docking;
using VBLibrary;
using Microsoft.Office.Interop.Word;
using System.Drawing.Printing;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Altalia.Common;

namespace MeterFramework.Gui
{
    /// <summary>
    /// The constructor is protected, so instances come from derived classes, which supply MainForm,
    /// ActiveGraph, DockPanel and ShowPropertiesPanel; here those members return null or do
    /// nothing.
    /// </summary>
    public class GuiMeasurement : GuiUnit
    {
        private GuiUnit _SelectedGuiUnit;
        private readonly GlobalParametersPanel _parametersPanel;
        private GuiSignals _Signals;
        /// <summary>
        /// Bound to MainForm in the constructor. It posts state-change notifications back through
        /// CallAsync and is disposed in Dispose after CoreScheme.
        /// </summary>
        private AsyncGUIDispatcher _GuiSynchronizer;
        /// <summary>
        /// Set to true only by SaveAsMeasurement; OpenMeasurement and OpenTemplate set it back to
        /// false.
        /// </summary>
        protected bool _OnceSaved;
        private bool _changed;
        /// <summary>
        /// Start sets both times to DateTime.MinValue and then takes the start time from
        /// CoreScheme.StartAll; ReadFromXml restores them and OpenTemplate clears them.
        /// </summary>
        private DateTime _StartTime;
        /// <summary>
        /// Set only when the core reports Ready, so an aborted run leaves it at DateTime.MinValue.
        /// </summary>
        private DateTime _StopTime;
        /// <summary>
        /// Static, so every measurement shares one icon image.
        /// </summary>
        private static Image _Icon = GuiResources.ICO24_Measurement;
        [Browsable(false)]
        public GuiUnit SelectedGuiUnit
        {
            get { return _SelectedGuiUnit; }
            // A repeated value returns early, so no duplicate messages are sent. The old unit is
            // told it is Unselected, or, if there was none, the measurement emits an Unselected
            // message carrying null; the new unit then gets Selected, or a Selected message
            // carrying null is emitted. For example, going from unit A to null sends Unselected to
            // A and then emits a Selected message for null.
            set
            {
                if (_SelectedGuiUnit == value)
                    return;

                if (_SelectedGuiUnit != null)
                    _SelectedGuiUnit.GuiUnitChanged(EnumGuiUnitChangeType.Unselected, null, false);
                else
                    EmitOnGuiUnitChanged(new GuiMessage(_SelectedGuiUnit, EnumGuiUnitChangeType.Unselected, null));

                _SelectedGuiUnit = value;

                if (_SelectedGuiUnit != null)
                    _SelectedGuiUnit.GuiUnitChanged(EnumGuiUnitChangeType.Selected, null, false);
                else
                    EmitOnGuiUnitChanged(new GuiMessage(_SelectedGuiUnit, EnumGuiUnitChangeType.Selected, null));
            }
        }

        /// <summary>
        /// Steps run in dependency order: Measurement points to this before any child is built, and
        /// WorkDir is created under WorkSpace before CoreScheme, which takes both paths. The
        /// parameters panel needs ParametersDockManager, so that manager is created first.
        /// </summary>
        protected GuiMeasurement(string workSpace)
            : base(null)
        {
            _ObjectType = GuiResources.GuiMeasurement_Name_Measurement ?? "";

            Measurement = this;

            WorkSpace = workSpace;
            WorkDir = CreateWorkDir(WorkSpace);
            CoreScheme = new CoreScheme(WorkSpace, WorkDir);
            _GuiSynchronizer = new AsyncGUIDispatcher(MainForm);

            CoreScheme.OnSourcesStatesChanged += CoreScheme_OnSourcesStatesChanged;

            DateOfCreating = DateTime.Now;
            FileName = null;
            _OnceSaved = false;
            BasedOnTemplate = null;

            ParametersDockManager = new DockManager(MainForm);
            _parametersPanel = new GlobalParametersPanel(ParametersDockManager);

            // Changed is cleared last, after the ID and folder tree are set up, so a new
            // measurement starts marked as unchanged whatever the construction steps reported.
            NewIDApply();
            FormFolderTree();

            Changed = false;
        }
        /// <summary>
        /// The core event handler is detached and the core synchronizer is disposed before base
        /// disposal. After that come CoreScheme, two calls to WindowsLib.GCCollect and the GUI
        /// dispatcher; the work directory is deleted recursively as the very last step.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CoreScheme.OnSourcesStatesChanged -= CoreScheme_OnSourcesStatesChanged;
                CoreScheme.Synchronizer.Dispose();
            }

            base.Dispose(disposing);

            if (disposing)
            {
                CoreScheme.Dispose();
                WindowsLib.GCCollect(2, 75);
                _GuiSynchronizer.Dispose();
                WindowsLib.GCCollect(2, 50);

                DeleteWorkDir(WorkDir);
            }
        }

        [Browsable(false)]
        public CoreScheme CoreScheme { get; protected set; }

        [Browsable(true)]
        [Localizable(true)]
        [ReadOnly(true)]
        public override string Name
        {
            // FileName wins when set. Otherwise the prefix is the template's file name without
            // extension, or the localized default, followed by "_" and StartTime, or
            // DateOfCreating if there has been no start, formatted as yyyy.MM.dd_HH.mm.ss. For
            // example, with template "Probe.tpl" and no run yet, the name is "Probe_" plus the
            // creation time in that format.
            get
            {
                if (!String.IsNullOrEmpty(FileName))
                    return Path.GetFileNameWithoutExtension(FileName);
                string str = GuiResources.GuiMeasurement_Name_Measurement ?? "";
                if (!String.IsNullOrEmpty(BasedOnTemplate))
                    str = Path.GetFileNameWithoutExtension(BasedOnTemplate);
                DateTime time = StartTime;
                if (time == DateTime.MinValue)
                    time = DateOfCreating;
                return str + "_" + time.ToString("yyyy.MM.dd_HH.mm.ss");
            }
            set
            {
                // The value goes to the base class only; the getter above never reads base.Name.
                base.Name = value;
            }
        }
        [Localizable(true)]
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string Description
        {
            get;
            set;
        }
        public override Image ActiveIcon
        {
            get { return _Icon; }
        }
        public override BuiltInPanel BuiltInPanel
        {
            get { return _parametersPanel; }
        }

        [Localizable(true)]
        [TypeConverter(typeof(EnumTypeConverterForLocalization))]
        public EnumMeasurementMode MeasurementMode
        {
            // Maps the core working mode as Frame to Oscilloscope, Continuous to Meter and
            // OneFrame to Run1. Any other core mode reads as Oscilloscope.
            get
            {
                EnumMeasurementMode mode = EnumMeasurementMode.Oscilloscope;
                switch (CoreScheme.WorkingMode)
                {
                    case EnumWorkingMode.Frame:
                        mode = EnumMeasurementMode.Oscilloscope;
                        break;
                    case EnumWorkingMode.Continuous:
                        mode = EnumMeasurementMode.Meter;
                        break;
                    case EnumWorkingMode.OneFrame:
                        mode = EnumMeasurementMode.Run1;
                        break;
                }
                return mode;
            }
            // Setting the current mode again does nothing. If ClearDataIfNeed returns false, the
            // mode stays as it was. Values not listed fall to the default branch and select Frame.
            set
            {
                if (MeasurementMode == value)
                    return;

                if (!ClearDataIfNeed())
                    return;

                switch (value)
                {
                    case EnumMeasurementMode.Oscilloscope:
                    default:
                        CoreScheme.WorkingMode = EnumWorkingMode.Frame;
                        break;
                    case EnumMeasurementMode.Meter:
                        CoreScheme.WorkingMode = EnumWorkingMode.Continuous;
                        break;
                    case EnumMeasurementMode.Run1:
                        CoreScheme.WorkingMode = EnumWorkingMode.OneFrame;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true without asking unless the measurement is Ready and at least one source
        /// holds data. In that case a Yes/No warning is shown; any answer other than Yes returns
        /// false and keeps the data. Yes clears every source that has data and returns true.
        /// </summary>
        public bool ClearDataIfNeed()
        {
            if (Measurement.State != EnumMeasurementState.Ready)
                return true;
            if (!CoreScheme.Sources.Any((s) => { return s.HasData(); }))
                return true;

            string msg = "Текущие данные измерения будут удалены.";
            string msgInfo = "Продолжить?";

            if (MessageLib.ShowMessageBox(
                "Продолжить?", msg, null, msgInfo,
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, Measurement.MainForm) != DialogResult.Yes)
            {
                return false;
            }

            foreach (CoreSource source in CoreScheme.Sources)
            {
                if (source.HasData())
                    source.ClearData();
            }
            return true;
        }

        [Browsable(false)]
        public GuiSources Sources { get; protected set; }
        [Browsable(false)]
        public GuiGraphs Graphs { get; protected set; }
        [Browsable(false)]
        public GuiMathematics Mathematics { get; protected set; }
        [Browsable(false)]
        public GuiSignals Signals
        {
            get
            {
                if (_Signals == null)
                {
                    _Signals = new GuiSignals(this, GuiResources.GuiParamSignals);
                    AddChild(_Signals, EnumAutoNameMode.OnlyIfNameAlreadyExist);
                }
                return _Signals;
            }
        }

        /// <summary>
        /// Virtual and called from the constructor. It adds Sources, Graphs and Mathematics in that
        /// order; WriteToXml and ReadFromXml both access these three properties without a null
        /// check.
        /// </summary>
        protected virtual void FormFolderTree()
        {
            Sources = new GuiSources(this);
            AddChild(Sources);

            Graphs = new GuiGraphs(this);
            AddChild(Graphs);

            Mathematics = new GuiMathematics(this);
            AddChild(Mathematics);
        }
        /// <summary>
        /// Searches the whole tree from the measurement down, while GetAllGraphs searches only
        /// under the Graphs folder.
        /// </summary>
        public List<GuiOutput> GetAllOutputs()
        {
            return Get<GuiOutput>(false, true);
        }
        public List<GuiGraph> GetAllGraphs()
        {
            return Graphs.Get<GuiGraph>(false, false);
        }

        [Browsable(false)]
        public virtual Form MainForm
        {
            get { return null; }
        }
        [Browsable(false)]
        public virtual GuiGraph ActiveGraph
        {
            get { return null; }
        }
        [Browsable(false)]
        public virtual DockPanel DockPanel
        {
            get { return null; }
        }

        public virtual void ShowPropertiesPanel(Control source)
        {
        }

        /// <summary>
        /// True only for a GuiOutput that is not already a frozen signal and holds at least one
        /// point. FreezeSignal itself checks only the type, not the point count.
        /// </summary>
        public bool CanFreezeSignal(GuiUnit sourceSignal)
        {
            GuiOutput output = sourceSignal as GuiOutput;
            bool ok = (output != null && !(output is GuiFrozenSignal));
            bool ok2 = (output != null && output.Signal.PointsCnt > 0);
            return ok && ok2;
        }

        /// <summary>
        /// Returns the unit as a GuiOutput only if it supports post-processing. Any other unit, or
        /// one that is not an output, gives null.
        /// </summary>
        public GuiOutput PostProcOutput(GuiUnit guiUnit)
        {
            GuiOutput sourceSignal = guiUnit as GuiOutput;
            if (sourceSignal != null && !sourceSignal.PostProcSupport)
                sourceSignal = null;
            return sourceSignal;
        }

        /// <summary>
        /// Null, non-output and already frozen units are ignored. The frozen copy always gets an
        /// automatic name under Signals, which creates that folder if it does not exist yet. It is
        /// linked to guiGraph only when a graph is given and that graph accepts it.
        /// </summary>
        public void FreezeSignal(GuiUnit sourceSignal, GuiGraph guiGraph)
        {
            GuiOutput output = sourceSignal as GuiOutput;
            if (output == null)
                return;
            if (output is GuiFrozenSignal)
                return;

            GuiFrozenSignal frozenSignal = new GuiFrozenSignal(this);
            frozenSignal.Freeze(output);

            Signals.AddChild(frozenSignal, EnumAutoNameMode.Always);

            if (guiGraph != null && guiGraph.CanAcceptLink(frozenSignal))
                guiGraph.AddLink(frozenSignal);
        }
        public void ShowSignalsOnNewGraphPanel(GuiUnit source)
        {
            // Collects the GuiOutput units under the given unit and passes them to the overload
            // below.
            ShowSignalsOnNewGraphPanel(source.Get<GuiOutput>(true, false));
        }
        public void ShowSignalsOnNewGraphPanel(IEnumerable<GuiOutput> signals)
        {
            // The new graph is added to Graphs and docked as a document before the signals are
            // added to it.
            GuiGraph guiGraph = new GuiGraph(this);
            Graphs.AddGraph(guiGraph);
            guiGraph.ShowBuiltInPanel(DockState.Document);
            guiGraph.AddAllSignals(signals);
        }
        public virtual void ShowSource(GuiUnit source)
        {
            ShowSignalsOnNewGraphPanel(source);
        }

        [Browsable(false)]
        public DockManager ParametersDockManager { get; protected set; }

        /// <summary>
        /// T must have a public constructor that takes this measurement as its only argument, or
        /// Activator.CreateInstance throws MissingMethodException. The new unit is added to Sources
        /// with a name that is always generated.
        /// </summary>
        public GuiUnit AddDevice<T>() where T : GuiUnit
        {
            GuiUnit source = (GuiUnit)Activator.CreateInstance(typeof(T), this);
            Sources.AddSource(source, EnumAutoNameMode.Always);
            return source;
        }

        public void CallAsync(MethodInvoker method, bool forcePostPone)
        {
            // Passes the call to the dispatcher bound to MainForm; forcePostPone is handed on
            // unchanged.
            _GuiSynchronizer.CallAsync(method, forcePostPone);
        }

        private void AddGuiCommands()
        {
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }

        #region Fields
        [Localizable(true)]
        public DateTime DateOfCreating { get; protected set; }
        [Localizable(true)]
        public string FileName { get; protected set; }
        [Localizable(true)]
        public string BasedOnTemplate { get; protected set; }

        [Browsable(false)]
        public bool Changed
        {
            get { return _changed; }
            protected set
            {
                if (Changed == value)
                    return;

                _changed = value;

                GuiUnitChanged(EnumGuiUnitChangeType.MeasChanged, null, false);
            }
        }

        [Localizable(true)]
        public string WorkDir { get; private set; }
        [Localizable(true)]
        public string WorkSpace { get; private set; }
        /// <summary>
        /// These four helpers only build file paths inside the given directory; the same names are
        /// used for WorkDir and for SaveFragment's temporary directory.
        /// </summary>
        public string GetNetSchemeFileName(string workDir)
        {
            return Path.Combine(workDir, "scheme.cfg");
        }
        public string GetCoreSettingsFileName(string workDir)
        {
            return Path.Combine(workDir, "core.cfg");
        }
        public string GetGuiSettingsFileName(string workDir)
        {
            return Path.Combine(workDir, "gui.cfg");
        }
        public string GetDockSettingsFileName(string workDir)
        {
            return Path.Combine(workDir, "dockpanels.cfg");
        }

        [Browsable(false)]
        public string DockSettingsFileName { get { return GetDockSettingsFileName(WorkDir); } }
        #endregion
        #region Load/Save

        /// <summary>
        /// Each call makes a new GUID-named subfolder, so two measurements in one workspace never
        /// share a folder. The folder is marked Hidden and NotContentIndexed.
        /// </summary>
        protected static string CreateWorkDir(string workSpace)
        {
            string workDir = Path.Combine(workSpace, Guid.NewGuid().ToString());
            if (!Directory.Exists(workDir))
                Directory.CreateDirectory(workDir).Attributes |= System.IO.FileAttributes.Hidden
                    | System.IO.FileAttributes.NotContentIndexed;
            return workDir;   
        }
        /// <summary>
        /// The Hidden flag is removed before the recursive delete. A path that does not exist is
        /// skipped without error.
        /// </summary>
        protected static void DeleteWorkDir(string workDir)
        {
                DirectoryInfo dirInfo = new DirectoryInfo(workDir);
                if (dirInfo.Exists)
                {
                    dirInfo.Attributes &= ~System.IO.FileAttributes.Hidden;
                    dirInfo.Delete(true);
                }
        }

        //загрузка   
        protected void LoadNetScheme(string fileName)
        {
            CoreScheme.NetScheme.LoadFromFile(fileName);
        }
        protected void LoadCoreSettings(string fileName)
        {
            CoreScheme.LoadFromFile(fileName);
        }
        protected void LoadGuiSettings(string fileName)
        {
            XmlDocument guiConfig = XMLLib.LoadXmlFromFile(fileName);
            ReadFromXml(guiConfig.DocumentElement, null);
        }


        /// <summary>
        /// Unzips into the existing WorkDir and then reads the net scheme, the core settings and
        /// the GUI XML, in that order. The GUI XML comes last, and ReadFromXml ends by calling
        /// BindAll. The dockpanels.cfg file is unpacked but not read here.
        /// </summary>
        protected void Load(string file)
        {
            string workDir = WorkDir;
            ZipArchivator.UnZipFromFile(file, workDir, MainForm);
            LoadNetScheme(GetNetSchemeFileName(workDir));
            LoadCoreSettings(GetCoreSettingsFileName(workDir));
            LoadGuiSettings(GetGuiSettingsFileName(workDir));
        }

        protected void OpenMeasurement(string file)
        {
            // Cleared before Load, but ReadFromXml sets it again if the file has a BasedOnTemplate
            // node.
            BasedOnTemplate = null;
            Load(file);
            FileName = file;
            _OnceSaved = false;
            // Cleared after Load, so any change messages raised while loading do not leave the
            // measurement marked as changed.
            Changed = false;
        }
        protected void OpenTemplate(string file)
        {
            // FileName is null, so Name is built from the template. BasedOnTemplate and
            // DateOfCreating are set after Load, replacing the values read from the file, and the
            // start and stop times are cleared, so the name uses the new creation time.
            FileName = null;
            Load(file);
            BasedOnTemplate = file;
            DateOfCreating = DateTime.Now;
            _OnceSaved = false;
            _StartTime = default(DateTime);
            _StopTime = default(DateTime);
            Changed = false;
        }
        protected void SaveNetScheme(string fileName)
        {
            CoreScheme.NetScheme.SaveToFile(fileName);
        }
        protected void SaveDockSettings(string fileName)
        {
            DockPanel.SaveAsXml(fileName);
        }
        protected void SaveCoreSettings(string fileName)
        {
            CoreScheme.SaveToFile(fileName);
        }
        protected void SaveGuiSettings(string fileName)
        {
            XmlDocument configDoc = XMLLib.CreateEmptyXml();
            WriteToXml(configDoc.DocumentElement);
            XMLLib.SaveXmlToFile(configDoc, fileName, false);
        }
        /// <summary>
        /// Writes all four cfg files into workDir. Dock settings need a real DockPanel from a
        /// derived class.
        /// </summary>
        public void SaveSettings(string workDir)
        {
            SaveNetScheme(GetNetSchemeFileName(workDir));
            SaveDockSettings(GetDockSettingsFileName(workDir));
            SaveCoreSettings(GetCoreSettingsFileName(workDir));
            SaveGuiSettings(GetGuiSettingsFileName(workDir));
        }
        //сохранение
        public void SaveAsMeasurement(string fileName)
        {
            // Besides the four cfg files, every output collection of every source and static
            // signal is saved and its files are added to the archive. Only after the zip is
            // written are FileName, Changed and _OnceSaved updated.
            SaveSettings(WorkDir);
            List<string> files = new List<string>(15);
            files.Add(GetDockSettingsFileName(WorkDir));
            files.Add(GetNetSchemeFileName(WorkDir));
            files.Add(GetCoreSettingsFileName(WorkDir));
            files.Add(GetGuiSettingsFileName(WorkDir));
            List<OutputCollection> foldersCollection = new List<OutputCollection>();
            foldersCollection.AddRange(CoreScheme.Sources.Select((CoreSource source) => { return source.Outputs; }));
            foldersCollection.AddRange(CoreScheme.Signals.Select((CoreStaticSignal signal) => { return signal.Outputs; }));
            foreach (OutputCollection folder in foldersCollection)
            {
                folder.SaveAll();
                files.AddRange(folder.AllUsedFiles);
            }
            ZipArchivator.ZipToFile(files, fileName, "Created by MeterFramework!", MainForm);
            FileName = fileName;
            Changed = false;
            _OnceSaved = true;
        }

        /// <summary>
        /// Unlike SaveAsMeasurement, this leaves out the source outputs and packs only the static
        /// signals' files. FileName, Changed and _OnceSaved are not changed.
        /// </summary>
        public void SaveAsTemplate(string fileName)
        {
            SaveSettings(WorkDir);
            List<string> files = new List<string>(5);
            files.Add(GetDockSettingsFileName(WorkDir));
            files.Add(GetNetSchemeFileName(WorkDir));
            files.Add(GetCoreSettingsFileName(WorkDir));
            files.Add(GetGuiSettingsFileName(WorkDir));
            List<OutputCollection> foldersCollection = new List<OutputCollection>();
            foldersCollection.AddRange(CoreScheme.Signals.Select((CoreStaticSignal signal) => { return signal.Outputs; }));
            foreach (OutputCollection folder in foldersCollection)
            {
                folder.SaveAll();
                files.AddRange(folder.AllUsedFiles);
            }
            ZipArchivator.ZipToFile(files, fileName,
                "Created by MeterFramework!", MainForm);
        }

        public void SaveFragment(string fileName, double beg, double end)
        {
            // Settings and cropped data go into a new temporary directory, so the files in WorkDir
            // are left as they are. Each output collection is cut to the range beg to end and
            // saved there, the files are zipped, and the temporary directory is then deleted.
            string tempDir = CreateWorkDir(WorkSpace);
            SaveSettings(tempDir);
            List<string> files = new List<string>(15)
                    {
                        GetDockSettingsFileName(tempDir),
                        GetNetSchemeFileName(tempDir),
                        GetCoreSettingsFileName(tempDir),
                        GetGuiSettingsFileName(tempDir)
                    };
            files.AddRange(CropSignalsAndSaveToDir(tempDir, CoreScheme.Sources, beg, end));
            files.AddRange(CropSignalsAndSaveToDir(tempDir, CoreScheme.Signals, beg, end));

            ZipArchivator.ZipToFile(files, fileName, "Created by MeterFramework!", MainForm);

            DeleteWorkDir(tempDir);
        }


        /// <summary>
        /// This overload and the next one have the same logic; only the element type differs,
        /// CoreSource here and CoreStaticSignal below.
        /// </summary>
        private List<string> CropSignalsAndSaveToDir(string tempDir, IEnumerable<CoreSource> sources, double beg, double end)
        {
            List<string> files = new List<string>(5);
            foreach (CoreSource source in sources)
                files.AddRange(source.Outputs.CropAndSaveToDir(tempDir, beg, end));
            return files;
        }

        private List<string> CropSignalsAndSaveToDir(string tempDir, IEnumerable<CoreStaticSignal> sources, double beg, double end)
        {
            List<string> files = new List<string>(5);
            foreach (CoreStaticSignal source in sources)
                files.AddRange(source.Outputs.CropAndSaveToDir(tempDir, beg, end));
            return files;
        }
        #endregion

        #region IO
        [Browsable(false)]
        public EnumMeasurementState State { get; private set; }
        [Localizable(true)]
        public DateTime StartTime { get { return _StartTime; } }
        [Localizable(true)]
        public DateTime StopTime { get { return _StopTime; } }
        public bool CanStart
        {
            get
            {
                // Only checks that Sources contains core sources; Start itself also returns early
                // if CoreScheme.CanStart is false.
                return Sources.CoreSources.Any();
            }
        }
        public void Start()
        {
            // Only Meter mode asks for confirmation when sources hold data; the other modes start
            // without asking. A refusal returns before any message or change of state.
            if (!CoreScheme.CanStart())
                return;

            if (MeasurementMode == EnumMeasurementMode.Meter)
            {
                if (CoreScheme.Sources.Any((s) => { return s.HasData(); }))
                {
                    string msg = "Текущие данные измерения будут удалены.";
                    string msgInfo = "Продолжить?";

                    if (MessageLib.ShowMessageBox(
                        "Продолжить?", msg, null, msgInfo,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning, Measurement.MainForm) != DialogResult.Yes)
                    {
                        return;
                    }
                }
            }

            // With both times at MinValue, Name falls back to DateOfCreating until StartAll
            // returns the real start time.
            _StopTime = _StartTime = DateTime.MinValue;

            GuiUnitChanged(EnumGuiUnitChangeType.BeforeStart, null, false);
            // State is set to Running before StartAll, so listeners of SettingsChanged already see a
            // running measurement.
            State = EnumMeasurementState.Running;
            // SettingsChanged also makes ProcessOnLocalChanged set Changed, so every start marks
            // the measurement as changed. Thread.Sleep(0) gives up the rest of the thread's time
            // slice before StartAll.
            GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged, null, false);
            Thread.Sleep(0);
            _StartTime = CoreScheme.StartAll();
            GuiUnitChanged(EnumGuiUnitChangeType.AfterStart, null, false);
        }
        public void Stop()
        {
            // Only announces the stop and asks the core to stop; State and StopTime are updated
            // later, when the core reports the new state to CoreScheme_OnSourcesStatesChanged.
            GuiUnitChanged(EnumGuiUnitChangeType.BeforeStop, null, false);
            CoreScheme.StopAll();
        }
        public void Abort()
        {
            GuiUnitChanged(EnumGuiUnitChangeType.BeforeAbort, null, false);
            CoreScheme.AbortAll();
        }
        private void CoreScheme_OnSourcesStatesChanged()
        {
            // State is updated at once, but GUI notifications are posted through the dispatcher.
            // Only Aborted and Ready post SettingsChanged and then AfterStop after a short pause;
            // other states only update State.
            EnumMeasurementState coreState = CoreScheme.MeasurementState;
            if (State == coreState)
                return;

            State = coreState;
            if (State == EnumMeasurementState.Aborted)
            {
                _GuiSynchronizer.CallAsync(() =>
                {
                    GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged, null, false);
                    Thread.Sleep(25);
                    GuiUnitChanged(EnumGuiUnitChangeType.AfterStop, null, false);
                });
            }
            else if (State == EnumMeasurementState.Ready)
            {
                // The stop time is taken when the core reports Ready, not when Stop was
                // requested. Aborted runs keep StopTime unset.
                _StopTime = DateTime.Now;
                _GuiSynchronizer.CallAsync(() =>
                {
                    GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged, null, false);
                    Thread.Sleep(50);
                    GuiUnitChanged(EnumGuiUnitChangeType.AfterStop, null, false);
                });
            }
        }
        #endregion

        protected override void ProcessOnLocalChanged(GuiMessage msg)
        {
            // Selection messages and MeasChanged return early; MeasChanged comes from the Changed
            // setter, so ignoring it prevents feedback. A core change marks the measurement as
            // changed unless it is only a time-scale change, and |= means it never clears the
            // flag. Added, ChildRemoved, Renamed and SettingsChanged always set the flag, and
            // other message types leave it as it is.
            base.ProcessOnLocalChanged(msg);

            switch (msg.Value)
            {
                case EnumGuiUnitChangeType.Unselected:
                case EnumGuiUnitChangeType.Selected:
                case EnumGuiUnitChangeType.MeasChanged:
                    return;
                case EnumGuiUnitChangeType.CoreChanged:
                    EnumCoreUnitChangeType coreUnitChangeType = msg.CoreUnitChangedArgs.ChangeType;
                    Changed |= coreUnitChangeType != EnumCoreUnitChangeType.TimeScaleChanged;
                    break;
                case EnumGuiUnitChangeType.Added:
                case EnumGuiUnitChangeType.ChildRemoved:
                case EnumGuiUnitChangeType.Renamed:
                case EnumGuiUnitChangeType.SettingsChanged:
                    Changed = true;
                    break;
            }
        }


        #region XML

        public override void WriteToXml(XmlNode dest)
        {
            // Scalar values are written first and then the three folders. Signals is written only
            // if the folder was ever created.
            base.WriteToXml(dest);

            XMLLib.AddXmlNode(dest, "DateOfCreating", DateOfCreating);
            XMLLib.AddXmlNode(dest, "BasedOnTemplate", BasedOnTemplate);
            XMLLib.AddXmlNode(dest, "Description", Description);
            XMLLib.AddXmlNode(dest, "StartTime", StartTime);
            XMLLib.AddXmlNode(dest, "StopTime", StopTime);

            Sources.WriteToXml(XMLLib.AddXmlNode(dest, "Sources"));
            Graphs.WriteToXml(XMLLib.AddXmlNode(dest, "Graphs"));
            Mathematics.WriteToXml(XMLLib.AddXmlNode(dest, "Mathematics"));

            if (_Signals != null)
                _Signals.WriteToXml(XMLLib.AddXmlNode(dest, "Signals"));
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            // The folders are read before the scalar values. A missing DateOfCreating becomes
            // DateTime.FromBinary(0), which equals DateTime.MinValue. Missing BasedOnTemplate,
            // Description and time nodes keep their current values, and BindAll runs last.
            base.ReadFromXml(src, version);

            XmlNode node = XMLLib.GetXmlNode(src, "Sources");
            if (node != null)
                Sources.ReadFromXml(node, version);
            node = XMLLib.GetXmlNode(src, "Graphs");
            if (node != null)
                Graphs.ReadFromXml(node, version);
            node = XMLLib.GetXmlNode(src, "Mathematics");
            if (node != null)
                Mathematics.ReadFromXml(node, version);

            node = XMLLib.GetXmlNode(src, "Signals");
            if (node != null)
                Signals.ReadFromXml(node, version);

            node = XMLLib.GetXmlNode(src, "DateOfCreating");
            if (node != null)
                DateOfCreating = XMLLib.NodeToDateTime(node);
            else
                DateOfCreating = DateTime.FromBinary(0);

            node = XMLLib.GetXmlNode(src, "BasedOnTemplate");
            if (node != null)
                BasedOnTemplate = XMLLib.NodeToString(node);

            node = XMLLib.GetXmlNode(src, "Description");
            if (node != null)
                Description = XMLLib.NodeToString(node);

            node = XMLLib.GetXmlNode(src, "StartTime");
            if (node != null)
                _StartTime = XMLLib.NodeToDateTime(node);

            node = XMLLib.GetXmlNode(src, "StopTime");
            if (node != null)
                _StopTime = XMLLib.NodeToDateTime(node);

            BindAll();
        }

        #endregion

        #region Theme
        private ThemeV3 _theme;
        [Browsable(false)]
        public ThemeV3 Theme
        {
            get { return _theme; }
            // A null theme is stored without applying anything. A non-null theme is applied on
            // every assignment, even when it is the same object.
            set
            {
                _theme = value;
                if (_theme != null)
                    ApplyTheme(_theme);
            }
        }
        #endregion

        /// <summary>
        /// Each stage has its own try block: starting Word, creating the document from the
        /// template, filling three text placeholders with Name and the date and time of
        /// DateOfCreating, inserting the graph image, and saving. A failure shows an error box,
        /// releases what has been opened so far and returns, so a null sourceGraph ends up in the
        /// image-stage handler.
        /// </summary>
        public void GenerateMSWordReport(string sourceTemplateFile, string destReportFile, GuiGraph sourceGraph, ThemeV3 printTheme)
        {
            //=== Подготовка ===

            Microsoft.Office.Interop.Word.Application wordApp;
            try
            {
                //Генерация экземпляра Word.
                wordApp = new Microsoft.Office.Interop.Word.Application();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Не получилось загрузить MS Word:\r\n --> " + ex.Message + "\r\nОтчёт не создан.",
                    "Ошибка создания отчета", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Document doc;
            try
            {
                //Генерация документа
                doc = MSWordLib.CreateDocByTemplate(wordApp, sourceTemplateFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Не получилось загрузить шаблон \"" + sourceTemplateFile + "\":\r\n --> " + ex.Message
                    + "\r\nОтчёт не создан.", "Ошибка создания отчета", MessageBoxButtons.OK, MessageBoxIcon.Error);
                MSWordLib.QuitMSWord(wordApp);
                return;
            }

            //=== Добавление данных ===
            try
            {
                //Предметная область
                MSWordLib.Replace(wordApp, "[Измерение]", this.Name);
                MSWordLib.Replace(wordApp, "[Дата]", DateOfCreating.ToShortDateString());
                MSWordLib.Replace(wordApp, "[Время]", DateOfCreating.ToShortTimeString());
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Ошибка добавления данных в отчёт:\r\n --> " + ex.Message + "Отчёт не создан.",
                    "Ошибка создания отчета", MessageBoxButtons.OK, MessageBoxIcon.Error);
                MSWordLib.CloseDoc(doc);
                MSWordLib.QuitMSWord(wordApp);
                return;
            }


            //=== Добавление рисунков ===
            try
            {
                // The graph is rendered as a 1351 by 826 pixel image using printTheme and then
                // inserted at its placeholder with the two size values given.
                Image graphImage = sourceGraph.GraphPanel.GetGraphAsImage(new Size(1351, 826), printTheme);
                MSWordLib.InsertImageUseTempFile(wordApp, graphImage, "[Рисунок 1]", 28.6f, 17.5f);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Ошибка добавления рисунков в отчёт:\r\n --> " + ex.Message + "Отчёт не создан.",
                    "Ошибка создания отчета", MessageBoxButtons.OK, MessageBoxIcon.Error);
                MSWordLib.CloseDoc(doc);
                MSWordLib.QuitMSWord(wordApp);
                return;
            }

            //=== Сохранение и закрытие файлов ===
            try
            {
                MSWordLib.SaveDoc(doc, destReportFile);
                MSWordLib.QuitMSWord(wordApp);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Ошибка при сохранении или закрытии отчета:\r\n --> " + ex.Message + "\r\nОтчёт не создан.",
                        "Ошибка создания отчета", MessageBoxButtons.OK, MessageBoxIcon.Error);
                MSWordLib.QuitMSWord(wordApp);
                return;
            }

            //=== Открытие документа ===
            MSWordLib.QuitMSWord(wordApp);
            // The saved report is opened with shell execute, that is, with the program associated
            // with its file type. A failure at this point only reports that the file was saved but
            // could not be opened.
            Thread.Sleep(300);

            Process fm = new Process();
            fm.StartInfo.UseShellExecute = true;
            fm.StartInfo.FileName = destReportFile;

            Thread.Sleep(300);
            try
            {
                fm.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Отчёт сохранён в файл " + destReportFile + ", но открыть его не удалось:\r\n --> " + ex.Message,
                    "Ошибка открытия отчета", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
