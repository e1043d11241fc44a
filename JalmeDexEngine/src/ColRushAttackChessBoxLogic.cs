/*
 * Runs a column-rush battle in which two opposing camps each spawn word pieces into several
 * columns and push them toward each other. TeamColsFormation owns one camp's columns and
 * per-column word cooldowns, and each frame it picks which word to spawn in each column.
 * ColRushAttackChessBoxLogic holds the down and up formations, and in Update it runs the same
 * spawn, advance, clash and reach-player sequence for each. Column heads with matching column
 * indices fight each other, heads that reach the player icon or leave the screen damage the
 * player, and the two skill attacks damage a whole camp at once. Dead pieces play a death action
 * and destroy their entity when it finishes, and a shared cooldown limits how often deaths shake
 * the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeamColsFormation
{
    /// <summary>
    /// Factory the formation calls to build a piece for a given word and column;
    /// ColRushAttackChessBoxLogic passes its four-argument CreateChessLogic.
    /// </summary>
    public delegate ChessLogicBase CreateChessLogic(CampSetting setting, string word, ChessLogicBase.Camp camp, int colNum);

    /// <summary>
    /// Must run before AddChessToQueue. The column count is the number of colRushAttackModeWord
    /// entries. The three init steps run in this order because cooldown setup reads the parsed word
    /// lists and column setup reads colCount.
    /// </summary>
    public void Init(ChessLogicBase.Camp camp, CampSetting setting, CreateChessLogic createChessLogic)
    {
        // With no word config the method returns before any column or cooldown state is built,
        // leaving colList empty.
        if (null == setting.colRushAttackModeWord)
        {
            Debug.Log("setting.colRushAttackModeWord un init");
            return;
        }
        colCount = setting.colRushAttackModeWord.Count;
        this.createChessLogic = createChessLogic;
        this.setting = setting;
        this.camp = camp;
        InitColWordList();
        InitColWordCd();
        InitColList();
    }

    void InitColWordList()
    {
        // SimpleParser splits each column's word string using the board's tempRules; the resulting
        // list holds that column's spawnable words.
        SimpleParser simpleParser = new SimpleParser();
        colWordList = new List<string>[colCount];
        for (int i = 0; i < colWordList.Length; i++)
        {
            colWordList[i] = simpleParser.parserWords(setting.colRushAttackModeWord[i].word, ChessBox.instance.tempRules);
        }
    }

    void InitColWordCd()
    {
        wordIndice = new int[colCount];

        // One cooldown table per column, keyed by word; a value at or below zero means the word
        // may spawn.
        colWordCd = new Dictionary<string, float>[colCount];
        colWordCd_iterKeys = new List<string>[colCount];
        for (int i = 0; i < colWordCd.Length; i++)
        {
            colWordCd[i] = new Dictionary<string, float>();
            if (null != colWordList[i])
            {
                // Every parsed word starts at cooldown 0, so it is eligible on the first spawn
                // check; repeated words share one key.
                for (int j = 0; j < colWordList[i].Count; j++)
                {
                    if (!colWordCd[i].ContainsKey(colWordList[i][j]))
                    {
                        colWordCd[i][colWordList[i][j]] = 0.0f;
                    }
                }
            }
            //external euqaled words need to init start cd.
            if (null != setting.colRushAttackModeWord[i].wordRules)
            {
                for (int j = 0; j < setting.colRushAttackModeWord[i].wordRules.Count; j++)
                {
                    ColRushAttackModeWordRuleConfig ruleConfig = setting.colRushAttackModeWord[i].wordRules[j];
                    if (!colWordCd[i].ContainsKey(ruleConfig.word))
                    {
                        colWordCd[i][ruleConfig.word] = 0.0f;
                    }
                }
            }
        }

        // The keys are copied into separate lists so AddChessToQueue can write cooldown values
        // while looping over a list rather than over the dictionary's own key collection.
        for (int i = 0; i < colWordCd_iterKeys.Length; i++)
        {
            colWordCd_iterKeys[i] = new List<string>();
            if (null != colWordCd[i])
            {
                foreach (string word in colWordCd[i].Keys)
                {
                    colWordCd_iterKeys[i].Add(word);
                }
            }
        }
    }

    void InitColList()
    {
        float upCampLeft, upCampRight, downCampLeft, downCampRight;
        float upSpawnLeft, upSpawnRight, downSpawnLeft, downSpawnRight;
        // Fills the eight spawn coordinates from the board; the column setup below uses the camp
        // values and the spawn side chosen per camp.
        ChessBox.instance.GetChessColSpawnPointInfo(out upCampLeft, out upCampRight,
            out downCampLeft, out downCampRight, out upSpawnLeft, out upSpawnRight,
            out downSpawnLeft, out downSpawnRight);

        for (int i = 0; i < colCount; i++)
        {
            colList.Add(new ColFormation());
        }

        float campLeft = 0f;
        float campRight = 0f;

        for (int i = 0; i < colCount; i++)
        {
            // Spacing step between column pairs: twice the distance between downCampRight and
            // upCampRight.
            float barrierDis = 2f * Mathf.Abs(downCampRight - upCampRight);
            // An Up formation takes the down spawn values and a Down formation the up spawn
            // values; campLeft and campRight stay 0 for any other camp value.
            switch (camp)
            {
                case ChessLogicBase.Camp.Up:
                    campLeft = downSpawnLeft;
                    campRight = downSpawnRight;
                    break;
                case ChessLogicBase.Camp.Down:
                    campLeft = upSpawnLeft;
                    campRight = upSpawnRight;
                    break;
            }
            // Offsets are centred on colCount / 2 with integer division. For colCount 4, i = 0..3
            // gives offsets -1, 0, 1, 2. Even offsets (0, 2) take the first branch with multiplier
            // offset / 2 = 0, 1. Odd offsets (-1, 1) take the second with (offset - 1) / 2 = -1,
            // 0, so the columns form pairs and each pair is shifted by one barrierDis.
            int colOffset = i + 1 - (colCount / 2);
            if (colOffset % 2 == 0)
            {
                // Even-offset columns use the up camp coordinates and pass 0 as the fifth
                // argument. Odd-offset columns below use the down coordinates and pass half of
                // colRushAttackModeColCd, so the two parities start from different values.
                colList[i].Init(upCampLeft, upCampRight + (colOffset / 2) * barrierDis, campLeft - (colOffset / 2) * barrierDis * upCampLeft, camp, 0.0f, ChessBox.instance.colRushAttackModeColCd);
            }
            else
            {
                colList[i].Init(downCampLeft, downCampRight + (colOffset - 1) / 2 * barrierDis, campRight - (colOffset - 1) / 2 * barrierDis * downCampLeft, camp, ChessBox.instance.colRushAttackModeColCd * 0.5f, ChessBox.instance.colRushAttackModeColCd);
            }
        }
    }

    /// <summary>
    /// A per-column rule matching the word supplies its own cd. Otherwise the cooldown scales with
    /// word length: colRushAttackModeWordCd 0.5 and the word "abc" give 1.5. Out-of-range columns
    /// return 0.
    /// </summary>
    float GetWordCd(int colNum, string word)
    {
        if (colNum < 0 || colNum >= colCount)
        {
            return 0f;
        }
        for (int i = 0; null != setting.colRushAttackModeWord[colNum].wordRules && i < setting.colRushAttackModeWord[colNum].wordRules.Count; i++)
        {
            ColRushAttackModeWordRuleConfig ruleConfig = setting.colRushAttackModeWord[colNum].wordRules[i];
            if (ruleConfig.word == word)
            {
                return ruleConfig.cd;
            }
        }
        return ChessBox.instance.colRushAttackModeWordCd * word.Length;
    }

    /// <summary>
    /// Adds the cooldown to the word's current value, which is usually negative, instead of
    /// overwriting it: a value of -0.2 with cd 1.5 becomes 1.3. A cd of 0 or less leaves the word
    /// eligible again at once.
    /// </summary>
    void ResetWordCd(int colNum, string word)
    {
        float cd = GetWordCd(colNum, word);
        if (cd > 0)
        {
            colWordCd[colNum][word] += cd;
        }
    }

    /// <summary>
    /// Called once per frame by UpdateTeam. Ticks every column and word cooldown down by deltaTime.
    /// It then spawns at most one piece per column, and only where the column's cooldown is over
    /// and its tail is within twice cameraViewRangeY of the main camera's y.
    /// </summary>
    public void AddChessToQueue(float deltaTime)
    {
        for (int i = 0; i < colList.Count; i++)
        {
            colList[i].cd -= deltaTime;
        }

        // Word cooldowns keep falling below zero while a column is blocked, so the longer a word
        // has been ready, the more negative its value becomes.
        for (int i = 0; i < colWordCd.Length; i++)
        {
            foreach (string word in colWordCd_iterKeys[i])
            {
                colWordCd[i][word] -= deltaTime;
            }

            // Skipped columns still had their word cooldowns ticked above.
            if (colList[i].cd > 0 || Mathf.Abs(colList[i].colTailY - GameObject.Find("Main Camera").transform.position.y) > (ChessBox.instance.cameraViewRangeY * 2))
            {
                continue;
            }

            // Pairs are sorted ascending by cooldown, so the first entry is the word that has been
            // ready longest; ties have no guaranteed order because List.Sort is unstable.
            List<KeyValuePair<string, float>> wordCdPairs = new List<KeyValuePair<string, float>>();
            foreach (string word in colWordCd_iterKeys[i])
            {
                wordCdPairs.Add(new KeyValuePair<string, float>(word, colWordCd[i][word]));
            }
            wordCdPairs.Sort((KeyValuePair<string, float> a, KeyValuePair<string, float> b) =>
            {
                if (a.Value > b.Value)
                {
                    return 1;
                }
                return a.Value < b.Value ? -1 : 0;
            });

            // Only the first pair is ever inspected. If its value is above zero, no word is ready;
            // otherwise that word is spawned and the loop breaks.
            foreach (KeyValuePair<string, float> wordCd in wordCdPairs)
            {
                if (wordCd.Value > 0)
                {
                    break;
                }

                // The new piece joins the column, the word's cooldown is pushed back, and the
                // column waits its full max_cd before its next spawn.
                colList[i].AddChess(createChessLogic(setting, wordCd.Key, camp, i));
                ResetWordCd(i, wordCd.Key);
                colList[i].cd = colList[i].max_cd;
                break;
            }
        }
    }
    public ChessLogicBase.Camp camp;
    int colCount;
    int[] wordIndice;
    List<string>[] colWordList;
    /// <summary>
    /// Indexed in step with colWordCd and with the column numbers passed to createChessLogic;
    /// ColRushAttackChessBoxLogic pairs entries that share an index across the two camps.
    /// </summary>
    public List<ColFormation> colList = new List<ColFormation>();
    Dictionary<string, float>[] colWordCd;
    List<string>[] colWordCd_iterKeys;
    CreateChessLogic createChessLogic;
    CampSetting setting;
}


public class ColRushAttackChessBoxLogic : ChessboxLogicBase
{
    /// <summary>
    /// Shared by both camps: a death may shake the screen only once this has counted down to zero
    /// or below.
    /// </summary>
    float screenShakeCd = 0f;
    /// <summary>
    /// Builds a piece through the three-argument Init only, so no column number or column word rule
    /// is applied.
    /// </summary>
    public override ChessLogicBase CreateChessLogic(CampSetting setting, string word, ChessLogicBase.Camp camp)
    {
        ColRushAttackChessLogic chess = new ColRushAttackChessLogic();
        chess.Init(setting, word, camp);
        return chess;
    }

    /// <summary>
    /// Passed to both formations as their factory; the column number lets the piece look up its
    /// column's word rule.
    /// </summary>
    public ChessLogicBase CreateChessLogic(CampSetting setting, string word, ChessLogicBase.Camp camp, int colNum)
    {
        ColRushAttackChessLogic chess = new ColRushAttackChessLogic();
        chess.Init(setting, word, camp, colNum);
        return chess;
    }

    /// <summary>
    /// Both formations use the first entry of their camp's setting list. The shake cooldown starts
    /// full, so no death can shake the screen until screenShakeMaxCd has elapsed.
    /// </summary>
    public override void Init()
    {
        _downCamp.Init(ChessLogicBase.Camp.Down, ChessBox.instance.downCampSetting[0], CreateChessLogic);
        _upCamp.Init(ChessLogicBase.Camp.Up, ChessBox.instance.upCampSetting[0], CreateChessLogic);
        screenShakeCd = ChessBox.instance.screenShakeMaxCd;
    }

    /// <summary>
    /// Order matters. New pieces are queued first, then all columns advance by deltaTime times
    /// rushSpeed. Clashes with the opposing heads are resolved next, and heads that reached the
    /// player are removed last.
    /// </summary>
    void UpdateTeam(float deltaTime, TeamColsFormation team, TeamColsFormation otherTeam)
    {
        team.AddChessToQueue(deltaTime);

        for (int i = 0; i < team.colList.Count; i++)
        {
            team.colList[i].ColMoveAhead(deltaTime * ChessBox.instance.rushSpeed);
        }

        CheckAttackChess(team, otherTeam);
        CheckAttackPlayer(team, otherTeam);
    }

    /// <summary>
    /// True when the piece is within two word heights of the opposing front line or already past
    /// it. For an Up piece at y 10, with the front line at 7 and word height 2, toLine is 3, which
    /// is under 4, so it counts as crossing. A Down piece uses (frontLine - y) instead.
    /// </summary>
    bool isTeamChessCrossOtherTeamFrontLine(ChessLogicBase chess, float frontLine)
    {
        int wordYDir = 1;
        switch (chess.camp)
        {
            case ChessLogicBase.Camp.Up:
                wordYDir = 1;
                break;
            case ChessLogicBase.Camp.Down:
                wordYDir = -1;
                break;
        }

        float toLine = (chess.entity.transform.position.y - frontLine) * wordYDir;
        return toLine < (chess.entity.GetCurWordBounds().size.y * 2f);
    }

    /// <summary>
    /// Update calls this once per camp ordering, so a column pair trades damage twice in one frame
    /// when both directional crossing checks pass.
    /// </summary>
    void CheckAttackChess(TeamColsFormation team, TeamColsFormation otherTeam)
    {
        // Only column indices present in both camps fight, and only the two queue heads, the
        // oldest pieces, of a matching column clash.
        for (int i = 0; i < Mathf.Min(team.colList.Count, otherTeam.colList.Count); i++)
        {
            if (team.colList[i].chessQueue.Count <= 0 ||
                otherTeam.colList[i].chessQueue.Count <= 0)
            {
                continue;
            }

            if (!isTeamChessCrossOtherTeamFrontLine(team.colList[i].chessQueue.Peek(), otherTeam.colList[i].chessQueue.Peek().entity.transform.position.y))
            {
                continue;
            }

            // Both hits land before either death check, so damage is simultaneous. Because
            // attackDamage equals max_health for these pieces, full-health heads of 3 and 5 end at
            // -2 and 2: the first dies and the second survives.
            team.colList[i].chessQueue.Peek().health -= otherTeam.colList[i].chessQueue.Peek().attackDamage;
            otherTeam.colList[i].chessQueue.Peek().health -= team.colList[i].chessQueue.Peek().attackDamage;
            // The effect is spawned between the two heads before any dead head is dequeued.
            AddHitSfx(team.colList[i].chessQueue.Peek(), otherTeam.colList[i].chessQueue.Peek());
            if (team.colList[i].chessQueue.Peek().health <= 0f)
            {
                DoCampFirstChessDeadAt(team, i);
            }
            if (otherTeam.colList[i].chessQueue.Peek().health <= 0f)
            {
                DoCampFirstChessDeadAt(otherTeam, i);
            }
        }
    }

    /// <summary>
    /// A piece counts as off-screen when the board's range test fails for its word bounds' extents
    /// at its position.
    /// </summary>
    bool IsChessOutOfScreenBound(ChessLogicBase chess)
    {
        return !ChessBox.instance.IsInScreenRange(chess.entity.GetCurWordBounds().extents, chess.entity.transform.position);
    }

    /// <summary>
    /// Removes at most one head per column per call. A head that touches the camp player's head
    /// icon bound or leaves the screen sends its attackDamage to AttackPlayer with this team's
    /// camp. It is then dequeued and destroyed at once, without a death action.
    /// </summary>
    void CheckAttackPlayer(TeamColsFormation team, TeamColsFormation otherTeam)
    {
        for (int i = 0; i < Mathf.Min(team.colList.Count, otherTeam.colList.Count); i++)
        {
            if (team.colList[i].chessQueue.Count <= 0)
            {
                continue;
            }

            if (ChessBox.instance.IsInCampPlayerHeadIconBound(team.colList[i].chessQueue.Peek()) || IsChessOutOfScreenBound(team.colList[i].chessQueue.Peek()))
            {
                ChessBox.instance.AttackPlayer(team.colList[i].chessQueue.Peek().attackDamage, team.camp);
                AddHitSfx(team.colList[i].chessQueue.Peek(), ChessBox.instance.ChessHitSfxPrefab);
                team.colList[i].chessQueue.Dequeue().entity.DestoryChessEntity();
            }
        }
    }

    /// <summary>
    /// Effect for a hit on the player: it faces world up and sits at the receiver's x and y with z
    /// fixed at -80, and ExplodeEffect destroys it after ExplodionContinueTime.
    /// </summary>
    void AddHitSfx(ChessLogicBase receiver, GameObject sfx)
    {
        GameObject goHitSfx = GameObject.Instantiate(sfx);
        goHitSfx.transform.forward = Vector3.up;
        goHitSfx.AddComponent<ExplodeEffect>().InitExplode();
        Vector3 pos = receiver.entity.transform.position;
        goHitSfx.transform.position = new Vector3(pos.x, pos.y, -80f);
    }

    /// <summary>
    /// Effect for a clash: its forward points from the receiver back toward the maker, and it sits
    /// midway between the two pieces at z -80.
    /// </summary>
    void AddHitSfx(ChessLogicBase maker, ChessLogicBase receiver)
    {
        GameObject goHitSfx = GameObject.Instantiate(ChessBox.instance.ChessHitSfxPrefab);
        goHitSfx.transform.forward = -(receiver.entity.transform.position - maker.entity.transform.position).normalized;
        goHitSfx.AddComponent<ExplodeEffect>().InitExplode();
        Vector3 pos = (maker.entity.transform.position + receiver.entity.transform.position) * 0.5f;
        goHitSfx.transform.position = new Vector3(pos.x, pos.y, -80f);
    }

    /// <summary>
    /// Dequeues the column head and starts its death action, passing isRight as true for odd column
    /// indices and taking the knock direction from the column's rutine.
    /// </summary>
    void DoCampFirstChessDeadAt(TeamColsFormation team, int colNum)
    {
        if (0 > colNum || colNum > team.colList.Count)
        {
            return;
        }
        DoChessDead(team.colList[colNum].chessQueue.Dequeue(), team.camp, colNum % 2 == 1, team.colList[colNum].rutine.GetRightDirection());
    }

    /// <summary>
    /// The entity moves to the screen-effect sort layer and is destroyed only by the death action's
    /// finish callback, so it stays visible through the animation.
    /// </summary>
    void DoChessDead(ChessLogicBase chess, ChessLogicBase.Camp camp, bool isRight, Vector3 right)
    {
        chess.entity.SetRenderOrder(ChessBox.instance.GenScreenShakeChessSortOrder(), "screenChessEffect");
        ChessDead.DeadActionFinishCallback deadActionFinishCallback = new ChessDead.DeadActionFinishCallback(() =>
        {
            chess.entity.DestoryChessEntity();
        });
        // The shaking variant needs both an elapsed cooldown and a random roll below
        // screenShakeProbability. Choosing it restarts the cooldown, so a burst of deaths shakes
        // the screen at most once per screenShakeMaxCd.
        if (screenShakeCd <= 0 && random.NextDouble() < ChessBox.instance.screenShakeProbability)
        {
            chess.entity.DoAction(new ChessDeadWithScreenShake(chess.entity.transform, deadActionFinishCallback, camp, isRight, right, ChessBox.instance.deadActionConfigWithScreenShake), ChessEntity.ChessActionEnum.dead);
            screenShakeCd = ChessBox.instance.screenShakeMaxCd;
        }
        else
        {
            chess.entity.DoAction(new ChessDead(chess.entity.transform, deadActionFinishCallback, camp, isRight, right), ChessEntity.ChessActionEnum.dead);
        }
    }

    /// <summary>
    /// Down is updated before up, so down's spawns, moves and clashes in a frame see up's positions
    /// from before up moves.
    /// </summary>
    public override void Update(float deltaTime)
    {
        screenShakeCd -= deltaTime;
        UpdateTeam(deltaTime, _downCamp, _upCamp);
        UpdateTeam(deltaTime, _upCamp, _downCamp);
    }

    /// <summary>
    /// Direction from the attack centre to the piece, flattened to the XY plane and rotated a
    /// quarter turn. For a Down piece an offset of (1,0) gives (0,1); an Up piece gets the
    /// opposite, (0,-1).
    /// </summary>
    Vector3 GetTeamAttackKnockOffDir(ChessLogicBase chess, Vector3 attackCentre)
    {
        Vector3 dir = (chess.entity.transform.position - attackCentre);
        dir.z = 0f;
        dir = dir.normalized;
        int wordYDir = 1;
        switch (chess.camp)
        {
            case ChessLogicBase.Camp.Up:
                wordYDir = -1;
                break;
            case ChessLogicBase.Camp.Down:
                wordYDir = 1;
                break;
        }
        return new Vector3(-dir.y, dir.x, 0f) * wordYDir;
    }

    /// <summary>
    /// Like DoChessDead, but it never shakes the screen and takes its knock direction from the
    /// attack centre rather than from the column.
    /// </summary>
    void TeamAttackKnockChess(ChessLogicBase chess, bool isRight, Vector3 attackCentre)
    {
        chess.entity.SetRenderOrder(ChessBox.instance.GenScreenShakeChessSortOrder(), "screenChessEffect");

        
        ChessDead.DeadActionFinishCallback deadActionFinishCallback = new ChessDead.DeadActionFinishCallback(() =>
        {
            chess.entity.DestoryChessEntity();
        });

        Vector3 rightDir = GetTeamAttackKnockOffDir(chess, attackCentre);
        chess.entity.DoAction(new ChessDead(chess.entity.transform, deadActionFinishCallback, chess.camp, isRight, rightDir), ChessEntity.ChessActionEnum.dead);
    }

    /// <summary>
    /// Hits every queued and incoming piece of one camp with damage. Dead queued pieces are knocked
    /// off and nulled in a copied array, while survivors play a hurt action. The queue is rebuilt
    /// from the survivors in their original order and assigned after the column's incoming pieces
    /// are handled.
    /// </summary>
    void TeamAttackCamp(TeamColsFormation team, float damage, Vector3 attackCentre)
    {
        for (int i = 0; i < team.colList.Count; i++)
        {
            bool isRight = i % 2 == 1;
            var col = team.colList[i];
            // ToArray copies the queue in dequeue order, so pieces can be marked null without
            // changing the live queue mid-loop.
            var array = col.chessQueue.ToArray();
            
            for (int j = 0; j < array.Length; j++)
            {
                array[j].health -= damage;
                if (array[j].health <= 0)
                {
                    TeamAttackKnockChess(array[j], isRight, attackCentre);
                        array[j] = null;
                }
                else
                {
                    array[j].entity.DoAction(new ChessHurt(Vector3.up, ChessLogicBase.GetCampForwardDirection(team.camp)), ChessEntity.ChessActionEnum.hurt);
                }
            }

            Queue<ChessLogicBase> queue = new Queue<ChessLogicBase>();
            for (int j = 0; j < array.Length; j++)
            {
                if (array[j] != null)
                {
                    queue.Enqueue(array[j]);
                }
            }

            // Incoming pieces are not yet in the queue; dead ones are removed from the coming-in
            // list straight away.
            for (int k = 0; k < col.chessComingInList.Count; k++)
            {
                if (col.chessComingInList[k] != null)
                {
                    col.chessComingInList[k].health -= damage;
                    if (col.chessComingInList[k].health <= 0)
                    {
                        TeamAttackKnockChess(col.chessComingInList[k], isRight, attackCentre);
                        col.RemoveFromComingInList(k);
                    }
                    else
                    {
                        col.chessComingInList[k].entity.DoAction(new ChessHurt(Vector3.up, ChessLogicBase.GetCampForwardDirection(team.camp)), ChessEntity.ChessActionEnum.hurt);
                    }

                }
            }

            col.chessQueue = queue;
        }
    }

    /// <summary>
    /// Both skills use the same effect anchor under CanvasTop as the knock-off centre. This one
    /// damages the up camp with skill1Config damage; EnemySkillAttack damages the down camp with
    /// enemySkillConfig damage.
    /// </summary>
    public override void Skill1Attack()
    {
        Vector3 attackCentre = GameObject.Find("CanvasTop").transform.Find("skill1SfxParent").transform.position;
        TeamAttackCamp(_upCamp, ChessBox.instance.skill1Config.damage, attackCentre);
    }

    public override void EnemySkillAttack()
    {
        Vector3 attackCentre = GameObject.Find("CanvasTop").transform.Find("skill1SfxParent").transform.position;
        TeamAttackCamp(_downCamp, ChessBox.instance.enemySkillConfig.damage, attackCentre);
    }

    TeamColsFormation _downCamp = new TeamColsFormation();
    TeamColsFormation _upCamp = new TeamColsFormation();
}
