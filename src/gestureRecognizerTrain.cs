/*
 * Classifies the hand pose each frame from the landmark positions HandTrackingTrain places, using
 * thresholds loaded from the calibration JSON at Start. The test depends on
 * cameraManagerTraining's step: open or closed hand in step 1, thumb-index tap in steps 3 and 5,
 * and "-" elsewhere. Other training scripts read the result through getGesture.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System;
using System.IO;
using Newtonsoft.Json;


public class gestureRecognizerTrain : MonoBehaviour
{
    string nomeScenaAttuale;

    [SerializeField] private float scaleFactor;
    [SerializeField] private string gesture; // Gesture chiusa/aperta

    public GameObject[] handPoints;
    [SerializeField] private Vector3[] lmList;
    private Transform[] handPointTransforms;

    private string jsonFilePath;
    private ThrValues thrValues;
    private float openThr;
    private float tapThr;
    private float PSDxThr;
    private float PSSxThr;

    int tapCounter;

    int cameraPos;


    void Start()
    {
        jsonFilePath = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("jsonCalibrationPath").ToString();
        jsonFilePath = Path.Combine(jsonFilePath, "json_calibration.json");
        nomeScenaAttuale = SceneManager.GetActiveScene().name;

        String text = File.ReadAllText(jsonFilePath);
        thrValues = JsonConvert.DeserializeObject<ThrValues>(text);
        openThr = thrValues.open;
        tapThr = thrValues.tap;
        PSDxThr = thrValues.PSDx;
        PSSxThr = thrValues.PSSx;

        // NC is reported until the first Update replaces it.
        gesture = "NC";
    }

    void Update()
    {
        // This runs in Update, before HandTrackingTrain's LateUpdate, so it measures the points
        // placed in the previous frame.
        cameraPos = GameObject.Find("Manager").GetComponent<cameraManagerTraining>().getCameraPos();

        handPoints = GameObject.Find("Manager").GetComponent<HandTrackingTrain>().getLandmark();

        handPointTransforms = new Transform[handPoints.Length];


        for (int i = 0; i < handPoints.Length; i++)
        {
            handPointTransforms[i] = handPoints[i].transform;
        }

        lmList = new Vector3[handPointTransforms.Length];

        for (int i = 0; i < handPointTransforms.Length; i++)
        {
            lmList[i] = handPointTransforms[i].localPosition;
        }

        // find distance between fingertips

        Vector3 thumb = lmList[4];  //thumb fingertip
        // Indices follow the landmark order of handPoints, so the array needs at least 21 entries.
        Vector3 index = lmList[8];  //index fingertip
        Vector3 middle = lmList[12];  //middle fingertip
        Vector3 ring = lmList[16];  //ring fingertip
        Vector3 pinky = lmList[20];  //pinky fingertip
        Vector3 wrist = lmList[0];  //base of hand

        float thu_ind = Vector3.Distance(thumb, index);
        float thu_mid = Vector3.Distance(thumb, middle);
        float thu_rin = Vector3.Distance(thumb, ring);
        float thu_pin = Vector3.Distance(thumb, pinky);
        float ind_mid = Vector3.Distance(index, middle);
        float distanceHand = Vector3.Distance(middle, wrist);

        if (cameraPos == 1)
        {

            // A middle fingertip closer to the wrist than the calibrated open threshold counts as
            // a closed hand.
            if (distanceHand < openThr)
            {
                gesture = "chiusa";
            }
            else
            {
                gesture = "aperta";
            }
        }
        else if (cameraPos == 3 || cameraPos == 5)
        {
            
            if (thu_ind < tapThr)
            {
                gesture = "tap";
                tapCounter = 0;
            }
            else
            {
                // A tap is held through brief separations: the counter resets on every tap frame,
                // and "-" is set only on the 11th non-tap frame in a row.
                tapCounter++;
                if (tapCounter > 10)
                {
                    gesture = "-";
                }
            }

        }
        else
        {
            // Other steps switch to "-" at once, while tapCounter keeps its count.
            gesture = "-";
        }

    }



    public string getGesture()
    {
        return gesture;
    }


}
