/*
 * Builds a WinForms drop-down menu tree out of a flat list of ItemInfo entries whose Group strings
 * are slash-separated paths, and keeps tri-state check marks in sync across that tree. The
 * constructor copies the list, creates one GroupInfo per distinct path (parents first, keyed by
 * full path) and computes each group's initial check state from its children. AppendMenuItemsTo
 * then materializes the root ToolStripItems, while each group builds most of its sub-items only
 * when its drop-down first opens. Mouse presses and Space/Enter funnel into MenuItem_Clicked,
 * which asks OnBeforeItemCheck, checks or unchecks the entry, propagates states down to children
 * and up to ancestors, then raises OnAfterItemCheck. Static helpers pad digit runs for natural
 * sort keys, split escaped group paths and dispose menus recursively.
 */
using System.Windows.Forms;
using System.Drawing;

using System.Collections;
using System.Collections.Generic;
using System;

using Altalia.Globalization;

namespace Altalia.Menu
{
	/// <summary>
	/// Класс, который строит из набора строк иерархическое меню.
	/// </summary>
	/// <example>
	/// <code>
	/// public static void Create(ToolStripDropDownMenu menu, string[] menuItems, bool closeOnItemClick)
	/// {
	/// 	if(menu == null)
	/// 		return;
	///
	/// 	menu.Items.Clear();
	/// 	if((menuItems == null) || (menuItems.Length == 0))
	/// 		return;
	///
	/// 	List&lt;MenuBuilder.ItemInfo&gt; menuInfos = new List&lt;MenuBuilder.ItemInfo&gt;();
	/// 	foreach(string s in menuItems)
	/// 	{
	/// 		if(s == null)
	/// 			continue;
	///
	/// 		switch(s)
	/// 		{
	/// 			case "-":
	/// 				menuInfos.Add(new MenuBuilder.ItemInfo(null, s, ""));
	/// 				continue;
	/// 			case "--":	// separator, but doesn't close menu. This hack is used only to create group.
	/// 				menuInfos.Add(new MenuBuilder.ItemInfo(null, "-", s));
	/// 				continue;
	/// 			case "":
	/// 				continue;
	/// 		}
	/// 		
	/// 		int lastSlashIndex = s.LastIndexOf('/');
	/// 		string groupName = (lastSlashIndex &gt;= 0) ? s.Substring(0, lastSlashIndex).TrimEnd('/') : null;
	/// 		string itemName = (lastSlashIndex &gt;= 0) ? s.Substring(lastSlashIndex + 1) : s;
	/// 		menuInfos.Add(new MenuBuilder.ItemInfo(null, itemName, groupName));
	/// 	}
	/// 
	/// 	MenuBuilder builder = new MenuBuilder(menuInfos, closeOnItemClick);
	/// 	builder.AppendMenuItemsTo(menu);
	/// }
	/// </code>
	/// </example>
	public class MenuBuilder
	{
		/// <summary>
		/// Fallback images: item entries use _defaultItemImage when their own Image is null; groups
		/// always show _defaultGroupImage.
		/// </summary>
		private readonly Image _defaultItemImage;
		private readonly Image _defaultGroupImage;
		/// <summary>
		/// BuildMenu walks this list in the order it was given, so that order fixes the order of
		/// entries inside each level.
		/// </summary>
		private readonly List<ItemInfo> _items;
		/// <summary>
		/// Top-level entries (root items and top-level groups) in the order they were first met;
		/// RootMenuItems turns each into a ToolStripItem.
		/// </summary>
		private readonly List<MenuItemInfo> _root;
		
		/// <summary>
		/// Shared by all builders and filled once by InitializeLocalizations; null until the first
		/// builder or CreateCloseMenuItem call.
		/// </summary>
		private static LocalizSentence localiz_CloseThisMenu_Text = null;

		private readonly bool _closeOnItemClick;
		/// <summary>
		/// Every group created so far, keyed by its full normalized path such as "A/B" and compared
		/// ordinally, so "a" and "A" are separate groups.
		/// </summary>
		private readonly SortedList<string, GroupInfo> _menuGroups;

		
		public MenuBuilder(List<ItemInfo> items, bool closeOnItemClick) : this(items, closeOnItemClick, null, null)
		{
		}
		/// <summary>
		/// When false, the builder's OnItemStateChanged, OnBeforeItemCheck and OnAfterItemCheck are
		/// not raised (the before-check hook then allows every change), and ItemInfo.CheckItem
		/// skips the item's own OnItemStateChanged callback.
		/// </summary>
		public bool EventsEnabled = true;
		public MenuBuilder(List<ItemInfo> items, bool closeOnItemClick, Image defaultItemImage, Image defaultGroupImage)
		{
			InitializeLocalizations();

			_root = new List<MenuItemInfo>();
			_menuGroups = new SortedList<string, GroupInfo>(StringComparer.Ordinal);

			// The list is copied so later changes to the caller's list don't alter the tree; the
			// ItemInfo objects themselves are shared and get their ParentGroup and ParentBuilder
			// overwritten.
			_items = new List<ItemInfo>(items);

			_closeOnItemClick = closeOnItemClick;

			_defaultItemImage = defaultItemImage;
			_defaultGroupImage = defaultGroupImage;

			// The whole ItemInfo/GroupInfo tree is built here, but root groups and group children
			// get ToolStrip objects only later, in RootMenuItems and on drop-down opening.
			BuildMenu();
		}
		public Image DefaultItemImage { get { return _defaultItemImage; } }
		public Image DefaultGroupImage { get { return _defaultGroupImage; } }

