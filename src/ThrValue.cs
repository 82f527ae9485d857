/// <summary>
/// Serializable holder for a hand-type string and six named float values.
/// </summary>
[System.Serializable]
public class ThrValue
{
    public string handType;
    public float refDistance;
    public float open;
    public float close;
    public float tap;
    public float FE;
    public float PS;
}
