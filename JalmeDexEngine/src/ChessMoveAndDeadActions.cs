/*
 * Per-frame actions that drive a chess piece's Transform: a timed move, a random death tumble, a
 * death tumble with screen shake and fade-out, a knock-back that springs back against a row's
 * front line, an endless rush, and a move-in with scaling. Each constructor works out speeds,
 * durations and random values once from the shared ChessBox.instance configuration. Each Update
 * call then moves, rotates or scales the Transform by the frame's time and sets end once its time
 * runs out. IsEnd reports end; for the rush only Stop sets it.
 */
using UnityEngine;

/// <summary>
/// 棋子移动行为的相关操作类
/// </summary>
public class ChessMove : ChessActionBase
{
    private float speed; //移动速度
    private Vector3 dir;

    public override bool IsEnd()
    {
        return end;
    }

    /// <summary>
    /// Scales the frame time by Action_Time_Scale, maps elapsed time through moveActionTimeCurve,
    /// and moves by the change in curved time since the last frame, so the summed moves equal speed
    /// times the latest curved time.
    /// </summary>
    public override void Update(Transform transform, float deltaTime)
    {
        //plus time scale
        deltaTime *= ChessBox.instance.Action_Time_Scale;

        var curvedTime = GetCurveTime(lastTime + deltaTime, actionContinueTime, ChessBox.instance.moveActionTimeCurve);
        var curvedDeltaTime = curvedTime - lastCurveTime;

        lastTime += deltaTime;
        lastCurveTime = curvedTime;
        
        // end turns true only after lastTime passes actionContinueTime; the move below still
        // applies on that last frame.
        if(lastTime > actionContinueTime)
        {
            end = true;
        }
        transform.position += dir * speed * curvedDeltaTime;
    }

    /// <summary>
    /// Duration is moveActionTimeScale in scaled time, and speed spreads moveDistant over it: 10
    /// units with a scale of 0.5 gives speed 20. moveDir is used as given, so a non-unit vector
    /// multiplies the distance.
    /// </summary>
    public ChessMove(Vector3 moveDir, float moveDistant)
    {
        lastTime = 0;
        actionContinueTime = 1 * ChessBox.instance.moveActionTimeScale;
        end = false;
        speed = moveDistant / actionContinueTime;
        dir = moveDir;
    }
}

/// <summary>
/// 棋子死亡行为的相关操作类
/// </summary>
public class ChessDead : ChessActionBase
{
    protected Vector3 knockOffDir; //击飞方向
    protected float knockOffSpeed; //击飞速度
    /// <summary>
    /// Per-axis rotation rates, already multiplied by 36 in the constructor; Update multiplies them
    /// again by speed.
    /// </summary>
    protected float angle1; //三个轴的转速
    protected float angle2;
    protected float angle3;
    /// <summary>
    /// Pivot offsets from the piece, one per rotation axis, each component in [-1, 1) while
    /// rotateOffsetBais is 2.
    /// </summary>
    protected Vector3 offset1; //三个轴偏移
    protected Vector3 offset2;
    protected Vector3 offset3;
    protected DeadActionFinishCallback callback; //执行结束后的回调
    protected DeadActionConfig deadActionConfig; //死亡行为配置

    protected static System.Random random = new System.Random();
    /// <summary>
    /// Rotation multiplier: a config rotate speed of 1 becomes 1 × 36 × 30 = 1080 degrees per
    /// second.
    /// </summary>
    protected float speed = 30;
    protected int rotateOffsetBais = 2;

    public override bool IsEnd()
    {
        return end;
    }

    /// <summary>
    /// Moves along knockOffDir, spins about the piece's own right, up and forward axes around
    /// randomly offset pivots, and grows the scale, all in proportion to deltaTime. When lastTime
    /// reaches actionContinueTime it sets end and calls the finish callback in that same frame.
    /// </summary>
    public override void Update(Transform transform, float deltaTime)
    {
        transform.position += knockOffDir * knockOffSpeed * deltaTime;
        transform.RotateAround(transform.position + offset1, transform.right, deltaTime * angle1 * speed);
        transform.RotateAround(transform.position + offset2, transform.up, deltaTime * angle2 * speed);
        transform.RotateAround(transform.position + offset3, transform.forward, deltaTime * angle3 * speed);

        transform.localScale += Vector3.one * deltaTime * deadActionConfig.deadActionScaleSpeed;
        lastTime += deltaTime;
        if(lastTime >= actionContinueTime)
        {
            end = true;
            callback();
        }
    }

