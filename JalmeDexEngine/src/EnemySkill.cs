/*
 * Runs the enemy skill the same way as the player's skill, with the enemy config and the enemy
 * damage call. Before starting, it also turns off the player's skill icon. SkillManager fires it
 * on its own as soon as its cooldown is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySkill : SkillBase
{
    public override void Attack()
    {
        if (cd <= 0)
        {
            ResetCd(); // 技能进入冷却

            // Turns off the player's skill icon for now. The next UpdateSkill call sets it again
            // from skill1.IsReady().
            SkillManager.instance.PauseOtherSkill();

            SkillManager.instance.StartCoroutine(PlaySkillSfx());
        }
    }

    IEnumerator PlaySkillSfx()
    {
        // 暂停游戏
        ChessBox.instance.pause = true;

        // 播放敌人的技能动画
        GameObject poseSfx = GameObject.Instantiate(ChessBox.instance.enemySkillConfig.poseSfxPrefab);
        poseSfx.AddComponent<ExplodeEffect>().InitExplode();
        GameObject skill1SfxParent = GameObject.Find("CanvasTop").transform.Find("skill1SfxParent").gameObject;
        poseSfx.transform.position = skill1SfxParent.transform.position;
        poseSfx.transform.position = new Vector3(poseSfx.transform.position.x, poseSfx.transform.position.y, -80);

        yield return new WaitForSeconds(1f);

        // 播放敌人的主技能特效
        GameObject sfx = GameObject.Instantiate(ChessBox.instance.enemySkillConfig.SfxPrefab);
        // This effect gets InitExplode(1.5f); the pose effect and Skill1 use the call with no
        // argument.
        sfx.AddComponent<ExplodeEffect>().InitExplode(1.5f);
        sfx.transform.position = skill1SfxParent.transform.position;
        sfx.transform.position = new Vector3(sfx.transform.position.x, sfx.transform.position.y, -80);

        yield return new WaitForSeconds(ChessBox.instance.enemySkillConfig.damageOccureTime);

        // 技能命中的时机造成伤害
        ChessBox.instance.logic.EnemySkillAttack();

        // 屏幕震动
        GameObject.Find("ScreenShake").transform.GetComponent<CameraShake>()?
                  .ShakeCamera(ChessBox.instance.enemySkillConfig.shakeConfig);

        // 之后继续游戏运行
        yield return new WaitForSeconds(Mathf.Max(1 - ChessBox.instance.enemySkillConfig.damageOccureTime, 0.1f));

        ChessBox.instance.pause = false;
    }
}
