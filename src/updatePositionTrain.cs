/*
 * Moves grabbed objects with tracked hand points and drives the milk valve. Start loads the
 * calibration thresholds and, on the object named Valve, hides the BottleFull objects it finds.
 * Each Update derives flagGrabb from the grabObjectTrain flags of the first 21 hand points and
 * then acts by camera view. Eggs follow a hand point in view 1, the valve turns with the angle
 * from HandTrackingTrain in view 2, and cherries follow point 4 in view 3. On release the hand
 * point flags are cleared and the object's rigidbody is frozen.
 */
using System.Collections.Generic;
using UnityEngine;

public class updatePositionTrain : MonoBehaviour
{
    /// <summary>
    /// Indices 0 to 20 are read every frame, and the egg branch also reads index 21 and the last
    /// entry, so at least 22 entries are needed.
    /// </summary>
    public GameObject[] handPoints;
    [SerializeField] private bool flagGrabb;

    private GameObject grabbedObject;
    private int cameraPos;

    private float offset = 1.0f;

    private string gesture;

    //bottiglia_latte
    private int frameCounter = 0;
    /// <summary>
    /// The number of counted frames needed to fill or empty the bottle.
    /// </summary>
    private int frameThr = 30;
    private bool bottleFilled;
    //

    //valvola_latte
    [SerializeField]
    private float anglePS;
    private float startingAngle;
    private bool firstTouch = true;
    public Quaternion lastRotation;
    public GameObject indicatorObject;
    private List<GameObject> BottleCompleted = new List<GameObject>();

    //bottiglie_latte
    private GameObject BottleEmpty;
    private Transform BottleHalf;
    private Transform BottleFull;

    //freccia
    private GameObject frecciaObject;

    //calibration
    private string jsonFilePath;

    /// <summary>
    /// Newtonsoft fills these fields from the calibration JSON, matching the properties tap, open,
    /// PSSx and PSDx by name; a missing key leaves 0.
    /// </summary>
    [System.Serializable]
    public class ThrValues
    {
        public float tap;
        public float open;
        public float PSSx;
        public float PSDx;
    }

    ThrValues thrValues;

    float openThr;
    float tapThr;
    float PSDxThr;
    float PSSxThr;

