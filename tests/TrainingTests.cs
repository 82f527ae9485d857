/*
 * Each test opens a training step with OpenStep, drives hand packets and Move paths, and checks
 * the resulting objects. The tests cover eggs carried by a closed hand, the valve set by the
 * hand's angle, packets read under a comma culture, cherries tapped into the basket and the car
 * steered along the road.
 */
using UnityEngine;
using Xunit;

// Training: each task through the scene as the example builds it; hand positions in camera pixels
// from the views that example/Scenes.cs describes.
public class TrainingTests
{
    // Opens the step with the hand shown: the spawner looks the hand points up.
    static void OpenStep(int spaces, string hand)
    {
        Game.Start();
        Game.Calibrated("u1");
        Game.Do("type u1", "click Training", "wait 0.1");
        // Each space with a 2.1 s wait advances one step, so spaces picks which task is open.
        for (int i = 0; i < spaces; i++)
            Game.Do("space", "wait 2.1");
        Game.Hand(hand, 2);
    }

    static float[] At(float x, float y, float z) => new[] { x, y, z };

    [Fact]
    public void EggsAreCarriedIntoTheBasketReleasedAndRespawned()
    {
        // Length 120 makes an open hand and length 30 a closed one; the first two moves, made
        // open, leave the egg at its spawn.
        OpenStep(1, Game.Packet(260, 400, 228, 120));
        GameObject egg = GameObject.Find("eggDefault(Clone)");
        Assert.Equal(new Vector3(-203, 2, -212.4f).ToString(), egg.transform.position.ToString());

        Game.Move(At(260, 400, 228), At(260, 240, 228), 120);
        Game.Move(At(260, 240, 228), At(260, 400, 228), 120);
        Assert.Equal(new Vector3(-203, 2, -212.4f).ToString(), egg.transform.position.ToString());

        Game.Move(At(260, 400, 228), At(260, 240, 228), 30);
        Game.Move(At(260, 240, 228), At(305, 270, 120), 30);
        // Carried closed to (305, 270, 120), the egg is destroyed, the manager plays the obj clip
        // and a new egg appears at the same spawn.
        Assert.True(egg == null);
        Assert.Equal("obj", GameObject.Find("Manager").GetComponent<AudioSource>().clip.name);
        egg = GameObject.Find("eggDefault(Clone)");
        Assert.Equal(new Vector3(-203, 2, -212.4f).ToString(), egg.transform.position.ToString());

        Game.Move(At(305, 270, 120), At(260, 240, 228), 30);
        Game.Move(At(260, 240, 228), At(305, 270, 180), 30);
        // Opening the hand at depth 180 and lowering it leaves the new egg at handCenter with all
        // constraints frozen.
        Game.Hand(Game.Packet(305, 270, 180, 120));
        Game.Hand(Game.Packet(305, 330, 180, 120), 3);
        Assert.True(egg.transform.position == GameObject.Find("handCenter").transform.position);
        Assert.Equal(RigidbodyConstraints.FreezeAll, egg.GetComponent<Rigidbody>().constraints);

        Game.Hand(Game.Packet(305, 390, 180, 30));
        Game.Move(At(305, 390, 180), At(305, 330, 180), 30);
        Game.Move(At(305, 330, 180), At(380, 330, 180), 30);
        Game.Hand(Game.Packet(380, 330, 180, 120));
        Game.Hand(Game.Packet(380, 390, 180, 120), 5);
        Assert.True(egg == null);
        Assert.Equal(new Vector3(-203, 2, -212.4f).ToString(), GameObject.Find("eggDefault(Clone)").transform.position.ToString());
    }

