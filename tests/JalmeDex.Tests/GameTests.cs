/*
 * Runs whole game flows: each test starts the login or battle scene through Game.Start, often with
 * config overrides, advances simulated time and checks UI objects, camp formations read through
 * reflection, and Game.Errors. The run times are picked around cooldowns, animation lengths and
 * countdowns set by the overrides, so changing those values means changing the times here.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Counts the pieces in a formation: every queued piece plus every non-null one coming in,
    /// summed over all columns; the tests use it for both camps.
    /// </summary>
    static int UpCampPieces(TeamColsFormation team)
    {
        int count = 0;
        foreach (ColFormation col in team.colList)
        {
            count += col.chessQueue.Count;
            foreach (ChessLogicBase chess in col.chessComingInList) if (chess != null) ++count;
        }
        return count;
    }

    [Fact]
    public void LoginEnterGameHidesTheBackgroundAndStartBattleLoadsTheBattle()
    {
        Game.Start(1);
        EngineHost.Step();
        GameObject loading = Game.Child("LoginPanel", "Loading");
        // EnterGame must show the loading object and remove the button within a frame.
        Assert.True(EngineHost.Click("EnterGame"));
        EngineHost.Step();
        Assert.True(loading.activeSelf);
        Assert.False(GameObject.Find("EnterGame") != null);
        var dots = new HashSet<int>();
        // Over 40 frames, records how many of the three dots are lit while loading shows; three
        // distinct counts are expected.
        for (int i = 0; i < 40; ++i)
        {
            EngineHost.Step();
            int active = 0;
            for (int d = 0; d < 3; ++d) if (loading.transform.Find("loading_dot" + d).gameObject.activeSelf) ++active;
            if (loading.activeSelf) dots.Add(active);
        }
        Assert.Equal(3, dots.Count);
        Assert.Equal(20f, loading.transform.Find("loading_dot0").localPosition.x - loading.transform.Find("loading_thirdCharacter").localPosition.x, 3);
        // Half a second later the background is gone and loading is hidden.
        EngineHost.Run(0.5f);
        Assert.Null(GameObject.Find("Background"));
        Assert.False(loading.activeSelf);

        Assert.True(EngineHost.Click("StartBattle"));
        EngineHost.Run(0.5f);
        // 0.5 seconds after StartBattle the login scene remains with its background back; 0.6 more
        // reaches the battle scene.
        Assert.Equal(Scenes.LoginPath, SceneManager.GetActiveScene().path);
        Assert.NotNull(GameObject.Find("Background"));
        EngineHost.Run(0.6f);
        Assert.Equal(Scenes.BattlePath, SceneManager.GetActiveScene().path);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void ColRushBattleSpawnsClashesKillsAndHurtsAPlayer()
    {
        Game.Start(2);
        EngineHost.Run(40f);
        var logic = Assert.IsType<ColRushAttackChessBoxLogic>(ChessBox.instance.logic);
        // The default mode is expected to field four columns in the up camp.
        Assert.Equal(4, Game.Field<TeamColsFormation>(logic, "_upCamp").colList.Count);
        // Inactive root Chess clones are taken as pieces that have died.
        Assert.NotEmpty(Game.Roots("Chess(Clone)", false));
        Image down = Game.Child("downHealthBar", "Health_empty/Health_full_ownSide").GetComponent<Image>();
        Image up = Game.Child("upHealthBar", "Health_empty/Health_full_enemy").GetComponent<Image>();
        Assert.True(down.fillAmount < 0.99f || up.fillAmount < 0.99f);
        Assert.Empty(Game.Errors);
    }

    [Theory]
    [InlineData("RandomAttack", typeof(RandomAttackChessBoxLogic))]
    [InlineData("TeamAttack", typeof(TeamAttackChessBoxLogic))]
    [InlineData("RushAttack", typeof(RushAttackChessBoxLogic))]
    public void RowModeBattlesFightUntilPiecesDie(string mode, System.Type logicType)
    {
        // The override picks the row mode; after 20 seconds both dead and living pieces must
        // exist.
        Game.Start(2, "chessLogicType=" + mode);
        EngineHost.Run(20f);
        Assert.IsType(logicType, ChessBox.instance.logic);
        Assert.NotEmpty(Game.Roots("Chess(Clone)", false));
        Assert.NotEmpty(Game.Roots("Chess(Clone)", true));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void Skill1ClickPausesDamagesTheUpCampAndShowsTheCooldown()
    {
        // Skill 1 is ready at once while the enemy skill is held back 100 seconds.
        Game.Start(2, "skill1Config.initCd=0", "enemySkillConfig.initCd=100");
        EngineHost.Run(4f);
        var logic = (ColRushAttackChessBoxLogic)ChessBox.instance.logic;
        var upCamp = Game.Field<TeamColsFormation>(logic, "_upCamp");
        var downCamp = Game.Field<TeamColsFormation>(logic, "_downCamp");
        Assert.True(UpCampPieces(upCamp) > 0);
        Assert.True(EngineHost.Click("skill1"));
        EngineHost.Step();
        Assert.True(ChessBox.instance.pause);
        Assert.NotNull(GameObject.Find("Skill1PoseSfx(Clone)"));
        EngineHost.Run(1.6f);
        // 1.6 seconds after the click the up camp is empty, the down camp is untouched and the
        // camera rig has moved.
        Assert.Equal(0, UpCampPieces(upCamp));
        Assert.True(UpCampPieces(downCamp) > 0);
        Assert.NotEqual(Vector3.zero, GameObject.Find("CameraRig").transform.position);
        EngineHost.Run(0.5f);
        Assert.False(ChessBox.instance.pause);
        EngineHost.Step();
        // Once the pause ends, the icon shows a cooldown of 5, a nearly full mask and an inactive
        // listener.
        Assert.Equal("<color=#f7ebd1>5</color>", Game.Child("skill1", "coldDownTimeText").GetComponent<TextMeshProUGUI>().text);
        Assert.InRange(Game.Child("skill1", "coldDownMask").GetComponent<Image>().fillAmount, 0.9f, 1f);
        Assert.False(GameObject.Find("skill1").GetComponent<ActionListener>().isActive);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void EnemySkillFiresByItselfBlocksTheIconAndDamagesTheDownCamp()
    {
        Game.Start(2, "enemySkillConfig.initCd=3", "skill1Config.initCd=0");
        // With a 3 second enemy cooldown, at 4.9 seconds the icon is still active; 0.2 more
        // triggers the enemy skill, pausing and blocking the icon.
        EngineHost.Run(4.9f);
        var listener = GameObject.Find("skill1").GetComponent<ActionListener>();
        Assert.True(listener.isActive);
        var downCamp = Game.Field<TeamColsFormation>(ChessBox.instance.logic, "_downCamp");
        Assert.True(UpCampPieces(downCamp) > 0);
        EngineHost.Run(0.2f);
        Assert.True(ChessBox.instance.pause);
        Assert.False(listener.isActive);
        EngineHost.Run(1.6f);
        Assert.Equal(0, UpCampPieces(downCamp));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void GameOverByTimeShowsTheLosePanelAndAClickGoesBackToLoginWithoutTheEntryPage()
    {
        // A 1 second limit ends the battle by 3.7 seconds with the lose panel, no win panel and no
        // skill range.
        Game.Start(2, "remainTime=1");
        EngineHost.Run(3.7f);
        GameObject lose = GameObject.Find("losePanel");
        Assert.NotNull(lose);
        Assert.Null(GameObject.Find("winPanel"));
        Assert.Null(GameObject.Find("skillRange"));
        var text = GameObject.Find("textClickToContinue").GetComponent<TextMeshProUGUI>();
        float alpha = text.color.a;
        EngineHost.Run(0.3f);
        // The continue text's alpha is expected to change over 0.3 seconds.
        Assert.NotEqual(alpha, text.color.a);
        EngineHost.Click(lose);
        EngineHost.Run(0.2f);
        Assert.Equal(Scenes.LoginPath, SceneManager.GetActiveScene().path);
        // Going back from the lose panel skips the entry page, so StartBattle shows without
        // EnterGame or Title.
        Assert.Null(GameObject.Find("EnterGame"));
        Assert.Null(GameObject.Find("Title"));
        Assert.NotNull(GameObject.Find("StartBattle"));
    }

    [Fact]
    public void GameOverByHealthShowsTheWinPanelWhenTheUpSideFalls()
    {
        Game.Start(2);
        EngineHost.Run(2.5f);
        // 200 damage passed with Camp.Down is expected to defeat the up side, showing the win
        // panel and an up_hurt animation on its head icon.
        ChessBox.instance.AttackPlayer(200f, ChessLogicBase.Camp.Down);
        EngineHost.Run(0.6f);
        Assert.NotNull(GameObject.Find("winPanel"));
        Assert.Null(GameObject.Find("losePanel"));
        Assert.Equal("up_hurt", GameObject.Find("upHeadIcon").GetComponent<SpineSkeletonGraphicController>().GetCurAnimationName().Substring(0, 7));
    }

    [Fact]
    public void HudShowsHealthWithItsInterpolationAndTheRemainingTime()
    {
        Game.Start(2, "remainTime=125");
        EngineHost.Run(3f);
        // With a 125 second limit, 3 seconds in the timer is expected to read 02:04 as minutes and
        // seconds.
        Assert.Equal("02:04", Game.Child("CanvasTop", "GameRemainTimeIcon/RemainTime").GetComponent<TextMeshProUGUI>().text);
        Assert.False(Game.Child("downHealthBar", "Health_empty/Health_full_enemy").activeSelf);
        ChessBox.instance.AttackPlayer(50f, ChessLogicBase.Camp.Up);
        Image full = Game.Child("downHealthBar", "Health_empty/Health_full_ownSide").GetComponent<Image>();
        Image lag = Game.Child("downHealthBar", "Health_empty/Health_interpolation").GetComponent<Image>();
        // 50 damage with Camp.Up drops the own bar to 0.52 at once, while the lagging bar trails
        // between 0.7 and 0.8 at 0.25 seconds and matches it by 0.55.
        Assert.Equal(0.52f, full.fillAmount, 3);
        EngineHost.Run(0.25f);
        Assert.InRange(lag.fillAmount, 0.7f, 0.8f);
        EngineHost.Run(0.3f);
        Assert.Equal(full.fillAmount, lag.fillAmount);
    }

    [Fact]
    public void KeysReloadTheSceneAndPlayTheDownHeadAttack()
    {
        Game.Start(2);
        EngineHost.Run(1f);
        // Key A plays the down head attack within two frames and adds one background animation.
        EngineHost.PressKey(KeyCode.A);
        EngineHost.Step();
        EngineHost.Step();
        var head = GameObject.Find("downHeadIcon").GetComponent<SpineSkeletonGraphicController>();
        Assert.Equal("down_attack", head.GetCurAnimationName());
        Assert.Single(GameObject.Find("downBackgroundAnimationParent").transform.Cast());
        GameObject box = GameObject.Find("ChessBox(Clone)");
        // Key R destroys the box in one frame, stays on scene 2 and has a new box the frame after.
        EngineHost.PressKey(KeyCode.R);
        EngineHost.Step();
        Assert.True(box == null);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        EngineHost.Step();
        Assert.NotNull(GameObject.Find("ChessBox(Clone)"));
    }
}

static class TransformExtensions
{
    /// <summary>
    /// Lists a transform's direct children so tests can count them.
    /// </summary>
    public static List<Transform> Cast(this Transform t)
    {
        var list = new List<Transform>();
        foreach (Transform child in t) list.Add(child);
        return list;
    }
}
