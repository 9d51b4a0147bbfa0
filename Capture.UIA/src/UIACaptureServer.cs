using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

using Capture.DNET11;

namespace Capture.UIA
{
    /// <summary>
    /// This class acts as a server object in an out-of-proc capture. This actually turns into
    ///   a console application running on the capture server that listens for messages and takes
    ///   actions based upon those messages. The local dnetcapture dll out-of-proc capture code
    ///   populates data needed for the capture server to startup and do its job well. Then the
    ///   local code spins up the capture server console module. Once the out-of-proc capture is
    ///   stopped then the capture server console module is shut down.
    /// </summary>
    internal class UIACaptureServer : IDisposable
    {
        /// <summary>
        /// The <see cref="OopCaptureIpc"/> type module is a wrapper for calling into the unmanaged
        ///   code that uses the IPC (interprocess communication) system to listen for messages
        ///   from the "local dnetcapture dll" and raises up the code to mechanisms that allow
        ///   processing the retrieved messages.
        /// </summary>
        private static class OopCaptureIpc
        {
            /// <summary>
            /// This is a parameter passed into the <see cref="StartOopCaptureServer(int, IntPtr, IntPtr, string)"/>
            ///   to indicate the message for this special type of out-of-proc capture is strictly
            ///   of the UIA variety.
            /// </summary>
            public const int OopCaptureType_UIA = 2;

            /// <summary>
            /// This function allocates the necessary system resources to listen for messages
            ///   and process them.
            /// </summary>
            /// <param name="oopCaptureType">The type of out-of-proc capture that this will be
            ///   used for. The only type expected in this context is UIA
            ///   (<see cref="OopCaptureIpc.OopCaptureType_UIA"/>).</param>
            /// <param name="messageAvailableEventHandle">The system event handle that will be signaled
            ///   to let this process know that there is a message to process coming from the
            ///   local dnetcapture process.</param>
            /// <param name="iUnknownCaptureModule">Handle to a transparently shared global object
            ///   that will live in this process and participate in performing capture activities.
            ///   If this is a UIA type of global object that is being shared this will be a raw
            ///   COM object for a class inside the <see cref="Capture.UIA"/> namespace. If
            ///   this is a D3D type then it will be a raw COM object for a class inside the
            ///   <see cref="Capture.DNET11"/> namespace.</param>
            /// <param name="dllPath">The full path to the current directory where all the needed
            ///   dlls would be located in order to fulfill a capture. This is where to these files
            ///   to be located as it is read from the IPC stream.</param>
            /// <returns></returns>
            [DllImport("OopCaptureIpc.dll", EntryPoint = "StartOopCaptureServer")]
            public static extern int StartOopCaptureServer(int oopCaptureType, IntPtr messageAvailableEventHandle,
                                                           IntPtr iUnknownCaptureModule,
                                                           [MarshalAs (UnmanagedType.LPWStr)]string dllPath);

            /// <summary>
            /// This function starts up the processing of messages from the local dnetcapture process.
            ///   This call will exit when the local dnetcapture process signals that it is no longer
            ///   processing messages. Before this can be called the <see cref="StartOopCaptureServer"/>
            ///   initialization function must be called.
            ///   This function will queue the UIA messages through to the global object which will process
            ///   those messages and send results back to the local dnetcapture process.
            /// </summary>
            /// <returns>0 for success; greater than 0 for acceptable error; less than 0 for
            ///   serious error</returns>
            [DllImport("OopCaptureIpc.dll", EntryPoint = "ProcessOopCaptureServerMessage")]
            public static extern int ProcessCaptureServerMessage();

            /// <summary>
            /// This function stops the listening for messages and processing ends for the current
            ///   out-of-proc capture. It also cleans up all the system resources that were used 
            ///   for handling the messages.
            /// </summary>
            /// <returns></returns>
            [DllImport("OopCaptureIpc.dll", EntryPoint = "StopOopCaptureServer")]
            public static extern int StopCaptureServer();
        }


        /// <summary>
        /// This is the name of the event used by the main thread
        ///   in order to request that this server message loop be terminated. The
        ///   value used in this case is "UIACaptureStopProcessingEvent".
        /// </summary>
        private const string STOPPROCESSINGEVENTNAME = "UIACaptureStopProcessingEvent";

