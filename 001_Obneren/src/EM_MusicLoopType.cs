/*
 * Loop modes for music playback: play the list in order, repeat one track, or pick at random.
 */
using System;

[Serializable]
public enum EM_MusicLoopType
{
    ListLoop = 0,
    OneLoop=1,
    Random=2,
}
