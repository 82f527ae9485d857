/*
 * Turns hand-tracking frames, received as comma-separated text, into positions of the hand point
 * objects. During calibration it also collects per-frame measurements and reduces them to
 * thresholds. Each LateUpdate reads udpReceive.data, checks that its first 63 fields are numbers,
 * places handPoints 0 to 20 from those coordinates and puts handPoints[21] at their mean. While
 * the cameraManagerCalibration on the Manager object reports step 1, 2 or 3 and getIsCalibrated is
 * true, each frame adds the point 0 to point 12 distance, a rotation angle or the point 4 to point
 * 8 distance to a list. The camera manager then calls the CalculateThr methods, which dump the raw
 * list to JSON and then trim and average it. Once shouldSaveThreshold is set, SaveThreshold widens
 * the results, writes json_calibration.json and runs a Python script.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.IO;
using System;
using Unity.VisualScripting; //necessario
using System.Diagnostics;
using System.Globalization;
using Newtonsoft.Json;
using IOPath = System.IO.Path;
using Debug = UnityEngine.Debug;

/// <summary>
/// Calibration result. SaveThreshold fills every field from the computed thresholds and the hand
/// type seen during step 1.
/// </summary>
[Serializable]
public class Threshold
{
    public string handType;
    public float refDistance;
    public float open;
    public float tap;
    public float PSDx;
    public float PSSx;
}

/// <summary>
/// Wrapper that serializes a float list as an object with a data array; saveJsonDistance points it
/// at one of the sample lists.
/// </summary>
[Serializable]
public class dataStruct
{
    public List<float> data;
}

public class handCalibration : MonoBehaviour
{

    public UDPReceiveCalibration udpReceive;
    /// <summary>
    /// Needs at least 22 entries: 0 to 20 follow the 21 landmarks, and 21 is placed at their
    /// centroid.
    /// </summary>
    public GameObject[] handPoints;
    private Vector3 handCenter;
    private float centerX;
    private float centerY;
    private float centerZ;

    [SerializeField]
    GameObject mainCamera;
    [SerializeField]
    GameObject hand;

    [SerializeField]
    private float displacement;
    float height;
    float width;
    float coeff;

    /// <summary>
    /// Divisor from input units to local units. It is 30 at a frame width of 640, grows in
    /// proportion to width and is kept from the last valid frame.
    /// </summary>
    float scaling;
    float offset;
    bool handDetected;
    /// <summary>
    /// Cleared through setHandIsActive(false) to hide all hand points; while it is false, no
    /// landmarks are placed or sampled.
    /// </summary>
    private bool handIsActive;

    private string gesture;
    private string gestureFE;
    private string gesturePS;

    /// <summary>
    /// Last rotation angle from CalcolaAngoloPS, in the range 0 to 180. It is updated only during
    /// step 2 sampling and is exposed by getAnglePS.
    /// </summary>
    [SerializeField] float anglePS;


    string configFilePath;
    string jsonFilePath;

    string jsonFilePathCalibration; // metto è cosi se no mi cancella tutto

    [SerializeField]
    private string listJsonPath; // camp list json

    dataStruct listJson;

    List<float> dataList;

    Threshold thr;

    List<float> refDist;
    List<float> openList;
    List<float> tapList;
    List<float> PSList;

    string handType;
    string handTypeJson;

    /// <summary>
    /// Results of the CalculateThr methods; SaveThreshold widens them before writing.
    /// </summary>
    float thrOpen;
    float thrTap;
    float thrPSDx;
    float thrPSSx;
    float thrRefDist;

    int num;

    float scaleFactor;

    /// <summary>
    /// Set by cameraManagerCalibration at the end of calibration; while it is true, SaveThreshold
    /// runs on every LateUpdate.
    /// </summary>
    public bool shouldSaveThreshold;

    float offsetx;
    float offsety;
    float offsetz;

    void Start()
    {
        isActiveFE=false;

        handIsActive = true;
        //richiedere ricalibrazione non è ideale
        GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().editParamConfig("calibr", "true");
        // isActiveCalibration is reset to false on entry, and cameraManagerCalibration sets it to
        // true only when calibration completes.
        GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().editParamConfig("isActiveCalibration", "false");

        // il salvataggio  viene fatto alla presenza del pulsante

        jsonFilePath = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("jsonCalibrationPath").ToString();

        // The sample lists must exist before any CalculateThr call. Thresholds start at zero, so a
        // step whose calculation fails leaves its threshold at 0.
        listJson = new dataStruct();
        dataList = new List<float>();
        thr = new Threshold();
        refDist = new List<float>();
        openList = new List<float>();
        tapList = new List<float>();
        PSList = new List<float>();
        shouldSaveThreshold = false;
        thrOpen = 0f;
        thrTap = 0f;
        thrPSDx = 0f;
        thrPSSx = 0f;
        thrRefDist = 0f;
        scaleFactor = 0f;
        scaling = 30f;
    }


    void LateUpdate()
    {

        // The step index and isCalibrated are fetched from the Manager object on every frame; the
        // sampling below needs both.
        int caso = GameObject.Find("Manager").GetComponent<cameraManagerCalibration>().getCameraPos();

        string data = udpReceive.data;

        string[] strData = null;

        float depth = 0f;
        handDetected = false;
        // The text needs at least two characters. Its first and last characters are dropped and
        // the rest is split on commas. Fields 0 to 62 are read as x, y, z for 21 landmarks, and
        // the last five as height, width, hand type, reference distance and depth.
        if (data != null && data.Length >= 2)
        {
            data = data.Remove(0, 1);
            data = data.Remove(data.Length - 1, 1);
            strData = data.Split(',');

            // The four numeric tail fields must parse as well. Otherwise handDetected stays false,
            // and the previous frame's height, width, scaling and offsets are kept.
            if (HasValidLandmarks(strData)
                && float.TryParse(strData[strData.Length - 5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedHeight)
                && float.TryParse(strData[strData.Length - 4], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedWidth)
                && float.TryParse(strData[strData.Length - 2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedRefDist)
                && float.TryParse(strData[strData.Length - 1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out depth))
            {
                height = parsedHeight;
                width = parsedWidth;
                handType = strData[strData.Length - 3];
                thrRefDist = parsedRefDist;

          

                handDetected = true;

                // Example at width 640 and height 480: scaling is 30, offsetx is 640/60 - 4 ≈ 6.67
                // and offsety is 480/60 - 2 = 6. Because scaling grows with width, offsetx is the
                // same for every nonzero width.
                scaling = 30 * width / 640;//calcolo in base alla larghezza dello schermo
                offsetx = width / (2*scaling) - 4;//4
                offsety = height / (2 * scaling) - 2;//2

                // Depth moves z forward by 8 times its value; below, the same shift also lowers x
                // by half and y by a quarter of it.
                offsetz = depth * 8; //8
            }
          
        }

        centerX = 0;
        centerY = 0;
        centerZ = 0;
        bool calibrato = GameObject.Find("Manager").GetComponent<cameraManagerCalibration>().getIsCalibrated();

        if (handDetected && handIsActive)
        {

                for (int i = 0; i < 21; i++)
                {


                    // float.Parse cannot throw here, because HasValidLandmarks has already parsed
                    // these same 63 fields.
                    float x = float.Parse(strData[i * 3], CultureInfo.InvariantCulture);
                  
                    float y = float.Parse(strData[i * 3 + 1], CultureInfo.InvariantCulture);
                    float z = float.Parse(strData[i * 3 + 2], CultureInfo.InvariantCulture);
               

                    // Each coordinate is rounded to two decimals, divided by scaling and then
                    // offset. For example, x = 320 at width 640 gives 320/30 - 6.67 = 4.0 before
                    // the depth shift.
                    x = (float)Math.Round(x, 2);
                    y = (float)Math.Round(y, 2);
                    z = (float)Math.Round(z, 2);

                    x /= scaling;
                    y /= scaling;
                    z /= scaling;

                    x -= offsetx;
                    y -= offsety;
                    z = z + offsetz;

                    x = x - offsetz / 2; //2
                    y = y - offsetz / 4; //4

                    handPoints[i].SetActive(true);

                    handPoints[i].transform.localPosition = new Vector3(x, y, z);

                    centerX = centerX + x;
                    centerY = centerY + y;
                    centerZ = centerZ + z;

                }

                // Samples are added only during the countdown of the matching step: step 1 records
                // the point 0 to point 12 distance, step 2 the rotation angle and step 3 the point
                // 4 to point 8 distance. The hand type is taken from step 1 frames only.
                if (caso == 1 & calibrato)
                {
                    float  d = Vector3.Distance(handPoints[0].transform.localPosition, handPoints[12].transform.localPosition);
                    openList.Add(d);
                    handTypeJson = handType;
                }
                else if (caso == 2 & calibrato)
                {           

                    anglePS = CalcolaAngoloPS();

                    PSList.Add(anglePS);

                }
                else if (caso == 3 & calibrato)
                {
                    float d = Vector3.Distance(handPoints[4].transform.localPosition, handPoints[8].transform.localPosition);
                    tapList.Add(d);
                }
                handPoints[21].SetActive(true);
                // The sums built in the loop above cover all 21 landmarks, so dividing by 21 gives
                // their centroid.
                handCenter = new Vector3(centerX / 21, centerY / 21, centerZ / 21);
                handPoints[21].transform.localPosition = handCenter;
        }
        else
        {
            // A hand that is not detected leaves the points where they last were; only a
            // deactivated hand hides them.
            if(!handIsActive)
            {
                for (int i = 0; i < 21; i++)
                {
                    handPoints[i].SetActive(false);
                }
                handPoints[21].SetActive(false);
            }         
        }


        if(shouldSaveThreshold)
        {
            SaveThreshold();
        }
       
    }
    /// <summary>
    /// Calcolo soglia dell apertura della mano
    /// </summary>
    /// <returns></returns>
    public bool CalculateThrOpen()
    {
        // The raw samples are written in capture order before sorting, and openList is cleared on
        // both outcomes. Example: 200 samples give num = 140 and num70 = 60, so sorted entries 30
        // to 89 are summed and divided by 60.
        saveJsonDistance("open");
        openList.Sort();
        float sumf = 0;
        int rangeDelete = 30;
        num = openList.Count - 2 * rangeDelete;
        int num70 = (int)(openList.Count * 0.3f);
        // Only more than the 60 trimmed samples are averaged.
        for (int i = rangeDelete; i < rangeDelete + num70 && num > 0; i++)
        {
            sumf = sumf + openList[i];
        
        }


        // 60 samples or fewer give no threshold.
        if (Mathf.Min(openList.Count, num) > 0) //DIVISIONE PER ZERO
        {
            thrOpen = sumf / num70;
            Debug.Log("thrOpen: " + thrOpen);
            openList.Clear();
            return true;
        }
        else
        {
            Debug.Log("Valore thrOpen non valido");
            openList.Clear();
            return false;
        }
    }
    /// <summary>
    /// Calcolo soglia della supinazione e pronazione
    /// </summary>
    /// <returns></returns>
    public bool CalculateThrPS()
    {
        float sumfSx = 0;
        float sumfDx = 0;
        int rangeDelete = 30;
        num = PSList.Count - 2 * rangeDelete;  //dato globale inizio e fine 
        // num is computed before trimming, and the JSON dump holds every sample in capture order.
        saveJsonDistance("PS");

        // The first and last 30 frames in capture order are dropped before sorting, when there
        // are more than 60.
        if (num > 0)
        {
            PSList.RemoveRange(0, rangeDelete);
            PSList.RemoveRange(PSList.Count - rangeDelete, rangeDelete);
        }
        PSList.Sort();


        // Example: 160 samples are trimmed to 100 and num25 is 25. The left value is the mean of
        // the 25 smallest angles, and the right value the mean of the 25 largest.
        int num25 = (int)(PSList.Count * 0.25f);
        Debug.Log($"frame presi per calcolo thr PS: {num25}");

        for (int i = 0; i < num25; i++)
        {
            sumfSx = sumfSx + PSList[i]; // i è frame buoni
        }

        for (int i = PSList.Count - 1; i >= PSList.Count - num25; i--)
        {
            sumfDx = sumfDx + PSList[i];   // i è frame buoni
        }
        // With num25 at 0 these divisions give non-finite values, but the check below then leaves
        // both thresholds unchanged.
        sumfSx = sumfSx / num25;
        sumfDx = sumfDx / num25;

        // Valid only with more than 60 samples and a quarter of at least one; when this fails the
        // list is not cleared, so later samples add to the old ones.
        if (Mathf.Min(num, num25) > 0)
        {
            thrPSDx = sumfDx;
            thrPSSx = sumfSx;
            Debug.Log("thrPS DX: " + thrPSDx + "thrPS SX: " + thrPSSx);
            PSList.Clear();
            return true;
        }
        else
        {
            Debug.Log("Valore thrPS non valido");
            return false;
        }

    }
    /// <summary>
    /// Calcolo soglia del tapping
    /// </summary>
    /// <returns></returns>
    public bool CalculateThrTapping()
    {
        saveJsonDistance("tap");
        tapList.Sort();
        float sumf = 0;
        int rangeDelete = 30;
        num = tapList.Count - 2*rangeDelete;
        // Example: 200 samples averages sorted entries 30..129; only more than the 60 trimmed
        // samples are averaged.
        int num50 = (int)(tapList.Count * 0.5f);
        for (int i = rangeDelete; i < rangeDelete + num50 && num > 0; i++)
        {
            sumf = sumf + tapList[i];

        }


        // Unlike the opening threshold, a failed check leaves tapList uncleared, so the next call
        // also counts these samples.
        if (Mathf.Min(tapList.Count, num) > 0) //DIVISIONE PER ZERO
        {
            thrTap = sumf / num50;
            Debug.Log("thrTap: " + thrTap);
            tapList.Clear();
            return true;
        }
        else
        {
            Debug.Log("Valore thrTap non valido");
            return false;
        }
    }
    /// <summary>
    /// Averages every sample except the first and last 30 in capture order, without sorting. For
    /// example, 100 samples sum entries 30 to 69 and divide by 40.
    /// </summary>
    public bool CalculateThrTapping_all()
    {
        float sumf = 0;
        int rangeDelete = 30;

        saveJsonDistance("tap");

        num = tapList.Count -2*rangeDelete;
        for (int i = rangeDelete; i < tapList.Count - rangeDelete; i++)
        {
            sumf = sumf + tapList[i];

        }

        if (Mathf.Min(tapList.Count, num) > 0) //DIVISIONE PER ZERO
        {
            thrTap = sumf / (Mathf.Min(tapList.Count, num));
            Debug.Log("thrTap: " + thrTap);
            tapList.Clear();
            return true;
        }
        else
        {
            Debug.Log("Valore thrTap non valido");
            return false;
        }
    }



    void SaveThreshold()
    {
        // Widens the thresholds by scale. Open and tap grow by 25%, so 2.0 becomes 2.5. The
        // rotation limits move a quarter of the way toward 90 degrees: a right value of 150
        // becomes 135, and a left value of 30 becomes 45.
        float scale = 0.25f;

        if (shouldSaveThreshold)
        {

            // refDistance is the value from the latest parsed frame, not an average.
            thr.refDistance = thrRefDist;
            thr.open = thrOpen + ((thrOpen * (scale)));
            thr.tap = thrTap + (thrTap * (scale));
            thr.PSDx = thrPSDx - ((thrPSDx - 90) * scale);
            thr.PSSx = thrPSSx + (((90 - thrPSSx) * (scale)));
            thr.handType = handTypeJson;

            // This JsonUtility string only feeds the log; the file gets the indented Newtonsoft
            // output.
            string json = JsonUtility.ToJson(thr);
            Debug.Log("Contenuto JSON prima del salvataggio di Hand Calibration: " + json);

            // Salva il file JSON
            try
            {
                string jsonString = JsonConvert.SerializeObject(thr, Formatting.Indented);

                // Stampa del percorso su Debug.Log
                Debug.Log(" PATH JSON CALIBR: " + jsonFilePath);

                // Overwrites json_calibration.json in the folder read from the config key
                // jsonCalibrationPath in Start.
                File.WriteAllText(IOPath.Combine(jsonFilePath, "json_calibration.json"), jsonString);
                Debug.Log("Salvataggio dei dati JSON, in handCalibration ");

                // The script is looked for in Application.dataPath and started through the python
                // command. The calls below block the frame until the script exits.
                string scriptPath = IOPath.Combine(Application.dataPath, "plotSoglieJson.py");
                string arguments = ""; // "-p1" --> graph without block

                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "python",
                    // Argomenti della riga di comando separati da spazio
                    Arguments = $"\"{scriptPath}\" {arguments}",
                    // Reindirizzamento dell'output standard del processo
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using (Process process = new Process())
                {
                    process.StartInfo = startInfo;

                    // Avvio del processo
                    process.Start();

                    // Lettura dell'output standard; the errors are read alongside, so neither pipe
                    // fills while the other is read.
                    var errorRead = process.StandardError.ReadToEndAsync();
                    string output = process.StandardOutput.ReadToEnd();
                    string error = errorRead.Result;

                    // Attesa che il processo finisca
                    process.WaitForExit();

                    // Verifica del codice di uscita del processo
                    if (process.ExitCode == 0)
                    {
                        Debug.Log($"Script Python eseguito con successo. Output: {output}");

                    }
                    else
                    {
                        Debug.LogError($"Errore durante l'esecuzione dello script Python. Errore: {error}");
                    }
                }
            }
            catch (Exception e)
            {

                // Any failure writing the file or running Python is only logged, and the next
                // LateUpdate tries again while shouldSaveThreshold stays set.
                Debug.Log("Errore durante il salvataggio dei dati JSON: " + e.Message);
            }
        }
    }


    /// <summary>
    ///  Salva dati come json, utilizzato per plot JR
    /// </summary>
    /// <param name="taskName">serve per il nome del file json</param>
    public void saveJsonDistance(string taskName)
    {
        UnityEngine.Debug.Log("save Name json dataStruct: " + taskName);
        string jsonCalibrationPath = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("jsonCalibrationPath").ToString();


        // The file name follows taskName, and listJson.data is set to the live list itself, so the
        // dump shows the list as it is at this call.
        if (taskName == "open")
        {

            listJsonPath = IOPath.Combine(jsonCalibrationPath, "jsonOpen.json");
            listJson.data = openList;
        }
        else if (taskName == "tap")
        {

            listJsonPath = IOPath.Combine(jsonCalibrationPath, "jsonTap.json");
            listJson.data = tapList;
        }
        else if (taskName == "PS")
        {

            listJsonPath = IOPath.Combine(jsonCalibrationPath, "jsonPS.json");
            listJson.data = PSList;

        }
        else if (taskName == "FE")
        {
            //NON DOVREBBE ACCADERE
        }
        else
        {
            UnityEngine.Debug.Log("ELSE ERRORE, name json dataStruct: " + taskName);

        }
        try
        {
            string jsonString = JsonConvert.SerializeObject(listJson, Formatting.Indented);

            File.WriteAllText(listJsonPath, jsonString);
            Debug.Log("Salvataggio dei dati JSON, in handCalibration ");


            // A fresh dataStruct drops the reference to the sample list, which the caller goes on
            // to sort, trim or clear.
            listJson = new dataStruct();

        }
        catch (System.Exception e)
        {
            Debug.Log("Errore durante il salvataggio dei dati JSON: " + e.Message);
        }
    }

    private static bool HasValidLandmarks(string[] fields)
    {
        // The frame is rejected if there are fewer than 63 fields or if any of the first 63 does
        // not parse as an invariant-culture float.
        if (fields == null || fields.Length < 63)
            return false;
        for (int i = 0; i < 63; i++)
        {
            if (!float.TryParse(fields[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Angle of the vector from point 12 to point 0, shifted by 180 degrees and folded into 0 to
    /// 180. With point 12 straight above point 0, diff is (0, -d) and Atan2 gives -90, plus 180 =
    /// 90. A diff along +x gives 180, and one along -x gives 360, folded to 0. Results from 180 to
    /// 270 become 180, and those above 270 become 0.
    /// </summary>
    float CalcolaAngoloPS()
    {
        Vector3 point1 = handPoints[0].transform.localPosition;
        Vector3 point2 = handPoints[12].transform.localPosition;

        // Calcola la differenza tra il secondo e il primo punto / ps
        Vector3 diff = point1 - point2;

        // Calcola l'angolo in gradi utilizzando la funzione Atan2 per gestire tutti i quadranti
        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 180f;

        if (angle >= 270 && angle <= 360)
        {
            angle = 0;
        }
        else if (angle >= 180 && angle <= 270)
        {
            angle = 180;
        }

        return angle;

    }

    public float getAnglePS()
    {
        return anglePS;
    }

    //getter che mi serve per plotJR------
    public GameObject[] getLandmark()
    {
        return handPoints;
    }

    /// <summary>
    ///  Prendo il valore scale factor di frutta:UI
    /// </summary>
    /// <returns></returns>
    public float getScaleFactor()
    {
        // scaleFactor is only set to 0 in Start, so this returns 0.
        return scaleFactor;
    }

    public void setHandIsActive(bool handIsActive)
    {
        this.handIsActive = handIsActive;
    }


    public void clearAngleFE()
    {
    }

    /// <summary>
    /// Initialised to true here, but Start sets it to false; afterwards only setIsActiveFE changes
    /// it.
    /// </summary>
    private bool isActiveFE = true;

    /// <summary>
    /// Signed angle from vertical of the line from point 0 to point 12. Asin of the rise over the
    /// length gives the elevation. With point 12 straight above, that is 90, which becomes 0. Level
    /// to the right gives 90, level to the left gives -90, and up-left at 45 degrees gives -45.
    /// Equal points make h zero and the result NaN.
    /// </summary>
    private float CalcolaAngoloFE()
    {
        Vector3 point1 = handPoints[0].transform.localPosition;
        Vector3 point2 = handPoints[12].transform.localPosition; // 12 punta


        // Calcola la differenza tra il secondo e il primo punto
        float h = Vector3.Distance(point1, point2);
        float angle = (Mathf.Asin((point2 - point1).y / h)) * Mathf.Rad2Deg;

        if (point1.x > point2.x)
        {
            angle = angle - 90;
            return angle;
        }
        else
        {
            angle = 90 - angle;
            return angle;
        }
    }

    public void setIsActiveFE(bool flag)
    {
        this.isActiveFE = flag;
    }
}
