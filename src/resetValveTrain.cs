using UnityEngine;

/// <summary>
/// Keeps the valve visible only at camera position 2, and snaps it back to its starting pose every
/// frame while there.
/// </summary>
public class resetValveTrain : MonoBehaviour
{
    Transform startingTransform;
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

        Vector3 currentPosition = valveChild.transform.position;
        startPosValve = currentPosition;
        // This holds the valve's live Transform, not a copy, so the "starting" rotation reads the
        // current rotation.
        startingTransform = valveChild.gameObject.GetComponent<Transform>();
 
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

            // Assigning its own rotation changes nothing, so only the position reset has an
            // effect.
            valveChild.transform.rotation = startingTransform.rotation;
            valveChild.transform.position = startPosValve;
        }
    }
}
