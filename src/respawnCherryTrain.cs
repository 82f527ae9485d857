/*
 * Destroys a spawned cherry copy once it falls below height 18 while not held, and lowers the
 * spawner's cherry count so another can spawn.
 */
using UnityEngine;

public class respawnCherryTrain : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (gameObject.name.Contains("Clone") && gameObject.transform.position.y < 18 && !GetComponent<updatePositionTrain>().getFlagGrabb())
        {
            Destroy(gameObject);
            GameObject.Find("Spawner").GetComponent<spawnerObjectTrain>().decreaseCherryCount();

        }
    }
}
