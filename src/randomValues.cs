/*
 * Keeps the per-order targets of 10 eggs, 5 milk bottles and 10 cherries in maxScore, whose
 * inspector array needs at least three slots: 0 eggs, 1 milk, 2 cherries. Start raises actOrder to
 * 2, and Update refills the targets and advances actOrder whenever cameraManager's order count
 * reaches it.
 */
using UnityEngine;
using System;

public class randomValues : MonoBehaviour
{
    System.Random random = new System.Random();
    int numEgg;
    int numMilk;
    int numCherry;
    int actOrder = 1;
    int egg = 10;
    int milk = 5;
    int cherry = 10;
    [SerializeField] int[] maxScore;

    void Start()
    {
        numEgg = egg;
        numMilk = milk;
        numCherry = cherry;
        maxScore[0] = numEgg;
        maxScore[1] = numMilk;
        maxScore[2] = numCherry;


        actOrder++;

    }

    // Update is called once per frame
    void Update()
    {
        int order = GameObject.Find("Manager").GetComponent<cameraManager>().getCountOrders();
        if (actOrder == order)
        {
            numEgg = egg;
            numMilk = milk;
            numCherry = cherry;
            maxScore[0] = numEgg;
            maxScore[1] = numMilk;
            maxScore[2] = numCherry;
            actOrder++;
        }
    }

    public int getMaxScore(int index)
    {
        return maxScore[index];
    }
}
