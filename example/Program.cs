// The example host: does the engine's part. It takes the data folder (Application.dataPath) as its
// argument, starts in the menu, runs the frames at 30 a second and reads typed lines that stand
// for the keyboard and the mouse; the end of the input quits the application.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Application.dataPath = System.IO.Path.GetFullPath(args[0]);
        Start();
        Engine.paced = true;
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (Engine.running)
        {
            if (lines.TryTake(out string line))
                Execute(line);
            else if (lines.IsCompleted)
                Application.Quit();
            else
                Engine.Frame();
        }
    }

    public static void Start()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("mainMenu");
        Engine.Frame();
    }

    // type <text>, click <button>, space, escape, wait <seconds>, show; input takes a frame.
    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "type":
                Engine.Frame(() => GameObject.Find("InputID").GetComponent<TMP_InputField>().text = argument);
                break;
            case "click":
                if (GameObject.Find(argument)?.GetComponent<Button>() == null)
                    Console.WriteLine("no button " + argument);
                else
                    Engine.Frame(() => GameObject.Find("CanvasMenu").GetComponent<ChangeSceneWithButton>().ChangeScene(argument));
                break;
            case "space":
            case "escape":
                Engine.Press(words[0] == "space" ? KeyCode.Space : KeyCode.Escape);
                Engine.Frame();
                break;
            case "wait":
                Engine.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "show":
                Console.WriteLine("-- " + SceneManager.GetActiveScene().name);
                foreach (var (path, text) in Screen())
                    Console.WriteLine(path + ": " + text);
                break;
            case "":
                break;
            default:
                Console.WriteLine("unknown: " + line);
                break;
        }
    }

    // The path and text of every active text object in the scene: the screen.
    public static (string path, string text)[] Screen() => Engine.Objects()
        .Where(o => o.activeInHierarchy && (o.GetComponent<TMP_Text>() != null || o.GetComponent<TMP_InputField>() != null))
        .Select(o => (Path(o.transform), o.GetComponent<TMP_Text>()?.text ?? o.GetComponent<TMP_InputField>().text)).ToArray();

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
}
