/*
 * Wraps a COM remote-wake agent so that callers can enable or disable wake support, set busy and
 * mode parameters, and receive session, wake-packet and context notifications. Every agent call
 * runs on one background thread. Public methods and the agent's status callback pass a task code
 * through ThreadInterlock, which wakes that thread with a semaphore and blocks the caller until
 * the result comes back. The thread sends each task to a private helper, which calls the agent and
 * parses its XML or string replies into the public properties. StatusCallback raises its events
 * only after that retrieval has finished, so handlers read fresh property values. The constructor
 * must connect to the agent first; if the connection fails, agent stays null and every public
 * method returns without doing anything.
 */
using System;
using System.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using log4net;

namespace Intel.RemoteWake.WakeClientLib
{
    public class Wake
    {
        /// <summary>
        /// One logger shared by all instances; it traces agent calls, parsed values and any
        /// exception caught on the comm thread.
        /// </summary>
        static ILog log = LogManager.GetLogger(typeof(Wake));

        /// <summary>
        /// Identifies this client in every Enable, Disable, GetRemoteWakeParam and
        /// SetRemoteWakeParam call; it comes from the constructor argument or a new Guid.
        /// </summary>
        Guid appInstanceId;
        /// <summary>
        /// Stays null if creating the COM object throws a COMException; the public methods test it
        /// before posting any task.
        /// </summary>
        IRemoteWakeAgentAPI agent;
        /// <summary>
        /// Holds the delegate given to agent.Enable as an unmanaged function pointer, keeping a
        /// managed reference to it as long as this object lives.
        /// </summary>
        SetStatusDelegate statusCallback;
        /// <summary>
        /// Written by _enable and _disable on the comm thread and read by the public methods on
        /// caller threads to decide whether to post a task at all.
        /// </summary>
        bool enabled;
        /// <summary>
        /// Set by _retrieveSessionData; it holds Guid.Empty unless the reported wake state is
        /// exactly "AVAILABLE".
        /// </summary>
        public Guid SessionId { get; private set; }
        public string WakeURI { get; private set; }
        public string WakeState { get; private set; }
        public string LanStatus { get; private set; }
        public string WlanStatus { get; private set; }
        public string SubStatus { get; private set; }
        public string LastWakePacket { get; private set; }
        /// <summary>
        /// This and SecondsNextNoWakeDuration hold the agent's raw strings and become empty when
        /// the context XML lacks either element.
        /// </summary>
        public string MaxSecondsInS0 { get; private set;  }
        public string SecondsNextNoWakeDuration { get; private set; }
        public bool HibernateSupported { get; private set; }
        public string PlatformType { get; private set; }

        /// <summary>
        /// Runs _threadMain; setting it to null ends that loop after the task currently being
        /// handled.
        /// </summary>
        Thread commThread;
        /// <summary>
        /// A rendezvous that hands one task at a time from a caller to the comm thread and hands
        /// its int result back.
        /// </summary>
        private class ThreadInterlock
        {
            public enum Task
            {
                NONE=0,
                CONNECT_COMM,
                ENABLE,
                DISABLE,
                RETRIEVE_SESSION_DATA,
                RETRIEVE_WAKE_PACKET,
                RETRIEVE_CONTEXT,
                SET_BUSY,
                SET_NOT_BUSY,
                SET_NORMAL_MODE,
                SET_REMOTEWAKE_MODE,
                SET_REMOTEWAKEAV_MODE,
            };

            public enum Results
            {
                OK = 0,
                ERROR = 1
            };

            /// <summary>
            /// Both semaphores start at zero with a maximum of one: callSem signals that a task was
            /// posted, and retSem signals that it finished.
            /// </summary>
            Semaphore callSem = new Semaphore(0, 1);
            Semaphore retSem = new Semaphore(0, 1);
            int result;
            Task task = Task.NONE;

            /// <summary>
            /// The lock keeps callers in series, so only one task is in flight. The task is stored
            /// before callSem is released so the woken thread reads it. The call blocks until
            /// taskCompleted runs and returns 0 for OK or 1 for ERROR. It must not be called from
            /// the comm thread itself, which would then wait on itself.
            /// </summary>
            public int executeTask(Task task)
            {
                lock(this)
                {
                    this.task = task;
                    callSem.Release();
                    retSem.WaitOne();
                    return result;
                }
            }

            /// <summary>
            /// Blocks the comm thread until executeTask posts a task.
            /// </summary>
            public Task wakeForTask()
            {
                callSem.WaitOne();
                return task;
            }

