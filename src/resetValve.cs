/*
 * Shows the Valve child of Valve_Prefab only while camera 2 is active and hides it otherwise.
 * Start records the valve's starting position and rotation, which the camera 2 branch restores.
 */
using Unity.Profiling.LowLevel.Unsafe;
using UnityEngine;

public class resetValve : MonoBehaviour
{
    Quaternion startingRotation;
    Vector3 startPosValve;
    GameObject valvePrefab;
    GameObject valveChild;
    // Start is called before the first frame update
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
        // Valve_Prefab and its Valve child must exist when Start runs, since these reads come
        // after the null checks.
        startPosValve = valveChild.transform.position;
        startingRotation = valveChild.transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        // The child is looked up again by name each frame before it is hidden or shown.
        if (GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos() != 2)
        {

            if (valvePrefab != null)
            {
                valveChild = valvePrefab.transform.Find("Valve").gameObject;
                if (valveChild != null)
                {
                    valveChild.SetActive(false);
                }
            }
        }

        // The camera is read twice, and the two tests exclude each other, so only one branch acts
        // per frame.
        if (GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos() == 2)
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
            // While camera 2 is active the valve is snapped back every frame to its starting
            // position and rotation.
            valveChild.transform.rotation = startingRotation;
            valveChild.transform.position = startPosValve;
        }

    }
}
