/*
 * Runs one battle board as a scene singleton. InitChessbox publishes the instance, resets both
 * camps' health, picks a board logic from chessLogicType and rescales the lane config. After one
 * frame and a two-second wait, Update starts ticking the logic, the skills and the countdown.
 * Pieces come from a pool of deactivated GameObjects and are addressed by an integer id that
 * indexes chessEntityList. AttackPlayer lowers health, and GameOver starts when a camp's health or
 * the timer runs out; its flag stops further updates. Other helpers convert between screen and
 * world space for the lanes, head icons and visibility tests.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// 战棋盘
/// </summary>
public class ChessBox : MonoBehaviour
{
    #region -----------------------Inspector------------------------

    /// <summary>
    /// Selects which logic class InitChessbox instantiates into logic.
    /// </summary>
    public enum ChessLogicType
    {
        RandomAttack,   //随机攻击
        TeamAttack,     //小队攻击
        RushAttack,     //冲锋攻击
        ColRushAttack   //随机冲锋攻击
    }

    /// <summary>
    /// Starting health per camp. AttackPlayer divides the current health by these to get the bar
    /// fraction.
    /// </summary>
    [Header("上方血量")] public float upCampMaxHealth = 100;

    [Header("下方血量")] public float downCampMaxHealth = 100;

    [Header("血条消失时间")] public float healthInterpolationTime = 0.5f;

    [Header("爆炸特效持续时间"), HideInInspector]
    public float ExplodionContinueTime = 1f;

    [Header("行间距"), HideInInspector]
    public float chessRowMargin = 5f;

    [Header("列间距"), HideInInspector]
    public float wordMargin = 5f;

    [Header("楚河汉界高度"), HideInInspector]
    public float middleRowHeight = 5f;

    [Header("词库")]
    public List<string> tempRules = new List<string> //所有词
    {
        "关羽",
        "张飞",
        "刘备",
        "太史慈",
        "公孙瓒",
        "天选之子"
    };

    [Header("richText color tag 颜色标签")]
    public string chessRichTextColorTag = "#f7ebd1";

    [Header("richText color tag 颜色标签")]
    public int[] chessFrontSizes = new int[]
    {
        28,
        30,
        32,
        32
    };

    /// <summary>
    /// Seconds left. Update subtracts frame time while not paused, and the game ends as a loss once
    /// this reaches zero.
    /// </summary>
    [Header("剩余时间")]
    public float remainTime = 300f;

    #region 攻击设置

    [Header("子弹移动速度"), HideInInspector]
    public float Bullet_Speed_Scale = 10;

    [Header("子弹飞行时间"), HideInInspector]
    public float BulletDelayExplodeTime = 2f;

    #endregion

    #region 动作设置

    /// <summary>
    /// Multiplies frame time inside ChessAttack and ChessHurt updates. With 10, an action of length
    /// 1 finishes in about 0.1 real seconds.
    /// </summary>
    [Header("攻击、移动、受击动作倍速"), HideInInspector]
    public float Action_Time_Scale = 10;

    [Header("攻击动作时间曲线"), HideInInspector]
    public AnimationCurve attackActionTimeCurve;

    /// <summary>
    /// Scales the attack action's length and its stage bounds together.
    /// </summary>
    [Header("攻击动作时间长度缩放"), HideInInspector]
    public float attackActionTimeScale = 1f;

    [Header("移动动作时间曲线"), HideInInspector]
    public AnimationCurve moveActionTimeCurve;

    [Header("移动动作时间长度缩放"), HideInInspector]
    public float moveActionTimeScale = 1f;
    
    [Header("受击动作时间曲线"),HideInInspector]
    public AnimationCurve hurtActionTimeCurve;
    
    /// <summary>
    /// Scales the hurt action's length and its stage bounds together.
    /// </summary>
    [Header("受击动作时间长度缩放"),HideInInspector]
    public float hurtActionTimeScale = 1f;
    
    [Header("colRush模式字的出生CD")]
    public float colRushAttackModeWordCd = 1f;

    [Header("colRush模式列的出生公共CD")]
    public float colRushAttackModeColCd = 1f;

    [Header("colRush模式棋子血量")]
    public float[] colRushAttackModeWordHealth = new float[]{1f,2f,3f,4f};

    [Header("colRush模式棋子最小偏移")]
    public float colRushAttackModeWordRandomMinOffset = -0.2f;
    
    [Header("colRush模式棋子最大偏移")]
    public float colRushAttackModeWordRandomMaxOffset = 0.2f;
    
    [Header("colRush模式棋子入场动作持续时间")]
    public float colRushAttackModeChessComeInTime = 1f;
    
    /// <summary>
    /// Its a1, b1, a3 and b3 are pixel offsets. InitChessbox multiplies them by the canvas scale
    /// factor, and GetChessColSpawnPointInfo and DrawDebugLine then turn them into two lane lines.
    /// </summary>
    [Header("colRush模式移动路线配置")]
    public ColRushAttackModeDirectionConfig colRushAttackModeDirectionConfig;
    
    [Header("冲刺速度")]
    public float rushSpeed = 20f;
    

    #endregion

    #region 击飞死亡设置

    [Header("击飞死亡设置")]
    public DeadActionConfig deadActionConfig;

    #endregion
    
    #region 击飞死亡设置（附带屏幕震动）

    [Header("击飞死亡设置（附带屏幕震动）")]
    public DeadActionWithScreenShakeConfig deadActionConfigWithScreenShake;

    [Header("击飞死亡附带屏幕震动概率")]
    public float screenShakeProbability = 0.5f;

    [Header("击飞死亡附带屏幕震动cd")]
    public float screenShakeMaxCd = 0.5f;

    #endregion
    
    #region 击退设置

    [Header("击退设置")]
    public RepulseActionConfig repulseActionConfig;
    
    #endregion

    public GameObject ChessPrefab;

    [Header("近战攻击特效"), HideInInspector]
    public GameObject CombatAttackSfxPrefab;

    [Header("近战受击特效"), HideInInspector]
    public GameObject CombatHitSfxPrefab;

    [Header("子弹特效"), HideInInspector]
    public GameObject BulletPrefab;

    [Header("爆炸特效"), HideInInspector]
    public GameObject ExplodeSfxPrefab;

    [Header("开场特效")]
    public GameObject GameStartSfxPrefab;

    [Header("结算成功特效")]
    public GameObject GameWinSfxPrefab;

    [Header("结算失败特效")]
    public GameObject GameLoseSfxPrefab;

    [Header("棋子撞击特效")]
    public GameObject ChessHitSfxPrefab;

    [Header("屏幕破裂特效")]
    public GameObject ScreenBrokenSfxPrefab;

    [Header("背景动画特效")]
    public GameObject backgroundAttackSfxPrefab;

    [Header("我方吵架特效")]
    public GameObject  downCampHeadIconSpeakSfxPrefab;

    [Header("我方吵架特效旋转角度")]
    public float downCampHeadIconSpeakSfxPrefabRotateAngle;
    
    [Header("敌方吵架特效")]
    public GameObject  upCampHeadIconSpeakSfxPrefab;
    
    [Header("敌方吵架特效旋转角度")]
    public float upCampHeadIconSpeakSfxPrefabRotateAngle;
    
    [Header("技能1设置")]
    public SkillConfig skill1Config;
    
    [Header("敌方技能设置")]
    public SkillConfig enemySkillConfig;
    
    //界面对齐
    public ChessboxLayout layout = new ChessboxLayout();
    
    #region 镜头设置

    [Header("是否开启相机跟随")][HideInInspector]
    public bool cameraFollow = false;

    [Header("相机跟随阵营")][HideInInspector]
    public ChessLogicBase.Camp cameraFollowCamp = ChessLogicBase.Camp.Down;

    [Header("相机移动速度")][HideInInspector]
    public float cameraMoveSpeed = 2f;
    
    [Header("相机中心最大距离")][HideInInspector]
    public float triggerCameraMoveDistance = 40f;
    
    public readonly float cameraViewRangeY = 100f;
    
    #endregion
    
    #region 背景滚动
    [Header("是否开启背景滚动")]
    public bool backGroundScroll = false;
    [Header("背景滚动方向")]
    public ChessLogicBase.Camp backGroundScrollDirection = ChessLogicBase.Camp.Up;
    [Header("背景滚动速度")]
    public float backGroundScrollSpeed = 20f;
    #endregion
    
    //关卡设置
    [Header("战斗类型")][HideInInspector]

    public ChessLogicType chessLogicType = ChessLogicType.ColRushAttack;

    [Header("攻击冷却时长")][HideInInspector]
    public float cd = 5f;

    /// <summary>
    /// By default the upper camp has two entries and the lower camp has one.
    /// </summary>
    [Header("上方阵营设定")]
    public List<CampSetting> upCampSetting = new List<CampSetting>
    {
        new CampSetting(),
        new CampSetting(),
    };

    [Header("下方阵营设定")]
    public List<CampSetting> downCampSetting = new List<CampSetting>
    {
        new CampSetting()
    };
    #endregion
    

    #region 逻辑接口

    /// <summary>
    /// Null until InitChessbox runs; Update only uses it after initilizationFinished is set.
    /// </summary>
    public ChessboxLogicBase logic;

    //棋盘缓存池
    private Queue<GameObject> chessPool = new Queue<GameObject>();
    //棋子缓存表
    private List<GameObject> chessEntityList = new List<GameObject>();

    /// <summary>
    /// Deactivates the piece and queues it for GenerateChess to reuse; the id list is not changed
    /// here.
    /// </summary>
    public void DestoryChess(GameObject chess)
    {
        chess.SetActive(false);
        chessPool.Enqueue(chess);
    }

    //生成棋子
    public void GenerateChess(out ChessEntity entity,out int id)
    {
        // Reuses and reactivates a pooled piece when one is queued, otherwise instantiates
        // ChessPrefab.
        GameObject chess;
        
        if (chessPool.Count > 0)
        {
            chess = chessPool.Dequeue();
            chess.SetActive(true);
        }
        else
        {
            chess = GameObject.Instantiate(ChessPrefab);
        }

        entity = chess.GetComponent<ChessEntity>();

        //存储部署
        id = 0;
        // The id is the index in chessEntityList. The first slot that compares equal to null is
        // reused, and with Unity's overloaded == that also matches destroyed objects. Example: [A,
        // null, C] gives id 1; with no free slot the piece is appended and gets id Count, e.g. 3.
        for (; id < chessEntityList.Count; ++id)
        {
            if (chessEntityList[id] == null)
            {
                chessEntityList[id] = chess;
                return;
            }
        }
        id = chessEntityList.Count;
        chessEntityList.Add(chess);
    }

    /// <summary>
    /// 根据id获取ChessEntity
    /// </summary>
    public ChessEntity GetChessById(int id)
    {
        // Ids outside the list yield null. An in-range id reads the ChessEntity from whatever
        // object the slot holds.
        if (id < 0 || id >= chessEntityList.Count)
        {
            return null;
        }
        return chessEntityList[id].GetComponent<ChessEntity>();
    }

    #endregion

    
    
    /// <summary>
    /// Set only at the end of InitChessbox; Update does nothing before that.
    /// </summary>
    private bool initilizationFinished;
    /// <summary>
    /// Camera view rectangle in world units, captured once in InitChessbox and used by
    /// IsInScreenRange.
    /// </summary>
    private Rect cameraRangeRect;
    /// <summary>
    /// When true, Update freezes the countdown, the board logic and the skill updates.
    /// </summary>
    public bool pause;
    /// <summary>
    /// Set as the first step of GameOver. It stops Update and keeps AttackPlayer from starting a
    /// second GameOver.
    /// </summary>
    private bool isGameOver;
    private float upCampHealth;
    private float downCampHealth;

    void Start()
    {
        // Hides the skill1 spine animation under CanvasTop when the scene starts.
        GameObject.Find("CanvasTop").transform.Find("skill1_spineAnimation").gameObject.SetActive(false);

    }
    
    /// <summary>
    /// 获取相机视野的世界坐标矩形
    /// </summary>
    /// <returns></returns>
    private Rect GetCameraRangeRect()
    {
        Camera cam = Camera.main;
        // Converts the screen's bottom-left and top-right corners, at screen depth 0, into world
        // points and builds the rectangle between them.
        Vector3 bottomLeft = cam.ScreenToWorldPoint(Vector3.zero);
        Vector3 topRight = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        return new Rect(bottomLeft.x, bottomLeft.y, topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
    }
    
    public IEnumerator InitChessbox()
    {
        // instance is assigned here and not in Awake, so ChessBox.instance stays null until this
        // coroutine has started.
        instance = this;
        upCampHealth = upCampMaxHealth;
        downCampHealth = downCampMaxHealth;

        //选择战斗模式
        switch (chessLogicType)
        {
            case ChessLogicType.RandomAttack:
                logic = new RandomAttackChessBoxLogic();
                break;
            case ChessLogicType.TeamAttack:
                logic = new TeamAttackChessBoxLogic();
                break;
            case ChessLogicType.RushAttack:
                logic = new RushAttackChessBoxLogic();
                break;
            case ChessLogicType.ColRushAttack:
                logic = new ColRushAttackChessBoxLogic();
                break;
        }

        PlayGameStartSfx();

        // Runs before logic.Init and DrawDebugLine, so both read the rescaled offsets.
        AdjustColRushAttackModeDirectionConfigWithScreenScale();
        
        // logic.Init and the camera rectangle wait until the end of the current frame.
        yield return new WaitForEndOfFrame();

        logic.Init();
        cameraRangeRect = GetCameraRangeRect();
        
        if (colRushAttackModeDirectionConfig.debugDrawLine)
        {
            DrawDebugLine();
        }
         
        // Leaves two seconds after setup before Update begins ticking the board.
        yield return new WaitForSeconds(2);

        initilizationFinished = true;
    }

    public void PlayGameStartSfx()
    {
        var gameStartSfx = GameObject.Instantiate(GameStartSfxPrefab);
        gameStartSfx.AddComponent<ExplodeEffect>().InitExplode(2);
        var position = Vector3.zero;
        position.z = -80;
        gameStartSfx.transform.position = position;

        var mainCamera = GameObject.Find("Main Camera").transform;
        var mainCameraAnimation = mainCamera.GetComponent<Animation>();

        // Plays the Main Camera's Animation only when that component is found.
        mainCameraAnimation?.Play();
    }
    
    /// <summary>
    /// Builds two lane lines from four screen points, each mirrored through the screen centre:
    /// point1 (a1, b1) to point2 (W-a3, H-b3), and point3 (a3, b3) to point4 (W-a1, H-b1). Each
    /// line is written as x = k*y + d so it can be near vertical. Example: point1 (0, 0) and point2
    /// (10, 100) give k1 = 0.1 and d1 = 0, so x = 5 at y = 50. Equal y at both ends makes the slope
    /// divide by zero.
    /// </summary>
    public void GetChessColSpawnPointInfo(out float k1,out float d1,out float k2,out float d2,out float y1,out float y2,out float y3,out float y4)
    {
        ColRushAttackModeDirectionConfig cfg = colRushAttackModeDirectionConfig;
        var point1 = ScreenPointToWorldPoint(cfg.a1, cfg.b1,true);
        var point2 = ScreenPointToWorldPoint(Screen.width-cfg.a3, Screen.height-cfg.b3,true);
        var point3 = ScreenPointToWorldPoint(cfg.a3 ,cfg.b3 ,true);
        var point4 = ScreenPointToWorldPoint(Screen.width-cfg.a1, Screen.height-cfg.b1,true);

        //直线方程
        k1 = (point2.x - point1.x) / (point2.y - point1.y);
        d1 = point1.x - point1.y * k1;
        k2 = (point4.x - point3.x)/ (point4.y - point3.y);
        d2 = point3.x - point3.y * k2;
        
        //三条横线
        y1 = point1.y;
        // The four heights come out as the y of point1, point3, point2 and point4, in that order.
        y2 = point3.y;
        y3 = point2.y;
        y4 = point4.y;
    }

    /// <summary>
    /// 由于colRushAttackModeDirectionConfig配置值是以1080*1920分辨率为基准换算的像素距离，如果屏幕分辨率不是这个，需要根据最大缩放进行缩放
    /// </summary>
    private void AdjustColRushAttackModeDirectionConfigWithScreenScale()
    {
        // Multiplies the four pixel offsets by the Canvas scaleFactor; for example, a1 = 100 with
        // a factor of 0.5 becomes 50.
        float scaleFactor = GameObject.Find("Canvas").transform.GetComponent<Canvas>().scaleFactor;
        ColRushAttackModeDirectionConfig cfg = colRushAttackModeDirectionConfig;
        cfg.a1 *= scaleFactor;
        cfg.b1 *= scaleFactor;
        cfg.a3 *= scaleFactor;
        cfg.b3 *= scaleFactor;
    }

    private void DrawDebugLine()
    {
        ColRushAttackModeDirectionConfig cfg = colRushAttackModeDirectionConfig;
        var point1 = ScreenPointToWorldPoint(cfg.a1, cfg.b1,true);
        var point2 = ScreenPointToWorldPoint(Screen.width-cfg.a3, Screen.height-cfg.b3,true);
        var point3 = ScreenPointToWorldPoint(cfg.a3 ,cfg.b3 ,true);
        var point4 = ScreenPointToWorldPoint(Screen.width-cfg.a1, Screen.height-cfg.b1,true);

        // ScreenPointToWorldPoint returns z 0, so the debug lines are moved to z -100 before
        // drawing.
        point1.z = -100;
        point2.z = -100;
        point3.z = -100;
        point4.z = -100;

        DrawLine(point1,point2);
        DrawLine(point3,point4);
    }

    void Update()
    {
        if (!initilizationFinished)
        {
            return;
        }
        
        if (isGameOver)
        {
            return;
        }

        // StartCoroutine runs GameOver up to its first yield at once, so isGameOver is already set
        // and the next frame returns early. The rest of this frame still ticks unless paused.
        if (remainTime <= 0)
        {
            StartCoroutine(GameOver(false));
        }
        
        if (!pause)
        {
            remainTime -= Time.deltaTime;

            // The board logic is ticked before the skill manager each frame.
            logic.Update(Time.deltaTime);
            SkillManager.instance.UpdateSkill(Time.deltaTime);
        }
    }


    //单例模式
    public static ChessBox instance;


    void Awake()
    {
    }

    /// <summary>
    /// With isPixelValue, a and b are pixel coordinates; otherwise they are fractions of the
    /// screen, so (0.5, 0.5) is the centre. The near clip distance is used as depth, and z is then
    /// forced to 0.
    /// </summary>
    public Vector3 ScreenPointToWorldPoint(float a,float b,bool isPixelValue = false)
    {
        Camera cam = Camera.main;
        Vector3 point;
        if (isPixelValue)
        {
            point = new Vector3(a, b, cam.nearClipPlane);
        }
        else
        {
            point = new Vector3(Screen.width * a, Screen.height * b, cam.nearClipPlane);
        }
        
        Vector3 worldPoint = cam.ScreenToWorldPoint(point);
        worldPoint.z = 0;
        return worldPoint;
    }
    
    public Material lineMaterial;
    
    /// <summary>
    /// Holds every debug line object created by DrawLine.
    /// </summary>
    private List<GameObject> lineList = new List<GameObject>();

    void DrawLine(Vector3 beginPoint,Vector3 endPoint)
    {
        GameObject line = new GameObject();
        LineRenderer lineRenderer = line.AddComponent<LineRenderer>();
        lineRenderer.material = lineMaterial;
        lineRenderer.startWidth = 1f;
        lineRenderer.endWidth = 1f;
        lineRenderer.SetPositions(new[]
        {
            beginPoint,
            endPoint
        });
        lineList.Add(line);
    }

    public void AttackPlayer(float damage, ChessLogicBase.Camp attackMakerCamp)
    {
        var canvas = GameObject.Find("Canvas");
        CanvasSpineAnimationManager spineAnimationManager = canvas.transform.GetComponent<CanvasSpineAnimationManager>();
        // The attacking camp damages the other camp. An Up attacker lowers downCampHealth and can
        // end the game as a loss; a Down attacker lowers upCampHealth and can end it as a win.
        // Example: 100 health and 8 damage give a bar fraction of 0.92. Health is not clamped, and
        // the hurt animation and bar update run even after the game is over.
        switch (attackMakerCamp)
        {
            case ChessLogicBase.Camp.Up:
                downCampHealth -= damage;
                if (downCampHealth <= 0 && !isGameOver)
                {
                    StartCoroutine(GameOver(false));
                }
                
                spineAnimationManager.PlayHeadIconHurtSpineAnimation(ChessLogicBase.Camp.Down);
            
                SetDownCampHealth(downCampHealth / downCampMaxHealth);
                break;
            
            case ChessLogicBase.Camp.Down:
                upCampHealth -= damage;

                if (upCampHealth <= 0 && !isGameOver)
                {
                    StartCoroutine(GameOver(true));
                }

                spineAnimationManager.PlayHeadIconHurtSpineAnimation(ChessLogicBase.Camp.Up);
            
                SetUpCampHealth(upCampHealth / upCampMaxHealth);
                break;
        }
    }

    //游戏结束
    public IEnumerator GameOver(bool isWin)
    {
        // Set before any yield, so Update and AttackPlayer see it in the same frame.
        isGameOver = true;
        
        GameObject gameOverSfx = null;
        if (isWin)
        {
            gameOverSfx = GameObject.Instantiate(GameWinSfxPrefab);
        }
        else
        {
            gameOverSfx = GameObject.Instantiate(GameLoseSfxPrefab);
        }
        
        gameOverSfx.AddComponent<ExplodeEffect>().InitExplode(float.MaxValue);
        
        
        var canvasTop = GameObject.Find("CanvasTop");
        canvasTop.transform.Find("skillRange").gameObject.SetActive(false);
        canvasTop.transform.Find("upleftIcon").gameObject.SetActive(false);
        canvasTop.transform.Find("skill1SfxParent").gameObject.SetActive(false);
        
        // Half a second passes between the result effect and the result panel.
        yield return new WaitForSeconds(0.5f);
        
        canvasTop.transform.Find("losePanel").gameObject.SetActive(!isWin);
        canvasTop.transform.Find("winPanel").gameObject.SetActive(isWin);

        var textClickToContinue = canvasTop.transform.Find("textClickToContinue");
        textClickToContinue.gameObject.SetActive(true);
        TextMeshProUGUI textClickToContinueTextMeshProUGUI = textClickToContinue.GetComponent<TextMeshProUGUI>();
        // Pulses the prompt's alpha between 0.5 and 1.0 (0.75 plus or minus 0.25), with a period
        // of about 2.1 seconds (2π/3). The loop ends only when the coroutine is stopped from
        // outside or this object is disabled or destroyed.
        while (true)
        {
            var color = textClickToContinueTextMeshProUGUI.color;
            color.a =  0.75f + Mathf.Cos(Time.time * 3) * 0.25f;
            textClickToContinueTextMeshProUGUI.color = color;
            yield return new WaitForEndOfFrame();
        }
    }

    private void SetUpCampHealth(float healthPercent)
    {
        // Looks the bar up by name on each call, then sets the fraction and plays its hurt
        // animation.
        HealthBar healthBar = GameObject.Find("upHealthBar").GetComponent<HealthBar>();
        healthBar.SetHealth(healthPercent);
        healthBar.HurtAnimation();
    }

    private void SetDownCampHealth(float healthPercent)
    {
        HealthBar healthBar = GameObject.Find("downHealthBar").GetComponent<HealthBar>();
        healthBar.SetHealth(healthPercent);
        healthBar.HurtAnimation();
    }

    public bool IsInUpCampPlayerHeadIconBound(Vector3 pos)
    {
        // Projects the world point to screen space and asks CanvasRayCastTest whether it hits the
        // Health_empty image under the upper health bar.
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(pos);
        var emptyObj = GameObject.Find("upHealthBar").transform.Find("Health_empty").gameObject;
        return GameObject.Find("Canvas").GetComponent<CanvasRayCastTest>().IsHitUI(emptyObj, screenPoint);
    }
    
    public bool IsInDownCampPlayerHeadIconBound(Vector3 pos)
    {
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(pos);
        var emptyObj = GameObject.Find("downHealthBar").transform.Find("Health_empty").gameObject;
        return GameObject.Find("Canvas").GetComponent<CanvasRayCastTest>().IsHitUI(emptyObj, screenPoint);
    }

    /// <summary>
    /// 用于本阵营棋子攻击对方血量，而不是减掉对方棋子的逻辑
    /// 判断是否在对方血量处，如果是的表示命中对方血量，伤害减在对方血量上
    /// </summary>
    /// <param name="chess"></param>
    /// <returns></returns>
    public bool IsInCampPlayerHeadIconBound(ChessLogicBase chess)
    {
        // Tests four corners at the piece position plus or minus the full bounds size on x and y,
        // which is a box twice the word bounds. Example: size (2, 1) at (0, 0) gives corners (±2,
        // ±1). An Up piece is tested against the lower camp's bar and a Down piece against the
        // upper one, and the first hit returns true.
        Bounds wordBound = chess.entity.GetCurWordBounds();
        Vector3 center = chess.entity.transform.position;
        var lt = new Vector3(center.x - wordBound.size.x,center.y-wordBound.size.y,center.z);
        var lb = new Vector3(center.x - wordBound.size.x,center.y+wordBound.size.y,center.z);
        var rt = new Vector3(center.x + wordBound.size.x,center.y-wordBound.size.y,center.z);
        var rb = new Vector3(center.x + wordBound.size.x,center.y+wordBound.size.y,center.z);
        
        switch (chess.camp)
        {
            case ChessLogicBase.Camp.Up:
                if (IsInDownCampPlayerHeadIconBound(lt))
                {
                    return true;
                }

                if (IsInDownCampPlayerHeadIconBound(lb))
                {
                    return true;
                }
                
                if (IsInDownCampPlayerHeadIconBound(rt))
                {
                    return true;
                }
                
                if (IsInDownCampPlayerHeadIconBound(rb))
                {
                    return true;
                }
                break;
            
            case ChessLogicBase.Camp.Down:
                
                if (IsInUpCampPlayerHeadIconBound(lt))
                {
                    return true;
                }

                if (IsInUpCampPlayerHeadIconBound(lb))
                {
                    return true;
                }
                
                if (IsInUpCampPlayerHeadIconBound(rt))
                {
                    return true;
                }
                
                if (IsInUpCampPlayerHeadIconBound(rb))
                {
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Counts up from 1 for ordinary pieces, while screen-shake pieces count down from
    /// int.MaxValue. Shake pieces therefore sort above the others as long as the two counters do
    /// not meet.
    /// </summary>
    private int defaultLayerSortOrder = 1;

    //生成默认图层的sortOrder
    public int GenDefaultSortOrder()
    {
        return defaultLayerSortOrder++;
    }

    private int screenShakeChessLayerSortOrder = int.MaxValue;

    /// <summary>
    /// 生成屏幕震动棋子的sortOrder
    /// </summary>
    /// <returns></returns>
    public int GenScreenShakeChessSortOrder()
    {
        return screenShakeChessLayerSortOrder--;
    }

    //获取吵架的位置
    public Vector3 GetHeadIconMousePosition(ChessLogicBase.Camp camp)
    {
        // Takes the world position of the named UI marker, converts it to screen space with the
        // main camera, then back to world space at depth 0. An unhandled camp gives Vector3.zero.
        Camera cam = Camera.main;
        switch (camp)
        {
            case ChessLogicBase.Camp.Up:
                var upHeadIconMousePosition = GameObject.Find("upHeadIconMousePosition");
                var upScreenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, upHeadIconMousePosition.transform.position);
                return cam.ScreenToWorldPoint(upScreenPoint);
            
            case ChessLogicBase.Camp.Down:
                var downHeadIconMousePosition = GameObject.Find("downHeadIconMousePosition");
                var downScreenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, downHeadIconMousePosition.transform.position);
                return cam.ScreenToWorldPoint(downScreenPoint);
        }
        return Vector3.zero;
    }
    
    //播放icon吵架
    public void PlayHeadIconSpeakSfx(ChessLogicBase.Camp camp)
    {
        var pos = GetHeadIconMousePosition(camp);
        // Sets the effect to z -80, then spins it about its own forward axis by the camp's
        // configured angle.
        pos.z = -80;
        switch (camp)
        {
            case ChessLogicBase.Camp.Up:
                var sfxUp = GameObject.Instantiate(upCampHeadIconSpeakSfxPrefab);
                sfxUp.AddComponent<ExplodeEffect>().InitExplode();
                sfxUp.transform.position = pos;
                sfxUp.transform.RotateAround(pos, sfxUp.transform.forward, upCampHeadIconSpeakSfxPrefabRotateAngle);
                break;

            case ChessLogicBase.Camp.Down:
                var sfxDown = GameObject.Instantiate(downCampHeadIconSpeakSfxPrefab);
                sfxDown.AddComponent<ExplodeEffect>().InitExplode();
                sfxDown.transform.position = pos;
                sfxDown.transform.RotateAround(pos, sfxDown.transform.forward, downCampHeadIconSpeakSfxPrefabRotateAngle);
                break;
        }
    }

    //棋子的head攻击
    public void HeadIconAttack(ChessLogicBase.Camp camp)
    {
        var canvas = GameObject.Find("Canvas");
        CanvasSpineAnimationManager spineAnimationManager = canvas.transform.GetComponent<CanvasSpineAnimationManager>();

        // Plays the speak effect at the head icon first, then the canvas spine attack animation
        // with its background effect.
        PlayHeadIconSpeakSfx(camp);
        spineAnimationManager.PlayHeadIconAttackSpineAnimationAndBackgroundAttackSfx(camp);
    }

    /// <summary>
    /// 判断一个范围是否位于屏幕范围内
    /// </summary>
    /// <param name="size">矩形长宽</param>
    /// <param name="center">矩形中心</param>
    /// <returns></returns>
    public bool IsInScreenRange(Vector3 size,Vector3 center)
    {
        // size is taken as half-extents: size (1, 2) at centre (5, 5) gives x 4 to 6 and y 3 to 7.
        // Any overlap with the rectangle captured in InitChessbox counts, so a partly visible box
        // returns true.
        Rect rect= new Rect(center.x-size.x,center.y-size.y,size.x*2,size.y*2);
        return rect.Overlaps(cameraRangeRect);
    }
}
