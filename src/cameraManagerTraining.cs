/*
 * Runs the training scene as a cycle of steps advanced with the Space key and exposes the current
 * step, which the hand tracker, gesture recognizer and grab scripts read through getCameraPos.
 * Start loads gesture thresholds from the calibration JSON, then shows the start camera, popup,
 * four preview videos and the user ID label. Each frame Update writes the recognized gesture, or
 * the PS angle in step 2, to a label. On Space it advances cameraPos, pauses hand tracking for two
 * seconds and calls SwitchCamera to apply that step's camera, texts and task video. Quitting
 * writes two config flags back to false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Newtonsoft.Json;
using Cinemachine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Video;
using System;
using System.IO;
using UnityEngine.Serialization;


public class cameraManagerTraining : MonoBehaviour
{
    [SerializeField] private CinemachineVirtualCamera virtualCam_start;
    [SerializeField] private CinemachineVirtualCamera virtualCam_egg;
    [SerializeField] private CinemachineVirtualCamera virtualCam_milk;
    [SerializeField] private CinemachineVirtualCamera virtualCam_fruit;
    [SerializeField] private CinemachineVirtualCamera virtualCam_car;
    [SerializeField] private CinemachineVirtualCamera virtualCam_map;
    /// <summary>
    /// Current training step; Update keeps it to 0, 1, 2, 3 or 5.
    /// </summary>
    [SerializeField] private int cameraPos;
    [SerializeField] private TMPro.TMP_Text num;
    [SerializeField] private GameObject eggsImage, milkImage, cherryImage;
    [SerializeField] private GameObject canvasMap;


    /// <summary>
    /// Starts at 1 in Start and grows by one each time step 0 is entered again.
    /// </summary>
    private int countOrders;
    private int numEggs;
    private int numMilk;
    private int numCherry;
    private string nomeScenaAttuale;
    /// <summary>
    /// The running hand pause, kept so a new key press can stop it before starting another.
    /// </summary>
    private Coroutine handPause;

    private Transform popup;
    private TMP_Text popupText;
    private Transform infoTraining;
    private TMP_Text infoText;
    private Transform imageObj;
    [SerializeField] private GameObject canvasObject;
    [SerializeField] private UnityEngine.UI.RawImage videoRawImageOpen;
    [SerializeField] private GameObject videoPlayerObjectOpen;
    [SerializeField] private UnityEngine.Video.VideoPlayer videoPlayerOpen;
    [SerializeField] private UnityEngine.UI.RawImage videoRawImagePS;
    [SerializeField] private GameObject videoPlayerObjectPS;
    [SerializeField] private UnityEngine.Video.VideoPlayer videoPlayerPS;
    [SerializeField] private UnityEngine.UI.RawImage videoRawImageTap;
    [SerializeField] private GameObject videoPlayerObjectTap;
    [SerializeField] private UnityEngine.Video.VideoPlayer videoPlayerTap;
    [SerializeField] private UnityEngine.UI.RawImage videoRawImageTapCont;
    [SerializeField] private GameObject videoPlayerObjectTapCont;
    [SerializeField] private UnityEngine.Video.VideoPlayer videoPlayerTapCont;
    [SerializeField] private UnityEngine.UI.RawImage videoRawImage;
    [SerializeField] private GameObject videoPlayerObject;
    [SerializeField] private UnityEngine.Video.VideoPlayer videoPlayer;
    [SerializeField] private UnityEngine.Video.VideoClip videoCase0;
    [SerializeField] private UnityEngine.Video.VideoClip videoCase1;
    [SerializeField] private UnityEngine.Video.VideoClip videoCase2;
    [SerializeField] private UnityEngine.Video.VideoClip videoCase3;
    [SerializeField] private UnityEngine.Video.VideoClip videoCase5;

    private string jsonFilePath;
    /// <summary>
    /// Thresholds are copied out of the calibration file in Start.
    /// </summary>
    private ThrValues thrValues;
    private float openThr;
    private float tapThr;
    private float PSDxThr;
    private float PSSxThr;

    private string ID;
    private string gesture;

    private GameObject userID;
    private GameObject textGesture;

    


    void Start()
    {
        // The calibration file is json_calibration.json inside the folder stored under the
        // jsonCalibrationPath config key of ChangeSceneWithButton.
        jsonFilePath = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("jsonCalibrationPath").ToString();
        jsonFilePath = Path.Combine(jsonFilePath, "json_calibration.json");
        nomeScenaAttuale = SceneManager.GetActiveScene().name;

        // If the file is missing or unreadable, ReadAllText throws and nothing below it in Start
        // runs.
        String text = File.ReadAllText(jsonFilePath);
        thrValues = JsonConvert.DeserializeObject<ThrValues>(text);
        openThr = thrValues.open;
        tapThr = thrValues.tap;
        PSDxThr = thrValues.PSDx;
        PSSxThr = thrValues.PSSx;

        // All scene setup is limited to a scene named Training; in other scenes Start only loads
        // thresholds.
        if (nomeScenaAttuale == "Training")
        {
            virtualCam_start.enabled = true;
            virtualCam_egg.enabled = false;
            virtualCam_milk.enabled = false;
            virtualCam_fruit.enabled = false;
            virtualCam_car.enabled = false;
            virtualCam_map.enabled = false;

            // Step 0 is the start view: all four preview players are shown and the single task
            // player is hidden.
            cameraPos = 0;

            countOrders = 1;

            canvasObject.SetActive(true);

            popup = canvasObject.transform.Find("popup");
            popupText = popup.GetComponentInChildren<TMP_Text>();
            popup.gameObject.SetActive(true);
            popupText.text = "Clicca \"space\" per cominciare o \"ESC\" per uscire";
            infoTraining = canvasObject.transform.Find("infoTraining");
            infoText = infoTraining.GetComponentInChildren<TMP_Text>();
            infoText.text = "Lista dei task richiesti";
            infoTraining.gameObject.SetActive(false);

            videoPlayerObjectOpen.SetActive(true);
            videoPlayerOpen.clip = videoCase1;
            videoPlayerOpen.Play();
            videoPlayerObjectPS.SetActive(true);
            videoPlayerPS.clip = videoCase2;
            videoPlayerPS.Play();
            videoPlayerObjectTap.SetActive(true);
            videoPlayerTap.clip = videoCase3;
            videoPlayerTap.Play();
            videoPlayerObjectTapCont.SetActive(true);
            videoPlayerTapCont.clip = videoCase5;
            videoPlayerTapCont.Play();
            videoPlayerObject.SetActive(false);

            // Both objects are looked up by scene path; if either is missing, the error is logged
            // and the ID label is left unset.
            userID = GameObject.Find("Canvas/userID");
            textGesture = GameObject.Find("Canvas/userID/gesture");

            // Verifica se i game object sono stati trovati
            if (userID == null || textGesture == null)
            {
                Debug.LogError("Game object non trovati. Assicurati che siano presenti nella scena e abbiano i nomi corretti.");
                return;
            }

            TextMeshProUGUI userText = userID.GetComponentInChildren<TextMeshProUGUI>();

            ID = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetUserID();
            ID = ID.ToUpper();
            userText.text = "ID: " + ID;
            
        }

    }


    void Update()
    {
        // Outside the Training scene only the task video texture is refreshed.
        if (nomeScenaAttuale == "Training")
        {
            

            // In step 2 the label shows the PS angle floored to whole degrees, e.g. 97.8 becomes
            // 97°, instead of a gesture name.
            if (cameraPos != 2)
            {
                TextMeshProUGUI gestureText = textGesture.GetComponentInChildren<TextMeshProUGUI>();
                gesture = GameObject.Find("Manager").GetComponent<gestureRecognizerTrain>().getGesture();
                gesture = gesture.ToUpper();
                gestureText.text = "Gesture: " + gesture;
            }
            else
            {
                TextMeshProUGUI gestureText = textGesture.GetComponentInChildren<TextMeshProUGUI>();
                var angle = GameObject.Find("Manager").GetComponent<HandTrackingTrain>().getAnglePS();
                gesture = (Mathf.FloorToInt(angle)).ToString();
                gestureText.text = "Gesture: " + gesture + "°";

            }


            if (Input.GetKeyDown(KeyCode.Space))
            {

                // Steps run 0, 1, 2, 3, 5 and back to 0: from 3 the increment gives 4, which is
                // raised to 5, and from 5 it gives 6, which wraps to 0.
                cameraPos += 1;
                // Hand input is suspended for 2 s on each step change so a gesture in progress
                // does not carry over into the new task; an earlier step's pause is dropped.
                if (handPause != null) StopCoroutine(handPause);
                handPause = StartCoroutine(DisableHandDetectionForTime(2.0f));
                if (cameraPos == 4)
                {
                    cameraPos = 5;
                }
                
                if (cameraPos > 5)
                   cameraPos = 0;
                
                
                // SwitchCamera runs after cameraPos is final, so its switch sees 5 or 0 rather
                // than 4 or 6.
                SwitchCamera();
            }
        }
        // Copies the task player's current frame into its RawImage every frame, whatever the
        // scene.
        videoRawImage.texture = videoPlayer.texture;
    }

    /// <summary>
    /// Applies the view for the new cameraPos. Each case enables its own virtual camera and
    /// disables exactly one other, sets the popup and info texts, and shows either the single task
    /// player with that step's clip or, at step 0, the four previews after a delay.
    /// </summary>
    void SwitchCamera()
    {
        if (nomeScenaAttuale == "Training")
        {
            switch (cameraPos)
            {
                case 0:

                    virtualCam_start.enabled = true;
                    virtualCam_map.enabled = false; // allargamento schermo della mappa

                    countOrders++;

                    popupText.text = "Clicca \"space\" per cominciare o \"ESC\" per uscire";
                    infoTraining.gameObject.SetActive(false);
                    infoText.text = "Movimenti richiesti";

                    // The four preview videos come back 1.9 s later, which PlayVideo rounds up to
                    // two whole seconds, if the training is still at the start.
                    StartCoroutine(PlayVideo(1.9f));
                    // The task player is hidden at once; the previews reappear only after
                    // PlayVideo's wait.
                    videoPlayerObject.SetActive(false);

                    break;

                // Step 1 is where gestureRecognizerTrain tells open from closed hands; the map
                // canvas left on by step 5 is hidden here.
                case 1: // carosello uova

                    virtualCam_egg.enabled = true;
                    virtualCam_start.enabled = false;

                    canvasMap.SetActive(false);

                    popupText.text = "Clicca \"space\" per passare al prossimo task";
                    infoTraining.gameObject.SetActive(true);
                    infoText.text = "Afferra l'oggetto e spostalo nel riquadro\n(vedi video)";

                    videoPlayerObject.SetActive(true);
                    videoPlayer.clip = videoCase1;
                    videoPlayer.Play();

                    videoPlayerObjectOpen.SetActive(false);
                    videoPlayerObjectPS.SetActive(false);
                    videoPlayerObjectTap.SetActive(false);
                    videoPlayerObjectTapCont.SetActive(false);


                    break;

                // Step 2 is the rotation task; HandTrackingTrain computes anglePS only in this
                // step.
                case 2:

                    virtualCam_milk.enabled = true;
                    virtualCam_egg.enabled = false;

                    


                    popupText.text = "Clicca \"space\" per passare al prossimo task";
                    infoTraining.gameObject.SetActive(true);
                    infoText.text = "Ruota l'oggetto come indicato dalla freccia\n(vedi video)";

                    videoPlayerObject.SetActive(true);
                    videoPlayer.clip = videoCase2;
                    videoPlayer.Play();

                    videoPlayerObjectOpen.SetActive(false);
                    videoPlayerObjectPS.SetActive(false);
                    videoPlayerObjectTap.SetActive(false);
                    videoPlayerObjectTapCont.SetActive(false);

                    break;

                case 3:

                    virtualCam_fruit.enabled = true;
                    virtualCam_milk.enabled = false;

                    popupText.text = "Clicca \"space\" per passare al prossimo task";
                    infoTraining.gameObject.SetActive(true);
                    infoText.text = "Afferra l'oggetto e spostalo nel riquadro\n(vedi video)";

                    videoPlayerObject.SetActive(true);
                    videoPlayer.clip = videoCase3;
                    videoPlayer.Play();

                    videoPlayerObjectOpen.SetActive(false);
                    videoPlayerObjectPS.SetActive(false);
                    videoPlayerObjectTap.SetActive(false);
                    videoPlayerObjectTapCont.SetActive(false);

                    // Hides each active object named BottleFull (0) to BottleFull (24) and keeps
                    // it in BottleCompleted; GameObject.Find skips inactive objects, so ones
                    // hidden on an earlier pass are neither found nor added again.
                    for (int i=0; i < 25; i++)
                    {
                        GameObject bottleCompleted = GameObject.Find($"BottleFull ({i})");
                        if(bottleCompleted != null)
                        {
                            bottleCompleted.SetActive(false);
                            BottleCompleted.Add(bottleCompleted);
                        }
                    }
                    

                    break;

                case 4: // auto

                    virtualCam_car.enabled = true;
                    virtualCam_fruit.enabled = false;

                    popupText.text = "Clicca \"space\" per passare al prossimo task";
                    infoTraining.gameObject.SetActive(false);

                    videoPlayerObject.SetActive(false);

                    videoPlayerObjectOpen.SetActive(false);
                    videoPlayerObjectPS.SetActive(false);
                    videoPlayerObjectTap.SetActive(false);
                    videoPlayerObjectTapCont.SetActive(false);
                    


                    break;
                // Step 5 shows the map canvas; here gestureRecognizerTrain detects taps, and
                // HandTrackingTrain shifts the hand to pickup_red's depth while tapping.
                case 5: //mappa

                    virtualCam_map.enabled = true; //allargamento mappa
                    virtualCam_car.enabled = false;

                    canvasMap.SetActive(true);

                    popupText.text = "Clicca \"space\" per ricominciare l'allenamento o \"ESC\" per uscire";
                    infoTraining.gameObject.SetActive(true);
                    infoText.text = "Effettua il movimento richiesto\ne disegna ciò che vuoi\n(vedi video)";

                    videoPlayerObject.SetActive(true);
                    videoPlayer.clip = videoCase5;
                    videoPlayer.Play();

                    videoPlayerObjectOpen.SetActive(false);
                    videoPlayerObjectPS.SetActive(false);
                    videoPlayerObjectTap.SetActive(false);
                    videoPlayerObjectTapCont.SetActive(false);
                    


                    break;
            }
        }



    }

    /// <summary>
    /// Counts the timer down by one per one-second wait, so a timer of 0 or less starts at once.
    /// Each preview gets its clip assigned again before Play, as in Start.
    /// </summary>
    IEnumerator PlayVideo(float timer)
    {
        while (timer > 0)
        {
            yield return new WaitForSeconds(1);
            timer--;
        }

        if (timer <= 0 && cameraPos == 0)
        {
            videoPlayerObjectOpen.SetActive(true);
            videoPlayerOpen.clip = videoCase1;
            videoPlayerOpen.Play();

            videoPlayerObjectPS.SetActive(true);
            videoPlayerPS.clip = videoCase2;
            videoPlayerPS.Play();

            videoPlayerObjectTap.SetActive(true);
            videoPlayerTap.clip = videoCase3;
            videoPlayerTap.Play();

            videoPlayerObjectTapCont.SetActive(true);
            videoPlayerTapCont.clip = videoCase5;
            videoPlayerTapCont.Play();
        }
        

    }

    /// <summary>
    /// Turns off HandTrackingTrain's points and each direct Line child of Lines for duration
    /// seconds, then turns both back on. If Update stops this run before the wait ends, its restore
    /// never happens and the newer run's restore takes over.
    /// </summary>
    IEnumerator DisableHandDetectionForTime(float duration)
    {
        GameObject.Find("Manager").GetComponent<HandTrackingTrain>().setHandIsActive(false);
        SetChildrenActive(GameObject.Find("Lines").transform, false);
        yield return new WaitForSeconds(duration);
        GameObject.Find("Manager").GetComponent<HandTrackingTrain>().setHandIsActive(true);
        SetChildrenActive(GameObject.Find("Lines").transform, true);
    }

    public int getCameraPos()
    {
        return cameraPos;
    }

    /// <summary>
    /// Only direct children of parent are visited, and only those whose name starts with Line
    /// change.
    /// </summary>
    void SetChildrenActive(Transform parent, bool isActive)
    {
        foreach (Transform child in parent)
        {
            if (child.name.StartsWith("Line"))
            {
                child.gameObject.SetActive(isActive);
            }
            

        }
    }

    /// <summary>
    /// Writes false to the serverIsActive and isActiveCalibration config entries through
    /// ChangeSceneWithButton when the application closes.
    /// </summary>
    private void OnApplicationQuit()
    {
        GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().editParamConfig("serverIsActive", "false");
        GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().editParamConfig("isActiveCalibration", "false");


    }

    


    [SerializeField] private string gestureFE="NC";

    private bool ControllaFlessioneEstensione()
    {
        return false;
    }

    public void setFlagFE(bool flagFE)
    {
        
    }

    List<GameObject> BottleCompleted = new List<GameObject>();

    /// <summary>
    /// Returns the serialized gestureFE, which is NC unless set in the inspector; nothing in this
    /// class assigns it.
    /// </summary>
    public string getGestureFE()
    {
        return gestureFE;
    }

}
