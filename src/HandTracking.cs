/*
 * Turns each frame's landmark string from udpReceive into positions for 21 hand-point objects,
 * plus one more object placed at their mean. LateUpdate strips the string's first and last
 * characters and splits it on commas. It takes frame height, width, a reference distance and a
 * depth range from the tail and derives scaling and offsets from them before placing points. The
 * handIsActive flag, set from outside, decides whether points are moved or hidden, and on camera 2
 * the wrist and point 12 give the angle read through getAnglePS.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Globalization;

public class HandTracking : MonoBehaviour
{
    public UDPReceiveTrain udpReceive;
    public GameObject[] handPoints;
    Vector3 handCenter;
    float centerX = 0;
    float centerY = 0;
    float centerZ = 0;
    [SerializeField] GameObject mainCamera;
    [SerializeField] GameObject hand;
    [SerializeField] float displacement;
    float height;
    float width;
    float coeff;
    float scaling;
    float offset;
    bool handDetected = false;
    bool handIsActive = false;
    float thrRefDist;
    string gesture;
    string gestureFE;
    string gesturePS;
    [SerializeField] float anglePS;
    Vector3 posIndex;
    float offsetx = 0;
    float offsety = 0;
    float offsetz = 0;

    bool isActiveFE = true;

    void Start()
    {

        isActiveFE = false;

        handIsActive = true;
        // Default for a 640-wide frame, the same value the formula in LateUpdate gives for width
        // 640.
        scaling = 30;

    }

    // Update is called once per frame
    void LateUpdate()
    {
        //get the message data from udp python

        //get the data from udp string
        string strInput = udpReceive.data;
        string[] strArray = null;
        float distanceMaxMinZ = 0.0f;
        // Shorter strings leave handDetected false for this frame.
        if (strInput.Length >= 2)
        {
            strInput = strInput.Remove(0, 1);
            strInput = strInput.Remove(strInput.Length - 1, 1);
            strArray = strInput.Split(',');

            // Tail fields are indexed from the end, so the 63 landmark values (21 points times x,
            // y, z) come first; the field at Length - 3 is not read.
            height = float.Parse(strArray[strArray.Length - 5], CultureInfo.InvariantCulture);
            width = float.Parse(strArray[strArray.Length - 4], CultureInfo.InvariantCulture);
            thrRefDist = float.Parse(strArray[strArray.Length - 2], CultureInfo.InvariantCulture);
            distanceMaxMinZ = float.Parse(strArray[strArray.Length - 1], CultureInfo.InvariantCulture);

            handDetected = true;

            scaling = 30 * width / 640;

            //scaling rescaling at resolution of the screen

            offsetx = width / (2 * scaling) - 4; //per ricavare x
            offsety = height / (2 * scaling) - 2; //per ricavare y
            offsetz = (distanceMaxMinZ * 8) - 2; //per ricavare z


        }
        else
        {
            handDetected = false;
        }
        centerX = 0;
        centerY = 0;
        centerZ = 0;



        //RICEVO I DATI
        if (handDetected && handIsActive)
        {
            gesture = GameObject.Find("Manager").GetComponent<gestureRecognizer>().getGesture();
            // The index base's depth (point 5) is taken before the loop, so points 0 to 4 use
            // this frame's value too.
            posIndex.z = (float)Math.Round(float.Parse(strArray[17], CultureInfo.InvariantCulture), 2) / scaling + offsetz;

            // Landmark i reads fields i*3, i*3+1 and i*3+2, so point 5's z is field 17, the one
            // used above.
            for (int i = 0; i < 21; i++)
            {
                float x = float.Parse(strArray[i * 3], CultureInfo.InvariantCulture);
                float y = float.Parse(strArray[i * 3 + 1], CultureInfo.InvariantCulture);
                float z = float.Parse(strArray[i * 3 + 2], CultureInfo.InvariantCulture);

                x = (float)Math.Round(x, 2);
                y = (float)Math.Round(y, 2);
                z = (float)Math.Round(z, 2);

                // Example with a 640 by 480 frame: x = 320 becomes 320 / 30 - 6.67 ≈ 4, and y =
                // 240 becomes 8 - 6 = 2.
                x = x / scaling - offsetx;
                y = y / scaling - offsety;
                z = z / scaling + offsetz;



                // x and y also move with the depth offset: offsetz 2 shifts x by -1 and y by -0.5.
                x -= offsetz / 2;
                y -= offsetz / 4;

                if (i == 5)
                {
                    posIndex = new Vector3(x, y, z);
                }

                // On camera 5 during a tap, every point's z moves by the same amount, which puts
                // point 5 at the z of pickup_red and keeps the hand's shape; if pickup_red is not
                // found, the target z is 0.
                if (GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos() == 5 && gesture.Contains("tap"))
                {
                    var pickup = GameObject.Find("pickup_red");
                    var pickupZ = 0f;
                    if (pickup != null)
                    {
                        pickupZ = pickup.transform.localPosition.z;
                    }

                    float diff = pickupZ - posIndex.z;
                    z += diff;
                }

                handPoints[i].SetActive(true);
                handPoints[i].transform.localPosition = new Vector3(x, y, z);

                centerX += x;
                centerY += y;
                centerZ += z;
            }

            // Mean of the placed points after any tap shift; handPoints needs 22 entries, with
            // index 21 as this marker.
            handCenter = new Vector3(centerX / 21, centerY / 21, centerZ / 21);

            handPoints[21].SetActive(true);
            handPoints[21].transform.localPosition = handCenter;
            if (GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos() == 2)
            {
                anglePS = CalcolaAngoloPS();
            }

        }
        else
        {
            // A hand that is not detected but still active keeps its points where they were last
            // placed.
            if (handIsActive == false)
            {
                for (int i = 0; i < 21; i++)
                {
                    handPoints[i].SetActive(false);
                }

                handPoints[21].SetActive(false);
            }
            
        }

    }

    /// <summary>
    /// atan2 of the wrist-minus-tip vector plus 180 gives 0 to 360 degrees; 180 to 270 becomes 180
    /// and 270 to 360 becomes 0. Example: tip straight above wrist gives vector (0, -1), atan2 -90,
    /// result 90.
    /// </summary>
    float CalcolaAngoloPS()
    {
        Vector3 posWrist = handPoints[0].transform.localPosition;
        Vector3 posMiddleTip = handPoints[12].transform.localPosition;
        Vector3 vectorPS = posWrist - posMiddleTip;
        float angolo = Mathf.Atan2(vectorPS.y, vectorPS.x) * Mathf.Rad2Deg + 180;
        if (angolo >= 270 && angolo <= 360)
        {
            angolo = 0;
        }
        else if (angolo >= 180 && angolo <= 270)
        {
            angolo = 180;
        }
        return angolo;
    }

    public GameObject[] getLandmark()
    {
        return handPoints;
    }

    /// <summary>
    /// Returns the inspector-set displacement, not the computed scaling.
    /// </summary>
    public float getScaleFactor()
    {
        return displacement;
    }

    public float getAnglePS()
    {
        return anglePS;
    }

    public void setHandIsActive(bool handIsActive)
    {
        this.handIsActive = handIsActive;
    }

    public bool getHandDetected()
    {
        return handDetected;
    }

    public void clearAngleFE()
    {
    }

    /// <summary>
    /// Asin of the vertical share of the wrist-to-tip vector gives an elevation from -90 to 90,
    /// turned into a - 90 when the wrist is right of the tip, else 90 - a. Example: tip straight
    /// above gives 90 - 90 = 0.
    /// </summary>
    float CalcolaAngoloFE()
    {
        Vector3 posWrist = handPoints[0].transform.localPosition;
        Vector3 posMiddleTip = handPoints[12].transform.localPosition;
        float distangle = Vector3.Distance(posWrist, posMiddleTip);

        float a = Mathf.Asin((posMiddleTip - posWrist).y / distangle) * Mathf.Rad2Deg;


        if (posWrist.x > posMiddleTip.x)
        {
            a = a - (90);

            return a;
        }
        else
        {
            a = 90 - (a);
            return a;
        }
    }

    public void setIsActiveFE(bool flag)
    {
        this.isActiveFE = flag;
    }

}
