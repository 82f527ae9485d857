/*
 * Keeps fixed spawn points stocked with eggs (camera position 1) and cherries (camera position 3).
 * Each frame it starts a delayed spawn for a free point while the per-type count is below the
 * number of points. Egg points depend on the calibrated hand type. The shared isChecking flag is
 * set before the first yield of spawnObj, so at most one spawn is pending at a time. The counts
 * are lowered through the decrease methods and zeroed by resetObjects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class spawnerObject : MonoBehaviour
{
    private int cameraPos;
    string handType;
    /// <summary>
    /// Eggs spawned and not yet reported gone. It caps spawns at eggPositions.Count.
    /// </summary>
    private int eggCount;

    List<Vector3> eggPositions = new List<Vector3>();
    List<Vector3> cherryPositions = new List<Vector3> ();

    public GameObject existingEggObject;

    private int cherryCount;
    public GameObject existingCherryObject;

    private Vector3 egg1;
    private Vector3 egg2;
    private Vector3 egg3;

    GameObject eggChest;

    bool isChecking;

    // Start is called before the first frame update
    void Start()
    {
        eggChest = GameObject.Find("eggChest");

        handType = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetCalibrValue("handType").ToString();
        // Any hand type containing "R" uses the first pair of points. Every other value uses the
        // second pair and also moves the egg chest.
        if (handType.Contains("R"))
        {
            egg1 = new Vector3(-201.63f, 2f, -208f);
            egg2 = new Vector3(-199f, 2f, -211f);

        }
        else
        {
            egg1 = new Vector3(-199.5f, 2f, -216.72f);
            egg2 = new Vector3(-202.77f, 1.66f, -214.08f);
            eggChest.transform.position = new Vector3(-201.88f, 1.24f, -207f);
        }
        //Posizione centro basket
        eggPositions.Add(egg1);
        eggPositions.Add(egg2);

        //Posizione centro secchiello
        Vector3 cherry1 = new Vector3(19.2f, 32.9f, 21.69f);
        Vector3 cherry2 = new Vector3(20.76f, 36f, 22.35f);
        Vector3 cherry3 = new Vector3(22.46f, 32.72f, 23.62f);

        cherryPositions.Add(cherry1);
        cherryPositions.Add(cherry2);
        cherryPositions.Add(cherry3);


        isChecking = false;


    }

    // Update is called once per frame
    public void Update()
    {
        cameraPos = GameObject.Find  ("Manager").GetComponent<cameraManager>().getCameraPos();
        if (cameraPos == 1)
        {
            for (int i = 0; i < eggPositions.Count; i++)
            {
                // Starting the coroutine sets isChecking at once, so later points in this same
                // loop are skipped until the spawn finishes.
                if (eggCount < eggPositions.Count && !IsPositionOccupied(eggPositions[i], existingEggObject.tag) && !isChecking)
                {
                    eggCount++;
                    StartCoroutine(spawnObj("egg", eggPositions[i], 1.0f));
                }
            }
        }
        else if (cameraPos == 3)
        {
            for (int i = 0; i < cherryPositions.Count; i++)
            {
                if (cherryCount < cherryPositions.Count && !IsPositionOccupied(cherryPositions[i], existingCherryObject.tag) && !isChecking)
                {
                    cherryCount++;
                    StartCoroutine(spawnObj("cherry", cherryPositions[i], 1.0f));
                }
            }
        }
    }

    /// <summary>
    /// Waits one second per whole unit of timer, rounding up: 1.0 waits once, and 1.5 would wait
    /// twice. Then it instantiates the template at the point with a type-specific scale and clears
    /// isChecking.
    /// </summary>
    IEnumerator spawnObj(string name, Vector3 objPos, float timer)
    {

        while (timer > 0)
        {
            isChecking = true;
            yield return new WaitForSeconds(1.0f);
            timer--;
        }

        if (timer <= 0)
        {
            if (name == "egg")
            {
                GameObject newObj = Instantiate(existingEggObject, objPos, Quaternion.identity);
                newObj.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                isChecking = false;

            }
            if (name == "cherry")
            {
                GameObject newObj = Instantiate (existingCherryObject, objPos, Quaternion.identity);
                newObj.transform.localScale = new Vector3(6f, 6f, 6f);
                isChecking = false;
            }
        }
    }

    /// <summary>
    /// Uses Unity's Vector3 equality, which tolerates only tiny differences. An object that has
    /// moved even slightly away no longer occupies its point, so the point can be refilled.
    /// </summary>
    bool IsPositionOccupied(Vector3 position, string objectTag)
    {
        GameObject[] objectsWithTag = GameObject.FindGameObjectsWithTag(objectTag);
        foreach (GameObject obj in objectsWithTag)
        {
            if (obj.transform.position == position)
            {
                return true;
            }
        }
        return false;
    }

    public void resetObjects()
    {
        // Objects named eggDefault and cherryDefault survive. The spawner instantiates from its
        // existingEggObject and existingCherryObject fields, which may refer to these scene
        // objects.
        string[] tags = { "Egg", "Cherry" };
        
        foreach (var tag in tags)
        {
            GameObject[] objectsToDestroy = GameObject.FindGameObjectsWithTag(tag);
            foreach (var obj in objectsToDestroy)
            {
                if (obj.name != "eggDefault" && obj.name != "cherryDefault")
                {
                    Destroy(obj);
                }
            }
        }
        // Without this reset, the caps would block spawning in the next order.
        eggCount = 0;
        cherryCount = 0;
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
