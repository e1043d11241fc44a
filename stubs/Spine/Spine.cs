// Stand-in for the Spine runtime and spine-unity (Spine, Spine.Unity,
// Spine.Unity.Modules.AttachmentTools): animation tracks that SkeletonGraphic advances each frame,
// and skins that keep their attachments. Nothing is drawn and no texture is packed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    /// <summary>
    /// Spine types where an AnimationState only adds time to its tracks, SkeletonGraphic drives it
    /// from Update, and skins are plain maps of attachments.
    /// </summary>
    public class Animation
    {
        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name { get { return name; } }
        public float Duration { get { return duration; } set { duration = value; } }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public float TrackTime { get; internal set; }
        public bool IsComplete { get { return TrackTime >= Animation.Duration; } }

        public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var entry = new TrackEntry { Animation = animation, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return tracks.TryGetValue(trackIndex, out TrackEntry entry) ? entry : null;
        }

        public void Update(float delta)
        {
            // Only track time moves here, whereas Spine's AnimationState.Update also handles
            // mixing, queued entries and events.
            foreach (TrackEntry entry in tracks.Values) entry.TrackTime += delta;
        }
    }

    public class Skin
    {
        internal readonly Dictionary<string, object> attachments = new Dictionary<string, object>();

        public Skin(string name) { Name = name; }

        public string Name { get; private set; }

        public void AddAttachments(Skin other)
        {
            if (other == null) return;
            foreach (KeyValuePair<string, object> pair in other.attachments) attachments[pair.Key] = pair.Value;
        }
    }

    public class SkeletonData
    {
        public Skin DefaultSkin { get; set; } = new Skin("default");
        public List<Skin> Skins { get; } = new List<Skin>();

        public Skin FindSkin(string skinName)
        {
            if (DefaultSkin != null && DefaultSkin.Name == skinName) return DefaultSkin;
            return Skins.Find(s => s.Name == skinName);
        }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data; }

        public SkeletonData Data { get; private set; }
        public Skin Skin { get; private set; }

        public void SetSkin(Skin newSkin) { Skin = newSkin; }
        /// <summary>
        /// The body is empty here, while in Spine this resets bones and slots to the setup pose.
        /// </summary>
        public void SetToSetupPose() { }
    }
}

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : PropertyAttribute { }

    public class AtlasAssetBase : ScriptableObject
    {
        public Material PrimaryMaterial;
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
        public SkeletonData skeletonData = new SkeletonData();

        /// <summary>
        /// Returns the preset field, while spine-unity reads the skeleton file into this data and
        /// caches it.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet) { return skeletonData; }
    }

    public class AnimationReferenceAsset : ScriptableObject
    {
        public float duration;
        Spine.Animation animation;

        public Spine.Animation Animation
        {
            get
            {
                // Built from this asset's own name and duration field, while spine-unity looks the
                // animation up by name in its skeleton data asset.
                if (animation == null) animation = new Spine.Animation(name, duration);
                return animation;
            }
        }

        public static implicit operator Spine.Animation(AnimationReferenceAsset asset) { return asset.Animation; }
    }

    // Advances its AnimationState by the frame's deltaTime.
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton skeleton;
        Spine.AnimationState state;

        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
        public Texture OverrideTexture { get; set; }

        public Skeleton Skeleton
        {
            get
            {
                if (skeleton == null) skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData());
                return skeleton;
            }
        }

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (state == null) state = new Spine.AnimationState();
                return state;
            }
        }

        public void Update(float deltaTime) { AnimationState.Update(deltaTime); }

        void Update() { Update(Time.deltaTime); }
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AtlasUtilities
    {
        // Keeps the attachments in a new skin; the material is copied and the atlas is blank.
        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource, out Material outputMaterial, out Texture2D outputTexture)
        {
            var repacked = new Skin(newName);
            repacked.AddAttachments(o);
            outputMaterial = new Material(materialPropertySource);
            outputTexture = new Texture2D(1, 1);
            return repacked;
        }
    }
}
