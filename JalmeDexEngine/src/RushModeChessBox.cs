/*
 * Runs a battle in two phases. In rush mode the down camp advances upward as a whole, any up unit
 * it overruns dies, and only the up camp's front row strikes back in melee. In push mode the up
 * camp's front row hits the whole down camp at once, knocks survivors back, and the up camp creeps
 * downward. Two front-line values hold the state of each mode and are converted to and from team
 * offsets when the mode flips. The flip happens whenever the up camp is wiped out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static ChessboxLayout;

public class RushAttackChessBoxLogic : ChessboxLogicBase
{
    /// <summary>
    /// Starts true, so the first up camp fights in rush mode; after that SwitchMode sets it from
    /// upCampIdx, and it is true only for index 0.
    /// </summary>
    private bool rushMode = true;
    /// <summary>
    /// Set from the up team offset when push mode starts and reset to the front row's lowest y each
    /// push frame; between resets, SetUpCampFrontLine can only lower it.
    /// </summary>
    private float upCampFrontLine;
    /// <summary>
    /// Down-camp mirror of upCampFrontLine: the highest y of the down front row, which
    /// SetDownCampFrontLine can only raise.
    /// </summary>
    private float downCampFrontLine;

    public override ChessLogicBase CreateChessLogic(CampSetting setting, string word, ChessLogicBase.Camp camp)
    {
        var res = new RushAttackChessLogic();
        res.Init(setting, word, camp);
        return res;
    }

    public override void Init()
    {
        this.InitChessBox();
    }

    /// <summary>
    /// Gives the y that a row of the up camp may not pass. Row 0 is held one ahead-offset from the
    /// down camp's front line. A later row is rowIdx offsets from the up camp's own front line; for
    /// example, a front line of 10 with an offset y of 1.5 puts row 2 at 7.
    /// </summary>
    private float GetUpCampRowFrontLine(int rowIdx)
    {
        if(rowIdx == 0)
        {
            return downCampFrontLine - ChessBox.instance.layout.GetUpCampRowAheadOffset().y;
        }
        return upCampFrontLine - rowIdx * ChessBox.instance.layout.GetUpCampRowAheadOffset().y;
    }

    /// <summary>
    /// Down-camp mirror: row 0 is bounded by the up camp's front line, and later rows by the down
    /// camp's own front line less rowIdx offsets.
    /// </summary>
    private float GetDownCampRowFrontLine(int rowIdx)
    {
        if (rowIdx == 0)
        {
            return upCampFrontLine - ChessBox.instance.layout.GetDownCampRowAheadOffset().y;
        }
        return downCampFrontLine - rowIdx * ChessBox.instance.layout.GetDownCampRowAheadOffset().y;
    }

    /// <summary>
    /// Only front-row positions count, and here the line can only move down, so the furthest
    /// advance of any front unit wins.
    /// </summary>
    private void SetUpCampFrontLine(int rowIdx, float rowFrontLine)
    {
        if(rowIdx != 0)
        {
            return;
        }
        if(rowFrontLine < upCampFrontLine)
        {
            upCampFrontLine = rowFrontLine;
        }
    }

    /// <summary>
    /// Mirror for the down camp: only the front row counts, and the line only moves up.
    /// </summary>
    private void SetDownCampFrontLine(int rowIdx, float rowFrontLine)
    {
        if (rowIdx != 0)
        {
            return;
        }
        if (rowFrontLine > downCampFrontLine)
        {
            downCampFrontLine = rowFrontLine;
        }
    }

    /// <summary>
    /// The front line is the team offset plus the layout offset of the first row index, so push
    /// mode starts from where the formation stands.
    /// </summary>
    private void CalFrontLineByTeamOffset()
    {
        this.upCampFrontLine = this.upCamp.GetTeamOffset().y + ChessBox.instance.layout.GetUpCampRowOffset(this.upCamp.GetFirstRowIdx());
        this.downCampFrontLine = this.downCamp.GetTeamOffset().y + ChessBox.instance.layout.GetDownCampRowOffset(this.downCamp.GetFirstRowIdx());
    }

    /// <summary>
    /// Inverse of CalFrontLineByTeamOffset, with x and z reset to 0; for example, a front line of 4
    /// and a row offset of 1 give a team offset y of 3.
    /// </summary>
    private void CalTeamOffsetByFrontLine()
    {
        this.upCamp.SetTeamOffset(new Vector3(0, this.upCampFrontLine - ChessBox.instance.layout.GetUpCampRowOffset(this.upCamp.GetFirstRowIdx()),0));
        this.downCamp.SetTeamOffset(new Vector3(0, this.downCampFrontLine - ChessBox.instance.layout.GetDownCampRowOffset(this.downCamp.GetFirstRowIdx()),0));
    }

    /// <summary>
    /// Entering rush mode snaps both teams onto the front lines that push mode left behind.
    /// Entering push mode derives the front lines from the current offsets. The camera follows only
    /// in rush mode.
    /// </summary>
    private void SwitchMode()
    {
        this.rushMode = this.upCampIdx == 0;
        if (this.rushMode)
        {
            this.CalTeamOffsetByFrontLine();
        }
        else
        {
            this.CalFrontLineByTeamOffset();
        }
        ChessBox.instance.cameraFollow = this.rushMode;
    }

    /// <summary>
    /// Deals the maker's attackDamage to every unit of the team in one blow. Units at zero health
    /// or below play a dead action whose callback destroys the entity, and their logic is dropped
    /// at once through TryDestoryChessById. Survivors play a repulse along the maker-to-target
    /// direction, which is given their row and their camp's front-line getter and setter, plus a
    /// hit effect that faces back at the maker.
    /// </summary>
    public void CombatTeamAttack(ChessLogicBase maker, TeamRowFormation team)
    {
        GameObject attackSfx = GameObject.Instantiate(ChessBox.instance.CombatAttackSfxPrefab);
        attackSfx.transform.forward = ChessLogicBase.GetCampForwardDirection(maker.camp);
        attackSfx.transform.parent = maker.entity.transform;
        attackSfx.AddComponent<ExplodeEffect>().InitExplode();
        attackSfx.transform.position = maker.entity.transform.position - Vector3.forward * 20f;

        maker.entity.DoAction(new ChessAttack(), ChessEntity.ChessActionEnum.attack);

        team.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            var target = camp[i][j];
            if (target == null)
            {
                return true;
            }

            target.health -= maker.attackDamage;
            Vector3 towardDir;
            if (target.health <= 0)
            {
                // The callback captures this local, so it still reaches the entity after
                // TryDestoryChessById has dropped the logic.
                ChessEntity deadEntity = target.entity;
                ChessDead.DeadActionFinishCallback resetEntity = () =>
                {
                    deadEntity.DestoryChessEntity();
                };

                target.entity.DoAction(
                    new ChessDead(
                        target.entity.transform,
                        resetEntity,
                        target.camp
                        , true, new Vector3(), null
                        ),
                    ChessEntity.ChessActionEnum.dead
                    );

                this.TryDestoryChessById(target.id);
            }
            else
            {
                towardDir = (target.entity.transform.position - maker.entity.transform.position).normalized;

                switch (target.camp)
                {
                    case ChessLogicBase.Camp.Up:
                        target.entity.DoAction(new ChessRepulse(towardDir, i, ChessLogicBase.Camp.Up, this.GetUpCampRowFrontLine, this.SetUpCampFrontLine), ChessEntity.ChessActionEnum.repulse);
                        break;
                    case ChessLogicBase.Camp.Down:
                        target.entity.DoAction(new ChessRepulse(towardDir, i, ChessLogicBase.Camp.Down, this.GetDownCampRowFrontLine, this.SetDownCampFrontLine), ChessEntity.ChessActionEnum.repulse);
                        break;
                }

                GameObject hitSfx = GameObject.Instantiate(ChessBox.instance.CombatHitSfxPrefab);
                hitSfx.transform.forward = -(target.entity.transform.position - maker.entity.transform.position).normalized;
                hitSfx.AddComponent<ExplodeEffect>().InitExplode();
                hitSfx.transform.position = target.entity.transform.position;
                hitSfx.transform.parent = target.entity.transform;
            }

            return true;
        });
    }

    /// <summary>
    /// Rush mode moves the down camp before the up camp checks for overrun units, so kills use this
    /// frame's positions. Push mode refreshes the front lines from real positions before the
    /// attacks and the advance read them.
    /// </summary>
    public override void Update(float deltaTime)
    {
        if (rushMode)
        {
            this.DownTeamRush();
            this.UpdateUpCampRushMode(deltaTime);
            this.UpdateDownCampRushMode(deltaTime);
        }
        else
        {
            this.UpdateFrontLine();
            this.UpdateDownCampPushMode(deltaTime);
            this.UpdateUpCampPushMode(deltaTime);
            this.CampPushAhead(deltaTime);
        }
        this.MaintainTeamFormation();
        this.CheckCampAliveAndTryRespownNewCamp();
    }

    /// <summary>
    /// A camp whose front row has fully died loses that row and, if it can respawn, gets a new row
    /// built at the last index; a down-camp respawn also moves the up camp ahead.
    /// </summary>
    public void MaintainTeamFormation()
    {
        // 队形维持
        if (!this.upCamp.IsRowAlive(0))
        {
            this.upCamp.DestroyRow(0);
            if (this.upCamp.CanRespown())
            {
                this.upCamp.ReInitRow(this.upCamp.GetRowCont() - 1);
            }
        }

        if (!this.downCamp.IsRowAlive(0))
        {
            this.downCamp.DestroyRow(0);
            if (this.downCamp.CanRespown())
            {
                this.downCamp.ReInitRow(this.downCamp.GetRowCont() - 1);
                this.upCamp.MoveAhead();
            }
        }
    }

    /// <summary>
    /// A wiped down camp is replaced by the next down setting and keeps the old first row index and
    /// offset, so it appears where the old team stood; after the last setting no new camp is built.
    /// The up index cycles 0, 1, 0, and every wipe of the up camp calls SwitchMode even when no new
    /// camp is built.
    /// </summary>
    public void CheckCampAliveAndTryRespownNewCamp()
    {
        // 检测阵营是否存活
        if (!this.downCamp.IsAlive())
        {
            this.downCampIdx++;
            if (this.downCampIdx < ChessBox.instance.downCampSetting.Count)
            {
                int firstRowIdx = this.downCamp.GetFirstRowIdx();
                Vector3 teamOffset = this.downCamp.GetTeamOffset();
                this.downCamp = new TeamRowFormation();
                this.downCamp.Init(
                    this.CreateChessLogic,
                    ChessLogicBase.Camp.Down,
                    ChessBox.instance.downCampSetting[this.downCampIdx],
                    firstRowIdx,
                    teamOffset
                );
            }
        }

        if (!this.upCamp.IsAlive())
        {
            this.upCampIdx = (this.upCampIdx + 1) % 2;
            if (this.upCampIdx < ChessBox.instance.upCampSetting.Count)
            {
                int firstRowIdx = this.upCamp.GetFirstRowIdx();
                Vector3 teamOffset = this.upCamp.GetTeamOffset();
                this.upCamp = new TeamRowFormation();
                this.upCamp.Init(
                    this.CreateChessLogic,
                    ChessLogicBase.Camp.Up,
                    ChessBox.instance.upCampSetting[this.upCampIdx],
                    firstRowIdx,
                    teamOffset
                );
            }
            this.SwitchMode();
        }
    }
    /// <summary>
    /// Moves the whole down team up through its team offset at rushSpeed per second.
    /// </summary>
    private void DownTeamRush()
    {
        this.downCamp.SetTeamOffset(this.downCamp.GetTeamOffset() + Vector3.up * ChessBox.instance.rushSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Every down unit fights: the front row in melee, and rear rows by delayed or direct bullet
    /// according to the camp setting.
    /// </summary>
    private void UpdateDownCampRushMode(float deltaTime)
    {
        this.downCamp.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            var maker = camp[i][j] as RushAttackChessLogic;
            
            maker.cd -= deltaTime;
            if (maker.cd < 0)
            {
                maker.cd = 0;
            }
            if (maker.cd <= 0)
            {
                var target = this.RandomChooseTarget(this.upCamp) as RushAttackChessLogic;
                if (target != null)
                {
                    if (i == 0)
                    {
                        this.CombatAttack(maker, target);
                    }
                    else if (this.downCamp.setting.isBulletAttackDelay)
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

    /// <summary>
    /// Kills overrun up units first, then lets the up front row attack, always in melee.
    /// </summary>
    private void UpdateUpCampRushMode(float deltaTime)
    {
        if(this.upCamp == null)
        {
            return;
        }
        // 消除超出边界的队伍
        bool hasDeadline = false;
        float deadline = 0f;

        ChessLogicBase downFrontChess = this.downCamp.RandomChooseTargetFromFirstRow();
        if (downFrontChess != null)
        {
            hasDeadline = true;
            deadline = downFrontChess.entity.transform.position.y;
        }
        // The overrun line is a random down front-row unit's y plus half the height of each camp's
        // unit, so an up unit dies once its centre dips below the point where the two would touch;
        // with no down front row, nothing is killed.
        deadline += 0.5f * ChessBox.instance.layout.GetChessHeight(1, this.downCamp.setting) + 0.5f * ChessBox.instance.layout.GetChessHeight(1, this.upCamp.setting);

        this.upCamp.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            if (!hasDeadline)
            {
                return false;
            }
            if (camp[i][j].entity.transform.position.y < deadline)
            {
                ChessEntity deadEntity = camp[i][j].entity;
                ChessDead.DeadActionFinishCallback resetEntity = () =>
                {
                    deadEntity.DestoryChessEntity();
                };
                camp[i][j].entity.DoAction(new ChessDead(camp[i][j].entity.transform, resetEntity, camp[i][j].camp), ChessEntity.ChessActionEnum.dead);
                this.TryDestoryChessById(camp[i][j].id);
            }
            return true;
        });

        // 只有第一排可以攻击
        this.upCamp.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            // Rear up rows also skip the cooldown countdown, so they keep their value until they
            // reach row 0.
            if (i != 0)
            {
                return false;
            }
            var maker = camp[i][j] as RushAttackChessLogic;

            maker.cd -= deltaTime;
            if (maker.cd < 0)
            {
                maker.cd = 0;
            }
            if (maker.cd <= 0)
            {
                var target = this.RandomChooseTarget(this.downCamp) as RushAttackChessLogic;
                if (target != null)
                {
                    this.CombatAttack(maker, target);
                    maker.cd = maker.max_cd;
                }
            }
            return true;
        });
    }


    /// <summary>
    /// Once ready, row 0 hits the whole down camp. RandomChooseTarget only checks that the down
    /// camp still has a unit, and the cooldown stays at zero until it does.
    /// </summary>
    private void UpdateUpCampPushMode(float deltaTime)
    {
        this.upCamp.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            if (i != 0)
            {
                return false;
            }
            var maker = camp[i][j] as RushAttackChessLogic;
            maker.cd -= deltaTime;
            if (maker.cd < 0)
            {
                maker.cd = 0;
            }
            if (maker.cd <= 0 && (this.RandomChooseTarget(this.downCamp) as RushAttackChessLogic) != null)
            {
                this.CombatTeamAttack(maker, this.downCamp);
                maker.cd = maker.max_cd;
            }
            return true;
        });
    }

    /// <summary>
    /// Same as the rush-mode down update: down units keep firing at random up units while they are
    /// pushed back.
    /// </summary>
    private void UpdateDownCampPushMode(float deltaTime)
    {
        this.downCamp.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            var maker = camp[i][j] as RushAttackChessLogic;
            maker.cd -= deltaTime;
            if (maker.cd < 0)
            {
                maker.cd = 0;
            }
            if (maker.cd <= 0)
            {
                var target = this.RandomChooseTarget(this.upCamp) as RushAttackChessLogic;
                if (target != null)
                {
                    if (i == 0)
                    {
                        this.CombatAttack(maker, target);
                    }
                    else if (this.downCamp.setting.isBulletAttackDelay)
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

    /// <summary>
    /// Takes the lowest up front-row y and the highest down front-row y; the ±99999 start values
    /// remain if a front row is empty.
    /// </summary>
    private void UpdateFrontLine()
    {
        this.upCampFrontLine = 99999f;
        this.upCamp.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            if (i > 0)
            {
                return false;
            }
            if (camp[i][j].entity.transform.position.y < this.upCampFrontLine)
            {
                this.upCampFrontLine = camp[i][j].entity.transform.position.y;
            }

            return true;
        });
        this.downCampFrontLine = -99999f;
        this.downCamp.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            if (i > 0)
            {
                return false;
            }
            if (camp[i][j].entity.transform.position.y > this.downCampFrontLine)
            {
                this.downCampFrontLine = camp[i][j].entity.transform.position.y;
            }

            return true;
        });
    }

    /// <summary>
    /// Moves every up unit down at 10 units per second, but no further than its row's limit. For
    /// example, with deltaTime 0.02 a unit at 5.1 whose limit is 5.0 would reach 4.9, so it is set
    /// to 5.0 instead. Each front-row result then feeds SetUpCampFrontLine.
    /// </summary>
    private void CampPushAhead(float deltaTime)
    {
        this.upCamp.TravelCamp((int i, int j, List<ChessLogicBase>[] camp) =>
        {
            Transform trans = camp[i][j].entity.transform;
            Vector3 pos = trans.position - Vector3.up * deltaTime * 10f;
            if (pos.y > this.GetUpCampRowFrontLine(i))
            {
                trans.position = pos;
            }
            else
            {
                trans.position = new Vector3(trans.position.x, this.GetUpCampRowFrontLine(i), trans.position.z);
            }
            this.SetUpCampFrontLine(i, trans.position.y);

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

public class RushAttackChessLogic : ChessLogicBase
{

    public void Init(CampSetting campSetting, string chessWord, ChessLogicBase.Camp chessCamp)
    {
        base.Init(campSetting, chessWord, chessCamp);
        // A random starting cooldown staggers each unit's first attack.
        this.cd = (float)ChessLogicBase.random.NextDouble() * this.max_cd;
    }
}
