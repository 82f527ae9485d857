/*
 * Feeds one hand to the Exergame scene and checks how camera pixels become the 21 point positions,
 * their mean as handCenter and the first bone line. It then checks the same points under the next
 * step's camera and, on the map, the depth of a tapping hand.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class HandTests
{
    [Fact]
    public void PacketsPlaceTheHandPointsByTheTrackersRule()
    {
        Game.Start();
        Game.Calibrated("u1");
        Game.Do("type u1", "click Exergame", "wait 0.1");
        string packet = Game.Packet(320, 240, 30, 120, 60, 90);

        Game.Hand(packet, 2);

        // Reads the 63 coordinates (21 points times 3) back from the packet text rather than from
        // the arguments, since Packet rounds them to two decimals and the game only sees the
        // rounded values.
        float[] v = packet.Trim('[', ']').Split(',').Take(63).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < 21; i++)
        {
            // 640x480 at depth 0.25: x/30 - (640/60 - 4), y/30 - (480/60 - 2), z/30.
            var expected = new Vector3(v[3 * i] / 30 - 640f / 60 + 4, v[3 * i + 1] / 30 - 6, v[3 * i + 2] / 30);
            Assert.True(GameObject.Find($"Point ({i})").transform.localPosition == expected, $"Point ({i})");
            sum += expected;
        }
        Assert.True(GameObject.Find("handCenter").transform.localPosition == sum / 21);
        LineRenderer bone = GameObject.Find("Line (0)").GetComponent<LineRenderer>();
        Assert.True(bone.GetPosition(0) == GameObject.Find("Point (0)").transform.position);

        // One space moves to the next step, where the points sit under the main camera, offset by
        // (-205, 0, -215).
        Game.Do("space", "wait 0.1");
        Transform point = GameObject.Find("Main Camera").transform.Find("Point (0)");
        Assert.True(point.position == new Vector3(-205, 0, -215) + point.localPosition);

        // On the map a tapping hand is moved in depth so that the index base lies at the car's.
        Game.Do("space", "space", "space", "space", "wait 2.1");
        Game.Hand(Game.Packet(357.5f, 300, 60, 30, 90, 15), 3);
        Assert.Equal(GameObject.Find("pickup_red").transform.localPosition.z, GameObject.Find("Point (5)").transform.localPosition.z, 3);
    }
}
