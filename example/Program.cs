// The host's part: builds the two scenes in code the way the editor's inspector would, runs the
// frames, feeds typed touches, keys and clicks, and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Given to both scenes' GUIManager as lvlKey, so the menu and the game share one key.
    /// </summary>
    const string LevelKey = "lvl";
    /// <summary>
    /// These are the names Screen lists under shown. GameObject.Find returns only active,
    /// undestroyed objects, so a panel appears only while it and its parents are active.
    /// </summary>
    static readonly string[] Panels = { "chars", "1Lock", "2Lock", "3Lock", "finish", "star", "pause", "char0", "char1", "char2", "char3" };

    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        string line;
        // Quit is checked before the next read, so a command that quits still has its screen
        // printed before Main ends. End of input ends it too.
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            Command(line);
            Console.WriteLine(Screen());
        }
    }

    // Registers scene 0 (menu) and scene 1 (game) and runs the first frame of the menu.
    public static void Start()
    {
        // Cleared first so Start can run again. A scene's build index is its place in this list:
        // menu 0, game 1.
        Player.scenes.Clear();
        Player.scenes.Add(Menu);
        Player.scenes.Add(Game);
        // LoadLevel only records the index. The Frame that follows builds the menu and calls its
        // Start methods.
        Application.LoadLevel(0);
        Player.Frame();
    }

    // touch X Y, drag X Y, release X Y (screen pixels), click NAME, escape, wait SECONDS.
    public static void Command(string line)
    {
        // Empty words are dropped, so extra spaces do no harm. An empty or unknown command still
        // runs one frame, while a missing or non-numeric argument throws.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            case "touch":
            case "drag":
            case "release":
                TouchPhase phase = words[0] == "touch" ? TouchPhase.Began : words[0] == "drag" ? TouchPhase.Moved : TouchPhase.Ended;
                // Frame clears Input at its end, so the touch is seen only by the one frame this
                // command runs.
                Input.touches.Add(new Touch { position = new Vector2(float.Parse(words[1]), float.Parse(words[2])), phase = phase });
                break;
            case "click":
                // A tap on a disabled button does nothing.
                GameObject target = GameObject.Find(words[1]);
                // With no UIButton the ?. gives null, which is not false, so plain objects still
                // get the message. Find sees only active objects, so a button on a hidden panel
                // can't be clicked.
                if (target != null && target.GetComponent<UIButton>()?.isEnabled != false) target.SendMessage("OnClick");
                break;
            case "escape":
                Input.keys.Add(KeyCode.Escape);
                break;
            case "wait":
                // Sixty frames a second: wait 0.5 runs 30 frames, while wait 0.005 gives 0.3,
                // rounds to 0 and runs none.
                frames = (int)MathF.Round(float.Parse(words[1]) * 60f);
                break;
        }
        for (int i = 0; i < frames; i++) Player.Frame();
    }

    /// <summary>
    /// Builds the menu scene. Each new GameObject adds itself to Player.objects, and the scene's
    /// Start methods run in the same Frame that calls this.
    /// </summary>
    static void Menu()
    {
        GameObject menu = new GameObject("menu");
        GUIManager gm = menu.AddComponent<GUIManager>();
        TweenControl tweens = menu.AddComponent<TweenControl>();
        GameObject chars = Panel("chars");
        gm.btnList = new List<GameObject>();
        // Buttons 0 to 3 go into btnList. Only 1 to 3 get a lock object, kept in no field and
        // named 1Lock to 3Lock.
        for (int i = 0; i < 4; i++)
        {
            gm.btnList.Add(new GameObject(i.ToString()));
            if (i > 0) new GameObject(i + "Lock");
        }
        gm.lvlKey = LevelKey;
        gm.lvlLabel = Label("lvlLabel");
        gm.requireLabel = Label("requireLabel");
        // Play opens the chars panel directly, and close hands that panel and its own UIButton to
        // TweenControl.
        gm.playBtn = Button("play", _ => chars.SetActive(true));
        Button("close", close => tweens.Control(chars, close.GetComponent<UIButton>()));
        gm.quitBtn = Button("quit", _ => gm.Quit());
        Button("more", _ => gm.More());
        CloudControl cloud = new GameObject("cloud").AddComponent<CloudControl>();
        cloud.basePos = new Vector3(-200f, 200f);
        cloud.moveToPos = new Vector3(203f, 200f);
        // The cloud starts at basePos, and Screen prints its position after every command.
        cloud.transform.position = cloud.basePos;
    }

    /// <summary>
    /// Builds the game scene. One object carries the grid, manager, GUI and tweens, and the rest
    /// are what BubbleManager's fields point to.
    /// </summary>
    static void Game()
    {
        GameObject game = new GameObject("game");
        game.AddComponent<BubbleGrid>();
        BubbleManager bm = game.AddComponent<BubbleManager>();
        GUIManager gm = game.AddComponent<GUIManager>();
        TweenControl tweens = game.AddComponent<TweenControl>();
        gm.btnList = new List<GameObject>();
        gm.lvlKey = LevelKey;
        gm.lvlLabel = Label("lvlLabel");
        gm.quitBtn = new GameObject("quit");

        bm.ball = new GameObject("ball");
        bm.ball.AddComponent<SpriteRenderer>();
        bm.ball.AddComponent<Bubble>();
        // Inactive, so its Bubble gets no Start or Update and Screen leaves it out.
        bm.ball.SetActive(false);
        bm.compressor = new GameObject("compressor");
        // Kept in no field; Screen finds it by name to print the cannon angle.
        new GameObject("head");
        bm.charList = Enumerable.Range(0, 4).Select(i => new GameObject("char" + i)).ToList();
        // Every public AudioClip and Sprite field of BubbleManager gets an empty asset named after
        // the field, so a played sound prints under that field's name.
        foreach (FieldInfo field in typeof(BubbleManager).GetFields())
        {
            if (field.FieldType == typeof(AudioClip)) field.SetValue(bm, new AudioClip { name = field.Name });
            if (field.FieldType == typeof(Sprite)) field.SetValue(bm, new Sprite { name = field.Name });
        }
        GameObject hud = new GameObject("hud");
        bm.followTarget = hud.AddComponent<UIFollowTarget>();
        bm.hudText = hud.AddComponent<HUDText>();
        bm.levelDisplay = Label("levelDisplay");

        // Children of finish are inactive in the hierarchy while finish is hidden, whatever their
        // own flag says.
        GameObject finish = bm.lvlFinish = Panel("finish");
        bm.star = Panel("star", finish);
        bm.header = Label("header", finish);
        bm.scoreLabel = Label("scoreLabel", finish);
        bm.scorePlus = Label("scorePlus", finish);
        bm.lvlUpDown = Label("lvlUpDown", finish);
        bm.lvlLabel = Label("newLevel", finish);
        UILabel hint = Label("hint", finish);
        TweenColor hintTween = hint.gameObject.AddComponent<TweenColor>();
        // When the hint's colour tween ends, gm.TweenHack receives the tween and the label.
        hintTween.onFinished = () => gm.TweenHack(hintTween, hint);
        bm.play = finish.AddComponent<UIPlayTween>();
        // Points UIPlayTween at the hint, so Play starts the hint's TweenColor.
        bm.play.tweenTarget = hint.gameObject;
        Button("continue", button =>
        {
            // The next level is loaded before the finish panel goes to TweenControl.
            bm.LoadNextLevel();
            tweens.Control(finish, button.GetComponent<UIButton>());
        }, finish);

        GameObject pause = bm.pauseMenu = Panel("pause");
        Button("resume", _ => gm.Unpause(pause), pause);
        Button("menu", _ => gm.Menu(), pause);
        Button("back", _ => gm.Back(), pause);
    }

    static GameObject Make(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        // Only the parent link is set; positions stay world positions.
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    static GameObject Panel(string name, GameObject parent = null)
    {
        GameObject panel = Make(name, parent);
        panel.SetActive(false);
        return panel;
    }

    static UILabel Label(string name, GameObject parent = null)
    {
        return Make(name, parent).AddComponent<UILabel>();
    }

    static GameObject Button(string name, Action<GameObject> onClick, GameObject parent = null)
    {
        GameObject button = Make(name, parent);
        button.AddComponent<UIButton>();
        // The listener's OnClick, reached through SendMessage, calls onClick with the button
        // itself.
        UIEventListener.Get(button).onClick = onClick;
        return button;
    }

    // The scene as a player would see it: panels, disabled buttons, labels, the grid with the
    // shooter and next bubble, score, cannon angle, cloud and compressor.
    public static string Screen()
    {
        // Only objects active in the hierarchy are described.
        List<GameObject> active = Player.objects.FindAll(o => o.activeInHierarchy);
        string text = "scene " + Application.loadedLevel + "  time " + Time.timeScale;
        foreach (GameObject o in active)
        {
            Vector3 p = o.transform.position;
            // The cannon angle is the head's z rotation plus 90, so a z of 0 prints cannon 90.
            if (o.name == "head") text += "  cannon " + MathF.Round(o.transform.rotation.eulerAngles.z + 90f);
            // x is rounded to a whole pixel and y to one decimal.
            if (o.name == "cloud" || o.name == "compressor") text += "  " + o.name + " " + MathF.Round(p.x) + "," + MathF.Round(p.y, 1);
            if (o.GetComponent<BubbleManager>() != null) text += "  score " + o.GetComponent<BubbleManager>().score;
        }
        text += "\nshown:" + string.Concat(Panels.Where(n => GameObject.Find(n) != null).Select(n => " " + n));
        text += "\ndisabled:" + string.Concat(active.Where(o => o.GetComponent<UIButton>()?.isEnabled == false).Select(o => " " + o.name));
        // Labels with empty text are left out.
        foreach (UILabel label in active.Select(o => o.GetComponent<UILabel>()).Where(l => l != null && l.text != ""))
        {
            text += "\n" + label.gameObject.name + ": " + label.text;
        }
        BubbleGrid grid = GameObject.Find("game")?.GetComponent<BubbleGrid>();
        if (grid == null) return text;
        List<Bubble> held = new List<Bubble>();
        for (int row = 0; row < G.rows; row++)
        {
            // Odd rows are indented one space and are one cell shorter, as their cells sit a
            // radius to the right: 8 cells on even rows, 7 on odd ones.
            text += row % 2 == 0 ? "\n" : "\n ";
            for (int col = 0; col < G.cols - row % 2; col++)
            {
                Bubble bubble = grid.Get(row, col);
                // Every grid cell read is kept, nulls included, so parked bubbles are not listed
                // again below.
                held.Add(bubble);
                text += bubble == null ? "-" : ((int)bubble.type).ToString();
            }
        }
        text += "\n";
        foreach (Bubble bubble in active.Select(o => o.GetComponent<Bubble>()).Where(b => b != null && !held.Contains(b)))
        {
            // Bubbles with a FallEffect are falling and are skipped. A scale below 1 marks the
            // next bubble, and any other scale the shooter.
            if (bubble.GetComponent<FallEffect>() == null) text += (bubble.transform.localScale.x < 1f ? "next " : "shooter ") + (int)bubble.type + " ";
        }
        return text;
    }
}
