/*
 * Runs a hand calibration one step at a time. Each Space press starts a countdown of initialDelay
 * seconds. When the countdown ends, HandleSpaceInput advances cameraPos, and SwitchCamera changes
 * the Cinemachine camera, the instructions and the tutorial video. HandleSpaceInput also asks the
 * handCalibration component on the Manager object to compute the threshold for the step just
 * finished. isCalibrated stays true from the press until the step advances, and handCalibration
 * reads it together with getCameraPos, so the countdown is the sampling window. Once cameraPos
 * reaches 4, Update asks for the threshold save, updates the config and loads the main menu.
 */
using System.Collections;
using UnityEngine;
using Cinemachine;
using TMPro;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class cameraManagerCalibration : MonoBehaviour
{
    //-------------------
    // VARIABILI DEL RELEASE
    [SerializeField]
    private CinemachineVirtualCamera virtualCam_start;
    [SerializeField]
    private CinemachineVirtualCamera virtualCam_egg;
    [SerializeField]
    private CinemachineVirtualCamera virtualCam_milk;
    [SerializeField]
    private CinemachineVirtualCamera virtualCam_fruit;
    [SerializeField]
    private CinemachineVirtualCamera virtualCam_car;
    [SerializeField]
    private CinemachineVirtualCamera virtualCam_map;

    /// <summary>
    /// Index of the current step, 0 at start. HandleSpaceInput raises it by one after each finished
    /// countdown, SwitchCamera shows the matching view, and other components read it through
    /// getCameraPos.
    /// </summary>
    [SerializeField]
    private int cameraPos;
    private ChangeSceneWithButton changeSceneScript;
    private float timer;
    private float popupTimer;
    /// <summary>
    /// Start reassigns this from the component on this same object, while the step logic looks
    /// handCalibration up on the Manager object instead.
    /// </summary>
    public handCalibration handCalibration;

    [SerializeField] private GameObject canvasMap;
    private int countOrders;

    private string nomeScenaAttuale;

    [SerializeField]
    GameObject canvasObject;


    Transform actCalibration;
    TMP_Text actText;

    Transform infoCalibration;
    TMP_Text infoText;

    Transform popup;
    TMP_Text popupText;


    Transform popupSpace;
    TMP_Text popupSpaceText;

    // aggiunta per il video
    [SerializeField] private RawImage videoRawImage;
    [SerializeField] private GameObject videoPlayerObject; //Aggiungi il riferimento al GameObject del videoPlayer
    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] private VideoClip videoCase0;
    [SerializeField] private VideoClip videoCase1;
    [SerializeField] private VideoClip videoCase2;
    [SerializeField] private VideoClip videoCase3;
    [SerializeField] private VideoClip videoCase4;
    [SerializeField] private VideoClip videoCase5;

    /// <summary>
    /// Set by a Space press and kept true through the countdown until HandleSpaceInput clears it.
    /// It blocks further presses, and handCalibration checks it before adding samples.
    /// </summary>
    private bool isCalibrated;

    /// <summary>
    /// Serialized gesture label; nothing in this class changes it, and getGestureFE returns it as
    /// is.
    /// </summary>
    [SerializeField] private string gestureFE = "NC";
    /// <summary>
    /// Countdown length in seconds. Start replaces it with the config value timerCalibration.
    /// </summary>
    private float initialDelay = 7;
    void Start()
    {

        nomeScenaAttuale = SceneManager.GetActiveScene().name;

        // impostiamo le camere
        virtualCam_start.enabled = true;
        virtualCam_egg.enabled = false;
        virtualCam_milk.enabled = false;
        virtualCam_fruit.enabled = false;
        virtualCam_car.enabled = false;
        virtualCam_map.enabled = false;

        //impostiamo tutte le variabili
        cameraPos = 0;

        changeSceneScript = GetComponent<ChangeSceneWithButton>();
        countOrders = 1; //in realtà nello script viene utilizzato per l'inizializzazione
        canvasMap.SetActive(false);

        // The children Calibrazione, infoCalibration and popup are looked up by name under
        // canvasObject. Each must exist and contain a TMP_Text, because their texts are set right
        // away.
        actCalibration = canvasObject.transform.Find("Calibrazione");
        actText = actCalibration.GetComponentInChildren<TMP_Text>();
        actText.text = "Calibrazione mano";

        infoCalibration = canvasObject.transform.Find("infoCalibration");
        infoText = infoCalibration.GetComponentInChildren<TMP_Text>();
        infoText.text = "Posiziona la mano al centro ad una distanza comoda dallo schermo.\n\nClicca \"space\" per calibrare";
        infoCalibration.gameObject.SetActive(true);

        popup = canvasObject.transform.Find("popup");
        popupText = popup.GetComponentInChildren<TMP_Text>();
        popup.gameObject.SetActive(false);
        //inizializzazione video
        videoPlayerObject.SetActive(true);
        videoPlayer.clip = videoCase0;
        videoPlayer.Play();

        timer = initialDelay;
        isCalibrated = false;
        handCalibration = GetComponent<handCalibration>();
        //recupero valore calibrazione 
        initialDelay = (float)GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetConfigValue("timerCalibration");
        // Any configured value outside 3 to 15 falls back to 7. For example, 2 or 20 becomes 7,
        // while 3, 10 or 15 is kept.
        if (initialDelay < 3 || initialDelay > 15)
            initialDelay = 7;

        if (initialDelay == null)
            initialDelay = 7;
    }

    // Update is called once per frame
    void Update()
    {
        // Each press starts a countdown coroutine that calls HandleSpaceInput and advances a step;
        // a press while a countdown runs (isCalibrated) is ignored.
        if (Input.GetKeyDown(KeyCode.Space) && !isCalibrated)
        {
            isCalibrated = true;
            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("obj");
            StartCoroutine(StartTimer(initialDelay, () =>
            {
                HandleSpaceInput();
            }));
        }
        else if(cameraPos==4)
        {
            // Reached once the tapping step has advanced. The branch runs on every frame without a
            // fresh press while cameraPos is 4. It hides the hand and lines for 3 seconds and sets
            // shouldSaveThreshold, so handCalibration writes the thresholds in its LateUpdate.
            StartCoroutine(DisableHandDetectionForTime(3));
            GameObject.Find("Manager").GetComponent<handCalibration>().shouldSaveThreshold = true;
            //ora devo aggiornare il config per far si che il calibration option si sblocchi qui e non nel MainMenu
            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().editParamConfig("isActiveCalibration", "true");
            changeSceneScript.ChangeScene("mainMenu");
        }
        // The VideoPlayer renders into its own texture, so the current frame is copied into the
        // RawImage on every frame.
        videoRawImage.texture = videoPlayer.texture;
    }

    /// <summary>
    /// Gestione camere di calibrazione
    /// </summary>
    private void SwitchCamera()
    {
        // For steps 1 to 3, each case enables the camera for the new step and disables the one for
        // the previous step. Case 4 only changes the texts and hides the instructions and video,
        // and case 5 changes nothing.
        switch (cameraPos)
        {
            case 0:
                virtualCam_start.enabled = true; // il setup parte con calibrazione 
                virtualCam_map.enabled = false;
                actText.text = "Calibrazione mano";
                infoCalibration.gameObject.SetActive(true);
                infoText.text = "Posiziona la mano al centro ad una distanza comoda dallo schermo.\n\nClicca \"space\" per calibrare ";
                videoPlayerObject.SetActive(true);
                videoPlayer.clip = videoCase0;
                videoPlayer.Play();
                // countOrders only grows when step 0 is shown again through this switch; Start
                // leaves it at 1.
                countOrders++;
                break;
            case 1:
                virtualCam_egg.enabled = true;
                virtualCam_start.enabled = false;
                canvasMap.SetActive(false);
                actText.text = "Apertura-chiusura mano";
                infoCalibration.gameObject.SetActive(true);
                infoText.text = "Clicca \"space\" per fare la calibrazione";
                // Riprodotto il video 
                videoPlayerObject.SetActive(true);
                videoPlayer.clip = videoCase1;
                videoPlayer.Play();
                break;
            case 2:
                virtualCam_milk.enabled = true;
                virtualCam_egg.enabled = false;
                actText.text = "Rotazione mano";
                infoCalibration.gameObject.SetActive(true);
                infoText.text = "Clicca \"space\" per fare la calibrazione";
                // Riprodotto il video 

                videoPlayerObject.SetActive(true);
                videoPlayer.clip = videoCase2;
                videoPlayer.Play();
                break;
            case 3:
                virtualCam_fruit.enabled = true;
                virtualCam_milk.enabled = false;
                actText.text = "Presa digitale";
                infoCalibration.gameObject.SetActive(true);
                infoText.text = "Clicca \"space\" per fare la calibrazione";
                // Riprodotto il video 
                videoPlayerObject.SetActive(true);
                videoPlayer.clip = videoCase3;
                videoPlayer.Play();
                break;
            case 4:
                actText.text = "Calibrazione terminata! ";
                infoCalibration.gameObject.SetActive(false);
                videoPlayerObject.SetActive(false);
                break;
            case 5:
                break;
            default:
                videoPlayerObject.SetActive(false);
                break;
        }
    }


    /// <summary>
    /// Gestione passaggi automatici
    /// </summary>
    private void HandleSpaceInput()
    {
        // Every branch clears isCalibrated before advancing, which reopens Space for the next step
        // and stops handCalibration from sampling. The threshold for the finished step is computed
        // from what was gathered during its countdown. For example, after the step 1 countdown
        // cameraPos becomes 2 and CalculateThrOpen averages the opening samples.
        if (cameraPos == 0)
        {
            isCalibrated = false;
            cameraPos++;
            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("calibr");
            SwitchCamera();

        }
        else if (cameraPos == 1)
        {
            isCalibrated = false;
            cameraPos++;
            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("calibr");
            SwitchCamera();
            GameObject.Find("Manager").GetComponent<handCalibration>().CalculateThrOpen();
        }
        else if (cameraPos == 2)
        {
            isCalibrated = false;
            cameraPos++;
            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("calibr");
            SwitchCamera();
            GameObject.Find("Manager").GetComponent<handCalibration>().CalculateThrPS();
        }
        else if (cameraPos == 3)
        {
            isCalibrated = false;
            cameraPos++;

            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("calibr");
            // Here the tapping threshold is computed before the view changes. The new cameraPos of
            // 4 then makes Update start the save and the scene change on a following frame.
            GameObject.Find("Manager").GetComponent<handCalibration>().CalculateThrTapping();
            SwitchCamera();
        }
        // In questo caso il mio sistema non segna la calibrazione come conclusa fino a che l' utente non preme la barra spaziatrice
        else if (cameraPos == 4)
        {
            // Moves past 4 to 5 without calling SwitchCamera, so the cameraPos == 4 branch in
            // Update no longer runs.
            isCalibrated = false;
            cameraPos++;

        }

    }


    /// <summary>
    /// Tempo nel quale il dato scoperto non entrerà in considerazione, serve per i thresholds
    /// </summary>
    /// <param name="timer"> set al valore in inspector del gameObj: cameraManagerCalibration</param>
    private IEnumerator StartTimer(float timer, Action callback)
    {
        // Counts down in whole seconds. With timer 4.5 the popup shows 5, 4, 3, 2, 1
        // (Mathf.CeilToInt of 4.5, 3.5, 2.5, 1.5, 0.5), and the loop ends after five one-second
        // waits at -0.5.
        while (timer > 0)
        {
            // apertura popup che segna il periodo di timer fisso

            popup.gameObject.SetActive(true);
            popupText.text = "Calibrazione in corso\n" + Mathf.CeilToInt(timer).ToString() + " secondi";
            if (cameraPos != 0)
            {
                // Step 0 keeps its instructions visible during the countdown; later steps hide
                // them so only the popup is shown.
                infoCalibration.gameObject.SetActive(false);
            }
            if (cameraPos == 4)
            {
                popupText.text = "Calibrazione effettuata!";
            }
            yield return new WaitForSeconds(1f);
            timer--;
        }

        // The loop only exits with timer at or below zero, so this block runs once per countdown
        // and restores the instruction panel before the callback.
        if (timer <= 0)
        {
            popup.gameObject.SetActive(false);
            infoCalibration.gameObject.SetActive(true);
            infoText.text = "Clicca \"space\" per andare avanti";
            // isCalibrated is still true at this point; the callback clears it again for steps 0
            // to 4.
            isCalibrated = true;
            callback?.Invoke();
        }
    }

    /// <summary>
    /// Recupero del tempo dell' inspector editato dall utente
    /// </summary>
    /// <returns></returns>
    public float getTimerCalibration()
    {
        return initialDelay;
    }

    /// <summary>
    /// Metodo necessario per caricare i dati
    /// </summary>
    /// <returns></returns>
    public int getCameraPos()
    {
        // Polled by handCalibration on every LateUpdate to choose which measurement to record.
        return cameraPos;
    }

    private void SetChildrenActive(Transform parent, bool isActive)
    {
        // Only direct children whose names start with Line are toggled; other children and deeper
        // descendants keep their state.
        foreach (Transform child in parent)
        {
            // Controlla se il nome del figlio inizia con "Line"
            if (child.name.StartsWith("Line"))
            {
                child.gameObject.SetActive(isActive);
            }
        }
    }

    /// <summary>
    /// Hides the hand and its Line objects, waits duration seconds, then shows them again. Both
    /// phases use GameObject.Find, so objects named Manager and Lines must exist at both times.
    /// </summary>
    private IEnumerator DisableHandDetectionForTime(float duration)
    {

        //disabilito la mano principale, poi singolarmente anche le line, è un modo più semplice che attivare e disattivare object pooling
        GameObject.Find("Manager").GetComponent<handCalibration>().setHandIsActive(false);
        SetChildrenActive(GameObject.Find("Lines").transform, false);

        yield return new WaitForSeconds(duration);

        GameObject.Find("Manager").GetComponent<handCalibration>().setHandIsActive(true);
        SetChildrenActive(GameObject.Find("Lines").transform, true);
    }


    /// <summary>
    /// Recupero booleano di avvenuta calibrazione
    /// </summary>
    /// <returns></returns>
    public bool getIsCalibrated()
    {
        // Read by handCalibration on every frame as the gate for sampling during a countdown.
        return isCalibrated;
    }
        /// <summary>
        /// resetto il config
        /// </summary>
        private void OnApplicationQuit()
        {
            // Resets both config flags to false when the application quits.
            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().editParamConfig("serverIsActive", "false");

            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().editParamConfig("isActiveCalibration", "false");
        }
        /*
         * MONITORING
         */
        private bool ControllaFlessioneEstensione()
        {
            return false;
        }


    public void setFlagFE(bool flagFE)
    {
        
    }

    public string getGestureFE()
    {
        // Returns the serialized label unchanged; setFlagFE has no effect on it.
        return gestureFE;
    }

}