    public delegate void DeadActionFinishCallback();

    public ChessDead(
        Transform transform,
        DeadActionFinishCallback deadActionFinishCallback,
        ChessLogicBase.Camp campEnum,
        bool isKnockOffDirRight = true,
        Vector3 rightDir = default,
        DeadActionConfig deadActionConfig = null)
    {
        // Sets the full percent to 1 when the object has a ChessEntity; objects without one are
        // skipped by the null-conditional call.
        transform.GetComponent<ChessEntity>()?.SetFullPercent(1);

        // A null config falls back to the shared ChessBox default before any value is read from
        // it.
        if (deadActionConfig == null)
        {
            deadActionConfig = ChessBox.instance.deadActionConfig;
        }
        this.deadActionConfig = deadActionConfig;

        // Default knock-off forward is the opposite of the camp's forward direction.
        var forwardDir = -ChessLogicBase.GetCampForwardDirection(campEnum);
        // With no rightDir (zero), right is world X and the camp-based forward stays. Otherwise
        // forward is rightDir turned 90° in the XY plane, (x, y) → (−y, x), then negated for Down:
        // rightDir (1, 0, 0) gives (0, 1, 0) for Up and (0, −1, 0) for Down; other camps keep the
        // turned vector.
        if(rightDir == Vector3.zero)
        {
            rightDir = Vector3.right;
        }
        else
        {
            forwardDir = new Vector3(-rightDir.y, rightDir.x, 0);
            if (campEnum == ChessLogicBase.Camp.Up)
            {
            }
            else if (campEnum == ChessLogicBase.Camp.Down)
            {
                forwardDir *= -1;
            }
        }
        callback = deadActionFinishCallback;
        lastTime = 0;
        actionContinueTime = deadActionConfig.deadActionTimeScale;
        // Each rate is uniform between the config's min and max rotate speed.
        angle1 = deadActionConfig.deadActionRotateMinSpeed + (float)random.NextDouble() * (deadActionConfig.deadActionRotateMaxSpeed - deadActionConfig.deadActionRotateMinSpeed);
        angle2 = deadActionConfig.deadActionRotateMinSpeed + (float)random.NextDouble() * (deadActionConfig.deadActionRotateMaxSpeed - deadActionConfig.deadActionRotateMinSpeed);
        angle3 = deadActionConfig.deadActionRotateMinSpeed + (float)random.NextDouble() * (deadActionConfig.deadActionRotateMaxSpeed - deadActionConfig.deadActionRotateMinSpeed);
        angle1 *= 36;
        angle2 *= 36;
        angle3 *= 36;

        // Components start uniform in [0, rotateOffsetBais) and are shifted down by half of it
        // below, centring them on zero.
        offset1 = new Vector3((float)random.NextDouble() * rotateOffsetBais, (float)random.NextDouble() * rotateOffsetBais, (float)random.NextDouble() * rotateOffsetBais);
        offset2 = new Vector3((float)random.NextDouble() * rotateOffsetBais, (float)random.NextDouble() * rotateOffsetBais, (float)random.NextDouble() * rotateOffsetBais);
        offset3 = new Vector3((float)random.NextDouble() * rotateOffsetBais, (float)random.NextDouble() * rotateOffsetBais, (float)random.NextDouble() * rotateOffsetBais);

        offset1 -= Vector3.one * rotateOffsetBais * 0.5f;
        offset2 -= Vector3.one * rotateOffsetBais * 0.5f;
        offset3 -= Vector3.one * rotateOffsetBais * 0.5f;
        
        // Forward part: forwardDir scaled by a uniform value in the forward min/max range.
        knockOffDir = (((float)random.NextDouble() * (deadActionConfig.deadActionForwardBaisMaxValue - deadActionConfig.deadActionForwardBaisMinValue)) + deadActionConfig.deadActionForwardBaisMinValue) * forwardDir;


        // The side part always lies along rightDir; the right or left range chosen here sets its
        // length and sign.
        if (isKnockOffDirRight)
        {
            knockOffDir += (((float)random.NextDouble() * (deadActionConfig.deadActionRightBaisMaxValue - deadActionConfig.deadActionRightBaisMinValue)) + deadActionConfig.deadActionRightBaisMinValue) * rightDir;
        }
        else
        {
            knockOffDir += (((float)random.NextDouble() * (deadActionConfig.deadActionLeftBaisMaxValue - deadActionConfig.deadActionLeftBaisMinValue)) + deadActionConfig.deadActionLeftBaisMinValue) * rightDir;
        }
        // Speed is set so the whole vector's length is covered in actionContinueTime: a forward
        // part of 3 and side part of 4 over 0.5 s give speed 10. The direction is normalised after
        // its length is used.
        knockOffSpeed = knockOffDir.magnitude / actionContinueTime;
        knockOffDir = knockOffDir.normalized;
    }
}