        /// <summary>
        /// Written by Start under the lock on this and read back by WaitForServerToShutDown, which
        /// sets it to null again after Join so a later Start can spin up a new server thread.
        /// </summary>
        private Thread serverThread = null;
        /// <summary>
        /// Non-null only while one ProcessCaptureServerMessage call is running on its own thread;
        /// the stop-event monitor reads it to decide whether to wait one second and then kill the
        /// process.
        /// </summary>
        private Thread processAMessageThread = null;
        private readonly string dllPath = String.Empty;
        /// <summary>
        /// A value of -1 means no main app was named; GetProcessById then throws and the monitor
        /// thread ends without ever setting mainAppExitedEvent.
        /// </summary>
        private readonly int mainAppProcessId = -1;
        /// <summary>
        /// Manual reset, so once the main app is seen to exit the event stays signaled and every
        /// later WaitAny in the message loop returns index 1.
        /// </summary>
        private readonly ManualResetEvent mainAppExitedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set once by the server thread after StartOopCaptureServer returns 0, or when setup
        /// fails; Start blocks on it until then.
        /// </summary>
        private AutoResetEvent startedProcessingMessages = new AutoResetEvent(false);
        /// <summary>
        /// Guards processAMessageThread only; the lock on this is kept for serverThread so the two
        /// never nest.
        /// </summary>
        private Object processAMessageThreadLock = new Object();

        // We pass in the Process ID of the Main App so that we
        //     bail out of this console if the main application exits w/o signaling us
        //     that it wants us to terminate.
        /// <summary>
        /// This type is used as a server object in an out-of-proc capture situation.
        ///   This sets that type up with needed initial information.
        /// </summary>
        /// <param name="mainAppProcessId">The main app process identifier for the
        ///   local dnetcapture.dll process that is launching the capture.</param>
        public UIACaptureServer(int mainAppProcessId)
        {
            this.mainAppProcessId = mainAppProcessId;
            // The helper DLLs are looked up next to this assembly, and the same path goes both to
            // SetDllPath and to StartOopCaptureServer.
            this.dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }


        // Need to implement IDispose because we are containing member variables that
        //   have potential unmanaged resources (mutexes or AutoResetEvents).  Need to make sure
        //   that we have a chance to cleanup those system objects before we is cleaned up.
        #region IDispose Implementation

        /// <summary>
        /// Call this to clean up the system resources owned by this process and release them
        ///   to the operating system as quickly as possible.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This is the recommended IDispose pattern implementation.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// This is the boilerplate Dispose pattern implementation.
        /// </summary>
        /// <param name="isDisposing">True if we are actively disposing the type; false
        ///   if this method is being called from the finalizer.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // A second Dispose call does nothing, so the events are closed only once.
            if(!IsDisposed)
            {
                if(isDisposing)
                {
                    // Close out the resources created in this object here
                    //   instead of in a destructor.
                    if(mainAppExitedEvent != null)
                        mainAppExitedEvent.Close();
                    if(startedProcessingMessages != null)
                        startedProcessingMessages.Close();
                }
                
                // Set even when called from a finalizer, where the managed events are left for
                // their own finalizers to release.
                IsDisposed = true;
            }
        }
        #endregion

