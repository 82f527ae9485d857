/*
 * Drives the main menu through typed commands. It checks that an ID is needed before calibrating,
 * that a calibration gets a fresh folder and sets the config's path and calibr flag, and that
 * training loads the user's newest calibration. It also checks that an unknown ID is refused and
 * that a started hand server keeps running while it prints.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

public class MenuTests
{
    [Fact]
    public void NewUserCalibratesThenTrainsOnTheNewestCalibration()
    {
        string data = Game.Start();
        Assert.StartsWith("Inserisci l'ID utente", Game.Screen("CanvasMenu/popup/Text"));

        Game.Do("click Calibration", "wait 0.1");
        Assert.Equal("mainMenu", Game.Scene);

        Game.Do("type u12", "click Calibration", "wait 0.1");
        // Single fails unless exactly one calibr_ folder was made for the new user.
        string folder = Directory.GetDirectories(Path.Combine(data, "DATABASE", "u12")).Single();
        Assert.StartsWith("calibr_", Path.GetFileName(folder));
        Assert.Equal(folder, Game.Config("jsonCalibrationPath"));
        Assert.Equal("Calibration", Game.Scene);
        Assert.Equal("true", Game.Config("calibr"));

        Game.Do("escape", "wait 0.1");
        Assert.Equal("mainMenu", Game.Scene);
        Assert.Equal("false", Game.Config("calibr"));

        string newest = Game.Calibrated("u12");
        // Backdating the first folder leaves the one Calibrated just wrote as clearly the newest
        // by creation time, even when both were made within the same second.
        Directory.SetCreationTime(folder, System.DateTime.Now.AddDays(-1));
        Game.Do("type u12", "click Training", "wait 0.1");
        Assert.Equal("Training", Game.Scene);
        Assert.Equal(newest, Game.Config("jsonCalibrationPath"));
        Assert.Equal("ID: U12", Game.Screen("Canvas/userID/Text"));
    }

    // The menu starts the hand server, which may print as much as it likes.
    [Fact]
    public void TheHandServerIsNotStoppedByItsOwnOutput()
    {
        // Unlike Start, this sets no serverIsActive, so the menu launches the main.py written
        // next, which puts a million bytes on stdout before creating done.
        string data = Game.NewDataFolder();
        string done = Path.Combine(data, "done");
        File.WriteAllText(Path.Combine(data, "main.py"), $"import sys\nsys.stdout.write('x' * 1000000)\nsys.stdout.flush()\nopen(r'{done}', 'w').close()\n");
        Program.Start();
        Game.Do("wait 0.1");

        // Polls for up to about ten seconds, in 100 tries of 100 ms.
        for (int i = 0; i < 100 && !File.Exists(done); i++)
            Thread.Sleep(100);
        bool finished = File.Exists(done);
        // Quitting comes before the assert so that it runs whether or not the file appeared.
        Game.Do("click QuitGame");

        Assert.True(finished);
    }

    [Fact]
    public void UnknownUserStaysInTheMenu()
    {
        string data = Game.Start();
        Game.Do("type nobody", "click Training", "wait 0.1");

        Assert.Equal("mainMenu", Game.Scene);
        Assert.StartsWith("Utente non presente nel database!", Game.Screen("CanvasMenu/popup/Text"));
        Assert.False(Directory.Exists(Path.Combine(data, "DATABASE", "nobody")));
    }
}
