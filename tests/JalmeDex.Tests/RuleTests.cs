/*
 * Tests for a board game's rules. They cover splitting a phrase into known words, row layout, row
 * and column formations, and how a chess entity queues or refuses actions. They also cover action
 * timing, random part permutations, skill cooldowns, and the rush-mode camp switch. Most tests
 * build a real chess box from the host prefab or start a game and step the engine clock. Parallel
 * runs are disabled because every box built here is written to the static ChessBox.instance, and
 * several tests share that state and the engine clock.
 */
using UnityEngine;
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void SimpleParserSplitsKnownWordsAndSpellsOutTheRest()
    {
        // The rules include the three-character word 太史慈, so the input's trailing 太史 is a prefix
        // of a rule but not a full rule. It is expected to fall apart into single characters, like
        // the unknown 张三.
        var rules = new List<string> { "关羽", "张飞", "太史慈", "天选之子" };
        List<string> words = new SimpleParser().parserWords("关羽张三天选之子太史", rules);
        Assert.Equal(new[] { "关羽", "张", "三", "天选之子", "太", "史" }, words);
        // An empty phrase yields null rather than an empty list.
        Assert.Null(new SimpleParser().parserWords("", rules));
        rules.Add("天选");
        // Once 天选 is added, the phrase 天选关羽 splits into 天选 and 关羽.
        Assert.Equal(new[] { "天选", "关羽" }, new SimpleParser().parserWords("天选关羽", rules));
    }
}

public class BoardRuleTests
{
    // A chess box made from the host's prefab, kept inactive so only its data and pool are used.
    static ChessBox Box()
    {
        Scenes.Register();
        ChessBox box = UnityEngine.Object.Instantiate(Scenes.ChessBoxPrefab);
        box.gameObject.SetActive(false);
        // Formations and entities that read ChessBox.instance see this box, so each test starts
        // from a fresh one.
        ChessBox.instance = box;
        return box;
    }

    /// <summary>
    /// Matches the factory shape that layout and formation Init methods take. Every piece made here
    /// is a random-attack piece.
    /// </summary>
    static ChessLogicBase Create(CampSetting setting, string word, ChessLogicBase.Camp camp)
    {
        var logic = new RandomAttackChessLogic();
        logic.Init(setting, word, camp);
        return logic;
    }

    static List<string> Words(List<ChessLogicBase> row)
    {
        // Rows that were never built stay null, and the null-conditional passes that through
        // instead of throwing.
        return row?.ConvertAll(c => c.word);
    }

    [Fact]
    public void LayoutFillsRowsUpToTheirLengthAndCentresThem()
    {
        ChessBox box = Box();
        var rows = new List<ChessLogicBase>[4];
        var words = new List<string> { "关羽", "张飞", "太史慈", "天选之子", "公孙瓒四五六", "刘备" };
        // With a row length of 5, 关羽 and 张飞 fit together (2+2). 太史慈 would make 7, so it opens a
        // new row. 天选之子 (4) cannot join it either. The six-character 公孙瓒四五六 fits no row and is
        // skipped, so 刘备 lands in row 3. The returned 6 is the index just past the last word read.
        int next = box.layout.InitChessEntityRows(box.downCampSetting[0], rows, words, ChessLogicBase.Camp.Down, Create, 5);
        Assert.Equal(6, next);
        Assert.Equal(new[] { "关羽", "张飞" }, Words(rows[0]));
        Assert.Equal(new[] { "太史慈" }, Words(rows[1]));
        Assert.Equal(new[] { "天选之子" }, Words(rows[2]));
        Assert.Equal(new[] { "刘备" }, Words(rows[3]));
        // The two pieces of row 0 sit at mirrored x positions, so the row is centred on zero.
        Assert.Equal(-11.5f, rows[0][0].entity.transform.position.x, 3);
        Assert.Equal(11.5f, rows[0][1].entity.transform.position.x, 3);
        // The down camp's row offsets are negative and the up camp's are positive. Up row 0 sits
        // at 9.
        Assert.Equal(-27f, box.layout.GetDownCampRowOffset(1), 3);
        Assert.Equal(9f, box.layout.GetUpCampRowOffset(0), 3);
        // Starting from word index 6, which is past the list end, there is nothing left to place,
        // and -1 is returned.
        Assert.Equal(-1, box.layout.InitSingleChessEntityRow(box.downCampSetting[0], rows, words, ChessLogicBase.Camp.Down, Create, 5, 6, 0));
    }

