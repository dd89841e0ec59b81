/*
 * Serializable states numbered from 1 to 14; since none is zero, a default State value names no
 * member.
 */
using System;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable()]
    public enum State
    {
        unknown = 1,
        initialized = 2,
        running = 3,
        stopped = 4,
        paused = 5,
        finished = 6,

        failure = 7,
        ready4xray = 8,
        xray = 9,

        //p2k extended

        scaninprogress = 10,
        imageinprogress = 11,

        ready4rescueimage = 12,
        ready4recording = 13,

        imagedatacomplete = 14,
    }
}
