/*
 * Basket trigger that counts each Egg or Cherry once: it plays the "obj" sound through the
 * Manager, clears the grab on handCenter or Point (4), destroys the object, lowers the matching
 * spawner count, then clears isGrabbed on Point (0) through Point (20).
 */
using System.Collections.Generic;
using UnityEngine;

public class basketCounterTrain : MonoBehaviour
{

    /// <summary>
    /// Destroy takes effect at frame end, so this set stops a second trigger from the same object
    /// in that frame counting twice.
    /// </summary>
    private HashSet<GameObject> countedObjects = new HashSet<GameObject>();

    public void OnTriggerEnter(Collider other)
    {

        if (other.gameObject.CompareTag("Egg") && !countedObjects.Contains(other.gameObject))
        {

            countedObjects.Add(other.gameObject);
            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("obj");

            GameObject.Find("handCenter").GetComponent<grabObjectTrain>().setIsGrabbed(false);
            Destroy(other.gameObject);

            GameObject.Find("Spawner").GetComponent<spawnerObjectTrain>().decreaseEggCount();


            //richiama setGrabbed su tutte le dita
            for (int i = 0; i < 21; i++)
            {
                GameObject.Find("Point" + " (" + (i) + ")").GetComponent<grabObjectTrain>().isGrabbed = false;

            }



        }

        if (other.gameObject.CompareTag("Cherry") && !countedObjects.Contains(other.gameObject))
        {
            countedObjects.Add(other.gameObject);
            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("obj");

            GameObject.Find("Point" + " (" + (4) + ")").GetComponent<grabObjectTrain>().setIsGrabbed(false);
            Destroy(other.gameObject);

            GameObject.Find("Spawner").GetComponent<spawnerObjectTrain>().decreaseCherryCount();


            //richiama setGrabbed su tutte le dita
            for (int i = 0; i < 21; i++)
            {
                GameObject.Find("Point" + " (" + (i) + ")").GetComponent<grabObjectTrain>().isGrabbed = false;

            }

            
        }
        
    }

}
