/*
 * Removes spawned eggs that leave their area or are dropped. The area depends on the calibrated
 * hand type read in Start. An ungrabbed egg outside it is destroyed and taken off the spawner's
 * count without an error. An egg marked as grabbed that falls below y 2.1 is also counted as an
 * error and plays a sound.
 */
using UnityEngine;

public class respawnEgg : MonoBehaviour
{
    string jsonCalibrationPath;
    string calibrFilePath;
    string handType;
    [SerializeField] bool hasBeenGrabbed = false;
    
    void Start()
    {
        jsonCalibrationPath = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("jsonCalibrationPath").ToString();
        calibrFilePath = System.IO.Path.Combine(jsonCalibrationPath, "json_calibration.json");

        // A hand type containing "R" selects the right-hand area, and any other value falls to the
        // left-hand one.
        handType = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetCalibrValue("handType").ToString();
                
        // Each egg starts ungrabbed, and setHasBeenGrabbed changes this from outside.
        hasBeenGrabbed = false;
    }

    void Update()
    {

        if (this.gameObject.name.Contains("Clone"))
        {
            if (handType.Contains("R"))       //Right hand
            {                
                var x = this.gameObject.transform.position.x;
                var z = this.gameObject.transform.position.z;
                var y = this.gameObject.transform.position.y;

                // Right-hand area: x from -215 to -196, z from -220 to -200, y at least -10;
                // leaving any bound while not grabbed removes the egg.
                if ((x > -196 || x < -215 || z > -200 || z < -220 || y < -10) && !this.GetComponent<updatePosition>().getFlagGrabb())
                {
                    Destroy(this.gameObject);
                    GameObject.Find("Spawner").GetComponent<spawnerObject>().decreaseEggCount();                    
                    return;
                }
            }
            else                             //Left hand
            {                
                var x = this.gameObject.transform.position.x;
                var z = this.gameObject.transform.position.z;
                var y = this.gameObject.transform.position.y;

                // The left-hand area is narrower in x, -207 to -195, with the same z and y limits.
                if (x > -195 || x < -207 || z > -200 || z < -220 || y < -10)
                {
                    if (!this.GetComponent<updatePosition>().getFlagGrabb())
                    {
                        Destroy(this.gameObject);
                        GameObject.Find("Spawner").GetComponent<spawnerObject>().decreaseEggCount();
                        return;
                    }
                }
            }

            // An egg dropped once released after a grab counts as an error; an out-of-area egg
            // destroyed above skips this check.
            if (hasBeenGrabbed && this.gameObject.transform.position.y < 2.1)
            {
                GameObject.Find("Spawner").GetComponent<spawnerObject>().decreaseEggCount();

                GameObject.Find("Manager").GetComponent<scoreScript>().IncreaseEggError();
                GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("error");
                
                Destroy(this.gameObject);

                Debug.LogError("uovo caduto");
            }
        }
    }

    public void setHasBeenGrabbed(bool value)
    {
        hasBeenGrabbed = value;
    }

}
