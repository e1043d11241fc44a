/*
 * Lays out a camp's words as rows of chess pieces. Each row is filled left to right from the word
 * list until its letter count would pass a limit, and is then shifted so it is centered on x = 0.
 * A piece's width and height follow its word's letter count, optionally scaled by the camp's
 * chessScale table. The row offsets place the Up camp above and the Down camp below a middle band,
 * with rows one pitch (character height plus row margin) apart. Pieces are made through a
 * caller-supplied CreateChessLogic delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChessboxLayout
{
    /// <summary>
    /// The factory called for each placed word. The object it returns must already have an entity,
    /// because the layout sets that entity's position straight away.
    /// </summary>
    public delegate ChessLogicBase CreateChessLogic(CampSetting setting, string word, ChessLogicBase.Camp camp);

    private delegate bool CampIterAction(int i, int j, List<ChessLogicBase>[] camp);

    /// <summary>
    /// Visits every non-null piece in every non-null row, in order. When the action returns false,
    /// only the rest of the current row is skipped, and the walk carries on with the next row.
    /// </summary>
    private void TravelCamp(List<ChessLogicBase> [] camp, CampIterAction action)
    {
        if (camp == null)
            return;

        for (int i = 0; i < camp.Length; i++)
        {
            if (camp[i] != null)
            {
                for (int j = 0; j < camp[i].Count; j++)
                {
                    if (camp[i][j] != null)
                    {
                        if (!action(i, j, camp))
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// One row pitch toward the enemy: +Y for the Down camp; the Up camp's version below uses -Y.
    /// </summary>
    public Vector3 GetDownCampRowAheadOffset()
    {
        return Vector3.up * (ChessEntity.singleCharacterHeight + ChessBox.instance.chessRowMargin);
    }


    public Vector3 GetUpCampRowAheadOffset()
    {
        return -Vector3.up * (ChessEntity.singleCharacterHeight + ChessBox.instance.chessRowMargin);
    }

    /// <summary>
    /// Row 0's center sits half the band plus half a character height below y = 0, and each further
    /// row is one pitch lower. With height 1, margin 0.2 and band 2, row 0 is at -1.5 and row 1 at
    /// -2.7.
    /// </summary>
    public float GetDownCampRowOffset(int rowIdx)
    {
        return -rowIdx * (ChessEntity.singleCharacterHeight + ChessBox.instance.chessRowMargin) -
            ChessBox.instance.middleRowHeight * 0.5f -
            0.5f * ChessEntity.singleCharacterHeight;
    }

    public float GetUpCampRowOffset(int rowIdx)
    {
        return rowIdx * (ChessEntity.singleCharacterHeight + ChessBox.instance.chessRowMargin) +
            ChessBox.instance.middleRowHeight * 0.5f +
            0.5f * ChessEntity.singleCharacterHeight;
    }

    /// <summary>
    /// Width grows with letter count; 3 letters at width 1 and scale 0.8 give 2.4. The scale
    /// applies only if the camp enables it and the table covers that length.
    /// </summary>
    public float GetChessWidth(int wordLength, CampSetting setting)
    {
        if (setting.adjustLayoutByChessSize && setting.chessScale.Count >= wordLength)
        {
            return setting.chessScale[wordLength - 1] * wordLength * ChessEntity.singleCharacterWidth;
        }
        return wordLength * ChessEntity.singleCharacterWidth;
    }

    public float GetChessHeight(int wordLength, CampSetting setting)
    {
        if (setting.adjustLayoutByChessSize && setting.chessScale.Count >= wordLength)
        {
            return setting.chessScale[wordLength - 1] * ChessEntity.singleCharacterHeight;
        }
        return ChessEntity.singleCharacterHeight;
    }

    /// <summary>
    /// Fills one row starting at wordIdx and returns the index of the first word not used, or -1
    /// when wordIdx is out of range. Positions are local to the row: the first piece's center is at
    /// half its width, and later pieces add wordMargin between them. rowWidth ends as the total
    /// width including margins.
    /// </summary>
    private int InitRow(CampSetting setting,
        List<string> words, int wordIdx, ChessLogicBase.Camp campEnum, CreateChessLogic createChessLogic,
        int maxRowWordLength, out List<ChessLogicBase> rowResult, out float rowWidth)
    {
        rowWidth = 0;
        rowResult = null;
        if (words.Count <= wordIdx || wordIdx < 0)
        {
            return -1;
        }

        // A word that alone exceeds the limit is skipped with rowResult left null, so callers must
        // handle a null row.
        if (words[wordIdx].Length > maxRowWordLength)
        {
            wordIdx++;
            return wordIdx;
        }

        rowResult = new List<ChessLogicBase>();
        int rowWordLength = 0;
        for (; wordIdx < words.Count; wordIdx++)
        {
            string word = words[wordIdx];
            
            // The row stops before the word that would overflow, and that word starts the next
            // row. With a limit of 6 and words of 3, 2 and 4 letters, the first two are placed (5
            // letters) and the third's index is returned.
            if (rowWordLength + word.Length > maxRowWordLength)
            {
                return wordIdx;
            }

            // The center is computed from the width before any margin is added, so the margin is
            // added to pos separately just below.
            Vector3 pos = new Vector3(rowWidth + GetChessWidth(word.Length, setting) * 0.5f, 0, 0);

            if (rowWidth > 0)
            {
                pos.x += ChessBox.instance.wordMargin;
                rowWidth += ChessBox.instance.wordMargin;
            }
            rowWidth += GetChessWidth(word.Length, setting);
            rowWordLength += word.Length;
            ChessLogicBase chessLogic = createChessLogic.Invoke(setting, word, campEnum);
            chessLogic.entity.transform.position = pos;
            rowResult.Add(chessLogic);
        }

        return wordIdx;
    }

    /// <summary>
    /// Fills chessEntityRows from slot 0, taking words from the start of the list; a skipped
    /// oversized word does not use up a slot. Returns the next unused word index once every slot is
    /// filled, or -1 if the words ran out first.
    /// </summary>
    public int InitChessEntityRows(CampSetting setting, List<ChessLogicBase>[] chessEntityRows, List<string> words, 
        ChessLogicBase.Camp campEnum, CreateChessLogic createChessLogic, int maxRowWordLength)
    {
        int nextWordIdx = 0;
        int rowIdx = 0;
        while (rowIdx < chessEntityRows.Length)
        {
            List<ChessLogicBase> row;
            float rowWidth;
            nextWordIdx = InitRow(setting, words, nextWordIdx, campEnum, createChessLogic, maxRowWordLength, out row, out rowWidth);
            if (nextWordIdx == -1)
            {
                break;
            }
            if (row != null)
            {
                if (rowWidth != 0)
                {
                    chessEntityRows[rowIdx] = row;

                    // Subtracting half the row width centers the row, so a row 4 wide moves from
                    // [0,4] to [-2,2].
                    Vector3 offset = new Vector3(rowWidth * 0.5f, 0, 0);
                    for (int i = 0; i < chessEntityRows[rowIdx].Count; i++)
                    {
                        chessEntityRows[rowIdx][i].entity.transform.position -= offset;
                    }

                    rowIdx++;
                }
            }
        }

        return nextWordIdx;
    }

    /// <summary>
    /// Builds one row into slot rowIdx starting at wordIdx, retrying past oversized words until a
    /// non-empty row is made. Returns the next word index, or -1 when the words run out, in which
    /// case the slot is left unchanged.
    /// </summary>
    public int InitSingleChessEntityRow(CampSetting setting, List<ChessLogicBase>[] chessEntityRows, List<string> words, ChessLogicBase.Camp campEnum, CreateChessLogic createChessLogic, int maxRowWordLength, int wordIdx, int rowIdx)
    {
        List<ChessLogicBase> row;
        float rowWidth;
        do
        {
            wordIdx = InitRow(setting, words, wordIdx, campEnum, createChessLogic, maxRowWordLength, out row, out rowWidth);
            if (wordIdx == -1)
            {
                return -1;
            }
        } while (row == null || rowWidth == 0);
                
        chessEntityRows[rowIdx] = row;

        // Same centering as in InitChessEntityRows, written as a negative offset that is added.
        Vector3 offset = new Vector3(-rowWidth * 0.5f, 0, 0);
        for (int i = 0; i < row.Count; i++)
        {
            row[i].entity.transform.position += offset;
        }
      
        return wordIdx;
    }

    /// <summary>
    /// Logs each non-null row as its entities' words, separated by spaces.
    /// </summary>
    private void DebugLogChessEntityRowWords(List<ChessLogicBase> [] chessEntityRows)
    {
        for (int i = 0; i < chessEntityRows.Length; i++)
        {
            string rowWords = "";
            if (chessEntityRows[i] != null)
            {
                for (int j = 0; j < chessEntityRows[i].Count; j++)
                {
                    rowWords += chessEntityRows[i][j].entity.word;
                    rowWords += "   ";
                }
                Debug.Log(rowWords);
            }
        }
    }
}
