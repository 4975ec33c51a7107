/*
 * GuiUnit is the base node of a tree of GUI units that all belong to one GuiMeasurement. Parent
 * and child links change only through AddChild and RemoveChildAt, and each change raises a
 * GuiMessage. The message goes first to the unit's own ProcessOnLocalChanged and OnGuiUnitChanged
 * event, then to the measurement's. Find and Get check the root, then the direct children, then
 * deeper levels breadth-first, while DoWork, BindAll and GetDockContent go depth-first. Subclasses
 * extend it through virtual hooks that do nothing by default: commands, theme, core unit, built-in
 * panel, linking, icons and XML.
 */
using ValreNor;
using BrireDex.Theme;
using ValreNor.Xml;
using MeterFramework.Core;
using MeterFramework.Gui.ComponentModel;
using MeterFramework.Gui.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using WeifenLuo.WinFormsUI.Docking;

namespace MeterFramework.Gui
{
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    [LocalizationResource(typeof(MeterFramework.Gui.Localization.StrResources))]
    public class GuiUnit : DisposableClass, IComponent, IXmlReadable, IXmlWritable
    {
        /// <summary>
        /// Disable adds the unit with its name unchanged. Always adds a numeric suffix in every
        /// case. OnlyIfNameAlreadyExist adds a suffix only when a direct child already has that
        /// name.
        /// </summary>
        public enum EnumAutoNameMode
        {
            Disable = 0,
            Always,
            OnlyIfNameAlreadyExist
        }

        /// <summary>
        /// Set only by the parent's AddChild and RemoveChildAt; outside code sees it through the
        /// read-only Parent property.
        /// </summary>
        protected GuiUnit _Parent = null;
        /// <summary>
        /// List order is the order used by searches, DoWork, BindAll and the XML helpers; AddChild
        /// can insert at a given position.
        /// </summary>
        protected List<GuiUnit> _Childs = new List<GuiUnit>();
        /// <summary>
        /// Starts as Guid.Empty, so the constructor's NewGuid always passes the equality check in
        /// the ID setter and runs NewIDApply.
        /// </summary>
        private Guid _id;

        /// <summary>
        /// Base Name returns this text.
        /// </summary>
        protected string _ObjectType = MeterFramework.Gui.Localization.StrResources.STR_Unknown;
        protected List<GuiCommand> _Commands = new List<GuiCommand>();

        /// <summary>
        /// Shared by ActiveIcon and InactiveIcon unless a subclass overrides them.
        /// </summary>
        protected static Image _DefaultIcon = GuiResources.Question_24px;

        /// <summary>
        /// Measurement is set before AddDefaultCommands so overrides can use it. ID is assigned
        /// afterwards, so overrides see an empty ID.
        /// </summary>
        protected GuiUnit(GuiMeasurement measurement)
        {
            Measurement = measurement;
            AddDefaultCommands();

            // Каждый юнит гуи должен иметь собственный id
            ID = Guid.NewGuid();
        }

        /// <summary>
        /// Children are disposed from last to first because each child's Dispose calls
        /// ChildOnBeforeDispose on this unit, which removes it from _Childs. Going backwards keeps
        /// the remaining indices valid. Clearing Measurement at the end stops later messages from
        /// reaching the measurement.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                for (int i = _Childs.Count - 1; i >= 0; i--)
                    _Childs[i].Dispose();

                // будет удален из дочерних элементов у текущего гуи
                Parent?.ChildOnBeforeDispose(this);

                _Commands.Clear();
                RunCMD = null;
                Measurement = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Goes through RemoveChild, so the disposing child still gets BeforeRemove and this unit
        /// gets ChildRemoved.
        /// </summary>
        protected void ChildOnBeforeDispose(GuiUnit child)
        {
            RemoveChild(child);
        }

        #region Parent-Child

        [Browsable(false)]
        public GuiUnit Parent
        {
            get { return _Parent; }
        }

        /// <summary>
        /// Walks up through Parent recursively; a unit with no parent is its own root.
        /// </summary>
        [Browsable(false)]
        public GuiUnit Root
        {
            get
            {
                if (Parent == null)
                    return this;

                return Parent.Root;
            }
        }


        [Browsable(false)]
        public GuiMeasurement Measurement { get; protected set; }

        /// <summary>
        /// A read-only view, so callers cannot change _Childs without the parent link and the
        /// change messages.
        /// </summary>
        [Browsable(false)]
        public IList<GuiUnit> Childs
        {
            get
            {
                return _Childs.AsReadOnly();
            }
        }

