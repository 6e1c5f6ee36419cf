/*
 * Gives each test a fresh engine, Steam client and ice box list, and redirects Console.Out into
 * log so tests can assert on what the game printed. Dispose puts the console back. Because
 * Console.Out and the engine are process-wide, the assembly attribute runs tests one at a time.
 * Load registers a builder for the scene "Test", and the scene runs it on every load, including
 * reloads.
 */
using System;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test is a new run: a fresh engine and Steam client, with the game's log captured.</summary>
public abstract class LevelTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();
    private readonly TextWriter _console = Console.Out;

    protected LevelTest()
    {
        Engine.Reset();
        SteamStandIn.Reset();
        // The ice box list is static and would otherwise keep boxes from an earlier test.
        DestroyIceBox.ClearAutoDestroyIceBox();
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
    }

    protected static void Load(Action build)
    {
        // Registering under the same name each time makes every Load use this builder.
        Engine.AddLevel("Test", build);
        SceneManager.LoadScene("Test");
    }

    /// <summary>An object with this tag, a kinematic body and a small collider.</summary>
    protected static GameObject Toucher(string tag, Vector2 position)
    {
        GameObject toucher = Level.Make(tag, position);
        toucher.tag = tag;
        Level.Body(toucher, RigidbodyType2D.Kinematic);
        Level.Collider(toucher, new Vector2(0.1f, 0.1f));
        return toucher;
    }

    protected static Corpse MakeCorpse(Vector2 position, Corpse.CorpseState state)
    {
        GameObject corpse = Toucher("Corpse", position);
        Corpse component = corpse.AddComponent<Corpse>().Set("_corpsesState", state);
        // The Corpse's rigidbody2D field is assigned here to the body that Toucher created.
        component.rigidbody2D = corpse.GetComponent<Rigidbody2D>();
        return component;
    }

    protected static void RunUntil(Func<bool> condition)
    {
        // The loop stops after 500 frames, so a condition that never holds fails the assert
        // instead of hanging.
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Engine.Frame();
        }
        Assert.True(condition());
    }
}
