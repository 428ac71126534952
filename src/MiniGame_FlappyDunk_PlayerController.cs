/*
 * Drives the FlappyDunk bird. It picks sprites from the stored PlayerIndex and waits for the game
 * controller to call Active; after that it moves right each frame at a speed boosted by flaps and
 * lifts on a tap or space. Physics stays kinematic until the intro shrink in Ready finishes, and
 * isActivated gates input, movement and collision handling. Touching a Spike or Spike2 tag starts
 * DeadFX, which ends the round through the game controller after 1.8 s; Resurect later puts the
 * bird back 8 units behind where it died. Step and Heart triggers report passes to the block
 * generator and pickups to the game controller.
 */
using System.Collections;
using UnityEngine;

public class MiniGame_FlappyDunk_PlayerController : MonoBehaviour
{
    public static MiniGame_FlappyDunk_PlayerController Instance { get; set; }

    private Rigidbody2D rb;
    private Transform _transform;
    private Transform currentParent;

    private float velY;
    [SerializeField] private SpriteRenderer sr;
    
    private bool isActivated;

    [SerializeField] private Sprite[] deadSprites;
    [SerializeField] private Sprite[] playerSprites;
    [SerializeField] private Sprite[] flapSprites;
    private Sprite flapSprite;
    private Sprite normalSprite;
    private int index;

    [SerializeField] private ParticleSystem blowPS;
    private Camera cam;
    [SerializeField] private AudioClip flapSFX;
    [SerializeField] private AudioClip deadSFX;
    [SerializeField] private AudioClip deadSFX2;
    [SerializeField] private AudioClip hitSFX;
    [SerializeField] private AudioClip passSFX;

    Vector3 velocity = Vector3.zero;
    float moveSensitivity = .5f;
    private bool isInvinsibled;
    private bool canAcclerate;
    private bool isSideScroll;
    private void Start()
    {
        // Any failure while reading components or sprites, such as a stored index past the sprite
        // arrays, falls back to loading the "Game" scene.
        try
        {
            cam = Camera.main;
            Instance = this;
            _transform = transform;
            currentParent = _transform.parent;
            rb = GetComponent<Rigidbody2D>();
            // Kept kinematic so gravity does not act before Ready finishes.
            rb.isKinematic = true;



            index = PlayerPrefs.GetInt("PlayerIndex", 0);
            sr.sprite = playerSprites[index];

            flapSprite = flapSprites[index];
            normalSprite = sr.sprite;

            SetSideScroll();
        }
        catch
        {
            Debug.Log("ERROR PLAYER CONTROLLER");
            Application.LoadLevel("Game");
        }

        Debug.Log("PLAYER CONTROLLER");
    }
    
    /// <summary>
    /// Starts at 50 instead of the field default of 125 and lets flaps accelerate.
    /// </summary>
    public void SetSideScroll()
    {
        isSideScroll = true;
        velX = 50;
        SetAccelerate(true);
    }

    public void SetAccelerate(bool can)
    {
        canAcclerate = can;
    }
    public Vector3 GetPosition()
    {
        return _transform.position;
    }

    public void Active()
    {
        StartCoroutine(Ready());
    }

    /// <summary>
    /// Each frame shrinks the scale by a growing step (0, 0.005, 0.01, ...) until it is at most 1
    /// while easing the rotation toward zero, then snaps both exactly.
    /// </summary>
    IEnumerator Ready()
    {
        yield return new WaitForSeconds(.3f);
        float vel = 0;
        if (index >= 10)
        {
            isInvinsibled = true;
        }

        while (_transform.localScale.x > 1)
        {
            _transform.localScale -= new Vector3(vel, vel);
            vel += 0.005f;
            _transform.localEulerAngles = Vector3.Lerp(_transform.localEulerAngles, Vector3.zero, 0.1f);
            yield return null;
        }

        //using trial effect
        int currentEffect = PlayerPrefs.GetInt("EFFECT_CurrentBirdEffect", -1);
        // currentEffect was read before a trial is cleared, so a trial effect still plays this
        // round while its flags are reset for the next.
        if (PlayerPrefs.GetInt("EFFECT_IsUsingTrial", 0) == 1)
        {
            PlayerPrefs.SetInt("EFFECT_IsUsingTrial", 0);
            PlayerPrefs.SetInt("EFFECT_CurrentBirdEffect", -1);
            PlayerPrefs.SetInt("EFFECT_BirdEffect" + currentEffect, 0);
            PlayerPrefs.SetInt("EFFECT_EffectFreeTrial" + currentEffect, -1);
        }


        if (PlayerPrefs.GetInt("EFFECT_BirdEffectTrial", 0) == 0)
        {
            PlayerPrefs.SetInt("EFFECT_BirdEffectTrial", -1);
        }

        if (currentEffect != -1)
        {
            // effectPS needs an entry for every effect index; entries in effectPS2 may be null.
            effectPS[currentEffect].Play();
            if (effectPS2[currentEffect] != null)
            {
                effectPS2[currentEffect].Play();
            }
        }

        _transform.localScale = Vector3.one;
        _transform.localEulerAngles = Vector3.zero;
        rb.isKinematic = false;
        isActivated = true;
    }

