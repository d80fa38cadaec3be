/*
 * Base ASP.NET application. Each instance runs the safe-controller check on construction.
 * Application_Start loads the properties-based configuration, logging, the email sender and the
 * default exception handler before calling the derived OnAppStart, and keeps AppStarting true
 * during that time. Disposables registered by derived code are disposed in reverse order when the
 * domain unloads or hosting stops listening. Application_Error passes the last server error to the
 * global handler and then clears it and redirects to ~/Error unless startup is in progress or
 * clearing is disabled. Each request gets an id in RequestLoggingContext.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using Common.Logging;
using Brisalia.Commons.Client;
using Brisalia.Commons.Config;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Web
{
    public abstract class WebApplication<LoggerFactoryT> : HttpApplication
    {
        public static bool AppStarting { get; set; }

        protected static IGlobalExceptionHandler GlobalExceptionHandler { get; set; }
        /// <summary>
        /// "D3" pads to at least three digits. For example, process 42 and the seventh request give
        /// "042 7", because Interlocked.Increment returns the new value and the first id ends in 1.
        /// </summary>
        private static readonly int RUN_ID = Process.GetCurrentProcess().Id;
        private static long REQUEST_ID = 0;
        /// <summary>
        /// This static list is shared by all application instances and guarded by locking on
        /// itself.
        /// </summary>
        private static List<IDisposable> Disposables = new List<IDisposable>();

        private readonly bool _localDebugMode;
        private readonly string _appName;

        protected static ILog Logger { get; private set; }
        protected static IPropertiesProvider AppProperties { get; private set; }
        protected static IEmailSender EmailSender { get; private set; }
        protected static DefaultErrorRecipientsProvider ErrorRecipientsProvider = new DefaultErrorRecipientsProvider();

        public static bool DisableServerClearError { get; set; }

        public WebApplication(string appName, bool localDebugMode, Assembly controllerAssembly)
        {
            // ASP.NET may create several application instances, and each one repeats this check.
            SafeControllerRegistry.PerformSafeControllerCheck(controllerAssembly);
            _appName = appName;
            _localDebugMode = localDebugMode;
        }

        protected void DisposeOnApplicationEnd(params IDisposable[] disposables)
        {
            lock (Disposables)
            {
                Disposables.AddRange(disposables);
            }
        }

        protected abstract void OnAppStart();

        private IEmailSender CreateEmailSender(EmailSmtpConfiguration emailConfiguration)
        {
            // In local debug mode no mail is sent.
            if (_localDebugMode)
            {
                return new NullEmailSender();
            }

            // The factory reads the static EmailSender, which InitStaticProperties sets to the
            // sender built here, so the factory must not run before that assignment. The From
            // address is applied again on each call.
            return new SmtpEmailSender(() =>
            {
                var smtpClient = emailConfiguration.GetSmtpClient();
                if (emailConfiguration.From != null)
                {
                    ((SmtpEmailSender)EmailSender).EmailSenderFromAddress = emailConfiguration.From;
                }

                return smtpClient;
            });
        }

        protected virtual void Application_Error()
        {
            HandleException(GlobalExceptionHandler, Server.GetLastError());
            // While AppStarting is true, the error is neither cleared nor redirected.
            if (!AppStarting && !DisableServerClearError)
            {
                Server.ClearError();
                Response.Redirect("~/Error");
            }
        }

        public static void HandleException(IGlobalExceptionHandler globalExceptionHandler, Exception lastError)
        {
            if (globalExceptionHandler != null)
            {
                // HttpContextWrapper throws ArgumentNullException when HttpContext.Current is
                // null.
                globalExceptionHandler.HandleException(lastError, new WebRequestContextAdapter(new HttpContextWrapper(HttpContext.Current)));
            }
            else
            {
                // Logger is null before InitStaticProperties runs, so nothing is logged in that
                // window.
                Logger?.Warn(m => m("GlobalExceptionHandler is not set"));
                Logger?.Fatal(m => m("Unknown error", lastError));
            }
        }

        protected virtual void Application_Start()
        {
            // This raises the thread pool minimum to 150 worker and 150 I/O threads, so bursts get
            // threads immediately instead of waiting for the pool's gradual growth.
            ThreadPool.SetMinThreads(150, 150);

            // Both this event and StopListening can fire. Because DisposeEverything clears the
            // list, the second run finds nothing to dispose.
            Thread.GetDomain().DomainUnload += (sender, args) =>
            {
                Logger?.Info("DomainUnload");
                DisposeEverything();
            };
            // bound by name: Mono's System.Web has no HostingEnvironment.StopListening, and a direct use makes the JIT refuse this whole method
            typeof(HostingEnvironment).GetEvent("StopListening")?.AddEventHandler(null, new EventHandler((sender, args) =>
            {
                // Task.Run moves disposal off the thread that raised the event.
                Task.Run(() =>
                {
                    Logger?.Info("StopListening");
                    DisposeEverything();
                });
            }));

            // If startup throws, AppStarting stays true because the reset below is skipped. After
            // that, Application_Error never clears or redirects.
            AppStarting = true;
            try
            {
                InitStaticProperties();
                OnAppStart();
                AppStarting = false;
            }
            catch (Exception e)
            {
                Logger?.FatalFormat("OnAppStart exception thrown: {0}", e, e.Message);
                throw;
            }
        }

        private static void DisposeEverything()
        {
            lock (Disposables)
            {
                // The last registered object is disposed first. A failing Dispose is traced and
                // the remaining objects are still disposed.
                foreach (var disposable in Disposables.AsEnumerable().Reverse())
                {
                    try
                    {
                        disposable.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceWarning("unable to dispose : {0} with {1} - {2}\n{3}", disposable.GetType().Name, ex.GetType().Name, ex.Message, ex.StackTrace);
                    }
                }

                Disposables.Clear();
            }
        }

        private void InitStaticProperties()
        {
            string propsPath = GetAppPropertiesPath();
            // Logging is configured first so that Logger and the later steps can log. Its
            // directory is taken from the channel's properties file path.
            LoggingInitializer.Configure<LoggerFactoryT>(Path.GetDirectoryName(FolderChainedPropertiesProvider.GetPropertiesFileForWatchdogChannel(propsPath, _appName)));
            Logger = LogManager.GetLogger(this.GetType());

            AppProperties = FolderChainedPropertiesProvider.GetPropertiesProviderForWatchdogChannel(propsPath, _appName);
            EmailSender = CreateEmailSender(new EmailSmtpConfiguration(AppProperties));
            GlobalExceptionHandler = new DefaultGlobalExceptionHandler();
            // Only the exact value "false" disables clearing. Any other value, or none, leaves
            // clearing on.
            DisableServerClearError = new ConfigurationManagerPropertiesProvider().GetProperty("serverClearError") == "false";
        }

        protected static string GetNextRequestId()
        {
            return RUN_ID.ToString("D3") + " " + Interlocked.Increment(ref REQUEST_ID);
        }

        protected virtual void Application_BeginRequest(object sender, EventArgs e)
        {
            RequestLoggingContext.AddProperty("id", GetNextRequestId());
        }

        protected string GetAppPropertiesPath()
        {
            string appPath = new ConfigurationManagerPropertiesProvider().GetProperty("app.properties.path");

            // A missing or empty setting falls back to this fixed relative value.
            if (String.IsNullOrEmpty(appPath))
                appPath = "BADDOG";
            if (appPath.StartsWith("~"))
                appPath = HostingEnvironment.MapPath(appPath);
            return appPath;
        }
    }
}