    [Fact]
    public void TheValveFillsAndEmptiesTheBottleWithTheHandsRotation()
    {
        OpenStep(1, Game.Packet(350, 330, 100, 120, 150));
        Assert.Null(GameObject.Find("Valve"));
        Game.Do("space", "wait 2.1");
        Transform valve = GameObject.Find("Valve").transform;
        Transform arrow = GameObject.Find("virtualCam_milk/freccia").transform;

        // The valve's x angle is the hand angle minus 90: 150.5 gives 60.5 here, 30.5 gives -59.5
        // below and 90 gives the identity.
        Game.Hand(Game.Packet(350, 330, 210, 120, 150.5f), 61);
        Assert.Equal("Gesture: 150°", Game.Screen("Canvas/userID/gesture"));
        Assert.True(valve.localRotation == Quaternion.Euler(60.5f, -90, 90));
        Assert.True(arrow.rotation == Quaternion.Euler(-90, 90, 0));

        // Frames turned on after the fill do not shorten the emptying.
        Game.Hand(Game.Packet(350, 330, 210, 120, 30.5f), 5);
        Assert.False(arrow.gameObject.activeSelf);
        // Five frames and then 26 more, 31 in all, reach the emptied state, with the arrow turned
        // 180 degrees.
        Game.Hand(Game.Packet(350, 330, 210, 120, 30.5f), 26);
        Assert.True(valve.localRotation == Quaternion.Euler(-59.5f, -90, 90));
        Assert.True(arrow.rotation == Quaternion.Euler(-90, 90, 180));

        Game.Hand(Game.Packet(350, 330, 210, 120, 90), 2);
        Assert.True(valve.localRotation == Quaternion.identity);
    }

    [Fact]
    public void PacketsReadTheSameOnACommaDecimalSystem() => Game.OnCommaDecimalSystem(() =>
    {
        // Writing the frame size as 480.0 and 640.0 puts decimal points into the packet that a
        // de-DE parse would read differently.
        OpenStep(0, Game.Packet(320, 240, 30, 120).Replace(",480,640,", ",480.0,640.0,"));

        // By the HandTests mapping: 320/30 - 640/60 + 4 = 4, 240/30 - 6 = 2 and 30/30 = 1.
        Assert.True(GameObject.Find("handCenter").transform.localPosition == new Vector3(4, 2, 1));
    });

    [Fact]
    public void CherriesAreTappedIntoTheBasketAndDroppedWithoutCollider()
    {
        // Gap 15 brings thumb and index tips together for a tap; reaching (267, 360, 210) removes
        // the cherry and spawns another.
        OpenStep(3, Game.Packet(440, 375, 220, 30, 90, 15));
        GameObject cherry = GameObject.Find("cherryDefault(Clone)");
        Assert.Equal(new Vector3(20.76f, 34.5f, 22.35f).ToString(), cherry.transform.position.ToString());
        Game.Move(At(440, 375, 220), At(380, 375, 220), 30, 90, 15);
        Game.Move(At(380, 375, 220), At(267, 360, 210), 30, 90, 15);
        Assert.True(cherry == null);
        cherry = GameObject.Find("cherryDefault(Clone)");

        Game.Move(At(267, 360, 210), At(380, 375, 220), 30, 90, 15);
        Game.Move(At(380, 375, 220), At(380, 420, 220), 30, 90, 15);
        // Widening the gap to 90 for 12 frames leaves the cherry without a collider, one unit
        // below Point (4), the thumb tip in Packet's layout.
        Game.Hand(Game.Packet(380, 420, 220, 30, 90, 90), 12);
        Assert.Null(cherry.GetComponent<Collider>());
        Assert.True(cherry.transform.position == GameObject.Find("Point (4)").transform.position - new Vector3(0, 1, 0));
    }

    [Fact]
    public void TheCarFollowsTheRoadToTheDelivery()
    {
        OpenStep(4, Game.Packet(357.5f, 200, 0, 30, 90, 90));
        GameObject car = GameObject.Find("pickup_red");

        // A tap at x 267.5 puts the car at its start and shows the follow-the-road popup.
        Game.Hand(Game.Packet(267.5f, 300, 0, 30, 90, 15), 2);
        Assert.Equal(new Vector3(836, 49, -314).ToString(), car.transform.position.ToString());
        Assert.Equal("Segui la strada!!", Game.Screen("Canvas/popupMap/Text"));

        // Dragging right in steps of at most 6 px moves the car to z -325, removes the popup text
        // and leaves more than 30 positions on the Map line.
        Game.Move(At(267.5f, 300, 0), At(597.5f, 300, 0), 30, 90, 15);
        Assert.Equal(new Vector3(836, 49, -325).ToString(), car.transform.position.ToString());
        Assert.Null(Game.Screen("Canvas/popupMap/Text"));
        Assert.True(GameObject.Find("Map").GetComponent<LineRenderer>().positionCount > 30);
        // Opening the fingers for 12 frames ends with the car deactivated.
        Game.Hand(Game.Packet(597.5f, 300, 0, 30, 90, 90), 12);
        Assert.False(car.activeSelf);
    }
}
