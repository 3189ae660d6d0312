/*
 * Installs process-wide handlers for unhandled exceptions from the AppDomain, the WPF dispatcher
 * and the WinForms UI thread. Each handler passes the exception to LogException with a label that
 * names its source. LogException writes a timestamped .log file under the user's temp folder,
 * forwards a summary to SharedBase.Logging.LogError, and prunes the folder to the ten newest logs.
 * Registration happens only once, guarded by a static flag and triggered by the static
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace libAdaptiveUIWPF
{
    internal class ExceptionHandlers
    {
       /// <summary>
       /// Stops the handlers from being subscribed twice, which would log each exception twice.
       /// </summary>
       static bool _exceptionHandlerRegistered = false;

        /// <summary>
        /// Runs on first use of the class, so an explicit RegisterExceptionHandlers call afterwards
        /// finds the flag already set and does nothing.
        /// </summary>
        static ExceptionHandlers()
        {
            RegisterExceptionHandlers();
        }
   
        public static void RegisterExceptionHandlers()
        {
            if (_exceptionHandlerRegistered == false)
            {
                AppDomain.CurrentDomain.UnhandledException
                    += OnUnhandledException;

                // Application.Current is null when no WPF Application object exists yet; the
                // dispatcher handler is then never attached, because the flag below is still set
                // to true.
                if(System.Windows.Application.Current!= null)
                System.Windows.Application.Current.DispatcherUnhandledException
                    += OnDispatcherUnhandledException;

                System.Windows.Forms.Application.ThreadException
                    += OnThreadException;

                // Makes WinForms deliver UI-thread exceptions to the ThreadException handler
                // instead of letting them propagate.
                System.Windows.Forms.Application.SetUnhandledExceptionMode(
                    System.Windows.Forms.UnhandledExceptionMode.CatchException);

                _exceptionHandlerRegistered = true;
            }
        }
        static void LogException(Exception exception, string source)
        {
            string dumpDirectory = Path.Combine(
                Path.GetTempPath(),
                "Fabrikam Software\\crashdumps\\dotnet");

            // A timestamp to the second plus a GUID in N format keeps two crashes within the same
            // second from overwriting each other's file.
            string logFilename = string.Format(
                "{0:yyyyMMdd-HHmmss}_{1:N}.log",
                DateTime.Now,
                Guid.NewGuid());

            string logPath = Path.Combine(dumpDirectory, logFilename);

            Version currentversion =
                Assembly.GetExecutingAssembly().GetName().Version;

            Directory.CreateDirectory(dumpDirectory);

            File.WriteAllText(logPath, "Fabrikam Notebook " + currentversion
                + " - " + source + "\n" + exception.ToString() + "\n" + exception.StackTrace);

            // Failures in this block, including from the logging call, are caught and appended to
            // the log file that was already written.
            try
            {
                string logMessage = "Fabrikam Notebook " + currentversion + " - " +
                    "Unhandled .NET exception: " + source + "\n\n" +
                    "Exception: " + exception.Message + "\n\n" +
                    "Stack Trace:\n" + (exception.StackTrace ?? "No stack trace available") + "\n\n" +
                    "Log file: " + logPath;

                using (EventLog eventLog = new EventLog("Application"))
                {
                    SharedBase.Logging.LogError(logMessage);
                }
            }
            catch (Exception eventLogEx)
            {
                File.AppendAllText(logPath, "\nFailed to write to Event Log: " + eventLogEx.Message + "\n");
            }

            // Delete out of date logs
            try
            {
                int numFilesToKeep = 10;

                DirectoryInfo logDirInfo = new DirectoryInfo(dumpDirectory);
                // Sorts newest first by creation time and deletes everything past the tenth,
                // counting the log just written; with 12 logs, the two oldest are deleted.
                foreach (FileInfo fileInfo in logDirInfo.GetFiles("*.log").OrderByDescending(f => f.CreationTime).Skip(numFilesToKeep).ToList())
                    fileInfo.Delete();
            }
            catch (Exception eventLogEx)
            {
                File.AppendAllText(logPath, "\nFailed to clean up old log files: " + eventLogEx.Message + "\n");
            }
        }
        static void OnUnhandledException(object sender,
            UnhandledExceptionEventArgs args)
        {
            LogException(((Exception)args.ExceptionObject), "AppDomain.UnhandledException");
        }

        static void OnDispatcherUnhandledException(object sender,
            System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogException(e.Exception, "Dispatcher.UnhandledException");
            // Marks the exception handled so the WPF dispatcher keeps running instead of shutting
            // the application down.
            e.Handled = true;
        }

        static void OnThreadException(object sender,
            System.Threading.ThreadExceptionEventArgs e)
        {
            LogException(e.Exception, "WinForms.ThreadException");
        }
    }
}
