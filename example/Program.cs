using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine's part. Registers the level, loads it and runs its frames, printing
/// what the game logs and, as a frame ends, the boxes that broke and the debris left.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Engine.AddLevel("Prison", Level.Build);
        SceneManager.LoadScene("Prison");
        HashSet<DestroyBox> broken = new HashSet<DestroyBox>();
        for (int frame = 1; frame <= 350; frame++)
        {
            Engine.Frame();
            foreach (DestroyBox box in UnityEngine.Object.FindObjectsOfType<DestroyBox>().Where(box => box.isDestroyed && broken.Add(box)))
            {
                int debris = UnityEngine.Object.FindObjectsOfType<SmallBoxPiece>().Count(piece => piece.spriteRenderer.enabled);
                Console.WriteLine("[frame " + frame + "] " + box.gameObject.name + " broke; debris pieces in the air: " + debris);
            }
        }
    }
}