        [Browsable(false)]
        public int ChildCount
        {
            get
            {
                return _Childs.Count;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside 0..ChildCount-1.
        /// </summary>
        public GuiUnit ChildAt(int i)
        {
            return _Childs[i];
        }

        public int IndexOfChild(GuiUnit child)
        {
            return _Childs.IndexOf(child);
        }

        /// <summary>
        /// Gives the position inside the parent, or -1 for a unit without a parent.
        /// </summary>
        [Browsable(false)]
        public int ChildNumber
        {
            get
            {
                if (Parent == null)
                    return -1;

                return Parent.IndexOfChild(this);
            }
        }

        public void AddChild(GuiUnit guiUnit)
        {
            AddChild(guiUnit, -1);
        }

        /// <summary>
        /// A pos outside 0..Count-1 appends; with 3 children, both 3 and 5 add at the end. The
        /// parent's ChildAdded message is raised before the child's Added message.
        /// </summary>
        public void AddChild(GuiUnit guiUnit, int pos)
        {
            if (pos >= 0 && pos < _Childs.Count)
                _Childs.Insert(pos, guiUnit);
            else
                _Childs.Add(guiUnit);

            guiUnit._Parent = this;

            GuiUnitChanged(EnumGuiUnitChangeType.ChildAdded);
            guiUnit.GuiUnitChanged(EnumGuiUnitChangeType.Added);
        }

        /// <summary>
        /// Only direct children are checked for a clash. Example: children "Chart" and "Chart 1",
        /// and "Chart" is added with OnlyIfNameAlreadyExist. "Chart" is taken, so i goes from 1 to
        /// 2 and the unit becomes "Chart 2". Any mode that reaches the rename calls the Name
        /// setter, which the base class makes throw NotSupportedException.
        /// </summary>
        public void AddChild(GuiUnit guiUnit, EnumAutoNameMode autoNameMode)
        {
            // Если не нужен автоимени просто вызываем обычный AddChild()
            if (autoNameMode == EnumAutoNameMode.Disable)
            {
                AddChild(guiUnit);
                return;
            }

            // Если имя надо присваивать только при совпадении, а оно свободно
            if (
                autoNameMode == EnumAutoNameMode.OnlyIfNameAlreadyExist
                &&
                FindByName(guiUnit.Name, false, false) == null
                )
            {
                AddChild(guiUnit);
                return;
            }

            // Выбор автоимени
            int i = 1;
            while (FindByName(guiUnit.Name + " " + i.ToString(), false, false) != null)
                i++;

            guiUnit.Name = guiUnit.Name + " " + i.ToString();
            AddChild(guiUnit);
        }

        /// <summary>
        /// Does nothing when the unit is not a direct child.
        /// </summary>
        protected void RemoveChild(GuiUnit guiUnit)
        {
            var i = IndexOfChild(guiUnit);
            if (i < 0)
                return;
            RemoveChildAt(i);
        }

        /// <summary>
        /// BeforeRemove is raised while the child is still attached, so handlers can still read its
        /// Parent. The link is then cleared, the child removed, and ChildRemoved raised on this
        /// unit.
        /// </summary>
        protected void RemoveChildAt(int index)
        {
            var child = _Childs[index];

            child.GuiUnitChanged(EnumGuiUnitChangeType.BeforeRemove);
            child._Parent = null;

            _Childs.RemoveAt(index);

            GuiUnitChanged(EnumGuiUnitChangeType.ChildRemoved);
        }

        public delegate bool DelegateFindGuiUnit(GuiUnit node);

        /// <summary>
        /// Returns the first match. The root is checked first when checkRoot is set, then the
        /// direct children, then each deeper level when recurcive is set, so the shallowest match
        /// wins. With recurcive false, grandchildren are never checked. Returns null when nothing
        /// matches.
        /// </summary>
        public GuiUnit Find(DelegateFindGuiUnit delegateFind, bool checkRoot, bool recurcive)
        {
            if (checkRoot)
                if (delegateFind(this))
                    return this;

            foreach (var guiUnit in _Childs)
                if (delegateFind(guiUnit))
                    return guiUnit;

            if (recurcive)
                for (var level = _Childs; level.Count > 0; )
                {
                    // ToList builds the next level before its Count is read in the loop condition.
                    level = level.SelectMany(guiUnit => guiUnit._Childs).ToList();
                    foreach (var guiUnit in level)
                        if (delegateFind(guiUnit))
                            return guiUnit;
                }

            return null;
        }


        public GuiUnit FindByID(Guid id, bool checkRoot, bool recurcive)
        {
            return Find(
                        (guiUnit) =>
                        {
                            return id.Equals(guiUnit.ID);
                        },
                        checkRoot,
                        recurcive
                        );
        }

        /// <summary>
        /// Uses ordinal string equality, so matching is case-sensitive.
        /// </summary>
        public GuiUnit FindByName(string name, bool checkRoot, bool recurcive)
        {
            return Find(
                        (guiUnit) =>
                        {
                            return guiUnit.Name == name;
                        },
                        checkRoot,
                        recurcive
                        );
        }

        /// <summary>
        /// Returns null when no unit is of type T; the cast goes through object because T is only
        /// known to be some GuiUnit.
        /// </summary>
        public T FindByType<T>(bool checkRoot, bool recurcive)
            where T : GuiUnit
        {
            var result = Find(
                        (guiUnit) =>
                        {
                            return guiUnit is T;
                        },
                        checkRoot,
                        recurcive
                        );

            return (T)(object)result;
        }

        /// <summary>
        /// Collects every match in the same order Find visits units: root, direct children, then
        /// each deeper level.
        /// </summary>
        public List<GuiUnit> Get(DelegateFindGuiUnit delegateFind, bool checkRoot, bool recurcive)
        {
            var list = new List<GuiUnit>();
            Get(list, delegateFind, checkRoot, recurcive);
            return list;
        }

        /// <summary>
        /// Takes a non-generic IList so that both List&lt;GuiUnit&gt; and the List&lt;T&gt; from
        /// Get&lt;T&gt; can be filled.
        /// </summary>
        private void Get(IList acumList, DelegateFindGuiUnit delegateFind, bool checkRoot, bool recurcive)
        {
            if (checkRoot)
                if (delegateFind(this))
                    acumList.Add(this);

            foreach (var guiUnit in _Childs)
            {
                if (delegateFind(guiUnit))
                    acumList.Add(guiUnit);
            }

            if (recurcive)
                for (var level = _Childs; level.Count > 0; )
                {
                    level = level.SelectMany(guiUnit => guiUnit._Childs).ToList();
                    foreach (var guiUnit in level)
                        if (delegateFind(guiUnit))
                            acumList.Add(guiUnit);
                }
        }

        /// <summary>
        /// The predicate only lets in units that are T, so each IList.Add on the List&lt;T&gt; gets
        /// a matching type.
        /// </summary>
        public List<T> Get<T>(bool checkRoot, bool recurcive)
        {
            var list = new List<T>();

            Get(list,
                        (guiUnit) =>
                        {
                            return guiUnit is T;
                        },
                        checkRoot,
                        recurcive
                        );

            return list;
        }

        #endregion

        public delegate void DelegateDoWork(GuiUnit node);

        /// <summary>
        /// Pre-order depth-first: the delegate runs on a unit before any of its children.
        /// </summary>
        public virtual void DoWork(DelegateDoWork delegateDoWork)
        {
            delegateDoWork(this);
            foreach (var tn in _Childs)
                tn.DoWork(delegateDoWork);
        }

        public delegate void DelegateDoWorkWithArgs(GuiUnit node, object[] args);

        /// <summary>
        /// Same traversal; the same args array is passed to every call.
        /// </summary>
        public virtual void DoWork(DelegateDoWorkWithArgs delegateDoWork, object[] args)
        {
            delegateDoWork(this, args);
            foreach (var tn in _Childs)
                tn.DoWork(delegateDoWork, args);
        }

        private delegate DialogResult MessageInvoker();

        /// <summary>
        /// When called off the UI thread, the box is shown through MainForm.Invoke, and the call
        /// blocks until the user answers.
        /// </summary>
        private DialogResult ShowMessageBox(string strCaption, string strIntroduction, string strMessage, string strAction, MessageBoxButtons enButtons, MessageBoxIcon enIcon)
        {
            var f = Measurement.MainForm;
            if (f.InvokeRequired)
            {
                MessageInvoker f1 = delegate { return MessageLib.ShowMessageBox(strCaption, strIntroduction, strMessage, strAction, enButtons, enIcon, null); };
                return (DialogResult)f.Invoke((Delegate)f1);
            }

            return MessageLib.ShowMessageBox(strCaption, strIntroduction, strMessage, strAction, enButtons, enIcon, null);
        }

        #region Проекция подлежащего юнита сигналов на GUI модель
        /// <summary>
        /// Null in the base class; when null, WriteToXml writes no CoreUnit attribute.
        /// </summary>
        [Browsable(false)]
        public virtual MeterFramework.Core.CoreUnit CoreUnit
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Turns a core unit settings change into a CoreChanged message that carries the core
        /// arguments.
        /// </summary>
        protected void CoreUnit_OnSettingsChanged(OnCoreUnitChangedArgs arg)
        {
            GuiUnitChanged(EnumGuiUnitChangeType.CoreChanged, arg);
        }
        #endregion

        /// <summary>
        /// A null theme is ignored for the whole subtree.
        /// </summary>
        protected void ApplyTheme(ThemeV3 theme)
        {
            if (theme != null)
                ApplyThemeInner(theme);
        }

        /// <summary>
        /// The base only passes the theme down, so an override that does not call base stops the
        /// theme at that unit.
        /// </summary>
        protected virtual void ApplyThemeInner(ThemeV3 theme)
        {
            foreach (var tn in _Childs)
                tn.ApplyThemeInner(theme);
        }

        /// <summary>
        /// The base name is ObjectType and cannot be set; GuiUnitWithName stores its own.
        /// </summary>
        [Localizable(true), ReadOnly(true), Category("Common"), Browsable(false)]
        public virtual String Name
        {
            get
            {
                return ObjectType;
            }

            set
            {
                throw new NotSupportedException("Property is Read Only");
            }
        }

        /// <summary>
        /// Covers only one level. A child "Chart" under "Group" gives "Group/Chart"; a parent with
        /// an empty name gives just "Chart".
        /// </summary>
        [Browsable(false)]
        public virtual String FullName
        {
            get
            {
                string fullName = "";

                if (Parent != null && !String.IsNullOrEmpty(Parent.Name))
                    fullName = Parent.Name + @"/";

                fullName += this.Name;

                return fullName;
            }
        }

        #region Переопределение доступности и видимости некоторых св-в юнита
        /// <summary>
        /// By default every property and method is visible and enabled, but GetEnabledOfName
        /// returns false.
        /// </summary>
        public virtual bool GetVisibleOfProperty(string propertyName)
        {
            return true;
        }

        public virtual bool GetVisibleOfMethod(string methodName)
        {
            return true;
        }

        public virtual bool GetEnabledOfProperty(string propertyName)
        {
            return true;
        }

        public virtual bool GetEnabledOfMethod(string methodName)
        {
            return true;
        }

        public virtual bool GetEnabledOfName()
        {
            return false;
        }
        #endregion

        [Localizable(true), Category("Common")]
        public string ObjectType
        {
            get
            {
                return _ObjectType;
            }
        }

        /// <summary>
        /// Setting the same value does nothing; a new value rebuilds the panel's DockID.
        /// </summary>
        [Browsable(false)]
        public Guid ID
        {
            get
            {
                return _id;
            }

            set
            {
                if (_id == value)
                    return;

                _id = value;

                NewIDApply();
            }
        }

        /// <summary>
        /// DockID is the panel type's full name, a "|" and the ID; GetDockContent looks panels up
        /// by this string.
        /// </summary>
        protected void NewIDApply()
        {
            var panel = this.BuiltInPanel;
            if (panel != null)
                panel.DockID = panel.GetType().FullName + "|" + ID.ToString();
        }


        /// <summary>
        /// Compares references with the measurement's selected unit.
        /// </summary>
        [Browsable(false)]
        public bool Selected
        {
            get
            {
                return Measurement.SelectedGuiUnit == this;
            }
        }

        public void Select()
        {
            Measurement.SelectedGuiUnit = this;
        }

        #region IO
        /// <summary>
        /// Writes the type and ID, plus a CoreUnit attribute with the core unit's ID when there is
        /// one.
        /// </summary>
        public virtual void WriteToXml(XmlNode dest)
        {
            ValreNor.TypeLib.WriteTypeToXml(dest, this);
            ValreNor.TypeLib.WriteIDToXml(dest, _id);

            if (CoreUnit != null)
                XMLLib.AddXmlAttribute(dest, "CoreUnit", CoreUnit.ID);
        }

        /// <summary>
        /// The base ignores version. It sets ID through the property so the panel's DockID follows
        /// the loaded ID.
        /// </summary>
        public virtual void ReadFromXml(XmlNode src, string version)
        {
            this.ID = ValreNor.TypeLib.GetIDFromXml(src);
        }

        /// <summary>
        /// Writes one new child node named childNodeName per unit, in enumeration order.
        /// </summary>
        protected void SaveChildsToXml(IEnumerable<GuiUnit> childs, XmlNode dest, string childNodeName)
        {
            foreach (var child in childs)
                child.WriteToXml(XMLLib.AddXmlNode(dest, childNodeName));
        }

        /// <summary>
        /// Returns null when the CoreUnit attribute is missing; otherwise looks the ID up in the
        /// measurement's core scheme.
        /// </summary>
        protected MeterFramework.Core.CoreUnit GetCoreUnitForXML(XmlNode src, string version)
        {
            var node = XMLLib.GetXmlAttribute(src, "CoreUnit");
            if (node == null)
                return null;

            return Measurement.CoreScheme.UnitBy(XMLLib.AttributeToGuid(node));
        }

        /// <summary>
        /// Pairs XML nodes with existing children by position and skips extras on either side. With
        /// 3 nodes and 2 children, only the first two nodes are read.
        /// </summary>
        protected void LoadFixCountChildsFromXml(IEnumerable<GuiUnit> childs, XmlNode src, string childNodeName, string version)
        {
            XmlNodeList nodes = src.SelectNodes(childNodeName);
            var ar = childs.ToList();

            for (int i = 0, len = Math.Min(nodes.Count, ar.Count); i < len; i++)
                ar[i].ReadFromXml(nodes[i], version);
        }
        #endregion


        #region Работа с окнами. Один гуи юнит - одна компонента DockWindow

        /// <summary>
        /// Checks only this unit's own panel.
        /// </summary>
        private IDockContent _GetDockContent(string id)
        {
            var panel = this.BuiltInPanel;

            if (panel != null)
                if (panel.DockID == id)
                    return panel;

            return null;
        }

        /// <summary>
        /// Depth-first: this unit's panel, then each child's subtree in order. Returns the first
        /// match, or null.
        /// </summary>
        public IDockContent GetDockContent(string id)
        {
            IDockContent dockContent = _GetDockContent(id);
            if (dockContent != null)
                return dockContent;

            foreach (var unit in _Childs)
            {
                dockContent = unit.GetDockContent(id);
                if (dockContent != null)
                    break;
            }

            return dockContent;
        }

        [Browsable(false)]
        public virtual BuiltInPanel BuiltInPanel
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// A panel not yet in a dock panel is docked into the measurement's DockPanel with
        /// initDockState. Otherwise, or when the measurement has no DockPanel, a plain Show is
        /// used.
        /// </summary>
        public virtual void ShowBuiltInPanel(DockState initDockState)
        {
            var panel = this.BuiltInPanel;
            if (panel == null)
                return;

            var dockPanel = Measurement.DockPanel;
            if (panel.DockPanel == null && dockPanel != null)
                panel.Show(dockPanel, initDockState);
            else
                panel.Show();
        }

        #endregion


        #region GuiUnitChanged section

        public delegate void DelegateOnGuiUnitChanged(GuiMessage msg);
        public event DelegateOnGuiUnitChanged OnGuiUnitChanged;

        /// <summary>
        /// The message is always delivered locally first; it goes to the core only when sendToCore
        /// is true.
        /// </summary>
        protected internal void GuiUnitChanged(EnumGuiUnitChangeType changeType, OnCoreUnitChangedArgs cuChangedArgs = null, bool sendToCore = false)
        {
            GuiMessage msg = new GuiMessage(this, changeType, cuChangedArgs);
            GuiUnitChanged(msg);

            if (sendToCore)
                SendCoreMsgOnGuiUnitChanged(msg);
        }

        protected virtual void SendCoreMsgOnGuiUnitChanged(GuiMessage msg)
        {
        }

        /// <summary>
        /// Order: own processing, own event, then the measurement's processing and event. The
        /// second step is skipped when Measurement is null, as after Dispose, or when this unit is
        /// itself the measurement.
        /// </summary>
        private void GuiUnitChanged(GuiMessage msg)
        {
            ProcessOnLocalChanged(msg);
            EmitOnGuiUnitChanged(msg);

            if (Measurement != null && Measurement != this)
            {
                Measurement.ProcessOnLocalChanged(msg);
                Measurement.EmitOnGuiUnitChanged(msg);
            }
        }

        protected void EmitOnGuiUnitChanged(GuiMessage msg)
        {
            if (OnGuiUnitChanged != null)
                OnGuiUnitChanged(msg);
        }


        protected virtual void ProcessOnLocalChanged(GuiMessage msg)
        {
        }

        #endregion


        #region GUI команды

        /// <summary>
        /// Cleared in Dispose.
        /// </summary>
        [Browsable(false)]
        public GuiCommand RunCMD { get; protected set; }

        /// <summary>
        /// Returns the live list, so callers can add or remove commands directly.
        /// </summary>
        [Browsable(false)]
        public List<GuiCommand> Commands
        {
            get
            {
                return _Commands;
            }
        }

        /// <summary>
        /// Returns the first command of type T, or null.
        /// </summary>
        public GuiCommand GetGuiCommand<T>()
        {
            return _Commands.Find(cmd => cmd is T);
        }

        /// <summary>
        /// Called from the base constructor.
        /// </summary>
        protected virtual void AddDefaultCommands()
        {
        }
        #endregion


        #region LinkGui

        /// <summary>
        /// Runs BindBefore on this unit, binds the whole subtree, then runs BindAfter, so BindAfter
        /// sees all descendants already bound.
        /// </summary>
        public void BindAll()
        {
            this.BindBefore();

            foreach (var child in _Childs)
                child.BindAll();

            this.BindAfter();
        }

        protected virtual void BindBefore()
        {
        }

        protected virtual void BindAfter()
        {
        }

        /// <summary>
        /// Linking is refused by default; AddLink does nothing.
        /// </summary>
        [Browsable(false)]
        public virtual bool CanLinked
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanAcceptLink(GuiUnit linkedGuiUnit)
        {
            return false;
        }

        public virtual void AddLink(GuiUnit linkedGuiUnit)
        {
        }
        #endregion


        #region Drag & Drop Section
        /// <summary>
        /// Key under which GetIDataObject stores the unit and GetFromIDataObject reads it back.
        /// </summary>
        public const string DragAndDropFormat = "GuiUnitObject";

        /// <summary>
        /// Returns null when the data holds no GuiUnit under this format.
        /// </summary>
        public static GuiUnit GetFromIDataObject(IDataObject dataObject)
        {
            return dataObject.GetData(DragAndDropFormat) as GuiUnit;
        }

        public IDataObject GetIDataObject()
        {
            return new DataObject(DragAndDropFormat, this);
        }
        #endregion


        #region IComponent section
        /// <summary>
        /// Routes IComponent.Disposed to the event of the base class.
        /// </summary>
        event EventHandler IComponent.Disposed
        {
            add
            {
                base.Disposed += value;
            }

            remove
            {
                base.Disposed -= value;
            }
        }
        #endregion


        #region Icons

        /// <summary>
        /// Uses ActiveIcon while ActiveIconCondtion is true, which is the default, and InactiveIcon
        /// otherwise.
        /// </summary>
        [Browsable(false)]
        public Image Icon
        {
            get
            {
                if (ActiveIconCondtion)
                    return ActiveIcon;
                return InactiveIcon;
            }
        }

        protected virtual bool ActiveIconCondtion
        {
            get
            {
                return true;
            }
        }

        [Browsable(false)]
        public virtual Image ActiveIcon
        {
            get
            {
                return _DefaultIcon;
            }
        }


        [Browsable(false)]
        public virtual Image InactiveIcon
        {
            get
            {
                return _DefaultIcon;
            }
        }

        /// <summary>
        /// Returns null for a null source. Otherwise it returns a new bitmap the same size as the
        /// source, drawn greyed over backGround; the caller owns the returned image.
        /// </summary>
        public static Image DisableIcon(Image sourceIcon, Color backGround)
        {
            if (sourceIcon == null)
                return null;

            Image disableImage = new Bitmap(sourceIcon);
            using (Graphics gr = Graphics.FromImage(disableImage))
            {
                ControlPaint.DrawImageDisabled(gr, sourceIcon, 0, 0, backGround);
            }

            return disableImage;
        }
        #endregion

        #region UITypeEditors support

        /// <summary>
        /// Each read makes a new PropertyGridVerbSite; setting it throws.
        /// </summary>
        [Browsable(false)]
        public ISite Site
        {
            get
            {
                return new PropertyGridVerbSite(this);
            }

            set
            {
                throw new NotSupportedException("Property is Read Only");
            }
        }

        #endregion
    }
}
