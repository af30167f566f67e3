/*
 * Turns the stage anchor points about y, and shows the third platform only when its angle is not
 * zero.
 */
using UnityEngine;

public class PlatformController : MonoBehaviour
{
    public Transform point1;
    public Transform point2;
    public Transform point3;
    public GameObject lastStage;
    
    public static PlatformController instance;

    private void Awake()
    {
        instance = this;
    }

    public void SetPlatforms(float angle2, float angle3 = 0)
    {
        point1.localEulerAngles = new Vector3(0, angle2, 0);
        point2.localEulerAngles = new Vector3(0, angle3, 0);

        lastStage.SetActive(true);
        Debug.Log("angle: " + angle3);
        // An angle of exactly 0 hides the third platform, as happens for a two-stage level.
        if (angle3 == 0)
        {
            Debug.Log("girdi mi");
            lastStage.SetActive(false);
        }
    }
}