    private Vector3 mousePos, toPos;
    private float delta;
    private Vector3 begin;
    private bool isHolding;
    private int accelerateSpeed;

    [SerializeField] private ParticleSystem[] effectPS;
    [SerializeField] private ParticleSystem[] effectPS2;

    private void Update()
    {
        // A paused game skips input and movement entirely.
        if (Time.timeScale == 0) return;
        if (!isActivated) return;

        Accelerating();
        Move();

        if (Input.GetButtonDown("Fire1") || Input.GetKeyDown("space"))
        {
            Flap();
        } 
    }

    private float velX=125;
    private void Move()
    {
        
        // Horizontal speed is set directly each frame: a velX of 50 gives 0.825 units/s and the
        // cap of 175 gives about 2.89. Vertical speed keeps the physics value but is capped at 5
        // going up.
        velocity.x = velX * 0.0165f;

        velocity.y = Mathf.Min(rb.velocity.y, 5);

        rb.velocity = velocity;
       
    }

    /// <summary>
    /// Counted in frames, not seconds: a flap sets 140 and each frame removes 2. While the
    /// remainder stays above 35 (52 frames), velX gains 10 up to 175; for the last 18 frames it
    /// loses 5 down to 0, so a single flap from 50 ends at 175 − 90 = 85.
    /// </summary>
    void Accelerating()
    {
        if (accelerateSpeed > 0)
        {
            accelerateSpeed-=2;
            if (accelerateSpeed > 35)
            {
                velX += 10;
                velX = Mathf.Min(velX, 175);
            }
            else
            {
                velX -= 5;
                velX = Mathf.Max(velX, 0);
            }
        }
    }

    private bool isFlapping;

    void Flap()
    {
        SFXPlayer.Instance.PlaySFX(flapSFX,0.05f);
        // The impulse adds to the current upward speed, which Move caps at 5 on the next frame.
        Vector3 newVelocity = new Vector3(0f, 17f);
        if (canAcclerate)
        {
            accelerateSpeed = 140;
        }
        rb.AddForce(newVelocity, ForceMode2D.Impulse);
        // Only one flap animation runs at a time, but every tap still pushes the bird.
        if (!isFlapping)
        {
            isFlapping = true;
            StartCoroutine(FlapAnimation());
        }
    }

    /// <summary>
    /// Alternates the flap and normal sprites every 0.1 s for four steps and stops early if the
    /// bird dies. At the end it shows the normal or the dead sprite to match the bird's state.
    /// </summary>
    IEnumerator FlapAnimation()
    {
        for (int i = 0; i < 4; i++)
        {
            if (isActivated)
            {
                if (i % 2 == 0)
                {
                    sr.sprite = flapSprite;
                }
                else
                {
                    sr.sprite = normalSprite;
                }
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                isFlapping = false;
                yield break;
            }
            
        }

        isFlapping = false;
        if (isActivated)
        {
            sr.sprite = normalSprite;
        }
        else
        {
            sr.sprite = deadSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
        }
        
    }

    void DoneFlap()
    {
        sr.sprite = normalSprite;
    }

