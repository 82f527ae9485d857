/*
 * Destroys a spawned egg copy that is not held once it leaves an allowed box or drops below y -10.
 * It then lowers the spawner's egg count so a new egg is made. The box depends on the calibrated
 * hand type read at Start.
 */
using UnityEngine;

public class respawnEggTrain : MonoBehaviour
{

    private string jsonCalibrationPath;
    private string calibrFilePath;
    private string handType;

    void Start()
    {
        jsonCalibrationPath = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("jsonCalibrationPath").ToString();
        calibrFilePath = System.IO.Path.Combine(jsonCalibrationPath, "json_calibration.json");
        handType = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetCalibrValue("handType").ToString();
    }
    void Update()
    {
        if (gameObject.name.Contains("Clone"))
        {
            // Any handType containing "R" allows x from -203 to -200 and z from -226 to -210. For
            // example, an egg at x -201, z -215 stays, while one at z -209 is above -210 and is
            // removed.
            if (handType.Contains("R"))
            {
                float posX = transform.position.x;
                float posZ = transform.position.z;
                float posY = transform.position.y;

                if ((posX > -200 || posX < -203 || posZ > -210 || posZ < -226 || posY < -10) && !GetComponent<updatePositionTrain>().getFlagGrabb())
                {
                    Destroy(gameObject);
                    GameObject.Find("Spawner").GetComponent<spawnerObjectTrain>().decreaseEggCount();
                }
            }
            else
            {
                float posX = transform.position.x;
                float posZ = transform.position.z;
                float posY = transform.position.y;

                // Any other hand type allows x from -203 to -195 and z from -230 to -200.
                if (posX > -195 || posX < -203 || posZ > -200 || posZ < -230 || posY < -10)
                {
                    if (!GetComponent<updatePositionTrain>().getFlagGrabb())
                    {
                        Destroy(gameObject);
                        GameObject.Find("Spawner").GetComponent<spawnerObjectTrain>().decreaseEggCount();
                    }
                }
            }
        }
    }
}
