using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Test helpers: a fresh data folder as README lays it out, the example host's commands, and a hand
// sent as real UDP packets to the scene's receiver.
public static class Game
{
    static readonly UdpClient udp = new UdpClient();

    public static string NewDataFolder()
    {
        Engine.Reset();
        string data = Path.Combine(Path.GetTempPath(), "exergame-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        File.Copy(Path.Combine(root, "src/json_config.json"), Path.Combine(data, "json_config.json"));
        File.Copy(Path.Combine(root, "stubs/plotSoglieJson.py"), Path.Combine(data, "plotSoglieJson.py"));
        Application.dataPath = data;
        return data;
    }

    // A new data folder with the game in the menu; the hand server is marked running, so that the
    // menu starts none.
    public static string Start()
    {
        string data = NewDataFolder();
        SetConfig("serverIsActive", "true");
        Program.Start();
        Do("wait 0.1");
        return data;
    }

    public static void Do(params string[] lines)
    {
        foreach (string line in lines)
            Program.Execute(line);
    }

    // What the game logs (Debug.Log, and the exceptions the engine catches) while the action runs.
    public static string Log(Action action)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    // Runs the action on a system whose decimal separator is a comma, as the packets' is not.
    public static void OnCommaDecimalSystem(Action action)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            action();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    public static string Scene => SceneManager.GetActiveScene().name;

    public static string Screen(string path) => Program.Screen().FirstOrDefault(p => p.path == path).text;

    static string ConfigFile => Path.Combine(Application.dataPath, "json_config.json");

    public static string Config(string key) => (string)JObject.Parse(File.ReadAllText(ConfigFile))[key];

    public static void SetConfig(string key, object value)
    {
        JObject config = JObject.Parse(File.ReadAllText(ConfigFile));
        config[key] = JToken.FromObject(value);
        File.WriteAllText(ConfigFile, config.ToString());
    }

    // A calibration of the user, as handCalibration saves it.
    public static string Calibrated(string id, string hand = "Right", float open = 2.5f, float tap = 1.5f, float right = 135, float left = 45)
    {
        string folder = Path.Combine(Application.dataPath, "DATABASE", id, "calibr_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "json_calibration.json"),
            $"{{\"handType\":\"{hand}\",\"refDistance\":100,\"open\":{open},\"tap\":{tap},\"PSDx\":{right},\"PSSx\":{left}}}");
        return folder;
    }

    // A hand centred at (x, y, z) camera pixels in a 640x480 frame: wrist to middle fingertip
    // `length` px along `angle` degrees, thumb to index tip `gap` px across it, the rest at the centre.
    public static string Packet(float x, float y, float z, float length, float angle = 90, float gap = 90, string type = "Right", float depth = 0.25f)
    {
        double a = angle * Math.PI / 180;
        float dx = (float)Math.Cos(a) * length / 2, dy = (float)Math.Sin(a) * length / 2;
        float px = -(float)Math.Sin(a) * gap / 2, py = (float)Math.Cos(a) * gap / 2;
        var points = Enumerable.Repeat(new[] { x, y, z }, 21).ToArray();
        points[0] = new[] { x - dx, y - dy, z };
        points[12] = new[] { x + dx, y + dy, z };
        points[4] = new[] { x + px, y + py, z };
        points[8] = new[] { x - px, y - py, z };
        return "[" + string.Join(",", points.SelectMany(p => p).Select(v => v.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)))
            + $",480,640,{type},100,{depth.ToString(System.Globalization.CultureInfo.InvariantCulture)}]";
    }

    // Sends the packet until the scene's receiver holds it, then runs the frames.
    public static void Hand(string packet, int frames = 1)
    {
        Component receiver = GameObject.Find("Manager").GetComponent<UDPReceiveTrain>() ?? (Component)GameObject.Find("Manager").GetComponent<UDPReceiveCalibration>();
        byte[] bytes = Encoding.UTF8.GetBytes(packet);
        for (int tries = 0; (string)receiver.GetType().GetField("data").GetValue(receiver) != packet; tries++)
        {
            if (tries == 5000)
                throw new TimeoutException("the receiver got no packet");
            udp.Send(bytes, bytes.Length, "127.0.0.1", 8080);
            Thread.Sleep(1);
        }
        for (int i = 0; i < frames; i++)
            Engine.Frame();
    }

    // Moves a hand of the given shape from one centre to another in steps of at most 6 px, and lets
    // what follows the hand catch up.
    public static void Move(float[] from, float[] to, float length, float angle = 90, float gap = 90)
    {
        int steps = (int)Math.Ceiling(Enumerable.Range(0, 3).Max(i => Math.Abs(to[i] - from[i])) / 6) + 1;
        for (int s = 1; s <= steps; s++)
            Hand(Packet(from[0] + (to[0] - from[0]) * s / steps, from[1] + (to[1] - from[1]) * s / steps, from[2] + (to[2] - from[2]) * s / steps, length, angle, gap), s < steps ? 1 : 2);
    }
}
