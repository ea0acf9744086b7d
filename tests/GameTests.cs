/*
 * Drives the game's scripts through Program's commands and Engine frames, then checks dealing,
 * unlocking, matching, timing, scoring and music. Each test gets its own prefs file in the temp
 * folder and loads the start scene. Console output goes to a StringWriter, so played clips can be
 * found as "sound: name" lines. Time moves only through Frames, in 0.25 s steps. Pairs finds
 * matching cards by their front sprite name, so no test depends on how the deal was shuffled.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    readonly StringWriter sound = new StringWriter();

    static gameManager g => gameManager.I;

    public GameTests()
    {
        // PlayerPrefs rereads this file on every call, so a SetInt made before a command takes
        // effect, and no best carries over from another test or from the user's own file.
        PlayerPrefs.file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        // Redirected before Restart, so sounds played while loading are caught too.
        Console.SetOut(sound);
        Restart();
    }

    static void Restart()
    {
        Program.Load("StartScene");
    }

    /// <summary>
    /// Runs seconds × 4 frames: Frames(0.5f) runs two and Frames(30.25f) runs 121.
    /// </summary>
    static void Frames(float seconds)
    {
        for (int i = 0; i < seconds * 4; i++)
        {
            Engine.Frame(0.25f);
        }
    }

    static GameObject Side(int i, string side) => Program.deal[i].transform.Find(side).gameObject;

    static string Face(int i) => Side(i, "front").GetComponent<SpriteRenderer>().sprite.name;

    /// <summary>
    /// Groups deal indices by face, in order of first appearance: faces 1, 0, 1, 0 give [[0, 2],
    /// [1, 3]].
    /// </summary>
    static int[][] Pairs() => Enumerable.Range(0, Program.deal.Count).GroupBy(Face).Select(p => p.ToArray()).ToArray();

    static void Open(params int[] cards)
    {
        foreach (int i in cards)
        {
            Program.Do("open " + i);
        }
    }

    /// <summary>
    /// n pairs cost n tries, and the round ends on the last pair before its wait: easy's 4 pairs
    /// end at 3 × 0.5 = 1.5 s.
    /// </summary>
    static void ClearRound()
    {
        foreach (int[] pair in Pairs())
        {
            Open(pair);
            Frames(0.5f);
        }
    }

    [Fact]
    public void EachLevelDealsTwoOfEachFaceInFourColumns()
    {
        // Normal and hard open only once the level before has a saved best.
        PlayerPrefs.SetInt("easybestScore", 1);
        PlayerPrefs.SetInt("normalbestScore", 1);
        foreach (var (level, rows, bottom) in new[] { ("easy", 2, -2f), ("normal", 3, -2f), ("hard", 4, -3.4f) })
        {
            Restart();
            Program.Do(level);
            Assert.Equal(4 * rows, Program.deal.Count);
            // With at most eight faces each name is one digit, so string order matches the order
            // of Range.
            Assert.Equal(Enumerable.Range(0, 2 * rows).Select(f => f.ToString()), Pairs().Select(p => Face(p[0])).OrderBy(f => f));
            Assert.All(Pairs(), p => Assert.Equal(2, p.Length));
            for (int i = 0; i < 4 * rows; i++)
            {
                // Cards fill column by column: on easy, i = 5 sits at x = 2 × 1.4 − 2.1 = 0.7 and
                // y = 1 × 1.4 − 2 = −0.6.
                Assert.Equal(new Vector3(i / rows * 1.4f - 2.1f, i % rows * 1.4f + bottom, 0), Program.deal[i].transform.position);
            }
        }
    }

    [Fact]
    public void NormalAndHardUnlockOnlyOnceTheLevelBeforeHasABest()
    {
        Program.Do("normal");
        Assert.True(Program.start.isClear.activeSelf);
        PlayerPrefs.SetInt("easybestScore", 1);
        // Hard needs normal's best, so easy's best alone leaves the game on the start screen.
        Program.Do("hard");
        Assert.Equal("StartScene", SceneManager.loaded);
        Program.Do("normal");
        Assert.Equal("MainScene", SceneManager.loaded);

        PlayerPrefs.SetInt("normalbestScore", 1);
        Restart();
        Program.Do("hard");
        Assert.Equal("MainScene", SceneManager.loaded);

        Restart();
        Program.Do("reset");
        Program.Do("normal");
        // After reset a locked normal keeps the start scene loaded, so hard is tried there too and
        // also stays locked.
        Program.Do("hard");
        Assert.Equal("StartScene", SceneManager.loaded);
    }

    [Fact]
    public void OpeningACardShowsItsFrontAndGraysItsBack()
    {
        Program.Do("easy");
        Open(0);
        Assert.True(Side(0, "front").activeSelf);
        Assert.False(Side(0, "back").activeSelf);
        Assert.Equal(Color.gray, Side(0, "back").GetComponent<SpriteRenderer>().color);
        Assert.Contains("sound: flip", sound.ToString());
    }

    [Fact]
    public void AMatchShowsItsTeamNameAndRemovesThePairHalfASecondLater()
    {
        Program.Do("easy");
        int[][] pairs = Pairs();
        // Two different faces first, then half a second for them to close, then the real pair:
        // that is two tries.
        Open(pairs[0][0], pairs[1][0]);
        Frames(0.5f);
        Open(pairs[0]);
        // Face "0" maps to teamName1, and easy deals faces 0 to 3.
        Assert.True(new[] { g.teamName1, g.teamName2, g.teamName3, g.teamName4 }[int.Parse(Face(pairs[0][0]))].activeSelf);
        Assert.False(g.fail.activeSelf);
        Assert.Contains("sound: match", sound.ToString());
        Assert.Equal(2, g.counter);
        Transform cards = GameObject.Find("cards").transform;
        // The pair is still there after 0.25 s and gone after 0.5 s, and removed cards lose their
        // parent.
        Frames(0.25f);
        Assert.Equal(8, cards.childCount);
        Frames(0.25f);
        Assert.Equal(6, cards.childCount);
        Assert.All(pairs[0], i => Assert.Null(Program.deal[i].transform.parent));
    }

    [Fact]
    public void AMismatchShowsFailCostsThreeSecondsAndClosesBoth()
    {
        Program.Do("easy");
        // The first cards of the first two groups have different faces.
        int[] both = { Pairs()[0][0], Pairs()[1][0] };
        Open(both);
        Assert.True(g.fail.activeSelf);
        Assert.Contains("sound: fail_sound", sound.ToString());
        // Do's frames last zero seconds, so the three seconds come from the mismatch alone.
        Assert.Equal(3f, g.time);
        Frames(0.5f);
        Assert.All(both, i => Assert.True(Side(i, "back").activeSelf && !Side(i, "front").activeSelf));
    }

    [Fact]
    public void ALoneOpenCardClosesAfterMoreThanFiveSeconds()
    {
        Program.Do("easy");
        Open(0);
        // The card closes somewhere after 5 s and no later than 6 s.
        Frames(5);
        Assert.True(Side(0, "front").activeSelf);
        Frames(1);
        Assert.True(Side(0, "back").activeSelf);
        Assert.False(Side(0, "front").activeSelf);
    }

    [Fact]
    public void PastThirtySecondsTheRoundEndsWithNoScoreAndTheSavedBest()
    {
        PlayerPrefs.SetInt("easybestScore", 500);
        Program.Do("easy");
        // 120 frames make exactly 30 s and the round goes on; the 121st frame ends it.
        Frames(30);
        Assert.False(g.endBtn.activeSelf);
        Frames(0.25f);
        Assert.True(g.endBtn.activeSelf);
        Assert.Equal("0", g.scoreText.text);
        Assert.Equal("500", g.bestText.text);
        Assert.Equal(500, PlayerPrefs.GetInt("easybestScore"));
        float stopped = g.time;
        // The timer stops once the round has ended.
        Frames(1);
        Assert.Equal(stopped, g.time);
    }

    [Fact]
    public void ClearingTheLastPairSavesTheScoreAsBestAndUnlocksTheNextLevel()
    {
        Program.Do("easy");
        ClearRound();
        // The last pair goes at 1.5 s after 4 tries: 28.5 x 100 - 4.
        Assert.True(g.endBtn.activeSelf);
        Assert.Equal("4", g.countText.text);
        Assert.Equal("2846", g.scoreText.text);
        Assert.Equal("2846", g.bestText.text);
        Assert.Equal(2846, PlayerPrefs.GetInt("easybestScore"));
        Restart();
        Program.Do("normal");
        Assert.Equal("MainScene", SceneManager.loaded);

        // The last pair goes before the pairs matched just before it are removed.
        Restart();
        Program.Do("easy");
        // All pairs open with no time passing: 30 × 100 − 4 = 2996, above the 2846 already saved.
        Open(Pairs().SelectMany(p => p).ToArray());
        Assert.True(g.endBtn.activeSelf);
        Assert.Equal("2996", g.bestText.text);
    }

    [Fact]
    public void TheMusicPlaysFromTheStartAndSpeedsUpPastFifteenSeconds()
    {
        Program.Do("easy");
        Assert.Contains("sound: bgmusic", sound.ToString());
        // Still 1 at exactly 15 s; 1.2 one frame later.
        Frames(15);
        Assert.Equal(1f, Program.music.pitch);
        Frames(0.25f);
        Assert.Equal(1.2f, Program.music.pitch);
    }

    [Fact]
    public void RetryGoesBackToTheStartScene()
    {
        Program.Do("easy");
        Frames(30.25f);
        Program.Do("retry");
        Assert.Equal("StartScene", SceneManager.loaded);
    }

    [Fact]
    public void ShuffleArrayReturnsTheSameValuesShuffledInPlace()
    {
        int[] array = Enumerable.Range(0, 50).ToArray();
        Assert.Same(array, gameManager.ShuffleArray(array));
        Assert.Equal(Enumerable.Range(0, 50), array.OrderBy(v => v));
        // The test fails only if the shuffle leaves all 50 values in place.
        Assert.NotEqual(Enumerable.Range(0, 50), array);
    }

    [Fact]
    public void EachLevelKeepsItsOwnBestAndOnlyAHigherScoreReplacesIt()
    {
        // A timeout with no saved best shows 0.
        Program.Do("easy");
        // 30.25 s ends the round with no pairs cleared.
        Frames(30.25f);
        Assert.Equal("0", g.bestText.text);

        PlayerPrefs.SetInt("easybestScore", 5000);
        Restart();
        Program.Do("easy");
        ClearRound();
        // 2846 is below the saved 5000, so the best stays.
        Assert.Equal("5000", g.bestText.text);

        PlayerPrefs.SetInt("easybestScore", 100);
        Restart();
        Program.Do("easy");
        ClearRound();
        Assert.Equal(2846, PlayerPrefs.GetInt("easybestScore"));

        // Normal ends at 2.5 s after 6 tries, hard at 3.5 s after 8.
        Restart();
        Program.Do("normal");
        ClearRound();
        Restart();
        Program.Do("hard");
        ClearRound();
        Assert.Equal(2846, PlayerPrefs.GetInt("easybestScore"));
        // Normal gives (30 − 2.5) × 100 − 6 = 2744 and hard (30 − 3.5) × 100 − 8 = 2642. Easy's
        // best is untouched by the other levels.
        Assert.Equal(2744, PlayerPrefs.GetInt("normalbestScore"));
        Assert.Equal(2642, PlayerPrefs.GetInt("hardbestScore"));
    }
}