    public void Resurect()
    {
        // Physics stays off while the bird is placed; WaitForActive turns it back on.
        rb.simulated = false;

        sr.enabled = true;
        _transform.SetParent(currentParent);
        int currentEffect = PlayerPrefs.GetInt("EFFECT_CurrentBirdEffect", -1);
        if (currentEffect != -1)
        {
            effectPS[currentEffect].Play();
            if (effectPS2[currentEffect] != null)
            {
                effectPS2[currentEffect].Play();
            }
        }
        isActivated = true;
        _transform.localEulerAngles = Vector3.zero;
        // Example: a death at x = 100 puts the bird at x = 92, y = 0 and the camera at x = 84.
        lastPosBeforeDie.y = 0;
        lastPosBeforeDie.x-=8;
        _transform.position = lastPosBeforeDie;
        MiniGame_FlappyDunk_CameraFlow.Instance.transform.position = new Vector3(_transform.position.x, 0, 0);
        MiniGame_FlappyDunk_CameraFlow.Instance.transform.position -= new Vector3(8, 0, 0);
        // DeadFX removed the rotation freeze for the tumble, so it is restored here.
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.velocity = Vector2.zero;
        GetComponent<CircleCollider2D>().enabled = true;
        sr.sprite = playerSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
        StartCoroutine(WaitForActive());

    }

    /// <summary>
    /// After one second, waits out any frame in which Fire1 was just pressed, then restarts the
    /// camera and physics.
    /// </summary>
    IEnumerator WaitForActive()
    {
        yield return new WaitForSeconds(1f);
        while (Input.GetButtonDown("Fire1"))
        {
            yield return null;
        }
        MiniGame_FlappyDunk_CameraFlow.Instance.Active();
        rb.simulated = true;
    }

    private bool canKill = true;
    Vector3 lastPosBeforeDie = default(Vector3);
    float timer = .5f;

    void ResetKill()
    {
        canKill = true;
    }
    public void Dead()
    {
        // Ignored once dead, so several spike contacts start only one DeadFX.
        if (!isActivated) return;
        rb.constraints = RigidbodyConstraints2D.None;
        StartCoroutine(DeadFX());
    }

    IEnumerator DeadFX()
    {
        CameraShake.Instance.Shake(0.1f, 0.35f);
        MiniGame_FlappyDunk_CameraFlow.Instance.Deactive();
        SFXPlayer.Instance.PlaySFX(deadSFX, 0.8f);
        isActivated = false;
        rb.constraints = RigidbodyConstraints2D.None;
        // An upward impulse at a random point up to one unit off the centre sets the body
        // spinning.
        rb.AddForceAtPosition(new Vector3(0, .5f), _transform.position + new Vector3(Random.RandomRange(-1f, 1f), Random.RandomRange(-1f, 1f)), ForceMode2D.Impulse);
        sr.sprite = deadSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
        lastPosBeforeDie = _transform.position;
        yield return new WaitForSeconds(1.8f);
        // If the bird was revived during the wait, the rest of the death sequence is skipped.
        if (isActivated) yield break;
        sr.enabled = false;
        EffectController.Instance.BlowEffect4(_transform.position);
        MiniGame_FlappyDunk_GameController.Instance.GameOver();

        //stop trial effect
        int currentEffect = PlayerPrefs.GetInt("EFFECT_CurrentBirdEffect", -1);
        if (currentEffect != -1)
        {
            effectPS[currentEffect].Stop();
            if (effectPS2[currentEffect] != null)
            {
                effectPS2[currentEffect].Stop();
            }
        }

        Color b = new Color(1, 1, 1, 1);
        Color t = new Color(1, 1, 1, 0);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!isActivated) return;

        if (canKill)
        {
            if (collision.gameObject.CompareTag("Spike") || collision.gameObject.CompareTag("Spike2"))
            {
                Dead();
            }

        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!isActivated) return;

        // Step and Heart triggers are handled before the kill check, so they never kill.
        if (collision.CompareTag("Step"))
        {
            MiniGame_FlappyDunk_BlockGenerator.Instance.Pass();
            SFXPlayer.Instance.PlaySFX(passSFX, 1);
        }
        else if(collision.CompareTag("Heart"))
        {
            collision.gameObject.active = false;
            MiniGame_FlappyDunk_GameController.Instance.CollectConcrate();
            SFXPlayer.Instance.PlaySFX(passSFX, 1);
        }
        else if (canKill)
        {
            if (collision.gameObject.CompareTag("Spike") || collision.gameObject.CompareTag("Spike2"))
            {
                Dead();
            }

        }
    }
}
