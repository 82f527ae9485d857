/*
 * Runs a looping task sequence by switching which Cinemachine virtual camera is enabled and
 * stepping cameraPos through 0 (start), 1 (egg), 2 (milk), 3 (fruit), 4 (car) and 5 (map), then
 * back to 0. Each frame, Update reads hand state, the order targets and the current gesture from
 * components on "Manager". It also polls the completion flag of the active step's basket or map;
 * when that flag is set, it shows a popup and schedules SwitchCamera. SwitchCamera advances the
 * step only in the "Exergame" scene, records UTC timestamps and the rounded time spent in the
 * step, and sets up the popup, tutorial video and score canvas for the new step. Other scripts
 * read the step, order count and timestamps through the getters, so Start must run first to load
 * calibration and cache the popup.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using TMPro;
using System; 
using Cinemachine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class cameraManager : MonoBehaviour{
    [SerializeField] private CinemachineVirtualCamera virtualCam_start;
    [SerializeField] private CinemachineVirtualCamera virtualCam_egg;
    [SerializeField] private CinemachineVirtualCamera virtualCam_milk;
    [SerializeField] private CinemachineVirtualCamera virtualCam_fruit;
    [SerializeField] private CinemachineVirtualCamera virtualCam_car;
    [SerializeField] private CinemachineVirtualCamera virtualCam_map;
    /// <summary>
    /// Current step, 0 to 5, matching the cases in SwitchCamera; gestureRecognizer and grabObject
    /// poll it through getCameraPos to decide how the hand is interpreted.
    /// </summary>
    [SerializeField] private int cameraPos;
    [SerializeField] private TMP_Text numMax;
    [SerializeField] private TMP_Text numOrder;
    [SerializeField] private TMP_Text orderEgg;
    [SerializeField] private TMP_Text orderMilk;
    [SerializeField] private TMP_Text orderCherry;
    [SerializeField] private GameObject eggsImage;
    [SerializeField] private GameObject milkImage;
    [SerializeField] private GameObject cherryImage;
    [SerializeField] private GameObject canvasScore;
    [SerializeField] private GameObject canvasMap;
    /// <summary>
    /// countOrders starts at 1 and rises by one each time the cycle wraps back to step 0. The three
    /// targets are refreshed every frame from randomValues.getMaxScore with indices 0, 1 and 2.
    /// </summary>
    private int countOrders = 1, numEggs, numMilk, numCherry;
    /// <summary>
    /// Returned unchanged by getGestureFE; nothing in this class assigns it after the serialized
    /// default.
    /// </summary>
    [SerializeField] private string gestureFE = "NC"; 
    /// <summary>
    /// Filled on entering step 3 with the bottles hidden there; this class only adds to it.
    /// </summary>
    private List<GameObject> BottleCompleted = new List<GameObject>();
    private string nomeScenaAttuale;
    private bool handDetected;

    private GameObject orderList, scoreBoard;
    private Transform popup;
    private TMP_Text popupText;

    Color obiettivoRaggiuntoColor, infoTaskColor;

    [SerializeField] GameObject canvasObject;
    [SerializeField] private RawImage videoRawImage;

    [SerializeField] private GameObject videoPlayerObject;
    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] private VideoClip videoCase0; 
    [SerializeField] private VideoClip videoCase1;
    [SerializeField] private VideoClip videoCase2; 
    [SerializeField] private VideoClip videoCase3;
    [SerializeField] private VideoClip videoCase5; 
 
    
    /// <summary>
    /// taskStartTime moves forward by the rounded duration rather than jumping to Time.time, so
    /// rounding leftovers carry into the next step instead of being lost.
    /// </summary>
    private float lastTaskChangeTime;
    private float currentTaskTime;
    private float taskStartTime;
    private string jsonFilePath;
    private ThrValues thrValues;
    private float openThr, tapThr, PSDxThr, PSSxThr;
    
    // variabili per configurazione tabella finale
    private bool isDelivered, delivered, isActiveSwitchTask;
    private string timestampEgg, timestampMilk, timestampCherry, timestampMap, timestampEnd, ID, gesture;
    private GameObject userID, textGesture;
    /// <summary>
    /// Handle of the running hand-pause coroutine, kept so a newer step change can stop it.
    /// </summary>
    private Coroutine handPause;

    private void Start(){
        // The calibration folder comes from the config held by ChangeSceneWithButton. If the JSON
        // file is missing, ReadAllText throws and the rest of Start does not run.
        jsonFilePath = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("jsonCalibrationPath").ToString();
        jsonFilePath = System.IO.Path.Combine(jsonFilePath, "json_calibration.json");
        nomeScenaAttuale = SceneManager.GetActiveScene().name;   
        // Carica le soglie
        string jsonData = System.IO.File.ReadAllText(jsonFilePath);
        thrValues = Newtonsoft.Json.JsonConvert.DeserializeObject<ThrValues>(jsonData);
        openThr = thrValues.open;
        tapThr = thrValues.tap;
        PSDxThr = thrValues.PSDx;
        PSSxThr = thrValues.PSSx;
        // Only the start camera is enabled at first; each later case enables the new step's camera
        // and disables the previous one, so exactly one stays enabled.
        virtualCam_start.enabled = true;
        virtualCam_egg.enabled = false;
        virtualCam_milk.enabled = false;
        virtualCam_fruit.enabled = false;
        virtualCam_car.enabled = false;
        virtualCam_map.enabled = false;
        canvasScore.SetActive(false);
        cameraPos = 0;
        countOrders = 1;
        // ShowPopup and ClosePopup use the popup and popupText cached here, so neither may be
        // called before Start.
        popup = canvasObject.transform.Find("popup");
        popupText = popup.GetComponentInChildren<TMP_Text>();
        popup.gameObject.SetActive(false);
        // Green background for goal-reached messages and dark green for instructions.
        obiettivoRaggiuntoColor =  new Color(0.29f, 0.76f, 0.14f, 0.96f);
        infoTaskColor = new Color(0.047f,0.215f,0.086f,0.95f);
        videoPlayerObject.SetActive(false);
        ShowPopup("Clicca \"space\" per cominciare",infoTaskColor);
        handDetected = GameObject.Find("Manager").GetComponent<HandTracking>().getHandDetected();
        // The first measured step begins at Start, so it includes the time spent on the start
        // screen before space is pressed.
        taskStartTime = Time.time;
        lastTaskChangeTime = 0;
        isActiveSwitchTask = false;
        isDelivered = false;
        delivered = false;
        userID = GameObject.Find("Canvas/userID");
        textGesture = GameObject.Find("Canvas/userID/gesture");

        // If either UI object is missing, only an error is logged and ID stays unset.
        if (userID == null || textGesture == null)
        {
            Debug.LogError("Game object non trovati. Assicurati che siano presenti nella scena e abbiano i nomi corretti.");
        }else{
            TextMeshProUGUI textUserID = userID.GetComponentInChildren<TextMeshProUGUI>();
            ID = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetUserID();
            ID = ID.ToUpper();
            textUserID.text = "ID: " + ID;
        }
       

        // On first load the order list sits at x = 0 and the summary table is hidden; every return
        // to step 0 moves the list to x = 10 and shows the table.
        orderList = GameObject.Find("virtualCam_start/List");
        if (orderList != null) {
            orderList.transform.localPosition = new Vector3(0, 0, 25);         
        }   
        scoreBoard = GameObject.Find("virtualCam_start/TabellaRiepilogo");
        if (scoreBoard != null) {
            scoreBoard.SetActive(false);
        }   
            
    }

    private void Update(){
        // Copies the current video frame into the RawImage every frame, because the VideoPlayer
        // renders to its own texture.
        videoRawImage.texture = videoPlayer.texture;
        handDetected = GameObject.Find("Manager").GetComponent<HandTracking>().getHandDetected();
        // The targets are read every frame so the order labels follow any change in randomValues;
        // numMax takes its value from these fields when a step starts.
        numEggs = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(0);
        numMilk = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(1);
        numCherry = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(2);
        orderEgg.text = numEggs.ToString();
        orderEgg.text = numEggs.ToString();
        orderMilk.text = numMilk.ToString();
        orderMilk.text = numMilk.ToString();
        orderCherry.text = numCherry.ToString();
        orderCherry.text = numCherry.ToString();

        // In the milk step the label shows the hand angle from HandTracking floored to whole
        // degrees, e.g. 37.8 becomes "37°"; every other step shows the recognizer's gesture in
        // upper case.
        if(cameraPos != 2){
            TextMeshProUGUI textGest = textGesture.GetComponentInChildren<TextMeshProUGUI>();
            gesture = GameObject.Find("Manager").GetComponent<gestureRecognizer>().getGesture();
            gesture = gesture.ToUpper();
            textGest.text = "Gesture: " + gesture;
        }else{
              TextMeshProUGUI textGest = textGesture.GetComponentInChildren<TextMeshProUGUI>();
              float angle= GameObject.Find("Manager").GetComponent<HandTracking>().getAnglePS();
              gesture = Mathf.FloorToInt(angle).ToString();
              textGest.text = "Gesture: " + gesture + "°";
        }
       
        // Space moves on at once; a switch still pending from a finished task is dropped, so the
        // step after it is not skipped.
        if(Input.GetKeyDown(KeyCode.Space)){
            CancelInvoke("SwitchCamera");
            SwitchCamera();
        }
        // Steps 1 to 3 each poll the basketCounter on their own object (eggChest, table,
        // cherryChest). Clearing the flag at once makes the sound, popup and delayed switch fire
        // only once per completion. Step 4 has no check here, so only space leaves it.
        if(cameraPos == 1){
            isActiveSwitchTask = GameObject.Find("eggChest").GetComponent<basketCounter>().isActiveSwitchTask();       
            if(isActiveSwitchTask){
                GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("score");
                GameObject.Find("eggChest").GetComponent<basketCounter>().setSwitchTask(false);
                isActiveSwitchTask = false;
                ShowPopup("Obiettivo raggiunto!!",obiettivoRaggiuntoColor);
                Invoke("SwitchCamera", 2);
            }
        }else if (cameraPos == 2){
            isActiveSwitchTask = GameObject.Find("table").GetComponent<basketCounter>().isActiveSwitchTask();        
            if(isActiveSwitchTask){
                GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("score");
                GameObject.Find("table").GetComponent<basketCounter>().setSwitchTask(false);
                isActiveSwitchTask = false;
                ShowPopup("Obiettivo raggiunto!!",obiettivoRaggiuntoColor);
                Invoke("SwitchCamera", 2);
            }        
        }else if(cameraPos == 3){
            isActiveSwitchTask = GameObject.Find("cherryChest").GetComponent<basketCounter>().isActiveSwitchTask(); 
            if(isActiveSwitchTask){
                GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("score");
                GameObject.Find("cherryChest").GetComponent<basketCounter>().setSwitchTask(false);
                isActiveSwitchTask = false;
                ShowPopup("Obiettivo raggiunto!!",obiettivoRaggiuntoColor);
                Invoke("SwitchCamera", 2);
            }
        }
        // Delivery on the map switches immediately with no two-second delay. Setting delivered
        // first lets case 0 play the score sound and show the delivery message.
        if (cameraPos == 5){
            isDelivered = GameObject.Find("Map").GetComponent<mapDrawing>().getIsDelivered();
            if(isDelivered){
                delivered = true;
                SwitchCamera();
            }
        }
    }

    private void SwitchCamera(){
        // In any other scene the step never changes, so space and task completions have no camera
        // effect.
        if(nomeScenaAttuale == "Exergame"){
            cameraPos = cameraPos +1;
            // Hand input and the landmark lines are hidden for two seconds after each change so
            // that a gesture still held from the last step does not act in the new one; the pause
            // of an earlier change is dropped, so the latest one lasts its two seconds.
            if (handPause != null) StopCoroutine(handPause);
            handPause = StartCoroutine(DisableHandDetectionForTime(2f));
            // Leaving step 5 gives 6, which wraps to 0. This records the end time and resets the
            // map and the egg and cherry baskets before case 0 sets up the start screen.
            if (cameraPos == 6){
                timestampEnd = DateTime.UtcNow.ToString();
                cameraPos = 0;   
                GameObject.Find("Map").GetComponent<mapDrawing>().resertMap();
                GameObject.Find("eggChest").GetComponent<basketCounter>().resetEgg();
                GameObject.Find("cherryChest").GetComponent<basketCounter>().resetCherry();
            }
            // Example: taskStartTime 0 and a switch at 3.27 s give currentTaskTime 3.3 and
            // taskStartTime 3.3; a next switch at 5.0 s gives 1.7.
            lastTaskChangeTime = Time.time;
            currentTaskTime = (float)System.Math.Round(lastTaskChangeTime - taskStartTime ,1);
            taskStartTime = taskStartTime + currentTaskTime;
            switch (cameraPos){
                default:
                    break;
                // Step 0 is reached only from step 5 in this method, so only the map camera has to
                // be disabled.
                case 0: //view start
                    virtualCam_start.enabled = true;
                    virtualCam_map.enabled = false;
                    if (delivered){
                        GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("score");
                        ShowPopup("Ordine consegnato!!\nClicca \"space\" per il prossimo ordine",obiettivoRaggiuntoColor);
                        // The delivery message closes itself after three seconds; the plain prompt
                        // stays until the next step replaces it.
                        Invoke("ClosePopup",3);
                        delivered = false;
                    }else{
                        ShowPopup("Clicca \"space\" per il prossimo ordine",infoTaskColor);
                    }
                    canvasScore.SetActive(false);
                    countOrders = countOrders + 1;
                    numOrder.text = numOrder.ToString();
                    numOrder.text = (countOrders).ToString();
                    videoPlayerObject.SetActive(false); 
                    orderList.transform.localPosition = new Vector3(10, 0, 25);
                    scoreBoard.SetActive(true);
                    break;
                // The egg basket count is reset to "0" through setNum, which takes a string, and
                // the target shown is numEggs as last read in Update.
                case 1: //view egg
                    timestampEgg = DateTime.UtcNow.ToString();
                    virtualCam_egg.enabled = true;
                    virtualCam_start.enabled = false;
                    canvasScore.SetActive(true);
                    eggsImage.SetActive(true);
                    milkImage.SetActive(false);
                    cherryImage.SetActive(false);
                    GameObject.Find("eggChest").GetComponent<basketCounter>().setNum(0.ToString());
                    numMax.text = numMax.ToString();
                    numMax.text = (numEggs).ToString();
                    videoPlayerObject.SetActive(true); 
                    videoPlayer.clip = videoCase1;
                    videoPlayer.Play();
                    ShowPopup("Prendi un uovo\ne mettilo nel cestino",infoTaskColor);
                    break;
                case 2: //view milk
                    timestampMilk = DateTime.UtcNow.ToString();
                    virtualCam_milk.enabled = true;
                    virtualCam_egg.enabled = false;
                    eggsImage.SetActive(false);
                    milkImage.SetActive(true);
                    cherryImage.SetActive(false);
                    GameObject.Find("table").GetComponent<basketCounter>().setNum(0.ToString());
                    numMax.text = numMax.ToString();
                    numMax.text = (numMilk).ToString();
                    videoPlayerObject.SetActive(true); 
                    videoPlayer.clip = videoCase2;
                    videoPlayer.Play();
                    ShowPopup("Ruota la mano per aprire e chiudere la valvola",infoTaskColor);
                    break;
                case 3: //view fruit
                    timestampCherry = DateTime.UtcNow.ToString();
                    // The map is also reset here, on entering the fruit step, so step 5 starts
                    // from a fresh map even when the wrap-around reset was not reached.
                    GameObject.Find("Map").GetComponent<mapDrawing>().resertMap();
                    Debug.Log("mappa resettata");
                    virtualCam_fruit.enabled = true;
                    virtualCam_milk.enabled = false;
                    eggsImage.SetActive(false);
                    milkImage.SetActive(false);
                    cherryImage.SetActive(true);
                    GameObject.Find("cherryChest").GetComponent<basketCounter>().setNum(0.ToString());
                    numMax.text = numMax.ToString();
                    numMax.text = (numCherry).ToString();
                    GameObject.Find("table").GetComponent<basketCounter>().setFirst(true);
                    videoPlayerObject.SetActive(true); 
                    videoPlayer.clip = videoCase3;
                    videoPlayer.Play();
                    ShowPopup("Prendi una ciliegia e trascinala nel cestino",infoTaskColor);
                    // Looks up "BottleFull (0)" to "BottleFull (24)", hiding and recording each
                    // one found; GameObject.Find returns only active objects, so bottles already
                    // hidden are skipped.
                    for (int i = 0; i < 25; i++) {
                       GameObject bottle = GameObject.Find("BottleFull (" + i + ")");
                        if (bottle != null) {
                            bottle.SetActive(false);
                            BottleCompleted.Add(bottle);
                        }
                    }
                    break;
                // The car step has no task of its own: it plays the "car" sound and waits for
                // space.
                case 4: //view car
                    virtualCam_car.enabled = true;
                    virtualCam_fruit.enabled = false;
                    GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("car");
                    canvasScore.SetActive(false);
                    videoPlayerObject.SetActive(false); 
                    ShowPopup("Ora cosegna l'ordine!\nClicca \"space\" per proseguire",infoTaskColor);
                    break;
                case 5: // view map
                    timestampMap = DateTime.UtcNow.ToString();
                    Debug.Log(timestampMap);
                    virtualCam_map.enabled = true;
                    virtualCam_car.enabled = false;
                    videoPlayerObject.SetActive(true); 
                    videoPlayer.clip = videoCase5;
                    videoPlayer.Play();
                    ShowPopup("Prendi la macchina e spostala dal punto di partenza alla destinazione, seguendo la strada",infoTaskColor);
                    // The long map instructions close after six seconds so they do not cover the
                    // map while the car is moved.
                    Invoke("ClosePopup", 6);
                    break;
            }   
                 
        }
    }
    /// <summary>
    /// On exit, sets "serverIsActive" and "isActiveCalibration" to "false" in the shared config
    /// through ChangeSceneWithButton.
    /// </summary>
    private void OnApplicationQuit(){
        GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().editParamConfig("serverIsActive", "false");
        GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().editParamConfig("isActiveCalibration","false");
    }

    /// <summary>
    /// Shows the cached popup with the given text; the background is recolored only when the popup
    /// has an Image component.
    /// </summary>
    public void ShowPopup(string message,Color backgroundColor){

        popup.gameObject.SetActive(true);
        popupText.text = message;
        // Cambia il colore dello sfondo
        var image = popup.GetComponent<Image>();
        if (image != null)
        {
            image.color = backgroundColor;
        }
    }

    private void ClosePopup(){
        popup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Duration of the step most recently left, rounded to 0.1 s in SwitchCamera.
    /// </summary>
    public float getCurrentTaskTime(){
        return currentTaskTime;
    }

    /// <summary>
    /// Turns off HandTracking input and the "Line" children of "Lines", waits, then turns both back
    /// on. If SwitchCamera stops this coroutine during the wait, the re-enable is left to the newer
    /// coroutine.
    /// </summary>
    private System.Collections.IEnumerator DisableHandDetectionForTime(float duration)
    {
        GameObject.Find("Manager").GetComponent<HandTracking>().setHandIsActive(false);
        SetChildrenActive(GameObject.Find("Lines").transform, false); 
        yield return new WaitForSeconds(duration);
        GameObject.Find("Manager").GetComponent<HandTracking>().setHandIsActive(true);
        SetChildrenActive(GameObject.Find("Lines").transform, true); 
    }

    public int getCameraPos() {
        return cameraPos;
    }
    public int getCountOrders(){
        return countOrders;
    }

    /// <summary>
    /// Affects only direct children of parent whose names start with "Line"; other children and
    /// deeper descendants are left as they are.
    /// </summary>
    private void SetChildrenActive(Transform parent, bool isActive)
    {
        foreach (Transform child in parent)
        {
            if (child.name.StartsWith("Line"))
            {
                child.gameObject.SetActive(isActive);
            }
        }
    }

    /// <summary>
    /// Each timestamp stays null until its step is first entered, and is written with
    /// DateTime.ToString, so its format follows the current culture.
    /// </summary>
    public string getTimestampEgg(){
        return timestampEgg;
    }
    public string getTimestampMilk(){
        return timestampMilk;
    }
    public string getTimestampCherry(){
        return timestampCherry;
    }
    public string getTimestampMap(){
        return timestampMap;
    }
    public string getTimestampEnd(){
        return timestampEnd;
    }

    
    private bool ControllaFlessioneEstensione(){
        return false;
    }

    public string getGestureFE(){
        return gestureFE;
    }
    public void setFlagFE(bool flagFE){

    }
}
