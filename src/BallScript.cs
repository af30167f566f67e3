/*
 * Moves a fired ball at a fixed speed. Touching a trigger removes one tower piece and the ball,
 * and hitting an "Engel"-tagged collider ends the game.
 */
using UnityEngine;

public class BallScript : MonoBehaviour
{
    Rigidbody _rigidbody;
    float speed = 10;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    public void Init(Vector3 dir)
    {
        // Normalizing gives a speed of 10 whatever the length of dir.
        _rigidbody.velocity = dir.normalized * speed;
    }

    private void OnTriggerEnter(Collider other)
    {
        GameController.instance.DestroyParca();
        Destroy(gameObject);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Engel"))
        {
            GameController.instance.GameOver();
        }
    }
}
