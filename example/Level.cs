using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the game's objects in code, as a scene file would: objects, components and their
/// serialized fields. The start's level is Build; the tests build their levels from the same parts.
/// </summary>
public static class Level
{
    public const int WallLayer = 8;

    public static GameObject Make(string name, Vector2 position, Transform parent = null)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.transform.localPosition = position;
        return gameObject;
    }

    public static BoxCollider2D Collider(GameObject gameObject, Vector2 size, bool isTrigger = false)
    {
        BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
        collider.size = size;
        collider.isTrigger = isTrigger;
        return collider;
    }

    public static Rigidbody2D Body(GameObject gameObject, RigidbodyType2D bodyType, Vector2 velocity = default(Vector2))
    {
        Rigidbody2D body = gameObject.AddComponent<Rigidbody2D>();
        body.bodyType = bodyType;
        body.velocity = velocity;
        return body;
    }

    public static Prisoner Prisoner(Vector2 position, Vector2 velocity = default(Vector2))
    {
        GameObject prisoner = Make("Prisoner", position);
        prisoner.tag = "Player";
        Body(prisoner, RigidbodyType2D.Kinematic, velocity);
        Collider(prisoner, new Vector2(0.5f, 1));
        return prisoner.AddComponent<Prisoner>();
    }

    /// <summary>The level's narrator, sounds and level manager.</summary>
    public static GameObject Systems()
    {
        GameObject systems = new GameObject("Systems");
        systems.AddComponent<NarratorSystem>()
            .Set("_eventTypes", new List<EventBase.EventType> { EventBase.EventType.BOX_BREAK })
            .Set("_lines", new List<string> { "Narrator: the box gives way under the prisoner." });
        systems.AddComponent<AudioSystem>()
            .Set("_audioSource", systems.AddComponent<AudioSource>())
            .Set("_eventTypes", new List<EventBase.EventType> { EventBase.EventType.BOX_BREAK, EventBase.EventType.BOX_BREAK_ICE, EventBase.EventType.BOX_BREAK_BOTTLE, EventBase.EventType.JG_BREAK })
            .Set("_clips", new List<AudioClip> { new AudioClip { name = "box_break" }, new AudioClip { name = "ice_break" }, new AudioClip { name = "bottle_break" }, new AudioClip { name = "jg_break" } });
        systems.AddComponent<LevelManager>();
        return systems;
    }

    /// <summary>A box with its solid collider, a "Sprite" child and an animator.</summary>
    public static T Box<T>(string name, Vector2 position) where T : Box, new()
    {
        GameObject box = Make(name, position);
        Collider(box, new Vector2(0.64f, 0.64f));
        T component = box.AddComponent<T>();
        component.spriteRenderer = Make("Sprite", Vector2.zero, box.transform).AddComponent<SpriteRenderer>();
        return component.Set("animator", box.AddComponent<Animator>());
    }

    /// <summary>The debris prefab: four pieces around its centre.</summary>
    public static BoxPiece Debris()
    {
        GameObject debris = Engine.MakePrefab(new GameObject("Debris"));
        for (int i = 0; i < 4; i++)
        {
            GameObject piece = Make("Piece", new Vector2(i % 2 == 0 ? -0.16f : 0.16f, i < 2 ? -0.16f : 0.16f), debris.transform);
            SmallBoxPiece smallBoxPiece = piece.AddComponent<SmallBoxPiece>();
            smallBoxPiece.rigidbody2D = Body(piece, RigidbodyType2D.Dynamic);
            smallBoxPiece.spriteRenderer = piece.AddComponent<SpriteRenderer>();
        }
        return debris.AddComponent<BoxPiece>().Set("_destroyDelay", 1f);
    }

    /// <summary>A spawner of spears whose prefab has a "SpearBack" tail and a "SpearTop" tip.</summary>
    public static SpearSpawner SpearSpawner(Vector2 position, float timeInterval)
    {
        GameObject spear = Engine.MakePrefab(new GameObject("Spear"));
        Body(spear, RigidbodyType2D.Kinematic);
        Collider(spear, new Vector2(1, 0.1f));
        Make("SpearBack", new Vector2(-0.5f, 0), spear.transform);
        GameObject top = Make("SpearTop", new Vector2(0.5f, 0), spear.transform);
        Collider(top, new Vector2(0.2f, 0.2f), true);
        top.AddComponent<SpearTop>();
        Spear prefab = spear.AddComponent<Spear>().Set("_whatIsWall", (LayerMask)(1 << WallLayer));
        return Make("SpearSpawner", position).AddComponent<SpearSpawner>()
            .Set("_spearPrefab", prefab)
            .Set("_timeInterval", timeInterval);
    }

    /// <summary>
    /// A floor, a prisoner walking right into a breakable box with a rail and debris, a row of ice
    /// boxes beside it, a spear spawner shooting through a wall, and the level's systems.
    /// </summary>
    public static void Build()
    {
        Systems();
        GameObject steam = new GameObject("Steam");
        steam.AddComponent<SteamManager>();
        steam.AddComponent<SteamStats>();
        Collider(Make("Floor", new Vector2(0, -0.95f)), new Vector2(40, 1));
        Prisoner(new Vector2(-1.2f, 0), new Vector2(0.5f, 0));

        DestroyBox box = Box<DestroyBox>("Box", Vector2.zero)
            .Set("_rail", Body(Make("Rail", new Vector2(0, 0.6f)), RigidbodyType2D.Kinematic))
            .Set("_smallBlockPrefab", Debris());
        box.animator.AddState("Idle", 0);
        box.animator.AddState("DestroyBox", 1f);
        box.animator.AddTransition("StartDestroy", "DestroyBox");
        for (int i = 1; i <= 4; i++)
        {
            Box<DestroyIceBox>("IceBox (" + i + ")", new Vector2(0.64f * i, 0)).Set("_destroyTime", 0.5f);
        }

        SpearSpawner(new Vector2(-6, 3), 2f);
        GameObject wall = Make("Wall", new Vector2(2, 3));
        wall.layer = WallLayer;
        Collider(wall, new Vector2(0.2f, 2));
    }
}
