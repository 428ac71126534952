/*
 * Animates a set of gears. Gear 0 gets a short spin-and-grow burst on each Spin call and then
 * shrinks back to its resting size. The other gears rotate all the time, at a speed that Spin
 * raises and Update then lets decay. Spin plays a random wind-up clip through SFXPlayer and resets
 * the burst and decay state that Update reads each frame.
 */
using UnityEngine;

public class BackGroudController : MonoBehaviour
{
    public Transform[] _transformGear;
    [SerializeField] Transform text;
    float rotateSpeed = 0.2f;
    float scale;

    [SerializeField] AudioClip[] windUpSFX;
    
    bool isSpinning;
    Vector3 vel;
    Vector3 velGear0;
    float delta;
    float degreeGear0;
    float deltaGear0;

    float timer;
    public static BackGroudController Instance
    {
        get; set;
    }

    void Start()
    {
        Instance = this;

        vel.z = rotateSpeed;
        // Gear 0's resting x scale, cached as the floor for the shrink phase.
        scale = _transformGear[0].localScale.x;
    }

    public void Spin()
    {
        SFXPlayer.Instance.PlaySFX(windUpSFX[Random.Range(0, windUpSFX.Length)], 0.2f);

        rotateSpeed = 3f;
        delta = 0;
        
        degreeGear0 = 0f;
        deltaGear0 = 0f;
        velGear0.z = 3f;

        isSpinning = true;
    }

    void Update()
    {
        if (Time.timeScale == 0) return;

        // The burst runs while the accumulated angle is below 60. Before any Spin, velGear0.z is
        // 0, so neither branch runs. After Spin, the per-frame step grows 3.1, 3.2, … and the sum
        // passes 60 after 16 frames (61.6), so gear 0 grows 0.16.
        if (deltaGear0 < 60 && velGear0.z != 0)
        {
            velGear0.z += 0.1f;
            _transformGear[0].localEulerAngles += velGear0;

            _transformGear[0].localScale += new Vector3(0.01f, 0.01f);
            if (text != null) text.localScale += new Vector3(0.01f, 0.01f);
            deltaGear0 += velGear0.z;

            timer += Time.deltaTime;
        } else if (deltaGear0 >= 30)
        {
            timer = 0;
            velGear0.z = 0;
            // Shrinks 0.025 per frame while above the cached scale; after a 0.16 growth that takes
            // about 7 frames.
            if (_transformGear[0].localScale.x > scale)
            {
                _transformGear[0].localScale -= new Vector3(0.025f, 0.025f);
                if (text != null) text.localScale -= new Vector3(0.025f, 0.025f);
            }
        }

        // Decay starts at 3 with a step that grows 0, 0.005, 0.01, …, so the speed falls slowly at
        // first. It drops to 0.2 or below after about 34 frames and then stays wherever it lands.
        if (rotateSpeed > 0.2f)
        {
            rotateSpeed -= delta;
            delta += 0.005f;
            vel.z = rotateSpeed;
        }

        // Index 0 is skipped, so gear 0 turns only during its burst.
        for (int i = 1; i < _transformGear.Length; i++)
            _transformGear[i].localEulerAngles += vel;
    }
}