    public void Start()
    {
        jsonFilePath = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("jsonCalibrationPath").ToString();
        jsonFilePath = System.IO.Path.Combine(jsonFilePath, "json_calibration.json");

        string file = System.IO.File.ReadAllText(jsonFilePath);
        thrValues = Newtonsoft.Json.JsonConvert.DeserializeObject<ThrValues>(file);

        openThr = thrValues.open;
        tapThr = thrValues.tap;
        PSDxThr = thrValues.PSDx;
        PSSxThr = thrValues.PSSx;

        flagGrabb = false;
        bottleFilled = false;

        //bottiglie_l
        if (gameObject.name == "Valve")
        {
            // Only the valve instance collects bottles. It tries the names BottleFull (0) to
            // BottleFull (24), skips any it does not find, and deactivates and keeps the rest.
            for (int i = 0; i < 25; i++)
            {
                GameObject bottle = GameObject.Find(string.Format("BottleFull ({0})", i));

                if (bottle != null)
                {
                    bottle.SetActive(false);
                    BottleCompleted.Add(bottle);
                }
            }
        }

        //freccia
        frecciaObject = GameObject.Find("virtualCam_milk/freccia");
        if (frecciaObject != null)
        {
            frecciaObject.transform.localRotation = Quaternion.Euler(-90f, 90f, 180f); //prima di pontare giù
            frecciaObject.SetActive(true);
        }
    }
    private void Update()
    {
        cameraPos = GameObject.Find("Manager").GetComponent<cameraManagerTraining>().getCameraPos();
        // The loop stops at the first grabbed point, so grabbedObject comes from the lowest such
        // index. Because flagGrabb is recomputed here every frame, a value set later in Update
        // lasts only until the next frame.
        for (int i = 0; i < 21; i++)
        {
            if (handPoints[i].GetComponent<grabObjectTrain>().isGrabbed)
            {
                Debug.Log("flaggrab diventag true -> oggetto preso");
                flagGrabb = true;
                grabbedObject = handPoints[i].GetComponent<grabObjectTrain>().grabbedObject;
                break;
            }
            else
            {
                flagGrabb = false;
            }
        }

        //egg
        if (flagGrabb && cameraPos == 1)
        {
            if (grabbedObject != null)
            {
                grabbedObject.transform.position = handPoints[21].transform.position;
                Rigidbody rb = grabbedObject.GetComponent<Rigidbody>();
                rb.constraints = RigidbodyConstraints.None;

                gesture = GameObject.Find("Manager").GetComponent<gestureRecognizerTrain>().getGesture();

                // Release needs the last hand point to be ungrabbed and a gesture that does not
                // contain "chiusa". The egg is then frozen and left at that point.
                if (!handPoints[handPoints.Length - 1].GetComponent<grabObjectTrain>().isGrabbed && !gesture.Contains("chiusa"))
                {
                    print(flagGrabb + " --> rilascia oggetto");
                    for (int i = 0; i < 21; i++)
                    {
                        handPoints[i].GetComponent<grabObjectTrain>().isGrabbed = false;
                        flagGrabb = false;
                    }
                    rb.constraints = RigidbodyConstraints.FreezeAll;
                    grabbedObject.transform.position = new Vector3(handPoints[handPoints.Length - 1].transform.position.x, handPoints[handPoints.Length - 1].transform.position.y, handPoints[handPoints.Length - 1].transform.position.z);

                }
            }
        }

        //valvola_l
        else if (flagGrabb && cameraPos == 2)
        {
            if (gameObject.name == "Valve")
            {
                if (firstTouch)
                {
                    //prendo la posizione iniziale
                    startingAngle = GameObject.Find("Manager").GetComponent<HandTrackingTrain>().getAnglePS();
                    firstTouch = false;
                }
                //controllo se sto girando a destra o a sinistra
                anglePS = GameObject.Find("Manager").GetComponent<HandTrackingTrain>().getAnglePS();

                //freccia visibile fino a deviazione in un senso
                if (!bottleFilled)
                {
                    // While the bottle is empty, the arrow is shown at its starting orientation
                    // every frame.
                    frecciaObject.SetActive(true);
                    frecciaObject.transform.localRotation = Quaternion.Euler(-90f, 90f, 180f);
                }

                // Turning past PSDx fills the bottle after frameThr frames, and turning below PSSx
                // empties it. frameCounter counts only frames that can fill an empty bottle or
                // empty a full one, so frames from the other side never add up.
                if (anglePS > PSDxThr)
                {
                    // With frameThr at 30, 20 frames past PSDx, then some frames between the
                    // thresholds, then 10 more frames past PSDx fill the bottle, because the
                    // counter is not cleared in between.
                    if (!bottleFilled) frameCounter++;
                    if (frameCounter >= frameThr && !bottleFilled)
                    {
                        bottleFilled = true;
                        frameCounter = 0;

                    }
                    // Past PSDx the arrow stays hidden until the bottle fills, and is then shown
                    // with a z rotation of 0.
                    if (bottleFilled)
                    {
                        frecciaObject.SetActive(true);
                        frecciaObject.transform.rotation = Quaternion.Euler(-90f, 90f, 0f);
                    }
                    else
                    {
                        frecciaObject.SetActive(false);
                    }

                    // Only the x angle follows the hand: an anglePS of 120 gives Euler(30, -90,
                    // 90). Between the two thresholds the valve keeps its last rotation.
                    Quaternion targetRotation = Quaternion.Euler(anglePS - 90f, -90f, 90f);
                    transform.localRotation = targetRotation;
                }

                else if (anglePS < PSSxThr)
                {
                    if (bottleFilled) frameCounter++;
                    if (frameCounter >= frameThr && bottleFilled)
                    {
                        bottleFilled = false;
                        frameCounter = 0;

                    }
                    // Below PSSx the arrow stays hidden until the bottle empties, and is then
                    // shown with a z rotation of 180.
                    if (!bottleFilled)
                    {
                        frecciaObject.SetActive(true);
                        frecciaObject.transform.rotation = Quaternion.Euler(-90f, 90f, 180f);
                    }
                    else
                    {
                        frecciaObject.SetActive(false);
                    }

                    Quaternion targetRotation = Quaternion.Euler(anglePS - 90f, -90f, 90f);

                    transform.localRotation = targetRotation;

                }
            }
        }

        //se non ho preso l'oggetto
        else if (!flagGrabb && cameraPos == 2)
        {
            // Letting go in view 2 resets firstTouch, so the next grab records a fresh starting
            // angle.
            firstTouch = true;

        }

        //cherry_t
        else if (flagGrabb && cameraPos == 3 && gameObject.name.Contains("cherry"))
        {
            if (grabbedObject != null)
            {
                // In view 3 the grabbed cherry follows hand point 4, with its rigidbody
                // constraints lifted.
                grabbedObject.transform.position = handPoints[4].transform.position;
                Rigidbody rb = grabbedObject.GetComponent<Rigidbody>();
                rb.constraints = RigidbodyConstraints.None;

                // A gesture of exactly "-" clears every hand point flag, which triggers the
                // release below in the same frame.
                if (GameObject.Find("Manager").GetComponent<gestureRecognizerTrain>().getGesture() == "-")
                {
                    for (int i = 0; i < 21; i++)
                    {
                        handPoints[i].GetComponent<grabObjectTrain>().isGrabbed = false;
                    }
                }
                // The cherry is released when neither point 4 nor point 8 is grabbed. It is
                // frozen, its velocity is zeroed, its collider is removed, and it is placed offset
                // (1.0) below point 4.
                if (!handPoints[4].GetComponent<grabObjectTrain>().isGrabbed && !handPoints[8].GetComponent<grabObjectTrain>().isGrabbed)
                {
                    flagGrabb = false;
                    rb.constraints = RigidbodyConstraints.FreezeAll;
                    rb.velocity = Vector3.zero;
                    if (grabbedObject.name.Contains("cherry"))
                    {
                        RemoveColliderFromGameObject(grabbedObject);
                    }
                    grabbedObject.transform.position = new Vector3(handPoints[4].transform.position.x, handPoints[4].transform.position.y - offset, handPoints[4].transform.position.z);
                }
            }
        }
    }

