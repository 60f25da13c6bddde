/*
 * Wires the application's lifecycle events and shows MainPage as the root visual on startup. When
 * no debugger is attached, unhandled exceptions are marked handled and their message and stack
 * trace are raised again as a JavaScript error in the host page.
 */
namespace SilverlightApplication2
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    using System.Windows.Browser;

    public partial class App : Application
    {
        #region PUBLIC CONSTRUCTORS

        public App()
        {
            // Handlers are attached before InitializeComponent, so they are already in place when
            // the XAML is loaded.
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            this.InitializeComponent();
        }

        #endregion

        #region PRIVATE METHODS

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new MainPage();
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception instrumentation
            if (!Debugger.IsAttached)
            {
                // Marking the exception handled keeps the application running; the report is
                // queued on the dispatcher and runs after this handler returns.
                e.Handled = true;
                Deployment.Current.Dispatcher.BeginInvoke(() => this.ReportErrorToDOM(e));
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            // Any failure while reporting, such as no access to the host page, is swallowed so
            // that reporting never throws again.
            try
            {
                string exceptionMessage = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Backslashes are doubled first so the "\n" escapes added later are not doubled
                // again. Double quotes become single quotes so they cannot end the script's string
                // literal. CRLF is replaced before lone CR or LF, so "a\r\nb" gives one escape,
                // "a\nb", not two.
                exceptionMessage = exceptionMessage.Replace("\\", "\\\\").Replace('"', '\'').Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");

                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + 
                    exceptionMessage + "\");");
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