        /// <summary>
        /// This call will start the process of listening for and processing UIA messages
        ///   from the local dnetcapture dll process until the main application exits, the
        ///   serving process is signaled to stop processing, or the local dnetcapture tells
        ///   this server that it is done capturing.
        /// </summary>
        public void Start()
        {
            // The field is read under the lock and then tested outside it; a second Start that
            // runs while the first is still inside the lock can also see null and build a second
            // set of threads.
            Thread localServerThread = null;

            lock (this)
                localServerThread = serverThread;

            if (localServerThread == null)
            {
                lock (this)
                {
                    serverThread = new Thread(ListenForAndProcessMessages);
                    // All helper threads run in the MTA, so the COM objects handed across IPC are
                    // never tied to a single-threaded apartment message pump.
                    serverThread.SetApartmentState(ApartmentState.MTA);
                    // Background threads do not keep the process alive, so when the main thread
                    // returns the process can exit even while these threads are still blocked.
                    serverThread.IsBackground = true;
                    serverThread.Name = "UIACaptureServerThread";
                    // The server thread starts before the two monitors; the stop monitor creates
                    // its named event only when it runs, so a stop signal sent before that point
                    // has no event to open.
                    serverThread.Start();

                    // A thread that monitors for the main thread that
                    //    originally spun up this out of proc capture to exit. If that thread
                    //    exits without signaling this process then we would end up with a
                    //    spurious capture server process hanging around.
                    Thread monitorMainAppThread = new Thread(WaitForMainAppToExit);
                    // This monitor only sets mainAppExitedEvent; the message loop ends once
                    // WaitAny returns index 1.
                    monitorMainAppThread.SetApartmentState(ApartmentState.MTA);
                    monitorMainAppThread.IsBackground = true;
                    monitorMainAppThread.Name = "MainAppExitMonitorThread";
                    monitorMainAppThread.Start();

                    // A thread that listens for a signal to stop processing
                    //   message and bail out early. We need it due to the fact that we can't block
                    //   waiting on the OopCaptureIpc::ProcessOopCaptureServerMessage function call
                    //   when there are no new messages. This call will return control when the 
                    //   capture server is no longer displaying ui which may be undesirable.
                    Thread monitorStopProcessingEventThread = new Thread(WaitForStopProcessingEvent);
                    // This monitor owns the named stop event, and SignalStopProcessingEvent can
                    // only open an event that it has already created.
                    monitorStopProcessingEventThread.SetApartmentState(ApartmentState.MTA);
                    monitorStopProcessingEventThread.IsBackground = true;
                    monitorStopProcessingEventThread.Name = "StopProcessingEventMonitorThread";
                    monitorStopProcessingEventThread.Start();

                    // Wait for the listener to finish setting up the message loop before returning
                    //   back to the UIACapture.CaptureWindow function so that it can start
                    //   sending messages back to this server.
                    startedProcessingMessages.WaitOne();
                }
            }
        }

        /// <summary>
        /// This will explicitly shut down the capture server.
        /// </summary>
        public void WaitForServerToShutDown()
        {
            // Copied under the lock so that Join runs without holding it; otherwise a Start
            // waiting on the same lock would deadlock.
            Thread localServerThread = null;

            lock (this)
                localServerThread = serverThread;

            if (localServerThread != null)
            {
                // Blocks until ListenForAndProcessMessages returns, which happens after
                // StopCaptureServer unless the SEH path skipped it.
                localServerThread.Join();
                // Cleared only after the join, so a Start that races with this call sees the old
                // thread and starts nothing.
                lock (this)
                    serverThread = null;
            }
        }

        /// <summary>
        /// This method is responsible for setting a local mutually exclusive event that will signal
        ///   to the currently executing out-of-proc UIACapture module that it should stop IPC
        ///   activities as quickly as possible.
        /// Once a stop processing event is signaled by the app it cannot be unsignaled. Create a new 
        ///   UIACaptureServer instance to start processing messages and listening for another stop signal.
        /// </summary>
        public static void SignalStopProcessingEvent()
        {
            // SYNCHRONIZE | EVENT_MODIFY_STATE
            IntPtr eventHandle = NativeUtils.OpenEvent(0x00100002u,
                                                       false,
                                                       UIACaptureServer.STOPPROCESSINGEVENTNAME);
            // A zero handle means no server in any process has created the event yet, and the
            // signal is then dropped without any error.
            if(eventHandle != IntPtr.Zero)
            {
                // Must remember to clean up the event object before exiting or 
                // we'll leak handles.
                try
                {
                    // The event is auto-reset, so one SetEvent wakes the waiting monitor once and
                    // then resets itself.
                    NativeUtils.SetEvent(eventHandle);
                }
                finally
                {
                    // In the finally so the opened handle is released even when SetEvent throws.
                    NativeUtils.CloseHandle(eventHandle);
                }
            }
        }

        #region Messaging Implementation

