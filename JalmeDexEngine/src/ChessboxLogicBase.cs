/*
 * The base for a battle between two camps, Up and Down, each a TeamRowFormation built from the
 * indexed entry of ChessBox.instance's camp setting lists. Subclasses supply Init, Update, the
 * skill attacks and CreateChessLogic, which the formations use to make each piece. InitChessBox
 * must run before any attack or lookup, because those read upCamp and downCamp. An attack plays
 * effects and lowers the receiver's health; a piece at zero plays its death action and is removed
 * from its formation by id. MaintainTeamFormation and CheckCampAliveAndTryRespownNewCamp then
 * refill rows and swap in the next camp setting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ChessboxLogicBase
{
    protected static System.Random random = new System.Random();
    protected List<string> upWordList;
    protected List<string> downWordList;
    /// <summary>
    /// Indexes into ChessBox.instance.upCampSetting and downCampSetting; each one advances when its
    /// camp is wiped out.
    /// </summary>
    public int upCampIdx;
    public int downCampIdx;
    public TeamRowFormation upCamp;
    public TeamRowFormation downCamp;

    public abstract void Init();
    public abstract void Update(float deltaTime);
    public abstract ChessLogicBase CreateChessLogic(CampSetting setting, string word, ChessLogicBase.Camp camp);
    public abstract void Skill1Attack();
    public abstract void EnemySkillAttack();

    /// <summary>
    /// Builds both formations from the current setting indexes, with first row index 0 and no team
    /// offset.
    /// </summary>
    protected void InitChessBox()
    {
        upCamp = new TeamRowFormation();
        downCamp = new TeamRowFormation();

        upCamp.Init(CreateChessLogic, ChessLogicBase.Camp.Up, ChessBox.instance.upCampSetting[upCampIdx], 0, Vector3.zero);
        downCamp.Init(CreateChessLogic, ChessLogicBase.Camp.Down, ChessBox.instance.downCampSetting[downCampIdx], 0, Vector3.zero);
    }

    /// <summary>
    /// An immediate melee hit. It spawns an attack effect parented to the attacker, 20 units along
    /// -Z from it, plays the attacker's attack action, and applies damage at once.
    /// </summary>
    public void CombatAttack(ChessLogicBase maker, ChessLogicBase receiver)
    {
        GameObject attackSfx = GameObject.Instantiate(ChessBox.instance.CombatAttackSfxPrefab);
        attackSfx.transform.forward = ChessLogicBase.GetCampForwardDirection(maker.camp);
        attackSfx.transform.parent = maker.entity.transform;
        var explode = attackSfx.AddComponent<ExplodeEffect>();
        explode.InitExplode();
        attackSfx.transform.position = maker.entity.transform.position - Vector3.forward * 20;
        maker.entity.DoAction(new ChessAttack(), ChessEntity.ChessActionEnum.attack);


        // Damage goes through the health setter, which updates the display. At zero or below, the
        // piece plays its death action, whose finish callback destroys the entity captured in
        // deadEntity. The piece is removed from its formation by id straight away rather than when
        // the animation ends.
        receiver.health -= maker.attackDamage;
        if (receiver.health <= 0)
        {
            ChessEntity deadEntity = receiver.entity;
            ChessDead.DeadActionFinishCallback callback = () =>
            {
                deadEntity.DestoryChessEntity();
            };
            receiver.entity.DoAction(new ChessDead(receiver.entity.transform, callback, receiver.camp, true, Vector3.zero), ChessEntity.ChessActionEnum.dead);
            TryDestoryChessById(receiver.id);
        }
        else
        {
            // A receiver that is in the middle of its own attack skips the hurt action and hit
            // effect, but the damage already stands.
            if (receiver.entity.IsDoingAction(ChessEntity.ChessActionEnum.attack))
            {
                return;
            }
            receiver.entity.DoAction(new ChessHurt((maker.entity.transform.position - receiver.entity.transform.position).normalized, -Vector3.forward), ChessEntity.ChessActionEnum.hurt);
            GameObject hitsfx = GameObject.Instantiate(ChessBox.instance.CombatHitSfxPrefab);
            hitsfx.transform.forward = -(receiver.entity.transform.position - maker.entity.transform.position).normalized;
            explode = hitsfx.AddComponent<ExplodeEffect>();
            explode.InitExplode();
            hitsfx.transform.position = receiver.entity.transform.position;
        }
    }

    /// <summary>
    /// Plays the attack and spawns a bullet, but launches it only when the attacker's setting has
    /// isBulletAttackDelay. The bullet then explodes after BulletDelayExplodeTime. Its hit callback
    /// only spawns an explosion effect, and deals no damage.
    /// </summary>
    public void DelayBulletAttack(ChessLogicBase maker, ChessLogicBase receiver)
    {
        maker.entity.DoAction(new ChessAttack(), ChessEntity.ChessActionEnum.attack);
        GameObject BulletGameobj = GameObject.Instantiate(ChessBox.instance.BulletPrefab);

        SphereBullet Bullet = BulletGameobj.AddComponent<SphereBullet>();
        Bullet.InitBullet();
        // Only the id is captured, so the callback looks the target up again at hit time and does
        // nothing if it has been destroyed by then.
        int receiverId = receiver.id;
        SphereBullet.HitCallback hitCallBack = (hitPosition) =>
        {
            var attckTargetChess = TryGetChessById(receiverId);
            if (attckTargetChess == null)
                return;
            GameObject explodeObj = GameObject.Instantiate(ChessBox.instance.ExplodeSfxPrefab);
            explodeObj.transform.position = hitPosition;
            var explode = explodeObj.AddComponent<ExplodeEffect>();
            explode.InitExplode();
        };
        if (maker.setting.isBulletAttackDelay)
        {
            Vector3 forwarddir = ChessLogicBase.GetCampForwardDirection(maker.camp);
            Bullet.DelayExplode(maker.entity.transform.position, forwarddir, 1, ChessBox.instance.BulletDelayExplodeTime,hitCallBack);
        }

    }

    /// <summary>
    /// Fires a bullet from 20 units along -Z of the attacker toward the receiver. Damage, hit
    /// direction and up vector are captured at fire time, so the hit uses those values even if
    /// either piece moves or changes before it lands.
    /// </summary>
    public void BulletAttack(ChessLogicBase maker, ChessLogicBase receiver)
    {
        maker.entity.DoAction(new ChessAttack(), ChessEntity.ChessActionEnum.attack);
        GameObject BulletGameobj = GameObject.Instantiate(ChessBox.instance.BulletPrefab);

        SphereBullet Bullet = BulletGameobj.AddComponent<SphereBullet>();
        Bullet.InitBullet();
        int receiverId = receiver.id;
        float attackDamage = maker.attackDamage;
        Vector3 damageDir = (receiver.entity.transform.position - maker.entity.transform.position).normalized;
        Vector3 damageUpDir = receiver.entity.transform.up;
        SphereBullet.HitCallback hitCallBack = (hitPosition) =>
        {
            var attckTargetChess = TryGetChessById(receiverId);
            if (attckTargetChess == null)
                return;
            attckTargetChess.health -= attackDamage;

            if (attckTargetChess.health <= 0)
            {
                ChessEntity deadEntity = attckTargetChess.entity;
                ChessDead.DeadActionFinishCallback callback = () =>
                {
                    deadEntity.DestoryChessEntity();
                };
                attckTargetChess.entity.DoAction(new ChessDead(attckTargetChess.entity.transform, callback, attckTargetChess.camp, true, Vector3.zero), ChessEntity.ChessActionEnum.dead);
                TryDestoryChessById(receiverId);
            }
            else
            {
                // As in CombatAttack, a target that is busy attacking takes the damage but shows
                // no hurt action or explosion.
                if (attckTargetChess.entity.IsDoingAction(ChessEntity.ChessActionEnum.attack))
                {
                    return;
                }

                attckTargetChess.entity.DoAction(new ChessHurt(damageDir, damageUpDir), ChessEntity.ChessActionEnum.hurt);
                GameObject explodeObj = GameObject.Instantiate(ChessBox.instance.ExplodeSfxPrefab);
                explodeObj.transform.position = hitPosition;
                var explode = explodeObj.AddComponent<ExplodeEffect>();
                explode.InitExplode();
            }
        };

        Bullet.Fire(maker.entity.transform.position- Vector3.forward * 20, receiver.entity.transform.position - Vector3.forward, hitCallBack);
    }

    /// <summary>
    /// Searches the Up camp first, then the Down camp, and returns null when neither holds the id.
    /// </summary>
    public ChessLogicBase TryGetChessById(int id)
    {
        ChessLogicBase chess = null;
        chess = upCamp.TryGetChessById(id);
        if (chess != null)
            return chess;

        chess = downCamp.TryGetChessById(id);
        if (chess != null)
            return chess;

        return null;
    }

    /// <summary>
    /// Asks both camps to remove the id, so the caller doesn't need to know which camp owns the
    /// piece.
    /// </summary>
    public void TryDestoryChessById(int id)
    {
        upCamp.TryDestoryChessById(id);
        downCamp.TryDestoryChessById(id);
    }

    /// <summary>
    /// When a camp's front row (row 0) has no live piece, that row is destroyed. A new back row is
    /// built if CanRespown allows it. The opposing camp then steps forward one row as long as this
    /// camp can respawn or is still alive. The Up camp is handled before the Down camp.
    /// </summary>
    public void MaintainTeamFormation()
    {
        if (!upCamp.IsRowAlive(0))
        {
            upCamp.DestroyRow(0);
            if (upCamp.CanRespown())
            {
                upCamp.ReInitRow(upCamp.GetRowCont() - 1);
            }

            if (upCamp.CanRespown() || upCamp.IsAlive())
            {
                downCamp.MoveAhead();
            }
        }

        if (!downCamp.IsRowAlive(0))
        {
            downCamp.DestroyRow(0);
            if (downCamp.CanRespown())
            {
                downCamp.ReInitRow(downCamp.GetRowCont() - 1);
            }

            if (downCamp.CanRespown() || downCamp.IsAlive())
            {
                upCamp.MoveAhead();
            }
        }
    }

    /// <summary>
    /// When a camp is no longer alive, its setting index goes up. If another setting remains, a
    /// fresh formation replaces the camp and inherits the old first row index and team offset, so
    /// it appears where the old camp stood. Once the list runs out, the dead formation is kept, and
    /// the index keeps rising on each later call.
    /// </summary>
    public void CheckCampAliveAndTryRespownNewCamp()
    {
        if (!downCamp.IsAlive())
        {
            downCampIdx++;
            if (downCampIdx < ChessBox.instance.downCampSetting.Count)
            {
                int firstIdx = downCamp.GetFirstRowIdx();
                Vector3 teamOffset = downCamp.GetTeamOffset();
                downCamp = new TeamRowFormation();
                downCamp.Init(CreateChessLogic, ChessLogicBase.Camp.Down, ChessBox.instance.downCampSetting[downCampIdx],firstIdx, teamOffset);
            }
        }

        if (!upCamp.IsAlive())
        {
            upCampIdx++;
            if (upCampIdx < ChessBox.instance.upCampSetting.Count)
            {
                int firstIdx = upCamp.GetFirstRowIdx();
                Vector3 teamOffset = upCamp.GetTeamOffset();
                upCamp = new TeamRowFormation();
                upCamp.Init(CreateChessLogic, ChessLogicBase.Camp.Up, ChessBox.instance.upCampSetting[upCampIdx], firstIdx, teamOffset);
            }
        }
    }

    /// <summary>
    /// Passes the choice to the formation's random pick from its front row.
    /// </summary>
    public ChessLogicBase RandomChooseTarget(TeamRowFormation camp)
    {
        return camp.RandomChooseTargetFromFirstRow();
    }
}
