using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the background music and the effect sounds (clips Sound/<AudioType name>, music Sound/bgm).
/// Looping sounds get a key above 0 that StopSound takes; one-shots play on one source per type.
/// </summary>
public class SoundManager : MonoSingleton<SoundManager>
{
    AudioSource bgm_source_;
    Dictionary<AudioType, AudioSource> effect_sources_ = new Dictionary<AudioType, AudioSource>();
    Dictionary<int, AudioSource> loop_sources_ = new Dictionary<int, AudioSource>();
    int last_key_ = 0;
    bool enable_sound_ = true;
    bool play_bgm_ = false;
    bool paused_ = false;

    public bool Enbale_Sound
    {
        get { return enable_sound_; }
        set
        {
            enable_sound_ = value;
            if( bgm_source_ )
            {
                bgm_source_.mute = !value;
            }
            foreach( var source in loop_sources_.Values )
            {
                source.mute = !value;
            }
        }
    }

    AudioSource NewSource(string clip_name, bool loop)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>( "Sound/" + clip_name );
        source.loop = loop;
        return source;
    }

    public void PlayBGM()
    {
        if( play_bgm_ )
        {
            return;
        }

        play_bgm_ = true;
        if( null == bgm_source_ )
        {
            bgm_source_ = NewSource( "bgm", true );
        }
        bgm_source_.mute = !enable_sound_;
        if( !paused_ )
        {
            bgm_source_.Play();
        }
    }

    public void StopBGM()
    {
        play_bgm_ = false;
        if( bgm_source_ )
        {
            bgm_source_.Stop();
        }
    }

    /// <summary>
    /// Returns the key of a looping sound (0 for a one-shot or when nothing plays); distortion is
    /// not used.
    /// </summary>
    public int PlaySound(AudioType type, bool loop = false, float distortion = 0f)
    {
        if( paused_ )
        {
            return 0;
        }

        if( !loop )
        {
            PlaySingle( type );
            return 0;
        }

        AudioSource source = NewSource( type.ToString(), true );
        source.mute = !enable_sound_;
        source.Play();
        loop_sources_.Add( ++last_key_, source );
        return last_key_;
    }

    /// <summary>
    /// Plays a one-shot sound on its type's own source, so one instance of each clip plays at a
    /// time. Nothing plays while sound is off or the app is paused.
    /// </summary>
    public void PlaySingle(AudioType type)
    {
        if( !enable_sound_ || paused_ )
        {
            return;
        }

        AudioSource source;
        if( !effect_sources_.TryGetValue( type, out source ) )
        {
            source = NewSource( type.ToString(), false );
            effect_sources_.Add( type, source );
        }
        source.Play();
    }

    public void StopSound(int key)
    {
        AudioSource source;
        if( !loop_sources_.TryGetValue( key, out source ) )
        {
            return;
        }

        loop_sources_.Remove( key );
        source.Stop();
        Destroy( source );
    }

    /// <summary>
    /// The app goes to the background: the music and looping sounds stop until EnableAudio; no
    /// new sound starts meanwhile.
    /// </summary>
    public void DisableAudio()
    {
        paused_ = true;
        if( bgm_source_ )
        {
            bgm_source_.Stop();
        }
        foreach( var source in loop_sources_.Values )
        {
            source.Stop();
        }
    }

    public void EnableAudio()
    {
        if( !paused_ )
        {
            return;
        }

        paused_ = false;
        if( play_bgm_ && bgm_source_ )
        {
            bgm_source_.Play();
        }
        foreach( var source in loop_sources_.Values )
        {
            source.Play();
        }
    }

    public void DestroyAudioSource()
    {
        foreach( AudioSource source in GetComponents<AudioSource>() )
        {
            source.Stop();
            Destroy( source );
        }

        bgm_source_ = null;
        play_bgm_ = false;
        effect_sources_.Clear();
        loop_sources_.Clear();
    }
}
