/*
 * Trigger handler on a collider object that decides whether it is holding what it touches, and
 * switches on touched objects' point lights as feedback. OnTriggerEnter fetches the current
 * gesture and step from the Manager and caches them; OnTriggerStay reuses those cached values to
 * grab or release. The grab state lives in the public isGrabbed and grabbedObject, and
 * setIsGrabbed can reset it from outside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


public class grabObjectTrain : MonoBehaviour
{
    private bool firstTouch = true;
    public GameObject manager;
    [SerializeField] private int cameraPos;

    public bool isGrabbed;
    public GameObject handCenter;
    public GameObject grabbedObject;

    private string gesture;
    private float startingAngle;
    [SerializeField] private float anglePS;

    

    public void Start()
    {
        isGrabbed = false;
    }

    public void OnTriggerStay(Collider other)
    {

        // In step 1 only the object named handCenter releases on an open hand.
        if ((gesture.Contains("aperta") && (cameraPos == 1) && this.gameObject.name.Contains("handCenter")))
        {
            Debug.Log("in ontriggerstay handcenter");
            isGrabbed = false;

        }
        // In step 3 a tap while touching anything tagged Cherry grabs it, without the name check
        // OnTriggerEnter applies.
        if ((gesture.Contains("tap") && cameraPos == 3 && other.gameObject.CompareTag("Cherry")))
       
        {
            isGrabbed = true;
            grabbedObject = other.gameObject;

        }

        // Release on NC in step 3 is limited to the object whose name contains (4).
        if (isGrabbed && (gesture.Contains("NC")) && (cameraPos == 3 && this.gameObject.name.Contains("(4)")))
        {
            

            isGrabbed = false;
            
        }
        

    }

    public void OnTriggerEnter(Collider other)
    {
        gesture = GameObject.Find("Manager").GetComponent<gestureRecognizerTrain>().getGesture();
        cameraPos = GameObject.Find("Manager").GetComponent<cameraManagerTraining>().getCameraPos();

        // Step 1 lights whatever is touched; step 3 does so only when this object's name contains
        // (3), (4), (7) or (8).
        if(cameraPos == 1)
        {
            AddHalo(other.gameObject);
        }

        if (cameraPos == 3)
        {
            if (this.gameObject.name.Contains("(3)") ||
                this.gameObject.name.Contains("(4)") ||
                this.gameObject.name.Contains("(7)") ||
                this.gameObject.name.Contains("(8)"))
            {
                AddHalo(other.gameObject);
            }
        }
        
        
        
        if ((gesture.Contains("chiusa") && (cameraPos == 1))) // first carousel
        {
            isGrabbed = true;
            grabbedObject = other.gameObject;
        }


        else if(cameraPos == 2)
        {
            // Step 2 grabs on any contact whatever the gesture; the angle at the first contact in
            // this component's lifetime is kept in startingAngle.
            anglePS = GameObject.Find("Manager").GetComponent<HandTrackingTrain>().getAnglePS();
            if (firstTouch)
            {
                startingAngle = anglePS;
                firstTouch = false;
            }
            

            isGrabbed = true;
            grabbedObject = other.gameObject;


        }

        else if ((gesture.Contains("tap") && (cameraPos == 3)))
        {
            if(this.gameObject.name.Contains("(3)") ||
                    this.gameObject.name.Contains("(4)") ||
                    this.gameObject.name.Contains("(7)")||
                    this.gameObject.name.Contains("(8)"))
            {
                isGrabbed = true;
                grabbedObject = other.gameObject;
            }
            else
            {
                isGrabbed = false;
            }

        }

        else
        {
            // Any other case releases, including step 1 without a closed hand and step 3 without a
            // tap.
            isGrabbed = false;
        }

    }

    public void OnTriggerExit(Collider other)
    {
        // Switches off the other object's light on leaving, whatever its type or grab state.
        Light lightComponent = other.gameObject.GetComponent<Light>();
        if (lightComponent != null)
        {
            lightComponent.enabled = false;
        }
    }

    /// <summary>
    /// Only point lights are switched on; the switch-off after 1 s is skipped while the object's
    /// updatePositionTrain reports it grabbed, so a held object stays lit.
    /// </summary>
    private void AddHalo(GameObject obj)
    {
        // se l'halo è spento, lo accendiamo
        Light lightComponent = obj.GetComponent<Light>();
        if (lightComponent != null && lightComponent.type == LightType.Point)
        {
            lightComponent.enabled = true;
            StartCoroutine(RemoveHaloAfterDelay(obj, lightComponent, 1.0f));
        }
    }

    IEnumerator RemoveHaloAfterDelay(GameObject obj, Light lightComponent, float delay)
    {
        yield return new WaitForSeconds(delay);
        // obj may have been destroyed during the delay, hence the null check.
        if (obj != null && !(obj.GetComponent<updatePositionTrain>().getFlagGrabb()))
        {
            lightComponent.enabled = false;
        }
    }

    public void setIsGrabbed(bool flag)
    {
        isGrabbed = flag;
    }
}
