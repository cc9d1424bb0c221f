/*
 * Plays background music picked per game state, a looping water ambience outside the main menu,
 * and effect sounds looked up by clip name. A lazily created singleton survives scene loads. Start
 * builds the name lookup and one play order per music group, then calls ChangeGameState, which
 * fades the current track out; once the music source stops, Update picks the next track. Fades are
 * coroutines that nudge an AudioSource's volume each frame, and volumeRemember holds the level the
 * next track starts at. Every created effect source is kept in registeredSFX so volume and pause
 * changes reach it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This class will be the central SFX/BGM handler and manager.
// Designed likely to be a persistent service across all scenes.
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Last state applied by ChangeGameState; FadeIn stops early once this differs from the value
    /// it saw when it began.
    /// </summary>
    GameManager.GameState gameState;


    [Header("SFX/BGM")]

    // Related to loading audio
    public clipList[] clips = new clipList[3]; // 0: MENU_BGM, 1: GAME_BGM, 2: VICTORY_BGM
    /// <summary>
    /// Given to the water source in Start; ChangeGameState logs when it is null but still starts
    /// the water source.
    /// </summary>
    public AudioClip waterClip;
    // Related to loading sounds into dictionary
    public List<AudioClip> clipsSFX = new List<AudioClip>();
    /// <summary>
    /// Clip name to index into clipsSFX, filled once in Start; two clips with the same name make
    /// Dictionary.Add throw there.
    /// </summary>
    public Dictionary<string, int> dictSFX = new Dictionary<string, int>();
    // Direct audio players (not associated with an object)
    AudioSource audioSourceMusic;
    AudioSource audioSourceWater;
    // Indexes current background
    int currentBackgroundIndex = -1;
    // Time it takes for background music to fade out during a fade
    public float timeFadeOutBackground = 0.5f;
    public float timeFadeOutWater = 0.5f;
    public float timeFadeInWater = 0.5f;

    // Permutation to choose ambience
    public permutation[] perm = new permutation[3];

    // Volume
    public float volumeBackground = 1.0f;
    public float volumeSFX = 0.5f;
    public float volumeWaterRelativeToSFX = 1.0f;
    /// <summary>
    /// Volume given to each track Update starts; the fade-out calls set it to 0 so later tracks
    /// start silent until a CallFadeIn raises it again.
    /// </summary>
    float volumeRemember;
    public float spatialBlend = 0.75f;

    // Don't advance background music while the application is unfocused
    bool applicationHasFocus = true;

    /// <summary>
    /// Every effect source made by PlaySoundAtGameObject; destroyed entries stay until a volume or
    /// pause pass prunes them.
    /// </summary>
    List<AudioSource> registeredSFX;

    private static SoundManager _instance;
    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Loads the "SoundManager" prefab from Resources and keeps it alive across scenes;
                // the audio sources and registeredSFX exist only after its Start has run.
                GameObject soundManagerObject = Instantiate(Resources.Load<GameObject>("SoundManager"));
                if (soundManagerObject == null)
                    Debug.Log("Sound manager not loaded");
                    
                _instance = soundManagerObject.GetComponent<SoundManager>();
                DontDestroyOnLoad(soundManagerObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Maps a state to a group index for clips and perm: game and tutorial share group 1, so moving
    /// between them keeps the same rotation; unlisted states fall back to 0.
    /// </summary>
    private int ConvertFromGameState(GameManager.GameState state)
    {
        if (state == GameManager.GameState.mainmenu)
            return 0;
        else if (state == GameManager.GameState.gamescene)
            return 1;
        else if (state == GameManager.GameState.tutorialscene)
            return 1;
        else if (state == GameManager.GameState.victoryscene)
            return 2;
        return 0;
    }

    // Create dictionary to hash sound name to access
    void CreateSFXDictionary()
    {
        for (int i = 0; i < clipsSFX.Count; ++i)
        {
            dictSFX.Add(clipsSFX[i].name, i);
        }
    }

    // := {0, ... clip count - 1}
    void CreateIdentityPermutation(int index)
    {
        // Resets perm[index] to 0..n-1 for that group's n clips, e.g. 3 clips gives {0,1,2}.
        int cnt = clips[index].clipsBackground.Count;
        perm[index] = new permutation();
        for (int i = 0; i < cnt; ++i)
        {
            perm[index].val.Add(i);
        }
    }

    /// <summary>
    /// Fisher–Yates shuffle: each pass swaps a random slot in [0,cnt) into slot cnt-1, then shrinks
    /// cnt. With {0,1,2} and k=0 first, it becomes {2,1,0}, and the next passes may keep it.
    /// </summary>
    void RandomShuffle(int index)
    {
        int cnt = clips[index].clipsBackground.Count;
        System.Random random = new System.Random();
        while (cnt > 0)
        {
            int k = random.Next(cnt);
            int tempk = perm[index].val[k];
            perm[index].val[k] = perm[index].val[cnt - 1];
            perm[index].val[cnt - 1] = tempk;
            --cnt;
        }
    }

    /// <summary>
    /// Subtracts volume*deltaTime/fadeTime per frame, so starting at 0.8 with fadeTime 0.5 it drops
    /// 1.6 per second and reaches 0 in about 0.5 s; the clip keeps playing silently, and fadeTime 0
    /// changes nothing.
    /// </summary>
    static IEnumerator FadeOut(AudioSource audioSource, float fadeTime, float volume)
    {
        if (fadeTime != 0)
        {
            while (audioSource.volume > 0)
            {
                audioSource.volume -= volume * Time.deltaTime / fadeTime;
                yield return null;
            }   
        }
    }

    /// <summary>
    /// Checks the source every frame because it can be destroyed mid-fade; stopping the music
    /// source makes Update start the next track, and destroy also unregisters and removes the
    /// component.
    /// </summary>
    static IEnumerator FadeOutAndStop(AudioSource audioSource, float fadeTime, float volume, bool destroy)
    {
        if (fadeTime != 0)
        {
            while (audioSource != null && audioSource.volume > 0)
            {
                audioSource.volume -= volume * Time.deltaTime / fadeTime;
                yield return null;
            }
        }

        if (audioSource != null)
        {
            audioSource.Stop();
            if (destroy)
            {
                Instance.registeredSFX.Remove(audioSource);
                Destroy(audioSource);
            }
        }
        
    }

    /// <summary>
    /// Raises volume by volume/time per second, so from 0 it reaches the target in about time
    /// seconds; a source already at or above the target is left as is.
    /// </summary>
    static IEnumerator FadeIn(AudioSource audioSource, float volume, float time)
    {
        GameManager.GameState initialState = Instance.gameState;
        while (audioSource.volume < volume && initialState == Instance.gameState)
        {
            audioSource.volume += volume * Time.deltaTime / time;
            yield return null;
        }
    }

    public void CallFadeOut(float fadeTime)
    {
        // Zeroing volumeRemember keeps any track Update starts next silent.
        StartCoroutine(FadeOut(audioSourceMusic, fadeTime, audioSourceMusic.volume));
        volumeRemember = 0.0f;
    }
    public void CallFadeOutAndStop(float fadeTime)
    {
        StartCoroutine(FadeOutAndStop(audioSourceMusic, fadeTime, audioSourceMusic.volume, false));
        volumeRemember = 0.0f;
    }

    public void StopWaterSound()
    {
        audioSourceWater.volume = 0;
        audioSourceWater.Stop();
    }

    public void CallFadeIn(AudioSource audioSource, float volume, float fadeTime)
    {
        StartCoroutine(FadeIn(audioSource, volume, fadeTime));
    }
    public void CallFadeIn(float volume, float fadeTime)
    {
        StartCoroutine(FadeIn(audioSourceMusic, volume, fadeTime));
        volumeRemember = volumeBackground;
    }
    // Volume assumed to be properly set
    public void CallFadeIn(float fadeTime = 2.0f)
    {
        // Fades toward volumeBackground from the source's current volume, then restores
        // volumeRemember for later tracks.
        StartCoroutine(FadeIn(audioSourceMusic, volumeBackground, fadeTime));
        volumeRemember = volumeBackground;
    }

    public void ChangeGameState()
    {
        GameManager.GameState newGS = GameManager.Instance.currentGS;
        // Nothing happens when the state has not changed, so repeated calls do not restart fades.
        if (newGS != gameState)
        {
            volumeRemember = volumeBackground;
            bool playWaterSound = false;
            if (newGS == GameManager.GameState.mainmenu)
            {
                StopWaterSound();
            }
            else
            {
                if (waterClip == null)
                {
                    Debug.Log("No water sound");
                }
                playWaterSound = true;
            }

            if (ConvertFromGameState(newGS) != ConvertFromGameState(gameState))
            {
                // -1 makes Update's next increment land on slot 0 of the new group.
                currentBackgroundIndex = -1;
            }

            // The rate is based on volumeBackground, so the fade takes timeFadeOutBackground only
            // when the music is at that level; once stopped, Update starts a new track at
            // volumeRemember.
            StartCoroutine(FadeOutAndStop(audioSourceMusic, timeFadeOutBackground, volumeBackground, false));
            RandomShuffle(0);
            RandomShuffle(1);

            // Set before the water FadeIn starts so that fade captures the new state and is not
            // cut short.
            gameState = newGS;
            
            // Ambient sound
            if (playWaterSound)
            {
                // FadeIn only raises volume, so when the water source is already at this level, as
                // after Start, it plays at full level at once.
                StartCoroutine(FadeIn(audioSourceWater, volumeSFX * volumeWaterRelativeToSFX, timeFadeInWater));
                audioSourceWater.Play();
            }
        }
    }

    void Start()
    {
        // Create SFX dictionary
        CreateSFXDictionary();

        // The permutations must exist before Update indexes perm.
        CreateIdentityPermutation(0);
        CreateIdentityPermutation(1);
        CreateIdentityPermutation(2);

        RandomShuffle(0);
        RandomShuffle(1);

        // Create Audio Source for music
        audioSourceMusic = gameObject.AddComponent<AudioSource>();

        audioSourceWater = gameObject.AddComponent<AudioSource>();
        audioSourceWater.clip = waterClip;
        audioSourceWater.volume = volumeSFX * volumeWaterRelativeToSFX;
        audioSourceWater.loop = true;

        currentBackgroundIndex = -1;
        volumeRemember = volumeBackground;

        registeredSFX = new List<AudioSource>();

        // Start playing game state music
        ChangeGameState();
    }

    void Update()
    {
        // Update background music
        if (audioSourceMusic.isPlaying == false && applicationHasFocus)
        {
            // Advances through the group's shuffled order: with 3 clips the index goes -1, 0, 1,
            // 2, 0. While the application is unfocused no new track is chosen.
            currentBackgroundIndex = (currentBackgroundIndex + 1) % clips[ConvertFromGameState(gameState)].clipsBackground.Count;

            audioSourceMusic.clip = clips[ConvertFromGameState(gameState)].clipsBackground[perm[ConvertFromGameState(gameState)].val[currentBackgroundIndex]];
            audioSourceMusic.volume = volumeRemember;
            audioSourceMusic.Play();
            if (GameManager.Instance.cheatsOn)
            {
                Debug.Log("Playing: " + currentBackgroundIndex);
            }
        }
    }

    public void ChangeBackgroundVolume(float _volumeBackground)
    {
        volumeBackground = _volumeBackground;
        // When volumeRemember is 0 the music was faded out; only the stored level changes, so the
        // slider does not bring it back.
        if (volumeRemember != 0.0f)
        {
            volumeRemember = volumeBackground;
            audioSourceMusic.volume = _volumeBackground;
        }
    }

    
    /// <summary>
    /// Rescales each live source by new/old, keeping its relative volume: 0.25 at old 0.5 becomes
    /// 0.4 at new 0.8. With an old volume of 0 the ratio is lost, so every source is set to
    /// volumeSFX.
    /// </summary>
    public void ChangeSFXVolume(float _volumeSFX)
    {
        float previousVolumeSFX = volumeSFX;
        volumeSFX = _volumeSFX;
        audioSourceWater.volume = volumeSFX * volumeWaterRelativeToSFX;
        // Walks backward so RemoveAt does not skip the entry after a removed one.
        for (int i = registeredSFX.Count - 1; i >= 0; --i)
        {
            // A destroyed Unity object converts to false here.
            if (registeredSFX[i])
            {
                registeredSFX[i].volume = previousVolumeSFX == 0 ? volumeSFX : registeredSFX[i].volume * volumeSFX / previousVolumeSFX;
            }
            else
            {
                registeredSFX.RemoveAt(i);
            }
        }
    }

    // Relative volume from 0.0f to 1.0f, is optional
    public void PlaySoundAtPoint(string soundName, Vector3 position, float relativeVolume = 1.0f)
    {
        if (dictSFX.ContainsKey(soundName) == false)
        {
            if (GameManager.Instance.cheatsOn)
            {
                Debug.Log("Nonexistent sound: " + soundName);
            }
            return;
        }

        if (relativeVolume < 0.0f || relativeVolume > 1.0f)
        {
            Debug.Log("Relative Volume must be between 0.0f and 1.0f");
            return;
        }

        // A temporary object holds the positioned source and is destroyed once the clip's length
        // has passed.
        GameObject emptyGameObject = new GameObject("supportForAudioSource");
        emptyGameObject.transform.position = position;
        PlaySoundAtGameObject(soundName, emptyGameObject, false, relativeVolume);

        Destroy(emptyGameObject, clipsSFX[dictSFX[soundName]].length);
    }

    /// <summary>
    /// Adds a new AudioSource at relativeVolume*volumeSFX. A looping source is returned for the
    /// caller to end with StopSoundAtAudioSource; a one-shot source is destroyed after its clip
    /// length, and null is returned.
    /// </summary>
    public AudioSource PlaySoundAtGameObject(string soundName, GameObject targetGameObject, bool isLoop, float relativeVolume)
    {
        if (dictSFX.ContainsKey(soundName) == false)
        {
            if (GameManager.Instance.cheatsOn)
            {
                Debug.Log("Nonexistent sound: " + soundName);
            }
            return null;
        }

        if (relativeVolume < 0.0f || relativeVolume > 1.0f)
        {
            Debug.Log("Relative Volume must be between 0.0f and 1.0f");
            return null;
        }

        AudioSource audioSource = targetGameObject.AddComponent<AudioSource>();
        audioSource.clip = clipsSFX[dictSFX[soundName]];
        audioSource.volume = relativeVolume * volumeSFX;
        audioSource.loop = isLoop;
        audioSource.spatialBlend = spatialBlend;
        audioSource.Play();
        registeredSFX.Add(audioSource);
        if (isLoop == true)
        {
            return audioSource;
        }
        Destroy(audioSource, audioSource.clip.length);
        return null;
    }

    public AudioSource PlaySoundAtGameObject(string soundName, GameObject targetGameObject, bool isLoop = false)
    {
        return PlaySoundAtGameObject(soundName, targetGameObject, isLoop, 1.0f);
    }

    public AudioSource PlaySoundAtGameObject(string soundName, GameObject targetGameObject, float relativeVolume)
    {
        return PlaySoundAtGameObject(soundName, targetGameObject, false, relativeVolume);
    }

    public void StopSoundAtAudioSource(AudioSource audioSource, float timeFadeOut = 0f)
    {
        StartCoroutine(FadeOutAndStop(audioSource, timeFadeOut, audioSource.volume, true));
    }

    /// <summary>
    /// Takes the clip from the effect list by name; an unknown name makes the dictionary indexer
    /// throw.
    /// </summary>
    public void SwapSong(string newSongName)
    {
        audioSourceMusic.clip = clipsSFX[dictSFX[newSongName]];
        audioSourceMusic.volume = volumeBackground;
        audioSourceMusic.Play();
    }

    public void SwapSong(string newSongName, float fadeTime)
    {
        // Fades out and stops over 0.5 s, then SwapSongWithDelay waits 1 s before fading the new
        // clip in.
        CallFadeOutAndStop(0.5f);
        StartCoroutine(SwapSongWithDelay(newSongName, 1.0f, fadeTime));
    }

    IEnumerator SwapSongWithDelay(string newSongName, float delay, float fadeTime)
    {
        yield return new WaitForSeconds(delay);
        audioSourceMusic.clip = clipsSFX[dictSFX[newSongName]];
        CallFadeIn(fadeTime);
        audioSourceMusic.Play();
    }

    public void RevertSwap()
    {
        // Stopping the music lets Update resume the background rotation at volumeRemember 0; after
        // the delay plus 0.5 s, CallFadeIn raises it to volumeBackground over 1 s.
        CallFadeOutAndStop(timeFadeOutBackground);
        StartCoroutine(FadeInWithDelay(timeFadeOutBackground, 1.0f));
    }

    IEnumerator FadeInWithDelay(float delay, float fadeTime)
    {
        yield return new WaitForSeconds(delay + 0.5f);
        CallFadeIn(fadeTime);
    }

    public void PauseSFX()
    {
        // Walks backward so removing destroyed entries does not skip any.
        for (int i = registeredSFX.Count - 1; i >= 0; --i)
        {
            if (registeredSFX[i])
            {
                registeredSFX[i].Pause();
            }
            else
            {
                registeredSFX.RemoveAt(i);
            }
        }
    }

    public void UnpauseSFX()
    {
        for (int i = registeredSFX.Count - 1; i >= 0; --i)
        {
            if (registeredSFX[i])
            {
                registeredSFX[i].UnPause();
            }
            else
            {
                registeredSFX.RemoveAt(i);
            }
        }
    }

    void OnApplicationFocus(bool focus)
    {
            // Read by Update to hold off starting the next track.
            applicationHasFocus = focus;
    }
}
