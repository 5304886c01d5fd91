using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Every test starts from a reset engine with the player's two scenes registered.
public abstract class GameTest
{
    protected GameTest()
    {
        Host.Reset();
        Program.RegisterScenes();
    }

    /// Starts the game as the player does, up to the level map.
    protected static void StartGame()
    {
        Host.LoadScene(Program.FIRST_SCENE);
        Host.Run(0.5f);
    }

    /// Clicks a button as the player does and lets its click animation end.
    protected static void Click(string name)
    {
        Assert.True(Host.Click(name), "no button " + name);
        Host.Run(0.3f);
    }

    /// Starts the game and plays the level from the map until the first bubble can be shot.
    protected static GameView PlayLevel(int level)
    {
        StartGame();
        PrefsHelper.Instance.UnlockLevel(level);
        Object.FindObjectOfType<MapScrollRectController>().SetLimitValue(0);
        Click("Level" + (level + 1));
        Host.Run(4f);
        return Object.FindObjectOfType<GameView>();
    }

    /// Runs a command line as the player reads it.
    protected static void Command(string line)
    {
        Assert.True(Program.Run(line.Split(' ')));
    }

    /// The screen pixel showing a world point.
    protected static Vector2 Screen(Vector3 world)
    {
        return new Vector2((world.x + 5.4f) * 100, (world.y + 9.6f) * 100);
    }

    protected static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}

/// Small levels written in the tests: a row is cells split by spaces, "_" empty, letters colours
/// (R B G Y P O), "*" chain, "~" water, "s" stone, "d" diamond, "%" slime.
public static class TestLevel
{
    public static LevelModel Make(int moves, params string[] rows)
    {
        var level = ScriptableObject.CreateInstance<LevelModel>();
        level.moves = moves;
        level.stars = new[] { 10, 20, 30 };
        level.stagedBubbles = rows.SelectMany(r => r.Split(' ')).Select(Cell).ToArray();
        return level;
    }

    static BubbleModel Cell(string token)
    {
        if (token == "_") return null;
        return new BubbleModel
        {
            colors = token.Where(char.IsUpper).Select(c => (BubbleModel.Color)"_BGRYPO".IndexOf(c)).ToArray(),
            specialEffectTypes = token.Where(c => !char.IsUpper(c)).Select(c => (BubbleModel.SpecialEffectType)"_*%sd~".IndexOf(c)).ToArray(),
        };
    }

    /// Plays the level in the game view as GameView.PlayLevel does, until the first bubble can be shot.
    public static void Play(GameView view, LevelModel level)
    {
        view.ClearBubbles();
        view.emitter.InitParam();
        GameScoreManager.Instance.FixStarPos(level.stars);
        view.LoadLevel(level);
        view.StartGame(true);
        Host.Run(3f);
    }

    /// Gives the emitter's first bubble this colour, as GameView.ChangeBubbleColor does for the next ones.
    public static void SetFirstColor(GameView view, BubbleModel.Color color)
    {
        var first = view.emitter.firstBubble;
        first.bubbleModel.colors[0] = color;
        first.GetComponentInChildren<ColorBubble>().SetColors(first.bubbleModel.colors);
    }

    public static List<Bubble> Bubbles(GameView view)
    {
        return view._bubbleRows.SelectMany(r => r.bubbles).Where(b => b != null).ToList();
    }

    /// A finger down aiming at the world point, lifted the next frame, then the shot's flight and its effects.
    public static void Shoot(Vector3 target, float seconds = 2f)
    {
        Host.Tap(new Vector2((target.x + 5.4f) * 100, (target.y + 9.6f) * 100));
        Host.Run(seconds);
    }
}
