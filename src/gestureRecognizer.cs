/*
 * Turns the tracked hand into a gesture string each frame, using rules chosen by the current step
 * read from cameraManager. Update copies the local positions of HandTracking's landmark objects,
 * measures fingertip distances and compares them with thresholds read from json_calibration.json
 * in Start. Other scripts poll the result through getGesture.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Shape of the calibration JSON; Newtonsoft fills the fields by matching their names, and both
/// gestureRecognizer and cameraManager deserialize into it.
/// </summary>
[System.Serializable]
public class ThrValues
{
    public string handType;
    public float refDistance;
    public float open;
    public float tap;
    public float PSDx;
    public float PSSx;
}


public class gestureRecognizer : MonoBehaviour
{
    private string nomeScenaAttuale;
    private float scaleFactor;
    [SerializeField] private string gesture;
    public GameObject[] handPoints;
    [SerializeField] private Vector3[] lmList;
    private Transform[] handPointTransforms;
    private string jsonFilePath;
    public string handType;

     private ThrValues thrValues;
     private float openThr, tapThr, PSDxThr, PSSxThr;
     /// <summary>
     /// Counts consecutive frames in steps 3 and 5 where the thumb and index tips are not close
     /// enough for a tap.
     /// </summary>
     private int tapCounter;
     private int cameraPos;

    void Start()
    {
        jsonFilePath = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("jsonCalibrationPath").ToString();
        jsonFilePath = System.IO.Path.Combine(jsonFilePath, "json_calibration.json");
        nomeScenaAttuale = SceneManager.GetActiveScene().name;
        // Carica le soglie
        string jsonData = System.IO.File.ReadAllText(jsonFilePath);
        thrValues = Newtonsoft.Json.JsonConvert.DeserializeObject<ThrValues>(jsonData);
        openThr = thrValues.open;
        tapThr = thrValues.tap;
        PSDxThr = thrValues.PSDx;
        PSSxThr = thrValues.PSSx;
        gesture = "NC";
    }

    void Update()
    {
        cameraPos = GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos();
        
        handPoints = GameObject.Find("Manager").GetComponent<HandTracking>().getLandmark();
        // Landmark arrays are rebuilt each frame. The indexing below needs at least 21 landmarks,
        // or it throws IndexOutOfRangeException.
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
       
       
        Vector3 thumb = lmList[4];
        Vector3 index = lmList[8];
        Vector3 middle = lmList[12];
        Vector3 ring = lmList[16];
        Vector3 pinky = lmList[20];
        Vector3 wrist = lmList[0];
    
        float thu_ind = Vector3.Distance(thumb, index);
        float thu_mid = Vector3.Distance(thumb, middle);
        float thu_rin = Vector3.Distance(thumb, ring);
        float thu_pin = Vector3.Distance(thumb, pinky);
        float ind_mid = Vector3.Distance(index, middle);
        // Distance from the middle fingertip to the wrist; only step 1 uses it, as a measure of
        // how open the hand is.
        float distanceHand = Vector3.Distance(middle, wrist);



            if (cameraPos == 1)
            {
                
                // Below openThr the hand counts as "chiusa", otherwise "aperta"; grabObject grabs
                // in step 1 only on "chiusa".
                if(distanceHand < openThr)
                    { gesture = "chiusa"; }
                else 
                    {gesture = "aperta";}
            }
            else if (cameraPos == 3 || cameraPos == 5){
                // A tap resets the counter, and the gesture then stays "tap" through ten more
                // non-tap frames, switching to "-" on the eleventh, which bridges brief tracking
                // gaps.
                if(thu_ind < tapThr){
                    gesture = "tap";
                    tapCounter = 0;
                }else{
                    tapCounter = tapCounter+1;
                    if (tapCounter > 10)
                    {gesture = "-";}
                }
            }else{
                // Every other step, including the milk step where cameraManager shows the hand
                // angle instead, reports "-".
                gesture = "-";
            }

        }
        public string getGesture()
        {
            return gesture;
        }
}
