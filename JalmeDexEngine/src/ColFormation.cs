/*
 * Manages one column of pieces that advance along a straight track x = k*y + d. AddChess places a
 * piece at the current tail y, pushes the tail back by row margin plus piece height, shifts the
 * piece sideways at random and starts a move action that flies it in from the camp's head icon.
 * The piece joins chessQueue only when that action's callback fires. ColMoveAhead pulls the tail
 * toward colTailYBound and steps every queued piece along the track, so pieces still in
 * chessComingInList do not move. Init must run first to build the track and put the tail at the
 * bound.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 列阵形数据,包括列行走的直线方程以及节点处理
/// </summary>
public class ColFormation
{
    // 这个类中控制着队伍沿某一列的移动
    // 队伍应该是一个队列
    public Queue<ChessLogicBase> chessQueue=new Queue<ChessLogicBase>();
    public List<ChessLogicBase> chessComingInList = new List<ChessLogicBase>();
    public Stack<int> chessComingInListEmptySlot=new Stack<int>();
    public MoveRutine rutine;
    /// <summary>
    /// The tail starts at colTailYBound. Adding pieces moves it away (up for Up, down for Down),
    /// and ColMoveAhead moves it back but never past the bound.
    /// </summary>
    public float colTailY,colTailYBound;
    public float max_cd, cd;

    public ChessLogicBase.Camp camp;
    int[] ZPermutation;

    private void AppendChessHeightToColTailY(ColRushAttackChessLogic chess)
    {
        switch (camp)
        {
            case ChessLogicBase.Camp.Up:
                colTailY += ChessBox.instance.chessRowMargin + chess.GetHeight();
                break;
            case ChessLogicBase.Camp.Down:
                colTailY -= ChessBox.instance.chessRowMargin+chess.GetHeight();
                break;
            default:
                break;
        }
    }
    // 这里的专属队列应该直接实例化ChessLogic而不是Entity
    // 这样部分数据操作就不需要脱离账面进行了.
    public void AddChess(ChessLogicBase chessLogic)
    {
        // Direct cast, so any other logic type throws InvalidCastException.
        var chess = (ColRushAttackChessLogic)chessLogic;
        // 将chess进行对齐
        chess.entity.transform.position = rutine.GetPositionAt(colTailY);
        AppendChessHeightToColTailY(chess);
        // 通过扰动器对加入时的chess施加扰动
        ApplyRandomOffsetToChess(chess);
        chess.entity.SetRenderOrder(ChessBox.instance.GenDefaultSortOrder());
        ChessBox.instance.HeadIconAttack(camp);
        // Runs last so the fly-in target read from the transform includes the random offset.
        DoChessComeIn(chess);
    }

    public int AddToComingInList(ChessLogicBase chess)
    {
        // Freed indices are reused LIFO. The list never shrinks, so an index captured by a
        // callback stays valid.
        if (chessComingInListEmptySlot.Count > 0)
        {
            var idx = chessComingInListEmptySlot.Pop();
            chessComingInList[idx] = chess;
            return idx;
        }
        chessComingInList.Add(chess);
        return chessComingInList.Count - 1;
    }

    public void RemoveFromComingInList(int idx)
    {
        chessComingInList[idx] = null;
        chessComingInListEmptySlot.Push(idx);
    }

    private void DoChessComeIn(ChessLogicBase chess)
    {
        // 从头像位置飞入到队列中的位置
        var startPosition = ChessBox.instance.GetHeadIconMousePosition(camp);
        var endPosition = chess.entity.transform.position;
        var moveTime = 0.2f;
        var baseLocalScale = chess.entity.transform.localScale.x;
        var comingInListIdx=AddToComingInList(chess);
        ChessComeIn.MoveInFinishCallback cb = () =>
        {
            chessQueue.Enqueue(chess);
            RemoveFromComingInList(comingInListIdx); 
        };
        // Uses the entity's move slot, so if a move is already running this one is parked in the
        // delay list until that move finishes.
        chess.entity.DoAction(new ChessComeIn(startPosition, endPosition,moveTime,baseLocalScale,chess.entity.transform,cb), ChessEntity.ChessActionEnum.move);
        
    }

    // 应用随机扰动
    private void ApplyRandomOffsetToChess(ChessLogicBase chess)
    {
        var minR = ChessBox.instance.colRushAttackModeWordRandomMinOffset;
        var maxR = ChessBox.instance.colRushAttackModeWordRandomMaxOffset;
        // With minR 0, maxR 1 and 10 parts, step is -0.1. For part 3 and a random draw of 0.5,
        // offset = 0.5*(-0.1) + (-0.1)*3 + 1 = 0.65, which is then scaled by the sprite width and
        // applied along the negative right direction.
        var step = (minR - maxR) / randomParts.partsCount;
        var offset = (float)random.NextDouble() * step + step * randomParts.GetRandomParts() + maxR;
        offset *= chess.entity.GetWidth();
        chess.entity.transform.position += -offset * rutine.GetRightDirection();
    }

    /// <summary>
    /// 控制列向前移动
    /// </summary>
    /// <param name="distance"></param>
    public void ColMoveAhead(float distance)
    {
        switch (camp)
        {
            case ChessLogicBase.Camp.Up:
                colTailY -= distance;
                colTailY = colTailY<colTailYBound?colTailYBound:colTailY;
                break;
            case ChessLogicBase.Camp.Down:
                colTailY += distance;
                colTailY = colTailY> colTailYBound ? colTailYBound : colTailY;
                break;
            default:
                break;
        }
        // Up pieces get the negated step, so their y drops by distance; Down pieces get the
        // positive step. Every queued piece moves by the same vector, whether or not the tail was
        // clamped.
        foreach (var chess in chessQueue)
        {
            //计算轨道方向
            // 因为两者是斜率倒数关系并且y轴距离一定，因此轨道一定可以分解成
            // x轴轨道和y轴轨道相加的形式
            Vector3 rushDir = Vector3.up;
            switch (camp)
            {
                case ChessLogicBase.Camp.Up:
                    rushDir = rutine.GetStep(distance,false);
                    break;
                case ChessLogicBase.Camp.Down:
                    rushDir = rutine.GetStep(distance,true);
                    break;
                default:
                    break;
            }
            chess.entity.transform.position += rushDir;
        }
    }

    /// <summary>
    /// Shared by every ColFormation.
    /// </summary>
    static System.Random random = new System.Random();
    GenRandomParts randomParts = new GenRandomParts(10);

    public void Init(float rutineMoveSlop, float rutineMoveStartOffset, float colTailYBound
        ,ChessLogicBase.Camp camp, float initCd, float max_cd)
    {
        this.camp = camp;
        rutine = new MoveRutine(rutineMoveSlop,rutineMoveStartOffset);
        this.colTailYBound = colTailYBound;
        ZPermutation = TeamRowFormation.GenRandomPermutation(10);
        this.max_cd = max_cd;
        this.cd = initCd;

        // 队尾初始为最大距离
        this.colTailY = colTailYBound;
    }
}

/// <summary>
/// 移动轨道
/// </summary>
public class MoveRutine
{
    // 为了简易起见,移动的轨迹被抽象为直线 
    public float k,d;
    public Vector3 GetPositionAt(float y)
    {
        // E.g. k 0.5, d 1 and y 4 give (3,4,0).
        return new Vector3(y * k + d, y,0);
    }

    public Vector3 GetStep(float distance,bool isForward)
    {
        // Displacement along the track for a y change of distance; isForward false negates it.
        Vector3 step = new Vector3(distance* k, distance,0);
        if (isForward)
        {
            return step;
        }
        else
        {
            return -step;
        }
    }

    public Vector3 GetForwardDirection()
    {
        return new Vector3(k, 1, 0).normalized;
    }

    public Vector3 GetRightDirection()
    {
        // Perpendicular to (k,1) because their dot product is k - k = 0; for k 0 it is (1,0,0).
        return new Vector3(1, -k, 0).normalized;
    }

    public MoveRutine(float k, float d)
    {
        this.k = k;
        this.d = d;
    }
}
