using System;
using System.IO;
using UnityEngine;

// Test helpers: a fresh data folder as README lays it out, and the game started in the menu.
public static class Game
{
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
}
