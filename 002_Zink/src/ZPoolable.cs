/*
 * Base for pooled objects. By default Pool and UnPool return false and Reset does nothing.
 */
using UnityEngine;

public class ZPoolable
{

    protected virtual bool UnPool() { return false;  }

    protected virtual bool Pool() { return false; }

    public virtual void Reset() { }
}