        /// <summary>
        /// This method is the processing function spun up by the <see cref="Start"/> method
        ///   to listen for messages coming in from the dnetcapture.dll local process that
        ///   is doing the capture and to take action based on those messages. This performs
        ///   two main tasks: sets up the environment for routing messages to the proper
        ///   local objects; exits when the capture is stopped or some external event happens
        ///   like the app exiting or signaling that it want this to exit.
        /// </summary>
        private void ListenForAndProcessMessages()
        {
            // The value we send back to the local dnetcapture process telling it whether or not
            //   UIA is properly hooked up, loaded, initialized, and ready for use. This is
            //   different than we we get back from the call to OopCaptureServerIPC::StartCaptureServer
            //   because that response just tells the local process if the out-of-proc
            //   IPC mechanism initialized properly.
            int returnValue = 0;
            // Create the event handle that will be signaled when the local process sends
            //   a new message over for out-of-proc capture captures.
            using(AutoResetEvent msgAvailableEvent = new AutoResetEvent(false))
            {
                // The raw handle is valid only while msgAvailableEvent lives; the using block
                // keeps it open until the native server has been stopped.
                IntPtr msgAvailableEventHandle = msgAvailableEvent.SafeWaitHandle.DangerousGetHandle();

                // For a UIA out-of-proc capture this IUnknown will be of the Servers_UIAAutomationClient class 
                // of exe that exposes IDNETCaptureModule through COM. We place the UIA 
                // capture module wrapper interface inside of a list so that it can be easily
                // moved from the dnetcapture managed environment and be shared with the
                // UIACapture assembly properly.
                DNETCaptureModule uiaCaptureModule = new DNETCaptureModule();
                // An untyped ArrayList is used so the conversion inside
                // SetOverrideCaptureModuleWrappers can cross assembly versions.
                ArrayList captureOverrideModules = new ArrayList();
                captureOverrideModules.Add(new UIACaptureModuleWrapper());
                // I know this looks strange, but we can't directly call uiaCaptureModule.CaptureOverrideModules = captureOverrideModules;
                //   because the runtime modules that we are injecting into the capture process are a different version than the 
                //   module up in the dnetcapture.dll. So we have to call through this method to perform an explicit conversion
                //   from something we are reflected to (basically DNETCaptureModule) to the DNETCaptureModule that this assembly
                //   is statically cast against.
                uiaCaptureModule.SetOverrideCaptureModuleWrappers(captureOverrideModules);
                // Get the name given to the current dll and tell the "local dnetcapture" process
                //   that name so it can set up the interprocess communication link properly.
                returnValue = uiaCaptureModule.SetDllPath(this.dllPath);

                // If SetDllPath fails, startedProcessingMessages is set at the end of this method
                // so Start returns.
                if (returnValue == 0)
                {
                    // Get the unmanaged representation of the interface pointer we want to send
                    //   over to the local dnetcaptur.dll process.
                    IntPtr uiaCaptureModuleHandle = Marshal.GetIUnknownForObject(uiaCaptureModule);

                    // Must remember that IUnknownForObject does an AddRef on the
                    // pointer returned to us by GetIUnknwonForObject and we need to balance that
                    // properly later with a Release call or we'll leak handles.
                    if (uiaCaptureModuleHandle != IntPtr.Zero)
                    {
                        // The try starts right after the AddRef, so the Release in the finally
                        // balances it on every path, including exceptions.
                        try
                        {
                            // Set up a global shared memory area and start a background thread
                            //   to listen for messages coming across it.
                            returnValue = UIACaptureServer.OopCaptureIpc.StartOopCaptureServer(UIACaptureServer.OopCaptureIpc.OopCaptureType_UIA,
                                                                                               msgAvailableEventHandle,
                                                                                               uiaCaptureModuleHandle,
                                                                                               dllPath);
                            // A nonzero result from StartOopCaptureServer is also reported
                            // to Start at the end of this method.
                            if (returnValue == 0)
                            {
                                // Notify anyone waiting that we are ready to start processing messages.
                                startedProcessingMessages.Set();

                                // Start the listener in a loop that will exit when the capture is stopped
                                //   or an error occurs, whichever comes first.
                                // This piece monitors for main thread that was the
                                //   original capture spinner-upper to exit. We want the currently
                                //   processing busynes (an exception, e.g.) to exit gracefully so we
                                //   get an opportunity to release those resources properly.
                                bool performCleanShutdown = true;
                                // The finally after this try calls StopCaptureServer unless the
                                // SEH path turned it off, and it runs when the loop ends on a
                                // deferred exception.
                                try
                                {
                                    bool processMessages = true;
                                    while (processMessages)
                                    {
                                        // Index 0 is the message event and index 1 the
                                        // main-app-exited event. When both are signaled, WaitAny
                                        // returns the lower index, so a pending message is handled
                                        // before the exit is noticed.
                                        WaitHandle[] eventHandles = new WaitHandle[2];
                                        eventHandles[0] = msgAvailableEvent;
                                        eventHandles[1] = this.mainAppExitedEvent;
                                        bool wasMessageAvailable = false;
                                        // Any of these exceptions leaves wasMessageAvailable
                                        // false, and the loop then ends as if the main app had
                                        // exited.
                                        try
                                        {
                                            // No timeout is given, so this thread waits here until
                                            // a message arrives, the main app exits or a stop
                                            // signal is received.
                                            int waitReturn = WaitHandle.WaitAny(eventHandles);
                                            // We are waiting for either the msgAvailableEvent or the mainAppExitedEvent.
                                            //   When waitReturn == 0 then the msgAvailableEvent was signaled and we should 
                                            //   try to process a message. When waitReturn == 1 then the mainAppExitedEvent 
                                            //   was signaled which means that the app was shut down without shutting down 
                                            //   the capture server properly so we should bail out right now.
                                            wasMessageAvailable = (waitReturn == 0);
                                        }
                                        catch (ArgumentNullException)
                                        {
                                        }
                                        catch (NotSupportedException)
                                        {
                                        }
                                        catch (ApplicationException)
                                        {
                                        }
                                        catch (System.Threading.AbandonedMutexException)
                                        {
                                        }
                                        catch (ArgumentException)
                                        {
                                        }
                                        catch (InvalidOperationException)
                                        {
                                        }
                                        // Everything that is not a message (main app exit or a
                                        // swallowed wait error) falls through to processMessages =
                                        // false below.
                                        if (wasMessageAvailable)
                                        {
                                            // This local and the flags below are captured by the
                                            // delegate and written on the worker thread; they are
                                            // only read after Join, which makes those writes
                                            // visible here.
                                            int processMessageReturnValue = 0;
                                            // Exceptions from the ProcessCaptureServerMessage
                                            //   call are caught and handed to this thread.
                                            Exception processAMessageException = null;
                                            // The native call runs on its own thread so the stop
                                            // monitor can give it a limited time (one second) and
                                            // then kill the process instead of hanging.
                                            ThreadStart processMessageThreadStart = delegate()
                                            {
                                                try
                                                {
                                                    try
                                                    {
                                                        // We received a signal that a message is ready to be processed so go and
                                                        //   do that. The possible success return values for this method indicate
                                                        //   that the calling process has signaled that it is no longer capturing.
                                                        processMessageReturnValue = UIACaptureServer.OopCaptureIpc.ProcessCaptureServerMessage();
                                                    }
                                                    catch (SEHException)
                                                    {
                                                        // This exception occurs when we stop the out-of-proc capture before it starts capturing.
                                                        processMessages = false;
                                                        // Skips StopCaptureServer after a native SEH fault,
                                                        // so teardown does not run against native state that
                                                        // has already faulted.
                                                        performCleanShutdown = false;
                                                        // Need to rethrow the error after we set these so we don't corrupt higher levels of code by masking it.
                                                        throw;
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    // Saved so the server thread can act on it after
                                                    // Join.
                                                    processAMessageException = exc;
                                                }
                                            };

                                            // We need to guarantee we can cleanup when this out-of-proc server process is being shut down.
                                            //   So, if the parent dnetcapture.dll process is shutting down and the queued message processing is waiting
                                            //   for more busynes then we want to execute as if the ProcessOopCaptureServerMessage returned the error
                                            //   that we really want to shutdown. The best we can do is to spin it up in a new thread and then wait
                                            //   for that thread to signal that it is no longer busy (or an access violation occurs) so we can
                                            //   get out of the message wait pump (like if the capture has stopped, for example).
                                            try
                                            {
                                                Thread localProcessAMessageThread = null;
                                                // The field is set under the lock before Start, so
                                                // the stop monitor can never see a thread that is
                                                // already running but not yet published.
                                                lock (this.processAMessageThreadLock)
                                                {
                                                    this.processAMessageThread = new Thread(processMessageThreadStart);
                                                    this.processAMessageThread.SetApartmentState(ApartmentState.MTA);
                                                    this.processAMessageThread.IsBackground = true;
                                                    this.processAMessageThread.Name = "ProcessAMessageThread";
                                                    this.processAMessageThread.Start();
                                                    localProcessAMessageThread = this.processAMessageThread;
                                                }
                                                // The loop blocks here for the whole native call;
                                                // once it returns, the loop goes back to wait for
                                                // the next message, unless the call succeeded.
                                                localProcessAMessageThread.Join();
                                                // Success means the local process has stopped
                                                // capturing, so the loop ends. Otherwise this skips
                                                // the processMessages = false below, and the loop
                                                // ends only through the SEH path, a deferred
                                                // exception, or a non-message wait result.
                                                if (processMessageReturnValue == 0)
                                                {
                                                    processMessages = false;
                                                }
                                                continue;
                                            }
                                            finally
                                            {
                                                // Clean up this process message thread and then
                                                //   check for any exception that occurred in that thread's
                                                //   processing and stop the message loop if one did.
                                                lock (this.processAMessageThreadLock)
                                                    this.processAMessageThread = null;

                                                // A ThreadAbortException does not end the loop, so an
                                                // aborted worker counts as a normal return and the
                                                // loop keeps going.
                                                if (processAMessageException != null &&
                                                    !(processAMessageException is ThreadAbortException))
                                                {
                                                    // End the message loop so the server shuts down
                                                    // instead of failing at the top of this thread.
                                                    processMessages = false;
                                                }
                                            }
                                        }
                                        // No messages were available for processing and the wait pump exited so 
                                        //   break out of the message processing loop since we're done here.
                                        processMessages = false;
                                    }
                                }
                                finally
                                {
                                    // Runs on every normal exit and on deferred exceptions, but
                                    // not after an SEHException.
                                    if (performCleanShutdown)
                                        UIACaptureServer.OopCaptureIpc.StopCaptureServer();
                                }
                            }
                        }
                        finally
                        {
                            // Balances the AddRef from GetIUnknownForObject whether or not
                            // StartOopCaptureServer succeeded.
                            if (uiaCaptureModuleHandle != IntPtr.Zero)
                                Marshal.Release(uiaCaptureModuleHandle);
                        }
                    }
                }
                // Lets Start return when setup failed before the message loop began.
                if (returnValue != 0)
                    startedProcessingMessages.Set();
            }
        }
        #endregion

        #region Main App Exit Implementation

        // This guy will watch the main app process waiting
        //   for it to exit and then force the console to close if the
        //   main app exits without signaling us to shut down.
        /// <summary>
        /// This method is started by the <see cref="Start"/> method as a background thread
        ///   (<see cref="Thread.IsBackground"/> so it can kill itself). This monitors the
        ///   process id passed into the ctor for an exit event leaving open the possibility
        ///   that the main app has crashed or bailed out and the capture process should be
        ///   exited as a result.
        /// </summary>
        private void WaitForMainAppToExit()
        {
            // Every failure is swallowed: a missing process, a process id of -1, or Set on an
            // event that Dispose has already closed.
            try
            {
                // Throws ArgumentException when no process has this id, which also covers a main
                // app that exited before this call.
                using (Process mainAppProcess = Process.GetProcessById(this.mainAppProcessId))
                {
                    // GetProcessById either returns a process or throws, so in practice this check
                    // never fails.
                    if (mainAppProcess != null)
                    {
                        // Check if we are too late in spinning up this thread and the thread already exited right before we got a chance to query it.
                        if (mainAppProcess.HasExited)
                        {
                            // The main app exited between the lookup and this check, so the loop
                            // is told right away.
                            this.mainAppExitedEvent.Set();
                        }
                        else
                        {
                            // No timeout is given; this background thread waits for as long as the
                            // main app runs.
                            mainAppProcess.WaitForExit();
                            // The mainAppExitedEvent object could already have been disposed by the time the
                            //   main app exits, so any exception from Set() is caught below.
                            this.mainAppExitedEvent.Set();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The process already ended before we got to it or the event was already
                //   disposed, so there is nothing left to do.
            }
        }
        #endregion

        #region Handle Stop Processing Signal

        /// <summary>
        /// This method is started by the <see cref="Start"/> method as a background thread
        ///   (<see cref="Thread.IsBackground"/> so it can kill itself). This monitors a
        ///   named event that signals that the main app wants this capture server
        ///   to shut down and bail out.
        /// </summary>
        private void WaitForStopProcessingEvent()
        {
            // Auto-reset and not initially signaled, so each SetEvent from
            // SignalStopProcessingEvent is taken exactly once by the WaitOne below.
            IntPtr stopEvent = NativeUtils.CreateEvent(IntPtr.Zero,
                                                       false,
                                                       false,
                                                       UIACaptureServer.STOPPROCESSINGEVENTNAME);
            // If the named event could not be created, no stop signal can reach this process, and
            // the only way out is the main-app or message path.
            if(stopEvent != IntPtr.Zero)
            {
                // The AutoResetEvent is only a managed wrapper around the native handle; disposing
                // it releases the native handle.
                using(AutoResetEvent stopProcessingEvent = new AutoResetEvent(false))
                {
                    // Passing ownsHandle true gives the handle to the SafeWaitHandle, so it is
                    // closed exactly once, when the using block ends.
                    stopProcessingEvent.SafeWaitHandle = new Microsoft.Win32.SafeHandles.SafeWaitHandle(stopEvent, true);
                    // WaitOne with no timeout always returns true, so this loop runs until the
                    // process ends.
                    bool shouldLoopContinue = true;
                    while(shouldLoopContinue)
                    {
                        // Wait indefinitely for the event to get signaled which indicates
                        //   that we should force the "processAMessageThread" to cancel
                        //   or see if we should leave.
                        if (stopProcessingEvent.WaitOne())
                        {
                            // Wakes the message loop through index 1 so it ends even when no
                            // message is being processed.
                            try
                            {
                                this.mainAppExitedEvent.Set();
                            }
                            catch (ObjectDisposedException)
                            {
                            }
                            Thread localProcessAMessageThread = null;
                            lock (this.processAMessageThreadLock)
                                localProcessAMessageThread = this.processAMessageThread;

                            if(localProcessAMessageThread != null)
                            {
                                // We wait for a maximum amount of time (1 second)
                                //   before we just plum kill the process. This logic will wait one second
                                //   for the possibly waiting process message thread to
                                //   exit on its own. Generally this could happen if the
                                //   capture server had been freshly spun up for a capture
                                //   and the app sent a message to tell us about a new
                                //   session but we don't yet signal the "server has
                                //   started handling messages" signaler and so when the
                                //   app tells the server to stopp processing messages
                                //   there is no message to process, so the call to 
                                //   UIACaptureServer.OopCaptureIpc.ProcessCaptureServerMessage()
                                //   returns an error and the while loop to process messages
                                //   will exit normally, but that is after this function
                                //   executes.
                                if(!localProcessAMessageThread.Join(1000))
                                {
                                    // Killing the process skips StopCaptureServer and all finally
                                    // blocks; native IPC resources are then reclaimed only by the
                                    // OS.
                                    Process currentProcess = Process.GetCurrentProcess();
                                    using(currentProcess)
                                    {
                                        // If after 1 second we are still waiting for a process
                                        //   message to exit then kill ourselves.
                                        currentProcess.Kill();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Never reached, because WaitOne without a timeout returns only true.
                            shouldLoopContinue = false;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
