/*
 * Lets the thumb drive a car along a map on camera 5 and draws a smoothed trail behind it. Drawing
 * starts only after the thumb has touched a box near the start, and it runs while the gesture
 * contains "tap". Road triggers handled by mapPathChecker set the checkpoint flags and
 * triggerCount; once all five flags are set the order counts as delivered, and a negative count
 * shows the off-road popup. The out-of-road total goes to scoreScript each frame until delivery,
 * and resertMap prepares a new run.
 */
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UIElements;

public class mapDrawing : MonoBehaviour
{
    GameObject canvas;
    [SerializeField] GameObject thumbPoint;
    /// <summary>
    /// Trail points drawn by the LineRenderer, trimmed to the last 15.
    /// </summary>
    List<Vector3> linePositions = new List<Vector3>();
    int cameraPos;
    string gesture;
    [SerializeField] GameObject car;
    Vector3 carStartingPosition;
    Vector3 virtualCamPos = new Vector3(0f, 0f, 0f);


    Vector3 prevPos;
    Vector3 drawStartingPos;
    LineRenderer lineRenderer;
    List<Vector3> buffer;
    Vector3 averageBuff;
    int bufferCount;
    /// <summary>
    /// Net entries minus exits of pickup_red through road triggers; below zero the car is off every
    /// road.
    /// </summary>
    int triggerCount;
    int outOfRoadCount; //Counter out of road drivings
    bool startPos = false;
    bool street1 = false;
    bool street2 = false;
    bool street3 = false;
    bool finishPos = false;
    bool isDelivered;

    float thumbZ;
    float thumbY;
    /// <summary>
    /// Latched once the thumb reaches the start box and cleared only on delivery, so tapping
    /// elsewhere draws nothing.
    /// </summary>
    bool tapOnStart = false;

    //uscite di Strada
    UnityEngine.Transform popupMap;
    TMPro.TMP_Text popupTextMap;

    void Start()
    {
        buffer = new List<Vector3>();
        bufferCount = 0;
        car.SetActive(true);
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.startWidth = 0.3f;
        lineRenderer.endWidth = 0.3f;
        // Sentinel meaning no previous point; prevPos is compared with it by exact equality.
        drawStartingPos = new Vector3(836.09f, 44.59f, -322.89f);
        prevPos = drawStartingPos;
        virtualCamPos = GameObject.Find("virtualCam_map").transform.position;
        canvas = GameObject.Find("Canvas");
        carStartingPosition = car.transform.position;

        popupMap = canvas.transform.Find("popupMap");
        popupTextMap = popupMap.GetComponentInChildren<TMPro.TMP_Text>();
        popupTextMap.text = "Segui la carreggiata";
        popupMap.gameObject.SetActive(false);
        outOfRoadCount = 0;
    }

    private void Update()
    {
        thumbY = thumbPoint.transform.position.y;
        thumbZ = thumbPoint.transform.position.z;

        // The start box tests only the thumb's y and z, the axes the car follows.
        if (thumbZ > -319.1f && thumbZ < -314.9f && thumbY > 48.0f && thumbY < 50.0f)
        {
            tapOnStart = true;
        }

        cameraPos = GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos();
        gesture = GameObject.Find("Manager").GetComponent<gestureRecognizer>().getGesture();

        // Hidden every frame and shown again below only while the count is negative, so the popup
        // lasts as long as the car is off the road.
        popupMap.gameObject.SetActive(false);


        if (gesture.Contains("tap") && cameraPos == 5 && tapOnStart == true)
        {
            //for drawing
            var newX = virtualCamPos.x + 14;

            car.SetActive(true);
            // The car keeps a fixed x, 14 past the map camera, and follows the thumb in y and z.
            car.transform.position = new Vector3(newX, thumbY, thumbZ);

            // Start and resertMap set prevPos to the start point, so the first tap after them only
            // seeds the line.
            if (prevPos == drawStartingPos)
            {
                prevPos = thumbPoint.transform.position;

                linePositions.Add(prevPos);
            }
            else
            {
                // Samples take the previous frame's thumb y and z, not the current ones.
                buffer.Add(new Vector3(newX, prevPos.y, prevPos.z));
                bufferCount++;

                // After the first ten samples the list holds nine between frames: each new sample
                // makes ten, their mean becomes averageBuff and the oldest is dropped, so each
                // trail point averages the last ten samples.
                if (bufferCount == 10)
                {
                    averageBuff = CalculateVectorListAverage(buffer);
                    bufferCount--;
                    buffer.RemoveAt(0);
                }

                lineRenderer.enabled = true;

                linePositions.Add(averageBuff);

                while (linePositions.Count > 15)
                {
                    linePositions.RemoveAt(0);
                    lineRenderer.positionCount = linePositions.Count;
                }

                lineRenderer.positionCount = linePositions.Count;

                for (int i = 0; i < linePositions.Count; i++)
                {
                    lineRenderer.SetPosition(i, linePositions[i]);
                }

                prevPos = thumbPoint.transform.position;

            }
        }

        // Delivery fixes the car's heading at 90 degrees of yaw, freezes its rotation and clears
        // tapOnStart, which stops further drawing.
        if (finishPos && street1 && street2 && street3 && startPos && cameraPos == 5)
        {
            GameObject.Find("Manager").GetComponent<scoreScript>().setOutOfRoadCount(outOfRoadCount);
            isDelivered = true;
            tapOnStart = false;
            car.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            car.GetComponent<Rigidbody>().freezeRotation = true;
        }
        else if (cameraPos == 5 && !isDelivered)
        {
            GameObject.Find("Manager").GetComponent<scoreScript>().setOutOfRoadCount(outOfRoadCount);
        }

        if (triggerCount < 0 && cameraPos == 5)
        {
            popupMap.gameObject.SetActive(true);
            popupTextMap.text = "Segui la strada!!";

            var newColor = new Color(0.843f, 0.219f, 0.133f, 0.95f);

            var img = popupMap.GetComponent<UnityEngine.UI.Image>();

            if (img != null)
            {
                img.color = newColor;
            }            
        }
    }

