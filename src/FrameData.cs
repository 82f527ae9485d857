/*
 * Serializable containers for one frame of hand data: hand type, gesture, scale factor, and a list
 * of numbered landmarks whose coordinates are stored as strings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Landmark{
    public string landmarkNumber;
    public string x;
    public string y;
    public string z;
}

[System.Serializable]
public class FrameData{
    public string handType;
    public string gesture;
    public string scaleFactor;
    public List<Landmark> landmarkList = new List<Landmark>();
}
