/*
 * Keeps one egg available in camera view 1 and one cherry in view 3. Start picks the egg spawn
 * point from the calibrated hand type. Update makes a copy when the matching count is below the
 * number of spawn points and no object with the template's tag is on that point. The respawn
 * scripts lower a count when they destroy a copy, which lets Update spawn again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class spawnerObjectTrain : MonoBehaviour
{
    private int cameraPos;
    private string handType;
    //egg
    public GameObject existingEggObject;
    public GameObject eggChest;

    /// <summary>
    /// Each list holds a single point, so once a count reaches 1 no further copy is made until one
    /// is destroyed.
    /// </summary>
    private List<Vector3> eggPositions = new List<Vector3>();
    private int eggCount = 0;

    //cherry
    public GameObject existingCherryObject;

    private List<Vector3> cherryPositions = new List<Vector3>();
    private int cherryCount = 0;

    /// <summary>
    /// While this is true Update spawns nothing; only spawnObj sets it.
    /// </summary>
    private bool isChecking;

    // Start is called before the first frame update
    void Start()
    {
        handType = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetCalibrValue("handType").ToString();
        //egg
        if (handType.Contains("R"))
        {
            Vector3 eggPosition = new Vector3(-203, 2, -212.4f);
            eggPositions.Add(eggPosition);
        }
        else
        {
            print("mano sinistra");
            Vector3 eggPosition = new Vector3(-203, 2, -221);
            eggChest.transform.position = new Vector3(-203.16f, 2, -210.72f);
            eggPositions.Add(eggPosition);
        }
        //cherry
        Vector3 cherryPosition = new Vector3(20.76f, 34.5f, 22.35f);
        cherryPositions.Add(cherryPosition);

        isChecking = false;
    }

    // Update is called once per frame
    public void Update()
    {
        cameraPos = GameObject.Find("Manager").GetComponent<cameraManagerTraining>().getCameraPos();

        if (cameraPos == 1)
        {
            for (int i = 0; i < eggPositions.Count; i++)
            {
                if (eggCount < eggPositions.Count && eggCount >= 0)
                {
                    if (!IsPositionOccupied(eggPositions[i], existingEggObject.tag) && !isChecking)
                    {
                        // Before a copy appears, isGrabbed is cleared on the 21 objects named
                        // "Point (0)" to "Point (20)", so no hand point is still holding an
                        // earlier copy.
                        for (int j = 0; j < 21; j++)
                        {
                            GameObject.Find("Point (" + j + ")").GetComponent<grabObjectTrain>().isGrabbed = false;
                        }
                        GameObject newObject = Instantiate(existingEggObject, eggPositions[i], Quaternion.identity);
                        newObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        eggCount++;

                    }
                }
            }
        }
        else if (cameraPos == 3)
        {
            for (int i = 0; i < cherryPositions.Count; i++)
            {
                if (cherryCount < cherryPositions.Count)
                {
                    if (!IsPositionOccupied(cherryPositions[i], existingCherryObject.tag) && !isChecking)
                    {
                        for (int j = 0; j < 21; j++)
                        {
                            GameObject.Find("Point (" + j + ")").GetComponent<grabObjectTrain>().isGrabbed = false;
                        }
                        GameObject newObject = Instantiate(existingCherryObject, cherryPositions[i], Quaternion.identity);
                        newObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                        cherryCount++;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Waits timer seconds in one-second steps, keeping isChecking true so that Update spawns
    /// nothing meanwhile. It then creates an egg or a cherry at objPos with the same scale Update
    /// uses and clears isChecking. Neither count changes; for example, a timer of 3 spawns after
    /// about three seconds.
    /// </summary>
    IEnumerator spawnObj(string name, Vector3 objPos, float timer)
    {
        while (timer > 0) //finché timer non arriva a zero
        {
            isChecking = true;
            yield return new WaitForSeconds(1);
            timer--;

        }
        if (timer <= 0)
        {
            if (name == "egg")
            {
                GameObject newObject = Instantiate(existingEggObject, objPos, Quaternion.identity);
                newObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                isChecking = false;

            }
            if (name == "cherry")
            {
                GameObject newObject = Instantiate(existingCherryObject, objPos, Quaternion.identity);
                newObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                isChecking = false;
            }
        }
    }

    /// <summary>
    /// Unity's Vector3 equality allows only a tiny tolerance, so a copy occupies the point only
    /// while it rests exactly there. Once it has moved, only the count keeps Update from spawning
    /// another.
    /// </summary>
    bool IsPositionOccupied(Vector3 position, string objectTag)
    {
        GameObject[] objects = GameObject.FindGameObjectsWithTag(objectTag);

        foreach (GameObject obj in objects)
        {
            if (obj.transform.position == position)
            {
                return true;
            }
        }
        return false;
    }

    public void decreaseEggCount()
    {
        eggCount--;
    }

    public void decreaseCherryCount()
    {
        cherryCount--;
    }
}
