/*
 * Drives short scripted rotations of a piece's transform. Each Update scales the frame delta by
 * ChessBox.instance.Action_Time_Scale and maps elapsed time through an AnimationCurve with
 * GetCurveTime. GetTimeSection then splits the curved step into per-stage shares, and each share
 * becomes a signed rotation. IsEnd turns true once linear elapsed time passes the action length.
 * Constructors and Update read ChessBox.instance, so that singleton must be set before an action
 * is created or ticked.
 */
using UnityEngine;

public abstract class ChessActionBase
{
    public ChessEntity.ChessActionEnum actionEnum;
    protected float actionContinueTime;
    /// <summary>
    /// lastTime is linear elapsed action time; lastCurveTime is the curve-mapped time reached by
    /// the previous Update.
    /// </summary>
    protected float lastTime;
    protected float lastCurveTime;
    protected bool end;
    public abstract void Update(Transform transform, float deltaTime);
    public abstract bool IsEnd();
    //获取给定时间点区段中，actualtime站的比例
    public float GetTimeSection(float timeBegin,float timeEnd,float lastTime,float deltaTime)
    {

        // Returns how much of the step from lastTime to lastTime+deltaTime falls inside
        // timeBegin..timeEnd. Example: stage 0.3..0.7, lastTime 0.2 and deltaTime 0.2 give 0.4-0.3
        // = 0.1. A negative step is turned into a forward step that starts at lastTime+deltaTime,
        // and the result is negated. A zero step, or a step outside the stage, gives 0.
        if (deltaTime == 0)
            return 0;
        float reverse = 1f;
        if (deltaTime<0)
        {
            lastTime += deltaTime;
            deltaTime *= -1;
            reverse = -1f;
        }
        if (lastTime > timeEnd)
            return 0;
        if (lastTime + deltaTime < timeBegin)
            return 0;
        if (timeBegin > lastTime)
            return (lastTime+deltaTime- timeBegin)* reverse;
        if (timeEnd<lastTime+deltaTime)
            return (timeEnd- lastTime)* reverse;
        return (deltaTime)*reverse;
    }

    /// <summary>
    /// Samples the curve at actualTime/maxContinueTime and rescales so that curve(0) maps to 0 and
    /// curve(1) to maxContinueTime, clamped to that range. Example: a curve rising from 0 to 2 that
    /// reads 1 at 0.5, with length 1, maps 0.5 to 0.5. A curve whose end is not above its start
    /// leaves actualTime unchanged.
    /// </summary>
    public float GetCurveTime(float actualTime,float maxContinueTime,AnimationCurve curve)
    {
        float left = curve.Evaluate(0f);
        float right = curve.Evaluate(1f);
        if (left >= right)
            return actualTime;
        float percentage = actualTime / maxContinueTime;
        return Mathf.Clamp01((curve.Evaluate(percentage) - left)/(right-left)) * maxContinueTime;
    }
}


/// <summary>
/// Attack motion with stage bounds at 0.3, 0.7 and 1.0 times attackActionTimeScale.
/// </summary>
public class ChessAttack : ChessActionBase
{
    float attackFirstStage;
    float attackSecondStage;
    public ChessAttack()
    {
        lastTime = 0;
        attackFirstStage = 0.3f * ChessBox.instance.attackActionTimeScale;
        attackSecondStage = 0.7f * ChessBox.instance.attackActionTimeScale;
        actionContinueTime = 1f * ChessBox.instance.attackActionTimeScale;
        end = false;
        lastCurveTime = 0f;
    }

    public override bool IsEnd()
    {
        return end;
    }

