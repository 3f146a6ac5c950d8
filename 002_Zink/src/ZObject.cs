/*
 * Entry points for playing sound assets. Each ZObjectMethods Play variant follows one pattern:
 * null-check the asset, get a pooled, configured source from ZCore.RunLogic, place and start it,
 * then take a pooled handle and link it with SetSource. If no source comes back, the caller gets
 * null and nothing plays. ZObject's own Play(AudioSource) and PlayUnSafe skip the handle. The
 * first plays a given Unity AudioSource directly; the second starts a pooled source that cannot be
 * reached afterwards.
 */
using UnityEngine;
using Zink;

[System.Serializable]
public class ZObject : ScriptableObject
{
    /// <summary>
    /// spatialBlend 0 makes the Unity AudioSource fully 2D. No pooled source is involved, so no
    /// handle is returned.
    /// </summary>
    public virtual ZHandle Play(AudioSource source)
    {
        source.spatialBlend = 0;
        source.Play();
        return null;
    }

    /// <summary>
    /// Nothing is returned, so the started sound cannot be stopped, paused or faded later.
    /// </summary>
    public void PlayUnSafe(Transform parent)
    {
        ZSource source = ZCore.RunLogic(this);
        if (source != null)
        {
            source.Parent = parent;
            source.LocalPosition = Vector3.zero;
            source.UnPause();
        }
    }
    
}

public static class ZObjectMethods
{
    /// <summary>
    /// A null parent leaves the source's current parent unchanged. With fadeTime &gt; 0, for
    /// example 2, the volume is forced to 0 and then fades in over 2.
    /// </summary>
    public static ZHandle Play(this ZObject obj, float fadeTime = 0, Transform parent = null)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZObject");
            return null;
        }

        ZSource source = ZCore.RunLogic(obj);
        if (source != null)
        {
            if (parent != null)
            {
                source.Parent = parent;
            }
            source.LocalPosition = Vector3.zero;
            source.UnPause();
        }
        else
        {
            return null;
        }
        // A handle is taken from the pool only after a source exists, so a failed play uses up no
        // handle.
        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);
        if (fadeTime > 0)
        {
            handle.FadeIn(fadeTime, true);
        }
        return handle;
    }

    public static ZHandle Play(this ZObject obj, Transform parent)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZObject");
            return null;
        }

        ZSource source = ZCore.RunLogic(obj);
        if (source != null)
        {
            source.Parent = parent;
            source.LocalPosition = Vector3.zero;
            source.UnPause(0);
        }
        else
        {
            return null;
        }
        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);
        return handle;
    }

    /// <summary>
    /// volume and pitch are factors: ZCore multiplies them by the asset's own values. For example,
    /// asset volume 0.8 with volume 0.5 plays at 0.4.
    /// </summary>
    public static ZHandle Play(this ZObject obj, Transform parent, float volume = 1, float pitch = 1)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZObject");
            return null;
        }

        ZSource source = ZCore.RunLogic(obj, volume, pitch);
        if (source != null)
        {
            source.Parent = parent;
            source.LocalPosition = Vector3.zero;
            source.UnPause(0);
        }
        else
        {
            return null;
        }
        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);
        return handle;
    }

    /// <summary>
    /// Sets Position instead of zeroing LocalPosition after parenting.
    /// </summary>
    public static ZHandle Play(this ZObject obj, Transform parent, Vector3 position, float volume = 1, float pitch = 1)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZObject");
            return null;
        }

        ZSource source = ZCore.RunLogic(obj, volume, pitch);
        if (source != null)
        {
            source.Parent = parent;
            source.Position = position;
            source.UnPause(0);
        }
        else
        {
            return null;
        }
        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);
        return handle;
    }

    /// <summary>
    /// No parent is assigned, only a position.
    /// </summary>
    public static ZHandle Play(this ZObject obj, Vector3 position, float volume = 1, float pitch = 1)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZObject");
            return null;
        }

        ZSource source = ZCore.RunLogic(obj, volume, pitch);
        if (source != null)
        {

            source.Position = position;
            source.UnPause(0);
        }
        else
        {
            return null;
        }
        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);
        return handle;
    }

    /// <summary>
    /// Starts through UnPause2D instead of placing the source. Fading works as in the first Play
    /// overload.
    /// </summary>
    public static ZHandle Play2D(this ZObject obj, float volume = 1, float pitch = 1, float fadeTime = 0)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZObject");
            return null;
        }

        ZSource source = ZCore.RunLogic(obj, volume, pitch);
        if (source != null)
        {
            source.UnPause2D(0);
        }
        else
        {
            return null;
        }
        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);
        if(fadeTime > 0)
        {
            handle.FadeIn(fadeTime, true);
        }
        return handle;
    }

    /// <summary>
    /// time is passed to UnPauseDelayed as the delay before the sound starts.
    /// </summary>
    public static ZHandle PlayDelayed(this ZObject obj, Transform parent, float time)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZObject");
            return null;
        }

        ZSource source = ZCore.RunLogic(obj);
        if (source != null)
        {
            source.Parent = parent;
            source.LocalPosition = Vector3.zero;
            source.UnPauseDelayed(0, time);
        }
        else
        {
            return null;
        }
        ZHandle handle = ZPoolManager.Instance.GetHandle();
        handle.SetSource(source);
        return handle;
    }

    /// <summary>
    /// Music takes its handle from the separate music-handle pool. SetSource then registers the
    /// source as the "base" layer.
    /// </summary>
    public static ZMusicHandle Play(this ZMusic obj, bool beatMatch = false)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZObject");
            return null;
        }

        ZMusicSource source = ZCore.RunLogic(obj) as ZMusicSource;
        if (source != null)
        {
            source.UnPause(beatMatch); ;
        }
        else
        {
            return null;
        }
        ZMusicHandle handle = ZPoolManager.Instance.GetMusicHandle();
        handle.SetSource(source);
        return handle;
    }
}
