using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class CalibrationTests
{
    static JObject Read(string folder, string name) => JObject.Parse(File.ReadAllText(Path.Combine(folder, name)));

    [Fact]
    public void CalibrationStepsSaveTheThresholdsAndReturnToTheMenu() => Game.OnCommaDecimalSystem(() =>
    {
        Game.Start();
        Game.SetConfig("timerCalibration", 20);
        Game.Do("type u7", "click Calibration", "wait 0.1");
        string folder = Game.Config("jsonCalibrationPath");
        // The reference distance (the field after the hand type) is fractional.
        string open = Game.Packet(320, 240, 0, 120, 150, 90, "Left", 0).Replace(",100,", ",100.5,"), closed = Game.Packet(320, 240, 0, 30, 30, 15, "Left", 0);
        Game.Hand(open);

        // A second space while the countdown runs does not start another.
        Game.Do("space");
        Assert.Equal("Calibrazione in corso\n7 secondi", Game.Screen("Canvas/popup/Text"));
        Game.Do("wait 1", "space", "wait 7.1");
        Assert.Equal("Apertura-chiusura mano", Game.Screen("Canvas/Calibrazione/Text"));
        foreach (string step in new[] { "Rotazione mano", "Presa digitale", null })
        {
            Game.Do("space");
            for (int i = 0; i < 16 && Game.Scene == "Calibration"; i++)
                Game.Hand(i % 2 == 0 ? open : closed, 15);
            if (step != null)
                Assert.Equal(step, Game.Screen("Canvas/Calibrazione/Text"));
        }

        Assert.Equal("mainMenu", Game.Scene);
        Assert.Equal("u7", Game.Screen("InputID"));
        Assert.Equal("true", Game.Config("isActiveCalibration"));
        JObject thresholds = Read(folder, "json_calibration.json");
        Assert.Equal("Left", (string)thresholds["handType"]);
        Assert.Equal(100.5, (double)thresholds["refDistance"], 3);
        Assert.Equal(1.25, (double)thresholds["open"], 3);
        Assert.Equal(135, (double)thresholds["PSDx"], 2);
        Assert.Equal(45, (double)thresholds["PSSx"], 2);
        Assert.Equal(210, Read(folder, "jsonTap.json")["data"].Count());
    });

    // A step with no hand, a rotation with fewer than the 60 trimmed samples or too few left to
    // take a quarter of, a tapping with fewer than 60: no step throws or saves NaN, and each
    // keeps its starting threshold.
    [Theory]
    [InlineData(30)]
    [InlineData(62)]
    public void StepsWithTooFewSamplesGiveNoThreshold(int rotationSamples)
    {
        Game.Start();
        Game.SetConfig("timerCalibration", 3);
        Game.Do("type u9", "click Calibration", "wait 0.1", "space", "wait 3.1");
        string folder = Game.Config("jsonCalibrationPath");
        string hand = Game.Packet(320, 240, 0, 120);

        string log = Game.Log(() =>
        {
            Game.Do("space", "wait 3.1", "space");
            Game.Hand(hand, rotationSamples);
            Game.Hand("[]");
            Game.Do("wait 3", "space");
            Game.Hand(hand, 30);
            Game.Hand("[]");
            Game.Do("wait 3.1");
        });

        Assert.Equal("mainMenu", Game.Scene);
        Assert.DoesNotMatch(@"Error: \w+Exception", log);
        JObject thresholds = Read(folder, "json_calibration.json");
        Assert.Equal(0, (double)thresholds["open"]);
        Assert.Equal(22.5, (double)thresholds["PSDx"]);
        Assert.Equal(0, (double)thresholds["tap"]);
    }

    static float Mean(System.Collections.Generic.IEnumerable<float> values) => values.Sum() / values.Count();

    [Fact]
    public void ThresholdsTrimAverageAndScaleTheSamples()
    {
        Game.Start();
        Game.SetConfig("timerCalibration", 3);
        Game.Do("type u8", "click Calibration", "wait 0.1", "space", "wait 3.1");
        string folder = Game.Config("jsonCalibrationPath");
        for (int step = 1; step <= 3; step++)
        {
            Game.Do("space");
            for (int k = 0; k < 100 && Game.Scene == "Calibration"; k++)
                Game.Hand(Game.Packet(320, 240, 0, step == 1 ? 300 - 2 * k : 60, step == 2 ? 10 + 1.5f * k : 90, step == 3 ? 10 + 3 * (k % 7) * k % 200 : 60));
        }

        float[] opening = Read(folder, "jsonOpen.json")["data"].Select(t => (float)t).ToArray();
        float[] angles = Read(folder, "jsonPS.json")["data"].Select(t => (float)t).ToArray();
        float[] taps = Read(folder, "jsonTap.json")["data"].Select(t => (float)t).ToArray();
        Assert.Equal(10, opening[0], 2);
        Assert.Equal(10, angles[1], 2);

        float open = Mean(opening.OrderBy(d => d).Skip(30).Take((int)(opening.Length * 0.3f)));
        float tap = Mean(taps.OrderBy(d => d).Skip(30).Take((int)(taps.Length * 0.5f)));
        float[] kept = angles.Skip(30).Take(angles.Length - 60).OrderBy(a => a).ToArray();
        int quarter = (int)(kept.Length * 0.25f);
        float left = Mean(kept.Take(quarter)), right = Mean(kept.Skip(kept.Length - quarter));
        JObject thresholds = Read(folder, "json_calibration.json");
        Assert.Equal(open * 1.25, (double)thresholds["open"], 3);
        Assert.Equal(tap * 1.25, (double)thresholds["tap"], 3);
        Assert.Equal(right - (right - 90) / 4, (double)thresholds["PSDx"], 2);
        Assert.Equal(left + (90 - left) / 4, (double)thresholds["PSSx"], 2);
    }
}
