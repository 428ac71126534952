/*
 * Fires physics bodies from a muzzle point in one of two modes, chosen by shootOnSight. Start
 * collects the Rigidbody2D of every child under the second child transform into spheres. When
 * shootOnSight is off, the first Box or Sphere entering the trigger is relaunched once through
 * Shoot(rb). When it is on, the player entering starts Shoot(), an endless round-robin over
 * spheres. Grab marks one sphere by index so the loop skips it, and didShoot lets either mode
 * start only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonShooter : MonoBehaviour
{
    [SerializeField] private bool shootOnSight;

    [SerializeField] private AudioClip cannnonSFX;

    private Animator ani;
    [SerializeField]
    private List<Rigidbody2D> spheres = new List<Rigidbody2D>();

    /// <summary>
    /// Round-robin cursor into spheres; it wraps to 0 when it reaches Count.
    /// </summary>
    private int run = 0;

    [SerializeField]
    private bool canInteract = true;
    /// <summary>
    /// Index of the grabbed sphere that the loop skips; -1 matches no index, so nothing is skipped
    /// until Grab finds a match.
    /// </summary>
    private int current=-1;

    private void Start()
    {
        ani = GetComponent<Animator>();
        Transform shootPoint = transform.GetChild(1);
        for(int i=0; i<shootPoint.GetChildCount(); i++)
        {
            spheres.Add(shootPoint.GetChild(i).GetComponent<Rigidbody2D>());
        }
    }

    private bool didShoot = false;

    public IEnumerator Shoot(Rigidbody2D rb)
    {
        // Clearing motion and hiding the body before moving it means it leaves the muzzle with
        // only the impulse added below, not its old velocity or spin.
        rb.velocity = Vector2.zero;
        rb.rotation = 0f;
        rb.angularVelocity = 0f;
        rb.gameObject.active = false;
        rb.transform.position = transform.GetChild(1).position;
        ani.SetTrigger("Ready");
        yield return new WaitForSeconds(0.6f);
        SFXPlayer.Instance.PlaySFX(cannnonSFX, 0.8f);
        rb.gameObject.active = true;
        rb.AddForce(transform.right*20f, ForceMode2D.Impulse);
        yield return new WaitForSeconds(0.4f);
        ani.SetTrigger("Shoot");
     
    }

    public IEnumerator Shoot()
    {

        ani.SetTrigger("Ready");
        ani.SetBool("shootOnSight", shootOnSight);
        yield return new WaitForSeconds(0.5f);

        Vector3 pos = transform.GetChild(1).position;

        while (true)
        {
            // Example with three spheres and current 1: sphere 0 fires, run 1 is skipped with a
            // one-frame wait, sphere 2 fires, and run wraps to 0.
            if (run == current) { run++;
                if (run >= spheres.Count)
                {
                    run = 0;
                }
                yield return null;
               continue; }
            Rigidbody2D rb = spheres[run];
            run++;
            if (run >= spheres.Count)
            {
                run = 0;
            }
            rb.velocity = Vector2.zero;
            rb.rotation = 0f;
            rb.angularVelocity = 0f;
            rb.gameObject.active = false;
            rb.transform.position = pos;
            yield return new WaitForSeconds(0.5f);
            SFXPlayer.Instance.PlaySFX(cannnonSFX, 0.8f);
            rb.gameObject.active = true;
            rb.AddForce(transform.right * 30f, ForceMode2D.Impulse);

        }
    }

    public void Grab(Rigidbody2D rb)
    {
        if (!canInteract)
            return;
        for(int i=0; i<spheres.Count; i++)
        {
            if (spheres[i].Equals(rb))
            {
                current = i;
                break;
            }
        }
    }

    public void StartShooting()
    {
        // Setting didShoot here stops a later trigger entry from starting a second loop.
        didShoot = true;
        StartCoroutine(Shoot());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (didShoot)
            return;
        if (!shootOnSight)
        {
            if (collision.gameObject.name.Contains("Box") || collision.gameObject.name.Contains("Sphere"))
            {
                didShoot = true;
                StartCoroutine(Shoot(collision.GetComponent<Rigidbody2D>()));
            }
        }else        if (collision.gameObject.name.Contains("Player"))
            {
                didShoot = true;
                StartCoroutine(Shoot());
            }
    }
}
