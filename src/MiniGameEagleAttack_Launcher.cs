/*
 * Aims and fires the player's launcher. Update turns touch drags in the lower part of the screen
 * into an aim angle, and Fire either shoots at once or first switches element type and shoots 0.2
 * seconds later. Balls come from a flat pool, two per type, and each shot tries both: a launch
 * shakes the launcher, while an empty pair fades its light. Input stays off until the game
 * controller or SetActive enables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniGameEagleAttack_Launcher : MonoBehaviour {
    public static MiniGameEagleAttack_Launcher Instance { get; set; }
    [SerializeField]
    private Transform ballHolder;
    private List<MiniGameEagleAttack_Ball> ballList = new List<MiniGameEagleAttack_Ball>();
    [SerializeField]
    private SpriteRenderer lightLauncherSR, laserLauncherSR, currentElement;
    [SerializeField]
    private Transform launcherTransforms, elementTop;
    private int currentType;
    [SerializeField]
    private Sprite[] elementSprites;
    [SerializeField]
    private AudioClip fireSFX, noBallSFX, reloadSFX;
    private bool isActivated, isChanging;
    [SerializeField]
    private Color[] lightColors;
    private float dragTimer;
    /// <summary>
    /// oy is the up reference for aim angles, and direction holds the shot rotation as Euler angles
    /// with only z set.
    /// </summary>
    private Vector3 firstPos, lastPos, oy = new Vector3(0, 1), direction = Vector3.zero;
    private int ballIndex;
    private bool canShoot, knockBackBool;
    private Camera cam;
    private bool laserMoved;
    private float timer = 0.2f;

    void Start () {
        Instance = this;
        for (int i = 0; i < ballHolder.childCount; i++)
        {
            Transform clump = ballHolder.GetChild(i);
            for (int j = 0; j < clump.childCount; j++)
            {
                ballList.Add(clump.GetChild(j).GetComponent<MiniGameEagleAttack_Ball>());
            }
        }
        cam = Camera.main;
        StartCoroutine(WaitForGameStart());
        ChangeType(0);
    }

    public void SetActive(bool active)
    {
        isActivated = active;
    }

    IEnumerator WaitForGameStart()
    {
        Transform _transform = transform;
        _transform.localPosition = new Vector3(0, -5.513f);
        yield return new WaitForSeconds(2);
        MiniGameEagleAttack_GameController gc = MiniGameEagleAttack_GameController.Instance;
        while (!gc.IsGameStarted())
            yield return null;
        yield return new WaitForSeconds(0.5f);
        // Rises 0.05 per frame from -5.513 until it reaches -3.42, then snaps there.
        while (_transform.localPosition.y < -3.42f)
        {
            _transform.localPosition += new Vector3(0, 0.05f);
            yield return null;
        }
        _transform.localPosition = new Vector3(0, -3.42f);
    }

    public void ActiveLauncher()
    {
        isActivated = true;
    }

    public void ChangeType(int type)
    {
        // A change already running wins: the request is dropped and currentType keeps its value.
        if (isChanging)
            return;
        isChanging = true;
        StartCoroutine(Change(type));        
    }

    IEnumerator Change(int type)
    {
        currentType = type;
        Color c = lightColors[type];
        // From scale 0, nine steps of 0.1 pass 0.8608, so a swap takes about eighteen frames,
        // while the light moves 20% toward the new type's color each frame.
        while (elementTop.localScale.x < 0.8608002f)
        {
            elementTop.localScale += new Vector3(0.1f, 0.1f);
            lightLauncherSR.color = Color.Lerp(lightLauncherSR.color, c, 0.2f);
            yield return null;
        }
        elementTop.localScale = new Vector3(0.8608002f, 0.8608002f, 1);
        currentElement.sprite = elementSprites[currentType];
        while (elementTop.localScale.x > 0)
        {
            elementTop.localScale -= new Vector3(0.1f, 0.1f);
            lightLauncherSR.color = Color.Lerp(lightLauncherSR.color, c, 0.2f);
            yield return null;
        }
        elementTop.localScale = new Vector3(0, 0, 1);
        isChanging = false;
    }

    public void DeactiveCannon(int type)
    {
    }

    void Check()
    {        
        float force = 2.5f;
        int total = ballHolder.childCount;
        int index, i;
        // Each type owns two consecutive pool entries, so type 1 tries balls 2 and 3.
        index = currentType * 2;
        total = index + 2;
        bool canLaunch = false;
        for (i = index; i < total; i++)
        {
            if (ballList[i].Active(force, direction))
            {
                canLaunch = true;
                break;
            }
        }
        if (!canLaunch)
        {
            SFXPlayer.Instance.PlaySFX(noBallSFX, 1);
            StartCoroutine(LightOut(currentType));
        }
        else
        {
            StartCoroutine(LauncherKnockBack(currentType));
            SFXPlayer.Instance.PlaySFX(fireSFX, 0.9f);
        }
    }

    IEnumerator LightOut(int type)
    {
        // Starts only from a light at or above half alpha, so repeated empty shots don't restart
        // the fade.
        if (lightLauncherSR.color.a < 0.5f)
            yield break;
        Color c = new Color(0, 0, 0, 0.078431375f);
        while (lightLauncherSR.color.a > 0)
        {
            // Only alpha drops, by 0.0784 a frame; from 1 it takes 13 frames and ends near -0.02,
            // which the line after the loop pins to 0.
            lightLauncherSR.color -= c;
            yield return null;
        }
        lightLauncherSR.color = new Color(lightLauncherSR.color.r, lightLauncherSR.color.g, lightLauncherSR.color.b, 0);
    }

    public IEnumerator LightOn(int type)
    {
        if (lightLauncherSR.color.a > 0.5f)
            yield break;
        SFXPlayer.Instance.PlaySFX(reloadSFX, 0.9f);
        Color c = new Color(0, 0, 0, 0.078431375f);
        while (lightLauncherSR.color.a < 1)
        {
            lightLauncherSR.color += c;
            yield return null;
        }
        lightLauncherSR.color = new Color(lightLauncherSR.color.r, lightLauncherSR.color.g, lightLauncherSR.color.b, 1);
    }


    IEnumerator LauncherKnockBack(int currentType)
    {
        // One knock-back runs at a time: each half moves 0.1 a frame for 0.05 seconds, and the
        // saved position is restored because the two halves may run different frame counts.
        if (knockBackBool)
            yield break;
        knockBackBool = true;
        float timer = 0.05f;
        Vector3 def = launcherTransforms.localPosition;
        while (timer > 0)
        {
            launcherTransforms.localPosition -= new Vector3(0, 0.1f);
            timer -= Time.deltaTime;
            yield return null;
        }
        timer = 0.05f;
        while (timer > 0)
        {
            launcherTransforms.localPosition += new Vector3(0, 0.1f);
            timer -= Time.deltaTime;
            yield return null;
        }
        launcherTransforms.localPosition = def;
        knockBackBool = false;
    }

    private void Update()
    {
        if (!isActivated || Time.timeScale == 0)
            return;
        if (timer > 0)
            timer -= Time.deltaTime;
        int touchCount = Input.touchCount;
        if (touchCount > 0)
        {
            for (int i = 0; i < touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                Vector3 pos = t.position;
                // Only touches below 331 pixels from the screen bottom aim the launcher.
                if (pos.y < 331)
                {
                    if (t.phase == TouchPhase.Began)
                    {
                    }
                    if (t.phase == TouchPhase.Moved)
                    {
                        // The reference point lies 2 units along the launcher's right axis and is
                        // compared with the finger in screen pixels.
                        Vector3 startPos = launcherTransforms.position + launcherTransforms.right * 2f;
                        firstPos = Camera.main.WorldToScreenPoint(startPos);
                        lastPos = pos;
                        Vector3 newDir = new Vector3(-lastPos.x + firstPos.x, -lastPos.y + firstPos.y);
                        // Aim changes only while the finger is below the reference, and the shot
                        // points from the finger through it, so a finger straight below gives
                        // angle 0.
                        if (firstPos.y >= lastPos.y)
                        {
                            direction.z = Vector3.Angle(oy, newDir);
                            // Vector3.Angle is unsigned, so the angle is negated when the shot
                            // leans right, matching Unity's counterclockwise positive z.
                            if (firstPos.x > lastPos.x)
                                direction.z = -direction.z;
                            if (!laserMoved)
                            {
                                laserMoved = true;
                                MiniGameEagleAttack_GameController.Instance.LauncherActive();
                            }
                            // The +90 turns the launcher's right axis onto the aim, moving 30% of
                            // the way each frame.
                            launcherTransforms.localEulerAngles = Vector3.Lerp(launcherTransforms.localEulerAngles, direction + new Vector3(0, 0, 90), 0.3f);
                        }
                    }
                }
            }
        }
    }    

    public void Fire(int type)
    {
        if (timer > 0)
            return;
        timer = 0.2f;
        // A type switch delays the shot by 0.2 seconds so that Check uses the new currentType, and
        // it lengthens the cooldown to 0.5 seconds.
        if (currentType != type)
        {
            ChangeType(type);
            Invoke("Check", 0.2f);
            timer = 0.5f;
        }
        else
            Check();
    }
}
