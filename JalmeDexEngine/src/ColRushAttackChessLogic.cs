/*
 * Word piece for the column-rush mode. On creation it looks up its column's rule for its word to
 * set a text grid and size. Without a usable rule it falls back to a single row sized by the
 * entity, and it derives health and attack from word length.
 */
using UnityEngine;

public class ColRushAttackChessLogic : ChessLogicBase
{
    public int colNum;
    public int characterRowCount;
    public int characterColCount;
    public float width;
    public float height;

    /// <summary>
    /// Linear search of the column's rules; returns the first rule whose word matches, or null when
    /// none matches or the rule list is null.
    /// </summary>
    public static ColRushAttackModeWordRuleConfig GetWordRuleConfig(ColRushAttackModeWordConfig setting, string word)
    {
        for (int i = 0; null != setting.wordRules && i < setting.wordRules.Count; i++)
        {
            if (word == setting.wordRules[i].word)
            {
                return setting.wordRules[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Wraps the word into rows of characterColCount letters behind a TextMeshPro line-height tag:
    /// "ABCDEF" with 3 columns gives "&lt;line-height=75%&gt;ABC\nDEF". Single-row words are
    /// returned unchanged.
    /// </summary>
    protected string FormatWord(string word)
    {
        if (characterRowCount <= 1)
        {
            return word;
        }
        string ret = "<line-height=75%>";
        ret += word[0];
        for (int i = 1; i < word.Length; i++)
        {
            if (i % characterColCount == 0)
            {
                ret += '\n';
            }
            ret += word[i];
        }
        return ret;
    }

    /// <summary>
    /// Both size getters scale by the x component of localScale.
    /// </summary>
    public float GetWidth()
    {
        float scale = entity.transform.localScale.x;
        return width * scale;
    }

    public float GetHeight()
    {
        float scale = entity.transform.localScale.x;
        return height * scale;
    }

    /// <summary>
    /// colNum is set before the base Init, and the rule lookup reads the setting and word fields
    /// only after that Init has run.
    /// </summary>
    public void Init(CampSetting campSetting, string chessWord, Camp campEnum, int colNum)
    {
        this.colNum = colNum;
        Init(campSetting, chessWord, campEnum);

        ColRushAttackModeWordRuleConfig ruleConfig = GetWordRuleConfig(setting.colRushAttackModeWord[colNum], word);
        if (null == ruleConfig)
        {
            characterRowCount = 1;
            characterColCount = word.Length;
            width = entity.GetWidth();
            height = entity.GetHeight();
        }
        else
        {
            characterRowCount = ruleConfig.wordRowCount;
            characterColCount = ruleConfig.wordColCount;
            width = ruleConfig.width;
            height = ruleConfig.height;
            // A rule with any non-positive count or size is ignored, and the same single-row
            // defaults are used.
            if (characterColCount <= 0 || characterRowCount <= 0 || width <= 0f || height <= 0)
            {
                characterRowCount = 1;
                characterColCount = word.Length;
                width = entity.GetWidth();
                height = entity.GetHeight();
            }
        }

        float scale = this.entity.transform.localScale.x;

        // Health comes from a table indexed by word length minus one and is scaled by the entity's
        // x scale: with a 4-entry table, a 2-letter word takes entry [1]. Words longer than the
        // table get health equal to their length times scale.
        if (word.Length <= ChessBox.instance.colRushAttackModeWordHealth.Length)
        {
            max_health = ChessBox.instance.colRushAttackModeWordHealth[word.Length - 1] * scale;
            health = ChessBox.instance.colRushAttackModeWordHealth[word.Length - 1] * scale;
        }
        else
        {
            max_health = word.Length * scale;
            health = word.Length * scale;
        }

        // Attack equals full health, which is why two equal full-health heads destroy each other
        // in a clash.
        attackDamage = max_health;
    }
}
