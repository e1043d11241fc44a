/*
 * Runs a battle in which both camps fight on their own timers. Every unit counts its cooldown down
 * each frame, and at zero it hits a random unit of the other camp: the front row in melee, and
 * rear rows by bullet. The up camp acts first and the down camp second, then the base class checks
 * formation and respawns.
 */
using System.Collections.Generic;
using UnityEngine;
using static ChessboxLayout;

public class RandomAttackChessBoxLogic : ChessboxLogicBase
{

    public override void Init()
    {
        InitChessBox();
    }

    public override void Update(float deltaTime)
    {
        this.UpdateTeam(this.upCamp, this.downCamp, deltaTime);
        this.UpdateTeam(this.downCamp, this.upCamp, deltaTime);
        this.MaintainTeamFormation();
        this.CheckCampAliveAndTryRespownNewCamp();
    }


    private void UpdateTeam(TeamRowFormation team, TeamRowFormation otherTeam, float deltaTime)
    {
        team.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            var maker = camp[i][j] as RandomAttackChessLogic;
            if (maker == null)
            {
                return true;
            }

            maker.cd -= deltaTime;
            if(maker.cd < 0)
            {
                maker.cd = 0;
            }
            // The cooldown stays at zero while the other camp has no target, so the unit fires on
            // the first frame a target appears.
            if (maker.cd <= 0)
            {
                var target = this.RandomChooseTarget(otherTeam) as RandomAttackChessLogic;
                if (target != null)
                {
                    if(i == 0)
                    {
                        this.CombatAttack(maker, target);
                    }
                    else if (team.setting.isBulletAttackDelay)
                    {
                        this.DelayBulletAttack(maker, target);
                    }
                    else
                    {
                        this.BulletAttack(maker, target);
                    }
                    maker.cd = maker.max_cd;
                }
            }
            return true;
        });
    }

    public override ChessLogicBase CreateChessLogic(CampSetting setting, string word, ChessLogicBase.Camp camp)
    {
        RandomAttackChessLogic res = new RandomAttackChessLogic();
        res.Init(setting, word, camp);
        return res;
    }

    public override void Skill1Attack()
    {
    }

    public override void EnemySkillAttack()
    {
    }
}

public class RandomAttackChessLogic : ChessLogicBase
{

    public void Init(CampSetting campSetting, string chessWord, ChessLogicBase.Camp chessCamp)
    {
        base.Init(campSetting, chessWord, chessCamp);
        // A random starting cooldown in [0, max_cd) staggers the first shots; with max_cd 2, a
        // unit first fires at some point within 2 seconds.
        this.cd = (float)ChessLogicBase.random.NextDouble() * this.max_cd;
    }
}