		public IList<ItemInfo> Items
		{
			get
			{
				// Read-only view over the builder's copy; the entries themselves can still be
				// changed through their public setters.
				return _items.AsReadOnly();
			}
		}
		internal ToolStripItem[] RootMenuItems
		{
			get
			{
				// Each call builds a fresh array but reuses ToolStrip objects: CreateMenuItem
				// returns early once an entry already has one, so root items created in AddItem
				// come back unchanged and a group gets its ToolStripMenuItem on the first call.
				ToolStripItem[] items = new ToolStripItem[_root.Count];
				for (int i = 0; i < _root.Count; i++)
				{
					if (_root[i] == null)
					{
						items[i] = new ToolStripSeparator();
						continue;
					}
					_root[i].CreateMenuItem();
					items[i] = _root[i].MenuItem;
				}
				return items;
			}
		}
		
		public void AppendMenuItemsTo(ToolStripDropDown target)
		{
			((ToolStrip)target).Items.AddRange(RootMenuItems);
			// Removing before adding keeps a single subscription when the same target receives
			// items more than once.
			target.KeyDown -= Menu_KeyDown;
			target.KeyDown += Menu_KeyDown;
			// In stay-open mode the Closing handler cancels closes caused by item clicks, so
			// several entries can be toggled before the menu closes.
			if (!_closeOnItemClick)
			{
				target.Closing -= Menu_Closing;
				target.Closing += Menu_Closing;
			}
		}
		private static void InitializeLocalizations()
		{
			// Checked under a lock on the shared LocalizationMan instance so concurrent first
			// callers create the sentence only once.
			lock (LocalizationMan.Inst)
			{
				if (localiz_CloseThisMenu_Text != null) { return; }
				localiz_CloseThisMenu_Text = new LocalizSentence(
					"en", "Close this menu",
					"ru", "Закрыть меню",
					"de", "Menü schließen"
						);
			}
		}
		/// <summary>
		/// Appends a localized close entry and a separator after target's current items; clicking
		/// the entry closes the menu passed to the LocalizedMenuItem. Call it before
		/// AppendMenuItemsTo to put it first.
		/// </summary>
		public static void CreateCloseMenuItem(ToolStripDropDown target)
		{
			InitializeLocalizations();

			ToolStripMenuItem _menuItemClose = new LocalizedMenuItem(localiz_CloseThisMenu_Text, target);
			_menuItemClose.Name = "_menuItemClose";
			_menuItemClose.Click += OnClickCloseMenuItem;
			((ToolStrip)target).Items.Add(_menuItemClose);
			((ToolStrip)target).Items.Add(new ToolStripSeparator());
		}

		public bool CloseOnItemClick
		{
			get
			{
				return _closeOnItemClick;
			}
		}

		private void BuildMenu()
		{
			// Clearing both collections lets the tree be rebuilt from _items without stale groups.
			_root.Clear();
			_menuGroups.Clear();

			// Each item's group path is resolved, creating any missing groups, before the next
			// item, so groups appear in the order their first item appears.
			foreach (ItemInfo item in _items)
			{
				AddItem(item);
			}
			// Check states are computed after the whole tree exists, since a group derives its
			// state from all of its children.
			for (int i = 0; i < _root.Count; i++)
			{
				_root[i].InitCheckStateRecursive();
			}
		}
		private void AddItem(ItemInfo itemInfo)
		{
			// Normalizes the item's Group (CR/LF removed, one outer slash stripped); a null or
			// empty result places the item at the root.
			string groupName = ParseGroupName(itemInfo.Group);

			GroupInfo parentGroup = GetGroup(groupName);

			itemInfo.ParentGroup = parentGroup;
			itemInfo.ParentBuilder = this;

			if (parentGroup == null)
			{
				// Root items get their ToolStripMenuItem now; items inside groups wait until their
				// group creates them.
				itemInfo.CreateMenuItem();
				_root.Add(itemInfo);
			}
			else
			{
				parentGroup.AddSubItem(itemInfo);
			}
			// Appends the builder's handler to the item's own callback field, so
			// ItemInfo.CheckItem also notifies the builder's OnItemStateChanged subscribers.
			itemInfo.OnItemStateChanged += _OnItemStateChanged;
		}

		/// <summary>
		/// Returns the existing group for a full path or creates it together with any missing
		/// ancestors; an empty path means the root and yields null.
		/// </summary>
		private GroupInfo GetGroup(string groupName)
		{
			if (string.IsNullOrEmpty(groupName)) { return null; }

			GroupInfo menuGroup = null;
			if (!_menuGroups.TryGetValue(groupName, out menuGroup))
			{
				menuGroup = AddGroup(groupName);
			}
			return menuGroup;
		}
		/// <summary>
		/// Example for "A/B/C" with nothing built: SplitGroupName gives parent "A/B" and short name
		/// "C"; GetGroup("A/B") recurses into AddGroup("A/B") and then AddGroup("A"), whose parent
		/// part is "" so "A" goes into _root; "B" is added under "A" and "C" under "B", each keyed
		/// by its full path.
		/// </summary>
		private GroupInfo AddGroup(string groupName)
		{
			if (string.IsNullOrEmpty(groupName)) { return null; }

			string parentGroupName, shortGroupName;
			SplitGroupName(groupName, out parentGroupName, out shortGroupName);

			// Ancestors are created and registered before this group, so a parent's SubItems lists
			// its subgroups in creation order.
			GroupInfo parentGroup = GetGroup(parentGroupName);
			
			GroupInfo menuGroup = new GroupInfo(shortGroupName, parentGroup, this);
			
			// Keyed by the full path, not the short name, so "X/Open" and "Y/Open" are distinct
			// groups; GetGroup's lookup keeps the same key from being added twice.
			_menuGroups.Add(groupName, menuGroup);

			if (parentGroup == null)
			{
				_root.Add(menuGroup);
			}
			else
			{
				parentGroup.AddSubItem(menuGroup);
			}
			return menuGroup;
		}

