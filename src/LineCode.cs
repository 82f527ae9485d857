/*
 * Draws a line each frame from origin to destination using the LineRenderer on the same object,
 * set to 0.1 width at both ends in Start; isActive decides whether the renderer is enabled.
 */
using UnityEngine;

public class LineCode : MonoBehaviour
{
    LineRenderer lineRenderer;
    public Transform origin;
    public Transform destination;
    private bool isActive;

    // Start is called before the first frame update
    void Start()
    {
        isActive = true;
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.startWidth = 0.1f;
        lineRenderer.endWidth = 0.1f;

    }

    // Update is called once per frame
    void Update()
    {
        if (isActive == true)
        {
            lineRenderer.SetPosition(0, origin.position);
            lineRenderer.SetPosition(1, destination.position);
            lineRenderer.enabled = true;
        }
        else 
        {
            lineRenderer.enabled = false;
        }
    }
}
