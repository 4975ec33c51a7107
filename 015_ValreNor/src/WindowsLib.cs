/*
 * Provides Windows Forms helpers. They place a window against one edge of a rectangle while
 * keeping it on that screen's working area, save and restore a form's state, size and location in
 * application settings under a name prefix, run repeated garbage collections, read processor load
 * and bring forward another process with the same name. LocateDocking builds four candidate
 * positions with GetDockPlaces and slides them along the docked edge with CorrectPlaces. Through
 * CorrectCorner and ReflectCorner it then switches to the opposite side when the chosen place
 * leaves the working area. StringListSettings and RecentFilesSettings hold a string list, the
 * second kept with the most recent entry first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace ValreNor
{
    /// <summary>
    /// Вспомогательные функции для работы с окнами, формами и настройками приложения
    /// </summary>
    public static class WindowsLib
    {
        /// <summary>
        /// Length of the candidate array. Indices 0 to 3 are cast to EnumCorner, so the four
        /// corners must have those values.
        /// </summary>
        private const int CornerCount = 4;

        public static Point LocateDocking(Rectangle dockRect, Size dockingSize, Orientation orientation, EnumCorner mainCorner = EnumCorner.RightTop)
        {
            return LocateDocking(dockRect, dockingSize, orientation, mainCorner, true);
        }

        /// <summary>
        /// The docked box keeps a 2-pixel gap from dockRect. With correctPos false, the raw
        /// candidate is returned even if it is off screen. Otherwise the working area of the screen
        /// holding dockRect's top-left corner is used: positions are clamped along the docked edge
        /// first, and then the chosen corner may be swapped for its reflection.
        /// </summary>
        public static Point LocateDocking(Rectangle dockRect, Size dockingSize, Orientation orientation, EnumCorner mainCorner, bool correctPos)
        {
            const int margin = 2;
            Point[] places = GetDockPlaces(dockRect, dockingSize, margin, orientation);
            if (!correctPos)
                return places[(int)mainCorner];
            var workingArea = Screen.FromPoint(dockRect.Location).WorkingArea;
            CorrectPlaces(places, workingArea, dockingSize, orientation, margin);
            CorrectCorner(places, workingArea, dockingSize, orientation, margin, mainCorner);
            return places[(int)mainCorner];
        }

        /// <summary>
        /// With Vertical the box sits left or right of the rectangle, so only Y is clamped; with
        /// Horizontal it sits above or below, so only X is clamped. Example: with a working-area
        /// bottom of 1040, a margin of 2, a box height of 100 and Y 980, 980+100 exceeds 1038, so Y
        /// becomes 938.
        /// </summary>
        private static void CorrectPlaces(Point[] places, Rectangle workingArea, Size dockingSize, Orientation orientation, int margin)
        {
            for (int i = 0; i < places.Length; i++)
            {
                if (orientation == Orientation.Vertical)
                {
                    if (places[i].Y + dockingSize.Height > workingArea.Y + workingArea.Height - margin)
                        places[i].Y = workingArea.Y + workingArea.Height - margin - dockingSize.Height;
                    if (places[i].Y < workingArea.Y + margin)
                        places[i].Y = workingArea.Y + margin;
                }
                else
                {
                    if (places[i].X < workingArea.X + margin)
                        places[i].X = workingArea.X + margin;
                    if (places[i].X + dockingSize.Width > workingArea.X + workingArea.Width - margin)
                        places[i].X = workingArea.X + workingArea.Width - margin - dockingSize.Width;
                }
            }
        }

        /// <summary>
        /// Returns the corner on the opposite side of the rectangle. Vertical swaps left and right
        /// and keeps top or bottom; Horizontal swaps top and bottom and keeps left or right. Any
        /// other value comes back unchanged.
        /// </summary>
        private static EnumCorner ReflectCorner(EnumCorner corner, Orientation orientation)
        {
            switch (corner)
            {
                case EnumCorner.LeftBottom:
                    if (orientation == Orientation.Vertical)
                        return EnumCorner.RightBottom;
                    return EnumCorner.LeftTop;
                case EnumCorner.LeftTop:
                    if (orientation == Orientation.Vertical)
                        return EnumCorner.RightTop;
                    return EnumCorner.LeftBottom;
                case EnumCorner.RightBottom:
                    if (orientation == Orientation.Vertical)
                        return EnumCorner.LeftBottom;
                    return EnumCorner.RightTop;
                case EnumCorner.RightTop:
                    if (orientation == Orientation.Vertical)
                        return EnumCorner.LeftTop;
                    return EnumCorner.RightBottom;
            }
            return corner;
        }

        /// <summary>
        /// Checks only the axis across the docked edge. If the chosen place sticks out there, the
        /// reflected place is used without checking that it fits. Example: with Horizontal and
        /// LeftTop at Y 68, where the working area starts at Y 100, 68 is below 102, so the
        /// LeftBottom place under the rectangle is taken.
        /// </summary>
        private static void CorrectCorner(Point[] places, Rectangle workingArea, Size dockingSize, Orientation orientation, int margin, EnumCorner corner)
        {
            int i = (int)corner;
            int j = (int)ReflectCorner(corner, orientation);
            if (orientation == Orientation.Vertical)
            {
                if (places[i].X < workingArea.X + margin || places[i].X + dockingSize.Width > workingArea.X + workingArea.Width - margin)
                    places[i] = places[j];
            }
            else if (places[i].Y + dockingSize.Height > workingArea.Y + workingArea.Height - margin || places[i].Y < workingArea.Y + margin)
                places[i] = places[j];
        }

        /// <summary>
        /// Выдает координаты угла прямоугольника на экране с учетом углов прилипания и отступами.
        /// </summary>
        /// <param name="rect">Координаты прямоугольника в логическом пространстве экрана.</param>
        /// <param name="corner">Угол прилипания.</param>
        /// <param name="marginX">Отступ по горизонтали наружу от прямоугольника (если отступ отрицательный, то внутрь).</param>
        /// <param name="marginY">Отступ по вертикали наружу от прямоугольника (если отступ отрицательный, то внутрь).</param>
        /// <returns>Точка с координатами.</returns>
        public static Point GetCorner(this Rectangle rect, EnumCorner corner, int marginX, int marginY)
        {
            switch (corner)
            {
                case EnumCorner.LeftTop: return new Point(rect.Left - marginX, rect.Top - marginY);
                case EnumCorner.RightTop: return new Point(rect.Right + marginX, rect.Top - marginY);
                case EnumCorner.LeftBottom: return new Point(rect.Left - marginX, rect.Bottom + marginY);
                case EnumCorner.RightBottom: return new Point(rect.Right + marginX, rect.Bottom + marginY);
            }
            return Point.Empty;
        }

        /// <summary>
        /// Выдает координаты угла прямоугольника на экране с учетом углов прилипания без отступов
        /// </summary>
        /// <param name="rect">Координаты прямоугольника в логическом пространстве экрана.</param>
        /// <param name="corner">Угол прилипания.</param>
        /// <returns>Точка с координатами.</returns>
        public static Point GetCorner(this Rectangle rect, EnumCorner corner)
        {
            return rect.GetCorner(corner, 0, 0);
        }

        /// <summary>
        /// Takes the corners of dockRect pushed out by the margin on one axis only, then shifts
        /// each by the box size so the box lies against the rectangle, flush with that corner's
        /// side. Example (Horizontal): dockRect (100,100,200,50), box 80x30 and margin 2 give
        /// (100,98), (300,98), (100,152), (300,152), which shift to (100,68), (220,68), (100,152),
        /// (220,152).
        /// </summary>
        private static Point[] GetDockPlaces(Rectangle dockRect, Size dockingSize, int margin, Orientation orientation)
        {
            int marginX = 0;
            int marginY = 0;
            if (orientation == Orientation.Horizontal)
                marginY = margin;
            else
                marginX = margin;
            Point[] places = new Point[CornerCount];
            for (int i = 0; i < CornerCount; i++)
                places[i] = dockRect.GetCorner((EnumCorner)i, marginX, marginY);
            // These shifts take indices 0 and 1 as the top corners, 2 and 3 as the bottom, 0 and 2
            // as the left and 1 and 3 as the right.
            if (orientation == Orientation.Horizontal)
            {
                places[0].Y -= dockingSize.Height;
                places[1].Y -= dockingSize.Height;
                places[1].X -= dockingSize.Width;
                places[3].X -= dockingSize.Width;
            }
            else
            {
                places[0].X -= dockingSize.Width;
                places[2].X -= dockingSize.Width;
                places[2].Y -= dockingSize.Height;
                places[3].Y -= dockingSize.Height;
            }
            return places;
        }

        /// <summary>
        /// Puts shownForm on whichever side of source brings the form's centre closer to the screen
        /// centre. Example: on a screen 0 to 1920 wide, with source at X 1500 and 100 wide and a
        /// form 400 wide, the left X is 1097 (centre 337 away) and the right X is 1603 (centre 843
        /// away), so left wins. A source without a parent has its Location used as screen
        /// coordinates.
        /// </summary>
        [Obsolete("Use Point LocateDocking(Rectangle dockRect, Size dockingSize, Orientation orientation, EnumCorner mainCorner)")]
        public static Point LocateFormPosition(Control source, Form shownForm)
        {
            Point dockPoint;
            if (source.Parent != null)
                dockPoint = source.Parent.PointToScreen(source.Location);
            else
                dockPoint = source.Location;
            Rectangle screenRect = Screen.FromPoint(dockPoint).WorkingArea;
            const int margin = 3;
            int screenCenterX = screenRect.X + screenRect.Width / 2;
            int dockCenterLeftX = dockPoint.X - shownForm.Width - margin;
            int dockCenterRightX = dockPoint.X + source.Width + margin;
            bool bLeft = System.Math.Abs(dockCenterLeftX + shownForm.Width / 2 - screenCenterX)
                            < System.Math.Abs(dockCenterRightX + shownForm.Width / 2 - screenCenterX);
            Point destPoint = new Point();
            if (bLeft)
                destPoint.X = dockCenterLeftX.Bound(screenRect.Left, screenRect.Right);
            else
            {
                if (dockCenterRightX + shownForm.Width > screenRect.Right)
                    dockCenterRightX = screenRect.Right - shownForm.Width - margin;
                destPoint.X = dockCenterRightX.Bound(screenRect.Left, screenRect.Right);
            }
            // The form is centred vertically on the source's top edge before the vertical
            // clamping.
            destPoint.Y = dockPoint.Y - shownForm.Height / 2;
            if (destPoint.Y < margin)
                destPoint.Y = margin;
            if (destPoint.Y + shownForm.Height > screenRect.Y + screenRect.Height - margin)
                destPoint.Y = screenRect.Y + screenRect.Height - margin - shownForm.Height;
            return destPoint;
        }

        #region Сохранение и загрузка геометрии формы

        /// <summary>
        /// A maximized state sets only WindowState. Any other state applies location and size and
        /// leaves WindowState untouched, so a saved minimized state is not restored.
        /// </summary>
        private static void ApplyFormPosition(this Form dest, FormWindowState state, Point location, Size size)
        {
            if (state == FormWindowState.Maximized)
                dest.WindowState = FormWindowState.Maximized;
            else
            {
                dest.Location = location;
                dest.Size = size;
            }
        }

        #endregion

        /// <summary>
        /// Организует несколько сборок мусора.
        /// </summary>
        /// <param name="times">Количество сборок.</param>
        /// <param name="waitTime">Пауза в миллисекундах между сборками</param>
        public static void GCCollect(int times, int waitTime)
        {
            // Sleeps before every collection, including the first; a count of zero or less does
            // nothing.
            for (int i = 0; i < times; i++)
            {
                Thread.Sleep(waitTime);
                GC.Collect();
            }
        }

        /// <summary>
        /// Организует несколько сборок мусора без задержки между ними.
        /// </summary>
        /// <param name="times">Количество сборок.</param>
        public static void GCCollect(int times)
        {
            GCCollect(times, 0);
        }

        /// <summary>
        /// Created on the first read of TotalCpuUsageInPercent and then kept, so each later
        /// NextValue call measures from the previous sample.
        /// </summary>
        static PerformanceCounter _TotalCpuUsage;

        /// <summary>
        /// Выдает текущую нагрузку на процессор.
        /// </summary>
        public static double TotalCpuUsageInPercent
        {
            get
            {
                if (_TotalCpuUsage == null)
                    _TotalCpuUsage = new PerformanceCounter("Process", "% Processor Time", "Idle");
                // CPU load is taken as 100 minus the idle process's share. On a multi-core machine
                // that share is summed over all cores, so it is divided by the processor count.
                return 100.0 - _TotalCpuUsage.NextValue() / Environment.ProcessorCount;
            }
        }

        #region Perform user settings

        /// <summary>
        /// Needs a bool setting named "NeedUpgradeUserSettings"; the cast throws if it is missing
        /// or not a bool. After Upgrade the flag is cleared so the next call skips the upgrade.
        /// Nothing is saved here.
        /// </summary>
        public static void UpgradeAppSettings(this ApplicationSettingsBase settings)
        {
            if ((bool)settings["NeedUpgradeUserSettings"])
            {
                settings.Upgrade();
                settings["NeedUpgradeUserSettings"] = false;
            }
        }

        /// <summary>
        /// Example: prefix "Main" writes "Main_WindowState", "Main_Size" and "Main_Location", which
        /// must exist with matching types. ApplyFormSettings reads the same names.
        /// </summary>
        public static void SaveFormSettings(this ApplicationSettingsBase settings, Form form, string namePrefix)
        {
            settings[namePrefix + "_WindowState"] = form.WindowState;
            settings[namePrefix + "_Size"] = form.Size;
            settings[namePrefix + "_Location"] = form.Location;
        }

        /// <summary>
        /// A location more than 50 pixels left of or above the origin counts as lost. Negative
        /// coordinates go to 0 and the size falls back to the defaults, so (-60, 200) becomes (0,
        /// 200) at 800x600. A location such as (-30, 10) is kept. Width and height are then raised
        /// to at least 50.
        /// </summary>
        public static void ApplyFormSettings(this ApplicationSettingsBase settings, Form form, string namePrefix, int defwidth = 800, int defheight = 600)
        {
            Point location = (Point)settings[namePrefix + "_Location"];
            Size size = (Size)settings[namePrefix + "_Size"];
            if (location.X < -50 || location.Y < -50)
            {
                if (location.X < 0)
                    location.X = 0;
                if (location.Y < 0)
                    location.Y = 0;
                size.Width = defwidth;
                size.Height = defheight;
            }
            if (size.Width < 50)
                size.Width = 50;
            if (size.Height < 50)
                size.Height = 50;
            form.ApplyFormPosition((FormWindowState)settings[namePrefix + "_WindowState"], location, size);
        }

        #endregion

        #region Several instances support

        /// <summary>
        /// Метод активирует уже запущенный экземпляр нашего приложения, 
        /// когда пользователь пытается запустить второй экземпляр
        /// </summary>
        public static bool ActivateAnotherInstance(WinAPILib.ShowWindowStyles style = WinAPILib.ShowWindowStyles.SW_SHOWMAXIMIZED)
        {
            var currentProcess = Process.GetCurrentProcess();
            foreach (var p in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                if (p != currentProcess)
                {
                    // Processes without a main window have a zero handle and are skipped. The
                    // first one that has a window is shown with style, brought to the foreground
                    // and ends the search with true.
                    IntPtr hOtherWnd = p.MainWindowHandle;
                    if (hOtherWnd != IntPtr.Zero)
                    {
                        //нашли уже запущенного клиента
                        WinAPILib.ShowWindow(hOtherWnd, (int)style);
                        WinAPILib.SetForegroundWindow(hOtherWnd);   //Покажем пользователю его инстанс приложения :)
                        return (true);
                    }
                }
            }
            return false;
        }

        #endregion
    }

    /// <summary>
    /// The setter never stores null: a null value empties the current list instead. A non-null list
    /// is kept by reference, so later changes to it show here.
    /// </summary>
    public class StringListSettings
    {
        public List<string> List { 
            get { return _List; }
            set
            {
                if(value == null)
                    _List.Clear();
                else
                    _List = value;
            }
        }
        protected List<string> _List = new List<string>();
    }

    public class RecentFilesSettings : StringListSettings
    {
        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries still to be checked.
        /// </summary>
        public void Refresh()
        {
            for (int i = _List.Count - 1; i >= 0; i--)
                if(!System.IO.File.Exists(_List[i]))
                    _List.RemoveAt(i);
        }

        /// <summary>
        /// Moves or inserts the file at index 0, so the list has no duplicates and stays most
        /// recent first. IndexOf compares strings exactly, case included. Example: [a, b, c] with c
        /// added gives [c, a, b].
        /// </summary>
        public void AddLastFile(string lastFile)
        {
            int i = _List.IndexOf(lastFile);
            if (i >= 0)
                _List.RemoveAt(i);
            _List.Insert(0, lastFile);
        }

        /// <summary>
        /// Null when the list is empty; LastDir passes that value on to FileLib.GetFullPath.
        /// </summary>
        public string LastFile { get { return _List.Count > 0 ? _List[0] : null; } }
        public string LastDir { get { return ValreNor.IO.FileLib.GetFullPath(LastFile); } }

        /// <summary>
        /// Keeps the first maxLength entries, which are the most recent, so 12 entries trimmed to
        /// 10 lose the last 2. A negative maxLength makes RemoveRange throw.
        /// </summary>
        public void Trim(int maxLength)
        {
            if (_List.Count > maxLength)
                _List.RemoveRange(maxLength, _List.Count - maxLength);
        }
    }
}
