using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System.Linq;

public class basketCounter : MonoBehaviour
{

    private int eggCounter = 0;                                                     //Contatore delle uova nel cesto in cui si depositano
    private int milkCounter = 0;                                                    //Contatore del latte nel cesto in cui si depositano
    private int cherryCounter = 0;                                                  //Contatore delle ciliegie nel cesto in cui si depositano


    private int numEggs;                                                            //Numero effettivo di uova che devono essere depositate
    private int numMilk;                                                            //Numero effettivo di latte che deve essere depositata
    private int numCherry;                                                          //Numero effettivo di ciliegie che devono essere depositate


    private int cameraPos;                                                          //Posizione corrente della telecamera


    [SerializeField] private TMP_Text num;                                          //Testo che deve essere mostrato nel caso in cui si depositi il giusto oggetto

    private bool switchTask = false;                                                //Variabile che indica il cambio di posizione della telecamera

    /// <summary>
    /// An object already in this set is ignored by OnTriggerEnter, so re-entering the trigger never
    /// counts it twice.
    /// </summary>
    private HashSet<GameObject> countedObjects = new HashSet<GameObject>();         //HashSet con tutti gli oggetti che sono stati depositati. In questo modo, deponendo 
                                                                                    //lo stesso oggetto più volte, non si hanno comportamenti inappropriati.

    private bool first = true;                                                      //Flag che viene utilizzato per indicare quando è la prima volta con oggetti di colore bianco


    /// <summary>
    /// Filled in name order 1 to 12 in Start. A missing name is skipped, which shortens the list
    /// and shifts every later item down by one index.
    /// </summary>
    private List<GameObject> eggCompleted = new List<GameObject>();                 //Lista che contiene le uova che devono comparire nel cesto nel caso in cui venga raggiunto
                                                                                    //il corretto punteggio

    private List<GameObject> cherryCompleted = new List<GameObject>();              //Lista che contiene le ciliegie che devono comparire nel cesto nel caso in cui venga raggiunto
                                                                                    //il corretto punteggio

    private string handType;


    //Metodo chiamato automaticamente all'inizio dell'esecuzione
    public void Start()
    {

        switchTask = false;
        handType = GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().GetCalibrValue("handType").ToString();
        
  
        // Runs before the loop below because GameObject.Find only returns active objects, so the
        // basket eggs must be moved while still active, before they are hidden.
        if (handType.Contains("L") && this.gameObject.name == "eggChest")
        {
            GameObject.Find("eggCestino (1)").transform.position = new Vector3(-203.16f, 1.78f, -208.5f);
            GameObject.Find("eggCestino (2)").transform.position = new Vector3(-200.7f, 1.78f, -207.3f);
            GameObject.Find("eggCestino (3)").transform.position = new Vector3(-202.1f, 1.78f, -206.9f);
            GameObject.Find("eggCestino (4)").transform.position = new Vector3(-203.59f, 1.78f, -206.93f);
            GameObject.Find("eggCestino (5)").transform.position = new Vector3(-204.18f, 1.78f, -205.71f);
            GameObject.Find("eggCestino (6)").transform.position = new Vector3(-202.83f, 1.78f, -205.7f);
            GameObject.Find("eggCestino (7)").transform.position = new Vector3(-201.5f, 1.78f, -205.7f);
            GameObject.Find("eggCestino (8)").transform.position = new Vector3(-202.1f, 1.78f, -206.9f);
            GameObject.Find("eggCestino (9)").transform.position = new Vector3(-202.1f, 1.78f, -208f);
            GameObject.Find("eggCestino (10)").transform.position = new Vector3(-202.97f, 1.78f, -204.36f);
            GameObject.Find("eggCestino (11)").transform.position = new Vector3(-201.55f, 1.78f, -204.5f);
            GameObject.Find("eggCestino (12)").transform.position = new Vector3(-201.02f, 1.78f, -208.53f);
        }

        if (this.gameObject.name == "eggChest")
        {

            // Basket eggs start hidden and are revealed one per deposit in OnTriggerEnter.
            for (int i = 1; i <= 12; i++)
            {
                GameObject egg = GameObject.Find($"eggCestino ({i})");
                if (egg != null)
                {
                    egg.SetActive(false);
                    eggCompleted.Add(egg);
                }
            }

        }

        if (this.gameObject.name == "cherryChest")
        {

            for (int i = 1; i <= 12; i++)
            {
                GameObject cherry = GameObject.Find($"cherryCestino ({i})");
                if (cherry != null)
                {
                    cherry.SetActive(false);
                    cherryCompleted.Add(cherry);
                }
            }

        }


    }

    //Metodo chiamato automaticamente a ogni frame
    public void Update()
    {

        // Targets are read again every frame, so changes made by randomValues take effect on the
        // next trigger check.
        numEggs = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(0);                   //Ottenimento del numero massimo di uova da trasportare
        numMilk = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(1);                   //Ottenimento del numero massimo di latte da trasportare
        numCherry = GameObject.Find("Manager").GetComponent<randomValues>().getMaxScore(2);                 //Ottenimento del numero massimo di ciliegie da trasportare

        cameraPos = GameObject.Find("Manager").GetComponent<cameraManager>().getCameraPos();                //Posizione corrente della telecamera


        // At camera position 2 the label shows milkCounter, which this class only changes through
        // setMilkCounter.
        if (cameraPos == 2 )
        {

            num.text = num.ToString();                                                                      //Mostro il punteggio sul cesto
            num.text = milkCounter.ToString();

        }


        //Nel caso in cui sia stato raggiunto il punteggio massimo per il latte e la posizione della telecamera è 2
        //allora si passa alla posizione successiva della telecamera
        if (cameraPos == 2 && milkCounter == numMilk && first && this.gameObject.name == "table")
        {
            first = false;
            GameObject.Find("Manager").GetComponent<playAudio>().setAudioCond(false);
            switchTask = true;
        }



    }

