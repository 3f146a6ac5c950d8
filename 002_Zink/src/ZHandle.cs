/*
 * Wraps one pooled ZSource so game code can control a playing sound. SetSource links the handle
 * and the source both ways. Most control members then go through HasInstance, which resets the
 * handle and returns it to the available pool once the source is gone, so later calls quietly do
 * nothing. Reset clears the source, the callbacks and the saved pause position before pooling.
 * ZHandleMethods supplies extension methods that report a null handle through ZUtils.RunNullStack
 * instead of calling through it.
 */
using UnityEngine;
using System;
using Zink;

public class ZHandle : ZPoolable
{
    /// <summary>
    /// Null means this handle controls no sound.
    /// </summary>
    internal ZSource _source;
    /// <summary>
    /// Filled by Pause through the out parameter and handed back to UnPause. Play sets it back to
    /// 0.
    /// </summary>
    private float pauseTime = 0;
    public System.Action OnStop;
    public System.Action OnPause;

    public ZSource Source { get { return _source; } }

    /// <summary>
    /// Reading this has a side effect: with no source it runs Reset, which clears the callbacks and
    /// pools the handle.
    /// </summary>
    internal bool HasInstance
    {
        get
        {
            if(_source != null)
            {
                return true;
            }
            else
            {
                Reset();            //Re pool instance
                return false;
            }
        }
    }

    internal static ZHandle CreateZHandle()
    {
        return new ZHandle();
    }

    //Control

    internal virtual void SetSource(ZSource source)
    {
        _source = source;
        if(_source != null)
        {
            _source.handle = this;
        }
    }

    internal virtual void Stop()
    {
        if (HasInstance)
        {
            _source.Stop();
        }
    }

    /// <summary>
    /// Only sets the fade direction and duration on the source.
    /// </summary>
    internal virtual void FadeOut(float fadeTime = 0)
    {
        if (HasInstance)
        {
            _source.Fade = Fading.Out;
            _source.FadeTime = fadeTime;
        }
    }

    /// <summary>
    /// forceFade drops the volume to 0 first so the fade starts from silence. The Play overloads
    /// use this when fadeTime &gt; 0.
    /// </summary>
    internal virtual void FadeIn(float fadeTime = 0, bool forceFade = false)
    {
        if (HasInstance)
        {
            if(forceFade) _source.Volume = 0;
            _source.Fade = Fading.In;
            _source.FadeTime = fadeTime;
        }
    }

    /// <summary>
    /// Unlike UnPause, this discards the saved pause position and calls the source's UnPause with
    /// no position.
    /// </summary>
    internal void Play()
    {
        if (!HasInstance) return;
        pauseTime = 0;
        _source.UnPause();
    }

    internal virtual void Pause()
    {
        if (HasInstance)
        {
            _source.Pause(out pauseTime);
        }
    }

    internal virtual void UnPause()
    {
        if (HasInstance)
        {
            _source.UnPause(pauseTime);
        }
    }

    public virtual float Volume
    {
        get
        {
            if (!HasInstance) return 0;
            return _source.Volume;
        }
        set
        {
            if (HasInstance) _source.Volume = value;
        }
    }

    public virtual float Pitch
    {
        get
        {
            if (!HasInstance) return 0;
            return _source.Pitch;
        }
        set
        {
            if (HasInstance) _source.Pitch = value;
        }
    }

    /// <summary>
    /// Checks _source directly rather than HasInstance, so querying never repools the handle. A
    /// paused source counts as not playing.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            if (_source == null || _source.Paused) return false;
            return _source.IsPlaying;
        }
    }

    public bool IsPaused
    {
        get
        {
            if (_source == null) return false;
            return _source.IsPaused;
        }
    }

    public bool Loop
    {
        get
        {
            if (!HasInstance) return false;
            return _source.Loop;
        }
        set
        {
            if (HasInstance) _source.Loop = value;
        }
    }

    public bool Mute
    {
        get
        {
            if (!HasInstance) return false;
            return _source.Mute;
        }
        set
        {
            if (HasInstance) _source.Mute = value;
        }
    }

    public void SetParent(Transform parent)
    {
        if (!HasInstance) return;
        _source.Parent = parent;
    }

    public bool TimeAffected
    {
        get
        {
            // With no source this reports true rather than false.
            if (!HasInstance) return true;
            return _source.TimeAffected;
        }
        set
        {
            if (HasInstance) _source.TimeAffected = value;
        }
    }

    public Transform SourceTransform
    {
        get
        {
            return _source.SourceTransform;
        }
    }

    protected override bool UnPool()
    {
        return ZPoolManager.Instance.PutHandleActive(this);
    }

    protected override bool Pool()
    {
        return ZPoolManager.Instance.PutHandleAvailable(this);
    }

    /// <summary>
    /// The fields are cleared before Pool runs, so the pooled handle carries no old source or
    /// callbacks. A failed repool is logged, not thrown.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        _source = null;
        OnStop = null;
        OnPause = null;
        pauseTime = 0;

        if(!Pool())
        {
            Debug.LogError("Failed to repool ZHandle.");
        }

    }


}


/// <summary>
/// Extension methods can be called on a null reference, so each one guards before calling into the
/// handle. Stop with a fadeTime fades out via FadeOut instead of stopping at once.
/// </summary>
public static class ZHandleMethods
{
    public static void Stop(this ZHandle obj)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.Stop();
    }

    public static void Stop(this ZHandle obj, float fadeTime = 0)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.FadeOut(fadeTime);
    }

    public static void Pause(this ZHandle obj)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.Pause();
    }

    public static void UnPause(this ZHandle obj)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.UnPause();
    }


    public static void FadeIn(this ZHandle obj, float fadeTime = 0, bool forceFade = false)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.FadeIn(fadeTime, forceFade);
    }
}
