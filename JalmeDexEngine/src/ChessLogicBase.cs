/*
 * Holds one chess piece's combat state (camp, word, health, attack damage, cooldown) and ties it
 * to a visual entity that it gets from the shared ChessBox. Init must run before the piece is
 * used. It copies values from the camp setting, obtains the entity and id from ChessBox.instance,
 * then sizes the entity by word length. Writing health pushes the health ratio to the entity.
 */
using System;
using UnityEngine;

public abstract class ChessLogicBase
{
    public enum Camp
    {
        Up,Down
    }
    public float cd;
    public float max_cd;
    public CampSetting setting;

    public ChessEntity entity;
    public int id;
    public string word;
    public Camp camp;
    public float _health;
    public float max_health;
    public float attackDamage;
    protected static System.Random random = new System.Random();
    /// <summary>
    /// Maps a camp to the direction its pieces face: Up faces -Y, Down faces +Y, and any other
    /// value falls back to +Y.
    /// </summary>
    public static Vector3 GetCampForwardDirection(Camp campEnum)
    {
        switch(campEnum)
        {
            case Camp.Up:
                return -Vector3.up;
            case Camp.Down:
                return Vector3.up;
            default:
                return Vector3.up;
        }
    }
    
    /// <summary>
    /// Only the setter has a side effect: it keeps the entity's health display in step with the
    /// stored value.
    /// </summary>
    public float health
    {
        get { return _health; }
        set
        {
            _health = value;
            SetFullPercent();
        }
    }

    /// <summary>
    /// Sends health as a fraction of max_health, so 30 of 60 sends 0.5. Nothing is sent while no
    /// entity is attached.
    /// </summary>
    private void SetFullPercent()
    {
        entity?.SetFullPercent(_health / max_health);
    }

    public void Init(CampSetting campSetting, string chessWord, Camp campEnum)
    {
        cd = 0;
        max_cd = ChessBox.instance.cd;
        setting = campSetting;
        word = chessWord;
        camp = campEnum;

        // The int casts drop any fraction. On a fresh instance, health is assigned while entity is
        // still null, so the setter's ratio push is skipped at this point.
        health = (int)setting.chessHealth;
        max_health = (int)setting.chessHealth;
        attackDamage = (int)setting.chessAttackDamage;

        ChessBox.instance.GenerateChess(out entity, out id);
        float scale = 1;
        float min_scale = 1;
        float max_scale = 1;
        // Each scale table is indexed by word length minus one, and a word longer than the table
        // keeps the default of 1. For example, a 2-letter word with chessScale {1.0, 0.8} uses
        // 0.8.
        if (word.Length <= setting.chessScale.Count)
        {
            scale = setting.chessScale[word.Length - 1];
        }
        if (word.Length <= setting.maxChessRandomScales.Count)
        {
            max_scale = setting.maxChessRandomScales[word.Length - 1];
        }
        if (word.Length <= setting.minChessRandomScales.Count)
        {
            min_scale = setting.minChessRandomScales[word.Length - 1];
        }
        entity.InitChess(campEnum, word, scale);

        // A uniform random factor between min_scale and max_scale, so 0.9 and 1.1 give a value in
        // that range. It is multiplied into the entity's local scale after InitChess has run.
        float deltaScale = min_scale + (float)random.NextDouble() * (max_scale - min_scale);

        entity.transform.localScale = entity.transform.localScale * deltaScale;
    }
}