		private static void OnClickCloseMenuItem(object sender, EventArgs e)
		{
			LocalizedMenuItem menuItem = sender as LocalizedMenuItem;
			if (menuItem != null)
			{
				// ParentMenu is the drop-down handed to the LocalizedMenuItem constructor in
				// CreateCloseMenuItem.
				menuItem.ParentMenu.Close();
			}
		}
		private static void Menu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			// Only closes caused by clicking an item are cancelled; closes from Escape, focus loss
			// or an explicit Close call still go through.
			if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked) { return; }
			e.Cancel = true;
		}
		/// <summary>
		/// Space or Enter toggles the highlighted entry through MenuItem_Clicked, the same path the
		/// MouseDown handlers use.
		/// </summary>
		internal static void Menu_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Space && e.KeyCode != Keys.Enter) { return; }

			ToolStripDropDown menu = sender as ToolStripDropDown;
			if (menu == null) { return; }
			if (menu.Items.Count == 0) { return; }

			ToolStripItem selItem = null;
			foreach (ToolStripItem item in menu.Items)
			{
				if (item == null) { continue; }
				if (!item.Selected) { continue; }
				selItem = item;
				break;
			}
			// With nothing highlighted, the first item's owning group stands in, so the key
			// toggles that whole submenu; in a root-level menu there is no such group and the key
			// is ignored.
			if (selItem == null)
			{
				MenuItemInfo firstItem = menu.Items[0].Tag as MenuItemInfo;
				if (firstItem == null) { return; }
				if (firstItem.ParentGroup == null) { return; }
				selItem = firstItem.ParentGroup.MenuItem;
			}

			MenuItemInfo selItemInfo = selItem.Tag as MenuItemInfo;
			if (selItemInfo != null)
			{
				// A null MouseEventArgs means a plain toggle: checked when the entry is currently
				// Unchecked, otherwise unchecked.
				selItemInfo.MenuItem_Clicked(null);
			}
			else
			{
				// Entries whose Tag is not a MenuItemInfo fall back to their normal Click
				// handling.
				selItem.PerformClick();
			}
		}


		#region event OnItemStateChanged
		public event ItemStateChangedDelegate OnItemStateChanged;
		public delegate void ItemStateChangedDelegate(ItemInfo itemInfo);
		/// <summary>
		/// Wired into every ItemInfo by AddItem and invoked from ItemInfo.CheckItem.
		/// </summary>
		internal void _OnItemStateChanged(ItemInfo itemInfo)
		{
			if (!EventsEnabled) { return; }
			if (OnItemStateChanged != null) { OnItemStateChanged(itemInfo); }
		}
		#endregion
		
		#region event OnBeforeItemCheck
		public event BeforeItemCheckDelegate OnBeforeItemCheck;
		public delegate bool BeforeItemCheckDelegate(MenuItemInfo itemInfo, bool check);
		/// <summary>
		/// A false result vetoes the change in MenuItem_Clicked; with events disabled or no
		/// subscriber every change is allowed. With several subscribers only the last handler's
		/// result is returned.
		/// </summary>
		internal bool _OnBeforeItemCheck(MenuItemInfo itemInfo, bool check)
		{
			if (!EventsEnabled) { return true; }
			if (OnBeforeItemCheck != null) { return OnBeforeItemCheck(itemInfo, check); }
			return true;
		}
		#endregion

		#region event OnAfterItemCheck
		public event AfterItemCheckDelegate OnAfterItemCheck;
		public delegate void AfterItemCheckDelegate(MenuItemInfo itemInfo);
		/// <summary>
		/// Raised once per click, after the clicked entry and all affected parents and children
		/// have been updated.
		/// </summary>
		internal void _OnAfterItemCheck(MenuItemInfo itemInfo)
		{
			if (!EventsEnabled) { return; }
			if (OnAfterItemCheck != null) { OnAfterItemCheck(itemInfo); }
		}
		#endregion

		#region [public] {methods}
		public GroupInfo GetMenuGroup(string groupName)
		{
			// The lookup uses groupName exactly as passed, so it must already be the normalized
			// full path ("A/B", not "/A/B/"); the parsed form only serves to reject root names.
			if (string.IsNullOrEmpty(ParseGroupName(groupName))) { return null; }

			GroupInfo menuGroup = null;
			if (!_menuGroups.TryGetValue(groupName, out menuGroup))
			{
				return null;
			}
			return menuGroup;
		}
		public ItemInfo GetMenuItemInfo(ToolStripMenuItem menuItem)
		{
			// menuItem must not be null; CreateMenuItem puts the owning info object into its Tag,
			// and groups are filtered out so only leaf items come back.
			MenuItemInfo itemInfo = menuItem.Tag as MenuItemInfo;
			if (itemInfo == null) { return null; }
			if (itemInfo.IsGroup) { return null; }
			return itemInfo as ItemInfo;
		}
		#endregion

		#region {internal static methods}
		/// <summary>
		/// Examples: "/A/B/" becomes "A/B"; "//A" keeps its escaped leading slash; "/" becomes "".
		/// At most one slash is stripped at each end, and only when it is not part of a "//" pair.
		/// </summary>
		private static string ParseGroupName(string groupName)
		{
			if (string.IsNullOrEmpty(groupName)) { return groupName; }
			groupName = groupName.Replace("\r", "");
			groupName = groupName.Replace("\n", "");
			if (groupName.Length > 1)
			{
				if (groupName[0] == '/' && groupName[1] != '/')
				{
					groupName = groupName.Remove(0, 1);
				}
				if (groupName[groupName.Length - 1] == '/' && groupName[groupName.Length - 2] != '/')
				{
					groupName = groupName.Remove(groupName.Length - 1, 1);
				}
			}
			else if (groupName == "/")
			{
				groupName = "";
			}
			return groupName;
		}
		public static void SplitGroupName(string groupName, out string parentGroupName, out string shortGroupName)
		{
			// "//" is an escaped literal slash: replacing it with the same-length "__" hides it
			// from LastIndexOf while keeping indexes valid in the original string. Example: in
			// "Files//Docs/Old" the last real slash is at index 11, giving parent "Files//Docs"
			// and short name "Old".
			int beginOfSubLevelIndex = groupName.Replace("//", "__").TrimEnd('/').LastIndexOf('/');
			// An index of 0 (a leading slash) or -1 means there is no parent, so the parent part
			// is "" and the whole name is the short name.
			parentGroupName = beginOfSubLevelIndex > 0 ? groupName.Substring(0, beginOfSubLevelIndex) : "";
			shortGroupName = beginOfSubLevelIndex > 0 ? groupName.Remove(0, beginOfSubLevelIndex + 1) : groupName;
			// Unescapes the short name for display: from "A/B//C" the short name "B//C" becomes
			// "B/C".
			shortGroupName = shortGroupName.Replace("//", "/").TrimEnd('/');
		}
		#endregion
		#region {MenuAid methods}
		/// <summary>
		/// Hides the menu, disposes every item and nested drop-down item from the last index down,
		/// then empties the collection; dispose also disposes the drop-down itself. Null or already
		/// disposed menus are ignored.
		/// </summary>
		public static void DestroyMenu(ToolStripDropDown menu, bool dispose)
		{
			if (menu == null || menu.IsDisposed) { return; }
			menu.Visible = false;
			for (int i = menu.Items.Count - 1; i >= 0; i--)
			{
				RecursiveDispose(menu.Items[i]);
			}
			menu.Items.Clear();
			if (dispose) { menu.Dispose(); }
		}
		/// <summary>
		/// Children are disposed before their owner, and the owner's DropDownItems is cleared
		/// before the owner itself is disposed.
		/// </summary>
		private static void RecursiveDispose(ToolStripItem menu)
		{
			ToolStripItem menu2 = menu;
			ToolStripDropDownItem contextMenu = menu2 as ToolStripDropDownItem;
			if (contextMenu != null)
			{
				for (int i = contextMenu.DropDownItems.Count - 1; i >= 0; i--)
				{
					RecursiveDispose(contextMenu.DropDownItems[i]);
				}
				contextMenu.DropDownItems.Clear();
			}
			menu.Dispose();
		}
		#endregion
		/// <summary>
		/// Длина группы цифр, котоаря распознается как число для сортировки имён. По умолчанию 12.
		/// </summary>
		public static int SortNameNumberPadding
		{
			get { return _sortNameNumberPadding; }
			// Changing the width empties the shared cache, since cached keys were padded with the
			// old width.
			set
			{
				if (_sortNameNumberPadding != value)
				{
					_sortNameNumberPadding = value;
					SortNameCache.Clear();
				}
			}
		}
		private static int _sortNameNumberPadding = 12;

		/// <summary>
		/// Static and shared by all builders; entries are removed only when SortNameNumberPadding
		/// changes, so it grows with every distinct name sorted.
		/// </summary>
		private static readonly Dictionary<string, string> SortNameCache = new Dictionary<string, string>();

		/// <summary>
		/// Возвращает сортируемое имя.
		/// Numbers are padded with zeros up to SortNameNumberPadding digits to be compared as String.
		/// </summary>
		public static string GetSortName(string name)
		{
			// Null and empty names are returned as they are and never cached.
			if (string.IsNullOrEmpty(name)) { return name; }
			string ret;
			if (!SortNameCache.TryGetValue(name, out ret))
			{
				SortNameCache.Add(name, ret = GetSortName(name, _sortNameNumberPadding));
			}
			return ret;
		}
		/// <summary>
		/// Возвращает сортируемое имя
		/// Numbers are padded with zeros up to padLeft digits to be compared as String.
		/// </summary>
		public static string GetSortName(string name, int padLeft)
		{
			// A width below 2 would never add zeros, so the name is returned unchanged.
			if (string.IsNullOrEmpty(name) || padLeft < 2)
			{
				return name;
			}
			int i = 0;
			// Each pass finds the next run of digits and left-pads it with zeros to padLeft
			// digits; runs already that long or longer stay unchanged. Example with padLeft 4:
			// "Item7b12" becomes "Item0007b0012", and "Item2" and "Item10" become "Item0002" and
			// "Item0010", so ordinal comparison puts 2 before 10.
			do
			{
				int digBegin = -1;
				// The scan stops one past the first digit found, so i already points at the second
				// character of the run.
				while (digBegin < 0 && i < name.Length)
				{
					if (char.IsDigit(name[i]))
					{
						digBegin = i;
					}
					i++;
				}
				if (digBegin < 0)
				{
					break;
				}
				while (i < name.Length && char.IsDigit(name[i]))
				{
					i++;
				}
				int padAmount = i - digBegin;
				if (padAmount < padLeft)
				{
					name = name.Insert(digBegin, "".PadLeft(padLeft - padAmount, '0'));
					// Moves i past the inserted zeros so the scan resumes right after the padded
					// run.
					i += (padLeft - padAmount);
				}
			} while (true);
			return name;
		}


		#region [class] MenuItemInfo
		/// <summary>
		/// Если от этого класса унаследоваться невсить меню. MenuBuilder не может отображать ни один класс не унаследованный от этого.
		/// </summary>
		public abstract class MenuItemInfo
		{
			/// <summary>
			/// Set by AddItem or GroupInfo's constructor; null until the entry belongs to a
			/// builder, while MenuItem_Clicked requires it.
			/// </summary>
			private MenuBuilder _parentBuilder = null;
			private GroupInfo _parentGroup = null;
			public abstract bool IsGroup { get; }
			public abstract int TotalSubItemsCount {get;}

			protected ToolStripMenuItem _menuItem = null;

			/// <summary>
			/// CreateMenuItem returns early once its ToolStrip object exists, because
			/// RootMenuItems, AddItem and the group drop-down code may all call it.
			/// </summary>
			internal abstract void CreateMenuItem();
			/// <summary>
			/// Leaf items report only Checked or Unchecked; groups may also report Indeterminate.
			/// </summary>
			internal abstract CheckState CheckState { get; }
			internal abstract CheckState InitCheckStateRecursive();
			/// <summary>
			/// updateParent false is used when a group pushes a state down to its children, so the
			/// group refreshes its ancestors once instead of once per child.
			/// </summary>
			internal abstract void CheckItem(bool check, bool updateParent);

			public MenuBuilder ParentBuilder { get { return _parentBuilder; } internal set { _parentBuilder = value; } }
			internal GroupInfo ParentGroup { get { return _parentGroup; } set { _parentGroup = value; } }

			#region [cols + default values] {ForeColor, BackColor, Font}

			/// <summary>
			/// Kept even before the ToolStripItem exists and copied onto it by CreateMenuItem.
			/// </summary>
			private Color _foreColor = MenuItemInfo.DefaultForeColor;
			private Color _backColor = MenuItemInfo.DefaultBackColor;
			private Font _font = MenuItemInfo.DefaultFont;

			public static readonly Color DefaultForeColor = SystemColors.ControlText;
			public static readonly Color DefaultBackColor = SystemColors.Control;
			public static readonly Font DefaultFont = SystemFonts.MenuFont;
			#endregion

			/// <summary>
			/// Null until CreateMenuItem runs; SeparatorItemInfo overrides it to return its
			/// separator instead.
			/// </summary>
			internal virtual ToolStripItem MenuItem { get { return _menuItem; } }
			public void CheckItem(bool check)
			{
				this.CheckItem(check, true);
			}
			internal void MenuItem_Clicked(MouseEventArgs e)
			{
				// In close-on-click mode a group's own entry only opens its submenu and never
				// toggles.
				if (_parentBuilder.CloseOnItemClick && this is GroupInfo) { return; }

				bool check;
				// A right mouse button always unchecks; any other press, or the keyboard with a
				// null e, toggles. Example: an Indeterminate group is not Unchecked, so a left
				// press unchecks it and all its children.
				if (e != null && (e.Button & MouseButtons.Right) != 0)
				{
					check = false;
				}
				else
				{
					check = this.CheckState == CheckState.Unchecked;
				}
				// When a subscriber vetoes, nothing changes and OnAfterItemCheck is not raised
				// either.
				if (!_parentBuilder._OnBeforeItemCheck(this, check)) { return; }

				this.CheckItem(check, true);

				_parentBuilder._OnAfterItemCheck(this);
			}


			#region [public] {Color, Font} BackColor, ForeColor, Font
			public Color ForeColor
			{
				get
				{
					return _foreColor;
				}
				set
				{
					// An equal value does nothing; otherwise an existing menu item is updated and
					// repainted at once.
					if (_foreColor == value) { return; }
					_foreColor = value;
					if (_menuItem != null)
					{
						_menuItem.ForeColor = value;
						_menuItem.Invalidate();
					}
				}
			}
			public Color BackColor
			{
				get
				{
					return _backColor;
				}
				set
				{
					if (_backColor == value) { return; }
					_backColor = value;
					if (_menuItem != null)
					{
						_menuItem.BackColor = value;
						_menuItem.Invalidate();
					}
				}
			}
			public Font Font
			{
				get
				{
					return _font;
				}
				set
				{
					if (_font.Equals(value)) { return; }
					_font = value;
					if (_menuItem != null)
					{
						_menuItem.Font = value;
						_menuItem.Invalidate();
					}
				}
			}


			#endregion

			/// <summary>
			/// Copies only the appearance fields; ItemInfo.CopyTo adds its own state on top.
			/// </summary>
			protected void CopyTo(MenuItemInfo target)
			{
				target._foreColor = _foreColor;
				target._backColor = _backColor;
				target._font = _font;
			}
		}
		#endregion


		#region [class] ItemInfo : MenuItemInfo
		/// <summary>
		/// Пункт меню, который может быть отмечен.
		/// </summary>
		public class ItemInfo : MenuItemInfo
		{
			#region [public] {Tag, OnItemStateChanged, IsGroup, TotalSubItemsCount} Tag, OnItemStateChanged, IsGroup, TotalSubItemsCount
			/// <summary>
			/// Данные, которые будут привязаны к пункту меню.
			/// </summary>
			public object Tag;
			
			/// <summary>
			/// Multicast callback invoked by CheckItem when a state change is requested; AddItem
			/// appends the builder's handler to whatever is already assigned.
			/// </summary>
			public ItemStateChangedDelegate OnItemStateChanged;

			public override bool IsGroup { get { return false; } }
			/// <summary>
			/// Counts as one leaf when a group sums TotalSubItemsCount.
			/// </summary>
			public override int TotalSubItemsCount { get { return 1; } }
			#endregion



			/// <summary>
			/// Создаёт пункт меню
			/// </summary>
			/// <param name="name">Имя пункта меню</param>
			/// <param name="group">Группа, в которой находится пункт меню (пусто для корня меню)</param>
			public ItemInfo(object tag, string name, string group)
				: this(tag, name, group, false)
			{
			}

			private string _name;
			private string _group;

			#region [protected] {_checked, _image, _toolTipText, _enabled, _checkColor}
			protected bool _checked = false;
			protected Image _image = null;
			protected string _toolTipText = "";
			protected bool _enabled = true;
			/// <summary>
			/// Color.Empty means no custom painting; any other color makes the item paint its own
			/// check area in that color.
			/// </summary>
			protected Color _checkColor = Color.Empty;
			#endregion


			public List<ItemInfo> Associations = new List<ItemInfo>();
			public ItemInfo(object tag, string name, string group, bool isChecked)
			{
				this.Tag = tag;
				this.Name = name;
				this.Group = group;
				this.Checked = isChecked;
			}
			/// <summary>
			/// The clone copies tag, name, group, appearance and state but no callbacks and no
			/// builder or group links, so it is unattached until added to a builder.
			/// </summary>
			public virtual ItemInfo Clone()
			{
				ItemInfo ret = new ItemInfo(Tag, Name, Group);
				CopyTo(ret);
				return ret;
			}
			protected void CopyTo(ItemInfo target)
			{
				base.CopyTo(target);
				target._enabled = _enabled;
				target._checked = _checked;
				target._checkColor = _checkColor;
				target._toolTipText = _toolTipText;
				target._image = _image;
			}
			#region [public] {Name, Group, FullName, ToolTipText} Name, Group, FullName, ToolTipText
			public string Name
			{
				get { return _name; }
				// All leading and trailing slashes are trimmed, so "/Open/" is stored as "Open".
				internal set { _name = value; if (!string.IsNullOrEmpty(_name)) { _name = _name.TrimStart('/').TrimEnd('/'); } }
			}
			public string Group
			{
				get { return _group; }
				// Same trimming as Name, e.g. "/File/Recent/" is stored as "File/Recent", which
				// the builder splits into nested groups.
				internal set { _group = value; if (!string.IsNullOrEmpty(_group)) { _group = _group.TrimStart('/').TrimEnd('/'); } }
			}
			public string FullName
			{
				// Joins the stored parts with a slash; a root item with a null group gives
				// "/Name".
				get { return _group + "/" + _name; }
			}
			public string ToolTipText
			{
				get
				{
					return _toolTipText;
				}
				set
				{
					if (_toolTipText == value) { return; }
					_toolTipText = value;
					if (_menuItem == null) { return; }
					_menuItem.ToolTipText = value;
				}
			}

			#endregion

			public bool Checked
			{
				get
				{
					return _checked;
				}
				// Internal so outside code changes the state through CheckItem, which also updates
				// parent groups and raises events.
				internal set
				{
					if (_checked == value) { return; }
					_checked = value;
					if (_menuItem != null)
					{
						_menuItem.Checked = value;
						_menuItem.Invalidate();
					}
				}
			}
			public bool Enabled
			{
				get
				{
					return _enabled;
				}
				set
				{
					if (_enabled == value) { return; }
					_enabled = value;
					if (_menuItem == null) { return; }
					_menuItem.Enabled = value;
					_menuItem.Invalidate();
				}
			}
			public Color CheckColor
			{
				get
				{
					return _checkColor;
				}
				set
				{
					if (_checkColor == value) { return; }
					// Before the menu item exists the color is only stored; CreateMenuItem
					// attaches the Paint handler later if the color is not empty.
					if (_menuItem == null)
					{
						_checkColor = value;
						return;
					}
					// The Paint handler is attached or removed only when the color switches
					// between empty and non-empty, so it is never subscribed twice.
					if (!_checkColor.IsEmpty && value.IsEmpty) { _menuItem.Paint -= _MenuItem_Paint; }
					else if (_checkColor.IsEmpty && !value.IsEmpty) { _menuItem.Paint += _MenuItem_Paint; }
					_checkColor = value;
					_menuItem.Invalidate();
				}
			}
			public Image Image
			{
				get
				{
					return _image;
				}
				set
				{
					if (_image == value) { return; }
					_image = value;
					if (_menuItem == null) { return; }
					_menuItem.Image = _image;
					_menuItem.Invalidate();
				}
			}

			public override string ToString()
			{
				return FullName;
			}


			#region [public] [class] FullNameComparer
			public class FullNameComparer : IComparer<ItemInfo>
			{
				private readonly bool _itemsBeforeGroups;
				private readonly bool _reverseOrderOfRootItems;
				public FullNameComparer(bool itemsBeforeGroups, bool reverseOrderOfRootItems)
				{
					_itemsBeforeGroups = itemsBeforeGroups;
					_reverseOrderOfRootItems = reverseOrderOfRootItems;
				}
				/// <summary>
				/// Rules in priority order: two root items compare by sort name, reversed on
				/// request; items of the same group compare by sort name; a root item and a grouped
				/// item are ordered by itemsBeforeGroups; items of different groups compare by
				/// their padded group paths.
				/// </summary>
				public int Compare(ItemInfo x, ItemInfo y)
				{
					string xF = x.Group;
					string yF = y.Group;
					bool xIsItem = String.IsNullOrEmpty(xF);
					bool yIsItem = String.IsNullOrEmpty(yF);
					// Both are items
					if (xIsItem && yIsItem)
					{
						if (!_reverseOrderOfRootItems)
						{
							return String.CompareOrdinal(x.SortName, y.SortName);
						}
						else
						{
							return String.CompareOrdinal(y.SortName, x.SortName);
						}
					}
					// Both are in the same group
					if (!xIsItem && !yIsItem && (String.CompareOrdinal(xF, yF) == 0))
					{
						return String.CompareOrdinal(x.SortName, y.SortName);
					}
					// One is group, one is item
					if (xIsItem || yIsItem)
					{
						if (_itemsBeforeGroups == xIsItem)
							return -1;
						else
							return 1;
					}
					string xGroup = x.SortGroup;
					string yGroup = y.SortGroup;
					if (!_itemsBeforeGroups)
					{
						// Without itemsBeforeGroups, when one padded group path contains the other
						// as a substring, the longer one comes first; e.g. an item in "A/B" sorts
						// before an item in "A".
						if (xGroup.Contains(yGroup))
							return -1;
						if (yGroup.Contains(xGroup))
							return 1;
					}
					return String.CompareOrdinal(xGroup, yGroup);
				}
			}
			#endregion

			#region {internal methods}

			internal override void CreateMenuItem()
			{
				if (_menuItem != null) { return; }
				// Built from the stored fields, so values set before creation take effect here.
				_menuItem = new ToolStripMenuItem(_name);
				_menuItem.Tag = this;
				_menuItem.ToolTipText = _toolTipText;
				// The item's own image wins; the builder's default is used only when it is null.
				_menuItem.Image = _image ?? ParentBuilder.DefaultItemImage;
				// Magenta pixels in the image are drawn transparent.
				_menuItem.ImageTransparentColor = Color.Magenta;
				_menuItem.Checked = _checked;
				_menuItem.Enabled = _enabled;
				_menuItem.ForeColor = base.ForeColor;
				_menuItem.BackColor = base.BackColor;
				_menuItem.Font = base.Font;
				if (!_checkColor.IsEmpty)
				{
					_menuItem.Paint += _MenuItem_Paint;
				}
				// Toggling runs on MouseDown through MenuItem_Clicked, which also reads which
				// button was pressed.
				_menuItem.MouseDown += _MenuItem_MouseDown;
			}
			private void _MenuItem_Paint(object sender, PaintEventArgs e)
			{
				if (_checkColor.IsEmpty) { return; }
				Rectangle rect;
				rect = e.ClipRectangle;
				// Fills a 24-pixel-wide strip starting one pixel right of the clip rectangle's
				// left edge with the check color, then draws a 16x16 check box at (5, 3) on top
				// showing the current state.
				rect.X++;
				rect.Width = 24;
				using (Brush brush = new SolidBrush(_checkColor))
				{
					e.Graphics.FillRectangle(brush, rect);
				}
				ControlPaint.DrawCheckBox(e.Graphics, 5, 3, 16, 16, _checked ? ButtonState.Checked : ButtonState.Normal);
			}
			private void _MenuItem_MouseDown(object sender, MouseEventArgs e)
			{
				MenuItem_Clicked(e);
			}
			/// <summary>
			/// A leaf has no children, so its state is just its Checked flag.
			/// </summary>
			internal override CheckState InitCheckStateRecursive()
			{
				CheckState ret = this.CheckState;
				return ret;
			}
			internal override CheckState CheckState
			{
				get { return _checked ? CheckState.Checked : CheckState.Unchecked; }
			}
			internal override void CheckItem(bool check, bool updateParent)
			{
				// Disabled items ignore every check request, including ones pushed down from their
				// group.
				if (!_enabled) { return; }

				if (_checked != check)
				{
					// In close-on-click mode the stored state never changes, so each click on an
					// unchecked item reaches OnItemStateChanged with check true and the item acts
					// as a command rather than a toggle.
					if (ParentBuilder == null || !ParentBuilder.CloseOnItemClick)
					{
						this.Checked = check;

						// The non-short-circuit & on two booleans gives the same result as &&
						// here; the parent recomputes its state and passes it further up.
						if (ParentGroup != null & updateParent)
						{
							ParentGroup.UpdateParentCheckState(this, true);
						}
					}

					if (ParentBuilder == null || ParentBuilder.EventsEnabled)
					{

						if (OnItemStateChanged != null)
						{
							OnItemStateChanged(this);
						}
					}
				}
			}
			/// <summary>
			/// Padded keys used by FullNameComparer so digit runs compare by numeric value.
			/// </summary>
			internal string SortName { get { return GetSortName(_name); } }
			internal string SortGroup { get { return GetSortName(_group); } }
			#endregion
		}
		#endregion

		#region [class] SeparatorItemInfo : ItemInfo
		/// <summary>
		/// Kept as an ItemInfo named "-" so it sorts and clones like an item, but it renders as a
		/// disabled ToolStripSeparator.
		/// </summary>
		public class SeparatorItemInfo : ItemInfo
		{
			public SeparatorItemInfo(string group)
				: base(null, "-", group, false)
			{
			}
			public override ItemInfo Clone()
			{
				ItemInfo ret = new SeparatorItemInfo(Group);
				CopyTo(ret);
				return ret;
			}
			protected ToolStripSeparator _menuSeparator = null;

			/// <summary>
			/// _menuItem stays null for a separator, so the inherited color, image and check
			/// setters never reach the separator control.
			/// </summary>
			internal override ToolStripItem MenuItem { get { return _menuSeparator; } }

			internal override void CreateMenuItem()
			{
				if (_menuSeparator != null) { return; }
				_menuSeparator = new ToolStripSeparator();
				_menuSeparator.Enabled = false;
				_menuSeparator.Tag = this;
				_menuSeparator.ForeColor = base.ForeColor;
				_menuSeparator.BackColor = base.BackColor;
				// A separator inside a group adds itself to the group's drop-down as soon as it is
				// created, which needs the group's ToolStripMenuItem to exist already.
				if (this.ParentGroup != null)
				{
					((ToolStripMenuItem)this.ParentGroup.MenuItem).DropDownItems.Add(_menuSeparator);
				}
			}
		}
		#endregion

		#region [class] GroupInfo : MenuItemInfo
		public class GroupInfo : MenuItemInfo
		{

			public override bool IsGroup { get { return true; } }
			/// <summary>
			/// Counts leaf entries, items and separators alike, across all nested subgroups; an
			/// empty group gives 0.
			/// </summary>
			public override int TotalSubItemsCount { get{ int count = 0;
				foreach (MenuItemInfo item in this._subItems)
				{
					if (item != null)
					{
						count += item.TotalSubItemsCount;
					}
				}
				return count;
				}
			}

			/// <summary>
			/// Создаёт группу меню
			/// </summary>
			/// <param name="name">Имя группы меню</param>
			public GroupInfo(string name, GroupInfo parentGroup, MenuBuilder parentBuilder)
			{
				_name = name;
				ParentGroup = parentGroup;
				ParentBuilder = parentBuilder;
			}
			private readonly string _name;
			public string Name { get { return _name; } }
			
			private CheckState _checkState = CheckState.Unchecked;
			
			/// <summary>
			/// Children in insertion order: subgroups when first created, items as BuildMenu
			/// reaches them.
			/// </summary>
			private List<MenuItemInfo> _subItems = new List<MenuItemInfo>();
			public IList<MenuItemInfo> SubItems
			{
				get
				{
					return _subItems.AsReadOnly();
				}
			}

			/// <summary>
			/// Duplicates are found with List.Contains, so adding the same object again is ignored
			/// and returns false.
			/// </summary>
			internal bool AddSubItem(MenuItemInfo menuInfo)
			{
				if (_subItems.Contains(menuInfo))
				{
					return false;
				}

				_subItems.Add(menuInfo);
				return true;
			}

			internal override void CreateMenuItem()
			{
				if (_menuItem != null) { return; }
				_menuItem = new ToolStripMenuItem(_name);
				_menuItem.Tag = this;
				_menuItem.Image = ParentBuilder.DefaultGroupImage;
				_menuItem.ImageTransparentColor = Color.Magenta;
				_menuItem.CheckState = _checkState;
				_menuItem.ForeColor = base.ForeColor;
				_menuItem.BackColor = base.BackColor;
				_menuItem.Font = base.Font;
				// Only the first child is created now so the entry already has a drop-down to
				// show; the rest are built on first opening by _MenuItem_DropDownOpening.
				if (_subItems.Count > 0)
				{
					_subItems[0].CreateMenuItem();
					((ToolStripMenuItem)_menuItem).DropDown.Items.Add(_subItems[0].MenuItem);
					((ToolStripMenuItem)_menuItem).DropDownOpening += _MenuItem_DropDownOpening;
				}
				// In stay-open mode the submenu also cancels item-click closes, handles
				// Space/Enter, and lets a press on the group entry toggle every child.
				if (!ParentBuilder.CloseOnItemClick)
				{
					((ToolStripMenuItem)_menuItem).DropDown.Closing += _MenuItem_DropDownClosing;
					((ToolStripMenuItem)_menuItem).DropDown.KeyDown += MenuBuilder.Menu_KeyDown;
					_menuItem.MouseDown += _MenuItem_MouseDown;
				}
			}

			/// <summary>
			/// Runs once: it unsubscribes itself, then creates only the children whose MenuItem is
			/// still null, so the first child is not added twice.
			/// </summary>
			private void _MenuItem_DropDownOpening(object sender, EventArgs e)
			{
				((ToolStripMenuItem)_menuItem).DropDownOpening -= _MenuItem_DropDownOpening;
				List<ToolStripItem> items = new List<ToolStripItem>(_subItems.Count);
				foreach (MenuItemInfo menuItemInfo in _subItems)
				{
					if (menuItemInfo.MenuItem == null)
					{
						menuItemInfo.CreateMenuItem();
						items.Add(menuItemInfo.MenuItem);
					}
				}
				((ToolStripMenuItem)_menuItem).DropDownItems.AddRange(items.ToArray());
			}
			private void _MenuItem_DropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
			{
				if (!ParentBuilder.CloseOnItemClick && e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
				{
					e.Cancel = true;
				}
			}

			private void _MenuItem_MouseDown(object sender, MouseEventArgs e)
			{
				ToolStripMenuItem menu = sender as ToolStripMenuItem;
				// Presses on a disabled group entry are ignored.
				if (menu == null || !menu.Enabled) { return; }
				MenuItem_Clicked(e);
			}
			internal override CheckState InitCheckStateRecursive()
			{
				// Indexed by the CheckState value: Unchecked 0, Checked 1, Indeterminate 2.
				int[] statesCount = new int[3];
				foreach (MenuItemInfo item in _subItems)
				{
					if (item == null) { continue; }
					CheckState itemState = item.InitCheckStateRecursive();
					statesCount[(int)itemState]++;
				}
				// Any Indeterminate child, or a mix of Checked and Unchecked, makes the group
				// Indeterminate; all Checked gives Checked; otherwise, including an empty group,
				// Unchecked. Example: children Checked, Checked, Unchecked give Indeterminate.
				if (statesCount[(int)CheckState.Indeterminate] > 0 ||
					statesCount[(int)CheckState.Checked] > 0 && statesCount[(int)CheckState.Unchecked] > 0)
				{
					_SetCheckState(CheckState.Indeterminate);
				}
				else if (statesCount[(int)CheckState.Checked] > 0)
				{
					_SetCheckState(CheckState.Checked);
				}
				else
				{
					_SetCheckState(CheckState.Unchecked);
				}
				return _checkState;
			}



			internal override CheckState CheckState { get { return _checkState; } }

			/// <summary>
			/// Updates the stored state and, once the menu item exists, its visible check mark.
			/// </summary>
			private void _SetCheckState(CheckState checkState)
			{
				if (_checkState == checkState) { return; }
				_checkState = checkState;
				if (_menuItem == null) { return; }
				_menuItem.CheckState = checkState;
				_menuItem.Invalidate();
			}
			/// <summary>
			/// Called by a child whose state changed. Example: a Checked group with children
			/// [Checked, Checked] whose first child becomes Unchecked: the child state differs from
			/// the group, the scan finds the second child still Checked, so the group becomes
			/// Indeterminate and its own parent is asked to update.
			/// </summary>
			internal void UpdateParentCheckState(MenuItemInfo subItem, bool recursive)
			{
				CheckState checkState = subItem.CheckState;
				if (_checkState == checkState) { return; }
				if (checkState != CheckState.Indeterminate)
				{
					// With a single child the group simply takes that child's state.
					if (_subItems.Count > 1)
					{
						// if group has only one item - then parent state is the same item state.
						// if group has more items then check if any item is in another state.
						foreach (MenuItemInfo item in _subItems)
						{
							if (item == null) { continue; }
							if (item.CheckState == checkState) { continue; }
							checkState = CheckState.Indeterminate;
							break;
						}
					}
				}
				// The scan may land on the group's current state, in which case ancestors need no
				// update.
				if (_checkState == checkState) { return; }
				_SetCheckState(checkState);
				if (ParentGroup != null & recursive)
				{
					ParentGroup.UpdateParentCheckState(this, true);
				}
			}

			/// <summary>
			/// Sets this group's state, pushes it down to every child with updateParent false, then
			/// updates ancestors once from this group.
			/// </summary>
			internal override void CheckItem(bool check, bool updateParent)
			{
				CheckState checkState = check ? CheckState.Checked : CheckState.Unchecked;
				if (this._checkState == checkState) { return; }

				_SetCheckState(checkState);
				foreach (MenuItemInfo mii in _subItems)
				{
					if (mii == null) { continue; }
					// Subgroups recurse further down the same way; disabled items keep their own
					// state.
					mii.CheckItem(check, false);
				}

				if (ParentGroup != null & updateParent)
				{
					ParentGroup.UpdateParentCheckState(this, true);
				}
			}
		}
		#endregion
	}
}