    [Fact]
    public void TeamRowFormationDestroysMovesRespawnsAndTargetsItsFrontRow()
    {
        ChessBox box = Box();
        CampSetting setting = box.upCampSetting[0];
        // Nine characters over four columns: 关羽张飞 fills row 0 and 刘备 takes row 1. The third row
        // starts unbuilt, as checked further down.
        setting.word = "关羽张飞刘备太史慈";
        setting.rowCount = 3;
        setting.colCount = 4;
        // One respawn is allowed, so exactly one ReInitRow succeeds before CanRespown turns false.
        setting.respownChanceCount = 1;
        var team = new TeamRowFormation();
        team.Init(Create, ChessLogicBase.Camp.Up, setting, 0, Vector3.zero);
        var rows = Game.Field<List<ChessLogicBase>[]>(team, "team");
        Assert.Equal(new[] { "关羽", "张飞" }, Words(rows[0]));
        Assert.Equal(new[] { "刘备" }, Words(rows[1]));
        // Up row 1 sits at y 27, further out than up row 0's 9 from the layout test.
        Assert.Equal(27f, rows[1][0].entity.transform.position.y, 3);
        Assert.Contains(team.RandomChooseTargetFromFirstRow(), rows[0]);

        ChessLogicBase front = rows[0][0];
        Assert.Same(front, team.TryGetChessById(front.id));
        team.TryDestoryChessById(front.id);
        // A row stays alive while any of its pieces remains.
        Assert.True(team.IsRowAlive(0));
        team.TryDestoryChessById(rows[0][1].id);
        Assert.False(team.IsRowAlive(0));
        // Destroying the empty front row moves the first row index to 1, so targeting now picks
        // from the row holding 刘备.
        team.DestroyRow(0);
        Assert.Equal(1, team.GetFirstRowIdx());
        Assert.Equal("刘备", team.RandomChooseTargetFromFirstRow().word);
        Assert.Null(rows[2]);

        Assert.True(team.CanRespown());
        // A rebuilt row is filled from the start of the word list again, and it is placed further
        // out (y 63).
        team.ReInitRow(2);
        Assert.False(team.CanRespown());
        Assert.Equal(new[] { "关羽", "张飞" }, Words(rows[2]));
        Assert.Equal(63f, rows[2][0].entity.transform.position.y, 3);

        // Moving ahead brings the remaining rows forward. The first row index returns to 0, and
        // its pieces start a move action.
        team.MoveAhead();
        Assert.Equal(0, team.GetFirstRowIdx());
        Assert.True(rows[0][0].entity.IsDoingAction(ChessEntity.ChessActionEnum.move));
        Assert.True(team.IsAlive());
        // An index beyond the row count reports not alive instead of throwing.
        Assert.False(team.IsRowAlive(5));

        // No word fits a row of two: a rebuild finds nothing and gives up.
        CampSetting tooLong = box.upCampSetting[1];
        tooLong.word = "太史慈";
        tooLong.rowCount = 2;
        tooLong.colCount = 2;
        var empty = new TeamRowFormation();
        empty.Init(Create, ChessLogicBase.Camp.Up, tooLong, 0, Vector3.zero);
        empty.ReInitRow(1);
        Assert.False(empty.IsAlive());
    }

