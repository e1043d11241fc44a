/*
 * Holds the flipX and flipY values for one Timeline clip.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class SpineSkeletonFlipBehaviour : PlayableBehaviour
{
    public Boolean flipX;
    public Boolean flipY;
}
