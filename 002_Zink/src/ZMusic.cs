/*
 * Music asset: a ZAudio with BPM, a layer flag and a sync type.
 */
using UnityEngine;
using System;
using Zink;
using UnityEngine.Audio;

[Serializable, CreateAssetMenu(menuName = "Zink/ZMusic", order = 41)]
public class ZMusic : ZAudio
{
    public float BPM;
    public bool isLayer;
    public ZSyncType syncType;
}
