/*
 * Controls one piece of music as named layers, each its own ZSource, under a single handle.
 * SetSource registers the first source as "base" and AddLayer starts further sources under other
 * names. layersPausePos keeps each layer's pause position so pause and unpause can act on every
 * layer or on one. Volume and Pitch read the base source but write every layer. dictLock lets
 * StopAll walk the layers even if stopping one reaches back into Reset. ZMusicHandleMethods routes
 * Stop, Pause and UnPause to the all-layer form when no name is given and to the single-layer form
 * otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using Zink;

public class ZMusicHandle : ZHandle
{

    /// <summary>
    /// Both dictionaries always hold the same keys: every add and remove below is done on both
    /// together.
    /// </summary>
    internal Dictionary<string, ZSource> layers = new Dictionary<string, ZSource>();
    internal Dictionary<string, float> layersPausePos = new Dictionary<string, float>();

    internal static ZMusicHandle CreateZMusicHandle()
    {
        return new ZMusicHandle();
    }

    /// <summary>
    /// Unlike the base version, this also registers the source as the "base" layer with a pause
    /// position of 0.
    /// </summary>
    internal override void SetSource(ZSource source)
    {
        _source = source;
        if (_source != null)
        {
            _source.handle = this;
        }
        layers.Add("base", source);
        layersPausePos.Add("base", 0);
    }

    /// <summary>
    /// True only while StopAll is enumerating layers. Clearing a Dictionary during its own foreach
    /// would make the enumerator throw.
    /// </summary>
    bool dictLock;

    /// <summary>
    /// Does nothing if the layer is null or the given name is already taken. The new source is
    /// started with UnPause(true), the flag Play passes as beatMatch.
    /// </summary>
    internal void AddLayer(ZMusic layer, string layerName = "layer {0}")
    {
        if(layer == null)
        {
            return;
        }

        if (layers.ContainsKey(layerName))
        {
            return;
        }
        
        ZMusicSource src = ZCore.RunLogic(layer) as ZMusicSource;
        // No music source is free, so like Play the layer plays nothing.
        if (src == null)
        {
            return;
        }
        src.handle = this;
        // The default name is numbered by the current count, so with only "base" present the first
        // added layer becomes "layer 1"; a number still in use moves on to the next free one.
        string name = (layerName.Equals("layer {0}")) ? "layer " + layers.Count : layerName;
        for (int n = layers.Count + 1; layers.ContainsKey(name); n++) name = "layer " + n;
        layers.Add(name, src);
        layersPausePos.Add(name, 0);
        src.UnPause(true);
    }

    /// <summary>
    /// Stops every layer under dictLock, then empties both dictionaries once enumeration has
    /// finished.
    /// </summary>
    internal void StopAll()
    {
        if (HasInstance)
        {
            dictLock = true;
            foreach (KeyValuePair<string, ZSource> s in layers)
            {
                s.Value.Stop();
            }
            dictLock = false;

            layers.Clear();
            layersPausePos.Clear();
        }

    }

    internal void StopLayer(string layerName = "base")
    {
        if (HasInstance && layers.ContainsKey(layerName))
        {
            // Stopping "base" removes the layer from the dictionaries but leaves _source pointing
            // at it. The layer is let go of the handle first, so its Reset leaves the handle alone.
            layers[layerName].handle = null;
            layers[layerName].Stop();
            layers.Remove(layerName);
            layersPausePos.Remove(layerName);
        }
    }

    /// <summary>
    /// Writing layersPausePos inside the loop is allowed because it is a different dictionary from
    /// the one being enumerated.
    /// </summary>
    internal void PauseAll()
    {
        if (HasInstance)
        {
            foreach (KeyValuePair<string, ZSource> s in layers)
            {
                float time;
                s.Value.Pause(out time);
                layersPausePos[s.Key] = time;
            }
        }
    }

    /// <summary>
    /// An unknown layer name does nothing.
    /// </summary>
    internal void PauseLayer(string layerName = "base")
    {
        if (HasInstance && layers.ContainsKey(layerName))
        {
            float time;
            layers[layerName].Pause(out time);
            layersPausePos[layerName] = time;
        }
    }

    /// <summary>
    /// Each layer resumes from its saved position. A layer that was never paused is passed the 0
    /// stored when it was added.
    /// </summary>
    internal void UnPauseAll()
    {
        if (HasInstance)
        {
            foreach (KeyValuePair<string, ZSource> s in layers)
            {
                s.Value.UnPause(layersPausePos[s.Key]);
            }
        }
    }

    internal void UnPauseLayer(string layerName = "base")
    {
        if (HasInstance && layers.ContainsKey(layerName))
        {
            layers[layerName].UnPause(layersPausePos[layerName]);
        }
    }

    /// <summary>
    /// The getter reads only the base source, but the setter gives every layer the same value.
    /// </summary>
    public override float Volume
    {
        get
        {
            if (!HasInstance) return 0;
            return _source.Volume;
        }
        set
        {
            if (HasInstance)
            {
                foreach (KeyValuePair<string, ZSource> s in layers)
                {
                    s.Value.Volume = value;
                }
            }
        }
    }

    public override float Pitch
    {
        get
        {
            if (!HasInstance) return 0;
            return _source.Pitch;
        }
        set
        {
            if (HasInstance)
            {
                foreach (KeyValuePair<string, ZSource> s in layers)
                {
                    s.Value.Pitch = value;
                }
            }
        }
    }

    protected override bool UnPool()
    {
        return ZPoolManager.Instance.PutMusicHandleActive(this);
    }

    protected override bool Pool()
    {
        return ZPoolManager.Instance.PutMusicHandleAvailable(this);
    }

    /// <summary>
    /// Skips clearing the dictionaries while StopAll is iterating them, because StopAll clears them
    /// itself afterwards.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        _source = null;
        OnStop = null;
        OnPause = null;

        if (!dictLock)
        {
            layers.Clear();
            layersPausePos.Clear();
        }

        if (!Pool())
        {
            Debug.LogError("Failed to repool ZHandle.");
        }

    }
}

/// <summary>
/// The AddLayer default "layer {0}" tells the handle to pick a numbered name.
/// </summary>
public static class ZMusicHandleMethods
{

    public static void AddLayer(this ZMusicHandle obj, ZMusic layer, string layerName = "layer {0}")
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZMusicHandle");
            return;
        }
        obj.AddLayer(layer, layerName);
    }

    public static void Stop(this ZMusicHandle obj)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.StopAll();
    }

    public static void Stop(this ZMusicHandle obj, string layerName)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.StopLayer(layerName);
    }

    public static void Pause(this ZMusicHandle obj)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.PauseAll();
    }

    public static void Pause(this ZMusicHandle obj, string layerName)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.PauseLayer(layerName);
    }

    public static void UnPause(this ZMusicHandle obj)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.UnPauseAll();
    }

    public static void UnPause(this ZMusicHandle obj, string layerName)
    {
        if (obj == null)
        {
            Zink.ZUtils.RunNullStack(2, "ZHandle");
            return;
        }
        obj.UnPauseLayer(layerName);
    }
}
