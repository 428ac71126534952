/*
 * Drives one large laser object that starts hidden with its damage collider off. Active shows it
 * at a given vertical position, plays the charge sound and fires the Animator's "Active" trigger.
 * It also schedules a camera shake 1.8 seconds later.
 */
using UnityEngine;

public class BigLaserController : MonoBehaviour
{
    [SerializeField] SpriteRenderer laserSR;

    [SerializeField] ParticleSystem[] ps;

    [SerializeField] AudioClip chargeSFX;

    private Transform _transform;
    BoxCollider2D damageZone;
    Animator ani;
    [SerializeField] float chargeTime = 2f;
    [SerializeField] float activeTime = 3f;

    public static BigLaserController Instance
    {
        get; set;
    }

    void Start()
    {
        Instance = this;
        ani = GetComponent<Animator>();
        _transform = transform;

        damageZone = GetComponent<BoxCollider2D>();

        damageZone.enabled = false;
        // Start has already set Instance before hiding, so Active can still be reached through it.
        gameObject.active = false;
    }

    void Deactive()
    {
        gameObject.active = false;
    }

    public void Active(float pos)
    {
        // Calls made while the laser is visible are ignored, so a charge cannot restart.
        if (gameObject.active) return;

        gameObject.active = true;
        _transform.localPosition = new Vector3(0, pos);

        SFXPlayer.Instance.PlaySFX(chargeSFX, 1);
        ani.SetTrigger("Active");
        // Invoke finds the method by its string name, so renaming Shake without updating this
        // string makes the call silently not run.
        Invoke("Shake", 1.8f);
    }

    void Shake()
    {
        CameraShake.Instance.Shake(0.1f, 2.3f);
    }

    void ActiveParticle(int index)
    {
        // The index must be within ps, or this throws.
        ps[index].Play();
    }

    void DeactiveParticle(int index)
    {
        ps[index].Stop();
    }
}
