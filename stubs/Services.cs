// Stand-ins for the outside services the project calls: Amplitude analytics (prints events), the
// DordevelLocator ads plugin (the interstitial prints; the rewarded video is not loaded and not
// finished unless a test's own call sets it), the Android PermissionsChecker (not granted until asked;
// asking grants), the ShareController share sheet (prints the request), and a time server for
// TimeSync on 127.0.0.1 that answers the current Unix time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public class Amplitude
{
    public static readonly Amplitude Instance = new Amplitude();

    public void logEvent(string eventName, IDictionary<string, object> properties = null)
    {
        Console.WriteLine("Amplitude: " + eventName + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
    }
}

public class DordevelLocator
{
    private static readonly DordevelLocator Plugin = new DordevelLocator();

    public bool IsRewardedVideoLoaded { get; set; }
    public bool RewardedVideoFinishes { get; set; }

    public static DordevelLocator getPlugin()
    {
        return Plugin;
    }

    public void ShowInterstitial()
    {
        Console.WriteLine("Ads: interstitial shown");
    }

    public void ShowRewardedVideoAd(Action<bool> onComplete)
    {
        Console.WriteLine("Ads: rewarded video " + (RewardedVideoFinishes ? "finished" : "not finished"));
        onComplete(RewardedVideoFinishes);
    }
}

public class PermissionsChecker : MonoBehaviour
{
    private static PermissionsChecker _instance;
    private readonly HashSet<string> _granted = new HashSet<string>();

    public event Action<string> OnPermissionGranted;

    public static PermissionsChecker Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("PermissionsChecker").AddComponent<PermissionsChecker>();
            }
            return _instance;
        }
    }

    public bool CheckPermission(string permission)
    {
        return _granted.Contains(permission);
    }

    public void AskForPermission(string permission)
    {
        Console.WriteLine("Permission asked: " + permission);
        _granted.Add(permission);
        OnPermissionGranted?.Invoke(permission);
    }
}

public class ShareController
{
    public void ShareWithPath(string text, string path, string mimeType)
    {
        Console.WriteLine("Share: " + mimeType + " " + path + " \"" + text + "\"");
    }
}

public static class TimeServer
{
    /// <summary>Serves the current Unix time on 127.0.0.1 at the port (a free one for 0); returns its address.</summary>
    public static string Start(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                var body = Encoding.ASCII.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        return "http://127.0.0.1:" + port + "/timestamp.php";
    }
}
