using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The order game through the scene as the example builds it; hand positions in camera pixels from
// the views that example/Scenes.cs describes.
public class ExergameTests
{
    /// <summary>
    /// Camera pixel x and y plus depth z, the form Game.Move takes for its start and end points.
    /// </summary>
    static float[] At(float x, float y, float z) => new[] { x, y, z };

    static string OpenGame()
    {
        Game.Start();
        string folder = Game.Calibrated("u1");
        Game.Do("type u1", "click Exergame", "wait 0.1");
        return folder;
    }

    static JObject Report(string folder, int n) => JObject.Parse(File.ReadAllText(Path.Combine(folder, $"Report_{n}.json")));

    // A closed hand from the basket down onto the first egg slot and back into the basket.
    static void CarryEgg()
    {
        Game.Move(At(170, 270, 150), At(301, 300, 210), 30);
        Game.Move(At(301, 300, 210), At(301, 240, 210), 30);
        Game.Move(At(301, 240, 210), At(170, 270, 150), 30);
        Game.Hand(Game.Packet(170, 270, 150, 30), 35);
    }

    // A tapping hand from above the basket, over the cherries, onto the first slot from the right
    // and back into the basket.
    static void CarryCherry()
    {
        Game.Move(At(267.5f, 360, 210), At(267.5f, 460, 200.7f), 30, 90, 15);
        Game.Move(At(267.5f, 460, 200.7f), At(393.5f, 460, 200.7f), 30, 90, 15);
        Game.Move(At(393.5f, 460, 200.7f), At(393.5f, 327, 200.7f), 30, 90, 15);
        Game.Move(At(393.5f, 327, 200.7f), At(333.5f, 327, 200.7f), 30, 90, 15);
        Game.Move(At(333.5f, 327, 200.7f), At(267.5f, 360, 210), 30, 90, 15);
        Game.Hand(Game.Packet(267.5f, 360, 210, 30, 90, 15), 35);
    }

    [Fact]
    public void AWholeOrderIsPlayedDeliveredScoredAndReported()
    {
        string folder = OpenGame();
        Assert.Equal("false", Game.Config("isActiveCalibration"));
        Assert.Equal("Clicca \"space\" per cominciare", Game.Screen("Canvas/popup/Text"));
        Assert.Equal("10", Game.Screen("virtualCam_start/List/orderEgg"));

        Game.Do("space", "wait 2.1");
        Assert.True(GameObject.Find("Music").GetComponent<AudioSource>().isPlaying);
        Game.Hand(Game.Packet(170, 270, 150, 30), 70);
        Game.Move(At(170, 270, 150), At(301, 300, 210), 30);
        Game.Move(At(301, 300, 210), At(301, 240, 210), 30);
        // Opening the hand (120) above the slot drops the egg. The drop plays the error clip and
        // is the one UovaCadute in the report.
        Game.Hand(Game.Packet(301, 240, 210, 120));
        Game.Hand(Game.Packet(301, 240, 270, 120), 5);
        Assert.Equal("error", GameObject.Find("Manager").GetComponent<AudioSource>().clip.name);
        Game.Hand(Game.Packet(170, 270, 150, 30), 35);
        // Ten carries meet the order of 10 eggs shown before the start.
        for (int i = 0; i < 10; i++)
            CarryEgg();
        Assert.Equal("Obiettivo raggiunto!!", Game.Screen("Canvas/popup/Text"));

        Game.Do("wait 4.1");
        for (int i = 0; i < 5; i++)
        {
            // Turning between 150.5° and 30.5° fills and then empties the bottle once. Five turns
            // give the milk count of 5.
            Game.Hand(Game.Packet(350, 330, 210, 120, 150.5f), 35);
            Game.Hand(Game.Packet(350, 330, 210, 120, 30.5f), 35);
        }
        Assert.Equal("5", Game.Screen("Canvas/canvasScore/num"));

        Game.Do("wait 4.1");
        Game.Hand(Game.Packet(267.5f, 360, 210, 30, 90, 15), 70);
        for (int i = 0; i < 10; i++)
            CarryCherry();
        Assert.Equal("10", Game.Screen("Canvas/canvasScore/num"));

        Game.Do("wait 2.1", "space", "wait 2.1");
        Game.Hand(Game.Packet(357.5f, 300, 0, 30, 90, 15), 2);
        Game.Move(At(357.5f, 300, 0), At(477.5f, 300, 0), 30, 90, 15);
        // This detour up to y 400 and back leaves the road once. The report records it as
        // usciteDiStrada 1.
        Game.Move(At(477.5f, 300, 0), At(477.5f, 400, 0), 30, 90, 15);
        Game.Move(At(477.5f, 400, 0), At(477.5f, 300, 0), 30, 90, 15);
        Game.Move(At(477.5f, 300, 0), At(597.5f, 300, 0), 30, 90, 15);

        Assert.StartsWith("Ordine consegnato!!", Game.Screen("Canvas/popup/Text"));
        Game.Do("wait 0.1");
        Assert.Equal(0, GameObject.Find("Map").GetComponent<mapDrawing>().getOutOfRoadCount());
        // The summary board shows order 1 while the counter already reads 2, so the next order has
        // started.
        Assert.Equal("2", Game.Screen("virtualCam_start/List/numOrder"));
        string board = "virtualCam_start/TabellaRiepilogo/";
        Assert.Equal("1", Game.Screen(board + "OrderTabella/Riepilogo/numOrderRiepilogo"));
        Assert.Equal("10", Game.Screen(board + "riepilogoEggs/EggsNum"));
        Assert.Equal("5", Game.Screen(board + "riepilogoMilk/MilkNum"));
        Assert.Equal("10", Game.Screen(board + "riepilogoCherry/totCherry"));
        Assert.Equal("consegnato", Game.Screen(board + "riepilogoMap/isDelivered"));
        // The two Theory cases differ only in delivery, so delivery alone is worth 93 - 47 = 46
        // points.
        Assert.Equal("194", Game.Screen(board + "OrderTabella/scoreRiepilogo"));

        // Escape writes the delivered order and the one just begun, which is why the report holds
        // two entries.
        Game.Do("escape", "wait 0.1");
        Assert.Equal("mainMenu", Game.Scene);
        JToken[] orders = Report(folder, 0)["listaOrdini"].ToArray();
        Assert.Equal(2, orders.Length);
        Assert.Equal(194, (int)orders[0]["punteggioOttenuto"]);
        Assert.Equal(1, (int)orders[0]["egg"]["UovaCadute"]);
        Assert.Equal(1, (int)orders[0]["mappaConsegnaOrdine"]["usciteDiStrada"]);
        Assert.Equal(2, (int)orders[1]["numeroOrdine"]);
    }

