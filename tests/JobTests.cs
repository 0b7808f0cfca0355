/*
 * Drives the menu and the game through Host text commands and checks the screen text Host returns,
 * the lines written to the console, and PlayerPrefs. Each test starts from an empty console, empty
 * console input and cleared PlayerPrefs. Game tests go through Play, which retries random seeds
 * until the laid board shows the wanted rows. Shots are fired with Shoot, and
 * ShootUntilTheLevelEnds repeats them until the finish panel appears.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of the menu (M) and the game (G), played on the scenes that example/ builds.
public class JobTests
{
    // The shooter sits at screen (160, 137); these aim from it.
    const string Up = "160 300", UpLeft = "60 237", UpRight = "260 237", AtCell02 = "130 318", OffLeftWallToCell03 = "90 235";
    /// <summary>
    /// Receives everything written to Console, so tests can assert on sound, hud, ad and lose lines
    /// in the order they were written.
    /// </summary>
    readonly StringWriter console = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test and no saved
    /// level, score or rate count carries over.
    /// </summary>
    public JobTests()
    {
        Console.SetOut(console);
        // Empty input means a console read sees end of input unless a test supplies an answer, as
        // the rating tests do.
        Console.SetIn(new StringReader(""));
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Sends the commands in order and returns the screen text as it stands after the last one.
    /// </summary>
    string Run(params string[] commands)
    {
        foreach (string command in commands) Host.Command(command);
        return Host.Screen();
    }

    /// <summary>
    /// Touching and releasing at the same point fires at it, and the 1 second wait gives the shot
    /// time to travel and park before the screen is read.
    /// </summary>
    string Shoot(string at) { return Run("touch " + at, "release " + at, "wait 1"); }

    // Picks character 0 under the first seed whose game screen shows all that is wanted.
    string Play(params string[] wanted)
    {
        // Seeding before Host.Start makes the level and colours repeat for a given seed; with no
        // wanted text, All is true on the empty list and seed 0 is used.
        for (int seed = 0; seed < 100; seed++)
        {
            UnityEngine.Random.InitState(seed);
            Host.Start();
            string screen = Run("click 0");
            if (wanted.All(screen.Contains)) return screen;
        }
        throw new InvalidOperationException("no seed shows " + string.Join(", ", wanted));
    }

    [Fact]
    public void M1_MenuUnlocksCharactersUpToTheSavedLevel()
    {
        // With level 2 saved, the lock appears on character 3, whose label asks for level 3, and
        // the menu stores char1 as the active character.
        PlayerPrefs.SetInt("lvl", 2);
        Host.Start();
        string screen = Host.Screen();
        Assert.Contains("shown: 3Lock\n", screen);
        Assert.Contains("requireLabel: Require level 3", screen);
        Assert.Contains("lvlLabel: Level 2", screen);
        Assert.Equal("char1", PlayerPrefs.GetString("playerAct"));
    }

    [Fact]
    public void M2_OnlyAnUnlockedCharacterStartsTheGame()
    {
        Host.Start();
        // Cleared prefs give level 0, so character 2 stays locked and the scene does not change,
        // while character 0 starts scene 1.
        string screen = Run("click play", "click 2");
        Assert.StartsWith("scene 0", screen);
        Assert.Contains("requireLabel: Require level 2", screen);
        Assert.StartsWith("scene 1", Run("click 0"));
        Assert.Equal("char0", PlayerPrefs.GetString("playerAct"));
    }

    [Fact]
    public void M3_BackKeyQuits()
    {
        Host.Start();
        Run("escape");
        Assert.Contains("application quit", console.ToString());
    }

    [Fact]
    public void M4_MoreGamesOpensTheStore()
    {
        Host.Start();
        Run("click more");
        Assert.Contains("open http://www.windowsphone.com/", console.ToString());
    }

    [Fact]
    public void M5_ClosingHidesThePanelAfterADelay()
    {
        Host.Start();
        // The second close is made while the first is still pending; 0.7 s later the panel is
        // still shown with close disabled, and it is hidden by 0.8 s.
        string screen = Run("click play", "click close", "click close", "wait 0.7");
        Assert.Contains("shown: chars", screen);
        Assert.Contains("disabled: close\n", screen);
        screen = Run("wait 0.1");
        Assert.DoesNotContain("chars", screen);
        Assert.Contains("disabled:\n", screen);
    }

    [Fact]
    public void M6_CloudDriftsRightAndWrapsAround()
    {
        Host.Start();
        Assert.Contains("cloud -149,200", Run("wait 1"));
        // Past x 203 it goes back to x -200: 403 units on, plus 5 more.
        Assert.Contains("cloud -195,200", Run("wait 7.15"));
    }

    [Fact]
    public void M7_MenuFromTheGameReopensTheCharacterChoiceOnce()
    {
        Host.Start();
        Run("click 0");
        // The first return through the menu reopens the character panel, but leaving the next game
        // with back does not.
        string screen = Run("escape", "click menu");
        Assert.StartsWith("scene 0", screen);
        Assert.Contains("shown: chars", screen);
        Run("click 0");
        Assert.DoesNotContain("chars", Run("escape", "click back"));
    }

    [Fact]
    public void G1_StartLaysALevelWithShooterColoursFromTheBoard()
    {
        PlayerPrefs.SetInt("lvl", 4);
        // Level 4 is saved, and the shooter and next colours both come out as 1, the only colour
        // on this board; the interstitial request is logged before the banner.
        string screen = Play("1111111-");
        Assert.Contains("shown: char0\n", screen);
        Assert.Contains("levelDisplay: 4", screen);
        Assert.EndsWith("shooter 1 next 1 ", screen);
        Assert.Contains("interstitial ad requested\nbanner ad shown", console.ToString());
    }

    [Fact]
    public void G2_TouchAboveTheShooterAimsWithinTheLimits()
    {
        Play();
        // Up-left is 100 left and 100 up of the shooter, so the angle is 135; (0, 140) is about
        // 179 and is clamped to 165, (320, 140) is about 1 and is clamped to 15, and a touch below
        // the shooter leaves 165 in place.
        Assert.Contains("cannon 135", Run("touch " + UpLeft));
        Assert.Contains("cannon 165", Run("drag 0 140"));
        Assert.Contains("cannon 165", Run("drag 300 100"));
        Assert.Contains("cannon 15", Run("drag 320 140"));
        Run("release 320 140", "wait 1");
        Assert.Contains("sound reboundClip", console.ToString());
    }

    [Fact]
    public void G3_ShotReboundsAndParksInTheNearestFreeCell()
    {
        // The shot parks in row 0 at column 3, which is not next to the 3s in columns 0 and 1, so
        // nothing pops and the next colour 2 moves up to the shooter.
        Play("33------", "shooter 3 next 2");
        string screen = Shoot(OffLeftWallToCell03);
        Assert.Contains("sound reboundClip\nsound stickClip", console.ToString());
        Assert.Contains("\n33-3----\n", screen);
        Assert.Contains("shooter 2 ", screen);
    }

    [Fact]
    public void G4_GroupOfThreePopsAndScores()
    {
        Play("11---111");
        // Cell 0,2 joins the two 1s, making three; they score 3, 4 and 5, 12 in all, and the 1s in
        // columns 5 to 7 are not touched.
        string screen = Shoot(AtCell02);
        Assert.Contains("hud 3\nhud 4\nhud 5\nsound destroyGroupClip", console.ToString());
        Assert.Contains("score 12 ", screen);
        Assert.Contains("\n-----111\n", screen);
    }

    [Fact]
    public void G5_BubblesCutFromTheTopFall()
    {
        Play("33------\n 2------", "shooter 3");
        // The three 3s score 12, and the 2 in row 1, column 0 is then left hanging with no link to
        // the top, so it falls and adds 3, giving 15.
        string screen = Shoot(AtCell02);
        Assert.Contains("hud 5\nsound destroyGroupClip\nhud 3\n", console.ToString());
        Assert.Contains("score 15 ", screen);
        Assert.Contains("\n--------\n -------\n", screen);
    }

    [Fact]
    public void G6_CompressorShakesThenDropsOnTheFourthPark()
    {
        Play("11223344");
        // The first park shakes the compressor to y 117.9, and the fourth lowers it by 17.3 to
        // 100.6.
        Assert.Contains("compressor 0,117.9", Shoot(Up));
        Assert.DoesNotContain("compressor 0,117.9", Shoot(Up));
        Shoot(Up);
        Assert.Contains("compressor 0,100.6", Shoot(Up));
    }

    // A group of 8 or more scores 10, 11, ... so one shot into the row of 7 gives 108.
    [Fact]
    public void G7_ClearedBoardRaisesTheLevelAndAddsTheScore()
    {
        PlayerPrefs.SetInt("lvl", 2);
        PlayerPrefs.SetInt("score", 50);
        Play("1111111-");
        // The eight bubbles score 10 through 17, which adds up to 108.
        string screen = Shoot(Up);
        Assert.Contains("hud 10\nhud 11\n", console.ToString());
        Assert.Contains("shown: finish star char0", screen);
        Assert.Contains("header: Level Complete\nscoreLabel: Score 50\nscorePlus: +108\nlvlUpDown: Level up to\nnewLevel: 3", screen);
        Assert.Equal(3, PlayerPrefs.GetInt("lvl"));
        // The saved score 50 plus 108 gives 158, and the level goes from 2 to 3.
        Assert.Equal(158, PlayerPrefs.GetInt("score"));
    }

    string ShootUntilTheLevelEnds(params string[] at)
    {
        string screen = "";
        // Cycles through the aim points for at most 20 shots, stopping as soon as the finish panel
        // shows.
        for (int i = 0; i < 20 && !screen.Contains("finish"); i++) screen = Shoot(at[i % at.Length]);
        return screen;
    }

    [Fact]
    public void G8_BoardReachingTheLastRowLowersTheLevel()
    {
        PlayerPrefs.SetInt("lvl", 2);
        PlayerPrefs.SetInt("score", 100);
        Play("11223344");
        // The lost level takes 12 off the saved 100, leaving 88, and moves the level from 2 down
        // to 1.
        string screen = ShootUntilTheLevelEnds(Up);
        Assert.Contains("lose 2", console.ToString());
        // The shot that loses is not parked behind the finish panel.
        Assert.DoesNotContain("stickClip", console.ToString().Split("lose 2")[1]);
        Assert.Contains("shown: finish char0", screen);
        Assert.Contains("header: Level Failed\nscoreLabel: Score 100\nscorePlus: -12\nlvlUpDown: Level down to\nnewLevel: 1", screen);
        Assert.Equal(88, PlayerPrefs.GetInt("score"));
        Assert.Equal(1, PlayerPrefs.GetInt("lvl"));
    }

    // Shots up and up-left in turn: one lands on a bubble, walks back into the last row and loses as it parks.
    [Fact]
    public void G8_ShotWalkedBackIntoTheLastRowLosesWithoutParking()
    {
        Play("12341234");
        // Up and up-left are fired in turn.
        Assert.Contains("Level Failed", ShootUntilTheLevelEnds(Up, UpLeft));
        Assert.Contains("lose 1", console.ToString());
        Assert.DoesNotContain("stickClip", console.ToString().Split("lose 1")[1]);
    }

    // The last level of the file: a pick from Count - 1 levels never laid it.
    [Fact]
    public void G8_BoardPushedToTheLastRowLosesAndLevelZeroStays()
    {
        // Fails at level 0, so the level shown and saved stays 0.
        Play("55566677");
        Assert.Contains("Level down to\nnewLevel: 0", ShootUntilTheLevelEnds(UpRight));
        Assert.Contains("lose 3", console.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt("lvl"));
    }

    [Fact]
    public void G9_ThirdFinishedLevelAsksForARating()
    {
        // A saved count of 2 becomes 3 on this finish and brings up the prompt; the decline answer
        // is read from the console input, and no interstitial is shown on this finish.
        PlayerPrefs.SetInt("rate", 2);
        Console.SetIn(new StringReader("decline\n"));
        Play("1111111-");
        Shoot(Up);
        Assert.Contains("Like this game?", console.ToString());
        Assert.DoesNotContain("interstitial ad shown", console.ToString());
        Assert.Equal(3, PlayerPrefs.GetInt("rate"));
    }

    [Fact]
    public void G9_RemindRestartsTheRatingCount()
    {
        PlayerPrefs.SetInt("rate", 2);
        // The remind answer puts the count back to 0.
        Console.SetIn(new StringReader("remind\n"));
        Play("1111111-");
        Shoot(Up);
        Assert.Equal(0, PlayerPrefs.GetInt("rate"));
    }

    [Fact]
    public void G10_ContinueLaysANewLevelAndIgnoresTouchesBriefly()
    {
        Play("1111111-");
        Shoot(Up);
        Assert.Contains("interstitial ad shown", console.ToString());
        // The new level resets the score to 0 and the cannon to 90, and a touch made straight
        // after continue leaves the aim unchanged.
        string screen = Run("click continue", "touch " + UpLeft);
        Assert.Contains("score 0 ", screen);
        Assert.Contains("cannon 90", screen);
        Assert.Contains("shooter", screen);
        // By 0.1 s later, touches aim again.
        Assert.Contains("cannon 135", Run("wait 0.1", "touch " + UpLeft));
        Assert.DoesNotContain("finish", Run("wait 0.8"));
    }

    [Fact]
    public void G11_PauseStopsTimeUntilResumedAndEscapeLeaves()
    {
        Play();
        // Escape shows the pause panel with time 0, and touches made while paused do not move the
        // cannon.
        string screen = Run("escape", "touch " + UpLeft);
        Assert.Contains("time 0", screen);
        Assert.Contains("shown: pause", screen);
        Assert.Contains("cannon 90", screen);
        // Right after resume the time is back to 1, but the touch is still ignored until 0.1 s has
        // passed.
        screen = Run("click resume", "touch " + UpLeft);
        Assert.Contains("time 1", screen);
        Assert.DoesNotContain("pause", screen);
        Assert.Contains("cannon 90", screen);
        Assert.Contains("cannon 135", Run("wait 0.1", "touch " + UpLeft));
        // A second escape leaves the paused game for scene 0.
        Assert.StartsWith("scene 0", Run("escape", "escape", "wait 0.1"));
    }

    [Fact]
    public void G12_HintAlternatesWhileTheFinishPanelShows()
    {
        Play("1111111-");
        // No hint shows at first; after 0.5 s it reads tap to continue, and 1 s later it switches
        // to the back key text.
        string screen = Shoot(Up);
        Assert.DoesNotContain("hint", screen);
        Assert.Contains("hint: Tap to continue", Run("wait 0.5"));
        Assert.Contains("hint: Back key to exit", Run("wait 1"));
    }
}
