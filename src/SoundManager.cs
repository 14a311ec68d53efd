/*
 * Plays each of the two assigned clips once through one shared AudioSource; the component is
 * reachable through the static instance set in Awake.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource audioSource;
    public AudioClip boughtSound, buttonSwitchSound;

    void Awake()
    {
        instance = this;
    }

    public void PlayBoughtSound()
    {
        audioSource.PlayOneShot(boughtSound);
    }

    public void PlayButtonSwitchSound()
    {
        audioSource.PlayOneShot(buttonSwitchSound);
    }
}