    [Fact]
    public void EscapeInTheFirstOrderSavesWhatWasPlayed()
    {
        string folder = OpenGame();
        Game.Do("space", "wait 2.1");
        Game.Hand(Game.Packet(170, 270, 150, 30), 70);
        CarryEgg();

        Game.Do("escape", "wait 0.1");

        Assert.Equal("mainMenu", Game.Scene);
        JToken order = Report(folder, 0)["listaOrdini"].Single();
        Assert.Equal(1, (int)order["numeroOrdine"]);
        Assert.Equal(1, (int)order["egg"]["UovaPrese"]);
        // One egg taken and nothing else gives 6 points.
        Assert.Equal(6, (int)order["punteggioOttenuto"]);
        // Escape writes only Report_0; no second report file appears.
        Assert.False(File.Exists(Path.Combine(folder, "Report_1.json")));
    }

    [Fact]
    public void SpaceInTheWaitAfterATaskMovesOnOneStep()
    {
        OpenGame();
        Game.Do("space", "wait 2.1");
        // The egg task is marked done without being played. Space during the wait after it then
        // moves the camera on by exactly one step.
        GameObject.Find("eggChest").GetComponent<basketCounter>().setSwitchTask(true);
        Game.Do("wait 1", "space", "wait 2.1");

        Assert.Equal(2, GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos());
    }

    [Fact]
    public void AnEggDroppedOutsideTheAreaFreesOneSlot()
    {
        OpenGame();
        Game.Do("space", "wait 2.1");
        Game.Hand(Game.Packet(170, 270, 150, 30), 70);
        Game.Move(At(170, 270, 150), At(301, 300, 210), 30);
        Game.Move(At(301, 300, 210), At(301, 240, 210), 30);
        Game.Move(At(301, 240, 210), At(480, 240, 210), 30);
        Game.Hand(Game.Packet(480, 240, 210, 120));
        Game.Hand(Game.Packet(480, 240, 270, 120), 40);
        // Two slot eggs are left after the drop outside the area.
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Egg").Length - 1);

        // The second slot's egg is carried off: with both slots counted, none is added for it.
        Game.Move(At(480, 240, 270), At(380, 300, 120), 30);
        Game.Move(At(380, 300, 120), At(380, 240, 120), 30);
        Game.Move(At(380, 240, 120), At(380, 300, 120), 30);
        Game.Hand(Game.Packet(380, 300, 120, 30), 40);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Egg").Length - 1);
    }

    [Fact]
    public void TheHandLeavesTheValveWhichTurnsBackToItsStart()
    {
        OpenGame();
        Game.Do("space", "space", "wait 2.1");
        Transform valve = GameObject.Find("Valve").transform;

        string log = Game.Log(() =>
        {
            Game.Hand(Game.Packet(350, 330, 210, 120, 150.5f), 5);
            Assert.False(valve.localRotation == Quaternion.identity);
            Game.Hand(Game.Packet(350, 330, 210, 120, 90), 2);
            // Moving the hand away from the valve must turn the valve back to identity without
            // logging a NullReferenceException.
            Game.Hand(Game.Packet(150, 150, 210, 120, 90), 2);
        });

        Assert.True(valve.localRotation == Quaternion.identity);
        Assert.DoesNotContain("NullReferenceException", log);
    }

    [Theory]
    [InlineData(true, 93)]
    [InlineData(false, 47)]
    public void TheScoreCountsItemsDropsDeliveryAndRoadExits(bool delivered, int score)
    {
        string folder = OpenGame();
        Game.Do("wait 0.1");
        // The counters are set directly so the score depends only on these numbers and the
        // delivery flag.
        GameObject.Find("eggChest").GetComponent<basketCounter>().setEggCounter(3);
        GameObject.Find("table").GetComponent<basketCounter>().setMilkCounter(2);
        GameObject.Find("cherryChest").GetComponent<basketCounter>().setCherryCounter(4);
        GameObject.Find("Map").GetComponent<mapDrawing>().setIsDelivered(delivered);
        scoreScript scores = GameObject.Find("Manager").GetComponent<scoreScript>();
        scores.IncreaseEggError();
        scores.setOutOfRoadCount(2);

        // Running the escape save as a coroutine writes Report_0 with the single order.
        scores.StartCoroutine(scores.SaveScoreESC());

        Assert.Equal(score, (int)Report(folder, 0)["listaOrdini"].Single()["punteggioOttenuto"]);
    }
}
