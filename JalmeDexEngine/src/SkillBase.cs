/*
 * Tracks the time left on a skill's cooldown, counted down by ColdDown; the skill is ready at zero
 * or below.
 */
using UnityEngine;

public abstract class SkillBase
{
    protected float max_cd;
    protected float cd;
    public abstract void Attack();
    public void ResetCd()
    {
        this.cd = this.max_cd;
    }
    public void SetMaxCd(float max_cd)
    {
        this.max_cd = max_cd;
    }
    public void SetCd(float cd)
    {
        this.cd = cd;
    }
    public void ColdDown(float deltaTime)
    {
        this.cd -= deltaTime;
    }
    public bool IsReady()
    {
        return this.cd <= 0;
    }
    /// <summary>
    /// With max 10 and cd 4 this gives 0.6; cd can go negative, hence the cap at 1.
    /// </summary>
    public float GetColdDownProgress()
    {
        return Mathf.Min(1f, 1f - cd / max_cd);
    }
    public float GetCd()
    {
        return this.cd;
    }
    public float GetMaxCd()
    {
        return this.max_cd;
    }
}
