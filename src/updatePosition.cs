/*
 * Moves objects held by the tracked hand and drives the milk-pouring step, switching on the camera
 * position and on the owner's name ("Valve" or names containing "cherry"). Each frame it scans the
 * first 21 hand points for a grab. At camera 1 the grabbed object follows point 21 until release.
 * At camera 2 the Valve tilts with the hand angle and fills or empties the bottle using calibrated
 * thresholds. At camera 3 cherries follow point 4. Start must load the threshold file and find the
 * bottle objects before Update runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.IO;
using Newtonsoft.Json;

public class updatePosition : MonoBehaviour
{
    //variabili mano
    public GameObject[] handPoints;
    /// <summary>
    /// True when any of the first 21 points reports a grab in this frame.
    /// </summary>
    [SerializeField] bool flagGrabb;
    private GameObject grabbedObject;

    private int cameraPos;
    private string gesture;

    //Rotazione e versamento
    private int frameCounter = 0; // Contatore per i fotogrammi consecutivi
    private bool bottleFilled;
    /// <summary>
    /// Number of qualifying frames needed to fill or empty the bottle. It counts frames, so the
    /// real time depends on frame rate.
    /// </summary>
    private int frameThr = 30;

    [SerializeField] private float anglePS;
    /// <summary>
    /// Hand angle captured on the first frame of each grab at camera 2. The valve rotation is
    /// measured from it.
    /// </summary>
    private float startingAngle;
    /// <summary>
    /// Vertical drop, in world units, applied below point 4 when a cherry is released.
    /// </summary>
    private float offset = 1f;
    private bool firstTouch = true;

    public Quaternion lastRotation;

    public GameObject indicatorObject;

    /// <summary>
    /// Filled only on the Valve. The milk counter is used as the index of the next bottle to show.
    /// </summary>
    List<GameObject> BottleCompleted = new List<GameObject>();
    GameObject BottleEmpty;
    Transform BottleHalf, BottleFull;

    //ogetti apertura tappo
    GameObject frecciaObject;

    private string jsonFilePath;
    private ThrValues thrValues;
    private float openThr;
    private float tapThr;
    private float PSDxThr;
    private float PSSxThr;

    public void Start()
    {

        // Threshold values come from json_calibration.json in the configured folder.
        // File.ReadAllText throws if the file is missing, and Start stops there.
        jsonFilePath = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("jsonCalibrationPath").ToString();
        jsonFilePath = Path.Combine(jsonFilePath, "json_calibration.json");
        string jsonString = File.ReadAllText(jsonFilePath);
        thrValues = JsonConvert.DeserializeObject<ThrValues>(jsonString);

        openThr = thrValues.open;
        tapThr = thrValues.tap;
        PSDxThr = thrValues.PSDx;
        PSSxThr = thrValues.PSSx;

        BottleEmpty = GameObject.Find("BigBottleEmpty");
        // BottleHalf and BottleFull are looked up as children of BottleEmpty, so that object must
        // exist in the scene.
        BottleHalf = BottleEmpty.transform.Find("BigBottleHalf");
        BottleFull = BottleEmpty.transform.Find("BigBottleFull");

        BottleEmpty.SetActive(true);
        BottleHalf.gameObject.SetActive(false);
        BottleFull.gameObject.SetActive(false);

        if (gameObject.name == "Valve")
        {
            // Looks for "BottleFull (0)" to "BottleFull (24)", hiding and collecting those found
            // in numeric order. A missing name shifts the later indices down.
            for (int i = 0; i < 25; i++)
            {
                GameObject bottle = GameObject.Find("BottleFull (" + i + ")");
                if (bottle != null)
                {
                    bottle.SetActive(false);
                    BottleCompleted.Add(bottle);
                }
            }
        }

        //tap
        frecciaObject = GameObject.Find("virtualCam_milk/freccia");

        if (frecciaObject != null)
        {
            frecciaObject.transform.localRotation = Quaternion.Euler(-90f, 90f, 180f);
            frecciaObject.SetActive(true);
        }

    }

    // Update is called once per frame
    void Update()
    {

        cameraPos = GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos();

        // The loop breaks on the lowest-index grabbing point, so grabbedObject comes from that
        // point. If no point grabs, flagGrabb ends false and grabbedObject keeps its old
        // reference.
        for (int i = 0; i < 21; i++)
        {
            if (handPoints[i].GetComponent<grabObject>().isGrabbed)
            {
                flagGrabb = true;
                grabbedObject = handPoints[i].GetComponent<grabObject>().grabbedObject;
                break;
            }
            else
            {
                flagGrabb = false;
            }
        }

        if (flagGrabb && cameraPos == 1)
        {
            if (grabbedObject != null)
            {
                grabbedObject.transform.position = handPoints[21].transform.position;

                Rigidbody rb = grabbedObject.GetComponent<Rigidbody>();
                // Rotation is freed while the object is held and frozen again on release.
                rb.constraints = RigidbodyConstraints.None;

                gesture = GameObject.Find("Manager").GetComponent<gestureRecognizer>().getGesture();

                // Release happens when the last hand point no longer grabs and the gesture is not
                // "chiusa". All grab flags are cleared so the next frame's scan finds nothing.
                if (!handPoints[handPoints.Length - 1].GetComponent<grabObject>().isGrabbed && !gesture.Contains("chiusa"))
                {
                    for (int i = 0; i < 21; i++)
                    {
                        handPoints[i].GetComponent<grabObject>().isGrabbed = false;
                        flagGrabb = false;
                    }
                    rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY;
                    grabbedObject.transform.position = new Vector3(handPoints[handPoints.Length - 1].transform.position.x, handPoints[handPoints.Length - 1].transform.position.y, handPoints[handPoints.Length - 1].transform.position.z);

                    // The object must carry respawnEgg, or this line throws.
                    grabbedObject.GetComponent<respawnEgg>().setHasBeenGrabbed(true);
                }
            }
            else
            {
                Debug.LogWarning("Oggetto grabbato è stato distrutto");
            }

        } else if (flagGrabb && cameraPos == 2 && gameObject.name == "Valve") //viene inclinata  la bottiglia e versa il latte dentro alla tazza
        {
            // The first held frame sets the reference angle, so rotation is relative to where the
            // hand started.
            if (firstTouch)
            {
                startingAngle = GameObject.Find("Manager").GetComponent<HandTracking>().getAnglePS(); //priendo l'angolo 
                firstTouch = false;

                //All'inizio della rotazione, rendi visibile solo la bottiglia vuota.
                BottleEmpty.SetActive(true);
                BottleFull.gameObject.SetActive(false);

            }
            anglePS = GameObject.Find("Manager").GetComponent<HandTracking>().getAnglePS();



            if (!bottleFilled)
            {
                frecciaObject.SetActive(true);
                frecciaObject.transform.localRotation = Quaternion.Euler(-90f, 90f, 180f);
            }

            //stabiliamo quale mano deve versare il latte
            // Tilting above PSDxThr fills and tilting below PSSxThr empties; between the two
            // nothing happens. frameCounter counts only frames that can fill an empty bottle or
            // empty a full one, and resets when either completes, so separate tilts the same way
            // add up.
            if (anglePS > PSDxThr)
            {
                //timer versamento
                if (!bottleFilled) frameCounter++;
                if (frameCounter >= frameThr && !bottleFilled)
                {
                    //Quando la bottiglia è completamente piena, rendi visibile solo la bottiglia piena.
                    BottleEmpty.SetActive(true);
                    BottleFull.gameObject.SetActive(true);
                    bottleFilled = true;
                    frameCounter = 0; // Resetta il contatore
                }

                if (bottleFilled)
                {
                    frecciaObject.SetActive(true);
                    frecciaObject.transform.rotation = Quaternion.Euler(-90f, 90f, 0f);
                }
                else
                {
                    //bottiglia non ancora piena
                    frecciaObject.SetActive(false);
                }

                // The valve's z rotation follows the change in hand angle since the grab began,
                // with a fixed -90 degree offset.
                float angleDifference = startingAngle - anglePS;
                Quaternion newRotation = Quaternion.Euler(0f, 0f, transform.localRotation.z - angleDifference - 90f); //fatto il meno per invertire l'angolo
                transform.localRotation = newRotation;
            }
            else if (anglePS < PSSxThr)
            {
                //gestione timer
                if (bottleFilled) frameCounter++;
                //se bottiglia era piena e fatura 30 frame, svuota
                if (frameCounter >= frameThr && bottleFilled)
                {
                    //Quando inizia ad essere vuota la bottiglia, riporta alla normalità
                    BottleEmpty.SetActive(true);
                    BottleFull.gameObject.SetActive(false);
                    bottleFilled = false;

                    //aggiunge una bottiglia nel basket
                    int milkCount = GameObject.Find("table").GetComponent<basketCounter>().getMilkCounter();
                    // A milk count at or above the list size throws ArgumentOutOfRangeException.
                    // With all 25 bottles found, counts 0 to 24 are valid.
                    BottleCompleted[milkCount].SetActive(true);
                    milkCount++;
                    // Each complete fill-then-empty cycle adds exactly one to the table's milk
                    // counter, which scoreScript reads as the milk score.
                    GameObject.Find("table").GetComponent<basketCounter>().setMilkCounter(milkCount);
                    frameCounter = 0; // Resetta il contatore

                    GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("obj");
                }


                if (!bottleFilled)
                {
                    frecciaObject.SetActive(true);
                    frecciaObject.transform.rotation = Quaternion.Euler(-90f, 90f, 180f);
                }
                else
                {
                    //bottiglia non ancora vuota
                    frecciaObject.SetActive(false);
                    BottleEmpty.SetActive(true);
                    BottleFull.gameObject.SetActive(false);
                }

                float angleDifference = startingAngle - anglePS;
                Quaternion newRotation = Quaternion.Euler(0f, 0f, transform.localRotation.z - angleDifference - 90f); //fatto il meno per invertire l'angolo
                transform.localRotation = newRotation;

            }

        }
        else if (!flagGrabb && cameraPos == 2)
        {
            // Releasing the hand at camera 2 forgets the reference angle, so the next grab starts
            // a new one.
            firstTouch = true; //di base tocca il latte, quando alza la mano l'angolo dove si era fermato va perso
        }

        //FASE DI RACCOLTA CILIEGIE
        else if (flagGrabb && cameraPos == 3 && gameObject.name.Contains("cherry"))
        {
            if (grabbedObject != null)
            {
                // Cherries follow point 4 while held, not point 21 as eggs do.
                grabbedObject.transform.position = handPoints[4].transform.position;

                Rigidbody rb = grabbedObject.GetComponent<Rigidbody>();
                rb.constraints = RigidbodyConstraints.None;
                // A "-" gesture clears every grab flag, which lets the release check below pass in
                // the same frame.
                if (GameObject.Find("Manager").GetComponent<gestureRecognizer>().getGesture() == "-")
                {
                    for (int i = 0; i < 21; i++)
                    {
                        handPoints[i].GetComponent<grabObject>().isGrabbed = false;
                        Debug.Log("false grabobject di" + handPoints[i]);
                    }
                }

                // The cherry is dropped only when neither point 4 nor point 8 grabs. Its velocity
                // is zeroed so it does not fly off.
                if (!handPoints[4].GetComponent<grabObject>().isGrabbed && !handPoints[8].GetComponent<grabObject>().isGrabbed)
                {
                    flagGrabb = false;
                    rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY;
                    rb.velocity = Vector3.zero;

                    if(grabbedObject.name.Contains("cherry"))
                    {
                        // Removing the collider stops the cherry from taking part in collisions
                        // after it is dropped.
                        RemoveColliderFromGameObject(grabbedObject);
                    }
                    grabbedObject.transform.position = new Vector3(handPoints[4].transform.position.x, handPoints[4].transform.position.y - offset, handPoints[4].transform.position.z);

                }
            }
        }
    }

    public bool getFlagGrabb()
    {
        return flagGrabb;
    }

    /// <summary>
    /// Clears bottleFilled after waiting one second per whole unit of timer.
    /// </summary>
    IEnumerator bottleFilledCompleted(float timer)
    {
        while (timer > 0)
        {
            yield return new WaitForSeconds(1.0f);
            timer--;
        }

        if (timer <= 0)
        {
            bottleFilled = false;
        }

    }

    /// <summary>
    /// Destroy removes the collider at the end of the current frame, not immediately.
    /// </summary>
    private void RemoveColliderFromGameObject(GameObject targetGameObject)
    {
        Collider col = targetGameObject.GetComponent<Collider>();

        if (col != null)
        {
            UnityEngine.Object.Destroy(col);
        }
        else
        {
            Debug.LogWarning("Il GameObject specificato non ha un collider.");
        }
    }
}
