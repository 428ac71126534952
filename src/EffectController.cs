/*
 * Plays pooled visual effects at given local positions through the Instance set in Start. Each
 * pooled method scans its array and uses the first particle system that is not playing, or the
 * first inactive explosion object. A call made while every entry is busy therefore shows nothing.
 * BlowEffect plays a gem burst and a blow burst together.
 */
using UnityEngine;

public class EffectController : MonoBehaviour
{
    public static EffectController Instance
    {
        get; set;
    }


    [SerializeField]
    private ParticleSystem[] blowPS, gemPS;

    [SerializeField]
    private ParticleSystem[] feathers;

    [SerializeField]
    private ParticleSystem blow2PS;

    [SerializeField]
    private GameObject speedLine;

    [SerializeField]
    private GameObject[] explodeFX;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
   
    }


    public void BlowEffectFeather(Vector3 pos)
    {
        for (int i = 0; i < feathers.Length; i++)
        {
            if (!feathers[i].isPlaying)
            {
                feathers[i].Play();
                feathers[i].transform.localPosition = pos;
                break;
            }
        }

    }

    public void BlowEffectBoom(Vector3 pos, float scale)
    {
        for (int i = 0; i < explodeFX.Length; i++)
        {
            // An explosion counts as free when its GameObject is inactive; scale applies to x and
            // y, with z kept at 1.
            if (!explodeFX[i].active)
            {
                explodeFX[i].active = true;
                explodeFX[i].transform.localPosition = pos;
                explodeFX[i].transform.localScale = new Vector3(scale, scale, 1f);
                break;
            }
        }
    }

    public void BlowEffect4(Vector3 pos)
    {

        // Uses the fixed fifth entry, so blowPS needs at least five systems, and restarts that
        // system even if it is already playing.
        blowPS[4].Play();
        blowPS[4].transform.localPosition = pos;

    }

    public void BlowEffect2(Vector3 pos)
    {
        for (int i = 0; i < blowPS.Length; i++)
        {
            if (!blowPS[i].isPlaying)
            {
                blowPS[i].Play();
                blowPS[i].transform.localPosition = pos;
                break;
            }
        }

    }


    public void BlowEffect3(Vector3 pos)
    {


        // The single blow2PS system is restarted at the new spot on each call.
        blow2PS.Play();
        blow2PS.transform.localPosition = pos;

    }


    public void BlowEffect(Vector3 pos)
    {
        GemEffect(pos);
        for (int i = 0; i < blowPS.Length; i++)
        {
            if (!blowPS[i].isPlaying)
            {
                blowPS[i].Play();
                blowPS[i].transform.localPosition = pos;
                break;
            }
        }
    }

    public void GemEffect(Vector3 pos)
    {
        for (int i = 0; i < gemPS.Length; i++)
        {
            if (!gemPS[i].isPlaying)
            {
                gemPS[i].Play();
                gemPS[i].transform.localPosition = pos;
                break;
            }
        }
    }


    public void ActiveSpeedLine()
    {
        speedLine.active = true;
    }

    public void DeactiveSpeedLine()
    {
        speedLine.active = false;
    }
}
