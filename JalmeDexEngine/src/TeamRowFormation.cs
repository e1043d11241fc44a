/*
 * One camp's block of pieces on the board. team holds the rows: row 0 is the front row, and
 * firstRowIdx places that row on the board. Init turns the camp's word into a list, fills the rows
 * through the board layout, places them and sets render order. During play, DestroyRow clears a
 * row and shifts later rows forward, MoveAhead moves the whole block one row ahead, and ReInitRow
 * rebuilds a row from where the word list left off. ReInitRow uses up respawn chances, which
 * CanRespown reports. Empty slots stay as nulls in the lists, so column indices don't shift.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 每方阵营包含多行单位
public class TeamRowFormation
{
    /// <summary>
    /// Added on top of every row position after its y is set.
    /// </summary>
    private Vector3 teamOffset = Vector3.zero;

    public ChessLogicBase.Camp campEnum;
    public CampSetting setting;

    /// <summary>
    /// Board row index of team[0]. DestroyRow of row 0 raises it by one and MoveAhead lowers it by
    /// one.
    /// </summary>
    private int firstRowIdx;
    private int rowCount;                           // 该阵营由setting.rowCount行组成
    private int colCount;                           // 该阵营由setting.colCount列组成
    /// <summary>
    /// Indexed by row i (length rowCount); each list holds that row's pieces by column j, with null
    /// for a dead piece.
    /// </summary>
    private List<ChessLogicBase>[] team = null;     // 数组的下标对应列数，数组的值对象是该列目前的棋子的逻辑类
    
    /// <summary>
    /// Lowered by each ReInitRow. ReInitRow does not check it; callers use CanRespown.
    /// </summary>
    private int respownChanceCount;                 // 每行需要重生的时候，只可以最多重生respownChanceCount次
    
    private ChessboxLayout.CreateChessLogic createChessLogic;

    /// <summary>
    /// Where in wordList the next rebuilt row takes its words from; the layout returns -1 when no
    /// valid word is left.
    /// </summary>
    private int wordIdx = 0;                        // 用于迭代字符串生成棋盘上的棋子
    private List<string> wordList;                  // 离开当前的阵型但是会有单词的保留，用于重建，尽量维持整体的一致性

    private static SimpleParser parser = new SimpleParser();
    private static System.Random random = new System.Random();

    // 打乱颗粒度的序列，使得有的时候可以打乱单词的顺序而有的时候不打乱
    private int[] randomGridLevelParttemPermutation; 
    private int[] randomRowLevelParttemPermutation;

    // 迭代棋局的函数
    public delegate bool CampIterAction(int i,int j,List<ChessLogicBase>[] camp);
    // 人为主动控制的遍历
    private void _TravelCamp(List<ChessLogicBase>[] camp,CampIterAction action)
    {
        if (camp == null) { return; }
        for (int i = 0; i < camp.Length; ++i)
        {
            if (camp[i] != null)
            {
                for (int j = 0; j < camp[i].Count; ++j)
                {
                    if (camp[i][j] != null)
                    {
                        // 如果迭代函数的返回值为false
                        // 就会跳出遍历
                        if (!action(i, j, camp)) { break; }
                    }
                }
            }
        }
    }
    public void TravelCamp(CampIterAction action)
    {
        _TravelCamp(this.team, action);
    }


    /// <summary>
    /// Needs ChessBox.instance, with its layout and tempRules, to exist. Position and render order
    /// are set only after all rows exist.
    /// </summary>
    public void Init(ChessboxLayout.CreateChessLogic createChess,ChessLogicBase.Camp    chessCampEnum,
                     CampSetting campSetting,                   int                     firstRowIdx,
                     Vector3 teamOffset)
    {
        this.setting = campSetting;
        this.createChessLogic = createChess;

        this.campEnum = chessCampEnum;
        this.rowCount = (int)setting.rowCount;
        this.colCount = (int)setting.colCount;

        this.firstRowIdx = firstRowIdx;
        this.teamOffset = teamOffset;
        
        this.wordIdx = 0;
        // 重建次数的初始化
        this.respownChanceCount = setting.respownChanceCount;

        // 解析阵容的字符，把阵容由字符串变成列表
        wordList = parser.parserWords(setting.word,ChessBox.instance.tempRules);

        // 原始棋盘上棋子的逻辑类二维数组
        this.team = new List<ChessLogicBase>[this.rowCount];

        // 把wordList上的字母映射给棋盘上的棋子
        wordIdx = ChessBox.instance.layout.InitChessEntityRows(setting, this.team, wordList, chessCampEnum, createChess, this.colCount);

        // 初始化断电显示位置和颗粒度
        AdjustTeamRowPosition();
        // The random row and column orders made here are reused when single rows are rebuilt.
        InitChessLogicHeightLevel();

    }

    #region 获取和设置属性
    // 队伍的行数
    public int GetRowCont()
    {
        return rowCount;
    }
    // 队伍的列数
    public int GetColCount() 
    {  
        return colCount;
    }

    // 获取队伍的偏移向量
    public Vector3 GetTeamOffset()
    {
        return teamOffset;
    }
    // 设置队伍的偏移向量
    public void SetTeamOffset(Vector3 offset)
    {
        teamOffset = offset;
        AdjustTeamRowPosition();
    }

    // 获取队伍第一行在棋盘的数组下标
    public int GetFirstRowIdx()
    {
        return firstRowIdx;
    }
    // 设置队伍第一行在棋盘的数组下标
    public void SetFirstRowIdx(int idx)
    {
        firstRowIdx = idx;
        AdjustTeamRowPosition();
    }
    #endregion

    /// <summary>
    /// True if any piece is left. Returning false stops each row at its first piece.
    /// </summary>
    public bool IsAlive()
    {
        bool isAlive = false;
        _TravelCamp(team, (int i, int j, List<ChessLogicBase>[] camp) =>
        {
            isAlive = true;
            return false;
        });

        return isAlive;
    }

    // 队伍整体位置调整，应对整体的前进
    private void AdjustTeamRowPosition()
    {
        _TravelCamp(team, (int i, int j, List<ChessLogicBase>[] camp) =>
        {
            Transform entity = camp[i][j].entity.transform;
            // 根据阵营的枚举调整位置
            switch (campEnum)
            {
                case ChessLogicBase.Camp.Up:
                    {
                        entity.position = new Vector3(entity.position.x,
                                                      ChessBox.instance.layout.GetUpCampRowOffset(i + firstRowIdx),
                                                      entity.position.z);
                        entity.position += teamOffset;
                        break;
                    }
                case ChessLogicBase.Camp.Down:
                    {
                        entity.position = new Vector3(entity.position.x,
                                                      ChessBox.instance.layout.GetDownCampRowOffset(i + firstRowIdx),
                                                      entity.position.z);
                        entity.position += teamOffset;
                        break;
                    }
            }
            return true;
        });
    }

    // 当前队伍的i行被杀光了，销毁实体
    public void DestroyRow(int rowIdx)
    {
        if (rowIdx < 0 || rowIdx >= team.Length) { return; }

        // After removing the front row, firstRowIdx goes up by one, so the old row 1, now team[0],
        // keeps its board row.
        if (rowIdx == 0) { ++firstRowIdx; }

        _TravelCamp(team, (int i, int j, List<ChessLogicBase>[] camp) =>
        {
            // 避免重复遍历
            if (i > rowIdx)
            {
                // Returning false stops each later row after one cell; the outer loop still visits
                // those rows.
                return false;
            }
            else if (i < rowIdx)
            {
                return true;
            }

            if (camp[i][j] != null)
            {
                // 删除实体
                camp[i][j].entity.DestoryChessEntity();
            }
            return true;
        });

        // Later rows move down one index and the last slot becomes null until ReInitRow fills it.
        // The array length stays rowCount.
        for (int i = rowIdx + 1;i < team.Length; ++i)
        {
            team[i - 1] = team[i];
        }
        team[team.Length - 1] = null;
    }

    // 队伍整体前进
    public void MoveAhead()
    {
        firstRowIdx--;
        _TravelCamp(team, (int i, int j, List<ChessLogicBase>[] camp) =>
        {
            switch (campEnum)
            {
                case ChessLogicBase.Camp.Up:
                    {
                        camp[i][j].entity.DoAction(new ChessMove(ChessBox.instance.layout.GetUpCampRowAheadOffset().normalized,
                                                                 ChessBox.instance.layout.GetUpCampRowAheadOffset().magnitude), ChessEntity.ChessActionEnum.move);
                        break;
                    }
                case ChessLogicBase.Camp.Down:
                    {
                        camp[i][j].entity.DoAction(new ChessMove(ChessBox.instance.layout.GetDownCampRowAheadOffset().normalized,
                                                                 ChessBox.instance.layout.GetDownCampRowAheadOffset().magnitude), ChessEntity.ChessActionEnum.move);
                        break;
                    }
            }
            
            return true;
        });
    }

    // 从第一行中随机找一个目标（在找的过程中需要确保棋子没有死亡
    public ChessLogicBase RandomChooseTargetFromFirstRow()
    {
        if (team[0] == null) { return null; }

        // 准备一个列表，存储第一行的逻辑类
        List<ChessLogicBase> aliveLogic = new List<ChessLogicBase>();

        // 遍历第一行，根据棋子的存在与否加入
        // 这一部分可以保证孤立无随成的逻辑类不会进入列表
        for (int i = 0;i < team[0].Count; ++i)
        {
            if (team[0][i] != null)
            {
                aliveLogic.Add(team[0][i]);
            }
        }

        // 如果一个都没有加入，则当前队伍已经无法战斗
        if (aliveLogic.Count <= 0) { return null; }

        // 随机选择一个目标
        int rand_idx = random.Next(aliveLogic.Count);
        return aliveLogic[rand_idx];
    }



    // 当前战队的重生机会是否用完了
    public bool CanRespown()
    {
        return respownChanceCount > 0;
    }

    // 重生第i行
    public void ReInitRow(int rowIdx)
    {
        if (rowIdx < 0 || rowIdx >= team.Length) { return; }

        int startWordIdx = wordIdx;
        wordIdx = ChessBox.instance.layout.InitSingleChessEntityRow(setting, team, wordList, 
                                                                    campEnum, createChessLogic, colCount, wordIdx, rowIdx);

        // 重建失败，该字符串里面是没有合法的字符了
        if (wordIdx == -1)
        {
            wordIdx = 0;
            // 归零后，从头开始遍历；从头开始也失败时不再重建
            if (startWordIdx != 0) { ReInitRow(rowIdx); }
            return;
        }

        // 重建次数--
        respownChanceCount--;

        // 对于该新建的一行，初始化渲染顺序
        InitSingleChessEntityRowHeightLevel(rowIdx);

        // 设置偏移位置
        for (int i = 0; i < team[rowIdx].Count; ++i)
        {
            // Places the row like AdjustTeamRowPosition, but only for this row, at board row
            // firstRowIdx + rowIdx.
            Transform entity = team[rowIdx][i].entity.transform;
            // 根据阵营的枚举调整位置
            switch (campEnum)
            {
                case ChessLogicBase.Camp.Up:
                    {
                        entity.position = new Vector3(entity.position.x,
                                                      ChessBox.instance.layout.GetUpCampRowOffset(firstRowIdx + rowIdx),
                                                      entity.position.z);
                        entity.position += teamOffset;
                        break;
                    }
                case ChessLogicBase.Camp.Down:
                    {
                        entity.position = new Vector3(entity.position.x,
                                                      ChessBox.instance.layout.GetDownCampRowOffset(firstRowIdx + rowIdx),
                                                      entity.position.z);
                        entity.position += teamOffset;
                        break;
                    }
            }
        }
    }

    // 生成[0:length - 1]的一个随机序列
    public static int[] GenRandomPermutation(int length)
    {
        int[] permutation = new int[length];
        for (int k = 0; k < length; ++k)
        {
            permutation[k] = k;
        }

        // 少于两位数不需要做打乱
        if (length < 2) { return permutation; }

        // 打乱length * 2次
        for (int k = 0; k < length * 2; ++k)
        {
            // 随机选择两个不一样的数
            int idx1 = random.Next(length);
            int idx2;
            do
            {
                idx2 = random.Next(length);
            }
            while (idx1 == idx2);

            // 交换
            int temp = permutation[idx1];
            permutation[idx1] = permutation[idx2];
            permutation[idx2] = temp;
        }
        return permutation;
    }
    // 初始化渲染顺序
    private void InitChessLogicHeightLevel()
    {
        randomGridLevelParttemPermutation = GenRandomPermutation(colCount);
        randomRowLevelParttemPermutation = GenRandomPermutation(rowCount);

        _TravelCamp(team, (int i, int j, List<ChessLogicBase>[] camp) =>
        {
            camp[i][j].entity.SetRenderOrder(camp[i][j].word.Length * this.rowCount * 8                 +      // 长字符的先渲染
                                             randomRowLevelParttemPermutation[i]    * 8                          +      // 远的再渲染
                                             randomGridLevelParttemPermutation[j]);                              // 列数高的先渲染

            return true;
        });
    }
    /// <summary>
    /// Uses team.Length × 8 for the word-length term, as Init does. The row term uses
    /// (rowIdx + firstRowIdx) mod rowCount: rowIdx 2, firstRowIdx 4, rowCount 3 gives rowPerm[0].
    /// Column i indexes the column order, so the row can't be longer than colCount.
    /// </summary>
    private void InitSingleChessEntityRowHeightLevel(int rowIdx)
    {
        int curRowIdx = Mathf.Abs(rowIdx + firstRowIdx) % rowCount;

        for (int i = 0;i < team[rowIdx].Count; ++i)
        {
            team[rowIdx][i].entity.SetRenderOrder(team[rowIdx][i].word.Length * this.team.Length * 8    +       // 长字符的先渲染
                                                  randomRowLevelParttemPermutation[curRowIdx]       * 8   +       // 远的再渲染
                                                  randomGridLevelParttemPermutation[i]);                       // 列数高的先渲染
        }
    }

    // 根据id查找队伍中的棋子
    public ChessLogicBase TryGetChessById(int id)
    {
        for (int i = 0; i < team.Length; ++i)
        {
            if (team[i] != null)
            {
                for (int j = 0;j < team[i].Count; ++j)
                {
                    ChessLogicBase logic = team[i][j];
                    if (logic != null && id == logic.id) { return logic; }
                }
            }
        }
        return null;
    }

    // 根据id删除某个队伍中的棋子
    public void TryDestoryChessById(int id)
    {
        for (int i = 0; i < team.Length; ++i)
        {
            if (team[i] != null)
            {
                for (int j = 0; j < team[i].Count; ++j)
                {
                    ChessLogicBase logic = team[i][j];
                    if (logic != null && id == logic.id) { team[i][j] = null; }
                }
            }
        }
    }

    /// <summary>
    /// False for an out-of-range index, a null row, or a row whose slots are all null.
    /// </summary>
    public bool IsRowAlive(int rowIdx)
    {
        if (rowIdx < 0 || rowIdx >= team.Length) { return false; }

        bool isAlive = false;

        // 繁琐的处理逻辑，判断是否整行销毁了
        if (team[rowIdx] != null)
        {
            for (int j = 0; j < team[rowIdx].Count; j++)
            {
                if (team[rowIdx][j] != null)
                {
                    isAlive = true;
                    break;
                }
            }
        }

        return isAlive;
    }
}
