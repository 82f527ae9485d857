using UnityEngine;

public class RotateStand : MonoBehaviour
{
    private float rotSpeed = 10.0f;

    // Update is called once per frame
    void Update()
    {
        // Negative up axis, so the stand turns clockwise seen from above, at 10 degrees per second
        // regardless of frame rate.
        transform.Rotate(-Vector3.up * rotSpeed * Time.deltaTime);

    }
}
