/*
 * Turns the text packet held by udpReceive into positions for 21 hand landmark objects plus a
 * centre object, once per frame in LateUpdate. The packet is a comma list whose first 63 fields
 * are landmark x, y, z triples and whose last fields give frame height, width and a depth value;
 * these set the scale and offsets applied to every point. In step 2 it also derives the angle that
 * getAnglePS serves, and setHandIsActive lets cameraManagerTraining hide the hand while steps
 * change.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;


public class HandTrackingTrain : MonoBehaviour
{
	public UDPReceiveTrain udpReceive;
	/// <summary>
	/// Needs at least 22 entries: 0 to 20 are the landmarks in packet order and 21 is the centre.
	/// </summary>
	public GameObject[] handPoints;

	private Vector3 handCenter;
	private float centerX;
	private float centerY;
	private float centerZ;

	[SerializeField] private GameObject mainCamera;
	[SerializeField] private GameObject hand;
	[SerializeField] private float displacement;

	private float height;
	private float width;
	private float coeff;

	private float scaling;
	private float offset;

	private bool handDetected;
	private bool handIsActive;
	private float thrRefDist;

	private string gesture;
	private string gestureFE;
	private string gesturePS;

	[SerializeField] private float anglePS; // PS angle

	private Vector3 posIndex;
	private float offsetx;
	private float offsety;
	private float offsetz;

	void Start()
    {
		handIsActive = true;
		isActiveFE = false;
		// Matches the value the LateUpdate formula gives for a frame 640 wide.
		scaling = 30;
	}


    void LateUpdate()
	{
		string data = udpReceive.data;

		string[] strArray = null;
		float z = 0;

		// Fewer than two characters counts as no hand.
		if (data.Length >= 2)
		{

			// Drops the first and last character of the packet before splitting on commas.
			data = data.Remove(0, 1);
			data = data.Remove(data.Length - 1, 1);
			strArray = data.Split(',');

			// Every number is parsed with the invariant culture, whatever the system's separator.
			height = float.Parse(strArray[strArray.Length - 5], System.Globalization.CultureInfo.InvariantCulture);
			width = float.Parse(strArray[strArray.Length - 4], System.Globalization.CultureInfo.InvariantCulture);
			thrRefDist = float.Parse(strArray[strArray.Length - 2], System.Globalization.CultureInfo.InvariantCulture);
			z = float.Parse(strArray[strArray.Length - 1], System.Globalization.CultureInfo.InvariantCulture);
			// Example: width 1280 and height 720 give scaling 60, offsetx 1280/120 - 4 ≈ 6.67 and
			// offsety 720/120 - 2 = 4; a z of 0.5 gives offsetz 2.
			scaling = 30 * width/640;
			offsetx = width / (2 * scaling) - 4;
			offsety = height / (2 * scaling) - 2;
			offsetz = z * 8 - 2;
			handDetected = true;
		}
		else
		{
			handDetected = false;
		}
		centerX = 0;
		centerY = 0;
		centerZ = 0;

		// Points are placed only when data arrived and the hand is active; with no data while
		// active they stay where they were last frame.
		if (handDetected && handIsActive)
		{
			gesture = GameObject.Find("Manager").GetComponent<gestureRecognizerTrain>().getGesture();
			// Landmark 5's depth is taken before the loop, so points 0 to 4 use this frame's value.
			posIndex.z = (float)Math.Round(float.Parse(strArray[17], System.Globalization.CultureInfo.InvariantCulture), 2) / scaling + offsetz;
			for (int i = 0; i < 21; i++) //manage landmarks -> do all the stuff needed
			{
				// Landmark i occupies fields 3i to 3i+2, so landmark 20 ends at field 62.
				float x_bar = float.Parse(strArray[i * 3], System.Globalization.CultureInfo.InvariantCulture);
				float y_bar = float.Parse(strArray[i * 3 + 1], System.Globalization.CultureInfo.InvariantCulture);
				float z_bar = float.Parse(strArray[i * 3 + 2], System.Globalization.CultureInfo.InvariantCulture);

				x_bar = (float)Math.Round(x_bar, 2);
				y_bar = (float)Math.Round(y_bar, 2);
				z_bar = (float)Math.Round(z_bar, 2);

				x_bar = (x_bar / scaling);
				y_bar = (y_bar / scaling);
				z_bar = (z_bar / scaling) + offsetz;

				x_bar = x_bar - offsetx;
				y_bar = y_bar - offsety; // è la riga che riposiziona la mano verticalmente

				// Depth also slides the hand left by half and down by a quarter of offsetz; with
				// offsetz 2 that is 1 unit in x and 0.5 in y.
				x_bar = x_bar - offsetz / 2;
				y_bar = y_bar - offsetz / 4;

				if (i == 5)
				{
					posIndex = new Vector3(x_bar, y_bar, z_bar);
				}
                

				// On the map step while tapping, every point is shifted in z so that landmark 5
				// lines up with pickup_red's z depth (0 if that object is absent).
				if(GameObject.Find("Manager").GetComponent<cameraManagerTraining>().getCameraPos() == 5 && gesture.Contains("tap"))
				{
					GameObject pickup = GameObject.Find("pickup_red");

					float pickupZ = 0.0f;

					if (pickup != null)
					{
						pickupZ = pickup.transform.localPosition.z;
					}


					var diff = pickupZ - posIndex.z;

					z_bar = z_bar + diff;
				}

				handPoints[i].SetActive(true);
				handPoints[i].transform.localPosition = new Vector3(x_bar, y_bar, z_bar);



				// for center calculation
				centerX += x_bar;
				centerY += y_bar;
				centerZ += z_bar;

			}

			// calcuate the centerhand
			handCenter = new Vector3(centerX / 21, centerY / 21, centerZ / 21);
			// Index 21 shows the centre, the mean of the 21 points placed above, including any tap
			// z shift.
			handPoints[21].SetActive(true);
			handPoints[21].transform.localPosition = handCenter;

			// anglePS is refreshed only in step 2, so in other steps it keeps its last value.
			if(GameObject.Find("Manager").GetComponent<cameraManagerTraining>().getCameraPos() == 2)
			{
				anglePS = CalcolaAngoloPS();
			}
			

		}
		
		else if(!handIsActive)
		{
			
			for (int i = 0; i < 21; i++)
			{
				handPoints[i].SetActive(false);

			}
			handPoints[21].SetActive(false);
		}



	}

	/// <summary>
	/// Takes the vector from the middle fingertip to the wrist and adds 180 to its Atan2 angle,
	/// giving 0 to 360, then folds 180 to 270 onto 180 and 270 to 360 onto 0. Wrist straight below
	/// gives -90 + 180 = 90; wrist to the right gives 0 + 180 = 180; wrist to the left gives 180 +
	/// 180 = 360, so 0.
	/// </summary>
	private float CalcolaAngoloPS()
	{
		Vector3 wristPosition = handPoints[0].transform.localPosition;
		Vector3 middleFingerPosition = handPoints[12].transform.localPosition;
		Vector3 vectorDifference = wristPosition - middleFingerPosition;
		float angleInRadians = Mathf.Atan2(vectorDifference.y, vectorDifference.x);
		float angleInDegrees = angleInRadians * Mathf.Rad2Deg + 180;

		if (angleInDegrees >= 270f && angleInDegrees <= 360f)
		{
			angleInDegrees = 0;
		}
		else if (angleInDegrees >= 180f && angleInDegrees <= 270f)
		{
			angleInDegrees = 180;
		}

		return angleInDegrees;
	}


	public GameObject[] getLandmark()
	{
		return handPoints;
	}

	/// <summary>
	/// Returns the inspector's displacement value, not the computed scaling.
	/// </summary>
	public float getScaleFactor()
	{
		return displacement;
	}

	public float getAnglePS()
	{
		return anglePS;
	}


	/// <summary>
	/// While false, LateUpdate hides all 22 points every frame and stops placing them.
	/// </summary>
	public void setHandIsActive(bool handIsActive)
	{
		this.handIsActive = handIsActive;
	}
	

	public void clearAngleFE()
	{
	}

	/// <summary>
	/// Gets the middle fingertip's elevation above the wrist from Asin, then returns 90 minus it
	/// when the fingertip is at or right of the wrist and it minus 90 otherwise: straight up gives
	/// 0, straight right 90, straight left -90.
	/// </summary>
	private float CalcolaAngoloFE()
	{
		Vector3 wristPosition = handPoints[0].transform.localPosition;
		Vector3 middleFingerPosition = handPoints[12].transform.localPosition;

		float distance_WMF = Vector3.Distance(wristPosition, middleFingerPosition);

		float angleInDegrees = Mathf.Asin((middleFingerPosition - wristPosition).y / distance_WMF) * Mathf.Rad2Deg;
		if (wristPosition.x > middleFingerPosition.x)
		{
			angleInDegrees -= 90;
			return angleInDegrees;
		}
		angleInDegrees = 90 - angleInDegrees;
		return angleInDegrees;
	}

	private bool isActiveFE = true;
	public void setIsActiveFE(bool flag)
	{
		isActiveFE = flag;
	}

	
}