    [Fact]
    public void ColFormationMovesItsQueueAlongItsLineAndReusesComingInSlots()
    {
        ChessBox box = Box();
        var col = new ColFormation();
        col.Init(0.5f, 1f, 70f, ChessLogicBase.Camp.Up, 0.25f, 1f);
        Assert.Equal(70f, col.colTailY);
        ChessLogicBase chess = Create(box.upCampSetting[0], "关羽", ChessLogicBase.Camp.Up);
        // The piece starts at the column's tail position, 70 along its route.
        chess.entity.transform.position = col.rutine.GetPositionAt(70f);
        col.chessQueue.Enqueue(chess);
        // Moving 10 along the route takes the piece from y 70 to y 60 at x 31. The tail itself
        // stays at 70.
        col.ColMoveAhead(10f);
        Assert.Equal(70f, col.colTailY);
        Assert.True(new Vector3(31f, 60f, 0f) == chess.entity.transform.position);
        Assert.True(new Vector3(1f, -0.5f, 0f).normalized == col.rutine.GetRightDirection());

        // Each add takes the lowest free slot. A removed slot is nulled rather than dropped, so
        // the next add reuses index 0.
        Assert.Equal(0, col.AddToComingInList(chess));
        Assert.Equal(1, col.AddToComingInList(chess));
        col.RemoveFromComingInList(0);
        Assert.Null(col.chessComingInList[0]);
        Assert.Equal(0, col.AddToComingInList(chess));
    }

