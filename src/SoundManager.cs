/*
 * A static instance set in Awake lets any script call the four public methods, each of which
 * passes one clip to Play. Play reads the sound preference on every call, so turning sound off
 * takes effect at once.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds unless the sound preference is off.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource source;
    public AudioClip deal, pass, win, lose;

    void Awake()
    {
        instance = this;
    }

    public void PlaySoundDeal()
    {
        Play(deal);
    }

    public void PlayPass()
    {
        Play(pass);
    }

    public void PlayWinSound()
    {
        Play(win);
    }

    public void PlayLoseSound()
    {
        Play(lose);
    }

    void Play(AudioClip clip)
    {
        if (Tools.GetBoolPlayerPref(Key.sound))
        {
            source.PlayOneShot(clip);
        }
    }
}
