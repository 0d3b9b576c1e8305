// Drives the scenes through the player's own commands, one test at a time: the engine's state is
// global.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class PlayerTest : IDisposable
{
    protected readonly StringWriter Output = new StringWriter();
    protected readonly Session Player;
    protected readonly string Saves = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));

    protected PlayerTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Saves);
        Player = new Session(Output);
    }

    /// <summary>Starts the scene with the rolls fixed.</summary>
    protected void Start(string scene, int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        Player.Start(scene);
    }

    /// <summary>A new game as a new user starts it: named, created, and the opening played to 木屋.</summary>
    protected string NewGame(string name = "甲", int seed = 1)
    {
        Start("MainGame", seed);
        return Run("type PanelStart/4 " + name, "call StartName", "call StartConfim", "var 1 游戏开始结束", "call FlowEnd");
    }

    protected GameManager Game => (GameManager)Player.Script();

    /// <summary>How many of the item the bag holds.</summary>
    protected int Held(string item) => Game.saveData.Item.Where(i => i.Name == item).Sum(i => i.Num);

    /// <summary>Runs the commands and returns what the player printed for them.</summary>
    protected string Run(params string[] lines)
    {
        int from = Output.GetStringBuilder().Length;
        foreach (string line in lines)
        {
            Player.Run(line);
        }
        return Output.ToString().Substring(from);
    }

    public void Dispose()
    {
        Assert.Equal(0, PlayerLoop.Exceptions);
        if (Directory.Exists(Saves))
        {
            Directory.Delete(Saves, true);
        }
    }
}
