/*
 * Plays the game's sound effects through one shared instance reached as Me, and crossfades between
 * the world and combat music tracks. Callers pass an AudioClipEnum to Play, which starts one
 * preassigned AudioSource. Explosions and rams may also add a random extra sound, and explosions
 * briefly lower the mixer's ExploCut value. The two music fades are coroutines that other scripts
 * start on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;


public class AudioManager : MonoBehaviour
{
    public AudioSource shoot;
    public AudioSource explosion;
    public AudioSource hit;
    public AudioSource ricochet;
    public AudioSource movement;
    public AudioSource ram;
    public AudioSource uiArrow;
    public AudioSource uiLevel;
    public AudioSource uiPlay;
    public AudioSource uiCancel;
    public AudioSource worldMusic;
    public AudioSource combatMusic;
    public int randomSoundRate = 10;
    public List<AudioSource> randomSounds = new List<AudioSource>();

    public static AudioManager Me;
    public AudioMixer mixer;

    void Awake()
    {
        // Each Awake overwrites the static reference, so the last instance to wake is the one
        // other scripts reach.
        Me = this;
    }

    public void Play(AudioClipEnum sound)
    {
        // An exception in any case, such as from an unassigned source or an empty randomSounds
        // list, is caught and only logged with the sound's name.
        try
        {
            switch (sound)
            {
                case AudioClipEnum.SHOOT:
                    shoot.Play();
                    break;
                case AudioClipEnum.EXPLOSION:
                    StartCoroutine(ExplosionMuffler());
                    PlayRandom();
                    explosion.Play();
                    break;
                case AudioClipEnum.MOVEMENT:
                    movement.Play();
                    break;
                case AudioClipEnum.RAM:
                    PlayRandom();
                    ram.Play();
                    break;
                case AudioClipEnum.RICOCHET:
                    ricochet.Play();
                    break;
                case AudioClipEnum.UI_ARROW:
                    uiArrow.Play();
                    break;
                case AudioClipEnum.UI_CANCEL:
                    uiCancel.Play();
                    break;
                case AudioClipEnum.UI_LEVEL:
                    uiLevel.Play();
                    break;
                case AudioClipEnum.UI_PLAY:
                    uiPlay.Play();
                    break;
            }
        }
        catch (Exception)
        {
            Debug.Log("No sound: " + sound.ToString());
        }    
    }

    public void PlayRandom()
    {
        // Integer Range(0, 100) returns 0 to 99, so randomSoundRate is a percent chance: with 10,
        // rolls 0 to 9 play an extra sound.
        if(UnityEngine.Random.Range(0, 100) < randomSoundRate)
            randomSounds[UnityEngine.Random.Range(0, randomSounds.Count)].Play();
    }

    public IEnumerator LoadWorld()
    {
        float step = 0;
        worldMusic.Play();
        // Each frame adds 0.01, so the crossfade takes about 100 frames; the fading track keeps
        // playing at near-zero volume rather than stopping.
        while (step <= 0.99f)
        {
            step += 0.01f;
            worldMusic.volume = step;
            combatMusic.volume = 1 - step;
            yield return null;
        }
    }

    public IEnumerator LoadCombat()
    {
        float step = 0;
        combatMusic.Play();
        // Mirrors LoadWorld, fading combat music in and world music out over about 100 frames.
        while (step <= 0.99f)
        {
            step += 0.01f;
            worldMusic.volume = 1 - step;
            combatMusic.volume = step;
            yield return null;
        }

    }

    IEnumerator ExplosionMuffler()
    {
        // Each explosion starts its own coroutine, so with overlapping explosions the earliest one
        // to finish restores 5000.
        mixer.SetFloat("ExploCut", 500);
        yield return new WaitForSeconds(1.5f);
        mixer.SetFloat("ExploCut", 5000);
    }
}
