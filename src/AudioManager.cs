/*
 * Plays looping background music on one source and sound effects through a growing pool of extra
 * AudioSource components on the same object, and keeps a single instance alive across scene loads.
 * Clips are looked up by asset name in the two inspector arrays. An effect takes a free source
 * from the queue, or a new one if the queue is empty, and a coroutine puts that source back after
 * the clip's length, so several effects can overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    public AudioSource bgmSource;
    public List<AudioSource> sfxSources = new List<AudioSource>();
    public int initialSfxSourceCount = 5;
    private Queue<AudioSource> availableSfxSources = new Queue<AudioSource>();
    public AudioClip[] bgmClips;
    public AudioClip[] sfxClips;

    void Awake()
    {
        // The first instance claims the static slot and survives scene changes; any later copy,
        // such as one in a reloaded scene, destroys its own object.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            InitializeSFXSources();

            if (bgmSource == null)
            {
                bgmSource = gameObject.AddComponent<AudioSource>();
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void InitializeSFXSources()
    {
        for (int i = 0; i < initialSfxSourceCount; i++)
        {
            CreateNewSFXSource();
        }
    }

    void CreateNewSFXSource()
    {
        // Each pooled source is a component on this object; it goes into sfxSources so volume
        // changes reach it, and into the queue as free.
        AudioSource source = gameObject.AddComponent<AudioSource>();
        if (sfxSources.Count > 0) source.volume = sfxSources[0].volume; // the effects volume last set
        sfxSources.Add(source);
        availableSfxSources.Enqueue(source);
    }

    public void PlayBGM(string bgmName)
    {
        AudioClip clip = GetClip(bgmClips, bgmName);
        if (clip != null)
        {
            if (bgmSource.isPlaying)
            {
                bgmSource.Stop();
            }
            bgmSource.clip = clip;
            bgmSource.loop = true;
            bgmSource.Play();
        }
    }

    public void StopBGM()
    {
        if (bgmSource.isPlaying)
        {
            bgmSource.Stop();
        }
    }

    public void PlaySFX(string sfxName)
    {
        AudioClip clip = GetClip(sfxClips, sfxName);
        if (clip != null)
        {
            AudioSource source = GetAvailableSFXSource();
            if (source != null)
            {
                source.PlayOneShot(clip);
                StartCoroutine(ReturnSFXSourceToPool(source, clip.length));
            }
        }
    }

    AudioSource GetAvailableSFXSource()
    {
        if (availableSfxSources.Count > 0)
        {
            // First in, first out: the source that was returned longest ago is reused first.
            return availableSfxSources.Dequeue();
        }
        else
        {
            // With every source busy the pool grows by one, so an effect is not dropped for lack
            // of a source; the new source is enqueued and then dequeued at once.
            CreateNewSFXSource();
            return availableSfxSources.Dequeue();
        }
    }

    IEnumerator ReturnSFXSourceToPool(AudioSource source, float delay)
    {
        // Waits the clip's length in scaled time, so while Time.timeScale is zero the source stays
        // out of the queue until time resumes.
        yield return new WaitForSeconds(delay);
        availableSfxSources.Enqueue(source);
    }

    AudioClip GetClip(AudioClip[] clips, string name)
    {
        // Linear search by name: when names repeat the first match wins, and a miss logs a warning
        // and returns null, which the play methods treat as nothing to play.
        foreach (var clip in clips)
        {
            if (clip.name == name)
            {
                return clip;
            }
        }
        Debug.LogWarning("Clip not found: " + name);
        return null;
    }

    public void SetBGMVolume(float volume)
    {
        bgmSource.volume = volume;
    }

    /// <summary>
    /// Changes the sources that exist now; sources created later by pool growth take the same
    /// volume.
    /// </summary>
    public void SetSFXVolume(float volume)
    {
        foreach (var source in sfxSources)
        {
            source.volume = volume;
        }
    }
}
