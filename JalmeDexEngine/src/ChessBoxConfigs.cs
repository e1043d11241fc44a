/*
 * Serializable data classes edited in the Unity inspector and held by ChessBox fields: camp
 * settings, col-rush word rules, death, repulse, screen-shake and skill tuning. They carry only
 * default values and no logic. Many limits come as min/max pairs, and ScreenShakeConfig is nested
 * in both DeadActionWithScreenShakeConfig and SkillConfig.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One rule for a col-rush word: its own cd, how many columns and rows it spans, the piece size and
/// a scale range.
/// </summary>
[System.Serializable]
public class ColRushAttackModeWordRuleConfig
{
    [Header("词cd")]
    public float cd;
    [Header("词")]
    public string word;
    [Header("词占多少列")]
    public int wordColCount;
    [Header("词占多少行")]
    public int wordRowCount;
    [Header("棋子长")]
    public int width;
    [Header("棋子宽")]
    public int height;
    [Header("词最小缩放")]
    public float minScale;
    [Header("词最大缩放")]
    public float maxScale;

}

/// <summary>
/// Pairs a word with its list of rules; the list is hidden in the inspector.
/// </summary>
[System.Serializable]
public class ColRushAttackModeWordConfig
{
    [Header("给定词")]
    public string word;
    [HideInInspector]
    [Header("给定词配置")]
    public List<ColRushAttackModeWordRuleConfig> wordRules;
}

/// <summary>
/// Per-camp settings; ChessBox keeps one list of these for each camp.
/// </summary>
[System.Serializable]
public class CampSetting
{
    /// <summary>
    /// The minimum and maximum scale lists start with four entries each.
    /// </summary>
    [Header("棋子最小縮放")]
    public List<float> minChessRandomScales = new List<float>() { 1f, 1f, 1f, 1f };
    [Header("棋子最大縮放")]
    public List<float> maxChessRandomScales = new List<float>() { 1f, 1f, 1f, 1f };

    /// <summary>
    /// Per its header, values go in (length, width) pairs chosen by word count, so the four
    /// defaults form two pairs.
    /// </summary>
    [Header("棋子底座缩放（根据字数）, 格式：（长，宽，长，宽……）")]
    public List<float> chessScale = new List<float>() { 1f, 1f, 1f, 1f };

    [HideInInspector]
    [Header("重生次数")]
    public int respownChanceCount;
    [HideInInspector]
    [Header("子弹延迟爆炸")]
    public bool isBulletAttackDelay;
    [HideInInspector]
    [Header("文字输入")]
    public string word = "刘备张飞关羽刘关张刘关张飞天选之人天选之子公孙瓒太史慈太慈史";
    /// <summary>
    /// uint keeps the row, column, health and damage counts non-negative.
    /// </summary>
    [HideInInspector]
    [Header("行数")]
    public uint rowCount = 20;
    [HideInInspector]
    [Header("一行词数")]
    public uint colCount = 5;
    [HideInInspector]
    [Header("血量")]
    public uint chessHealth = 1;
    [HideInInspector]
    [Header("攻击力")]
    public uint chessAttackDamage = 2;
    [HideInInspector]
    [Header("一排死了后列补上")]
    public bool useAllWord = true;
    [HideInInspector]
    [Header("是否根据棋子字数缩放调整布局")]
    public bool adjustLayoutByChessSize = true;
    [Header("colRush模式词")]
    public List<ColRushAttackModeWordConfig> colRushAttackModeWord = new List<ColRushAttackModeWordConfig>();
}

/// <summary>
/// Ranges for the knock-off death motion: duration, scale growth per second, rotation speed, and
/// up/down, left and right offsets. The offsets default to -80..80.
/// </summary>
[System.Serializable]
public class DeadActionConfig
{
    /// <summary>
    /// 击飞死亡持续时间
    /// </summary>
    [Header("击飞死亡持续时间")]
    public float deadActionTimeScale = 1;
    /// <summary>
    /// 击飞每秒放大倍数
    /// </summary>
    [Header("每秒放大倍数")]
    public float deadActionScaleSpeed = 0.5f;
    /// <summary>
    /// 击飞死亡旋转最小速度
    /// </summary>
    [Header("击飞死亡旋转最小速度")]
    public float deadActionRotateMinSpeed = 1;
    /// <summary>
    /// 击飞死亡旋转最大速度
    /// </summary>
    [Header("击飞死亡旋转最大速度")]
    public float deadActionRotateMaxSpeed = 1;
    /// <summary>
    /// 击飞死亡击上下方向最小偏移
    /// </summary>
    [Header("击飞死亡击上下方向最小偏移")]
    public float deadActionForwardBaisMinValue = -80;
    /// <summary>
    /// 击飞死亡上下方向最大偏移
    /// </summary>
    [Header("击飞死亡上下方向最大偏移")]
    public float deadActionForwardBaisMaxValue = 80;
    /// <summary>
    /// 击飞死亡左方向最小偏移
    /// </summary>
    [Header("击飞死亡左方向最小偏移")]
    public float deadActionLeftBaisMinValue = -80;
    /// <summary>
    /// 击飞死亡左方向最大偏移
    /// </summary>
    [Header("击飞死亡左方向最大偏移")]
    public float deadActionLeftBaisMaxValue = 80;
    /// <summary>
    /// 击飞死亡右方向最小偏移
    /// </summary>
    [Header("击飞死亡右方向最小偏移")]
    public float deadActionRightBaisMinValue = -80;
    /// <summary>
    /// 击飞死亡右方向最大偏移
    /// </summary>
    [Header("击飞死亡右方向最大偏移")]
    public float deadActionRightBaisMaxValue = 80;
}


/// <summary>
/// Inherits every death range and adds a screen-shake setting plus fade-out and stay times, both
/// 0.5 by default.
/// </summary>
[System.Serializable]
public class DeadActionWithScreenShakeConfig : DeadActionConfig
{
    /// <summary>
    /// 击飞死亡震屏设置
    /// </summary>
    [Header("击飞死亡停震屏设置")]
    public ScreenShakeConfig shakeConfig;

    [Header("击飞死亡淡出持续时间")]
    public float fadeOutTime = 0.5f;
    [Header("击飞死亡停留持续时间")]
    public float stayTime = 0.5f;
}

/// <summary>
/// Frequency, strength and duration of one shake.
/// </summary>
[System.Serializable]
public class ScreenShakeConfig
{
    /// <summary>
    /// 震屏频率
    /// </summary>
    [Header("震动频率")]
    public float frequency;
    /// <summary>
    /// 震屏强度
    /// </summary>
    [Header("震动强度")]
    public float strength;
    /// <summary>
    /// 震屏持续时间
    /// </summary>
    [Header("持续时间")]
    public float actionContinueTime;
}

/// <summary>
/// Repulse motion in phases: outward duration, speed and acceleration, a stay time, then return
/// speed and acceleration. Each is a min/max pair defaulting to 1, plus a timing curve.
/// </summary>
[System.Serializable]
public class RepulseActionConfig
{
    /// <summary>
    /// 棋子击退时间
    /// </summary>
    [Header("击退持续时间曲线")]
    public AnimationCurve repulseActionTimeCurve;

    /// <summary>
    /// 击退时间范围
    /// </summary>
    [Header("击退最小持续时间")]
    public float repulseOutActionTimeMinScale = 1;
    [Header("击退最大持续时间")]
    public float repulseOutActionTimeMaxScale = 1;


    //击退速度最大最小值、击退加速度最大最小值
    /// <summary>
    /// 击退速度范围
    /// </summary>
    [Header("击退最小速度")]
    public float repulseOutMinSpeed = 1;
    [Header("击退最大速度")]
    public float repulseOutMaxSpeed = 1;

    /// <summary>
    /// 击退加速度范围
    /// </summary>
    [Header("击退最小加速度")]
    public float repulseOutMinAccleration = 1;
    [Header("击退最大加速度")]
    public float repulseOutMaxAccleration = 1;

    /// <summary>
    /// 击退停留时间范围
    /// </summary>
    [Header("击退停留最小持续时间")]
    public float repulseStayActionTimeMinScale = 1;
    [Header("击退停留最大持续时间")]
    public float repulseStayActionTimeMaxScale = 1;

    /// <summary>
    /// 溯回速度范围
    /// </summary>
    [Header("击退回归最小速度")]
    public float repulseComeBackMinSpeed = 1;
    [Header("击退回归最大速度")]
    public float repulseComeBackMaxSpeed = 1;

    /// <summary>
    /// 溯回加速度范围
    /// </summary>
    [Header("击退回归最小加速度")]
    public float repulseComeBackMinAccleration = 1;
    [Header("击退回归最大加速度")]
    public float repulseComeBackMaxAccleration = 1;
}

/// <summary>
/// One skill's pose and main effects, shake, cooldown, starting cooldown, damage and the delay
/// before damage applies. ChessBox holds one for skill 1 and one for the enemy.
/// </summary>
[System.Serializable]
public class SkillConfig
{
    [Header("技能立绘特效")]
    public GameObject poseSfxPrefab;
    [Header("技能特效")]
    public GameObject SfxPrefab;
    [Header("技能震屏设置")]
    public ScreenShakeConfig shakeConfig;
    [Header("技能cd")]
    public float cd = 5;
    [Header("cd初始值")]
    public float initCd = 5;
    [Header("技能伤害")]
    public float damage = 8;
    [Header("技能伤害结算时间")]
    public float damageOccureTime = 0.5f;

}
