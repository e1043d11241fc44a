/*
 * Drives the Spine animations of both camps' head icons and a skill effect on UI skeletons. Each
 * call finds the scene objects by fixed names and reaches their SpineSkeletonGraphicController.
 * Start sets each head's idle as its default animation. The attack and hurt methods first compare
 * the current animation name against a list of assets and skip the request on a match. A
 * successful attack also spawns a background effect under the camp's named parent.
 */
using Spine.Unity;
using UnityEngine;

public class CanvasSpineAnimationManager : MonoBehaviour
{
    //头像资源
    public AnimationReferenceAsset upCampHeadIconIdle;
    public AnimationReferenceAsset upCampHeadIconHurt;
    public AnimationReferenceAsset upCampHeadIconHurt1;
    public AnimationReferenceAsset upCampHeadIconAttack;

    public AnimationReferenceAsset downCampHeadIconIdle;
    public AnimationReferenceAsset downCampHeadIconHurt;
    public AnimationReferenceAsset downCampHeadIconHurt1;
    public AnimationReferenceAsset downCampHeadIconAttack;

    //技能spine特效
    public AnimationReferenceAsset skill1Animation;

    public void PlaySkill1Animation()
    {
        GameObject skillGameObject = GameObject.Find("skill1_spineAnimation");
        SpineSkeletonGraphicController controller = skillGameObject.transform.GetComponent<SpineSkeletonGraphicController>();
        controller.PlayAnimation(skill1Animation, false);
    }

    public float GetSkill1AnimationContinueTime()
    {
        // Spine animation durations are in seconds.
        return skill1Animation.Animation.Duration;
    }


    void Start()
    {
        SpineSkeletonGraphicController upHeadController = GameObject.Find("upHeadIcon").GetComponent<SpineSkeletonGraphicController>();
        SpineSkeletonGraphicController downHeadController = GameObject.Find("downHeadIcon").GetComponent<SpineSkeletonGraphicController>();
        upHeadController.SetDefaultAnimation(upCampHeadIconIdle);
        downHeadController.SetDefaultAnimation(downCampHeadIconIdle);
    }

    /// <summary>
    /// Reparents the effect and zeroes its local position and rotation so it sits exactly on the
    /// parent. It then adds an ExplodeEffect and initialises it.
    /// </summary>
    private void AddSfxTo(GameObject parent, GameObject sfx)
    {
        sfx.transform.parent = parent.transform;
        sfx.transform.localPosition = Vector3.zero;
        sfx.transform.localRotation = Quaternion.identity;
        sfx.AddComponent<ExplodeEffect>().InitExplode();
    }
    public void BackgroundAttackSfx(ChessLogicBase.Camp camp)
    {
        // The effect is created before the camp is checked, and it is parented only for Up or
        // Down.
        GameObject sfx = Instantiate(ChessBox.instance.backgroundAttackSfxPrefab);
        switch (camp)
        {
            case ChessLogicBase.Camp.Up:
                {
                    GameObject upBackgroundAnimationParent = GameObject.Find("upBackgroundAnimationParent");
                    AddSfxTo(upBackgroundAnimationParent, sfx);
                }
                break;
            case ChessLogicBase.Camp.Down:
                {
                    GameObject downBackgroundAnimationParent = GameObject.Find("downBackgroundAnimationParent");
                    AddSfxTo(downBackgroundAnimationParent, sfx);
                }
                break;
        }
    }
    /// <summary>
    /// An attack is ignored while that head plays either hurt animation or an attack already. For
    /// any other camp, nothing happens.
    /// </summary>
    public void PlayHeadIconAttackSpineAnimationAndBackgroundAttackSfx(ChessLogicBase.Camp camp)
    {
        SpineSkeletonGraphicController headIconSkeletonController = null;
        AnimationReferenceAsset[] conflictAnimationList = null;
        switch (camp)
        {
            case ChessLogicBase.Camp.Up:
                {
                    headIconSkeletonController = GameObject.Find("upHeadIcon").GetComponent<SpineSkeletonGraphicController>();
                    conflictAnimationList = new AnimationReferenceAsset[] { upCampHeadIconHurt1, upCampHeadIconHurt,upCampHeadIconAttack };
                    if (IsConflictWithCurAnimation(conflictAnimationList, headIconSkeletonController.GetCurAnimationName()))
                        return;
                    headIconSkeletonController.PlayAnimation(upCampHeadIconAttack, false);
                    BackgroundAttackSfx(ChessLogicBase.Camp.Up);
                    break;
                }
            case ChessLogicBase.Camp.Down:
                {
                    headIconSkeletonController = GameObject.Find("downHeadIcon").GetComponent<SpineSkeletonGraphicController>();
                    conflictAnimationList = new AnimationReferenceAsset[] { downCampHeadIconHurt1, downCampHeadIconHurt, downCampHeadIconAttack };
                    if (IsConflictWithCurAnimation(conflictAnimationList, headIconSkeletonController.GetCurAnimationName()))
                        return;
                    headIconSkeletonController.PlayAnimation(downCampHeadIconAttack, false);
                    BackgroundAttackSfx(ChessLogicBase.Camp.Down);
                }
                break;
        }

    }

