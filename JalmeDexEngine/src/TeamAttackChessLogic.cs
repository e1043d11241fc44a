/*
 * A piece for the team-attack rule: it adds the attack-token flag and starts with its cooldown
 * full.
 */
using UnityEngine;

public class TeamAttackChessLogic : ChessLogicBase
{
    public bool needAttack;                 // 只有获取了进攻的令牌才可以攻击

    public void Init(CampSetting campSetting, string chessWord, Camp chessCamp)
    {
        base.Init(campSetting, chessWord, chessCamp);

        cd = max_cd;
    }
}
