/*
 * Tests Wake against the static Params and Clients dictionaries of RemoteWakeAgentAPI. Each test
 * seeds Params and drives Wake through enable, a setter or RaiseEvent. It then asserts on Wake's
 * properties or on what Wake wrote back into Params and Clients. Both dictionaries are static and
 * shared, so the constructor clears them and the assembly attribute turns off parallel runs,
 * keeping values from leaking between tests.
 */
using System;
using Intel.RemoteWake.WakeClientLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intel.RemoteWake.WakeClientLib.Tests
{
    public class WakeTests
    {
        /// <summary>
        /// A fixed instance id lets tests look up this client's key in Clients.
        /// </summary>
        static readonly Guid appId = new Guid("0b3d5c1e-7a2f-4e68-9d10-5c4b3a2f1e0d");
        const string sessionGuid = "6f1c2e0a-8d1b-4a57-9c3e-2b7f4e5a1d90";
        /// <summary>
        /// The URI form of the server element; one test appends a WakeServerGUID element after it.
        /// </summary>
        const string uriServer = "<WakeServerURI>https://wake.example.com/s</WakeServerURI>";

        /// <summary>
        /// xUnit creates a new instance for each test, so this clearing runs before every test.
        /// </summary>
        public WakeTests()
        {
            RemoteWakeAgentAPI.Params.Clear();
            RemoteWakeAgentAPI.Clients.Clear();
        }

        /// <summary>
        /// Both platform keys are seeded because enable reads them; with them missing, a later test
        /// shows PlatformType staying null.
        /// </summary>
        static Wake enabledWake()
        {
            RemoteWakeAgentAPI.Params["HibernateSupported"] = "No";
            RemoteWakeAgentAPI.Params["PlatformType"] = "Desktop";
            Wake wake = new Wake(appId);
            wake.enable();
            return wake;
        }

        /// <summary>
        /// The attributes are inserted as raw text, so a test can omit one, such as OTHER, to make
        /// the session unreadable.
        /// </summary>
        static string sessionXml(string server, string state, string attributes)
        {
            return "<SessionInfo><SessionId>" + sessionGuid + "</SessionId>" + server
                + "<PlatformWakeState " + attributes + ">" + state + "</PlatformWakeState></SessionInfo>";
        }

        /// <summary>
        /// Callers assert right after this returns, so they rely on the session handler having run
        /// during RaiseEvent.
        /// </summary>
        static Wake newSession(string xml)
        {
            Wake wake = enabledWake();
            RemoteWakeAgentAPI.Params["SessionInfoXML"] = xml;
            RemoteWakeAgentAPI.RaiseEvent(RemoteWakeEvents.REMOTE_WAKE_NEW_SESSION, 0);
            return wake;
        }

        [Fact]
        public void EnableRegistersWithAgentAndReadsPlatform()
        {
            RemoteWakeAgentAPI.Params["HibernateSupported"] = "Yes";
            RemoteWakeAgentAPI.Params["PlatformType"] = "Laptop";
            Wake wake = new Wake(appId);

            wake.enable();
            // Changing PlatformType between the two enable calls shows the second call does not
            // re-read it, since the assert still expects "Laptop".
            RemoteWakeAgentAPI.Params["PlatformType"] = "Desktop";
            wake.enable();

            Assert.True(RemoteWakeAgentAPI.Clients.ContainsKey(appId));
            Assert.True(wake.HibernateSupported);
            Assert.Equal("Laptop", wake.PlatformType);
        }

        [Fact]
        public void DisableClearsBusyAndUnregisters()
        {
            Wake wake = enabledWake();
            // Busy is set to "Yes" first, so the "No" checked after disable can only come from
            // disable.
            wake.setBusy(true);

            wake.disable();

            Assert.Equal("No", RemoteWakeAgentAPI.Params["Busy"]);
            Assert.False(RemoteWakeAgentAPI.Clients.ContainsKey(appId));
        }

        [Fact]
        public void SetBusyReportsYesOrNo()
        {
            Wake wake = enabledWake();

            wake.setBusy(true);
            Assert.Equal("Yes", RemoteWakeAgentAPI.Params["Busy"]);
            wake.setBusy(false);
            Assert.Equal("No", RemoteWakeAgentAPI.Params["Busy"]);
        }

        [Fact]
        public void ModeCallsSetChangeMode()
        {
            Wake wake = enabledWake();

            // Each mode setter writes its own value under the single ChangeMode key, and the last
            // call wins.
            wake.setNormalMode();
            Assert.Equal("NormalWakeMode", RemoteWakeAgentAPI.Params["ChangeMode"]);
            wake.setRemoteWakeMode();
            Assert.Equal("RemoteWakeMode", RemoteWakeAgentAPI.Params["ChangeMode"]);
            wake.setRemoteWakeAVMode();
            Assert.Equal("RemoteWakeAVMode", RemoteWakeAgentAPI.Params["ChangeMode"]);
        }

        [Fact]
        public void NewSessionFillsSessionAndRaisesEvent()
        {
            Wake wake = enabledWake();
            Wake changed = null;
            wake.WakeSessionChanged += w => changed = w;
            RemoteWakeAgentAPI.Params["SessionInfoXML"] = sessionXml(uriServer, "AVAILABLE", "LAN=\"UP\" WLAN=\"DOWN\" OTHER=\"NONE\"");

            RemoteWakeAgentAPI.RaiseEvent(RemoteWakeEvents.REMOTE_WAKE_NEW_SESSION, 0);

            Assert.Same(wake, changed);
            Assert.Equal(new Guid(sessionGuid), wake.SessionId);
            Assert.Equal("https://wake.example.com/s", wake.WakeURI);
            Assert.Equal("AVAILABLE", wake.WakeState);
            Assert.Equal("UP", wake.LanStatus);
            Assert.Equal("DOWN", wake.WlanStatus);
            Assert.Equal("NONE", wake.SubStatus);
        }

        [Fact]
        public void UnreadableSessionResetsAllSessionProperties()
        {
            Wake wake = newSession(sessionXml(uriServer, "AVAILABLE", "LAN=\"UP\" WLAN=\"DOWN\" OTHER=\"NONE\""));
            // This is the same session without the OTHER attribute; all six properties are
            // expected to reset to Guid.Empty or "", not keep the earlier values.
            RemoteWakeAgentAPI.Params["SessionInfoXML"] = sessionXml(uriServer, "AVAILABLE", "LAN=\"UP\" WLAN=\"DOWN\"");

            RemoteWakeAgentAPI.RaiseEvent(RemoteWakeEvents.REMOTE_WAKE_NEW_SESSION, 0);

            Assert.Equal(Guid.Empty, wake.SessionId);
            Assert.Equal("", wake.WakeURI);
            Assert.Equal("", wake.WakeState);
            Assert.Equal("", wake.LanStatus);
            Assert.Equal("", wake.WlanStatus);
            Assert.Equal("", wake.SubStatus);
        }

        [Fact]
        public void SessionNotAvailableLeavesSessionIdAndWakeURIEmpty()
        {
            // With UNAVAILABLE, the state and LAN status are still taken, but SessionId and
            // WakeURI stay empty even though the XML holds both.
            Wake wake = newSession(sessionXml(uriServer, "UNAVAILABLE", "LAN=\"DOWN\" WLAN=\"DOWN\" OTHER=\"NONE\""));

            Assert.Equal(Guid.Empty, wake.SessionId);
            Assert.Equal("", wake.WakeURI);
            Assert.Equal("UNAVAILABLE", wake.WakeState);
            Assert.Equal("DOWN", wake.LanStatus);
        }

        [Fact]
        public void SessionTakesWakeServerGUIDBeforeURI()
        {
            // The XML holds both a URI and a GUID, and WakeURI gets "server-7" even though the URI
            // element comes first.
            Wake wake = newSession(sessionXml(
                uriServer + "<WakeServerGUID>server-7</WakeServerGUID>",
                "AVAILABLE", "LAN=\"UP\" WLAN=\"UP\" OTHER=\"NONE\""));

            Assert.Equal("server-7", wake.WakeURI);
        }

        [Fact]
        public void RemoteWakeReadsPacketAndTellsTargeted()
        {
            Wake wake = enabledWake();
            RemoteWakeAgentAPI.Params["WakePacketContents"] = "00-1B-21-3C-4D-5E";
            bool? targeted = null;
            string packet = null;
            wake.WakeEvent += (w, t, p) => { targeted = t; packet = p; };

            // A generic wake reports targeted as false and a targeted wake reports true; in both
            // cases the packet comes from WakePacketContents and is also kept in LastWakePacket.
            RemoteWakeAgentAPI.RaiseEvent(RemoteWakeEvents.REMOTE_WAKE_GENERIC_WAKE, 0);
            Assert.False(targeted);
            RemoteWakeAgentAPI.RaiseEvent(RemoteWakeEvents.REMOTE_WAKE_TARGETED_WAKE, 0);
            Assert.True(targeted);
            Assert.Equal("00-1B-21-3C-4D-5E", packet);
            Assert.Equal("00-1B-21-3C-4D-5E", wake.LastWakePacket);
        }

        [Fact]
        public void ContextChangeFillsContextAndRaisesEvent()
        {
            Wake wake = enabledWake();
            Wake changed = null;
            wake.WakeContextChanged += w => changed = w;
            RemoteWakeAgentAPI.Params["ContextXML"] = "<ContextInfo><MaxSecondsInS0>600</MaxSecondsInS0>"
                + "<SecondsNextNoWakeDuration>3600</SecondsNextNoWakeDuration></ContextInfo>";

            RemoteWakeAgentAPI.RaiseEvent(RemoteWakeEvents.REMOTE_WAKE_CONTEXT_CHANGE, 0);
            Assert.Same(wake, changed);
            Assert.Equal("600", wake.MaxSecondsInS0);
            Assert.Equal("3600", wake.SecondsNextNoWakeDuration);

            // Dropping SecondsNextNoWakeDuration empties both properties, not only the missing
            // one; values stay strings such as "600".
            RemoteWakeAgentAPI.Params["ContextXML"] = "<ContextInfo><MaxSecondsInS0>900</MaxSecondsInS0></ContextInfo>";
            RemoteWakeAgentAPI.RaiseEvent(RemoteWakeEvents.REMOTE_WAKE_CONTEXT_CHANGE, 0);
            Assert.Equal("", wake.MaxSecondsInS0);
            Assert.Equal("", wake.SecondsNextNoWakeDuration);
        }

        [Fact]
        public void CallsBeforeEnableChangeNothingAtAgent()
        {
            // A Wake that was never enabled is expected to skip the agent on every call, disable
            // included, so both dictionaries stay empty.
            Wake wake = new Wake(appId);

            wake.setBusy(true);
            wake.setNormalMode();
            wake.setRemoteWakeMode();
            wake.setRemoteWakeAVMode();
            wake.disable();

            Assert.Empty(RemoteWakeAgentAPI.Params);
            Assert.Empty(RemoteWakeAgentAPI.Clients);
        }

        [Fact]
        public void AgentErrorStaysOnCommThread()
        {
            // Params is empty, so GetRemoteWakeParam throws a COMException with
            // E_KEY_NOT_SUPPORTED; enable must not pass the throw on, and the registration made
            // before the reads must remain.
            Wake wake = new Wake(appId);

            wake.enable();

            Assert.True(RemoteWakeAgentAPI.Clients.ContainsKey(appId));
            Assert.Null(wake.PlatformType);
        }
    }
}