    //Metodo che viene chiamato automaticamente quando si entra nella zona di deposito
   public void OnTriggerEnter(Collider other)
   {

        if (other.gameObject.CompareTag("Egg") && !countedObjects.Contains(other.gameObject) && this.gameObject.name == "eggChest") //Si deposita l'uovo
        {
            // The object is recorded before it is hidden, so the same instance cannot be counted
            // again if it is later reactivated.
            countedObjects.Add(other.gameObject);
            other.gameObject.SetActive(false);                                                              //L'uovo viene eliminato
            eggCounter++;                                                                                   //Si aumenta il numero di uova nel cesto
            // The nth egg counted shows element n-1 of eggCompleted, so the first egg reveals
            // "eggCestino (1)". Counting more eggs than that list holds throws
            // ArgumentOutOfRangeException.
            eggCompleted[eggCounter - 1].SetActive(true);
            GameObject.Find("Spawner").GetComponent<spawnerObject>().decreaseEggCount();                    //Viene fatta comparire un nuovo oggetto uovo
            // Clears the flag on Point (0) to Point (20). All 21 must exist and be active, or Find
            // returns null and the call throws.
            for(int i = 0; i < 21; i++)
            {
                GameObject.Find("Point (" + i.ToString() + ")").GetComponent<grabObject>().isGrabbed = false;
            }
            GameObject.Find("handCenter").GetComponent<grabObject>().setIsGrabbed(false);                   //Ci si segna che l'oggetto è stato depositato, quindi si può afferrare di nuovo
            num.text = num.ToString();
            num.text = eggCounter.ToString();

            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("obj");
        }

        if (other.gameObject.CompareTag("Cherry") && !countedObjects.Contains(other.gameObject) && this.gameObject.name == "cherryChest")    //Si deposita la ciliegia
        {
            countedObjects.Add(other.gameObject);
            other.gameObject.SetActive(false);                                                              //La ciliegia viene eliminata
            cherryCounter++;                                                                                //Si aumenta il numero di ciliegie nel cestino
            // Same rule as for eggs: cherryCounter must not exceed the number of entries in
            // cherryCompleted.
            cherryCompleted[cherryCounter - 1].SetActive(true);
            GameObject.Find("Spawner").GetComponent<spawnerObject>().decreaseCherryCount();                 //Viene fatta comparire una nuova ciliegia

            for(int i = 0; i < 21; i++)                                                                     //Si segna che la ciliegia è stata depositata, perciò può essere presa di nuovo
            {
                GameObject.Find("Point (" + i.ToString() + ")").GetComponent<grabObject>().isGrabbed = false;
            }

            GameObject.Find("Point (4)").GetComponent<grabObject>().setIsGrabbed(false);
            

            num.text = num.ToString();
            num.text = cherryCounter.ToString();

            GameObject.Find("Manager").GetComponent<ChangeSceneWithButton>().PlayScoreSound("obj");
        }



        //Caso in cui venga raggiunto il punteggio massimo di uova
        if (eggCounter == numEggs)
        {   
            GameObject.Find("Manager").GetComponent<playAudio>().setAudioCond(true);
            switchTask = true;
        }


        //Caso in cui venga raggiunto il punteggio massimo di ciliegie
        if (cherryCounter == numCherry)
        {
            first = true;
            GameObject.Find("Manager").GetComponent<playAudio>().setAudioCond(false);
            switchTask = true;
        }

    }


    //Metodi getter e setter

    public int getEggCounter()
    {
        return eggCounter;
    }

    public int getMilkCounter()
    {
        return milkCounter;
    }

    public int getCherryCounter()
    {
        return cherryCounter;
    }

    public void setNum(string num)
    {
        this.num.text = num;
    }

    public void setEggCounter(int num)
    {
        this.eggCounter = num;
    }

    public void setMilkCounter(int num)
    {
        this.milkCounter = num;
    }

    public void setCherryCounter(int num)
    {
        this.cherryCounter = num;
    }

    /// <summary>
    /// Find skips inactive objects, so this only hides basket eggs that are currently shown. It
    /// does not change eggCounter or countedObjects.
    /// </summary>
    public void resetEgg()
    {
        for (int i = 1; i <= 12; i++)
        {
            GameObject egg = GameObject.Find($"eggCestino ({i})");
            if (egg != null)
            {
                egg.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Like resetEgg, this leaves cherryCounter and countedObjects unchanged.
    /// </summary>
    public void resetCherry()
    {
        for (int i = 1; i <= 12; i++)
        {
            GameObject cherry = GameObject.Find($"cherryCestino ({i})");
            if (cherry != null)
            {
                cherry.SetActive(false);
            }
        }
    }

    public bool isActiveSwitchTask()
    {
        return switchTask;
    }

    /// <summary>
    /// switchTask stays true until a caller clears it here. Within this class only Start resets it.
    /// </summary>
    public void setSwitchTask(bool flag)
    {
        this.switchTask = flag;
    }

    public void setFirst(bool flag)
    {
        this.first = flag;
    }



}
