/*
 * A spawned cherry that falls below y 18 while not grabbed lowers the spawner's cherry count,
 * records an error, plays the error sound and destroys itself.
 */
using UnityEngine;

public class respawnCherry : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        // Unity names instantiated copies with a Clone suffix, so only spawned cherries are
        // checked.
        if (this.gameObject.name.Contains("Clone") &&
            this.gameObject.transform.position.y < 18.0 &&
            !this.GetComponent<updatePosition>().getFlagGrabb())
        {
            GameObject.Find("Spawner").GetComponent<spawnerObject>().decreaseCherryCount();

            GameObject.Find("Manager").GetComponent<scoreScript>().IncreaseCherryError();
            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("error");

            Destroy(this.gameObject);

            Debug.LogError("ciliegie caduta");
        }
    }
}
