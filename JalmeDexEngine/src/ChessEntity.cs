/*
 * Keeps a chess piece's action state and sprite appearance on one GameObject. DoAction drops an
 * action that conflicts with a running one and fills one slot per ChessActionEnum; a move whose
 * slot is busy is parked in a delay list instead. Update promotes parked actions into free,
 * non-conflicting slots and advances all slots, clearing finished ones, but while a dead action is
 * set it runs only that one. InitChess picks one of eight child sprite sets by camp and word
 * length and stores it in idx, which the size, alpha, render-order and fill methods read.
 * DestoryChessEntity clears actions, restores every child set's defaults and hands the GameObject
 * to ChessBox.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;

/// <summary>
/// 棋子实体类, 负责棋子本身的管理, 不应包含棋子的行为
/// 主要是管理棋子在世界中存在的方式
/// </summary>
public class ChessEntity : MonoBehaviour
{
    public enum ChessActionEnum
    {
        /// <summary>
        /// _Max is the count sentinel (7) that sizes the slot array and the 7x7 conflict table;
        /// DoAction and IsDoingAction treat it as no action.
        /// </summary>
        idle,attack, hurt, repulse, dead, move, rush, _Max
    }
    /// <summary>
    /// Indexed by ChessActionEnum. Only move (index 5) is true, so a move that arrives while
    /// another move runs is parked in delayActionList, while any other action whose slot is busy is
    /// discarded.
    /// </summary>
    private readonly bool[] canActionDelay = new bool[] { false, false, false, false, false, true, false,false };
    // 为了简化,直接开一个二维数组表示所有动作之间的冲突情况
    bool[] actionConflictTable = new bool[(int)ChessActionEnum._Max * (int)ChessActionEnum._Max];
    // 当前正在执行的动作,为了方便,开一个定长数组
    private ChessActionBase[] actionSlots = new ChessActionBase[(int)ChessActionEnum._Max];
    /// <summary>
    /// Parked actions waiting for their slot. A promoted entry is set to null rather than removed,
    /// and DoAction refills the first null before appending, so the list only grows until
    /// DestoryChessEntity replaces it.
    /// </summary>
    private List<ChessActionBase> delayActionList=new List<ChessActionBase>();
    /// <summary>
    /// Set by InitChess; its length chose the sprite set.
    /// </summary>
    public string word;
    public ChessLogicBase.Camp camp;
    // 除了4个西类文字情况，其余时候用[subCubeName[idx],subCubeName[idx]+emptySubfix,subCubeName[idx]+brokenSubfix,subCubeName[idx]+brokenSubfix+emptySubfix]对
    readonly private string[] subCubeName = { "enemy1", "enemy2", "enemy3", "enemy4"
        ,"ownSide1","ownSide2","ownSide3","ownSide4"
    };

    /// <summary>
    /// These suffixes form the four child names of each base name, e.g. enemy2, enemy2_empty,
    /// enemy2_broken and enemy2_broken_empty; every reset and setter finds children with
    /// transform.Find using these names.
    /// </summary>
    readonly private string emptySubfix = "_empty";
    readonly private string brokenSubfix = "_broken";
    /// <summary>
    /// Per-set range for the _Full material parameter, indexed like subCubeName by idx; a missing
    /// entry falls back to 0 for the minimum and 1 for the maximum.
    /// </summary>
    public List<float> spriteMaterialMinFullParameter, spriteMaterialMaxFullParameter;
    // chess的宽高并不是绝对的宽高，需要和当前语种的显示相配合
    public static float singleCharacterHeight=13, singleCharacterWidth = 9;
    /// <summary>
    /// Written to each material's _K alongside _Full.
    /// </summary>
    private float spriteMaterialParameterK;
    /// <summary>
    /// 表示chess的形象层数
    /// </summary>
    int idx;

    /// <summary>
    /// 向冲突表中添加规则,如果包含_Max则忽略这条规则
    /// </summary>
    /// <param name="actionEnum1"></param>
    /// <param name="actionEnum2"></param>
    public void AddConflictRule(ChessActionEnum actionEnum1,ChessActionEnum actionEnum2)
    {
        // 有一个是max则不生效
        if (actionEnum1 == ChessActionEnum._Max) return;
        if (actionEnum2 == ChessActionEnum._Max) return;
        // 直接取值,不考虑index越界
        actionConflictTable[(int)actionEnum1 * (int)ChessActionEnum._Max + (int)actionEnum2] = true;
        // Both orders are written so the table stays symmetric, e.g. attack(1) and hurt(2) set
        // entries 1*7+2=9 and 2*7+1=15.
        actionConflictTable[(int)actionEnum2 * (int)ChessActionEnum._Max + (int)actionEnum1] = true;
    }

    /// <summary>
    /// 判断两个动作之间是否冲突
    /// </summary>
    /// <param name="actionEnum1"></param>
    /// <param name="actionEnum2"></param>
    /// <returns></returns>
    public bool IsConflicted(ChessActionEnum actionEnum1, ChessActionEnum actionEnum2)
    {
        // The flat index is row*7+column; both orders are checked, so a one-sided entry still
        // counts as a conflict.
        return actionConflictTable[(int)actionEnum1 * (int)ChessActionEnum._Max + (int)actionEnum2] 
            || actionConflictTable[(int)actionEnum2 * (int)ChessActionEnum._Max + (int)actionEnum1];
    }

    /// <summary>
    /// True if any occupied slot conflicts with actionEnum. No rule pairs an action with itself, so
    /// a second action of the same kind is not a conflict here; DoAction handles that case through
    /// the busy-slot check.
    /// </summary>
    public bool CheckConflited(ChessActionEnum actionEnum)
    {
        for (int i = 0; i < actionSlots.Length; i++)
        {
            if (actionSlots[i] != null && IsConflicted((ChessActionEnum)i, actionEnum))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsDoingAction(ChessActionEnum actionEnum)
    {
        if (actionEnum == ChessActionEnum._Max) return false;
        // A slot stays non-null from the moment DoAction or Update places the action until Update
        // sees IsEnd().
        return actionSlots[(int)actionEnum] != null;
    }

    public void DoAction(ChessActionBase action, ChessActionEnum actionEnum)
    {
        // Written before any early return, so a parked action can later tell Update which slot it
        // belongs to.
        action.actionEnum = actionEnum;
        if (actionEnum == ChessActionEnum._Max) return;
        // The conflict test runs before the busy-slot test, so a move blocked by an active rush is
        // discarded, not parked.
        if (CheckConflited(actionEnum))
        {
            return;
        }
        if (actionSlots[(int)actionEnum] != null)
        {
            // 有一个槽位正在使用,则放入另一个优先队列,等下次有空的时候看能不能拿出来
            if (canActionDelay[(int)actionEnum])
            {
                // 将其放置到预缓存列表，计算当前位置是否为空
                bool placedInEmptySlot = false;
                // Reuses the first null left by a promotion before growing the list.
                for (int i = 0; i < delayActionList.Count; i++)
                {
                    if (delayActionList[i]==null)
                    {
                        delayActionList[i] = action;
                        placedInEmptySlot = true;
                        break;
                    }
                }
                if (!placedInEmptySlot)
                {
                    delayActionList.Add(action);
                }
            }
            // A busy action that cannot be delayed ends here and is discarded.
            return;
        }

        actionSlots[(int)actionEnum] = action;
    }



    private void Update()
    {
        // The dead branch skips delay promotion and every other slot, so a dead piece freezes all
        // its other actions; the dead slot itself is not cleared in this branch.
        if (actionSlots[(int)ChessActionEnum.dead] != null)
        {
            actionSlots[(int)ChessActionEnum.dead].Update(transform, Time.deltaTime);
        }
        else
        {
            // 对延时动作列表中每一个执行检查,如果冲突则继续等待
            for (int i = 0; i < delayActionList.Count; i++)
            {
                // Promotion needs an empty target slot and no conflict with anything running.
                // Doing it before the update loop lets a promoted action advance in this same
                // frame.
                if (delayActionList[i]!=null && delayActionList[i].actionEnum != ChessActionEnum._Max 
                    && actionSlots[(int)delayActionList[i].actionEnum] == null
                    && CheckConflited(delayActionList[i].actionEnum) == false
                    )
                {
                    actionSlots[(int)delayActionList[i].actionEnum] = delayActionList[i];
                    // Nulled out rather than removed, so loop indices stay stable.
                    delayActionList[i] = null;
                }
            }
            for (int i = 0; i < (int)ChessActionEnum._Max; i++)
            {
                if (actionSlots[i] != null)
                {
                    actionSlots[i].Update(transform, Time.deltaTime);
                    // Checked right after Update, so a finished action frees its slot and anything
                    // waiting on it can be promoted next frame.
                    if (actionSlots[i].IsEnd())
                    {
                        // 当前动作完成了,清空槽位
                        actionSlots[i] = null;
                    }
                }
            }
        }


    }

    /// <summary>
    /// Clears the table and registers the only built-in rules, attack with hurt and move with rush;
    /// more rules can be added through AddConflictRule.
    /// </summary>
    private void Awake()
    {
        // 初始化冲突索引表
        for (int i = 0; i < actionConflictTable.Length; i++)
        {
            actionConflictTable[i] = false;
        }
        AddConflictRule(ChessActionEnum.attack, ChessActionEnum.hurt);
        AddConflictRule(ChessActionEnum.move, ChessActionEnum.rush);
    }


    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// World-unit width of the active sprite's renderer bounds, so it includes the scale from
    /// InitChessBaseCube; idx must already be set by InitChess.
    /// </summary>
    public float GetWidth()
    {
        return transform.Find(subCubeName[idx]).GetComponent<SpriteRenderer>().bounds.size.x;
    }

    public float GetHeight()
    {
        return transform.Find(subCubeName[idx]).GetComponent<SpriteRenderer>().bounds.size.y;
    }

    /// <summary>
    /// All state is restored before the GameObject goes to ChessBox, so whatever takes it next
    /// starts with no actions, scale 1, full alpha, full fill and default sorting.
    /// </summary>
    public void DestoryChessEntity()
    {
        actionSlots = new ChessActionBase[(int)ChessActionEnum._Max];
        delayActionList = new List<ChessActionBase>();
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        ResetBaseCubes();
        ResetAlpha();
        ResetFullPercen();
        ResetRenderOrder();
        ChessBox.instance.DestoryChess(gameObject);
    }

    /// <summary>
    /// Walks all eight base names, not only idx, so a set used under an earlier camp or word length
    /// is reset too.
    /// </summary>
    public void ResetRenderOrder()
    {
        foreach (var item in subCubeName)
        {
            var subcube = transform.Find(item).GetComponent<SpriteRenderer>();
            subcube.sortingOrder = 0;
            subcube.sortingLayerID = SortingLayer.NameToID("Default");
            var emptyCube = transform.Find(item + emptySubfix).GetComponent<SpriteRenderer>();
            emptyCube.sortingOrder = 0;
            emptyCube.sortingLayerID = SortingLayer.NameToID("Default");
            var brokenCube = transform.Find(item + brokenSubfix).GetComponent<SpriteRenderer>();
            brokenCube.sortingOrder = 0;
            brokenCube.sortingLayerID = SortingLayer.NameToID("Default");
            var brokenEmptyCube = transform.Find(item + brokenSubfix + emptySubfix).GetComponent<SpriteRenderer>();
            brokenEmptyCube.sortingOrder = 0;
            brokenEmptyCube.sortingLayerID = SortingLayer.NameToID("Default");


        }
        var text = transform.Find("Text (TMP)").gameObject.GetComponent<TMPro.TextMeshPro>();
        text.sortingOrder = 0;
        text.sortingLayerID = SortingLayer.NameToID("Default");
    }
    /// <summary>
    /// Only the active set changes. Empty layers sit one below and the text one above, e.g. order
    /// 10 gives empties 9, base and broken 10, and text 11.
    /// </summary>
    public void SetRenderOrder(int order, string layerName = "Default")
    {
        var subcube = transform.Find(subCubeName[idx]).GetComponent<SpriteRenderer>();
        subcube.sortingOrder = order;
        subcube.sortingLayerID = SortingLayer.NameToID(layerName);
        var emptyCube = transform.Find(subCubeName[idx]+emptySubfix).GetComponent<SpriteRenderer>();
        emptyCube.sortingOrder = order-1;
        emptyCube.sortingLayerID = SortingLayer.NameToID(layerName);
        var brokenCube = transform.Find(subCubeName[idx] + brokenSubfix).GetComponent<SpriteRenderer>();
        brokenCube.sortingOrder = order;
        brokenCube.sortingLayerID = SortingLayer.NameToID(layerName);
        var brokenEmptyCube = transform.Find(subCubeName[idx] + brokenSubfix+emptySubfix).GetComponent<SpriteRenderer>();
        brokenEmptyCube.sortingOrder = order-1;
        brokenEmptyCube.sortingLayerID = SortingLayer.NameToID(layerName);
        var text = transform.Find("Text (TMP)").gameObject.GetComponent<TMPro.TextMeshPro>();
        text.sortingOrder = order+1;
        text.sortingLayerID = SortingLayer.NameToID(layerName);
    }

    /// <summary>
    /// Restores alpha 1 on the text and on all 32 child sprites, whatever idx is.
    /// </summary>
    private void ResetAlpha()
    {
        var text = transform.Find("Text (TMP)").gameObject.GetComponent<TMPro.TextMeshPro>();
        var color = text.color;
        color.a = 1;
        text.color = color;

        foreach (var item in subCubeName)
        {
            var subcube = transform.Find(item).GetComponent<SpriteRenderer>();
            var subcubeColor = subcube.color;
            subcubeColor.a = 1;
            subcube.color = subcubeColor;
            var emptyCube = transform.Find(item + emptySubfix).GetComponent<SpriteRenderer>();
            var emptyCubeColor = emptyCube.color;
            emptyCubeColor.a = 1;
            emptyCube.color = emptyCubeColor;
            var brokenCube = transform.Find(item + brokenSubfix).GetComponent<SpriteRenderer>();
            var brokenCubeColor = brokenCube.color;
            brokenCubeColor.a = 1;
            brokenCube.color = brokenCubeColor;
            var brokenEmptyCube = transform.Find(item + brokenSubfix + emptySubfix).GetComponent<SpriteRenderer>();
            var brokenEmptyCubeColor = brokenEmptyCube.color;
            brokenEmptyCubeColor.a = 1;
            brokenEmptyCube.color = brokenEmptyCubeColor;


        }
    }
    /// <summary>
    /// Applies the same alpha to the active set's four sprites and the text, keeping their RGB.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        var subcube = transform.Find(subCubeName[idx]).GetComponent<SpriteRenderer>();
        var subcubeColor = subcube.color;
        subcubeColor.a = alpha;
        subcube.color = subcubeColor;
        var emptyCube = transform.Find(subCubeName[idx] + emptySubfix).GetComponent<SpriteRenderer>();
        var emptyCubeColor = emptyCube.color;
        emptyCubeColor.a = alpha;
        emptyCube.color = emptyCubeColor;
        var brokenCube = transform.Find(subCubeName[idx] + brokenSubfix).GetComponent<SpriteRenderer>();
        var brokenCubeColor = brokenCube.color;
        brokenCubeColor.a = alpha;
        brokenCube.color = brokenCubeColor;
        var brokenEmptyCube = transform.Find(subCubeName[idx] + brokenSubfix + emptySubfix).GetComponent<SpriteRenderer>();
        var brokenEmptyCubeColor = brokenEmptyCube.color;
        brokenEmptyCubeColor.a = alpha;
        brokenEmptyCube.color = brokenEmptyCubeColor;
        
        var text = transform.Find("Text (TMP)").gameObject.GetComponent<TMPro.TextMeshPro>();
        var color = text.color;
        color.a = alpha;
        text.color = color;
    }

    /// <summary>
    /// Wraps the text in ChessBox's rich-text color tag and picks the font size by character count,
    /// e.g. 3 characters use chessFrontSizes[2]; a longer word keeps the current size. The sprite
    /// set is then chosen from camp and length.
    /// </summary>
    public void InitChess(ChessLogicBase.Camp camp, string text,float scale)
    {
        this.camp = camp;
        this.word = text;
        var textMesh = transform.Find("Text (TMP)").gameObject.GetComponent<TMPro.TextMeshPro>();
        if (textMesh != null)
        {
            // 这样的话颜色标签得标准化才行.
            textMesh.text = "<color="+ ChessBox.instance.chessRichTextColorTag + ">" + text + "</color>";
            if (text.Length<=ChessBox.instance.chessFrontSizes.Length)
            {
                textMesh.fontSize = ChessBox.instance.chessFrontSizes[text.Length-1];
            }
        }

        InitChessBaseCube(camp, text.Length,scale);
    }

    /// <summary>
    /// Returns a child to the world origin with local scale 10 and hides it; InitChessBaseCube
    /// scales and shifts relative to these values.
    /// </summary>
    private void ResetBaseCubeTransform(Transform baseCube)
    {
        baseCube.position = Vector3.zero;
        baseCube.localScale = 10 * Vector3.one;
        baseCube.rotation = Quaternion.identity;
        baseCube.gameObject.SetActive(false);
    }

    private void ResetBaseCubes()
    {
        foreach (var item in subCubeName)
        {
            var subcube = transform.Find(item);
            ResetBaseCubeTransform(subcube);
            var emptyCube = transform.Find(item + emptySubfix);
            ResetBaseCubeTransform(emptyCube);
            var brokenCube = transform.Find(item + brokenSubfix);
            ResetBaseCubeTransform(brokenCube);
            var brokenEmptyCube = transform.Find(item + brokenSubfix + emptySubfix);
            ResetBaseCubeTransform(brokenEmptyCube);
        }
    }

    /// <summary>
    /// Maps percent into the active set's range as clamp01(percent)*(max-min)+min, e.g. min 0.2,
    /// max 0.8 and percent 0.5 give 0.5, and percent 1.4 clamps to 0.8. Only the base and broken
    /// sprites receive the parameters. It also shows base and empty and hides both broken variants.
    /// </summary>
    public void SetFullPercent(float percent)
    {
        var BaseCubeSprite = (transform.Find(subCubeName[idx]).GetComponent<SpriteRenderer>());
        var BrokenCubeSprite = (transform.Find(subCubeName[idx] + brokenSubfix).GetComponent<SpriteRenderer>());
        // 因为水平方向的像素范围和垂直方向的像素范围不一样，所以需要对垂直方向的百分比进行条件转换 32 64 80 96  38.5 77 115.5 154  44
        //长度1-2 1.2 1.86 2.178    0.82 1.639 2.4588 3.278  0.43
        var minParameter = spriteMaterialMinFullParameter.Count>idx?spriteMaterialMinFullParameter[idx]:0f;
        var maxParameter = spriteMaterialMaxFullParameter.Count>idx? spriteMaterialMaxFullParameter[idx]:1f;
        var finalFullParameter = Mathf.Clamp01(percent) * (maxParameter - minParameter) + minParameter;
        BaseCubeSprite.material.SetFloat("_Full", finalFullParameter);
        BaseCubeSprite.material.SetFloat("_K", spriteMaterialParameterK);
        BrokenCubeSprite.material.SetFloat("_Full", finalFullParameter);
        BrokenCubeSprite.material.SetFloat("_K", spriteMaterialParameterK);
        transform.Find(subCubeName[idx]).gameObject.SetActive(true);
        transform.Find(subCubeName[idx]+emptySubfix).gameObject.SetActive(true);
        transform.Find(subCubeName[idx]+brokenSubfix).gameObject.SetActive(false);
        transform.Find(subCubeName[idx]+brokenSubfix+emptySubfix).gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets each set's base and broken materials to that set's maximum, which is a full fill.
    /// </summary>
    private void ResetFullPercen()
    {
        for (int i = 0; i < subCubeName.Length; i++)
        {
            var BaseCubeSprite = transform.Find(subCubeName[i]).GetComponent<SpriteRenderer>();
            var maxParameter = spriteMaterialMaxFullParameter.Count > i ? spriteMaterialMaxFullParameter[i] : 1f;
            BaseCubeSprite.material.SetFloat("_Full", maxParameter);
            BaseCubeSprite.material.SetFloat("_K", spriteMaterialParameterK);

            var BrokenCubeSprite = transform.Find(subCubeName[i] + brokenSubfix).GetComponent<SpriteRenderer>();
            BrokenCubeSprite.material.SetFloat("_Full", maxParameter);
            BrokenCubeSprite.material.SetFloat("_K", spriteMaterialParameterK);

        }
    }

    private void InitChessBaseCube(ChessLogicBase.Camp camp, int wordLength,float scale)
    {
        // Lengths above 4 return without changing anything and keep the previous idx.
        if (wordLength < 0 || wordLength > 4) return;
        // idx is length-1, and Down adds 4: a 3-character Down word gives 2+4=6, ownSide3. Up
        // stays on enemy1 to enemy4, and any other camp keeps moveDir zero with the enemy sets.
        idx = wordLength-1; // 对应的立方体高度
        Vector3 moveDir = Vector3.zero; // 应该向第一个什么方向移动,这样才能规定出中心点
        switch (camp)
        {
            case ChessLogicBase.Camp.Up:
                moveDir = new Vector3(0, 1f, 0);
                break;
            case ChessLogicBase.Camp.Down:
                moveDir = new Vector3(0, -1f, 0);
                idx += 4;
                break;
            default:
                break;
        }
        // Only the chosen set's base and empty sprites are shown; the broken ones are hidden on
        // every set.
        for (int i = 0; i < subCubeName.Length; i++)
        {
            // 目前所用的模型都不存在绝对中心的一说
            transform.Find(subCubeName[i]).gameObject.SetActive(i == idx);
            transform.Find(subCubeName[i]+emptySubfix).gameObject.SetActive(i == idx);
            transform.Find(subCubeName[i] + brokenSubfix).gameObject.SetActive(false);
            transform.Find(subCubeName[i]+brokenSubfix+emptySubfix).gameObject.SetActive(false);

        }
        var cube= transform.Find(subCubeName[idx]);
        var emptyCube= transform.Find(subCubeName[idx] + emptySubfix);
        var brokenCube= transform.Find(subCubeName[idx] + brokenSubfix);
        var brokenEmptyCube= transform.Find(subCubeName[idx] + brokenSubfix + emptySubfix);
        // Scale and offset build on the current values, so they assume the reset state of scale 10
        // at the origin; calling again without ResetBaseCubes compounds them. For example, scale 2
        // on Up gives local scale 20 and a shift of (0,2,0).
        cube.localScale = cube.localScale * scale;
        cube.position = cube.position + moveDir * scale;
        emptyCube.localScale *= scale;
        emptyCube.position += moveDir * scale;
        brokenCube.localScale *= scale;
        brokenCube.position += moveDir * scale;
        brokenEmptyCube.localScale *= scale;
        brokenEmptyCube.position += moveDir * scale;

        // Starts the set full, which also leaves base and empty visible and broken hidden.
        SetFullPercent(1);

    }

    public Bounds GetCurBounds()
    {
        return transform.Find(subCubeName[idx]).GetComponent<SpriteRenderer>().bounds;
    }

    public Bounds GetCurWordBounds()
    {
        return transform.Find("Text (TMP)").GetComponent<TMPro.TextMeshPro>().bounds;
    }
}
