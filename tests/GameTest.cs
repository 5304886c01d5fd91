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
