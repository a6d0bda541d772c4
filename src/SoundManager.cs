using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public void PlaySoundDeal() { }
    public void PlayPass() { }
    public void PlayWinSound() { }
    public void PlayLoseSound() { }
}
