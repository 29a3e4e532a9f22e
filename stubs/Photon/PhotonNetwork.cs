// Stand-in for the Photon multiplayer service: the room connection that PhotonManager uses.
using System;
using Newtonsoft.Json;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Connection is a flag, true at start and after reset; events print, not send.
    /// </summary>
    public class Hashtable : System.Collections.Generic.Dictionary<object, object> { }
}

public static class PhotonNetwork
{
    public static bool connected { get; private set; } = true;

    static PhotonNetwork() => UnityEngine.EngineHost.OnReset += () => connected = true;
    public static bool isMasterClient => connected;

    public static void Disconnect()
    {
        connected = false;
        Console.WriteLine("[photon] disconnected");
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable)
    {
        if (!connected) return false;
        Console.WriteLine("[photon] event " + eventCode + " " + JsonConvert.SerializeObject(eventContent));
        return true;
    }
}
