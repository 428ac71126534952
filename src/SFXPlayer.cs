using UnityEngine;

/// <summary>
/// Plays one-shot sound effects through the AudioSource on its object.
/// </summary>
public class SFXPlayer : MonoBehaviour
{
    public static SFXPlayer Instance { get; set; }

    private AudioSource source;

    private void Awake()
    {
        Instance = this;
        source = GetComponent<AudioSource>();
    }

    public void PlaySFX(AudioClip clip, float volume)
    {
        source.PlayOneShot(clip, volume);
    }
}
