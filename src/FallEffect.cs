using UnityEngine;

// Throws its bubble off at initialAngle and initialVelocity, lets it fall, and destroys it below lowerLimit.
public class FallEffect : MonoBehaviour
{
    public float gravity;
    public float initialAngle;
    public float initialVelocity;
    public float lowerLimit;
    float _vx;
    float _vy;

    void Start()
    {
        _vx = initialVelocity * Mathf.Cos(initialAngle * Mathf.Deg2Rad);
        _vy = initialVelocity * Mathf.Sin(initialAngle * Mathf.Deg2Rad);
    }

    void Update()
    {
        _vy -= gravity * Time.deltaTime;
        transform.MoveBy(_vx * Time.deltaTime, _vy * Time.deltaTime, 0f);
        if (transform.position.y < lowerLimit)
        {
            Destroy(gameObject);
        }
    }
}