    /// <summary>
    /// Component-wise mean, and an empty list gives the zero vector; (0,0,0) and (2,4,6) average to
    /// (1,2,3).
    /// </summary>
    Vector3 CalculateVectorListAverage(List<Vector3> vectorList)
    {
        if (vectorList.Count == 0)
        {
            return Vector3.zero;
        }

        float sumX = 0f;
        float sumY = 0f;
        float sumZ = 0f;

        foreach (Vector3 vector in vectorList)
        {
            sumX += vector.x;
            sumY += vector.y;
            sumZ += vector.z;
        }

        float averageX = sumX / vectorList.Count;
        float averageY = sumY / vectorList.Count;
        float averageZ = sumZ / vectorList.Count;

        return new Vector3(averageX, averageY, averageZ);
    }

    public void increaseTriggerCount()
    {
        triggerCount++;
    }

    public void decreaseTriggerCount()
    {
        triggerCount--;
    }

    public int getTriggerCounter()
    {
        return triggerCount;
    }

    public void setStartPos(bool flag)
    {
        startPos = flag;
    }

    public void setStreet1(bool flag)
    {
        street1 = flag;
    }

    public void setStreet2(bool flag)
    {
        street2 = flag;
    }
    public void setStreet3(bool flag)
    {
        street3 = flag;
    }

    public void setFinishPos(bool flag)
    {
        finishPos = flag;
    }


    public bool getStartPos()
    {
        return startPos;
    }

    public bool getStreet1()
    {
        return street1;
    }

    public bool getStreet2()
    {
        return street2;
    }

    public bool getStreet3()
    {
        return street3;
    }

    public bool getFinishPos()
    {
        return finishPos;
    }

    public int getOutOfRoadCount()
    {
        return outOfRoadCount;
    }

    public void setOutOfRoadCount(int counter)
    {
        outOfRoadCount = counter;
    }

    /// <summary>
    /// Called by mapPathChecker when an exit takes triggerCount below zero.
    /// </summary>
    public void increaseOutOfRoadCount()
    {
        this.outOfRoadCount++;
    }

    /// <summary>
    /// The line, the averaging buffer and the previous point are cleared; isDelivered persists.
    /// </summary>
    public void resertMap()
    {
        triggerCount = 0;
        outOfRoadCount = 0;
        lineRenderer.enabled = false;
        startPos = false;
        street1 = false;
        street2 = false;
        street3 = false;
        finishPos = false;
        bufferCount = 0;
        buffer.Clear();
        prevPos = drawStartingPos;
        linePositions.Clear();
        car.transform.position = carStartingPosition;
        // Assigning replaces any earlier constraints, leaving only position frozen.
        car.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
        linePositions.Clear();
    }

    public bool getIsDelivered()
    {
        return isDelivered;
    }

    public void setIsDelivered(bool flag)
    {
        isDelivered = flag;
    }
}
