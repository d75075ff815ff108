/*
 * Starts the WPF application by hand. Main claims a named mutex to detect a second running
 * instance, sends both unhandled-exception paths (AppDomain and dispatcher) to a message box,
 * loads App.xaml, merges a culture-specific string dictionary and then runs the dispatcher. The
 * mutex result is kept in a static flag that app_Startup reads once the dispatcher starts. A
 * second instance therefore shows a notice and shuts down before any window is created.
 */
using System;
using System.Windows;
using System.Globalization;
using VirtualCamera.Resources;
using VirtualCamera.Windows;
using System.Threading;
using System.Runtime;

namespace VirtualCamera
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Kept in a static field so the named mutex stays referenced for the whole life of the
        /// process.
        /// </summary>
        static Mutex mutex;
        private static bool _isMutexCreated = false;
    
        [STAThread]
        static void Main()
        {
            // The out flag comes back true only in the process that created the named mutex; any
            // later instance gets false while the first one still holds it.
            mutex = new Mutex(false, "849209E0-7456-440A-947B-273337773675", out _isMutexCreated);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledExceptionHandling);
           
            App app = new App();
            app.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
            // Loading App.xaml first matters: LoadLanguage then clears any merged dictionaries
            // App.xaml declared and merges the language dictionary in their place.
            Application.LoadComponent(app, new Uri("/VCam;component/App.xaml", UriKind.Relative));
            LoadLanguage(app);
            app.Startup += new StartupEventHandler(app_Startup);
            app.Run();
        }

        static void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            string message = "Caught Unhandled exception: " ;
                  
            VirtualCamera.Windows.MessageBox.Show(CaptureStrings.ApplicationName, message);
        }

        static void app_Startup(object sender, StartupEventArgs e)
        {
            // False means another process already created the mutex, so this instance stops here
            // without opening MainWindow.
            if(!_isMutexCreated)
            {
                System.Windows.MessageBox.Show(CaptureStrings.GetString("CaptureUI.OneInstance"), CaptureStrings.GetString("CaptureUI.AppName"));
                Application.Current.Shutdown();
                return;
            }

            MainWindow window = new MainWindow();
            window.Show();
        }

        private static void OnUnhandledExceptionHandling(object sender,
			UnhandledExceptionEventArgs e)
        {  
            String message = "Caught Unhandled exception: " + e.ToString() +
                    "\n\nException object: " + e.ExceptionObject.ToString() +
                    "\n\nIs teminating: " + e.IsTerminating.ToString() +
                    "\nManaged thread Id: " + System.Threading.Thread.CurrentThread.ManagedThreadId;
                  
            VirtualCamera.Windows.MessageBox.Show(CaptureStrings.ApplicationName, message);
        }

        private static void LoadLanguage(App app)
        {
            CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            ResourceDictionary resource = null;
            try
            {
                // The file name is the culture name: culture zh-CN gives
                // /Resources;component/Language/zh-CN.xaml. A culture without such a resource
                // throws and falls through to the default dictionary below.
                Uri uri = new Uri("/Resources;component/Language/" + culture.Name + ".xaml", UriKind.Relative);
                resource = Application.LoadComponent(uri) as ResourceDictionary;
                CaptureStrings.Source = uri;
            }
            catch
            {
                Uri uri = new Uri("/Resources;component/Language/CaptureStrings.xaml", UriKind.RelativeOrAbsolute);
                resource = Application.LoadComponent(uri) as ResourceDictionary;
                CaptureStrings.Source = uri;
            }

            if (resource != null)
            {
                if (app.Resources.MergedDictionaries.Count > 0)
                {
                    app.Resources.MergedDictionaries.Clear();
                }
                app.Resources.MergedDictionaries.Add(resource);
            }
        }
    }
}
