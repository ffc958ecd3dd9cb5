/*
 * Plays the fight's sound effects as one-shots: each method fires its preset clip on the shared
 * Source, except Laugh, which picks a random clip and plays it on the source it is given.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;
    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SoundManager>();
            }
            return _instance;
        }
    }

    public AudioSource Source;
    public AudioClip DeathClip;
    public AudioClip TakeClip;
    public AudioClip ThrowLightClip;
    public AudioClip ThrowHeavyClip;
    public AudioClip[] LaughClips;

    public void Death()
    {
        Source.PlayOneShot(DeathClip);
    }

    public void Take()
    {
        Source.PlayOneShot(TakeClip);
    }

    public void ThrowLight()
    {
        Source.PlayOneShot(ThrowLightClip);
    }

    public void ThrowHeavy()
    {
        Source.PlayOneShot(ThrowHeavyClip);
    }

    /// <summary>
    /// A random laugh on the laughing fighter's own source.
    /// </summary>
    public void Laugh(AudioSource source)
    {
        // The int overload of Random.Range excludes its upper bound, so with 3 clips the index is
        // 0, 1 or 2.
        source.PlayOneShot(LaughClips[Random.Range(0, LaughClips.Length)]);
    }
}
