// Stand-in for UnityEngine.Playables and UnityEngine.Timeline: a ScriptPlayable holds its own copy
// of the template behaviour, as Unity's Create(graph, template) does. No graph is evaluated.
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace UnityEngine.Playables
{
    public interface IPlayableBehaviour { }

    public interface IPlayableAsset { }

    [Serializable]
    public abstract class PlayableBehaviour : IPlayableBehaviour { }

    public struct PlayableGraph
    {
        /// <summary>
        /// Returns a default value holding nothing, whereas Unity allocates a native graph that
        /// must later be released with Destroy.
        /// </summary>
        public static PlayableGraph Create() { return new PlayableGraph(); }
    }

    public struct Playable
    {
        internal object behaviour;
    }

    public struct ScriptPlayable<T> where T : class, IPlayableBehaviour, new()
    {
        T behaviour;

        public static ScriptPlayable<T> Create(PlayableGraph graph, T template)
        {
            var copy = new T();
            if (template != null) Serializer.CopyFields(template, copy, new System.Collections.Generic.Dictionary<UnityEngine.Object, UnityEngine.Object>());
            return new ScriptPlayable<T> { behaviour = copy };
        }

        public T GetBehaviour() { return behaviour; }

        public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable { behaviour = playable.behaviour }; }

        public static explicit operator ScriptPlayable<T>(Playable playable) { return new ScriptPlayable<T> { behaviour = (T)playable.behaviour }; }
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0,
        Looping = 1,
        Extrapolation = 2,
        ClipIn = 4,
        SpeedMultiplier = 8,
        Blending = 16,
        All = 31,
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }
}
