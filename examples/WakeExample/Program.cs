/*
 * Runs a Wake client from start to finish against the static parameter table of
 * RemoteWakeAgentAPI. It first seeds the values the agent would report and subscribes to the three
 * Wake events. It then enables the client, sets busy and remote-wake mode, and fires the session,
 * targeted-wake and context-change events through RaiseEvent before disabling. The order matters:
 * RaiseEvent only calls clients that were registered through Enable, so events raised before
 * enable() reach no handler.
 */
using System;
using Intel.RemoteWake.WakeClientLib;

namespace WakeExample
{
    class Program
    {
        static void Main()
        {
            // The agent's side: what the platform would report, put into the stand-in agent.
            RemoteWakeAgentAPI.Params["HibernateSupported"] = "Yes";
            RemoteWakeAgentAPI.Params["PlatformType"] = "Desktop";
            // The tests show that PlatformWakeState must read AVAILABLE for SessionId and WakeURI
            // to be filled; the LAN, WLAN and OTHER attributes feed the three status properties
            // printed by the handler.
            RemoteWakeAgentAPI.Params["SessionInfoXML"] =
                "<SessionInfo><SessionId>6f1c2e0a-8d1b-4a57-9c3e-2b7f4e5a1d90</SessionId>"
                + "<WakeServerURI>https://wake.example.com/session</WakeServerURI>"
                + "<PlatformWakeState LAN=\"UP\" WLAN=\"DOWN\" OTHER=\"NONE\">AVAILABLE</PlatformWakeState></SessionInfo>";
            RemoteWakeAgentAPI.Params["WakePacketContents"] = "00-1B-21-3C-4D-5E";
            RemoteWakeAgentAPI.Params["ContextXML"] =
                "<ContextInfo><MaxSecondsInS0>600</MaxSecondsInS0>"
                + "<SecondsNextNoWakeDuration>3600</SecondsNextNoWakeDuration></ContextInfo>";

            Wake wake = new Wake();
            wake.WakeSessionChanged += w => Console.WriteLine(
                "New session: SessionId={0} WakeURI={1} WakeState={2} LAN={3} WLAN={4} OTHER={5}",
                w.SessionId, w.WakeURI, w.WakeState, w.LanStatus, w.WlanStatus, w.SubStatus);
            wake.WakeEvent += (w, targeted, packet) => Console.WriteLine(
                "Remote wake: targeted={0} packet={1}", targeted, packet);
            wake.WakeContextChanged += w => Console.WriteLine(
                "Context change: MaxSecondsInS0={0} SecondsNextNoWakeDuration={1}",
                w.MaxSecondsInS0, w.SecondsNextNoWakeDuration);

            wake.enable();
            Console.WriteLine("HibernateSupported={0} PlatformType={1}", wake.HibernateSupported, wake.PlatformType);

            wake.setBusy(true);
            wake.setRemoteWakeMode();
            // The indexer throws KeyNotFoundException if setBusy or setRemoteWakeMode did not
            // write its key.
            Console.WriteLine("Agent holds: Busy={0} ChangeMode={1}",
                RemoteWakeAgentAPI.Params["Busy"], RemoteWakeAgentAPI.Params["ChangeMode"]);

            // RaiseEvent hands the event code and a parameter of 0 to the callback of every
            // registered client, which here is only this Wake.
            RemoteWakeAgentAPI.RaiseEvent(RemoteWakeEvents.REMOTE_WAKE_NEW_SESSION, 0);
            RemoteWakeAgentAPI.RaiseEvent(RemoteWakeEvents.REMOTE_WAKE_TARGETED_WAKE, 0);
            RemoteWakeAgentAPI.RaiseEvent(RemoteWakeEvents.REMOTE_WAKE_CONTEXT_CHANGE, 0);

            wake.disable();
            // The tests expect disable to leave Busy at "No".
            Console.WriteLine("Disabled: Busy={0}", RemoteWakeAgentAPI.Params["Busy"]);
        }
    }
}
