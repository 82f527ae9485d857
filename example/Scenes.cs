// The example host's scenes: it does the engine's part by laying out the four scenes' objects as
// the scripts look them up, with the scripts attached and their scene fields set.
// Every virtual camera looks along +z (the map camera along +x), so a hand point lands at the live
// camera's position plus its local position, which HandTracking gives for a 640x480 frame at depth
// 0.25 (0 at Calibration) as (px/30 - 6.67, py/30 - 6, pz/30).
using System;
using System.Linq;
using System.Reflection;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scenes
{
    static readonly string[] cameraNames = { "start", "egg", "milk", "fruit", "car", "map" };

    // Pairs of hand points joined by a line: the hand's bones.
    static readonly int[] bones = { 0, 1, 1, 2, 2, 3, 3, 4, 0, 5, 5, 6, 6, 7, 7, 8, 5, 9, 9, 10, 10, 11, 11, 12, 9, 13, 13, 14, 14, 15, 15, 16, 13, 17, 0, 17, 17, 18, 18, 19, 19, 20 };

    public static void Register()
    {
        SceneManager.builders["mainMenu"] = MainMenu;
        SceneManager.builders["Calibration"] = Calibration;
        SceneManager.builders["Training"] = () => Task(false);
        SceneManager.builders["Exergame"] = () => Task(true);
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent;
        obj.transform.localPosition = new Vector3(x, y, z);
        return obj;
    }

    // Sets the scene fields of a component, private [SerializeField] ones included.
    static T Set<T>(T target, params object[] namesAndValues)
    {
        for (int i = 0; i < namesAndValues.Length; i += 2)
            target.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(target, namesAndValues[i + 1]);
        return target;
    }

    static T Text<T>(Transform parent, string name) where T : TMP_Text, new() => Make(name, parent).AddComponent<T>();

    // An Image with a text child, as the popups are.
    static Transform Panel(Transform parent, string name)
    {
        GameObject panel = Make(name, parent);
        panel.AddComponent<Image>();
        Text<TextMeshProUGUI>(panel.transform, "Text");
        return panel.transform;
    }

    static void Box(GameObject obj, float size, bool trigger, bool body)
    {
        Collider collider = obj.AddComponent<Collider>();
        collider.size = new Vector3(size, size, size);
        collider.isTrigger = trigger;
        if (body)
            obj.AddComponent<Rigidbody>();
    }

    static GameObject Manager()
    {
        GameObject manager = Make("Manager");
        Set(manager.AddComponent<ChangeSceneWithButton>(), "scoreSound", new AudioClip { name = "score" },
            "objCollected", new AudioClip { name = "obj" }, "audioCalibr", new AudioClip { name = "calibr" },
            "carStart", new AudioClip { name = "car" }, "error", new AudioClip { name = "error" });
        manager.AddComponent<AudioSource>();
        return manager;
    }

    static void MainMenu()
    {
        GameObject canvas = Make("CanvasMenu");
        canvas.AddComponent<ChangeSceneWithButton>();
        canvas.AddComponent<startPythonScript>();
        Panel(canvas.transform, "popup");
        foreach (string button in new[] { "Calibration", "Training", "Exergame", "QuitGame" })
            Make(button, canvas.transform).AddComponent<Button>();
        Make("InputID").AddComponent<TMP_InputField>();
        Manager();
        Make("Stand").AddComponent<RotateStand>();
    }

    // The hand, the lines between its points and the six virtual cameras; positions: x, y, z and
    // a turn about y for each camera.
    static (GameObject manager, GameObject[] points, CinemachineVirtualCamera[] cameras) Hand(Type grab, float[] cameraPlaces)
    {
        GameObject manager = Manager();
        GameObject main = Make("Main Camera");
        main.tag = "MainCamera";
        GameObject[] points = Enumerable.Range(0, 22).Select(i => Make(i < 21 ? $"Point ({i})" : "handCenter", main.transform)).ToArray();
        foreach (GameObject point in grab == null ? new GameObject[0] : points)
        {
            point.AddComponent(grab);
            Box(point, 0.5f, true, false);
        }
        GameObject lines = Make("Lines");
        for (int i = 0; i < bones.Length; i += 2)
        {
            GameObject line = Make($"Line ({i / 2})", lines.transform);
            line.AddComponent<LineRenderer>();
            Set(line.AddComponent<LineCode>(), "origin", points[bones[i]].transform, "destination", points[bones[i + 1]].transform);
        }
        var cameras = new CinemachineVirtualCamera[6];
        for (int i = 0; i < 6; i++)
        {
            GameObject cam = Make("virtualCam_" + cameraNames[i], null, cameraPlaces[4 * i], cameraPlaces[4 * i + 1], cameraPlaces[4 * i + 2]);
            cam.transform.localRotation = Quaternion.Euler(0, cameraPlaces[4 * i + 3], 0);
            cameras[i] = cam.AddComponent<CinemachineVirtualCamera>();
        }
        return (manager, points, cameras);
    }

    // The camera manager's fields: its cameras, a video triple (RawImage, player object, VideoPlayer)
    // for each name suffix, and the clips.
    static object[] CameraFields(CinemachineVirtualCamera[] cameras, Transform canvas, params string[] videos)
    {
        var fields = cameras.SelectMany((c, i) => new object[] { "virtualCam_" + cameraNames[i], c }).ToList();
        foreach (string video in videos)
        {
            GameObject player = Make("videoPlayer" + video, canvas);
            fields.AddRange(new object[] { "videoRawImage" + video, player.AddComponent<RawImage>(),
                "videoPlayerObject" + video, player, "videoPlayer" + video, player.AddComponent<VideoPlayer>() });
        }
        foreach (int i in new[] { 0, 1, 2, 3, 5 })
            fields.AddRange(new object[] { "videoCase" + i, new VideoClip { name = "video" + i } });
        return fields.ToArray();
    }

    // Calibration: no objects to reach; every camera at the origin.
    static void Calibration()
    {
        var (manager, points, cameras) = Hand(null, new float[24]);
        GameObject canvas = Make("Canvas");
        Text<TextMeshProUGUI>(Make("Calibrazione", canvas.transform).transform, "Text");
        Text<TextMeshProUGUI>(Make("infoCalibration", canvas.transform).transform, "Text");
        Panel(canvas.transform, "popup");
        object[] fields = CameraFields(cameras, canvas.transform, "");
        Set(manager.AddComponent<cameraManagerCalibration>(), fields.Concat(new object[] {
            "canvasMap", Make("canvasMap"), "canvasObject", canvas, "videoCase4", new VideoClip() }).ToArray());
        Set(manager.AddComponent<handCalibration>(), "handPoints", points, "udpReceive", manager.AddComponent<UDPReceiveCalibration>());
    }

    // Training (game false) and Exergame (game true). Where the hand lands, in camera pixels:
    // - eggs (camera at -205, 0, -215 in the game, -205, 0, -220 in training): game egg slot
    //   (-201.63, 2, -208) at (301, 240, 210), its basket (-206, 3, -210) at (170, 270, 150);
    //   training egg (-203, 2, -212.4) at (260, 240, 228), its basket (-201.5, 3, -216) at (305, 270, 120);
    // - valve (camera at 95, 5, 93): the valve (100, 10, 100) at (350, 330, 210);
    // - cherries (camera at 15, 28, 15): game slot (19.2, 32.9, 21.69) at (326, 327, 200), training
    //   cherry (20.76, 34.5, 22.35) at (373, 375, 220), the basket (17, 34, 22) at (260, 360, 210);
    // - map (camera at 822, 45, -312, looking along +x): the thumb's x and y give the car's world
    //   -z and y, z = -312 - (px/30 - 6.67) and y = 45 + py/30 - 6: the road's start (-317, 49),
    //   where the car waits, at (350, 300), then every 2 along -z (60 px right) to the end
    //   (-325, 49) at (590, 300).
    static void Task(bool game)
    {
        var (manager, points, cameras) = Hand(game ? typeof(grabObject) : typeof(grabObjectTrain), new float[] {
            0, 0, 0, 0,  -205, 0, game ? -215 : -220, 0,  95, 5, 93, 0,  15, 28, 15, 0,  500, 0, 0, 0,  822, 45, -312, 90 });
        GameObject canvas = Make("Canvas");
        Panel(canvas.transform, "popup");
        Transform userID = Make("userID", canvas.transform).transform;
        Text<TextMeshProUGUI>(userID, "Text");
        Text<TextMeshProUGUI>(userID, "gesture");
        Panel(canvas.transform, "popupMap");
        if (!game)
            Text<TextMeshProUGUI>(Make("infoTraining", canvas.transform).transform, "Text");
        GameObject score = Make("canvasScore", canvas.transform);
        TMP_Text num = Text<TextMeshProUGUI>(score.transform, "num");
        object[] images = { "eggsImage", Make("eggsImage", score.transform), "milkImage", Make("milkImage", score.transform),
            "cherryImage", Make("cherryImage", score.transform), "canvasMap", Make("canvasMap"), "canvasObject", canvas };
        Type update = game ? typeof(updatePosition) : typeof(updatePositionTrain);

        GameObject egg = Make("eggDefault", null, 0, -100, 0);
        GameObject cherry = Make("cherryDefault", null, 0, -100, 5);
        foreach (GameObject item in new[] { egg, cherry })
        {
            item.tag = item == egg ? "Egg" : "Cherry";
            Box(item, 0.5f, false, true);
            item.AddComponent<Light>().enabled = false;
            Set(item.AddComponent(update), "handPoints", points);
        }
        egg.AddComponent(game ? typeof(respawnEgg) : typeof(respawnEggTrain));
        cherry.AddComponent(game ? typeof(respawnCherry) : typeof(respawnCherryTrain));

        GameObject eggChest = game ? Make("eggChest", null, -206, 3, -210) : Make("eggChest", null, -201.5f, 3, -216);
        GameObject cherryChest = Make(game ? "cherryChest" : "cherryBasket", null, 17, 34, 22);
        Box(eggChest, 2, true, false);
        Box(cherryChest, 2, true, false);

        // Made before the valve, so that its snap back to the starting pose comes before the
        // hand turns the valve in each frame.
        GameObject reset = Make("resetValve");
        GameObject bottles = Make("BigBottleEmpty", null, 100, 8, 104);
        Make("BigBottleHalf", bottles.transform).SetActive(false);
        Make("BigBottleFull", bottles.transform).SetActive(false);
        for (int i = 0; i < 5; i++)
            Make($"BottleFull ({i})", null, 102 + i, 8, 104);
        GameObject valve = Make("Valve", Make("Valve_Prefab", null, 100, 10, 100).transform);
        Box(valve, 3, false, true);
        Set(valve.AddComponent(update), "handPoints", points);
        Make("freccia", cameras[2].transform, 2, 2, 6);

        GameObject car = Make("pickup_red", null, 836, 49, -317);
        Box(car, 0.5f, false, true);
        GameObject map = Make("Map", null, 836, 45, -320);
        map.AddComponent<LineRenderer>();
        Set(map.AddComponent(game ? typeof(mapDrawing) : typeof(mapDrawingTrain)), "thumbPoint", points[4], "car", car);
        string[] road = { "StartPosition", "Street1", "Street2", "Street3", "EndPosition" };
        for (int i = 0; i < road.Length; i++)
        {
            GameObject stretch = Make(road[i], map.transform, 0, 4, 3 - 2 * i);
            Box(stretch, 2.5f, true, false);
            stretch.AddComponent(game ? typeof(mapPathChecker) : typeof(mapPathCheckerTrain));
        }

        if (game)
        {
            Transform start = cameras[0].transform;
            Make("List", start);
            TMP_Text[] order = new[] { "numOrder", "orderEgg", "orderMilk", "orderCherry" }.Select(n => Text<TextMeshPro>(start.Find("List"), n)).ToArray();
            Transform board = Make("TabellaRiepilogo", start).transform;
            foreach (string path in new[] { "OrderTabella/scoreRiepilogo", "OrderTabella/Riepilogo/numOrderRiepilogo", "riepilogoEggs/EggsNum",
                "riepilogoEggs/totEgg", "riepilogoMilk/MilkNum", "riepilogoMilk/totMilk", "riepilogoCherry/CherryNum",
                "riepilogoCherry/totCherry", "riepilogoMap/isDelivered" })
            {
                Transform parent = board;
                foreach (string part in path.Split('/'))
                    parent = parent.Find(part) ?? Make(part, parent).transform;
                parent.gameObject.AddComponent<TextMeshPro>();
            }
            GameObject table = Make("table", null, 104, 8, 106);
            foreach (GameObject chest in new[] { eggChest, table, cherryChest })
                Set(chest.AddComponent<basketCounter>(), "num", num);
            for (int i = 1; i <= 12; i++)
            {
                Make($"eggCestino ({i})", eggChest.transform, 0, 0, 0);
                Make($"cherryCestino ({i})", cherryChest.transform, 0, 0, 0);
            }
            Set(Make("Spawner").AddComponent<spawnerObject>(), "existingEggObject", egg, "existingCherryObject", cherry);
            reset.AddComponent<resetValve>();
            Set(manager.AddComponent<cameraManager>(), CameraFields(cameras, canvas.transform, "").Concat(images).Concat(new object[] {
                "numMax", Text<TextMeshProUGUI>(score.transform, "numMax"), "numOrder", order[0], "orderEgg", order[1],
                "orderMilk", order[2], "orderCherry", order[3], "canvasScore", score }).ToArray());
            Set(manager.AddComponent<HandTracking>(), "handPoints", points, "udpReceive", manager.AddComponent<UDPReceiveTrain>());
            manager.AddComponent<gestureRecognizer>();
            Set(manager.AddComponent<randomValues>(), "maxScore", new int[3]);
            Make("Music", manager.transform).AddComponent<AudioSource>();
            manager.AddComponent<playAudio>();
            manager.AddComponent<scoreScript>();
        }
        else
        {
            eggChest.AddComponent<basketCounterTrain>();
            cherryChest.AddComponent<basketCounterTrain>();
            Set(Make("Spawner").AddComponent<spawnerObjectTrain>(), "existingEggObject", egg, "eggChest", eggChest, "existingCherryObject", cherry);
            reset.AddComponent<resetValveTrain>();
            Set(manager.AddComponent<cameraManagerTraining>(), CameraFields(cameras, canvas.transform, "", "Open", "PS", "Tap", "TapCont")
                .Concat(images).Concat(new object[] { "num", num }).ToArray());
            Set(manager.AddComponent<HandTrackingTrain>(), "handPoints", points, "udpReceive", manager.AddComponent<UDPReceiveTrain>());
            manager.AddComponent<gestureRecognizerTrain>();
        }
    }
}
