/*
 * Runs a flame trap that plays its fire particles and its Active animation, either as soon as it
 * is enabled or after a set delay once the player enters its trigger. isActivated blocks further
 * triggering until Deactive clears it.
 */
using UnityEngine;

public class FlameThrowerController : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem firePS;

    [SerializeField]
    private bool isSelfActivated;


    private Animator ani;
    private bool isActivated;
    [SerializeField]
    private float delay;

    void Start()
    {
    }

    private void OnEnable()
    {
        ani = GetComponent<Animator>();

        if (isSelfActivated)
        {
            Active();
            isActivated = true;
        }
    }

    public void Active()
    {
        ani.SetTrigger("Active");
        firePS.Play();
    }

    public void Deactive()
    {
        firePS.Stop();
        ani.SetTrigger("Deactive");
        isActivated = false;
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (isActivated)
            return;

        if(collision.gameObject.CompareTag("Player"))
        {
            // Invoke calls Active by name after delay seconds, while isActivated is set at once so
            // entries during the wait are ignored.
            Invoke("Active", delay);
            isActivated = true;
        }
    }


}
