// Stand-in for RemoteWakeAgentAPI, the COM class of the Intel Remote Wake agent: a Windows service
// bound to the platform's firmware, which these machines lack. It is not the agent: it only keeps
// the agent's parameters and enabled clients, and lets whoever plays the platform raise its events.
// On a Windows PC with the agent, the agent's COM class takes this file's place.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Intel.RemoteWake.WakeClientLib
{
    public class RemoteWakeAgentAPI : IRemoteWakeAgentAPI
    {
        public static readonly Dictionary<string, string> Params = new Dictionary<string, string>();
        public static readonly Dictionary<Guid, SetStatusDelegate> Clients = new Dictionary<Guid, SetStatusDelegate>();

        public static void RaiseEvent(RemoteWakeEvents e, uint parameter)
        {
            foreach (SetStatusDelegate callback in Clients.Values)
            {
                callback((uint)e, parameter);
            }
        }

        public void Enable(Guid appInstanceId, string bsClientVersion, SetStatusDelegate StatusCallback)
        {
            Clients[appInstanceId] = StatusCallback;
        }

        public void Disable(Guid appInstanceId)
        {
            Clients.Remove(appInstanceId);
        }

        public void GetRemoteWakeParam(Guid appInstanceId, string bsKey, out string pbsRetValue)
        {
            if (!Params.TryGetValue(bsKey, out pbsRetValue))
            {
                throw new COMException("Key not supported: " + bsKey, (int)ReturnCode.E_KEY_NOT_SUPPORTED);
            }
        }

        public void SetRemoteWakeParam(Guid appInstanceId, string bsKey, string bsValue)
        {
            Params[bsKey] = bsValue;
        }
    }
}
