using System;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using static Privobex.PrivobexLib;

namespace Privobex.WindowsServices
{
    /// <summary>
    /// Base class for Privobex Windows services that need to delegate custom logic.
    /// </summary>
    public abstract class PrivobexService
    {
        /// <summary>
        /// Wraps an PrivobexService instance so it can run from a Windows Server process.
        /// </summary>
        private sealed class PrivobexWindowsService : ServiceBase
        {
            /// <summary>
            /// Forwards every service control request to this one instance.
            /// </summary>
            private PrivobexService service;

            public PrivobexWindowsService(PrivobexService service)
            {
                this.service = service;

                // Must be set before the service runs; the control manager reads it to decide
                // whether pause is offered.
                this.CanPauseAndContinue = service.CanPauseAndContinue;
                this.ServiceName = service.Name;
            }

            protected override void OnStart(string[] args)
            {
                service.Start();
            }

            protected override void OnStop()
            {
                service.Stop();
            }

            protected override void OnPause()
            {
                // Calls the protected hooks directly, bypassing Pause/Continue state checks,
                // unlike the combined wrapper.
                service.OnPause();
            }

            protected override void OnContinue()
            {
                service.OnContinue();
            }
        }

        /// <summary>
        /// Wraps one or more PrivobexService instances so they can run from a Windows Server process.
        /// </summary>
        private sealed class CombinedPrivobexWindowsService : ServiceBase
        {
            private PrivobexService[] services;
            public CombinedPrivobexWindowsService(PrivobexService[] services)
            {
                this.services = services;

                // Pause is offered only if every wrapped service supports it.
                this.CanPauseAndContinue = services.All(s => s.CanPauseAndContinue);
            }

            protected override void OnStart(string[] args)
            {
                // Services start in array order; if one throws, later ones are not started and
                // earlier ones keep running.
                foreach (var service in services)
                    service.Start();
            }

            protected override void OnStop()
            {
                foreach (var service in services)
                    service.Stop();
            }

            protected override void OnPause()
            {
                // Pause goes through the checked Pause method, so a service that is not running
                // throws and stops the loop.
                foreach (var service in services)
                    service.Pause();
            }

            protected override void OnContinue()
            {
                foreach (var service in services)
                    service.Continue();
            }
        }

        /// <summary>
        /// Gets the name used to uniquely identify the service.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the friendly name used to indentify the service to the end user.
        /// </summary>
        public virtual string FriendlyName => Util.Reflection.GetCustomAttribute<AssemblyTitleAttribute>(this.GetType().Assembly)?.Title ?? this.Name;

        /// <summary>
        /// Gets the description of the service.
        /// </summary>
        public virtual string Description => Util.Reflection.GetCustomAttribute<AssemblyDescriptionAttribute>(this.GetType().Assembly)?.Description ?? this.FriendlyName;


        /// <summary>
        /// Gets whether the service supports pause and continue requests.
        /// </summary>
        public virtual bool CanPauseAndContinue => false;

        /// <summary>
        /// Gets the task that the service provides to signal when it is running.
        /// </summary>
        public Task Task { get; private set; }

        /// <summary>
        /// Gets whether the service is currently running.
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Invoked when the service is started. This method should not return until the
        /// service has completed its startup procedure.
        /// </summary>
        protected abstract void OnStart();

        /// <summary>
        /// Invoked when the service is stopped. This method should not return until the
        /// service has completed its shutting down procedure.
        /// </summary>
        protected abstract void OnStop();

        /// <summary>
        /// Starts the service.
        /// </summary>
        public void Start()
        {
            // Start, Stop, Pause and Continue are serialised on one lock so state changes cannot
            // interleave.
            lock (this.stateLock)
            {
                if (!this.IsRunning)
                {
                    // OnStart runs before the running flag is set, so a throwing start leaves the
                    // service stopped.
                    this.OnStart();

                    this.IsRunning = true;
                    // A fresh completion source per run; the Task completes when the service
                    // stops.
                    this.taskCompletionSource = new TaskCompletionSource<object>();
                    this.Task = this.taskCompletionSource.Task;
                }
                else
                {
                    throw new InvalidOperationException("The service is already running.");
                }
            }
        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        public void Stop()
        {
            lock (this.stateLock)
            {
                if (this.IsRunning)
                {
                    try
                    {
                        // If OnStop throws, the task faults with that exception instead of
                        // completing normally, and the exception is not rethrown.
                        this.OnStop();
                    }
                    catch (Exception ex)
                    {
                        this.taskCompletionSource.TrySetException(ex);
                        this.taskCompletionSource = null;
                        return;
                    }
                    finally
                    {
                        // The service counts as stopped even when OnStop failed.
                        this.IsRunning = false;
                        this.isPaused = false;
                    }

                    this.taskCompletionSource.TrySetResult(null);
                    this.taskCompletionSource = null;
                }
                else
                {
                    throw new InvalidOperationException("The service is already stopped.");
                }
            }
        }

        /// <summary>
        /// Pauses the service if it is running.
        /// </summary>
        public void Pause()
        {
            lock (this.stateLock)
            {
                if (!this.IsRunning)
                    throw new InvalidOperationException("The service is already stopped.");
                if (this.isPaused)
                    throw new InvalidOperationException("The service is already paused.");
                if (!this.CanPauseAndContinue)
                    throw new NotSupportedException("The service does not accept pause commands.");
                OnPause();
                // Set only after OnPause returns, so a failed pause leaves the state unpaused.
                this.isPaused = true;
            }
        }

        /// <summary>
        /// Resumes the service if it is paused.
        /// </summary>
        public void Continue()
        {
            lock (this.stateLock)
            {
                if (!this.IsRunning)
                    throw new InvalidOperationException("The service is already stopped.");
                if (!this.isPaused)
                    throw new InvalidOperationException("The service is already running.");
                if (!this.CanPauseAndContinue)
                    throw new NotSupportedException("The service does not accept pause commands.");

                // isPaused is reset by Stop, so a service stopped while paused reads as
                // unpaused after a restart.
                OnContinue();
                this.isPaused = false;
            }
        }

        /// <summary>
        /// Wraps this instance into a Windows Server instance that can be used in Program.cs.
        /// </summary>
        /// <returns>Instance of a ServiceBase that can be run as a Windows Service.</returns>
        public ServiceBase GetWindowsService()
        {
            return new PrivobexWindowsService(this);
        }

        /// <summary>
        /// Wraps one or more instances as a single Windows Server instance that can be used in Program.cs.
        /// </summary>
        /// <param name="services">Services to wrap into a single instance.</param>
        /// <returns>Instance of a ServiceBase that can be run as a Windows Service.</returns>
        public static ServiceBase GetWindowsService(params PrivobexService[] services)
        {
            if (services == null)
                throw new ArgumentNullException("services");
            if (services.Length == 0)
                throw new ArgumentException("At least one service must be specified.");

            // A single service avoids the combined wrapper so its own pause support is used
            // directly.
            if (services.Length == 1)
                return new PrivobexWindowsService(services[0]);
            else
                return new CombinedPrivobexWindowsService(services.ToArray());
        }

        /// <summary>
        /// Invoked when the service is paused. This method should not return until the
        /// service has completed its pause procedure.
        /// </summary>
        protected virtual void OnPause() { }
        /// <summary>
        /// Invoked when the service is resumed. This method should not return until the
        /// service has completed its resume procedure.
        /// </summary>
        protected virtual void OnContinue() { }

        private TaskCompletionSource<object> taskCompletionSource;
        private readonly object stateLock = new object();
        private bool isPaused;
    }
}
