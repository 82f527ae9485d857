/*
 * Draws a smoothed trace of the thumb on a map and moves a car marker along it, but only while the
 * camera manager reports view 5 and the gesture recognizer reports a tap. Each tapped frame adds
 * the thumb's height and depth, at a fixed x plane, to a ten-entry moving-average buffer, and the
 * average is appended to a line of at most 50 points. Path-checker zones report through the
 * trigger counter and the route setters. Once all five route flags are raised and no tap is seen
 * in view 5, the car is hidden and delivery is recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using System;
using TMPro;

public class mapDrawingTrain : MonoBehaviour
{
    [SerializeField] private GameObject thumbPoint;

    private int cameraPos;
    private string gesture;

    [SerializeField] private GameObject car;
    private Vector3 carStartingPosition;

    private Vector3 prevPos = Vector3.zero;
    private LineRenderer lineRenderer;

    private List<Vector3> linePositions = new List<Vector3>();
    private List<Vector3> buffer;
    private Vector3 averageBuff;
    private int bufferCount;

    private Vector3 virtualCamPos = Vector3.zero;

    private int triggerCount;//conta quanti trigger enters ci sono stati, se ci si stacca dal trigger il valore diminuisce
    private bool startPos;
    //Variabili di controllo
    //path inizio --> end
    private bool street1;
    private bool street2;
    private bool street3;
    private bool finishPos;
    private bool isDelivered;

    //Mappa
    private Transform popupMap;
    private TMP_Text popupTextMap;

    private GameObject canvas;

    // Start is called before the first frame updatet
    void Start()
    {
        buffer = new List<Vector3>();
        bufferCount = 0;
        car.SetActive(true);
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.startWidth = 0.3f;
        lineRenderer.endWidth = 0.3f;
        virtualCamPos = GameObject.Find("virtualCam_map").transform.position;
        canvas = GameObject.Find("Canvas");
        carStartingPosition = car.transform.position;

        popupMap = canvas.transform.Find("popupMap");
        popupTextMap = popupMap.GetComponentInChildren<TMP_Text>();
        popupTextMap.text = "Segui la carreggiata";
        popupMap.gameObject.SetActive(false);

    }

    // Update is called once per frame
    void Update()
    {
        // The Manager object is looked up every frame, and the camera view and gesture are re-read
        // each time.
        cameraPos = GameObject.Find("Manager").GetComponent<cameraManagerTraining>().getCameraPos();

        gesture = GameObject.Find("Manager").GetComponent<gestureRecognizerTrain>().getGesture();

        // The popup is hidden at the start of every frame and shown again below only while the
        // off-road condition holds, so it goes away as soon as the count is no longer negative.
        popupMap.gameObject.SetActive(false);

        if (gesture.Contains("tap") && cameraPos == 5)
        {

            // The car and the trace share one x value, the virtual camera's x plus 14, so only the
            // thumb's y and z move them.
            float xPos = virtualCamPos.x + 14.0f;

            car.SetActive(true);
            car.transform.position = new Vector3(xPos, thumbPoint.transform.position.y, thumbPoint.transform.position.z);

            // Vector3.zero marks that no point is stored yet. The first tapped frame only records
            // the thumb position, with the thumb's own x, as the first line point.
            if (prevPos == Vector3.zero)
            {
                prevPos = thumbPoint.transform.position;
                linePositions.Add(prevPos);
            }
            else
            {
                // Each entry takes the previous frame's thumb y and z, so the trace lags the thumb
                // by one frame.
                buffer.Add(new Vector3(xPos, prevPos.y, prevPos.z));
                bufferCount++;

                // Once ten entries are held, their mean becomes the next point and the oldest
                // entry is dropped, so from then on each frame averages the latest ten; for
                // example, y values 0 to 9 give a point with y 4.5.
                if (bufferCount == 10)
                {

                    averageBuff = CalculateVectorListAverage(buffer);
                    bufferCount -= 1;
                    buffer.RemoveAt(0);
                }

                lineRenderer.enabled = true;

                linePositions.Add(averageBuff);

                // Keeps at most 50 points, dropping the oldest first, before they are drawn.
                while (linePositions.Count > 50)
                {
                    linePositions.RemoveAt(0);
                    lineRenderer.positionCount = linePositions.Count;
                }

                // positionCount is set before the loop so that every index the loop writes exists
                // on the renderer.
                lineRenderer.positionCount = linePositions.Count;

                // ...and update their positions
                for (int i = 0; i < linePositions.Count; i++)
                {
                    lineRenderer.SetPosition(i, linePositions[i]);
                }
                prevPos = thumbPoint.transform.position;

            }
        }
        else if (finishPos && street1 && street2 && street3 && startPos && cameraPos == 5)
        {
            car.SetActive(false);
            isDelivered = true;
        }

        // Exits lower the count in any view, while entries raise it only in view 5. A negative
        // count therefore means the marker left more zones than it entered; for example, one entry
        // and two exits give -1.
        if(triggerCount<0 && cameraPos==5)
        {
            popupMap.gameObject.SetActive(true);
            popupTextMap.text = "Segui la strada!!";

            Color errorColor = new Color(0.843f, 0.219f, 0.133f, 0.95f); // Red
            Image popupImage = popupMap.GetComponent<Image>();
            if (popupImage != null)
            {
                popupImage.color = errorColor;
            }
        }
    }


    /// <summary>
    /// Works component by component: (0,2,4) and (0,4,8) give (0,3,6).
    /// </summary>
    Vector3 CalculateVectorListAverage(List<Vector3> vectorList)
    {
        if (vectorList.Count == 0)
        {
            return Vector3.zero; // Return zero vector for an empty list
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

    /// <summary>
    /// Called when the marker enters a zone in view 5; decreaseTriggerCount is called on every
    /// exit.
    /// </summary>
    public void increaseTriggerCount()
    {
        triggerCount++;
    }
    public void decreaseTriggerCount()
    {
        triggerCount--;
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

    /// <summary>
    /// Clears the route flags, the trace and the averaging buffer. isDelivered is left as it is.
    /// </summary>
    public void resertMap()
    {
        lineRenderer.enabled = false;

        triggerCount = 0;//conta quanti trigger enters ci sono stati, se ci si stacca dal trigger il valore diminuisce

        startPos = false;
        street1 = false;
        street2 = false;
        street3 = false;
        finishPos = false;

        bufferCount = 0;
        buffer.Clear();

        car.transform.position = carStartingPosition;
        linePositions.Clear();
    }

    /// <summary>
    /// isDelivered becomes true only in the delivery branch of Update and becomes false only
    /// through setIsDelivered.
    /// </summary>
    public bool getIsDelivered()
    {
        return isDelivered;
    }

    public void setIsDelivered(bool flag)
    {
        isDelivered=flag;
    }

}
