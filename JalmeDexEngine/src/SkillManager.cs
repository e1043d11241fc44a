/*
 * Owns the player's first skill and the enemy skill, and ticks both from UpdateSkill. The tick
 * counts down cooldowns, lets the player's icon take clicks only when the skill is ready, shows
 * cooldown progress, and fires the enemy skill automatically. Start builds both skills from
 * ChessBox config and links the icon's click to Skill1.Attack, so ChessBox.instance must already
 * exist.
 */
using UnityEngine;

public class SkillManager : MonoBehaviour
{
    public static SkillManager instance;

    private SkillBase skill1 = null;                        // 玩家的第一个技能
    private ActionListener skillIcon1Listener = null;       // 玩家的第一个技能的监听类
    private SkillIcon skillIcon1 = null;                    // 玩家的第一个技能的显示控制类

    private SkillBase enemySkill = null;                    // 敌人的技能

    private void Awake()
    {
        // Set in Awake so skill coroutines and EnemySkill can reach the manager by the time
        // anything calls Attack.
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        InitSkill();

        // Must run after InitSkill, because it uses skill1 and the listener that InitSkill looks
        // up.
        RegisterSkillIconCallback();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// This is the skill tick, not Update; some outside caller must pass deltaTime each frame.
    /// </summary>
    public void UpdateSkill(float deltaTime)
    {
        // 玩家技能的冷却
        skill1.ColdDown(deltaTime);
        // 玩家的技能只有冷却好了之后才可以主动激活
        skillIcon1Listener.isActive = skill1.IsReady();
        // 冷却进度的显示
        skillIcon1.SetColdDownTime(skill1.GetCd(), skill1.GetMaxCd()); 

        // 敌人技能的冷却
        enemySkill.ColdDown(deltaTime);
        // 只要冷却好敌人的技能就会自动释放
        if (enemySkill.IsReady()) { enemySkill.Attack(); }
    }

    private void InitSkill()
    {
        // 创建玩家的技能
        skill1 = new Skill1();
        // Max cooldown is used when the skill fires; initCd sets how long until the first use.
        skill1.SetMaxCd(ChessBox.instance.skill1Config.cd);
        skill1.SetCd(ChessBox.instance.skill1Config.initCd);
        // 获取责任显示控制和监听响应
        Transform skillIcon = GameObject.Find("CanvasTop").transform.Find("skillRange").
                              Find("skill1");
        // The icon object under CanvasTop/skillRange/skill1 must have both ActionListener and
        // SkillIcon.
        skillIcon1Listener = skillIcon.GetComponent<ActionListener>();
        skillIcon1 = skillIcon.GetComponent<SkillIcon>();
        // 根据技能的状态设置
        skillIcon1Listener.isActive = skill1.IsReady();


        // 创建敌人的技能
        enemySkill = new EnemySkill();
        enemySkill.SetMaxCd(ChessBox.instance.enemySkillConfig.cd);
        enemySkill.SetCd(ChessBox.instance.enemySkillConfig.initCd);

    }

    private void RegisterSkillIconCallback()
    {
        // 为玩家的技能指定点击之后的回调函数
        skillIcon1Listener.RegisterClickEvent(skill1.Attack);
    }

    public void PauseOtherSkill()
    {
        skillIcon1Listener.isActive = false;
    }
}
