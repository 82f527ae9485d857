/*
 * Switches between the mainMenu, Calibration, Training and Exergame scenes, shows a timed popup,
 * plays sound effects, and reads and writes json_config.json in Application.dataPath, which holds
 * flags and the path of the current calibration folder. Starting Calibration creates a new
 * DATABASE/<ID>/calibr_<time> folder, while Training and Exergame pick the newest such folder for
 * the typed ID. Both paths store that folder as jsonCalibrationPath, which GetUserID and
 * GetCalibrValue read back later. The popup is found only when Start runs in mainMenu, so
 * ShowPopup in any other scene just logs an error. Config values written here are JSON strings and
 * are compared as text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement; //necessario per muoversi tra le scene
using TMPro; //necessario per aggiungere le statistiche
using UnityEngine.UI; //usata per bottone
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Linq; // Necessario per l'uso di LINQ
using System; // Necessario per DateTime

public class ChangeSceneWithButton : MonoBehaviour
{

    private Transform canvasTransform;
    /// <summary>
    /// Found as the "popup" child of CanvasMenu only when Start runs in mainMenu; ShowPopup logs an
    /// error and shows nothing while it is null.
    /// </summary>
    private Transform popupTransform;
    

    private scoreScript scoreScript;
    /// <summary>
    /// Refreshed in Start, Update and ChangeScene; editParamConfig reads it to decide whether to
    /// pull the timer from the Calibration scene.
    /// </summary>
    private string nomeScenaAttuale;

    private Button trainButton;
    private Button exergameButton;
    private Color originalColor;

    //popup
    private bool isActiveCalibrationValue;
    /// <summary>
    /// Starts at 5 in Start and is replaced by the calibration manager's value whenever
    /// editParamConfig runs in the Calibration scene.
    /// </summary>
    private float timerCalibration;
    private string ID;
    private string username;
    /// <summary>
    /// Holds the typed user ID; it is looked up only while mainMenu is active, yet ChangeScene
    /// reads its text for Calibration, Training and Exergame.
    /// </summary>
    private TMP_InputField input;

    private Transform popup;
    private TMP_Text popupText;
    /// <summary>
    /// Handle of the running hide timer, kept so a new ShowPopup can cancel the old one.
    /// </summary>
    private Coroutine hidePopup;

    //gesitico audio----------------
    public AudioClip scoreSound;
    public AudioClip objCollected;
    public AudioClip audioCalibr;
    public AudioClip carStart;
    public AudioClip error;
    /// <summary>
    /// Taken from this object on every PlayScoreSound call; StopScoreSoundAfterDelay reads the same
    /// field after its wait.
    /// </summary>
    private AudioSource audioSource;

    // Start is called before the first frame update
    public void Start()
    {
        nomeScenaAttuale = SceneManager.GetActiveScene().name;
        timerCalibration = 5;

        // Entering mainMenu resets the "calibr" flag in the config file through the component on
        // CanvasMenu.
        if (nomeScenaAttuale == "mainMenu")
        {
            ChangeSceneWithButton mainMenuManager = GameObject.Find("CanvasMenu").GetComponent<ChangeSceneWithButton>();
            mainMenuManager.editParamConfig("calibr", "false");

            //cercare il popup
            Transform mainMenu = GameObject.Find("CanvasMenu").transform;
            if (mainMenu != null)
            {
                // Transform.Find with a plain name looks only at direct children, so the popup
                // must sit right under CanvasMenu.
                popupTransform = mainMenu.Find("popup");

                if (popupTransform == null)
                {
                    Debug.LogError("PopupTransform non trovato sotto CanvasMenu.");
                }
            }
            else
            {
                Debug.LogError("CanvasMenu non trovato nella gerarchia degli oggetti.");
            }
        }

        if (nomeScenaAttuale == "mainMenu")
        {
            // GetUserID yields the literal text "null" on any failure, which is why the check
            // below tests "null" as well as an empty string.
            username = GetUserID();
            input = GameObject.Find("InputID").GetComponent<TMP_InputField>();

    
            ChangeSceneWithButton mainMenuManager = GameObject.Find("CanvasMenu").GetComponent<ChangeSceneWithButton>();
            string isCalibrationActive = mainMenuManager.GetConfigValue("isActiveCalibration").ToString();

            // No stored user with flag "false" clears the field; no stored user with any other
            // flag leaves the field as it is; a stored user with flag "true" prefills the field
            // with that name; a stored user with any other flag leaves it untouched. Every case
            // shows the same prompt for 4 seconds.
            if (username == "null" || username == "" )
            {
                if(isCalibrationActive == "false")
                {
                    // Se userID è vuoto 
                    input.text = "";
                    ShowPopup("Inserisci l'ID utente per effettuare la calibrazione o cominciare a giocare!", 4f, "info");
                    return;
                }
            }

            else if(isCalibrationActive == "true")
            {
                input.text = username;
                ShowPopup("Inserisci l'ID utente per effettuare la calibrazione o cominciare a giocare!", 4f, "info");
                return;
            }

            //se null--> popup per inserire utente manualmente oppure fai la calibrazione
            ShowPopup("Inserisci l'ID utente per effettuare la calibrazione o cominciare a giocare!", 4f, "info");
        }

    }

    // Update is called once per frame
    void Update()
    {
        nomeScenaAttuale = SceneManager.GetActiveScene().name;

        // Escape saves the Exergame score first, then reaches ChangeScene("mainMenu") in the same
        // frame whatever scene is active, so Escape in mainMenu reloads mainMenu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(nomeScenaAttuale == "Exergame")
            {

                Debug.Log(" ESC da EXERGAME");

                GameObject managerObject = GameObject.Find("Manager"); 
                if (managerObject != null)
                {
                    scoreScript = managerObject.GetComponent<scoreScript>();

                    if (scoreScript != null)
                    {
                        // Metodo chiamato su script in Manager oggetto (in ExergameScene)
                        Debug.Log("run funzione: SAVESCORE ESC in changeScene");
                        // The save coroutine is started on this component, not on the Manager's
                        // scoreScript.
                        StartCoroutine(scoreScript.SaveScoreESC());
                    }
                    else
                    {
                        Debug.LogError("scoreScript non trovato sul Manager.");
                    }
                }
                else
                {
                    Debug.LogError("Manager non trovato.");
                }
            }




            if (nomeScenaAttuale == "Calibration")
            {
                Debug.Log(" ESC da CALIBRATION");
            }

            ChangeScene("mainMenu");

        }

    }

    /// <summary>
    /// Loads sceneName only after its checks pass; an empty ID field or a scene name matching no
    /// branch changes nothing.
    /// </summary>
    public void ChangeScene(string sceneName)
    {
        nomeScenaAttuale = SceneManager.GetActiveScene().name;

        // The ID field is looked up only in mainMenu, so the Calibration, Training and Exergame
        // branches rely on being called from there.
        if (nomeScenaAttuale == "mainMenu")
        {
            input = GameObject.Find("InputID").GetComponent<TMP_InputField>();
            
        }

        // Check if the scene name is "mainMenu"
        if (sceneName == "mainMenu")
        {
            // Expects an object named Manager in the current scene carrying this component; the
            // "calibr" flag is reset before the load.
            ChangeSceneWithButton mainMenuManager = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>();

            mainMenuManager.editParamConfig("calibr", "false");
            SceneManager.LoadScene(sceneName);
        }

        // Check if the scene name is "Calibration"
        else if (sceneName == "Calibration")
        {
            // An empty ID leaves the scene unchanged and shows no popup.
            if (input.text != "")
            {
                // createFileSystem returns false only when a folder with the same one-second
                // timestamp already exists, such as two clicks within one second; a failing
                // CreateDirectory throws instead.
                if(createFileSystem(input.text))
                {
                    SceneManager.LoadScene(sceneName);
                }

                else
                {
                    ShowPopup("Errore creazione cartella utente per la calibrazione!", 4f, "error");
                    Debug.LogError("Errore creazione cartella utente!!");
                }
            }

   
        }

        // Check if the scene name is "Training"
        else if (sceneName == "Training")
        {
            if (input.text !="")
            {
                // On failure GetLastCalibrationFolder has already shown its own popup; the call
                // below replaces its text, colour and timer, so the user sees this message for 4
                // seconds.
                if (GetLastCalibrationFolder(input.text))
                {
                    SceneManager.LoadScene(sceneName);
                }
                else
                {
                    ShowPopup("Utente non presente nel database!\nInserisci un ID utente valido oppure effettua la calibrazione", 4f, "error");
                }

            }
        }


        // Check if the scene name is "Exergame"
        else if (sceneName == "Exergame")
        {
            if(input.text !="")
            {
                if (GetLastCalibrationFolder(input.text))
                {
                    ChangeSceneWithButton mainMenuManager = GameObject.Find("CanvasMenu").GetComponent<ChangeSceneWithButton>();
                    // Exergame also clears isActiveCalibration in the config before loading.
                    mainMenuManager.editParamConfig("isActiveCalibration", "false");
                        
                    SceneManager.LoadScene(sceneName);
                }
                else
                {
                    ShowPopup("Utente non presente nel database!\nInserisci un ID utente valido oppure effettua la calibrazione", 4f, "error");
                }
            }
        }

        // Check if the scene name is "QuitGame"
        else if (sceneName == "QuitGame")
            {
            Debug.LogError("----> QUIT OK");
            
            // Application.Quit has no effect while running inside the Unity editor.
            Application.Quit();
            
            

        }
    }

    public void PlayScoreSound(string soundEffect)
    {
        // Each name is checked separately; an unknown name plays nothing, and only "calibr" and
        // "car" get a stop timer.
        audioSource = gameObject.GetComponent<AudioSource>();
        if (soundEffect =="calibr")
        {
            audioSource.clip = audioCalibr;

            audioSource.Play();
            // "calibr" and "car" are stopped after 1 s and 10 s, unless another sound has been
            // started since.
            StartCoroutine(StopScoreSoundAfterDelay(1f));
        }

        if (soundEffect == "score")
        {
            audioSource.clip = scoreSound;

            audioSource.Play();
        }

        if (soundEffect == "obj")
        {
            audioSource.clip = objCollected;
            
            audioSource.Play();
        }

        if (soundEffect == "car")
        {
            audioSource.clip = carStart;

            audioSource.Play();
            StartCoroutine(StopScoreSoundAfterDelay(10f));
        }

        if (soundEffect == "error")
        {
            audioSource.clip = error;

            audioSource.Play();  


        }
    }


    public void ShowPopup(string message, float delay, string messageType)
    {
        if (popupTransform != null)
        {
            GameObject popupObject = popupTransform.gameObject;
            // GetComponentInChildren also checks the popup object itself and returns the first
            // text component found.
            TMP_Text popupText = popupObject.GetComponentInChildren<TMP_Text>();
            if (popupText != null)
            {
                popupObject.SetActive(true);

                popupText.text = message;

                Color customKhaki = new Color(0.047f, 0.215f, 0.086f, 0.95f);
                Color customRedTomato = new Color(0.843f, 0.219f, 0.133f, 0.95f);

                Image popupImage = popupObject.GetComponent<Image>();
                // Only "error" and "info" set a colour; any other type keeps whatever colour the
                // popup had last.
                if (popupImage != null && messageType == "error")
                {
                    popupImage.color = customRedTomato;
                }
                else if (popupImage != null && messageType == "info")
                {
                    popupImage.color = customKhaki;
                }

                // Each call starts its own hide timer and drops the earlier one, so a newer popup
                // stays its whole delay.
                if (hidePopup != null) StopCoroutine(hidePopup);
                hidePopup = StartCoroutine(HidePopupAfterDelay(popupObject, delay));
            }
            else
            {
                Debug.LogError("Componente TMP_Text di Popup non trovato nella gerarchia degli oggetti di CanvasMenu.");
            }
        }
        else
        {
            Debug.LogError("Oggetto Popup non trovato nella gerarchia degli oggetti di CanvasMenu.");
        }
    }

    private IEnumerator HidePopupAfterDelay(GameObject popupObject, float delay)
    {
        // WaitForSeconds counts scaled time, so a zero Time.timeScale keeps the popup visible.
        yield return new WaitForSeconds(delay);

        // Nascondi il popup
        if (popupObject != null)
        {
            popupObject.SetActive(false);
        }
    }

    IEnumerator StopScoreSoundAfterDelay(float delay)
    {
        // The clip is captured before the wait and the stop happens only if that clip is still
        // assigned, so a different sound started meanwhile keeps playing.
        AudioClip clip = audioSource.clip;
        yield return new WaitForSeconds(delay);
        if (audioSource != null && audioSource.clip == clip)
        {
            audioSource.Stop();
        }
    }






    //leggi o modifica json

    public object GetCalibrValue(string getValue)
    {
        //leggi intero percorso directory
        string jsonCalibrFolder = GetConfigValue("jsonCalibrationPath").ToString();
        // The calibration file is json_calibration.json inside the folder stored as
        // jsonCalibrationPath; only the key "handType" is read, and any other key, a missing key
        // or a read or parse error yields null.
        string jsonCalibrationName = "json_calibration.json";
        string fullPath = Path.Combine(jsonCalibrFolder, jsonCalibrationName);

        try
        {
            using (StreamReader reader = new StreamReader(fullPath))
            {
                string json = reader.ReadToEnd();
                JObject obj = JObject.Parse(json);
                JToken tokenValue;
                if (getValue == "handType")
                {
                    if (obj.TryGetValue("handType", out tokenValue))
                    {
                        return tokenValue.ToString();
                    }

                }
            }
        }

        catch (Exception ex)
        {
            Debug.LogError($"Errore getValue calibration: {ex.Message}");

        }

        return null;
    }


    public object GetConfigValue(string getValue)
    {

        // Recognizes four keys; an unknown or absent key, a missing file or bad JSON all return
        // null, with read errors logged. timerCalibration is parsed to a float, the other keys
        // come back as text.
        string fullPath = Path.Combine(Application.dataPath, "json_config.json");

        try
        {
            using (StreamReader reader = new StreamReader(fullPath))
            {
                string json = reader.ReadToEnd();

                JObject obj = JObject.Parse(json);
                JToken tokenValue;


                //GETVALUE

                if (getValue == "isActiveCalibration")
                {
                    if (obj.TryGetValue("isActiveCalibration", out tokenValue))
                    {
                        return tokenValue.ToString();
                    }

                }
                else if (getValue == "timerCalibration")
                {
                    if (obj.TryGetValue("timerCalibration", out tokenValue))
                    {
                        return float.Parse(tokenValue.ToString());
                    }
                }

                else if (getValue == "jsonCalibrationPath")
                {
                    if (obj.TryGetValue("jsonCalibrationPath", out tokenValue))
                    {
                        return tokenValue.ToString();
                    }
                }

                else if (getValue == "serverIsActive")
                {
                    if (obj.TryGetValue("serverIsActive", out tokenValue))
                    {
                        return tokenValue.ToString();
                    }
                }
            }
        }

        catch (Exception ex)
        {
            Debug.LogError($"Errore getValue config: {ex.Message}");

        }

        return null;
    }

    // Metodo per modificare un valore nel JSON
    public void editParamConfig(string parameterToEdit, string newValue)
    {
        string configFilePath = Path.Combine(Application.dataPath, "json_config.json");

        // In Calibration the timer field is refreshed from the Manager's cameraManagerCalibration,
        // which must exist in that scene.
        if (nomeScenaAttuale == "Calibration")
        {
            timerCalibration = GameObject.Find("Manager").GetComponent<cameraManagerCalibration>().getTimerCalibration();
        }




        // The whole file is read, the key is set or added as a JSON string, and the file is
        // rewritten; nothing here catches errors, so a missing file or bad JSON throws to the
        // caller.
        JObject obj = JObject.Parse(File.ReadAllText(configFilePath));

        // Modifica la proprietà specificata
        obj[parameterToEdit] = newValue;

        // Serializza nuovamente l'oggetto e scrivi nel file
        string updatedJson = obj.ToString();
        File.WriteAllText(configFilePath, updatedJson);
    }


    private bool createFileSystem(string ID)
    {

        DateTime currentTime = DateTime.Now;
        // One-second resolution: the folder name is calibr_ followed by day, month, two-digit
        // year, hour, minute and second.
        string formattedDateTime = currentTime.ToString("ddMMyy_HH_mm_ss");


        string dbFolderPath = Path.Combine(Application.dataPath, "DATABASE");

        //controllo sottocartelle personali

        string userFolderPath = Path.Combine(dbFolderPath, ID);

        // Resulting layout is DATABASE/<ID>/calibr_<timestamp>.
        string calibrationFolderPath = Path.Combine(dbFolderPath, ID, "calibr_" + formattedDateTime);

        if (!Directory.Exists(dbFolderPath))
        {
            Directory.CreateDirectory(dbFolderPath);
        }

        if (!Directory.Exists(userFolderPath))
        {
            Directory.CreateDirectory(userFolderPath);
        }

        // Verifica se la cartella della calibrazione esiste, altrimenti creala
        if (!Directory.Exists(calibrationFolderPath))
        {
            Directory.CreateDirectory(calibrationFolderPath);

            // The new folder becomes jsonCalibrationPath, so GetUserID and GetCalibrValue read
            // from it next.
            editParamConfig("jsonCalibrationPath", calibrationFolderPath);
        }
        else
        {
            Debug.Log("La cartella utente Calibrazione data-ora esiste già.");
            // A same-second repeat leaves the config unchanged.
            return false;
        }


        return true;

      



    }

    /// <summary>
    /// Returns whether the ID has any calibr_ folder; on success it also writes the newest one to
    /// jsonCalibrationPath, and on each failure it shows an error popup first.
    /// </summary>
    bool GetLastCalibrationFolder(string ID)
    {
        // Costruisci il percorso completo della cartella basato sull'ID
        string dbFolderPath = Path.Combine(Application.dataPath, "DATABASE");
        string userFolderPath = Path.Combine(dbFolderPath, ID);

        // Controlla se la cartella esiste
        if (Directory.Exists(userFolderPath))
        {
            // Controlla se ci sono cartelle figlie inizianti con "calibr_"
            string[] directories = Directory.GetDirectories(userFolderPath, "calibr_*");

            if (directories.Length > 0)
            {
                // Utilizza LINQ per ordinare le cartelle per data e ottenere la più recente
                string mostRecentFolder = directories.OrderByDescending(d => new DirectoryInfo(d).CreationTime).First();

                Debug.Log($"Cartella piu recente di {ID}: " + mostRecentFolder);

                //JSON  PROPRIETA // jsonCalibrationPath = mostRecentFolder
                editParamConfig("jsonCalibrationPath", mostRecentFolder);

                return true;

            }
            else
            {
                
                ShowPopup("Nessuna cartella di calibrazione trovata per l'ID utente specificato", 5f, "error");

                Debug.Log("Nessuna cartella di calibrazione trovata per l'ID utente specificato.");

                //POPUP COMUNICA CHE QUALCOSA NON VA
                return false;
            }
        }
        else
        {
            //POPUP COMUNICA CHE QUALCOSA NON VA
            
            ShowPopup("La cartella utente non esiste nel database", 5f, "error");
            Debug.Log("La cartella utente non esiste nel database.");
            return false;
        }
    }

    public string GetUserID()
    {
        // Recovers the user ID from the stored calibration path and also stores it in username;
        // every failure returns the literal "null".
        object path = GetConfigValue("jsonCalibrationPath");

        if (path != null)
        {
            string tmpString = path.ToString();

            // For ".../DATABASE/u7/calibr_<time>", indexDB ends up at "u7", indexSuffisso at the
            // slash after it, and a length of 2 extracts "u7".
            tmpString = tmpString.Replace("\\", "/");

            int indexDB = tmpString.IndexOf("DATABASE/");

            // Verifica se l'indice di DATABASE è valido
            if (indexDB >= 0)
            {
                // Aggiungi solo se l'indice di DATABASE è valido
                indexDB += "DATABASE/".Length;
            }
            else
            {
                Debug.LogError("L'indice di 'DATABASE/' non è stato trovato.");
                return "null"; // Valore di default o gestione dell'errore
            }

            // Uses the first "/calibr_"; if it comes before the name start the length is not
            // positive and "null" is returned.
            int indexSuffisso = tmpString.IndexOf("/calibr_");

            // Verifica se gli indici sono validi
            if (indexDB >= 0 && indexSuffisso >= 0)
            {
                // Calcola la lunghezza della stringa estratta
                int lunghezzaStringa = indexSuffisso - indexDB;

                // Verifica se la lunghezza è valida
                if (lunghezzaStringa > 0)
                {
                    // Estrai la stringa desiderata
                    username = tmpString.Substring(indexDB, lunghezzaStringa);

                    
                    return username;
                }
                else
                {
                    Debug.LogError("Nome utente non valido.");
                    return "null"; // Valore di default o gestione dell'errore
                }
            }
            else
            {
                Debug.LogError("Indici non validi.");
                return "null"; // Valore di default o gestione dell'errore
            }
        }
        else
        {
            Debug.LogError("Il percorso JSON di calibrazione è null.");
            return "null"; // Valore di default o gestione dell'errore
        }
    }


   
}
