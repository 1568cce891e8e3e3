using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each Play picks one of the clips at random and plays it through the AudioSource.
/// </summary>
public class SoundRandomizer : MonoBehaviour
{
    [SerializeField] private List<AudioClip> clips;
    [SerializeField] private AudioSource audioSource;

    public void Play()
    {
        audioSource.clip = clips[Random.Range(0, clips.Count)];
        audioSource.Play();
    }
}
