// The host's part of Unity: builds the objects the game's scene holds, runs frames at a fixed step
// and carries out typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Seconds per frame; each frame advances the clock by this much, so one second of waiting is 50
/// frames.
/// </summary>
public static class Scene
{
    public const float Step = .02f;

    /// <summary>A fresh scene: the stack and rings around point1, the player 4 units short of it.</summary>
    public static void Build()
    {
        // Empties the engine's scene, routines, invokes and clock so a rebuild starts fresh;
        // static fields of the game's own scripts, such as GameController.gameState, are left as
        // they were.
        Engine.Clear();
        var game = new GameObject("GameController").AddComponent<GameController>();
        game.parca = Piece("parca");
        game.parca2 = Piece("parca2");
        // Level data comes from LevelData.json beside the program; IncludeFields lets the
        // serializer fill public fields as well as properties.
        game.levelController = JsonSerializer.Deserialize<LevelController>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "LevelData.json")), new JsonSerializerOptions { IncludeFields = true });

        var platforms = new GameObject("Platforms").AddComponent<PlatformController>();
        platforms.point1 = new GameObject("point1").transform;
        // Positions are local to the parent, so point2 and point3 follow any turn or move of the
        // point before them.
        platforms.point2 = Child("point2", platforms.point1, new Vector3(0, 0, 8));
        platforms.point3 = Child("point3", platforms.point2, new Vector3(0, 0, 8));
        // lastStage sits exactly on point3.
        platforms.lastStage = Child("lastStage", platforms.point3, new Vector3(0, 0, 0)).gameObject;

        var blocks = new GameObject("Blocks").AddComponent<BlockController>();
        blocks.innerCircle = Ring("innerCircle", 1.5f);
        blocks.outerCircle = Ring("outerCircle", 2.5f);

        var player = new GameObject("Player").AddComponent<PlayerController>();
        player.transform.position = new Vector3(0, 5.18f, -4);
        player.ball = new GameObject("ball");
        player.ball.AddComponent<Rigidbody>();
        // Overlap compares half sizes, so against a piece's 1.2-wide box this ball touches only
        // once the centres are under 0.65 apart in x and z.
        player.ball.AddComponent<BoxCollider>().size = new Vector3(.1f, .1f, .1f);
        player.ball.AddComponent<BallScript>();
        // Taken out of the scene, this ball never gets frames itself; Instantiate makes copies,
        // and each copy joins the scene through the GameObject constructor.
        Engine.Prefab(player.ball);

        var ui = new GameObject("UI").AddComponent<UIController>();
        ui.levelText = Text("Level", ui.transform);
        ui.levelPointsText = Text("Stages", ui.transform);
        ui.remainingCountText = Text("Left", ui.transform);
        ui.scoreText = Text("Score 0", ui.transform);
        ui.mainMenu = Text("MENU (play)", ui.transform).gameObject;
        ui.gameOverScreen = Text("GAME OVER (restart)", ui.transform).gameObject;
        // Hidden until a run ends; the menu text starts active.
        ui.gameOverScreen.SetActive(false);
        // A child of the game-over screen, so it counts as hidden whenever that screen is,
        // whatever its own flag says.
        ui.secondChanceButton = Text("SECOND CHANCE (second)", ui.gameOverScreen.transform).gameObject;

        new GameObject("Theme").AddComponent<ThemeController>().background = new GameObject("Background").AddComponent<MeshRenderer>();
        new GameObject("AdvManager").AddComponent<AdvManager>();
    }

    static GameObject Piece(string name)
    {
        var piece = new GameObject(name);
        piece.AddComponent<MeshRenderer>();
        piece.AddComponent<Animation>();
        var box = piece.AddComponent<BoxCollider>();
        box.size = new Vector3(1.2f, .1f, 1.2f);
        // A trigger, so the engine sends a ball that reaches a piece OnTriggerEnter rather than
        // OnCollisionEnter.
        box.isTrigger = true;
        // Like the ball, both pieces serve only as templates for copies.
        Engine.Prefab(piece);
        return piece;
    }

    static Transform Child(string name, Transform parent, Vector3 localPosition)
    {
        var child = new GameObject(name).transform;
        child.SetParent(parent);
        child.localPosition = localPosition;
        return child;
    }

    /// <summary>24 blocks tagged "Engel", 15 degrees apart at the given radius.</summary>
    static Blocks Ring(string name, float radius)
    {
        var ring = new GameObject(name).AddComponent<Blocks>();
        for (int i = 0; i < 24; i++)
        {
            // Each step is 15 degrees, so block 6 lies at 90 degrees: sin 1 and cos 0 put it at
            // (radius, 0, 0), which is (1.5, 0, 0) on the inner ring.
            double angle = i * 15 * Math.PI / 180;
            var block = Child("block" + i, ring.transform, new Vector3((float)Math.Sin(angle) * radius, 0, (float)Math.Cos(angle) * radius));
            block.gameObject.tag = "Engel";
            block.gameObject.AddComponent<BoxCollider>().size = new Vector3(.4f, 1, .4f);
        }
        return ring;
    }

    static Text Text(string text, Transform parent)
    {
        var label = Child(text, parent, new Vector3(0, 0, 0)).gameObject.AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame(Step);
    }

    /// <summary>A button is pressed only while it is on screen.</summary>
    static void Press(GameObject button, Action click)
    {
        // activeInHierarchy means a button under a hidden parent is ignored too, as the
        // second-chance button is while the game-over screen is off.
        if (button.activeInHierarchy)
            click();
    }

    /// <summary>The texts on screen: the active Texts.</summary>
    public static string Screen() => "screen: " + string.Join(" | ", Object.FindObjectsOfType<Text>().Select(t => t.text));

    /// <summary>Carries out one typed command and prints the screen after it.</summary>
    public static void Run(string line)
    {
        // Runs of spaces give no empty words; an empty line leaves no words, FirstOrDefault gives
        // null and the switch falls to the help text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "play":
                Press(UIController.instance.mainMenu, UIController.instance.Play);
                break;
            case "tap":
                // The click counts as down in the next frame only, so exactly one frame is run for
                // the player's Update to see it.
                Input.Click();
                Frames(1);
                break;
            case "wait" when words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                // Rounded to whole frames: wait 0.8 runs 40 frames, and a wait below half a step
                // runs none.
                Frames((int)Math.Round(seconds / Step));
                break;
            // KeyCode defines only Z; any other name fails the guard and falls to the help text.
            case "key" when words.Length > 1 && Enum.TryParse(words[1], out KeyCode key):
                Input.Press(key);
                Frames(1);
                break;
            case "second":
                Press(UIController.instance.secondChanceButton, UIController.instance.SecondChance);
                break;
            case "restart":
                Press(UIController.instance.gameOverScreen, UIController.instance.Restart);
                break;
            default:
                // Also reached when a wait or key guard fails; it returns without printing the
                // screen.
                Console.WriteLine("commands: play, tap, wait SECONDS, key Z, second, restart");
                return;
        }
        // Printed after every accepted command, even when Press ignored a hidden button.
        Console.WriteLine(Screen());
    }
}
