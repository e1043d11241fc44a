/*
 * Plays animations on a SkeletonGraphic's track 1 and keeps at most one queued animation.
 * PlayAnimation only records the request. UpdateAnimation later either starts it at once
 * (interrupt) or starts it when the current one's timed length runs out. With nothing queued, it
 * loops the default animation. Start first runs Apply, which builds a skin from the default and
 * custom skins and can repack it into a runtime atlas and material. Start then clears all
 * animation state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;

public class SpineSkeletonGraphicController : MonoBehaviour
{
    /*
     * 挂卸在spine动画上，负责动画的播放并且提出控制接口
     */

    [Header("Runtime Repack")]
    [SpineSkin]
    public string baseSkinName = "base";

    [Header("Runtime Repack Required!!")]
    public bool repack = true;

    public Material sourceMaterial;

    [Header("Do not assign")]
    public Texture2D runtimeAtlas;

    public Material runtimeMaterial;


    // 维护和播放动画的相关属性
    private bool  isCurAnimationDirty;          // 当前当前动画是否被脏化
    /// <summary>
    /// Set by PlayAnimation with interrupt; the next UpdateAnimation starts curAnimationAsset right
    /// away.
    /// </summary>
    private bool  needResetCurAnimation;        // 是否需要打断并立刻播放当前动画
    /// <summary>
    /// Counts down each frame from the playing animation's duration; at zero or less, the next
    /// queued or default animation is chosen.
    /// </summary>
    private float curAnimationRemainTime;       // 当前动画播放剩余的时间
    private AnimationReferenceAsset curAnimationAsset;      // 当前需要播放的动画
    private AnimationReferenceAsset defaultAnimationAsset;  // 默认的动画
    private Skin customSkin;                                // 自定义皮肤
    public SkeletonGraphic skeletonGraphic;                 // 控制Spine动画的类


    /// <summary>
    /// Returns null if there is no track 1 entry or it has completed. Otherwise it returns the
    /// entry's text, which UpdateAnimation compares to the default asset's name.
    /// </summary>
    public string GetCurAnimationName()
    {
        if (skeletonGraphic == null) { return null; }
        if (skeletonGraphic.AnimationState.GetCurrent(1) == null) { return null; }

        if (skeletonGraphic.AnimationState.GetCurrent(1).IsComplete) { return null; }

        return skeletonGraphic.AnimationState.GetCurrent(1).ToString();
    }

    // 设置当前的默认动画
    public void SetDefaultAnimation(AnimationReferenceAsset defaultAnimation)
    {
        defaultAnimationAsset = defaultAnimation;
    }

    // 播放动画
    // interupt == true 会打断当前的动画的播放
    public void PlayAnimation(AnimationReferenceAsset animation,bool interrupt)
    {
        // A null request is ignored, so whatever is already queued stays.
        if (animation == null) { return; }

        curAnimationAsset = animation;
        needResetCurAnimation = interrupt;
        isCurAnimationDirty = true;
    }

    /// <summary>
    /// For example, if B has 0.5 s left and A (1.2 s) is queued with no interrupt, A starts 0.5 s
    /// later and holds for 1.2 s. With interrupt, A starts on the next frame.
    /// </summary>
    private void UpdateAnimation(float deltaTime)
    {
        // 强制打断
        if (needResetCurAnimation)
        {
            isCurAnimationDirty = false;
            needResetCurAnimation = false;

            // Stays at 0 if nothing is queued, so the else branch picks the default animation on
            // the next frame.
            curAnimationRemainTime = 0; // 设置为0就可以立刻更新动画状态

            if (curAnimationAsset != null)
            {
                // Played without looping; the remaining time, not the loop, decides when playback
                // moves on.
                skeletonGraphic?.AnimationState.SetAnimation(1 /* trackIndex */, curAnimationAsset /* 播放的动画 */, false /* loop */);
                curAnimationRemainTime = curAnimationAsset.Animation.duration;
            }
        }
        else
        {
            curAnimationRemainTime -= deltaTime;
            if (curAnimationRemainTime <= 0)
            {
                // 如果当前动画已经脏化，进行新的一轮播放流程
                if (isCurAnimationDirty && curAnimationAsset != null)
                {
                    skeletonGraphic?.AnimationState.SetAnimation(1, curAnimationAsset, false);
                    curAnimationRemainTime = curAnimationAsset.Animation.duration;
                    isCurAnimationDirty = false;
                }
                else // 如果没有脏化，就播放默认的动画
                {
                    // The request has been used up; without a new PlayAnimation, the default
                    // animation plays from now on.
                    curAnimationAsset = null;
                    isCurAnimationDirty = false;
                    if (defaultAnimationAsset != null) 
                    {
                        // 如果现在播放的就是默认的动画，不需要重复设置
                        if (GetCurAnimationName() == defaultAnimationAsset.name) { return; }

                        // Only the default animation loops.
                        skeletonGraphic?.AnimationState.SetAnimation(1, defaultAnimationAsset, true);
                    }

                }
            } 
        }
    }

    void Update()
    {
        UpdateAnimation(Time.deltaTime);
    }

    void OnValidate()
    {
        if (sourceMaterial == null)
        {
            // Editor only: fills sourceMaterial from the first atlas asset's primary material when
            // none is assigned.
            skeletonGraphic = GetComponent<SkeletonGraphic>();
            if (skeletonGraphic != null)
                sourceMaterial = skeletonGraphic.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial;
        }
    }

    /// <summary>
    /// Any SetDefaultAnimation or PlayAnimation call made before Start is lost, because Start
    /// clears the state after Apply.
    /// </summary>
    IEnumerator Start()
    {
        Apply();

        isCurAnimationDirty = false;
        needResetCurAnimation = false;
        curAnimationRemainTime = 0;
        curAnimationAsset = null;
        defaultAnimationAsset = null;

        yield return new WaitForEndOfFrame();
    }

    [ContextMenu("Apply")]
    void Apply()
    {
        skeletonGraphic = GetComponent<SkeletonGraphic>();

        var skeleton = skeletonGraphic.Skeleton;

        // customSkin is created empty once and reused on later Apply calls.
        customSkin = customSkin ?? new Skin("custom skin");
        var baseSkin = skeleton.Data.FindSkin(baseSkinName);
        if (repack)
        {
            // Merges the default skin with the custom skin, then repacks them into one texture.
            // This sets runtimeMaterial and runtimeAtlas through the out parameters.
            var repackedSkin = new Skin("repacked skin");
            repackedSkin.AddAttachments(skeleton.Data.DefaultSkin);
            repackedSkin.AddAttachments(customSkin);
            repackedSkin = repackedSkin.GetRepackedSkin("repacked skin", sourceMaterial, out runtimeMaterial, out runtimeAtlas);
            skeleton.SetSkin(repackedSkin);
        }
        else
        {
            skeleton.SetSkin(customSkin);
        }

        // Resets bones and slots to the setup pose so the new skin's attachments show.
        skeleton.SetToSetupPose();


        // Update the mesh for rendering.
        skeletonGraphic.Update(0);
        skeletonGraphic.OverrideTexture = this.runtimeAtlas; // This is how Runtime Tab atlas replacement is done.
        // Frees assets that nothing references any more, such as textures left behind by
        // repacking.
        Resources.UnloadUnusedAssets();
    }
}