    [Fact]
    public void TeamColsFormationSpawnsOnEachColumnsCooldown()
    {
        Game.Start(2, "chessLogicType=RandomAttack");
        // Runs 2.1 seconds of engine time so the started board is in place before the formation
        // reads ChessBox.instance.
        EngineHost.Run(2.1f);
        var team = new TeamColsFormation();
        var logic = new ColRushAttackChessBoxLogic();
        team.Init(ChessLogicBase.Camp.Down, ChessBox.instance.downCampSetting[0], logic.CreateChessLogic);
        Assert.Equal(4, team.colList.Count);
        // At time 0 only columns 1 and 3 have a piece coming in. By 0.5 every column has one, so
        // each column follows its own cooldown.
        team.AddChessToQueue(0f);
        Assert.Equal(new[] { 0, 1, 0, 1 }, team.colList.ConvertAll(c => c.chessComingInList.Count));
        team.AddChessToQueue(0.5f);
        Assert.Equal(new[] { 1, 1, 1, 1 }, team.colList.ConvertAll(c => c.chessComingInList.Count));
        Assert.True(team.colList.TrueForAll(c => c.colTailY < c.colTailYBound));

        // Columns set up in code, without word rules.
        foreach (ColRushAttackModeWordConfig column in ChessBox.instance.downCampSetting[0].colRushAttackModeWord) column.wordRules = null;
        var bare = new TeamColsFormation();
        bare.Init(ChessLogicBase.Camp.Down, ChessBox.instance.downCampSetting[0], logic.CreateChessLogic);
        bare.AddChessToQueue(0f);
        Assert.Equal(new[] { 0, 1, 0, 1 }, bare.colList.ConvertAll(c => c.chessComingInList.Count));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void ChessEntityRefusesConflictsDelaysMovesAndOnlyDiesWhenDead()
    {
        Box().GenerateChess(out ChessEntity entity, out int id);
        Assert.True(entity.IsConflicted(ChessEntity.ChessActionEnum.hurt, ChessEntity.ChessActionEnum.attack));
        Assert.True(entity.IsConflicted(ChessEntity.ChessActionEnum.rush, ChessEntity.ChessActionEnum.move));
        Assert.False(entity.IsConflicted(ChessEntity.ChessActionEnum.attack, ChessEntity.ChessActionEnum.move));

        // Hurt conflicts with attack, so it is refused while the attack runs, not queued.
        entity.DoAction(new ChessAttack(), ChessEntity.ChessActionEnum.attack);
        entity.DoAction(new ChessHurt(Vector3.up, Vector3.forward), ChessEntity.ChessActionEnum.hurt);
        Assert.False(entity.IsDoingAction(ChessEntity.ChessActionEnum.hurt));
        // The second move is held until the first ends. After 8 frames x is past 10 and still
        // moving. After 8 more frames it rests at 20, two moves of 10.
        entity.DoAction(new ChessMove(Vector3.right, 10f), ChessEntity.ChessActionEnum.move);
        entity.DoAction(new ChessMove(Vector3.right, 10f), ChessEntity.ChessActionEnum.move);
        // Rush conflicts with move, so it is dropped while a move is pending.
        entity.DoAction(new ChessRushInfintely(Vector3.up, 1f), ChessEntity.ChessActionEnum.rush);
        Assert.False(entity.IsDoingAction(ChessEntity.ChessActionEnum.rush));
        EngineHost.Run(8f / 60f);
        Assert.InRange(entity.transform.position.x, 10.1f, 12f);
        Assert.True(entity.IsDoingAction(ChessEntity.ChessActionEnum.move));
        Assert.False(entity.IsDoingAction(ChessEntity.ChessActionEnum.attack));
        EngineHost.Run(8f / 60f);
        Assert.Equal(20f, entity.transform.position.x, 3);
        Assert.False(entity.IsDoingAction(ChessEntity.ChessActionEnum.move));

        int dead = 0;
        entity.DoAction(new ChessMove(Vector3.right, 10f), ChessEntity.ChessActionEnum.move);
        // Dead waits for the running move. After 0.5 seconds the move is still going, and by 1.1
        // seconds the callback has run once and the entity is inactive.
        entity.DoAction(new ChessDead(entity.transform, () => { ++dead; entity.DestoryChessEntity(); }, ChessLogicBase.Camp.Up), ChessEntity.ChessActionEnum.dead);
        EngineHost.Run(0.5f);
        Assert.True(entity.IsDoingAction(ChessEntity.ChessActionEnum.move));
        EngineHost.Run(0.6f);
        Assert.Equal(1, dead);
        Assert.False(entity.gameObject.activeSelf);
    }

    [Fact]
    public void ChessActionsSplitTimeIntoStagesAndFinishOnTime()
    {
        ChessBox box = Box();
        ChessActionBase action = new ChessRushInfintely(Vector3.up, 1f);
        // Asserted cases: a time inside the section gives 0.5, a time past it gives 0, and a
        // non-positive last argument is returned unchanged.
        Assert.Equal(0.5f, action.GetTimeSection(0f, 1f, 0.5f, 1f), 4);
        Assert.Equal(0.5f, action.GetTimeSection(1f, 2f, 0.5f, 1f), 4);
        Assert.Equal(0f, action.GetTimeSection(0f, 1f, 2f, 1f), 4);
        Assert.Equal(-0.2f, action.GetTimeSection(0f, 1f, 0.5f, -0.2f), 4);
        Assert.Equal(0f, action.GetTimeSection(0f, 1f, 0.5f, 0f));
        // An empty curve passes the time through (0.7). A time of 3 against a length of 1 comes
        // back as 1 on the move curve.
        Assert.Equal(0.7f, action.GetCurveTime(0.7f, 1f, new AnimationCurve()), 4);
        Assert.Equal(1f, action.GetCurveTime(3f, 1f, box.moveActionTimeCurve), 4);

        var piece = new GameObject("piece");
        bool arrived = false;
        var comeIn = new ChessComeIn(Vector3.zero, new Vector3(0, 10, 0), 0.5f, 2f, piece.transform, () => arrived = true);
        var attack = new ChessAttack();
        var spin = new GameObject("spin");
        // Up to 61 frames at 1/60 s. The come-in stops once it ends, leaving the piece on its
        // target at scale 2 with the callback run.
        for (int i = 0; i < 61 && !comeIn.IsEnd(); ++i) comeIn.Update(piece.transform, 1f / 60f);
        // After 20 frames the attack has ended and the spin object's rotation is back to identity.
        for (int i = 0; i < 20; ++i) attack.Update(spin.transform, 1f / 60f);
        Assert.True(arrived);
        Assert.True(new Vector3(0, 10, 0) == piece.transform.position);
        Assert.Equal(2f, piece.transform.localScale.x, 3);
        Assert.True(attack.IsEnd());
        Assert.True(Quaternion.identity == spin.transform.rotation);

        int dead = 0;
        var die = new ChessDead(piece.transform, () => ++dead, ChessLogicBase.Camp.Down);
        // The callback fires once within 61 frames, and the piece keeps growing past scale 2.4.
        for (int i = 0; i < 61; ++i) if (!die.IsEnd()) die.Update(piece.transform, 1f / 60f);
        Assert.Equal(1, dead);
        Assert.True(piece.transform.localScale.x > 2.4f);
        Assert.False(new ChessDeadWithScreenShake(piece.transform, () => ++dead, ChessLogicBase.Camp.Up).IsEnd());
    }

    [Fact]
    public void GenRandomPartsKeepsAPermutationAndDrawsInRange()
    {
        var parts = new GenRandomParts(10);
        var seen = new HashSet<int>();
        // Every one of 2000 draws falls in 0..9, and all ten values appear.
        for (int i = 0; i < 2000; ++i)
        {
            int part = parts.GetRandomParts();
            Assert.InRange(part, 0, 9);
            seen.Add(part);
        }
        Assert.Equal(10, seen.Count);
        // The internal parts array, once sorted, is exactly 0..9, so it holds a permutation.
        var order = new List<int>(Game.Field<int[]>(parts, "parts"));
        order.Sort();
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, order);
        // A negative count falls back to 4 parts.
        Assert.Equal(4, new GenRandomParts(-1).partsCount);
    }

