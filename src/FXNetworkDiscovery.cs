/*
 * Extends Unity's network discovery to recognise the FXServer broadcast. Broadcasts from this
 * machine's own IPv4 address are ignored. Any other broadcast whose data contains the server
 * greeting raises the static OnServerFound event, passing the sender's address.
 */
using System;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;
using System.Net;

public class FXNetworkDiscovery : NetworkDiscovery
{
    public delegate void FXNetworkEvent(object sender, FXNetworkEventArgs eventArgs);

    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        if (fromAddress.Contains(LocalIPAddress()) == false)
        {
            // This must match the broadcastData that FXServer sets, or servers are never reported.
            if (data.Contains("Hello, I\'m an Action Pro Server!" ))
            {
                ServerFound(fromAddress);
            }
        }
    }

    public static string LocalIPAddress()
    {
        string localIP = "0.0.0.0";

        IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
        foreach (IPAddress ip in host.AddressList)
        {
            // IPv6 entries are skipped, and the first IPv4 address in the DNS list wins.
            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                localIP = ip.ToString();
                break;
            }
        }

        return localIP;
    }

    /// <summary>
    /// The event is static, so subscribers hear from every discovery instance without holding a
    /// reference to one.
    /// </summary>
    public static event FXNetworkEvent OnServerFound;

    public void ServerFound(string fromAddress)
    {
        if (OnServerFound != null)
        {
            OnServerFound(this, new FXNetworkEventArgs(fromAddress));
        }
    }
}

// Create a new EventArgs class to report with;
public class FXNetworkEventArgs : EventArgs
{
    public string FromAddress;

    public FXNetworkEventArgs(string fromAddress)
    {
        this.FromAddress = fromAddress;
    }
};