/// <summary>
/// Death tumble in three phases: knock-off for the base duration with a screen shake as it ends,
/// then a stay, then a fade of the entity's alpha.
/// </summary>
public class ChessDeadWithScreenShake : ChessDead
{
    /// <summary>
    /// stage1 and stage2 are the end times of the knock-off and stay phases, counted from the start
    /// of the action.
    /// </summary>
    private float stage1; //震屏时间
    private float stage2; //停留时间
    //其余时间：淡出时间

    public ChessDeadWithScreenShake(Transform transform,
        DeadActionFinishCallback deadActionFinishCallback,
        ChessLogicBase.Camp campEnum,
        bool isKnockOffDirRight = true,
        Vector3 rightDir = default,
        DeadActionWithScreenShakeConfig deadActionConfig = null
        ) : base(transform,deadActionFinishCallback, campEnum,isKnockOffDirRight,rightDir,deadActionConfig ?? ChessBox.instance.deadActionConfigWithScreenShake) {
        // The base constructor has already stored the shake config (the given one or ChessBox's),
        // so the cast reads it back for stayTime and fadeOutTime. With deadActionTimeScale 1,
        // stayTime 0.5 and fadeOutTime 0.5: stage1 = 1, stage2 = 1.5, actionContinueTime = 2.
        deadActionConfig = (DeadActionWithScreenShakeConfig)this.deadActionConfig;
        stage1 = actionContinueTime;
        stage2 = stage1 + deadActionConfig.deadActionTimeScale * deadActionConfig.stayTime;
        actionContinueTime = stage2 + deadActionConfig.deadActionTimeScale * deadActionConfig.fadeOutTime;
    }

    /// <summary>
    /// Unlike the base Update, motion, rotation and scaling use only the knock-off share of the
    /// frame that GetTimeSection returns for [0, stage1].
    /// </summary>
    public override void Update(Transform transform, float deltaTime)
    {
        var knockOffTime = GetTimeSection(0,stage1,lastTime,deltaTime);
        GetTimeSection(stage1, stage2, lastTime, deltaTime);
        GetTimeSection(stage2, actionContinueTime, lastTime, deltaTime);
        //震屏

        //在屏幕范围内并且是刚好跨过震动时间
        if (lastTime <= stage1 && (lastTime + deltaTime) >= stage1)
        {
            var size = transform.GetComponent<ChessEntity>().GetCurWordBounds().size;

            size = new Vector3(size.x * 4, size.y * 2, size.z);//左右占四倍，上下占两倍空间

            if (ChessBox.instance.IsInScreenRange(size, transform.position))
            {
                // Finds the scene object named ScreenShake and shakes with the config's
                // shakeConfig; the screen-broken effect faces world up at the piece's x and y with
                // z fixed at -80.
                GameObject.Find("ScreenShake").transform.GetComponent<CameraShake>()?.ShakeCamera(((DeadActionWithScreenShakeConfig)deadActionConfig).shakeConfig);
                var sfxInst = GameObject.Instantiate(ChessBox.instance.ScreenBrokenSfxPrefab);
                sfxInst.transform.forward = Vector3.up;
                sfxInst.AddComponent<ExplodeEffect>().InitExplode();
                Vector3 position = transform.position;
                sfxInst.transform.position = new Vector3(position.x, position.y, -80f);
            }
        }

        // lastTime advances before the fade is computed, so alpha reflects the time at the end of
        // this frame.
        lastTime += deltaTime;

        transform.position += knockOffDir * knockOffSpeed * knockOffTime;
        transform.RotateAround(transform.position + offset1, transform.right, knockOffTime * angle1 * speed);
        transform.RotateAround(transform.position + offset2, transform.up, knockOffTime * angle2 * speed);
        transform.RotateAround(transform.position + offset3, transform.forward, knockOffTime * angle3 * speed);

        transform.localScale += Vector3.one * knockOffTime * deadActionConfig.deadActionScaleSpeed;

        // Alpha stays 1 until stage2, then falls linearly; Lerp clamps, so it stays in [0, 1].
        // With stage2 1.5 and total 2, lastTime 1.75 gives alpha 0.5.
        var fadeOutTime = Mathf.Max(0, lastTime - stage2);

        transform.GetComponent<ChessEntity>().SetAlpha(1 - Mathf.Lerp(0,1,fadeOutTime/( actionContinueTime- stage2)));

        if (lastTime >= actionContinueTime)
        {
            end = true;
            callback();
        }


    }
}

