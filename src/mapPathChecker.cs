/*
 * Sits on a road trigger and reports the pickup_red car to the Map's mapDrawing, but only while
 * camera 5 is active. Staying inside sets the checkpoint flag that matches this object's own name,
 * and every entry or exit moves triggerCount up or down.
 */
using UnityEngine;

public class mapPathChecker : MonoBehaviour
{
    int cameraPos;
    public void Update()
    {
        // Cached each frame, so the trigger callbacks act on the camera read during this object's
        // last Update.
        cameraPos = GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos();

    }

    public void OnTriggerStay(Collider other)
    {
        if (other.gameObject.name == "pickup_red" && cameraPos == 5)
        {
            // Flags are raised here and lowered by resertMap.
            if (this.gameObject.name == "StartPosition" && GameObject.Find("Map").GetComponent<mapDrawing>().getStartPos() == false)
            {
                GameObject.Find("Map").GetComponent<mapDrawing>().setStartPos(true);
            }

            if (this.gameObject.name == "Street1" && GameObject.Find("Map").GetComponent<mapDrawing>().getStreet1() == false)
            {
                GameObject.Find("Map").GetComponent<mapDrawing>().setStreet1(true);
            }
            if (this.gameObject.name == "Street2" && GameObject.Find("Map").GetComponent<mapDrawing>().getStreet2() == false)
            {
                GameObject.Find("Map").GetComponent<mapDrawing>().setStreet2(true);
            }
            if (this.gameObject.name == "Street3" && GameObject.Find("Map").GetComponent<mapDrawing>().getStreet3() == false)
            {
                GameObject.Find("Map").GetComponent<mapDrawing>().setStreet3(true);
            }

            if (this.gameObject.name == "EndPosition" && GameObject.Find("Map").GetComponent<mapDrawing>().getFinishPos() == false)
            {
                GameObject.Find("Map").GetComponent<mapDrawing>().setFinishPos(true);
            }

        }
    }

    /// <summary>
    /// Entries and exits count only on camera 5, so moving the car back to the start in another
    /// view leaves the count alone.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "pickup_red" && cameraPos == 5)
        {
            GameObject.Find("Map").GetComponent<mapDrawing>().increaseTriggerCount();
        }
    }

    /// <summary>
    /// Example: with the count at 0, an exit makes it -1 and adds one out-of-road drive; entering a
    /// road again brings it back to 0 but does not undo that tally.
    /// </summary>
    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == "pickup_red" && cameraPos == 5)
        {
            GameObject.Find("Map").GetComponent<mapDrawing>().decreaseTriggerCount();
            if(GameObject.Find("Map").GetComponent<mapDrawing>().getTriggerCounter() < 0)
            {
                GameObject.Find("Map").GetComponent<mapDrawing>().increaseOutOfRoadCount();
            }
        }
    }
}
