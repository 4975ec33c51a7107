/*
 * Hosts the WPF application for the generator. At startup it forces software rendering, migrates
 * user settings when the assembly version changes, and picks English or Russian for the UI,
 * falling back to English. It then creates the file mapper cache and the DeviceManager, and the
 * exit handler disposes both. Configuration is one Bundle with a sub-bundle for each generator,
 * keyed by its Type text, and a "MainWindow" sub-bundle, stored under the local application data
 * folder by default. LoadConfig and SaveConfig go through DeviceManager.Generators, so they need
 * startup to have run. Otherwise they end in their catch blocks.
 */
using System;
using System.Reflection;
using System.Windows;
using Altalia.Generator.Common;
using Altalia.Generator.Configuration;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;
using System.IO;
using System.Threading;
using System.Windows.Media;
using System.Windows.Threading;
using Altalia.Generator.Views;
using Altalia.Globalization;
using Altalia.Signals;
using Device = Altalia.Generator.Device;

namespace Altalia.Generator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Starts as an empty Bundle, so Config is not null even before LoadConfig runs or when
        /// loading yields nothing.
        /// </summary>
        private Bundle _config = new Bundle();
        public DeviceManager DeviceManager { get;private  set; }
        public Bundle Config => _config;
        public static App CurrentApp => (App)Current;

        /// <summary>
        /// Hides Application.MainWindow with the typed view. The as cast gives null while no
        /// MainWindow of this type is set.
        /// </summary>
        public new MainWindow MainWindow => base.MainWindow as MainWindow;
        void App_OnStartup(object sender, StartupEventArgs e)
        {
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            // Проверка обновления настроек
            UpdateSettings();
            // Any language other than en or ru, for example "de", takes the else branch, where the
            // UI culture itself is also switched to en.
            var lang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            if (lang == "en" || lang == "ru")
            {
                LocalizationMan.Init(lang,new string[]{lang});
            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en");
                LocalizationMan.Init("en", new[] { "en" });
            }
           
            // The cache is created before the DeviceManager, and App_OnExit disposes them in the
            // reverse order.
            FileMapperCache.Inst.Init();
            DeviceManager = new DeviceManager();
        }
         

        private  void App_OnExit(object sender, ExitEventArgs e)
        {
            // The null-conditional covers an exit where startup never got as far as assigning
            // DeviceManager.
            DeviceManager?.Dispose();
            FileMapperCache.Inst.Dispose();
        }

        

        /// <summary>
        /// Фоновый вызов команды
        /// </summary>
        /// <param name="target"></param>
        public static void BackgroundInvoke(Action target)
        {
            // Queues the action and returns at once, and does nothing when there is no application
            // or dispatcher.
            Current?.Dispatcher?.BeginInvoke(DispatcherPriority.Background, target);
        }
        public static void BackgroundInvokeWaitResult(Action target)
        {
            // Waits until the queued action finishes. Current is dereferenced directly here, so an
            // application must exist.
            Current.Dispatcher?.BeginInvoke(DispatcherPriority.Background, target).Wait();
        }
        private void App_OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the application running. The dialog is queued at
            // background priority, so this handler returns before the dialog opens.
            e.Handled = true;
            ApplicationLog.Error("Unhandled exception",e.Exception);
            BackgroundInvoke(()=>
            {
                var dlg = new ErrorDialog()
                {
                    Text = e.Exception.ToString()
                };
                dlg.ShowDialog();
            });
        }
        
        void UpdateSettings()
        {
            try
            {
                // Проверяем версию настроек и обновляем
                var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // A stored version that differs from the running assembly's triggers Upgrade,
                // which pulls settings from the previous version. Storing the new version
                // afterwards makes this happen once per version. Failures are only logged.
                if (Settings.Default.App_Version != version)
                {
                    Settings.Default.Upgrade();
                    Settings.Default.App_Version = version;
                    Settings.Default.Save();
                }
            }catch(Exception ex)
            {
                ApplicationLog.Error("Settings update failed", ex);
            }
        }

        public void LoadConfig(string fileName = null)
        {
            // With no file name the default path is used and errors are only logged, so a missing
            // default file on first run shows no dialog. Errors for an explicitly named file are
            // also shown.
            bool showError = true;
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    showError = false;
                    var curDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    var config_dir = Path.Combine(curDir, Assembly.GetExecutingAssembly().GetName().Name);
                    fileName = Path.Combine(config_dir, Altalia.Generator.Properties.Resources.App_ConfigFile);
                }
                // A null result from Bundle.Load keeps the previous bundle.
                _config = Bundle.Load(fileName)??_config;
               foreach(var g in DeviceManager.Generators)
               {
                   // Disposed generators are skipped, and each live one reads the sub-bundle named
                   // after its Type.
                   if(g.Disposed) continue;
                   g.LoadSettings(_config.GetBundle(g.Type.ToString()));
               }
               MainWindow?.LoadSettings(_config.GetBundle("MainWindow"));
            }catch(Exception ex)
            {
                ApplicationLog.Error("Failed to load config", ex);
                if(showError)
                BackgroundInvoke(() =>
                {
                    var dlg = new ErrorDialog()
                    {
                        Text = ex.ToString()
                    };
                    dlg.ShowDialog();
                });
            }
        }

        public void SaveConfig(string fileName = null)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    var curDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    var config_dir = Path.Combine(curDir, Assembly.GetExecutingAssembly().GetName().Name);
                    // The folder is created only for the default path. An explicit file name is
                    // used as given.
                    Directory.CreateDirectory(config_dir);
                    fileName = Path.Combine(config_dir, Altalia.Generator.Properties.Resources.App_ConfigFile);
                }
                // Generators and the main window write into _config first, so the file saved
                // afterwards holds their current state.
                foreach (var g in DeviceManager.Generators)
                {
                    if (g.Disposed) continue;
                    g.SaveSettings(_config.GetBundle(g.Type.ToString()));
                }
                MainWindow?.SaveSettings(_config.GetBundle("MainWindow"));
                _config.Save(fileName);
            }catch(Exception exception)
            {
                ApplicationLog.Error("Failed to save config",exception);
                // Unlike LoadConfig, the error dialog opens synchronously and for every failure.
                var dlg = new ErrorDialog()
                {
                    Text = exception.ToString()
                };
                dlg.ShowDialog();
            }
        }

        public static TEnum[] GetEnumValues<TEnum>() where TEnum:struct
        {
            // The struct constraint does not limit TEnum to enums, so a non-enum struct makes
            // Enum.GetValues throw ArgumentException.
            return (TEnum[])Enum.GetValues(typeof(TEnum));
        }
    }
}
