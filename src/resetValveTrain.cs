/*
 * Shows the valve only in camera view 2 and holds it at its starting pose there. Start finds the
 * Valve child of Valve_Prefab and records its world position and rotation. Update hides the valve
 * in every other view; in view 2 it shows the valve and restores that pose every frame.
 */
using UnityEngine;

public class resetValveTrain : MonoBehaviour
{
    Quaternion startingRotation;
    Vector3 startPosValve;
    private GameObject valvePrefab;
    private GameObject valveChild;

    void Start()
    {
        valvePrefab = GameObject.Find("Valve_Prefab");

        if (valvePrefab != null)
        {
            valveChild = valvePrefab.transform.Find("Valve").gameObject;

            if (valveChild != null)
            {
                valveChild.SetActive(true);
            }
        }

        // The pose read here is the reference that every later reset returns to.
        startPosValve = valveChild.transform.position;
        startingRotation = valveChild.transform.rotation;
 
    }

    void Update()
    {
        if (GameObject.Find("Manager").GetComponent<cameraManagerTraining>().getCameraPos() != 2 && valvePrefab != null)
        {
            valveChild = valvePrefab.transform.Find("Valve").gameObject;

            if (valveChild != null)
            {
                valveChild.SetActive(false);
            }
        }

        if (GameObject.Find("Manager").GetComponent<cameraManagerTraining>().getCameraPos() == 2)
        {

            if (valvePrefab != null)
            {
                valveChild = valvePrefab.transform.Find("Valve").gameObject;

                if (valveChild != null)
                {
                    valveChild.SetActive(true);
                }
            }
            valveChild.gameObject.SetActive(true);

            // Because this runs every frame in view 2, a rotation or move applied elsewhere lasts
            // only until this Update runs again.
            valveChild.transform.rotation = startingRotation;
            valveChild.transform.position = startPosValve;
        }
    }
}