            /// <summary>
            /// Stores the result before releasing retSem so the waiting executeTask reads this
            /// task's value and not an older one.
            /// </summary>
            public void taskCompleted(int result)
            {
                this.task = Task.NONE;
                this.result = result;
                retSem.Release();
            }
        }

        ThreadInterlock threadInterlock = new ThreadInterlock();

        public delegate void WakeStatusChangedDelegate(Wake wakeObj);
        WakeStatusChangedDelegate onWakeSessionChanged;
        /// <summary>
        /// Subscription without a lock: read the current delegate, build a combined copy, and swap
        /// it in only if the field still holds what was read; otherwise retry with the newer value.
        /// Concurrent add and remove calls therefore lose no handler.
        /// </summary>
        public event WakeStatusChangedDelegate WakeSessionChanged
        {
            add
            {
                WakeStatusChangedDelegate expected, current;
                current = onWakeSessionChanged;
                do
                {
                    expected = current;
                    WakeStatusChangedDelegate updated = (WakeStatusChangedDelegate)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref onWakeSessionChanged, updated, expected);
                } while (current != expected);
            }
            remove
            {
                WakeStatusChangedDelegate expected, current;
                current = onWakeSessionChanged;
                do
                {
                    expected = current;
                    WakeStatusChangedDelegate updated = (WakeStatusChangedDelegate)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref onWakeSessionChanged, updated, expected);
                } while (current != expected);
            }
        }

        public delegate void WakeContextChangedDelegate(Wake wakeObj);
        WakeContextChangedDelegate onWakeContextChanged;
        /// <summary>
        /// Same compare-exchange loop as WakeSessionChanged, applied to the context event.
        /// </summary>
        public event WakeContextChangedDelegate WakeContextChanged
        {
            add
            {
                WakeContextChangedDelegate expected, current;
                current = onWakeContextChanged;
                do
                {
                    expected = current;
                    WakeContextChangedDelegate updated = (WakeContextChangedDelegate)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref onWakeContextChanged, updated, expected);
                } while (current != expected);
            }
            remove
            {
                WakeContextChangedDelegate expected, current;
                current = onWakeContextChanged;
                do
                {
                    expected = current;
                    WakeContextChangedDelegate updated = (WakeContextChangedDelegate)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref onWakeContextChanged, updated, expected);
                } while (current != expected);
            }
        }

        public delegate void WakeEventDelegate(Wake wakeObj, bool targeted, string wakePacket);
        WakeEventDelegate onWakeEvent;
        /// <summary>
        /// Same compare-exchange loop; handlers receive whether the wake was targeted and the last
        /// wake packet string.
        /// </summary>
        public event WakeEventDelegate WakeEvent
        {
            add
            {
                WakeEventDelegate expected, current = onWakeEvent;
                do
                {
                    expected = current;
                    WakeEventDelegate updated = (WakeEventDelegate)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref onWakeEvent, updated, expected);
                } while (current != expected);
            }
            remove
            {
                WakeEventDelegate expected, current = onWakeEvent;
                do
                {
                    expected = current;
                    WakeEventDelegate updated = (WakeEventDelegate)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref onWakeEvent, updated, expected);
                } while (current != expected);
            }
        }

        /// <summary>
        /// Each default-constructed instance gets its own random application id.
        /// </summary>
        public Wake() : this(System.Guid.NewGuid())
        {
        }
            
        /// <summary>
        /// Starts the comm thread and then blocks on CONNECT_COMM, so agent is set, or left null,
        /// before the constructor returns. The thread is a background thread and does not keep the
        /// process alive.
        /// </summary>
        public Wake(Guid appID)
        {
            appInstanceId = appID;

            commThread = new Thread(_threadMain);
            commThread.IsBackground = true;
            commThread.Start();
            threadInterlock.executeTask(ThreadInterlock.Task.CONNECT_COMM);
        }

        /// <summary>
        /// Clears commThread and then posts NONE, so the thread wakes, completes the no-op and
        /// finds null at the loop test.
        /// </summary>
        ~Wake()
        {
            commThread = null;
            threadInterlock.executeTask(ThreadInterlock.Task.NONE);
        }

        void _threadMain()
        {
            while (commThread!=null)
            {
                // Every task reports OK unless its helper throws; only the two retrieval tasks can
                // return ERROR on their own.
                int result = (int)ThreadInterlock.Results.OK;
                try
                {
                    ThreadInterlock.Task task = threadInterlock.wakeForTask();

                    switch (task)
                    {
                        // _connectComm swallows COMException, so this task reports OK even when
                        // the agent could not be created.
                        case ThreadInterlock.Task.CONNECT_COMM:
                            _connectComm();
                            result = (int) ThreadInterlock.Results.OK;
                            break;

                        case ThreadInterlock.Task.ENABLE:
                            _enable();
                            result = (int) ThreadInterlock.Results.OK;
                            break;

                        case ThreadInterlock.Task.DISABLE:
                            _disable();
                            result = (int) ThreadInterlock.Results.OK;
                            break;

                        case ThreadInterlock.Task.RETRIEVE_SESSION_DATA:
                            result = _retrieveSessionData();
                            break;

                        case ThreadInterlock.Task.RETRIEVE_WAKE_PACKET:
                            _retrieveWakePacket();
                            result = (int) ThreadInterlock.Results.OK;
                            break;

                        case ThreadInterlock.Task.RETRIEVE_CONTEXT:
                            result = _retrieveContext();
                            break;

                        case ThreadInterlock.Task.SET_BUSY:
                            _setBusy(true);
                            result = (int) ThreadInterlock.Results.OK;
                            break;

                        case ThreadInterlock.Task.SET_NOT_BUSY:
                            _setBusy(false);
                            result = (int) ThreadInterlock.Results.OK;
                            break;

                        case ThreadInterlock.Task.SET_NORMAL_MODE:
                            _setNormalMode();
                            result = (int) ThreadInterlock.Results.OK;
                            break;

                        case ThreadInterlock.Task.SET_REMOTEWAKE_MODE:
                            _setRemoteWakeMode();
                            result = (int) ThreadInterlock.Results.OK;
                            break;

                        case ThreadInterlock.Task.SET_REMOTEWAKEAV_MODE:
                            _setRemoteWakeAVMode();
                            result = (int) ThreadInterlock.Results.OK;
                            break;

                        case ThreadInterlock.Task.NONE:
                            result = (int) ThreadInterlock.Results.OK;
                            break;
                    }
                }
                catch (Exception e)
                {
                    // For COM failures the HRESULT is also logged as a ReturnCode name; any
                    // exception makes the task report ERROR.
                    COMException ce = e as COMException;
                    if (ce != null)
                    {
                        ReturnCode rc = (ReturnCode) ce.ErrorCode;
                        log.Debug("Result: " + rc);
                    }

                    log.Debug(e);
                    result = (int) ThreadInterlock.Results.ERROR;
                }
                finally
                {
                    // Signals completion even when the task threw, so the blocked caller is always
                    // released.
                    threadInterlock.taskCompleted(result);
                } 
            }
        }

        void _setBusy(bool busy)
        {
            // The agent key "Busy" takes the literal values "Yes" or "No".
            agent.SetRemoteWakeParam(appInstanceId, "Busy", busy?"Yes":"No");
        }

        void _setNormalMode()
        {
            // This and the next two methods send the same "ChangeMode" key with one of three mode
            // strings.
            agent.SetRemoteWakeParam(appInstanceId, "ChangeMode", "NormalWakeMode");
        }

        void _setRemoteWakeMode()
        {
            agent.SetRemoteWakeParam(appInstanceId, "ChangeMode", "RemoteWakeMode");
        }

        void _setRemoteWakeAVMode()
        {
            agent.SetRemoteWakeParam(appInstanceId, "ChangeMode", "RemoteWakeAVMode");
        }

        void _disable()
        {
            // Clears busy before disabling. If either agent call throws, enabled stays true and
            // the task reports ERROR.
            _setBusy(false);
            agent.Disable(appInstanceId);
            enabled = false;
        }

        void _enable()
        {
            agent.Enable(appInstanceId, "1.0", statusCallback);
            log.Debug("Enable complete for id: " + appInstanceId.ToString());
            // enabled becomes true as soon as Enable succeeds, before the parameter reads. If a
            // later read throws, the object stays enabled while the task reports ERROR.
            enabled = true;

            string s;
            agent.GetRemoteWakeParam(appInstanceId, "HibernateSupported", out s);
            // Only the exact string "Yes" counts as support; null or any other value gives false.
            HibernateSupported = s == "Yes";

            string sType;
            agent.GetRemoteWakeParam(appInstanceId, "PlatformType", out sType);
            PlatformType = sType;
        }

        void _connectComm()
        {
            log.Debug("Instantiating remote wake API");
            try
            {
                // Only a COMException is caught here; any other exception reaches _threadMain and
                // makes CONNECT_COMM report ERROR.
                agent = new RemoteWakeAgentAPI();
                statusCallback = new SetStatusDelegate(StatusCallback);
                log.Debug("API instantiated");
            }
            catch (COMException)
            {
                log.Debug("API failed to load");
            }
        }

        void _retrieveWakePacket()
        {
            string val;
            agent.GetRemoteWakeParam(appInstanceId, "WakePacketContents", out val);
            LastWakePacket = val;
        }
        
        int _retrieveContext()
        {
            string val;
            agent.GetRemoteWakeParam(appInstanceId, "ContextXML", out val);
            log.Debug("Context info: " + val);

            // XDocument.Parse throws on null or malformed XML; the catch in _threadMain then
            // reports ERROR and leaves both properties unchanged.
            XDocument doc = XDocument.Parse(val);
            string maxS0;
            string secondsNextNoWake;
            // Both elements are required, and || stops at the first one missing. For example, XML
            // holding only MaxSecondsInS0 = 600 clears both properties and returns ERROR.
            if (!_tryExtractContextValue(doc, "MaxSecondsInS0", out maxS0)
                || !_tryExtractContextValue(doc, "SecondsNextNoWakeDuration", out secondsNextNoWake))
            {
                log.Debug("Unable to extract valid context values from wake service");
                MaxSecondsInS0 = "";
                SecondsNextNoWakeDuration = "";
                return (int) ThreadInterlock.Results.ERROR;
            }

            MaxSecondsInS0 = maxS0;
            SecondsNextNoWakeDuration = secondsNextNoWake;

            log.DebugFormat("MaxSecondsInS0={0}; SecondsNextNoWakeDuration={1}", MaxSecondsInS0, SecondsNextNoWakeDuration);

            return (int) ThreadInterlock.Results.OK;
        }

        bool _tryExtractContextValue(XDocument doc, string elementName, out string val)
        {
            val = null;

            // The absolute path matches only a direct child of a root element named ContextInfo.
            // An empty element has Value "" and still counts as found.
            XElement elem = doc.XPathSelectElement("/ContextInfo/" + elementName);
            if (elem == null || elem.Value == null)
            {
                return false;
            }

            val = elem.Value;
            return true;
        }

        int _retrieveSessionData()
        {
            string val;
            agent.GetRemoteWakeParam(appInstanceId, "SessionInfoXML", out val);
            log.Debug("Session info: " + val);
            // As with context, a parse exception leaves the previous session properties in place
            // and reports ERROR through _threadMain.
            XDocument doc = XDocument.Parse(val);

            Guid retrievedSessionId;
            string retrievedWakeURI, state, lanStatus, wlanStatus, subStatus;
            // Requires a SessionId that parses as a Guid, a WakeServerGUID or else a
            // WakeServerURI, and a PlatformWakeState that carries LAN, WLAN and OTHER attributes.
            // If any is missing, all six properties are cleared.
            if(!_tryExtractGuid(doc, "SessionId", out retrievedSessionId)
                || (!_tryExtractValue(doc, "WakeServerGUID", out retrievedWakeURI)
                    && !_tryExtractValue(doc, "WakeServerURI", out retrievedWakeURI))
                || !_tryExtractWakeState(doc, out state, out lanStatus, out wlanStatus, out subStatus))
            {
                log.Debug("Unable to extract valid session values from wake service");
                SessionId = Guid.Empty;
                WakeURI = "";
                WakeState = "";
                LanStatus = "";
                WlanStatus = "";
                SubStatus = "";
                return (int) ThreadInterlock.Results.ERROR;
            }

            WakeState = state;
            // The session id and URI are published only for the exact, case-sensitive state
            // "AVAILABLE". For example, a state of "UNAVAILABLE" with a valid id still yields
            // Guid.Empty and "". The LAN, WLAN and sub-status values are published in either case.
            if (WakeState != "AVAILABLE")
            {
                SessionId = Guid.Empty;
                WakeURI = "";
            }
            else
            {
                SessionId = retrievedSessionId;
                WakeURI = retrievedWakeURI;
            }
            LanStatus = lanStatus;
            WlanStatus = wlanStatus;
            SubStatus = subStatus;

            log.DebugFormat("SessionID={0}; WakeURL={1}", SessionId, WakeURI);

            return (int) ThreadInterlock.Results.OK;
        }

        /// <summary>
        /// Fails when the element is missing or its text is not a Guid format accepted by
        /// Guid.TryParse; guid is then Guid.Empty.
        /// </summary>
        bool _tryExtractGuid(XDocument doc, string elementName, out Guid guid)
        {
            guid = Guid.Empty;

            string guidStr;
            if(!_tryExtractValue(doc, elementName, out guidStr)
                || !Guid.TryParse(guidStr, out guid))
            {
                return false;
            }

            return true;
        }

        bool _tryExtractValue(XDocument doc, string elementName, out string val)
        {
            val = null;

            // Same lookup as _tryExtractContextValue, but under a root element named SessionInfo.
            XElement elem = doc.XPathSelectElement("/SessionInfo/" + elementName);
            if (elem == null || elem.Value == null)
            {
                return false;
            }

            val = elem.Value;
            return true;
        }

        bool _tryExtractWakeState(XDocument doc, out string state, out string lanStatus, out string wlanStatus, out string subStatus)
        {
            state = null;
            lanStatus = null;
            wlanStatus = null;
            subStatus = null;

            // The element text is the overall wake state, and its LAN, WLAN and OTHER attributes
            // give the per-interface statuses. All three attributes must be present.
            XElement elem = doc.XPathSelectElement("/SessionInfo/PlatformWakeState");
            if (elem == null || elem.Value == null)
            {
                return false;
            }

            XAttribute lanAttrib = elem.Attribute("LAN");
            XAttribute wlanAttrib = elem.Attribute("WLAN");
            XAttribute otherAttrib = elem.Attribute("OTHER");
            if (lanAttrib == null || wlanAttrib == null || otherAttrib == null)
            {
                return false;
            }

            lanStatus = lanAttrib.Value;
            wlanStatus = wlanAttrib.Value;
            subStatus = otherAttrib.Value;

            state = elem.Value;

            return true;
        }

        /// <summary>
        /// Does nothing when already enabled or when no agent exists. Otherwise it blocks until the
        /// comm thread finishes, and the task's result is discarded.
        /// </summary>
        public void enable()
        {
            if (enabled)
            {
                return;
            }

            if (agent == null)
            {
                return;
            }
            threadInterlock.executeTask(ThreadInterlock.Task.ENABLE);
        }

        /// <summary>
        /// The mirror of enable: it runs only when enabled and an agent exists.
        /// </summary>
        public void disable()
        {
            if (!enabled)
            {
                return;
            }
            if (agent == null)
            {
                return;
            }
            threadInterlock.executeTask(ThreadInterlock.Task.DISABLE);
        }

        /// <summary>
        /// This and the three mode setters below require an enabled client, so calls made before
        /// enable() have no effect.
        /// </summary>
        public void setBusy(bool isBusy)
        {
            if (!enabled)
            {
                return;
            }
            if (agent == null)
            {
                return;
            }
            threadInterlock.executeTask(isBusy ? ThreadInterlock.Task.SET_BUSY : ThreadInterlock.Task.SET_NOT_BUSY);
        }

        public void setNormalMode()
        {
            if (!enabled)
            {
                return;
            }
            if (agent == null)
            {
                return;
            }
            threadInterlock.executeTask(ThreadInterlock.Task.SET_NORMAL_MODE);
        }

        public void setRemoteWakeMode()
        {
            if (!enabled)
            {
                return;
            }
            if (agent == null)
            {
                return;
            }
            threadInterlock.executeTask(ThreadInterlock.Task.SET_REMOTEWAKE_MODE);
        }

        public void setRemoteWakeAVMode()
        {
            if (!enabled)
            {
                return;
            }
            if (agent == null)
            {
                return;
            }
            threadInterlock.executeTask(ThreadInterlock.Task.SET_REMOTEWAKEAV_MODE);
        }

        /// <summary>
        /// Called by the agent through the function pointer registered in _enable. For each known
        /// event, it first fetches the matching data on the comm thread and waits for it, then
        /// raises the event, so handlers see the updated properties. The task result is ignored:
        /// handlers run even after a failed retrieval, and then see cleared or earlier values.
        /// Unknown event codes are only logged, and the method always returns 0.
        /// </summary>
        public uint StatusCallback(uint Event, uint Parameter)
        {
            RemoteWakeEvents e = (RemoteWakeEvents)Event;
            log.DebugFormat("Event={0}; Parameter={1}", e, Parameter);
            switch(e)
            {
                case RemoteWakeEvents.REMOTE_WAKE_NEW_SESSION:
                    { 
                    log.Debug("NewSession");
                    threadInterlock.executeTask(ThreadInterlock.Task.RETRIEVE_SESSION_DATA);
                    if (onWakeSessionChanged != null)
                    {
                        onWakeSessionChanged(this);
                    }
                    break;
                    } 

                case RemoteWakeEvents.REMOTE_WAKE_GENERIC_WAKE:
                case RemoteWakeEvents.REMOTE_WAKE_TARGETED_WAKE:
                    {
                    log.Debug("Remote Wake");
                    threadInterlock.executeTask(ThreadInterlock.Task.RETRIEVE_WAKE_PACKET);
                    if (onWakeEvent != null)
                    {
                        // targeted is true only for REMOTE_WAKE_TARGETED_WAKE; generic wakes pass
                        // false with the same freshly read packet.
                        onWakeEvent(this, (e==RemoteWakeEvents.REMOTE_WAKE_TARGETED_WAKE), LastWakePacket);
                    }
                    break;
                    }

                case RemoteWakeEvents.REMOTE_WAKE_CONTEXT_CHANGE:
                    {
                    log.Debug("ContextChange");
                    threadInterlock.executeTask(ThreadInterlock.Task.RETRIEVE_CONTEXT);
                    if(onWakeContextChanged != null)
                    {
                        onWakeContextChanged(this);
                    }
                    break;
                    }
            }

            return 0;
        }
    }

    /// <summary>
    /// The dual COM interface of the agent; each method's DispId and BStr marshalling must match
    /// the agent's declaration.
    /// </summary>
    [ComImport, Guid("5c9fcd8f-cea8-4e19-b089-8097c2139256"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface IRemoteWakeAgentAPI
    {
        /// <summary>
        /// Registers the client id, the version string "1.0" sent by _enable, and the status
        /// callback, which is marshalled as a native function pointer.
        /// </summary>
        [DispId(1)]
        void Enable([In] Guid appInstanceId, [MarshalAs(UnmanagedType.BStr), In] string bsClientVersion, [MarshalAs(UnmanagedType.FunctionPtr), In] SetStatusDelegate StatusCallback);

        [DispId(2)]
        void Disable([In] Guid appInstanceId);

        /// <summary>
        /// Reads one named parameter as a BSTR; the keys used include SessionInfoXML, ContextXML,
        /// WakePacketContents, HibernateSupported and PlatformType.
        /// </summary>
        [DispId(3)]
        void GetRemoteWakeParam([In] Guid appInstanceId, [In, MarshalAs(UnmanagedType.BStr)] string bsKey, [MarshalAs(UnmanagedType.BStr)] out string pbsRetValue);

        [DispId(4)]
        void SetRemoteWakeParam([In] Guid appInstanceId, [In, MarshalAs(UnmanagedType.BStr)] string bsKey, [In, MarshalAs(UnmanagedType.BStr)] string bsValue);
    }

    /// <summary>
    /// The StdCall signature the agent uses to deliver an event code and parameter to
    /// StatusCallback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate uint SetStatusDelegate(uint Event, uint Parameter);

    /// <summary>
    /// HRESULT values that _threadMain uses only to give a readable name to a COMException error
    /// code in the log.
    /// </summary>
    public enum ReturnCode
    {
        S_SUCCESS = 0,
        E_REMOTE_WAKE_AGENT_NOT_FOUND = unchecked((int)0x80049501),
        E_INTERNAL_ERROR = unchecked((int)0x80049502),
        E_INVALID_PARAMETER = unchecked((int)0x80049503),
        E_KEY_NOT_SUPPORTED = unchecked((int)0x80049504),
        E_UNSUPPORTED_VERSION = unchecked((int)0x80049505),
        E_NOT_INITIALIZED = unchecked((int)0x80049506)
    }
    
    /// <summary>
    /// Event codes that arrive in StatusCallback's Event argument; any other value falls through
    /// its switch.
    /// </summary>
    public enum RemoteWakeEvents : uint
    {
        REMOTE_WAKE_NEW_SESSION = 38144,
        REMOTE_WAKE_CONTEXT_CHANGE = 38145,
        REMOTE_WAKE_GENERIC_WAKE = 38146,
        REMOTE_WAKE_TARGETED_WAKE = 38147
    };
}
