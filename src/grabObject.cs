/*
 * Sets a grabbed flag and target object from trigger contacts, using rules that depend on the
 * current step and the recognized gesture, and briefly lights a point Light on touched objects.
 * OnTriggerEnter refreshes the gesture and step from the "Manager" components, and OnTriggerStay
 * reuses those cached values. Other code can clear the grab through setIsGrabbed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class grabObject : MonoBehaviour
{
    public GameObject manager;
    [SerializeField] private int cameraPos;
    public bool isGrabbed;
    public bool isPSpos, isPSneg;
    public GameObject handCenter;
    public GameObject grabbedObject;
    private string gesture;
    private bool firstTouch;
    private float startingAngle;
    [SerializeField] private float anglePS;
    [SerializeField] private string gesturePS;

    public void Start(){
        isGrabbed = false;
        isPSneg = false;
        isPSpos = false;
    }
    
    /// <summary>
    /// Uses the gesture and step cached at the last OnTriggerEnter. In step 3 it keeps grabbing
    /// objects tagged "Cherry" while the cached gesture contains "tap", and only a collider whose
    /// name contains "(4)" releases on "NC".
    /// </summary>
    public  void OnTriggerStay(Collider other){
        if(gesture.Contains("tap") && cameraPos == 3 && other.CompareTag("Cherry")){
            isGrabbed = true;
            grabbedObject = other.gameObject;
        }if(isGrabbed == true && gesture.Contains("NC") && cameraPos == 3 && gameObject.name.Contains("(4)")){
            isGrabbed = false;
        }
    }
    public  void OnTriggerEnter(Collider other)
    {
        gesture = GameObject.Find("Manager").GetComponent<gestureRecognizer>().getGesture();
        cameraPos = GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos();
        // Step 1 lights any touched object; in step 3 only colliders whose names contain "(3)",
        // "(4)", "(7)" or "(8)" do.
        if (cameraPos == 1){
            AddHalo(other.gameObject);
        }else if (cameraPos == 3){
            if (gameObject.name.Contains("(3)") || gameObject.name.Contains("(4)") || gameObject.name.Contains("(7)") || gameObject.name.Contains("(8)"))
            {
                AddHalo(other.gameObject);
            }
        }   

        if(gesture.Contains("chiusa") && cameraPos == 1){
            isGrabbed = true;
            grabbedObject = other.gameObject; 
            return;
        }else if(cameraPos == 2){
            isGrabbed = true;
            anglePS = GameObject.Find("Manager").GetComponent<HandTracking>().getAnglePS();
            grabbedObject = other.gameObject; 
            return;
        }else if (gesture.Contains("tap") && cameraPos == 3){
            if(gameObject.name.Contains("(3)") || gameObject.name.Contains("(4)") || gameObject.name.Contains("(7)") || gameObject.name.Contains("(8)"))
            {
                isGrabbed = true;
                grabbedObject = other.gameObject; 
                return;
            }
        }
        // Every case that did not grab above ends here, so a new contact without the required
        // gesture clears any earlier grab.
        isGrabbed = false;

    }
    /// <summary>
    /// Leaving an object turns its Light off whether or not it is grabbed.
    /// </summary>
    public void OnTriggerExit(Collider other) {
        Light objectLight = other.gameObject.GetComponent<Light>();
        if (objectLight != null)
            objectLight.enabled = false;
    }

    /// <summary>
    /// Only point lights are used; each contact starts its own one-second removal timer.
    /// </summary>
    private void AddHalo(GameObject obj)
        {
            Light objectLight = obj.GetComponent<Light>();
            if (objectLight != null && objectLight.type == LightType.Point)
            {
                // Attiva la luce
                objectLight.enabled = true;
                // Ritarda la rimozione della luce
                StartCoroutine(RemoveHaloAfterDelay(obj,objectLight, 1.0f));
            }
        }

        private System.Collections.IEnumerator RemoveHaloAfterDelay(GameObject obj, Light lightComponent, float delay)
        {
            yield return new WaitForSeconds(delay); // Attendi il ritardo specificato
                // The light stays on if the object's updatePosition reports it grabbed; the object
                // must have that component.
                if(!obj.GetComponent<updatePosition>().getFlagGrabb()){
                    lightComponent.enabled = false;
                }
        }

    public void setIsGrabbed(bool flag){
        isGrabbed = flag;
    }


}
