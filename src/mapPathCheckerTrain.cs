/*
 * Tracks route progress on the map. Each zone carrying this script reports to the Map object's
 * mapDrawingTrain when the object named pickup_red enters or leaves it. An entry raises the count
 * and this zone's flag, but only in camera view 5, while an exit always lowers the count.
 */
using UnityEngine;

public class mapPathCheckerTrain : MonoBehaviour
{
    private int cameraPos;

    public void Update()
    {
        cameraPos = GameObject.Find("Manager").GetComponent<cameraManagerTraining>().getCameraPos();
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "pickup_red" && cameraPos == 5)
        {
            GameObject.Find("Map").GetComponent<mapDrawingTrain>().increaseTriggerCount();

            // The zone's own name chooses the flag, so a zone with any other name only changes the
            // count.
            if (gameObject.name == "StartPosition")
            {
                GameObject.Find("Map").GetComponent<mapDrawingTrain>().setStartPos(true);
            }
            if (gameObject.name == "Street1")
            {
                GameObject.Find("Map").GetComponent<mapDrawingTrain>().setStreet1(true);
            }
            if (gameObject.name == "Street2")
            {
                GameObject.Find("Map").GetComponent<mapDrawingTrain>().setStreet2(true);
            }
            if (gameObject.name == "Street3")
            {
                GameObject.Find("Map").GetComponent<mapDrawingTrain>().setStreet3(true);
            }
            if (gameObject.name == "EndPosition")
            {
                GameObject.Find("Map").GetComponent<mapDrawingTrain>().setFinishPos(true);
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == "pickup_red")
        {
            GameObject.Find("Map").GetComponent<mapDrawingTrain>().decreaseTriggerCount();
        }
    }



}