    /// <summary>
    /// Matches the current animation name against each asset's object name, so an asset counts only
    /// if it is named like its animation. The check returns true on the first match, and an empty
    /// list gives false.
    /// </summary>
    private bool IsConflictWithCurAnimation(AnimationReferenceAsset[] conflictAnimationList, string curAnimationName)
    {
        foreach (var item in conflictAnimationList)
        {
            if (curAnimationName == item.name)
                return true;
        }
        return false;
    }

    /// <summary>
    /// A single static generator is shared by every instance for the hurt choice.
    /// </summary>
    static System.Random random = new System.Random();
    /// <summary>
    /// Only a playing hurt blocks a new hurt, so a hurt can interrupt an attack but not the
    /// reverse.
    /// </summary>
    public void PlayHeadIconHurtSpineAnimation(ChessLogicBase.Camp camp)
    {
        SpineSkeletonGraphicController headIconSkeletonController = null;
        AnimationReferenceAsset[] conflictAnimationList = null;
        switch (camp)
        {
            case ChessLogicBase.Camp.Up:
                {
                    headIconSkeletonController = GameObject.Find("upHeadIcon").GetComponent<SpineSkeletonGraphicController>();
                    conflictAnimationList = new AnimationReferenceAsset[] { upCampHeadIconHurt, upCampHeadIconHurt1};
                    if (IsConflictWithCurAnimation(conflictAnimationList, headIconSkeletonController.GetCurAnimationName()))
                        return;
                    // Next(2) yields 0 or 1, so each hurt variant has an even chance.
                    if (random.Next(2) == 0)
                        headIconSkeletonController.PlayAnimation(upCampHeadIconHurt, false);
                    else
                        headIconSkeletonController.PlayAnimation(upCampHeadIconHurt1, false);
                    break;
                }
            case ChessLogicBase.Camp.Down:
                {
                    headIconSkeletonController = GameObject.Find("downHeadIcon").GetComponent<SpineSkeletonGraphicController>();
                    conflictAnimationList = new AnimationReferenceAsset[] { downCampHeadIconHurt, downCampHeadIconHurt1 };
                    if (IsConflictWithCurAnimation(conflictAnimationList, headIconSkeletonController.GetCurAnimationName()))
                        return;
                    if (random.Next(2) == 0)
                        headIconSkeletonController.PlayAnimation(downCampHeadIconHurt, false);
                    else
                        headIconSkeletonController.PlayAnimation(downCampHeadIconHurt1, false);
                }
                break;
        }

    }

    void Update()
    {
        // Pressing A triggers the down camp's attack and effect.
        if (Input.GetKeyDown(KeyCode.A))
            PlayHeadIconAttackSpineAnimationAndBackgroundAttackSfx(ChessLogicBase.Camp.Down);
    }
}
