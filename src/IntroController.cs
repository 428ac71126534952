using UnityEngine;

/// <summary>
/// The intro scene: the eagle's attack hurts the bird.
/// </summary>
public class IntroController : MonoBehaviour
{
    public static IntroController Instance { get; set; }

    [SerializeField]
    private Transform bird;

    [SerializeField]
    private AudioClip hurtSFX;

    private void Awake()
    {
        Instance = this;
    }

    public void BirdHurt()
    {
        EffectController.Instance.BlowEffectFeather(bird.localPosition);
        CameraShake.Instance.Shake(0.1f, 0.3f);
        SFXPlayer.Instance.PlaySFX(hurtSFX, 1);
    }
}
