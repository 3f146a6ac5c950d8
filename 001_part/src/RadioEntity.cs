/*
 * A repairable radio that starts on a random track and swaps to the next one when used. A swap
 * fades out the current track, plays static while the tuner pin slides for about a second, then
 * starts the next track from the saved playback position. _swapping ignores new interactions until
 * the swap finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RadioEntity : RepairEntity
{
    public ZObject[] audioTracks;
    public ZObject staticSound;
    private ZHandle _soundHandle;
    int _currentTrack = 0;
    float _timestamp;
    bool _swapping;

    public Transform RadioPinVisual;

    protected override void Awake()
    {
        // Random start index; the first SwitchTracks call advances it by one before anything
        // plays.
        _currentTrack = UnityEngine.Random.Range(0,audioTracks.Length);
    }

    void Start()
    {
        StartCoroutine(SwitchTracks());
    }

    public override void Interact()
    {
        if(_swapping)
            return;
        StartCoroutine(SwitchTracks());
    }

    public override void Update()
    {
    
    }

    IEnumerator SwitchTracks()
    {
        _swapping = true;
        if (!ReferenceEquals(_soundHandle,null))
        {
            // The old track's position is saved before it stops and later passed to UnPause on the
            // new track, so playback continues from the same time.
            _timestamp = _soundHandle.Source.SeekPos;
            _soundHandle.Stop(0.5f);
        }

        yield return null;
        // Repeat wraps the index; e.g. with 3 tracks, index 2 becomes 0.
        _currentTrack = (int)Mathf.Repeat(_currentTrack + 1, audioTracks.Length);
        _soundHandle = staticSound.Play(this.transform);
        Vector3 start = RadioPinVisual.transform.localPosition;
        
        Vector3 end = start;
        
        // The pin's x runs from -0.1 up to just under 0.1; e.g. with 4 tracks, track 2 sits at 0.
        end.x = (-.1f) + ((float)(_currentTrack) /(float)audioTracks.Length) * .2f;

        // t grows by frame time, so the slide takes about one second.
        for (float t = 0; t < 1f; t += Time.deltaTime)
        {
            RadioPinVisual.transform.localPosition = Vector3.Lerp(start, end, t);
            yield return null;
        }
        
        if(!ReferenceEquals(_soundHandle,null))
            _soundHandle.Stop(0.5f);

        _soundHandle = audioTracks[_currentTrack].Play(this.transform);
        
        _soundHandle.Source.UnPause(_timestamp);

        yield return null;
        _swapping = false;
    }
}