/// <summary>
/// 棋子受击行为的相关操作类
/// </summary>
public class ChessRepulse : ChessActionBase
{
    /// <summary>
    /// Read and write the front-line y of a row; Update reads it to limit the spring-back and
    /// writes the piece's y back every frame.
    /// </summary>
    public delegate float GetFrontLine(int rowIdx);
    public delegate void SetFrontLine(int rowIdx,float frontLine);

    private static System.Random random = new System.Random();
    //阶段一击退时间百分比
    private float stage1;
    //阶段二等待时间
    private float stage2;
    /// <summary>
    /// Speeds and accelerations are drawn from repulseActionConfig ranges; each speed grows by its
    /// acceleration only while its phase receives time.
    /// </summary>
    private float outSpeed;
    private float comeBackSpeed;
    private float outAccleration;
    private float comeBackAccleration;
    /// <summary>
    /// repulseDir is the normalised XY knock-back; the come-back vectors are its negated X and Y
    /// parts, so the return can be limited on Y alone.
    /// </summary>
    private Vector3 repulseDir;
    private Vector3 repulseComeBackDirX;
    private Vector3 repulseComeBackDirY;
    private int rowIdx;
    private ChessLogicBase.Camp camp;
    private GetFrontLine getFrontLine;
    private SetFrontLine setFrontLine;

    public override bool IsEnd()
    {
        return end;
    }

    /// <summary>
    /// Maps real time through repulseActionTimeCurve and splits the curved step into out (to
    /// stage1), stay (to stage2) and come-back (to actionContinueTime). The stage bounds are in
    /// curved time, while end is tested on real lastTime.
    /// </summary>
    public override void Update(Transform transform, float deltaTime)
    {

        var curvedTime = GetCurveTime(lastTime + deltaTime, actionContinueTime, ChessBox.instance.repulseActionConfig.repulseActionTimeCurve);
        var curvedDeltaTime = curvedTime - lastCurveTime;

        //阶段1
        var repulseOutTime = GetTimeSection(0, stage1, lastCurveTime, curvedDeltaTime);
        //阶段2
        GetTimeSection(stage1, stage2, lastCurveTime, curvedDeltaTime);
        //阶段3
        var repulseComeBackTime = GetTimeSection(stage2, actionContinueTime, lastCurveTime, curvedDeltaTime);
        lastTime += deltaTime;
        lastCurveTime = curvedTime;

        if (lastTime > actionContinueTime)
        {
            end = true;
        }

        //造成第三段加速
        comeBackSpeed += comeBackAccleration * repulseComeBackTime;
        outSpeed += outAccleration * repulseOutTime;

        // Out phase: speed first gains acceleration times the out share of the step, then the
        // piece moves along repulseDir.
        transform.position += repulseOutTime * repulseDir * outSpeed;

        transform.position += repulseComeBackTime * repulseComeBackDirX * comeBackSpeed;
        // The Y part of the come-back is only proposed here; it is applied below only if it keeps
        // the piece beyond the row's front line.
        Vector3 actualYpos = transform.position + repulseComeBackTime * repulseComeBackDirY * comeBackSpeed;

        // Up needs y above the front line, Down needs y below; any other camp is treated like Up.
        int signOfComeBackDir = 1;
        switch (camp)
        {
            case ChessLogicBase.Camp.Up:
                //基地——>棋盘
                signOfComeBackDir = 1;
                break;
            case ChessLogicBase.Camp.Down:
                signOfComeBackDir = -1;
                break;
            default:
                signOfComeBackDir = 1;
                break;
        }

        // This test runs every frame, not only in the come-back phase; when it fails, y is pinned
        // to the front line.
        bool canComeBack = (actualYpos.y - getFrontLine(rowIdx)) * signOfComeBackDir > 0;
        //判定是否可以回弹
        if (canComeBack)
        {
            //可以
            transform.position = actualYpos;
        }
        else
        {
            //不行
            transform.position = new Vector3(transform.position.x, getFrontLine(rowIdx), transform.position.z);
        }

        // The piece's y becomes the row's new front line.
        setFrontLine(rowIdx,transform.position.y);
    }

