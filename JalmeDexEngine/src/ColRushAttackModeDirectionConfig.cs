/*
 * Holds designer-editable settings as a Unity asset, made from the Create menu: a debug line
 * toggle and offsets for two corner points.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ColRushAttackModeDirectionConfig", fileName = "colRushAttackModeDirectionConfig")]
public class ColRushAttackModeDirectionConfig : ScriptableObject
{
    [Header("调试用，画出运动路线")]
    public bool debugDrawLine;
    /// <summary>
    /// Offsets pair as a1/b1 and a3/b3; this class puts no limits on their values.
    /// </summary>
    [Header("左上点-x方向偏移距离")]
    public float a1;
    [Header("左上点-y方向偏移距离")]
    public float b1;
    [Header("右下点-x方向偏移距离")]
    public float a3;
    [Header("右下点-y方向偏移距离")]
    public float b3;
}
