/*
 * Serializable path record: its length, a key, and per-point positions with lists of rotations and
 * scales.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace FSM
{
    [Serializable()]
    public class Path
    {
        public float pathLength;
        public HashCodePair key;
        public Vector3[] transPos;
        public List<Quaternion> transRot;
        public List<Vector3> transScale;
    }
}
