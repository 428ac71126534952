/*
 * A launcher projectile that, when idle, resets to its parent's origin, turns to the given Euler
 * angles and gets an impulse of force times 20 along its up axis, so a force of 2.5 gives 50.
 */
using UnityEngine;

public class MiniGameEagleAttack_Ball : MonoBehaviour {
    private Transform _transform;
    private Rigidbody2D rb;

    void Start () {
    }
	
	public bool Active(float force, Vector3 dir)
    {
        if (_transform == null)
        {
            _transform = transform;
            rb = GetComponent<Rigidbody2D>();
        }
        // Returning false for a ball already in flight lets the caller try the next one.
        if (gameObject.active)
            return false;
        gameObject.SetActive(true);
        _transform.localPosition = Vector3.zero;
        _transform.localEulerAngles = dir;
        Launch(force);
        return true;
    }

    void Launch(float force)
    {
        rb.velocity = Vector3.zero;
        rb.angularVelocity = 0;
        rb.AddForce(_transform.up * force * 20, ForceMode2D.Impulse);
    }
}
