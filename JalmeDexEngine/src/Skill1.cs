/*
 * Runs the player's first skill: when the cooldown has run out, Attack restarts it and starts a
 * timed sequence on SkillManager. The sequence pauses the board, shows a pose effect, waits one
 * second, shows the main effect, then waits damageOccureTime before dealing damage through the
 * board logic and shaking the camera. It unpauses after a short tail. PlaySkillSpineAnimation is a
 * second sequence that plays a canvas Spine animation in place of the effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Skill1 : SkillBase
{
    public override void Attack()
    {
        // The cooldown is restarted before the coroutine starts, so more clicks during the
        // sequence do nothing.
        if (cd <= 0)
        {
            ResetCd(); // 技能进入冷却

            // Skill1 is created with new and is not a MonoBehaviour, so the coroutine has to run
            // on the SkillManager component.
            SkillManager.instance.StartCoroutine(PlaySkillSfx());
        }
    }

    IEnumerator PlaySkillSfx()
    {
        // 暂停游戏
        ChessBox.instance.pause = true;

        // 播放玩家的技能动画
        GameObject poseSfx = GameObject.Instantiate(ChessBox.instance.skill1Config.poseSfxPrefab);
        poseSfx.AddComponent<ExplodeEffect>().InitExplode();
        // Both effects are placed at this CanvasTop anchor.
        GameObject skill1SfxParent = GameObject.Find("CanvasTop").transform.Find("skill1SfxParent").gameObject;
        poseSfx.transform.position = skill1SfxParent.transform.position;
        // Only z is overridden, with -80; x and y stay at the anchor's position.
        poseSfx.transform.position = new Vector3(poseSfx.transform.position.x, poseSfx.transform.position.y, -80);

        yield return new WaitForSeconds(1f);

        // 播放玩家的主技能特效
        GameObject sfx = GameObject.Instantiate(ChessBox.instance.skill1Config.SfxPrefab);
        sfx.AddComponent<ExplodeEffect>().InitExplode();
        sfx.transform.position = skill1SfxParent.transform.position;
        sfx.transform.position = new Vector3(sfx.transform.position.x, sfx.transform.position.y, -80);

        // Damage lands damageOccureTime seconds after the main effect appears.
        yield return new WaitForSeconds(ChessBox.instance.skill1Config.damageOccureTime);

        // 技能命中的时机造成伤害
        ChessBox.instance.logic.Skill1Attack();

        // 屏幕震动
        GameObject.Find("ScreenShake").transform.GetComponent<CameraShake>()?
                  .ShakeCamera(ChessBox.instance.skill1Config.shakeConfig);

        // 之后继续游戏运行
        yield return new WaitForSeconds(Mathf.Max(1 - ChessBox.instance.skill1Config.damageOccureTime, 0.1f));

        ChessBox.instance.pause = false;
    }

    /// <summary>
    /// Waits the length the animation manager reports, hides the Spine object, then deals damage
    /// and unpauses. It has no effects or shake.
    /// </summary>
    IEnumerator PlaySkillSpineAnimation()
    {
        CanvasSpineAnimationManager animationManager = GameObject.Find("Canvas").transform.GetComponent<CanvasSpineAnimationManager>();

        GameObject skill1SpineAnimation = GameObject.Find("CanvasTop").transform.Find("skill1_spineAnimation").gameObject;
        skill1SpineAnimation.SetActive(true);

        // 暂停游戏
        ChessBox.instance.pause = true;

        animationManager.PlaySkill1Animation();
        yield return new WaitForSeconds(animationManager.GetSkill1AnimationContinueTime());

        skill1SpineAnimation.gameObject.SetActive(false);

        // 造成伤害
        ChessBox.instance.logic.Skill1Attack();

        // 继续游戏
        ChessBox.instance.pause = false;
    }
}