    /// <summary>
    /// Clears the first 21 hand point flags and flagGrabb. Because Update recomputes flagGrabb from
    /// those flags, the release also holds in the next frame.
    /// </summary>
    public void resetGrabbedObject()
    {
        for (int i = 0; i < 21; i++)
        {
            handPoints[i].GetComponent<grabObjectTrain>().isGrabbed = false;
            flagGrabb = false;
        }
    }
    /// <summary>
    /// The respawn scripts destroy a copy only while this returns false.
    /// </summary>
    public bool getFlagGrabb()
    {
        return flagGrabb;
    }

    public void setFlagGrabb(bool flagGrabb)
    {
        this.flagGrabb = flagGrabb;
    }

    /// <summary>
    /// Destroy removes the collider at the end of the current frame, not at once; an object without
    /// a collider only logs a warning.
    /// </summary>
    private void RemoveColliderFromGameObject(GameObject targetGameObject)
    {
        // Trova il componente Collider tra quelli attaccati al GameObject
        Collider collider = targetGameObject.GetComponent<Collider>();

        // Se il componente Collider è presente, distruggilo
        if (collider != null)
        {
            // Distruzione del collider
            UnityEngine.GameObject.Destroy(collider);
        }
        else
        {
            Debug.LogWarning("Il GameObject specificato non ha un collider.");
        }
    }


}
