/*
 * Serializable records of per-order results: a list of entries, each with an order number, a score
 * and one record per task for eggs, milk, cherries and the delivery map. Times, timestamps and
 * each task's completion flag are kept as strings, and counts as ints.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ScoreData
{
    /// <summary>
    /// Starts empty rather than null, so entries can be added straight away.
    /// </summary>
    public List<ScoreEntry> listaOrdini = new List<ScoreEntry>();
}

[System.Serializable]
public class ScoreEntry
{
    public int numeroOrdine;
    public int punteggioOttenuto;
    public EggData egg;
    public MilkData milk;
    public CherryData cherry;
    public DeliveryMapData mappaConsegnaOrdine;
}

[System.Serializable]
public class EggData
{
    public string taskCompletato;
    public int UovaPrese;
    public int UovaRichieste;
    public int UovaCadute;
    public string tempoImpiegatoTask;
    public string timestampEgg_start;
}

[System.Serializable]
public class MilkData
{
    public string taskCompletato;
    public int BottiglieRiempite;
    public int BottiglieRichieste;
    public string tempoImpiegatoTask;
    public string timestampMilk_start;
}

[System.Serializable]
public class CherryData
{
    public string taskCompletato;
    public int CiliegiePrese;
    public int CiliegieRichieste;
    public int CiliegieCadute;
    public string tempoImpiegatoTask;
    public string timestampCherry_start;
}

[System.Serializable]
public class DeliveryMapData
{
    public bool ordineConsegnato;
    public int usciteDiStrada;
    public string tempoImpiegatoTask;
    public string timestampMap_start;
}