    [Fact]
    public void SkillCooldownCountsDownToReadyAndCapsItsProgress()
    {
        SkillBase skill = new Skill1();
        skill.SetMaxCd(10f);
        skill.SetCd(4f);
        // Progress is (max − cd) / max: (10 − 4) / 10 = 0.6.
        Assert.Equal(0.6f, skill.GetColdDownProgress(), 4);
        Assert.False(skill.IsReady());
        // Attacking while not ready leaves the cooldown at 4.
        skill.Attack();
        Assert.Equal(4f, skill.GetCd());
        // Cooling down 5 from 4 passes zero. The skill becomes ready, and progress is capped at 1
        // instead of 1.1.
        skill.ColdDown(5f);
        Assert.True(skill.IsReady());
        Assert.Equal(1f, skill.GetColdDownProgress());
        skill.ResetCd();
        Assert.Equal(10f, skill.GetCd());
    }

    [Fact]
    public void RushModeFlipsToPushWhenTheUpCampFallsAndTheCameraFollowsOnlyInRush()
    {
        // Two up camps with one word each, so the first camp falls once 关羽 is destroyed.
        Game.Start(2, "chessLogicType=RushAttack", "upCampSetting.0.word=关羽", "upCampSetting.1.word=张飞");
        // Checked as soon as the board starts, before the random first attacks can wipe the up camp.
        for (int i = 0; i < 600 && (ChessBox.instance == null || !Game.Field<bool>(ChessBox.instance, "initilizationFinished")); ++i) EngineHost.Step();
        var logic = (RushAttackChessBoxLogic)ChessBox.instance.logic;
        Assert.True(Game.Field<bool>(logic, "rushMode"));
        // In rush mode the down camp's offset moves forward on every step.
        float downY = logic.downCamp.GetTeamOffset().y;
        EngineHost.Step();
        Assert.True(logic.downCamp.GetTeamOffset().y > downY);
        // Steps up to 1200 frames until the first up camp falls and the index moves on.
        for (int i = 0; i < 1200 && logic.upCampIdx == 0; ++i) EngineHost.Step();
        Assert.Equal(1, logic.upCampIdx);
        // Losing an up camp turns rush mode off and stops the camera follow, and the next camp
        // (张飞) becomes the target.
        Assert.False(Game.Field<bool>(logic, "rushMode"));
        Assert.False(ChessBox.instance.cameraFollow);
        Assert.Equal("张飞", logic.upCamp.RandomChooseTargetFromFirstRow().word);
        // Destroys every piece of the current up camp. Returning true keeps the traversal going.
        logic.upCamp.TravelCamp((i, j, camp) => { logic.TryDestoryChessById(camp[i][j].id); return true; });
        EngineHost.Step();
        // After one step the camp index wraps back to 0, and the camera follows again.
        Assert.Equal(0, logic.upCampIdx);
        Assert.True(ChessBox.instance.cameraFollow);
        Assert.Empty(Game.Errors);
    }
}
