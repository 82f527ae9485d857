/*
 * Collects the results of each order and saves them as a JSON report. Every frame it asks the
 * Manager object for the camera position and the order count, and while a task's camera is active
 * it copies that task's basket count and elapsed time. When the camera is back at position 0 and
 * actOrder equals the order count minus one, it scores the order, fills the summary table, appends
 * a ScoreEntry to scoreData, advances actOrder and clears the counters and spawned objects.
 * SaveScoreESC records the order still in progress and writes the report. It also sets a flag so
 * that OnApplicationQuit does not write a second file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using TMPro;
using System;
using Newtonsoft.Json;


public class scoreScript : MonoBehaviour
{
    /// <summary>
    /// Holds one ScoreEntry per recorded order. Nothing reaches disk until SaveScoreData serializes
    /// the whole object.
    /// </summary>
    private ScoreData scoreData = new ScoreData();

    /// <summary>
    /// One-based number of the order being played. The end-of-order test compares it with
    /// countOrder - 1, so with a count of 3, order 2 is recorded.
    /// </summary>
    private int actOrder;
    private int countOrder;
    private int egg;
    private int milk;
    private int cherry;
    /// <summary>
    /// Set from outside through setOutOfRoadCount, and zeroed after each recorded order.
    /// </summary>
    private int outOfRoadCount;
    private bool isDelivered;
    /// <summary>
    /// Becomes true once SaveScoreESC has written the report, which stops OnApplicationQuit from
    /// writing another file.
    /// </summary>
    private bool ESCcoroutine;

    private int eggMax;
    private int milkMax;
    private int cherryMax;
    /// <summary>
    /// Drop counters raised by IncreaseEggError and IncreaseCherryError. Each drop costs one point
    /// in CalculateScore.
    /// </summary>
    private int eggError;
    private int cherryError;

    //tempo impiegato per task
    private float taskTimeEgg;
    private float taskTimeMilk;
    private float taskTimeCherry;
    /// <summary>
    /// Only read at the end of an order, because delivery is the last stage before the camera
    /// returns to position 0.
    /// </summary>
    private float taskTimeMap;

    /// <summary>
    /// Fetched only at the end of an order. SaveScoreESC reuses whatever values were last fetched,
    /// which stay null if no order has ended yet.
    /// </summary>
    private string timestampEgg;
    private string timestampMilk;
    private string timestampCherry;
    private string timestampMap;
    private string timestampEnd;
    private GameObject scoreBoard;
    private GameObject scoreObj;
    private GameObject scoreMax;
    /// <summary>
    /// numObj and maxNum carry the chosen values from the selection step of UpdateScoreBoard to its
    /// text-writing step.
    /// </summary>
    private int numObj;
    private int maxNum;
    bool isDel;

    private int score;

    // Start is called before the first frame update
    void Start()
    {
        // Numbering starts at 1, so the first saved entry has numeroOrdine 1.
        actOrder = 1;
        ESCcoroutine = false;
        egg = 0;
        milk = 0;
        cherry= 0;
        eggError = 0;
        cherryError = 0;
        outOfRoadCount = 0;
        isDelivered = false;
    }

    // Update is called once per frame
    void Update()
    {
        // The order count and camera position decide which task's values are captured in this
        // frame.
        countOrder = GameObject.Find("Manager").GetComponent<cameraManager>().getCountOrders();
        int cameraPos = GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos();
        
        //prendo score e valori del task
        if (cameraPos == 2)
        {
            // This value is overwritten every frame while the camera stays at 2, so the count kept
            // is the one from the last frame before leaving.
            egg = GameObject.Find("eggChest").GetComponent<basketCounter>().getEggCounter();
            taskTimeEgg = GameObject.Find("Manager").GetComponent<cameraManager>().getCurrentTaskTime();
        }
        else if (cameraPos == 3)
        {
            milk = GameObject.Find("table").GetComponent<basketCounter>().getMilkCounter();
            taskTimeMilk = GameObject.Find("Manager").GetComponent<cameraManager>().getCurrentTaskTime();
        }
        else if (cameraPos == 4)
        {
            cherry = GameObject.Find("cherryChest").GetComponent<basketCounter>().getCherryCounter();
            taskTimeCherry = GameObject.Find("Manager").GetComponent<cameraManager>().getCurrentTaskTime();
        }
        else if (cameraPos == 5)
        {
            // Indices 0, 1 and 2 mean egg, milk and cherry here and in SaveScoreESC.
            eggMax = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(0);
            milkMax = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(1);
            cherryMax = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(2);

            

        }

        //fine ordine
        if (cameraPos == 0 && actOrder == (countOrder - 1))
        {
            // Reaching this point requires camera 0 and actOrder == countOrder - 1. Because
            // actOrder is incremented below, the test stays false on later frames until the
            // manager's count rises, so each order is stored once.
            timestampEgg = GameObject.Find("Manager").GetComponent<cameraManager>().getTimestampEgg();
            timestampMilk = GameObject.Find("Manager").GetComponent<cameraManager>().getTimestampMilk();
            timestampCherry = GameObject.Find("Manager").GetComponent<cameraManager>().getTimestampCherry();
            timestampMap = GameObject.Find("Manager").GetComponent<cameraManager>().getTimestampMap();
            timestampEnd = GameObject.Find("Manager").GetComponent<cameraManager>().getTimestampEnd();
            taskTimeMap = GameObject.Find("Manager").GetComponent<cameraManager>().getCurrentTaskTime();

            // The delivery flag must be read before CalculateScore, because it chooses between the
            // bonus rule and the penalty-only rule.
            isDelivered = GameObject.Find("Map").GetComponent<mapDrawing>().getIsDelivered();
            
            // CalculateScore sets score, which the entry below reads. The table calls show the
            // same values that are stored.
            CalculateScore();
            UpdateScoreBoard("orderNum");
            UpdateScoreBoard("egg");
            UpdateScoreBoard("milk");
            UpdateScoreBoard("cherry");
            UpdateScoreBoard("map");

            // taskCompletato is "si" when the count reaches the requirement, for example 5 eggs
            // with 4 required. Times are stored as strings from float.ToString, which uses the
            // current culture.
            ScoreEntry orderScore = new ScoreEntry
            {
                numeroOrdine = actOrder,
                punteggioOttenuto = score,

                egg = new EggData
                {
                    taskCompletato = (egg >= eggMax) ? "si" : "no",
                    UovaPrese = egg,
                    UovaRichieste = eggMax,
                    UovaCadute = eggError,
                    tempoImpiegatoTask = taskTimeEgg.ToString(),
                    timestampEgg_start = timestampEgg
                },

                milk = new MilkData
                {
                    taskCompletato = (milk >= milkMax) ? "si" : "no",
                    BottiglieRiempite = milk,
                    BottiglieRichieste = milkMax,
                    tempoImpiegatoTask = taskTimeMilk.ToString(),
                    timestampMilk_start = timestampMilk
                },

                cherry = new CherryData
                {
                    taskCompletato = (cherry >= cherryMax) ? "si" : "no",
                    CiliegiePrese = cherry,
                    CiliegieRichieste = cherryMax,
                    CiliegieCadute = cherryError ,
                    tempoImpiegatoTask = taskTimeCherry.ToString(),
                    timestampCherry_start = timestampCherry
                },

                mappaConsegnaOrdine = new DeliveryMapData
                {
                    ordineConsegnato = isDelivered,
                    usciteDiStrada = outOfRoadCount,
                    tempoImpiegatoTask = taskTimeMap.ToString(),
                    timestampMap_start = timestampMap
                }
            };
            // Appends the entry before any counter is cleared, so the entry keeps this order's
            // values.
            scoreData.listaOrdini.Add(orderScore);
            actOrder++;
            // Zeroes the scene counters so the next order starts from nothing. resetObjects also
            // destroys the spawned eggs and cherries and resets their spawn counts.
            GameObject.Find("eggChest").GetComponent<basketCounter>().setEggCounter(0);
            GameObject.Find("table").GetComponent<basketCounter>().setMilkCounter(0);
            GameObject.Find("cherryChest").GetComponent<basketCounter>().setCherryCounter(0);
            GameObject.Find("Map").GetComponent<mapDrawing>().setIsDelivered(false);
            GameObject.Find("Spawner").GetComponent<spawnerObject>().resetObjects();
            // Road exits and drops are cleared here, because their counts live in this class
            // rather than in the scene objects.
            outOfRoadCount = 0;

            eggError = 0;
            cherryError = 0;


        }
    }
    
    /// <summary>
    /// Records the unfinished order without advancing actOrder. Required amounts and basket counts
    /// are re-read directly whatever the camera position is, but task times and timestamps keep
    /// their last captured values. When started as a coroutine, all the work runs before the single
    /// yield.
    /// </summary>
    public IEnumerator SaveScoreESC()
    {

        eggMax = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(0);
        milkMax = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(1);
        cherryMax = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(2);

        egg = GameObject.Find("eggChest").GetComponent<basketCounter>().getEggCounter();
        milk = GameObject.Find("table").GetComponent<basketCounter>().getMilkCounter();
        cherry = GameObject.Find("cherryChest").GetComponent<basketCounter>().getCherryCounter();

        isDelivered = GameObject.Find("Map").GetComponent<mapDrawing>().getIsDelivered();

        CalculateScore();

        UpdateScoreBoard("orderNum");
        UpdateScoreBoard("egg");
        UpdateScoreBoard("milk");
        UpdateScoreBoard("cherry");
        UpdateScoreBoard("map");

        ScoreEntry orderScore = new ScoreEntry
        {
            numeroOrdine = actOrder,
            punteggioOttenuto = score
        };

        orderScore.egg = new EggData
        {
            taskCompletato = (egg >= eggMax) ? "si" : "no",
            UovaPrese = egg,
            UovaRichieste = eggMax,
            UovaCadute = eggError,
            tempoImpiegatoTask = taskTimeEgg.ToString(),
            timestampEgg_start = timestampEgg
        };

        orderScore.milk = new MilkData
        {
            taskCompletato = (milk >= milkMax) ? "si" : "no",
            BottiglieRiempite = milk,
            BottiglieRichieste = milkMax,
            tempoImpiegatoTask = taskTimeMilk.ToString(),
            timestampMilk_start = timestampMilk
        };

        orderScore.cherry = new CherryData
        {
            taskCompletato = (cherry >= cherryMax) ? "si" : "no",
            CiliegiePrese = cherry,
            CiliegieRichieste = cherryMax,
            CiliegieCadute = cherryError,
            tempoImpiegatoTask = taskTimeCherry.ToString(),
            timestampCherry_start = timestampCherry
        };

        orderScore.mappaConsegnaOrdine = new DeliveryMapData
        {
            ordineConsegnato = isDelivered,
            usciteDiStrada = outOfRoadCount,
            tempoImpiegatoTask = taskTimeMap.ToString(),
            timestampMap_start = timestampMap
        };
        // The report written below includes this partial entry together with every completed one.
        scoreData.listaOrdini.Add(orderScore);

        eggError = 0;
        cherryError = 0;

        SaveScoreData();
        // Set after the file is written, so OnApplicationQuit still saves if the write throws.
        ESCcoroutine = true;

        yield return null;
    }

    void OnApplicationQuit()
    {
        // SaveScoreData always picks a new file name, so without this check a quit after ESC would
        // leave two reports.
        if (!ESCcoroutine)
        {
            SaveScoreData();
        }
    }

    public void CalculateScore()
    {
        score = 0;
        // Each collected item is worth 6 points and each drop costs 1. For example, 4 eggs, 3 milk
        // and 5 cherries with 2 drops gives 72 - 2 = 70.
        score = ((egg * 6) + (milk * 6) + (cherry * 6)) - (eggError + cherryError);

        // A delivered order adds 50 and loses 5 per road exit, so 70 with 2 exits gives 110. An
        // undelivered order loses 3 per exit, giving 64. The score can go negative.
        if (isDelivered)
        {        
            score = score + 50 - (outOfRoadCount * 5);
            Debug.Log(outOfRoadCount);
        }
        else
        {
            Debug.Log(outOfRoadCount);
            score = score - (outOfRoadCount * 3);
        }

        //Aggiorna tabella
        scoreObj = GameObject.Find("virtualCam_start/TabellaRiepilogo/OrderTabella/scoreRiepilogo");
        // If the table object is missing, the score text is skipped silently; only a missing
        // TextMeshPro is logged.
        if (scoreObj != null)
        {
            // Ottieni il componente TextMeshPro
            TextMeshPro punt = scoreObj.GetComponent<TextMeshPro>();

            if (punt != null)
            {
                punt.text = score.ToString();
            }
            else
            {
                Debug.LogError("Componente numText in calculateScore non trovato.");
            }
        }
    }

    /// <summary>
    /// The target object is chosen by substring tests in a fixed order, and the first match wins.
    /// Counts are written together with their required maximum, while "map" writes delivery text
    /// instead of numbers.
    /// </summary>
    public void UpdateScoreBoard(string name)
    {
        if (name.Contains("orderNum")){
            scoreObj = GameObject.Find("virtualCam_start/TabellaRiepilogo/OrderTabella/Riepilogo/numOrderRiepilogo");
            numObj = actOrder;
        }
        else if (name.Contains("egg"))
        {
            scoreObj = GameObject.Find("virtualCam_start/TabellaRiepilogo/riepilogoEggs/EggsNum");
            numObj = egg;
            scoreMax = GameObject.Find("virtualCam_start/TabellaRiepilogo/riepilogoEggs/totEgg");
            maxNum = eggMax;
        }
        else if (name.Contains("milk"))
        {
            scoreObj = GameObject.Find("virtualCam_start/TabellaRiepilogo/riepilogoMilk/MilkNum");
            numObj = milk;
            scoreMax = GameObject.Find("virtualCam_start/TabellaRiepilogo/riepilogoMilk/totMilk");
            maxNum = milkMax;
        }
        else if (name.Contains("cherry"))
        {
            scoreObj = GameObject.Find("virtualCam_start/TabellaRiepilogo/riepilogoCherry/CherryNum");
            numObj = cherry;
            scoreMax = GameObject.Find("virtualCam_start/TabellaRiepilogo/riepilogoCherry/totCherry");
            maxNum = cherryMax;
        }
        else if (name.Contains("map"))
        {
            scoreObj = GameObject.Find("virtualCam_start/TabellaRiepilogo/riepilogoMap/isDelivered");
            isDel = isDelivered;
        }

        if (scoreObj != null && scoreMax != null && !name.Contains("map"))
        {
            // Ottieni il componente TextMeshPro
            TextMeshPro eggMilkCherry = scoreObj.GetComponent<TextMeshPro>();
            TextMeshPro eggMilkCherryMax = scoreMax.GetComponent<TextMeshPro>();

            if (eggMilkCherry != null && eggMilkCherryMax != null)
            {
                eggMilkCherry.text = numObj.ToString();
                eggMilkCherryMax.text = maxNum.ToString();
            }
            else
            {
                Debug.LogError("Componente " + name + " non trovato.");
            }
        }
        else if(scoreObj != null && name.Contains("map"))
        {
            TextMeshPro map = scoreObj.GetComponent<TextMeshPro>();
            if (map != null)
            {
                // The else-if on !isDel always holds when reached, so one of the two texts is
                // always written.
                if (isDel)
                {
                    map.text = "consegnato";
                }
                else if (!isDel)
                {
                    map.text = "non consegnato";
                }
            }
            else
            {
                Debug.LogError("Componente " + name + " non trovato.");

            }
        }

        else if (scoreObj != null && name.Contains("orderNum"))
        {
            // Ottieni il componente TextMeshPro
            TextMeshPro eggMilkCherry = scoreObj.GetComponent<TextMeshPro>();

            if (eggMilkCherry != null)
            {
                eggMilkCherry.text = numObj.ToString();
            }
            else
            {
                Debug.LogError("Componente " + name + " non trovato.");
            }
        }
        else
        {
            Debug.LogError("Oggetto figlio non trovato.");
        }
    }

    /// <summary>
    /// The folder comes from the jsonCalibrationPath config value. Names are probed as
    /// Report_0.json, Report_1.json and so on until a free one is found; with Report_0 and Report_1
    /// present, the file written is Report_2.json.
    /// </summary>
    public void SaveScoreData()
    {
        string jsonFolder = GameObject.Find("Manager")
                                      .GetComponent<ChangeSceneWithButton>()
                                      .GetConfigValue("jsonCalibrationPath").ToString();

        string baseName = "Report";
        string extension = "json";
        int counter = 0;
        string filename;

        do
        {
            filename = Path.Combine(jsonFolder, $"{baseName}_{counter}.{extension}");
            // The counter is incremented after the name is built, so the name tested by the loop
            // condition is the one that gets written.
            counter++;
        } while (File.Exists(filename));

        // The whole of scoreData is serialized, so every file contains all orders recorded so far.
        string json = JsonConvert.SerializeObject(scoreData, Formatting.Indented);

        File.WriteAllText(filename, json);
    }

    /// <summary>
    /// Replaces the count rather than adding to it, so the caller passes the running total.
    /// </summary>
    public void setOutOfRoadCount(int count)
    {
        outOfRoadCount = count;
    }

    public void IncreaseEggError()
    {
        eggError++;
    }
    public void IncreaseCherryError()
    {
        cherryError++;
    }

}
