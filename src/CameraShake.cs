using UnityEngine;

/// <summary>
/// Jiggles its transform by up to the given amount for the given time in scaled time, then puts it
/// back where it was.
/// </summary>
public class CameraShake : MonoBehaviour
{
    public static CameraShake Instance { get; set; }

    private Transform _transform;
    private Vector3 restPosition;
    private float amount;
    private float timer;

    private void Awake()
    {
        Instance = this;
        _transform = transform;
    }

    public void Shake(float amount, float duration)
    {
        if (timer <= 0)
        {
            restPosition = _transform.localPosition;
        }
        this.amount = amount;
        timer = duration;
    }

    private void Update()
    {
        if (timer <= 0)
        {
            return;
        }

        timer -= Time.deltaTime;
        if (timer > 0)
        {
            _transform.localPosition = restPosition + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount));
        }
        else
        {
            _transform.localPosition = restPosition;
        }
    }
}
