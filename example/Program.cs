// The console example plays the engine's part: it builds the two scenes and the card prefab on
// the stand-in engine, runs the frames on the real clock, draws the screen as text and turns
// typed commands into clicks.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // Made before any scene is loaded, so the prefab stays out of every scene.
    public static GameObject prefab = Card();
    public static difficulty start;
    public static AudioSource music;
    // The cards in the order gameManager dealt them: a card's label is its place here.
    public static List<GameObject> deal = new List<GameObject>();

    /// <summary>
    /// Registers the scene builders by name; SceneManager.LoadScene throws ArgumentException for
    /// any name missing from this table. Static field initializers run before this body, so prefab
    /// is built while Engine.scene is still null.
    /// </summary>
    static Program()
    {
        SceneManager.scenes["StartScene"] = StartScene;
        SceneManager.scenes["MainScene"] = MainScene;
    }

    /// <summary>
    /// Each typed line first catches the engine up on the real time spent waiting for it, then
    /// applies the command, so timers run before the click lands. The loop ends at end of input or
    /// on "quit", spaces around it allowed.
    /// </summary>
    static void Main()
    {
        Load("StartScene");
        Console.WriteLine(Screen());
        var clock = Stopwatch.StartNew();
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            // The gap is split into frames of at most 0.1 s: 0.25 s runs frames of 0.1, 0.1 and
            // about 0.05. A zero gap runs no frame.
            for (double t = clock.Elapsed.TotalSeconds; t > 0; t -= 0.1)
            {
                Engine.Frame((float)Math.Min(t, 0.1));
            }
            // Restarted after catching up, so the next line counts only the time since this one.
            clock.Restart();
            Do(line);
            Console.WriteLine(Screen());
        }
    }

    /// <summary>
    /// Instantiate points fields that refer inside the original at the copy's own parts, so ani and
    /// audioSource of each dealt card are that card's own components. The flip clip lies outside
    /// and stays shared. Do and Cell find the sides by name.
    /// </summary>
    static GameObject Card()
    {
        var go = new GameObject("card");
        card c = go.AddComponent<card>();
        c.ani = go.AddComponent<Animator>();
        c.audioSource = go.AddComponent<AudioSource>();
        c.flip = new AudioClip { name = "flip" };
        foreach (string side in new[] { "front", "back" })
        {
            var s = new GameObject(side);
            s.AddComponent<SpriteRenderer>();
            // A fresh card shows its back, which is what Do requires before it opens a card.
            s.SetActive(side == "back");
            s.transform.parent = go.transform;
        }
        return go;
    }

    /// <summary>
    /// Starts inactive; Screen and the tests read activeSelf to see whether the game has shown it.
    /// </summary>
    static GameObject Hidden(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static Text Label(string name)
    {
        return new GameObject(name).AddComponent<Text>();
    }

    /// <summary>
    /// Runs at the end of a frame, after Engine has replaced the scene list, so these objects land
    /// in the new scene. start is replaced on every load of the start scene.
    /// </summary>
    static void StartScene()
    {
        start = new GameObject("difficulty").AddComponent<difficulty>();
        start.isClear = Hidden("isClear");
    }

    static void MainScene()
    {
        // An empty, active parent: Run finds it by name and reads its children as the deal.
        new GameObject("cards");
        gameManager g = new GameObject("gameManager").AddComponent<gameManager>();
        g.card = prefab;
        g.timeText = Label("timeText");
        g.countText = Label("countText");
        g.scoreText = Label("scoreText");
        g.losetimeText = Label("losetimeText");
        g.bestText = Label("bestText");
        g.teamName1 = Hidden("teamName1");
        g.teamName2 = Hidden("teamName2");
        g.teamName3 = Hidden("teamName3");
        g.teamName4 = Hidden("teamName4");
        g.teamName5 = Hidden("teamName5");
        g.teamName6 = Hidden("teamName6");
        g.fail = Hidden("fail");
        g.endBtn = Hidden("endBtn");
        g.endBtn.AddComponent<endText>();
        g.audioSource = g.gameObject.AddComponent<AudioSource>();
        g.match = new AudioClip { name = "match" };
        g.fail_sound = new AudioClip { name = "fail_sound" };
        audioManager a = new GameObject("audioManager").AddComponent<audioManager>();
        // Kept so Screen can print the pitch and the tests can check it.
        music = a.audioSource = a.gameObject.AddComponent<AudioSource>();
        a.bgmusic = new AudioClip { name = "bgmusic" };
    }

    /// <summary>
    /// LoadScene only records the next scene, and Run's frames build it. An unknown name throws
    /// before any frame runs.
    /// </summary>
    public static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Run();
    }

    // Runs a frame; where it loads a scene, one more, in which the scene starts and deals.
    static void Run()
    {
        // Frame(0) adds nothing to the engine clock, so loading moves no Invoke timer. Only the
        // second frame runs Awake and Start on the new scene's objects.
        string before = SceneManager.loaded;
        Engine.Frame(0);
        if (SceneManager.loaded != before)
        {
            Engine.Frame(0);
            if (SceneManager.loaded == "MainScene")
            {
                Transform cards = GameObject.Find("cards").transform;
                // A snapshot: cards removed later stay in deal with a null parent, so labels never
                // shift, and Do and Cell check the parent.
                deal = Enumerable.Range(0, cards.childCount).Select(i => cards.GetChild(i).gameObject).ToList();
            }
        }
    }

    /// <summary>
    /// Splitting drops empty entries, so "  open   3 " becomes "open 3". The when guards tie each
    /// command to its scene. A command typed in the wrong scene falls through to the help text. Run
    /// always follows, so a scene load started by a command is complete when Do returns.
    /// </summary>
    public static void Do(string line)
    {
        bool onStart = SceneManager.loaded == "StartScene";
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (string.Join(" ", words))
        {
            case "":
                break;
            case "easy" when onStart:
                start.easy();
                break;
            case "normal" when onStart:
                start.normal();
                break;
            case "hard" when onStart:
                start.hard();
                break;
            case "reset" when onStart:
                start.Reset();
                break;
            case "retry" when !onStart:
                // Ignored until the round has ended and endBtn is active.
                if (gameManager.I.endBtn.activeSelf)
                {
                    gameManager.I.endBtn.GetComponent<endText>().retryGame();
                }
                break;
            default:
                // "open 9" on an 8-card deal, "open -1" or "open x" all print the help.
                if (!onStart && words.Length == 2 && words[0] == "open" && int.TryParse(words[1], out int n) && n >= 0 && n < deal.Count)
                {
                    // The back takes the click, so a card opens only while its back shows.
                    if (deal[n].transform.parent != null && deal[n].transform.Find("back").gameObject.activeSelf)
                    {
                        deal[n].GetComponent<card>().openCard();
                    }
                }
                else
                {
                    Console.WriteLine("commands: easy, normal, hard, reset on the start screen; open N, retry in the game; quit");
                }
                break;
        }
        Run();
    }

    public static string Screen()
    {
        var s = new StringBuilder(SceneManager.loaded + "\n");
        if (SceneManager.loaded == "StartScene")
        {
            s.Append("[easy] [normal] [hard] [reset]\n");
            return s + (start.isClear.activeSelf ? "isClear: clear the level before first\n" : "");
        }
        gameManager g = gameManager.I;
        s.Append("time " + g.timeText.text + "\n");
        // Removed cards keep their place in deal, so the rows and columns stay the same as pairs
        // go, and their cells turn blank. With four x values and two y values the grid is 4 by 2.
        IEnumerable<float> xs = deal.Select(c => c.transform.position.x).Distinct().OrderBy(x => x);
        foreach (float y in deal.Select(c => c.transform.position.y).Distinct().OrderByDescending(y => y))
        {
            s.Append(string.Concat(xs.Select(x => Cell(deal.FindIndex(c => c.transform.position == new Vector3(x, y, 0))))) + "\n");
        }
        // Only the first active object is named, in this order, with fail last.
        GameObject shown = new[] { g.teamName1, g.teamName2, g.teamName3, g.teamName4, g.teamName5, g.teamName6, g.fail }.FirstOrDefault(o => o.activeSelf);
        s.Append((shown == null ? "" : shown.name + "   ") + "music pitch " + music.pitch + "\n");
        if (g.endBtn.activeSelf)
        {
            s.Append($"tries {g.countText.text}  time left {g.losetimeText.text}  score {g.scoreText.text}  best {g.bestText.text}\n[retry]\n");
        }
        return s.ToString();
    }

    // A card's label and face: its sprite while the front shows, ? on a white back, # on a gray one.
    static string Cell(int i)
    {
        if (i < 0 || deal[i].transform.parent == null)
        {
            return "       ";
        }
        Transform t = deal[i].transform;
        string face = t.Find("front").gameObject.activeSelf ? t.Find("front").GetComponent<SpriteRenderer>().sprite.name
            : t.Find("back").GetComponent<SpriteRenderer>().color == Color.gray ? "#" : "?";
        // Both parts are padded to three characters, making seven in all to match the blank cell:
        // index 5 with face 2 prints "  5:2  ".
        return $"{i,3}:{face,-3}";
    }
}
