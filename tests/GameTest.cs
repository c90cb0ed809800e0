using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the game through the start program from a reset engine and its own save
/// folder, reading what the screen or the save holds.
/// </summary>
public abstract class GameTest : IDisposable
{
    static readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "cube-game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Console.SetOut(output);
    }

    /// <summary>Starts at the title; a given save is written first, as an earlier session would have left it.</summary>
    protected void Start(UserData save = null)
    {
        if (save != null)
        {
            Application.persistentDataPath = folder;
            ES2.Save<string>(JsonConvert.SerializeObject(save), "UserData");
        }
        Program.Start(folder);
    }

    /// <summary>Runs commands and returns what they printed.</summary>
    protected string Do(params string[] commands)
    {
        var start = output.GetStringBuilder().Length;
        foreach (var command in commands)
        {
            Program.Execute(command);
        }
        return output.ToString().Substring(start);
    }

    /// <summary>From a fresh start or a save that has seen the intro: title, lobby, welcome dialogue closed.</summary>
    protected void ToLobby(UserData save = null)
    {
        Start(save);
        Do("wait 3");
        for (var i = 0; i < 5 && !Do("click nextButton").Contains("no active button"); i++)
        {
        }
    }

    /// <summary>Opens a stage's panel from the lobby and enters one of its puzzles.</summary>
    protected void EnterPuzzle(int stageId, int index)
    {
        UserManager.Instance.SetLoadingStageId(stageId);
        UserManager.Instance.SetLoadingPuzzleIndex(index);
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
        Do("wait 6");
    }

    protected static T Find<T>(string name = null) where T : Component
    {
        return Object.FindObjectsOfType<T>().FirstOrDefault(c => name == null || c.name == name);
    }

    protected static string TextOf(string name)
    {
        return Find<UnityEngine.UI.Text>(name)?.text;
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(console);
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }
}
