/*
 * Plays named sound effects and controls the music volume. Awake gives each Sound entry its own
 * AudioSource with that entry's clip and settings. PlaySound and StopSound act on those sources at
 * once. QueueSound adds to a list that the LoopSoundPlaying coroutine, started in Start, drains
 * one entry at a time while playing is true. Music starts on musicS and moves to musicL once
 * musicS stops, and the drone's VolumeChange input drives VolumeLoop, which sets both music
 * sources to the same volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [NonReorderable]
    public Sound[] sounds;
    public bool playing;
    [SerializeField] private AudioSource musicS;
    [SerializeField] private AudioSource musicL;
    /// <summary>
    /// Makes the switch from musicS to musicL happen once; without it, Update would re-enable
    /// musicL every frame once musicS is disabled and no longer playing.
    /// </summary>
    private bool swapped;
    /// <summary>
    /// Keeps a single VolumeLoop running. Update sets it when the loop starts, and the loop clears
    /// it as its last step.
    /// </summary>
    private bool changingVolume;
    /// <summary>
    /// Read fresh in Update every frame, so the running VolumeLoop coroutine always sees the live
    /// input value rather than the one that started it.
    /// </summary>
    private float volumeChange;
    [SerializeField] private ControlsManager controlsManager;
    private Controls controls;
    public List<Sound> queue = new List<Sound>();

    private void Start()
    {
        controls = controlsManager.rootControls;
        StartCoroutine(LoopSoundPlaying());
    }
    private void Update()
    {
        if(!musicS.isPlaying && !swapped)
        {
            swapped = true;
            musicL.enabled = true;
            musicS.enabled = false;
        }
        volumeChange = controls.Drone.VolumeChange.ReadValue<float>();
        // Input must pass 0.5 in either direction, so a light touch on an analog axis does not
        // start a volume change.
        if(Mathf.Abs(volumeChange) > 0.5f && !changingVolume)
        {
            StartCoroutine(VolumeLoop());
            changingVolume = true;
        }
    }
    /// <summary>
    /// Adjusts the volume in three stages. First, one immediate step of volumeChange × 0.01 (full
    /// input gives ±0.01). Next, a hold delay of up to 0.5 s, which ends early if the input is
    /// released. While the input is still held after that, the volume changes by volumeChange / 5
    /// per second, so full input takes 5 s to go from 0 to 1. Finally the volume is rounded to two
    /// decimals.
    /// </summary>
    private IEnumerator VolumeLoop()
    {
        // musicL.volume serves as the base for both sources; ChangeVolume keeps them equal, so
        // either would give the same value.
        ChangeVolume(musicL.volume + volumeChange * 0.01f);
        float count = 0;
        while(count < 0.5f)
        {
            if(Mathf.Abs(volumeChange) > 0.5f)
            {
                yield return null;
                count += Time.deltaTime;
            }else
            {
                break;
            }
        }
        // Skipped when the hold delay ended by release, since the input is then already at or
        // below the threshold.
        while(Mathf.Abs(volumeChange) > 0.5f)
        {
            ChangeVolume(musicL.volume + volumeChange * Time.deltaTime/5);
            yield return null;
        }
        // Rounds to hundredths, e.g. 0.4567 becomes 0.46, before the loop lets a new change start.
        ChangeVolume(Mathf.Round(100 * musicL.volume)/100);
        changingVolume = false;
    }
    public void ChangeVolume(float newVolume)
    {
        // Clamping to 0–1 keeps repeated steps from pushing the volume out of range. Both sources
        // get the same value, so the switch to musicL keeps the level.
        newVolume = Mathf.Clamp01(newVolume);
        musicS.volume = newVolume;
        musicL.volume = newVolume;
    }
    public void QueueSound(string soundName)
    {
        // While playing is false, requests are dropped rather than held for later.
        if(playing)
        {
            try{
            Sound s = System.Array.Find(sounds, sound => sound.name == soundName);
            // The queue holds at most 16 entries; later requests are dropped until it drains. A name
            // with no sound queues nothing.
            if(s != null && queue.Count < 16){queue.Add(s);}
            }catch{}
        }
    }
    /// <summary>
    /// Runs for the object's lifetime. Every 0.02 s it plays at most one queued sound, so a burst
    /// is spread out; a full queue of 16 takes about 0.32 s to drain.
    /// </summary>
    public IEnumerator LoopSoundPlaying()
    {
        while(true)
        {
            if(playing)
            {
            try{
            // The pitch is saved and restored around Play so that the random offsets do not add up
            // over repeated plays of the same sound.
            float clipPitch = queue[0].source.pitch;
            queue[0].source.pitch += Random.Range(-queue[0].pitchRandomness,queue[0].pitchRandomness);
            queue[0].source.Play();
            queue[0].source.pitch = clipPitch;
            // An empty queue throws at the first read above, and the catch leaves the loop running.
            queue.Remove(queue[0]);
            }catch{}
            }
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Awake runs before Start, so every Sound has a source before the queue coroutine begins. Each
    /// source sits on this GameObject and does not start on its own.
    /// </summary>
    private void Awake()
    {
        foreach(Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
            s.source.playOnAwake = false;
        }
    }
    public void PlaySound(string soundName)
    {
        Sound s = System.Array.Find(sounds, sound => sound.name == soundName);
        if(s == null){return;}
        // The pitch is the base pitch plus a random offset within ±pitchRandomness, e.g. pitch 1
        // with randomness 0.2 gives 0.8–1.2. It is left set afterwards until StopSound resets it.
        // Unknown names do nothing.
        s.source.pitch = s.pitch + Random.Range(-s.pitchRandomness,s.pitchRandomness);
        s.source.Play();
    }
    public void StopSound(string soundName)
    {
        Sound s = System.Array.Find(sounds, sound => sound.name == soundName);
        if(s == null){return;}
        // Puts the base pitch back so the next queued play starts from it rather than from the
        // last random pitch.
        s.source.pitch = s.pitch;
        s.source.Stop();
    }
}
/// <summary>
/// Inspector-editable description of one sound; source is hidden because AudioManager.Awake fills
/// it at run time.
/// </summary>
[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    [Range(0f, 1f)]
    public float volume;
    [Range(0.1f, 3f)]
    public float pitch;
    [Range(0f, 1f)]
    public float pitchRandomness;
    public bool loop;
    [HideInInspector]
    public AudioSource source;
}