    /// <summary>
    /// Flattens the direction to XY, draws stage1, the stay length, speeds and accelerations from
    /// the config ranges, and solves for the come-back duration.
    /// </summary>
    public ChessRepulse(Vector3 repulseOutDir, int rowIdx,ChessLogicBase.Camp campEnum,GetFrontLine getFrontLine,SetFrontLine setFrontLine)
    {
        this.rowIdx = rowIdx;
        this.setFrontLine = setFrontLine;
        this.getFrontLine = getFrontLine;
        this.camp = campEnum;
        repulseOutDir = new Vector3(repulseOutDir.x, repulseOutDir.y, 0);
        repulseDir = repulseOutDir.normalized;
        stage1 = (float)random.NextDouble() * (ChessBox.instance.repulseActionConfig.repulseOutActionTimeMaxScale - ChessBox.instance.repulseActionConfig.repulseOutActionTimeMinScale) + ChessBox.instance.repulseActionConfig.repulseOutActionTimeMinScale;
        outSpeed = (float)random.NextDouble() * (ChessBox.instance.repulseActionConfig.repulseOutMaxSpeed - ChessBox.instance.repulseActionConfig.repulseOutMinSpeed) + ChessBox.instance.repulseActionConfig.repulseOutMinSpeed;
        comeBackSpeed = (float)random.NextDouble() * (ChessBox.instance.repulseActionConfig.repulseComeBackMaxSpeed - ChessBox.instance.repulseActionConfig.repulseComeBackMinSpeed) + ChessBox.instance.repulseActionConfig.repulseComeBackMinSpeed;
        outAccleration = (float)random.NextDouble() * (ChessBox.instance.repulseActionConfig.repulseOutMaxAccleration - ChessBox.instance.repulseActionConfig.repulseOutMinAccleration) + ChessBox.instance.repulseActionConfig.repulseOutMinAccleration;
        comeBackAccleration = (float)random.NextDouble() * (ChessBox.instance.repulseActionConfig.repulseComeBackMaxAccleration - ChessBox.instance.repulseActionConfig.repulseComeBackMinAccleration) + ChessBox.instance.repulseActionConfig.repulseComeBackMinAccleration;
        stage2 = stage1 + (float)random.NextDouble() * (ChessBox.instance.repulseActionConfig.repulseStayActionTimeMaxScale - ChessBox.instance.repulseActionConfig.repulseStayActionTimeMinScale) + ChessBox.instance.repulseActionConfig.repulseStayActionTimeMinScale;
        
        //保证反向
        if(comeBackAccleration * outAccleration < 0)
        {
            // After this the two accelerations never have opposite signs.
            comeBackAccleration *= -1;
        }

        //算积分求阶段三的时间
        float a = 0.5f * comeBackAccleration;
        // Come-back time t solves 0.5·comeBackAccleration·t² + comeBackSpeed·t = outSpeed·stage1 +
        // 0.5·outAccleration·stage1², the out distance. Example: stage1 0.2, outSpeed 10,
        // outAccleration 0 give distance 2; comeBackSpeed 5 and comeBackAccleration 10 give a 5, b
        // 5, c −2, discriminant 65 and t ≈ 0.306.
        float b = comeBackSpeed;
        float c = -stage1 * outSpeed + -0.5f * outAccleration * stage1 * stage1;
        float discriminant = b * b - 4 * a * c;

        // With no real root the action is marked ended at once and the root is taken of 0.
        if (discriminant < 0)
        {
            end = true;
            discriminant = 0;
        }

        // The + root of the quadratic formula.
        var stage3 = (Mathf.Sqrt(discriminant) - b) / (2 * a);
        actionContinueTime = stage2 + stage3;
        //繞y轴翻轉
        repulseComeBackDirX = new Vector3(-repulseDir.x, 0, 0);
        //繞x軸翻轉
        repulseComeBackDirY = new Vector3(0, -repulseDir.y, 0);
    }
}

