/*
 * Menu-bound command objects that act on GUI units of a measurement. Each subclass supplies
 * DoExecute. The base Execute checks Enabled first and turns any exception into an error dialog
 * that names the command. Most subclasses keep the unit they act on, passed in the constructor,
 * and override Enabled so the command also reads as disabled when that reference is null.
 * InitMenuItem copies the name and enabled state into a ToolStripMenuItem and stores the command
 * in its Tag, so a menu handler can recover the command from the item. The real work is handed to
 * the unit: adding a graph to a folder, disposing a unit, showing panels, exporting a signal to a
 * text file, or zeroing a channel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ValreNor;
using ValreNor.IO;
using WeifenLuo.WinFormsUI.Docking;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Creates an empty graph in the folder held by the connector and opens it as a document tab.
    /// </summary>
    public class GuiCmdAddNewGraph : GuiCommand
    {
        /// <summary>
        /// Typed connector: Instance is null unless the unit given to the constructor is a
        /// GuiGraphs. In that case DoExecute throws a NullReferenceException, which Execute reports
        /// in a dialog.
        /// </summary>
        private GuiConnector<GuiGraphs> _Connector = new GuiConnector<GuiGraphs>();

        public GuiCmdAddNewGraph(GuiUnit guiGraphs)
        {
            FullName = "Новый лист";
            Description = "Новый лист";
            _Connector.GuiUnit = guiGraphs;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            // Order matters: the graph is built with a fresh CoreView, registered in the folder
            // with automatic naming, and only then docked as a document.
            GuiGraph newGraph = new GuiGraph(_Connector.Instance.Measurement);
            _Connector.Instance.AddGraph(newGraph);
            newGraph.ShowBuiltInPanel(DockState.Document);
        }
    }

    public abstract class GuiCommand
    {
        /// <summary>
        /// Backing flag shared by every Enabled override; subclasses add their own null checks on
        /// top of it.
        /// </summary>
        protected bool _Enabled = true;

        protected abstract void DoExecute();

        /// <summary>
        /// Does nothing when disabled. Any exception from the Enabled check or DoExecute is shown
        /// to the user and does not propagate to the caller.
        /// </summary>
        public void Execute()
        {
            try
            {
                if (Enabled == false) return;
                DoExecute();
            }
            catch (Exception e)
            {
                MessageLib.ShowError("Ошибка"
                    , "Не удалось выполнить команду: " + FullName
                    , e, "Проверьте и попробуйте еще раз");
            }
        }

        public virtual bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }

        public string FullName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Takes the text after the last '/': a FullName of "A/B" gives "B", and a name with no
        /// slash comes back whole. Split always yields at least one element, so LastOrDefault never
        /// returns null here; an unset FullName throws, though.
        /// </summary>
        public string Name
        {
            get 
            { 
                return FullName.Split(new char[] { '/' }).LastOrDefault(); 
            }
        }

        /// <summary>
        /// Enabled is read once, so the item does not follow later changes to the command.
        /// </summary>
        public void InitMenuItem(ToolStripMenuItem item)
        {
            item.Text = Name;
            item.Enabled = Enabled;
            // Storing the command in Tag lets a click handler get it back from the item and call
            // Execute.
            item.Tag = this;
        }

        public ToolStripMenuItem CreateMenuItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            this.InitMenuItem(item);
            return item;
        }
    }

    /// <summary>
    /// Base for the delete commands that sets their shared caption; its own DoExecute has an empty
    /// body, and subclasses override it.
    /// </summary>
    public class GuiCmdDelete : GuiCommand
    {
        public GuiCmdDelete()
        {
            FullName = GuiResources.GuiCmdDelete;
            Description = "Удалить";
        }

        protected override void DoExecute()
        {
        }
    }

    /// <summary>
    /// Deletes a unit by disposing it; the command is disabled when no unit was given.
    /// </summary>
    public class GuiCmdDeleteGuiUnit : GuiCmdDelete
    {
        private GuiUnit _GuiUnit;

        public GuiCmdDeleteGuiUnit(GuiUnit guiUnit)
        {
            _GuiUnit = guiUnit;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled && _GuiUnit != null;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            // Disposal is the whole deletion; after it a full garbage collection is forced.
            _GuiUnit.Dispose();
            GC.Collect();
        }
    }

    public class GuiCmdShowPropertiesPanel : GuiCommand
    {
        private GuiUnit _GuiUnit;

        public GuiCmdShowPropertiesPanel(GuiUnit guiUnit)
        {
            FullName = GuiResources.GuiCmdProperties;
            Description = "Показать панель свойств объекта";
            _GuiUnit = guiUnit;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled && _GuiUnit != null;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            _GuiUnit.Measurement.ShowPropertiesPanel(null);
        }
    }

    /// <summary>
    /// Asks the measurement to put the unit's signals on a new graph sheet.
    /// </summary>
    public class GuiCmdShowSignalsOnNewGraphPanel : GuiCommand
    {
        private bool _IsGuiOutput;
        private GuiUnit _GuiUnit;

        public GuiCmdShowSignalsOnNewGraphPanel(GuiUnit guiUnit)
        {
            FullName = GuiResources.GuiCmdShowSignOnSheet;
            Description = "Показать сигналы на новом листе";
            _GuiUnit = guiUnit;
            _IsGuiOutput = _GuiUnit is GuiOutput;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled && _GuiUnit != null;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            _GuiUnit.Measurement.ShowSignalsOnNewGraphPanel(_GuiUnit);
        }
    }

    /// <summary>
    /// Brings an existing graph sheet's panel forward as a document.
    /// </summary>
    public class GuiCmdShowGraph : GuiCommand
    {
        private GuiGraph _GuiGraph;

        public GuiCmdShowGraph(GuiGraph guiGraph)
        {
            FullName = GuiResources.GuiCmdShowSheet;
            Description = "Показать лист";
            _GuiGraph = guiGraph;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled && _GuiGraph != null;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            _GuiGraph.ShowBuiltInPanel(DockState.Document);
        }
    }

    /// <summary>
    /// The constructor rejects null, so, unlike the other commands, Enabled needs no null check
    /// here.
    /// </summary>
    public class SaveSignalToTxtFile : GuiCommand
    {
        private GuiOutput _Output;

        public SaveSignalToTxtFile(GuiOutput guiOutput)
        {
            if (guiOutput == null)
                throw new ArgumentNullException("guiOutput");

            FullName = GuiResources.GuiCmdSaveSignInFile;
            Description = "Сохранить сигнал в txt файл ...";
            _Output = guiOutput;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }

        /// <summary>
        /// Default file name: the output's trimmed name, with characters that FixFileName rejects
        /// replaced by '_'. A cancelled dialog returns null and ends the command without writing
        /// anything.
        /// </summary>
        protected override void DoExecute()
        {
            // Has its own try/catch, so export failures get a save-specific message instead of the
            // generic one from Execute.
            try
            {
                string defName = _Output.Name.Trim();
                defName = FileLib.FixFileName(defName, '_');
                defName = GetFileNameForSaveToTxtFile("", defName);
                if (string.IsNullOrEmpty(defName))
                    return;
                _Output.Signal.ExportToTxtFile(defName);
            }
            catch (Exception e)
            {
                MessageLib.ShowError("Ошибка сохранения"
                    , "Не удалось сохранить сигнал в файл"
                    , e, "");
            }
        }

        /// <summary>
        /// Returns the chosen path, or null when the user cancels. OverwritePrompt asks before
        /// replacing an existing file, and DefaultExt adds "txt" when the user types no extension.
        /// </summary>
        public static string GetFileNameForSaveToTxtFile(string defDir, string defFileName)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.InitialDirectory = defDir;
                dlg.RestoreDirectory = true;
                dlg.Title = GuiResources.GuiCmdSaveSignal;
                dlg.FileName = defFileName;
                dlg.CheckPathExists = true;
                dlg.OverwritePrompt = true;
                dlg.DefaultExt = "txt";
                dlg.Filter = GuiResources.GuiCmdFileTypeSelect;
                dlg.FilterIndex = 0;
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                return dlg.FileName;
            }
        }
    }

    /// <summary>
    /// Zeroes the bound channel; the command is disabled when no channel was given.
    /// </summary>
    public class GuiCmdSetZeroInChannel : GuiCommand
    {
        private GuiChannel _Channel;

        public GuiCmdSetZeroInChannel(GuiChannel guiChannel)
        {
            FullName = "Установить ноль";
            Description = "Установить ноль";
            _Channel = guiChannel;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled && _Channel != null;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            _Channel.SetZeroInChannel(21);
        }
    }
}
