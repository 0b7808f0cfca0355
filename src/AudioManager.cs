/*
 * Plays each clip once through one AudioSource shared by the single static instance.
 */
using UnityEngine;

public class AudioManager
{
    public static readonly AudioManager Instance = new AudioManager();
    readonly AudioSource source = new AudioSource();

    public void Play(AudioClip clip)
    {
        source.PlayOneShot(clip);
    }
}
