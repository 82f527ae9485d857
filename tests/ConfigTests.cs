using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Parallel test runs are turned off for the whole assembly, so no other test touches the config
/// file while this one rewrites it.
/// </summary>
public class ConfigTests
{
    [Fact]
    public void ReadsAndRewritesTheConfig()
    {
        string data = Game.NewDataFolder();
        var menu = new GameObject("CanvasMenu").AddComponent<ChangeSceneWithButton>();

        Assert.Equal("false", menu.GetConfigValue("isActiveCalibration"));
        Assert.Equal(7f, menu.GetConfigValue("timerCalibration"));
        Assert.Equal("", menu.GetConfigValue("jsonCalibrationPath"));
        Assert.Equal("false", menu.GetConfigValue("serverIsActive"));
        // "calibr" is not a key of the fresh config, so the lookup returns null instead of
        // throwing.
        Assert.Null(menu.GetConfigValue("calibr"));

        menu.editParamConfig("serverIsActive", "true");
        JObject config = JObject.Parse(File.ReadAllText(Path.Combine(data, "json_config.json")));
        Assert.Equal("true", (string)config["serverIsActive"]);
        Assert.Equal(7, (int)config["timerCalibration"]);
        // Five keys: rewriting one value keeps every other key and adds none.
        Assert.Equal(5, config.Count);

        File.Delete(Path.Combine(data, "json_config.json"));
        // With the file gone, reads return null instead of throwing.
        Assert.Null(menu.GetConfigValue("isActiveCalibration"));
    }
}
