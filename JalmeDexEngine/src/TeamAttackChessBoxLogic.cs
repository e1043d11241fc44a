/*
 * Board rule in which each camp attacks as a group on a shared timer. The down camp starts half a
 * cycle later, so the two camps take turns. A timer hit gives every piece in that camp an attack
 * token and a small random delay. UpdateTeam spends each token: a front-row piece hits a random
 * enemy front-row piece in melee, and any other row fires a bullet, delayed or not. Each tick then
 * keeps the formation in place and respawns camps.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeamAttackChessBoxLogic : ChessboxLogicBase
{
    /// <summary>
    /// Static and shared by all instances; Init overwrites it with ChessBox.instance.cd.
    /// </summary>
    public static float teamAttackColdDownTime = 3;
    private float upCampAttackCD   = 0f;
    /// <summary>
    /// With a 3 s cycle, the up camp attacks at 0, 3, 6 s and the down camp at 1.5, 4.5 s.
    /// </summary>
    private float downCampAttackCD = 0.5f * teamAttackColdDownTime;

    public override void Init()
    {
        InitChessBox();
        // Read before the two timers are reset, so they use the new cycle and not the field
        // initializer's value.
        teamAttackColdDownTime = ChessBox.instance.cd;

        upCampAttackCD   = 0f;
        downCampAttackCD = 0.5f * teamAttackColdDownTime;
    }

    public override ChessLogicBase CreateChessLogic(CampSetting setting, string word, ChessLogicBase.Camp camp)
    {
        TeamAttackChessLogic logic = new TeamAttackChessLogic();
        logic.Init(setting, word, camp);
        return logic;
    }

    /// <summary>
    /// Order each tick: hand out tokens, fire with them, keep the formation, then check for
    /// respawn.
    /// </summary>
    public override void Update(float deltaTime)
    {
        upCampAttackCD   -= deltaTime;
        downCampAttackCD -= deltaTime;

        // 进攻冷却完毕
        if (upCampAttackCD <= 0)
        {
            // 双方队伍准备进攻
            TeamAttack(upCamp);

            // 重置冷却
            upCampAttackCD = teamAttackColdDownTime;
        }

        if (downCampAttackCD <= 0)
        {
            // 双方队伍准备进攻
            TeamAttack(downCamp);

            // 重置冷却
            downCampAttackCD = teamAttackColdDownTime;
        }

        // 攻击所做的动作，内部含有攻击冷却的更新，和攻击的发射
        UpdateTeam(upCamp,downCamp,deltaTime);
        UpdateTeam(downCamp, upCamp,deltaTime);

        MaintainTeamFormation();

        CheckCampAliveAndTryRespownNewCamp();
    }

    // 更新队伍的攻击冷却，和攻击的令牌
    private void UpdateTeam(TeamRowFormation team,TeamRowFormation otherTeam, float deltaTime)
    {
        // A piece acts only while it holds a token. It first counts down the 0–0.8 s delay from
        // TeamAttack, then attacks one target.
        team.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            TeamAttackChessLogic logic = (TeamAttackChessLogic)camp[i][j];
            if (logic == null) { return true; }
            if (!logic.needAttack) { return true; }

            // 更新冷却
            logic.cd -= deltaTime;
            // 保持数值的安全性
            if (logic.cd < 0) { logic.cd = 0; }

            // 技能冷却好，一旦冷却好就不主动放技能，而是循环
            // 等待全军进攻之后全军CD
            if (logic.cd <= 0)
            {
                // 随机选一个攻击目标
                TeamAttackChessLogic target = (TeamAttackChessLogic)RandomChooseTarget(otherTeam);
                if (target != null)
                {
                    // 第一行是近战
                    if (i == 0)
                    {
                        CombatAttack(logic,target);
                    }
                    else
                    {
                        // 第一行之后的远战，远战类型下面在设置
                        // 有发射延迟
                        if (team.setting.isBulletAttackDelay)
                        {
                            DelayBulletAttack(logic, target);
                        }
                        else
                        {
                            BulletAttack(logic, target);
                        }
                    }

                    // The token is used only when a target exists. With no target the piece keeps
                    // the token and tries again every frame.
                    logic.needAttack = false;

                    // 重置冷却
                    logic.cd = teamAttackColdDownTime;
                }
            }


            return true;
        });
    }

    // 给该队伍中的每一个棋子赋予一次攻击机会
    private void TeamAttack(TeamRowFormation team)
    {
        team.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            TeamAttackChessLogic logic = (TeamAttackChessLogic)camp[i][j];
            if (logic == null) { return true; }

            // 赋予攻击令牌
            logic.needAttack = true;

            // 还是加一点点错开的随机数
            logic.cd = (float)random.NextDouble() * 0.8f;

            return true;
        });
    }

    public override void Skill1Attack()
    {
        
    }

    public override void EnemySkillAttack()
    {

    }
}
