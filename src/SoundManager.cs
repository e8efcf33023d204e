using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sound effects through this object's AudioSource. clips holds one clip per SoundEnum
/// value, in the enum's order.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public enum SoundEnum
    {
        SFX_OTHERSTATE,
        SFX_RISENORMAL,
        SFX_RISEBEST,
    }

    public static SoundManager Instance { get; private set; }

    public List<AudioClip> clips;

    private void Awake()
    {
        Instance = this;
    }

    public void PlaySound(SoundEnum sound)
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        audioSource.clip = clips[(int)sound];
        audioSource.Play();
    }
}
