/*
 * Plays background music from songs, with one instance that lives across scene loads. Start plays
 * the first song and starts Idle. Every 0.05 s, Idle sets the volume from the music slider times
 * volMul, fades songs in and out, and switches to a random different song when one ends or
 * playTime seconds pass.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MusicManager : MonoBehaviour
{
    public AudioClip[] songs;
    static MusicManager instance;
    int songNum;

    int index;
    int currentSong;
    public float volMul;
    public bool fadeIn = true;
    public bool fadeOut;
    public int playTime = 3*60;

    public void Awake()
    {
        // A later copy destroys itself, so only the first instance keeps playing.
        if ( instance != null )
            Destroy(gameObject);
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            songNum = 0;
        }
    }

    public void Start()
    {
        Play();
        StartCoroutine(Idle());
    }

    public void PlayNext()
    {
        int prev = songNum;
        // Rerolls until the index differs from the previous one; with a single song the loop is
        // skipped and the same song replays.
        while( songNum == prev && songs.Length > 1 )
            songNum = Random.Range( 0, songs.Length );
        Play();
    }

    public void Play()
    {
        audio.Stop();
        audio.clip = songs [songNum];
        audio.Play();
    }

    public IEnumerator Idle()
    {
        float vol = MUI_data.GetFloat (eSlider.Music);
        float time = Time.time + playTime;
        audio.volume = vol * volMul;
        while( true )
        {
            if( MUI_data.GetFloat ( eSlider.Music ) > 0.1f )
            {
                // A song that ended, or was stopped while the slider was low, is replaced by a new
                // one faded in from silence.
                if( audio.isPlaying == false )
                {
                    PlayNext();
                    fadeIn = true;
                    volMul = 0;
                    time = Time.time + playTime;
                }

                if ( fadeOut )
                {
                    if( volMul > 0 )
                    {
                        // Fades move volMul by 0.01 every 0.05 s tick, so a full fade takes about
                        // 100 ticks, roughly 5 s.
                        volMul -= 0.01f;
                        audio.volume = vol * volMul;
                    }
                    else
                    {
                        fadeIn = true;
                        fadeOut = false;
                        PlayNext();
                    }
                }
                else if ( fadeIn )
                {
                    if( volMul < 1 )
                    {
                        volMul += 0.01f;
                        audio.volume = vol * volMul;
                    }
                    else
                    {
                        fadeIn = false;
                    }
                }
                else if ( time < Time.time )
                {
                    // After playTime seconds (180 by default) a fade out starts; when volMul
                    // reaches 0, the next song fades in.
                    fadeOut = true;
                    fadeIn = false;
                    time = Time.time + playTime;
                }

                if( vol != MUI_data.GetFloat ( eSlider.Music ) )
                {
                    vol = MUI_data.GetFloat ( eSlider.Music );
                    audio.volume = vol * volMul;
                }
            }
            else
            {
                if( (MUI_data.GetFloat ( eSlider.Music ) < 0.1f) && (audio.isPlaying) )
                    audio.Stop();
            }

            yield return new WaitForSeconds(0.05f);
        }
    }
}