    public override void Update(Transform transform, float deltaTime)
    {
        deltaTime *= ChessBox.instance.Action_Time_Scale;

        float firstStageValue, thirdStageValue;

        //EaseCurve
        float curvedTime = GetCurveTime(lastTime + deltaTime, actionContinueTime, ChessBox.instance.attackActionTimeCurve);
        float actualCurveDeltaTime = curvedTime - lastCurveTime;
        // The rotation turns +100 degrees per unit of stage one and -100 per unit of stage three
        // about world forward, around a pivot at position minus forward minus right. With scale 1
        // that is +30 then -30, so the piece ends at its starting angle.
        firstStageValue = GetTimeSection(0f, attackFirstStage, lastCurveTime, actualCurveDeltaTime);
        float secondStageValue = GetTimeSection(attackFirstStage, attackSecondStage, lastCurveTime, actualCurveDeltaTime);
        thirdStageValue = GetTimeSection(attackSecondStage, actionContinueTime, lastCurveTime, actualCurveDeltaTime);

        lastTime += deltaTime;
        lastCurveTime = curvedTime;
        if (lastTime > actionContinueTime)
            end = true;

        //跟随时间区段比例对应绕屏幕方向轴旋转相应角度
        transform.RotateAround(transform.position - transform.forward - transform.right, Vector3.forward, firstStageValue * 100f - thirdStageValue * 100f);
    }
}



/// <summary>
/// Hit reaction that rocks the piece in place, with stages ending at 0.35, 0.85 and 1.0 times
/// hurtActionTimeScale.
/// </summary>
public class ChessHurt : ChessActionBase
{
    //受到伤害后绕屏幕z方向的法向量作为旋转轴，以子弹方向到法向量的投影作为旋转点偏离原transform position的偏移量
    //转过几个段，每段角度和段长度
    private readonly Vector3 up = -Vector3.forward;
    private Vector3 rotateAxis;
    private Vector3 rotatePointOffset;
    private float stage1;
    private float stage2;

    public ChessHurt(Vector3 hitDirection, Vector3 forward)
    {
        lastTime = 0;
        actionContinueTime = 1f * ChessBox.instance.hurtActionTimeScale;
        stage1 = 0.35f * ChessBox.instance.hurtActionTimeScale;
        stage2 = 0.85f * ChessBox.instance.hurtActionTimeScale;
        end = false;
        if (hitDirection.magnitude < 0.01f)//子弹方向向量过小，取图元正反方向
        {
            hitDirection = forward;
        }
        if (Mathf.Abs(Vector3.Dot(hitDirection, up)) == hitDirection.magnitude)//子弹方向向量与axis共线，取正反方向
        {
            hitDirection = forward;
        }
        if (Vector3.Dot(forward, hitDirection) < 0)
        {
            hitDirection *= -1;
        }
        // Drops the component along up and normalizes, so rotateAxis = up × direction lies in the
        // board plane, perpendicular to the hit.
        hitDirection = (hitDirection - Vector3.Dot(hitDirection, up) * up).normalized;
        rotateAxis = Vector3.Cross(up, hitDirection);
        rotatePointOffset = hitDirection;
    }

    public override bool IsEnd()
    {
        return end;
    }

    public override void Update(Transform transform,float deltaTime)
    {
        deltaTime *= ChessBox.instance.Action_Time_Scale;
        float stage1Value, stage2Value, stage3Value;

        //EaseCurve
        float curvedTime = GetCurveTime(lastTime + deltaTime, actionContinueTime, ChessBox.instance.hurtActionTimeCurve);
        float actualCurveDeltaTime = curvedTime - lastCurveTime;
        stage1Value = GetTimeSection(0f, stage1, lastCurveTime, actualCurveDeltaTime);
        stage2Value = GetTimeSection(stage1, stage2, lastCurveTime, actualCurveDeltaTime);
        stage3Value = GetTimeSection(stage2, actionContinueTime, lastCurveTime, actualCurveDeltaTime);

        lastTime += deltaTime;
        lastCurveTime = curvedTime;
        if (lastTime > actionContinueTime)
            end = true;
        
        // 150 degrees per unit of stage time. With scale 1 this gives +52.5 over 0.35, -75 over
        // 0.5 and +22.5 over 0.15, which sum to 0.
        float degree = stage1Value * 150f - stage2Value * 150f + stage3Value * 150f;
        transform.RotateAround(transform.position, rotateAxis, degree);
    }
}
