using System.Collections;
using UnityEngine;

/// <summary>
/// Shoots a ball at the stack it aims at on each tap, and walks from platform to platform.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;
    public GameObject ball;
    /// <summary>
    /// How far short of the next platform's point the player stops.
    /// </summary>
    public float distanceToTarget = 4;
    Vector3 startPosition;
    Vector3 target;
    bool canShoot;

    private void Awake()
    {
        instance = this;
        startPosition = transform.position;
    }

    public void GoToStartPosition()
    {
        canShoot = false;
        transform.position = startPosition;
        target = PlatformController.instance.point1.position;
    }

    public void StartGame()
    {
        canShoot = true;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && canShoot && GameController.CanShoot && GameController.gameState == GameState.InGame)
        {
            GameObject _ball = Instantiate(ball);
            _ball.transform.position = transform.position;
            _ball.GetComponent<BallScript>().Init(new Vector3(target.x, transform.position.y, target.z) - transform.position);
        }
    }

    public void GoToPoint(Vector3 target, Vector3 from)
    {
        StartCoroutine(Walk(target, from));
    }

    /// <summary>
    /// Walks for a second to the spot distanceToTarget short of target on the line from `from`.
    /// </summary>
    IEnumerator Walk(Vector3 target, Vector3 from)
    {
        Vector3 start = transform.position;
        Vector3 end = target - (target - from).normalized * distanceToTarget;
        end.y = start.y;
        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            transform.position = start + (end - start) * t;
            yield return null;
        }
        transform.position = end;
        this.target = target;
        GameController.instance.PlayerReachedPoint();
    }
}
