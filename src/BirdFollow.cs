/*
 * Drives a bird that follows the player. Start registers the bird's index with GameController and
 * picks its sprites by that index. Active eases the bird to the player's position, copies mass,
 * gravity and velocity from a given body, and turns on wall checking. Once active, Update casts a
 * short ray each frame and reverses direction on walls. Fly, Set, Dead and Escape act only after
 * the shared delay, so the bird trails the player's actions by that time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdFollow : MonoBehaviour
{
    Rigidbody2D rb;
    Transform _transform;

    [SerializeField] SpriteRenderer sr;

    bool isActivated;
    [SerializeField] Sprite[] deadSprites;
    [SerializeField] Sprite[] playerSprites;
    [SerializeField] Sprite[] flapSprites;
    Sprite flapSprite;
    Sprite normalSprite;

    /// <summary>
    /// Selects the entry in playerSprites, flapSprites and deadSprites, so it must be in range for
    /// all three.
    /// </summary>
    [SerializeField] int index;


    int chapter;
    float velX = 125;
    float delay;
    float velY;

    Vector3 begin;
    Vector3 mousePos;
    Vector3 toPos;
    float delta;
    bool isHolding;

    int accelerateSpeed;
    Vector3 temp;

    Vector3 velocity = Vector3.zero;
    float moveSensitivity = 0.5f;

    bool check;

    bool isFlapping;

    public static BirdFollow Instance
    {
        get; set;
    }

    void Start()
    {
        Instance = this;

        _transform = transform;

        rb = GetComponent<Rigidbody2D>();

        GameController.Instance.SetBird(index);

        
        
        sr.sprite = playerSprites[index];
        flapSprite = flapSprites[index];
        normalSprite = sr.sprite;
    }

    /// <summary>
    /// t reaches 1 after timeToMove seconds, but each step lerps from the current position, so the
    /// motion eases in. The final assignment snaps exactly onto pos, and only then does physics
    /// take over again.
    /// </summary>
    IEnumerator Hold(Vector3 pos)
    {
        float t = 0;
        float timeToMove = 0.5f;

        while (t < 1)
        {
            t += Time.deltaTime / timeToMove;
            _transform.position = Vector3.Lerp(_transform.position, pos, t);
            yield return null;
        }
        _transform.position = pos;
        rb.isKinematic = false;
    }

    public void Active(Vector3 pos, Rigidbody2D rb, Vector3 velocity, int vel)
    {
        // The pos argument is replaced by the player's current position.
        pos = PlayerController.Instance.transform.position;
        float accelerate = 0f;

        delay = 0.5f;
       
        

        StartCoroutine(Hold(pos));
        this.rb.isKinematic = true;

        this.rb.velocity = Vector2.zero;
        this.rb.mass = rb.mass;
        this.rb.gravityScale = rb.gravityScale;
        this.rb.velocity = velocity;
        // vel acts as a direction sign: -1 turns 125 into -125 and mirrors the sprite's x scale.
        velX = velX * vel;
        _transform.localScale = new Vector3(vel * _transform.localScale.x, 1, 1);
        _transform.localEulerAngles = Vector3.zero;

        isActivated = true;
    }

    void Update()
    {
        if (Time.timeScale == 0) return;
        if (!isActivated) return;
        Raycast();
    }

    void Raycast()
    {
        // A 0.4-unit ray along the sign of velX, masked to the Wall layer only.
        RaycastHit2D rayHit = Physics2D.Raycast(_transform.position, new Vector2(1 * velX, 0), 0.4f, 1 << LayerMask.NameToLayer("Wall"));

        if (rayHit.collider != null)
        {
            velX = -velX;

            // The sprite for index 5 is not mirrored on a bounce.
            if (index != 5)
                _transform.localScale = new Vector3(-_transform.localScale.x, 1, 1);
        }
        
    }

    void Move()
    {
        velocity.x = velX * Time.deltaTime;
        // Upward speed is capped at 5, while falling speed is left as is.
        velocity.y = Mathf.Min(rb.velocity.y, 5);

        rb.velocity = velocity;
    }

    void Accelerating()
    {
        // The counter drains by 2 per call. While it stays above 35, velX rises by 2 up to 150;
        // after that it falls by 2 down to 125. For example, from 40, three calls add 6 and later
        // calls take it back.
        if (accelerateSpeed > 0)
        {
            accelerateSpeed -= 2;

            if (accelerateSpeed > 35)
            {
                velX += 2;
                velX = Mathf.Min(velX, 150);
            } else
            {
                velX -= 2;
                velX = Mathf.Max(velX, 125);
            }
        }
    }

    public void Fly()
    {
        Invoke("Flap", delay);
    }

    public void Set(Vector3 pos, Vector3 vel, int dir)
    {
        // An inactive bird is frozen in place instead of being moved.
        if (!isActivated)
        {
            rb.isKinematic = true;
            rb.velocity = Vector2.zero;
        } else StartCoroutine(SetPositionAndVelocity(pos, vel, dir));
        
    }

    IEnumerator SetPositionAndVelocity(Vector3 pos, Vector3 vel, int dir)
    {
        yield return new WaitForSeconds(delay);
        // dir sets which way the bird faces while keeping the scale's size.
        _transform.localScale = new Vector3(dir * Mathf.Abs(_transform.localScale.x), 1, 1);
        _transform.position = pos;
        rb.velocity = vel;
    }

    void Flap()
    {
        if (!isActivated) return;
        // The isFlapping flag stops overlapping flap animations from starting.
        if (!isFlapping)
        {
            isFlapping = true;
            StartCoroutine(FlapAnimation());
        }
    }

    IEnumerator FlapAnimation()
    {
        // Four 0.1-second frames alternate flap, normal, flap, normal. The loop stops early if the
        // bird is deactivated.
        for (int i = 0; i < 4; i++)
        {
            if (!isActivated) yield break;
            if (i % 2 == 0) sr.sprite = flapSprite;
            else sr.sprite = normalSprite;
            yield return new WaitForSeconds(0.1f);
        }
        isFlapping = false;
        if (isActivated) sr.sprite = normalSprite;
        else sr.sprite = deadSprites[index];
    }

    void DoneFlap()
    {
        sr.sprite = normalSprite;
    }

    public void Resurect()
    {
        
    }

    public IEnumerator Dead()
    {
        yield return new WaitForSeconds(delay);
        isActivated = false;
        // Freeing all constraints and pushing at a random point within one unit of the centre
        // makes the body tumble. The collider is turned off so the body no longer collides.
        rb.constraints = RigidbodyConstraints2D.None;
        rb.AddForceAtPosition(new Vector3(0, 0.5f), _transform.position + new Vector3(Random.RandomRange(-1f, 1f), Random.RandomRange(-1f, 1f)), ForceMode2D.Impulse);
        GetComponent<BoxCollider2D>().enabled = false;
        sr.sprite = deadSprites[index];
    }

    public void Escape()
    {
        StartCoroutine(FadeOut());
    }

    /// <summary>
    /// Alpha drops 0.025 per frame, so the fade lasts 40 frames. Meanwhile the bird shrinks toward
    /// 0.3 and drifts toward a point 0.35 higher, at world x 0.2.
    /// </summary>
    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(delay);
        Color alpha = new Color(1, 1, 1, 1);
        Vector3 to = _transform.position;
        Vector3 toScale = new Vector3(0.3f, 0.3f, 1);
        to.y += 0.35f;

        sr.sprite = deadSprites[index];
        to.x = 0.2f;

        while (alpha.a > 0)
        {
            sr.color = alpha;
            alpha.a -= 0.025f;

            _transform.localScale = Vector3.Lerp(_transform.localScale, toScale, 0.02f);
            _transform.position = Vector3.Lerp(_transform.position, to, 0.1f);
            

            yield return null;
        }
    }
}
