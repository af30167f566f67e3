/*
 * Rotates one ring about its up axis each frame once started, either spinning continuously or
 * swinging back and forth. A speed below 1 in magnitude hides the ring instead of rotating it.
 */
using UnityEngine;

public class Blocks : MonoBehaviour
{
    Transform _transform;
    public bool canRotate;
    public float speed;
    public bool isFullyRotating;
    public float toTurnDegree;

    private void Awake()
    {
        _transform = GetComponent<Transform>();
    }

    void Update()
    {
        if (canRotate)
        {
            if (!isFullyRotating)
            {
                // PingPong of time times |speed| runs from 0 to 360 and back, shifted by
                // toTurnDegree. For example, a speed of 30 at 4 seconds gives 120 minus the
                // offset.
                float yeniY = Mathf.PingPong(Time.time * Mathf.Abs(speed),360) - toTurnDegree;
                _transform.localEulerAngles = new Vector3(0, yeniY, 0);        
            }
            else
            {
                // The sign of speed sets the direction, in degrees per second.
                _transform.Rotate(Vector3.up,speed * Time.deltaTime);
            }
        }
    }

    public void StartRotation(float speed, bool isFullyRotating = true, float toTurnDegree = 0)
    {
        this.isFullyRotating = isFullyRotating;
        this.toTurnDegree = toTurnDegree;
        this.speed = speed;
        // The fields are stored before this check, so continueRotation later sees the same low
        // speed.
        if (Mathf.Abs(speed) < 1)
        {
            _transform.gameObject.SetActive(false);
            canRotate = false;
            return;
        }
        
        canRotate = true;
        _transform.gameObject.SetActive(true);
    }

    public void StopRotation()
    {
        canRotate = false;
        _transform.gameObject.SetActive(false);
    }

    public void continueRotation()
    {
        // A ring hidden by a speed below 1 stays hidden.
        if (Mathf.Abs(speed) < 1)
            return;
        canRotate = true;
        _transform.gameObject.SetActive(true);
    }

    public void SetPosition(Vector3 position)
    {
        _transform.position = position;
    }
}