/// <summary>
/// 棋子冲锋行为的相关操作类
/// </summary>
public class ChessRushInfintely : ChessActionBase
{
    private float speed;
    private Vector3 dir;

    public override bool IsEnd()
    {
        return end;
    }

    /// <summary>
    /// Moves at constant speed on every call; Update never sets end, so the rush lasts until Stop
    /// is called.
    /// </summary>
    public override void Update(Transform transform, float deltaTime)
    {
        transform.position += dir * deltaTime * speed;
    }

    public void Stop()
    {
        end = true;
    }

    public ChessRushInfintely(Vector3 moveDir, float rushSpeed)
    {
        lastTime = 0;
        actionContinueTime = 1;
        end = false;

        speed = rushSpeed;
        dir = moveDir;
    }
}


/// <summary>
/// Moves a piece in a straight line from startPos to endPos while scaling it from startScale to
/// endScale over colRushAttackModeChessComeInTime, then calls the finish callback.
/// </summary>
public class ChessComeIn : ChessActionBase
{
    public delegate void MoveInFinishCallback();

    private Vector3 moveDir;
    private float moveSpeed;
    private float startScale;
    private float scaleIncreaseSpeed;
    private MoveInFinishCallback callback;

    public override bool IsEnd()
    {
        return end;
    }

    /// <summary>
    /// Uses moveActionTimeCurve like ChessMove; the share of the curved step that GetTimeSection
    /// returns for [0, actionContinueTime] drives both position and scale.
    /// </summary>
    public override void Update(Transform transform, float deltaTime)
    {

        var curvedTime = GetCurveTime(lastTime + deltaTime, actionContinueTime, ChessBox.instance.moveActionTimeCurve);
        var curvedDeltaTime = curvedTime - lastCurveTime;

        var timeStage1 = GetTimeSection(0, actionContinueTime, lastCurveTime, curvedDeltaTime);
        lastTime += deltaTime;
        lastCurveTime = curvedTime;

        if (lastTime > actionContinueTime)
        {
            end = true;
            // The callback is optional and fires on the frame lastTime passes actionContinueTime.
            callback?.Invoke();
        }

        transform.position += moveDir * moveSpeed * timeStage1;
        transform.localScale += Vector3.one * scaleIncreaseSpeed * timeStage1;
    }

    /// <summary>
    /// Snaps the transform to startPos and startScale and derives per-second rates: (0, 0, 0) to
    /// (0, 30, 0) over 0.5 s gives moveSpeed 60; scale 0.5 to 1 gives scaleIncreaseSpeed 1.
    /// </summary>
    public ChessComeIn(Vector3 startPos, Vector3 endPos, float startScale, float endScale, Transform transform,MoveInFinishCallback callback)
    {
        lastTime = 0;
        actionContinueTime = 1 * ChessBox.instance.colRushAttackModeChessComeInTime;
        end = false;

        moveDir = (endPos - startPos).normalized;
        moveSpeed = (endPos - startPos).magnitude / actionContinueTime;
        this.startScale = startScale;
        scaleIncreaseSpeed = (endScale - startScale) / actionContinueTime;

        transform.position = startPos;
        transform.localScale = Vector3.one * startScale;
        this.callback = callback;
    }
}
