/*
 * Checks the game's box behaviours by building small scenes and running frames: boxes that break
 * when touched, ice and fire that spread to neighbours, boxes that reappear, and the debris and
 * effects they spawn. Each test fills its local references inside the lambda given to Load, using
 * the Level helpers and setting fields by name through Set. It then moves time on with
 * Engine.Frame or Engine.Run and asserts on the boxes' public flags and on the text in log, where
 * a played clip shows as "[sound] " and its name.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Level;

public class BoxTests : LevelTest
{
    [Fact]
    public void A_box_the_prisoner_touches_breaks_after_its_destroy_time()
    {
        DestroyBox box = null;
        Prisoner prisoner = null;
        Rigidbody2D rail = null;
        Load(() =>
        {
            Systems();
            prisoner = Prisoner(new Vector2(-0.5f, 0));
            rail = Body(Make("Rail", new Vector2(0, 1)), RigidbodyType2D.Kinematic);
            box = Box<DestroyBox>("Box", Vector2.zero)
                .Set("_destroyTime", 0.5f).Set("_rail", rail).Set("_smallBlockPrefab", Debris());
        });
        // Notes whether the sprite ever left its resting local position during the countdown; any
        // change counts, since Vector3 != compares exactly here.
        bool shook = false;
        for (int i = 0; i < 20; i++)
        {
            Engine.Frame();
            shook |= box.spriteRenderer.transform.localPosition != Vector3.zero;
        }
        // After 20 frames the break has begun and the sprite has shaken, but the 0.5 destroy time
        // has not run out, so the box still stands under the prisoner.
        Assert.True(box.isStartDestroy && shook && !box.isDestroyed);
        Assert.Contains(box.gameObject, prisoner.StandOnObject);

        // Ten more frames pass the destroy time: the box spawns a clone of the debris prefab,
        // turns the kinematic rail above it dynamic, leaves the prisoner's list of ground objects
        // and switches off its sprite object and collider.
        Engine.Run(10);
        Assert.True(box.isDestroyed);
        Assert.Equal("Debris(Clone)", Object.FindObjectOfType<BoxPiece>().gameObject.name);
        Assert.Equal(RigidbodyType2D.Dynamic, rail.bodyType);
        Assert.DoesNotContain(box.gameObject, prisoner.StandOnObject);
        Assert.False(box.spriteRenderer.gameObject.activeSelf);
        Assert.False(box.collider2D.enabled);
        Assert.Contains("Narrator: the box gives way under the prisoner.", log.ToString());
        Assert.Contains("[sound] box_break", log.ToString());
    }

    /// <summary>
    /// Each row puts a toucher with the tag 0.3 to the right of the box; the first five keep a
    /// trigger distance of 10 so only the tag decides, and the last keeps Player with 0.2, less
    /// than the 0.3 gap, so distance alone stops the break.
    /// </summary>
    [Theory]
    [InlineData("Player", 10f, true)]
    [InlineData("Corpse", 10f, true)]
    [InlineData("SnowBall", 10f, true)]
    [InlineData("Wood", 10f, true)]
    [InlineData("Untagged", 10f, false)]
    [InlineData("Player", 0.2f, false)]
    public void Only_the_listed_tags_nearer_than_the_trigger_distance_start_a_break(string tag, float triggerDistance, bool starts)
    {
        DestroyBox box = null;
        Load(() =>
        {
            Systems();
            Toucher(tag, new Vector2(0.3f, 0));
            box = Box<DestroyBox>("Box", Vector2.zero).Set("_triggerDistance", triggerDistance);
        });
        Engine.Run(2);
        Assert.Equal(starts, box.isStartDestroy);
    }

    [Fact]
    public void A_box_records_the_velocity_of_the_step_before_unless_its_time_log_is_loading()
    {
        AutoDestroyBox box = null, loading = null;
        Load(() =>
        {
            Systems();
            box = Box<AutoDestroyBox>("Box", Vector2.zero);
            loading = Box<AutoDestroyBox>("Loading", new Vector2(3, 0));
            // The second box gets a BoxTimeLog in its loading state as its time log; the last
            // asserts show this stops both its velocity record and its countdown.
            loading.Set("_timeLog", loading.gameObject.AddComponent<BoxTimeLog>().Set("_isLoad", true));
            Body(box.gameObject, RigidbodyType2D.Dynamic);
            Body(loading.gameObject, RigidbodyType2D.Dynamic);
        });
        Engine.Run(5);
        Vector2 before = box.GetComponent<Rigidbody2D>().velocity;
        // One frame after measuring, the recorded velocity must equal the velocity from before
        // that frame, so each step stores the previous step's value; the fall makes y negative, so
        // the check cannot pass on zeros.
        Engine.Frame();
        Assert.Equal(before.y, box.Get_preVelocity().y);
        Assert.True(before.y < 0);

        loading.TriggerAutoDestroyBox();
        // Triggered and run 200 frames, the loading box starts its break, but its recorded
        // velocity and destroy timer stay at 0, so it never breaks.
        Engine.Run(200);
        Assert.Equal(0, loading.Get_preVelocity().y);
        Assert.True(loading.isStartDestroy);
        Assert.False(loading.isDestroyed);
        Assert.Equal(0, loading.destroyTimer);
    }

    [Fact]
    public void An_auto_destroy_box_breaks_when_triggered_with_no_contact()
    {
        AutoDestroyBox box = null;
        Load(() =>
        {
            Systems();
            box = Box<AutoDestroyBox>("Box", Vector2.zero).Set("_destroyTime", 0.2f).Set("_delay", 0.2f);
        });
        // Twenty untouched frames start nothing, so this box waits for TriggerAutoDestroyBox;
        // after it, 9 frames are still too few, and 15 more cover the 0.2 delay and the 0.2
        // destroy time.
        Engine.Run(20);
        Assert.False(box.isStartDestroy);
        box.TriggerAutoDestroyBox();
        Engine.Run(9);
        Assert.False(box.isStartDestroy);
        Engine.Run(15);
        Assert.True(box.isDestroyed);
    }

    [Fact]
    public void A_breaking_ice_box_ripples_to_its_direct_neighbours_only()
    {
        DestroyIceBox[,] grid = new DestroyIceBox[3, 3];
        Load(() =>
        {
            Systems();
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    // Boxes sit 0.64 apart, so the Wood toucher at (0.64, 0.64) is on the centre
                    // box, grid[1, 1].
                    grid[x, y] = Box<DestroyIceBox>("IceBox (" + x + ", " + y + ")", new Vector2(0.64f * x, 0.64f * y));
                }
            }
            grid[2, 1].Set("_soundType", false);
            Toucher("Wood", new Vector2(0.64f, 0.64f));
        });
        Engine.Frame();
        DestroyIceBox centre = grid[1, 1];
        DestroyIceBox[] direct = { grid[0, 1], grid[2, 1], grid[1, 0], grid[1, 2] };
        DestroyIceBox[] diagonal = { grid[0, 0], grid[2, 0], grid[0, 2], grid[2, 2] };
        // One frame starts the centre box and marks only its four edge neighbours as checked,
        // without starting them; the corner boxes stay unchecked.
        Assert.True(centre.isStartDestroy);
        Assert.All(direct, box => Assert.True(box.isChecked && !box.isStartDestroy));
        Assert.All(diagonal, box => Assert.False(box.isChecked));

        // Each 41-frame wait moves the break one ring out: the edge boxes start and check the
        // corner boxes, each of which shares an edge with two of them, and the next wait starts
        // the corners.
        Engine.Run(41);
        Assert.All(direct, box => Assert.True(box.isStartDestroy));
        Assert.All(diagonal, box => Assert.True(box.isChecked && !box.isStartDestroy));
        Assert.Contains("[sound] ice_break", log.ToString());
        Assert.Contains("[sound] bottle_break", log.ToString());
        Engine.Run(41);
        Assert.All(diagonal, box => Assert.True(box.isStartDestroy));
    }

    [Fact]
    public void A_broken_ground_ice_box_hides_its_ground_checker()
    {
        DestroyIceBox_S2_B box = null;
        Load(() =>
        {
            Systems();
            box = Box<DestroyIceBox_S2_B>("IceBox", Vector2.zero).Set("_destroyTime", 0.2f);
            box.groundChecker = Make("GroundChecker", new Vector2(0, 0.4f), box.transform).AddComponent<GroundChecker>();
            Toucher("Player", Vector2.zero);
        });
        Engine.Run(15);
        Assert.True(box.isDestroyed);
        Assert.False(box.groundChecker.gameObject.activeSelf);
    }

    [Fact]
    public void Only_a_burning_corpse_lights_an_inflammable_box_and_the_fire_chains()
    {
        InflammableBox lit = null, chained = null, cold = null;
        Load(() =>
        {
            Systems();
            lit = Box<InflammableBox>("Lit", Vector2.zero);
            chained = Box<InflammableBox>("Chained", new Vector2(0.64f, 0));
            cold = Box<InflammableBox>("Cold", new Vector2(5, 0));
            MakeCorpse(new Vector2(-0.3f, 0), Corpse.CorpseState.FIRE_RUN);
            MakeCorpse(new Vector2(4.7f, 0), Corpse.CorpseState.NORMAL);
            Toucher("Player", new Vector2(5.3f, 0));
        });
        // Only the corpse at -0.3 burns; the box at 5 has a normal corpse 0.3 to its left and a
        // Player 0.3 to its right, and stays unlit while the fire passes to the box 0.64 from the
        // first.
        Engine.Frame();
        Assert.True(lit.isStartDestroy);
        Assert.True(chained.isChecked);
        Assert.False(cold.isStartDestroy);

        Engine.Run(41);
        Assert.True(chained.isStartDestroy);
        Assert.False(cold.isStartDestroy);
    }

    [Fact]
    public void A_broken_shadow_box_keeps_its_sprite_in_the_shadow_material_and_plays_only_its_sound()
    {
        DestroyBox_S3 box = null;
        Material shadow = new Material(new Shader { name = "Shadow" });
        Load(() =>
        {
            Systems();
            box = Box<DestroyBox_S3>("Box", Vector2.zero).Set("_destroyTime", 0.2f);
            box.shadowMaterial = shadow;
            Collider(box.gameObject, Vector2.one, true);
            box.sfPolygon = box.gameObject.AddComponent<SFPolygon>();
            Toucher("Player", Vector2.zero);
        });
        Engine.Run(15);
        Assert.True(box.isDestroyed);
        // Unlike the plain DestroyBox, whose sprite object is switched off when broken, this box
        // keeps its sprite shown with the shadow material on it.
        Assert.Same(shadow, box.spriteRenderer.material);
        Assert.True(box.spriteRenderer.gameObject.activeSelf);
        Assert.False(box.collider2D.enabled || box.trigger2D.enabled || box.sfPolygon.enabled);
        // Trim and Equal require this sound to be the only line logged, so no box_break sound or
        // narration goes with it.
        Assert.Equal("[sound] jg_break", log.ToString().Trim());
    }

    [Fact]
    public void A_birth_box_appears_after_its_delay_once_the_player_has_left_and_pauses_while_the_player_is_back()
    {
        BirthBox box = null;
        Prisoner prisoner = null;
        Load(() =>
        {
            Systems();
            box = Box<BirthBox>("BirthBox", Vector2.zero).Set("delayTime", 0.2f);
            box.GetComponent<BoxCollider2D>().enabled = false;
            Collider(box.gameObject, Vector2.one, true);
            prisoner = Prisoner(Vector2.zero);
        });
        Engine.Frame();
        prisoner.transform.position = new Vector2(3, 0);
        Engine.Run(5);
        Assert.True(box.isStarted);
        // With the prisoner back on the spot for 30 frames the collider stays off, so the wait
        // does not run while the player is there.
        prisoner.transform.position = Vector2.zero;
        Engine.Run(30);
        Assert.False(box.collider2D.enabled);

        // Once the prisoner leaves again the collider comes on after more than four and at most
        // eight frames, with the animator then in its DestroyBox state.
        prisoner.transform.position = new Vector2(3, 0);
        Engine.Run(4);
        Assert.False(box.collider2D.enabled);
        Engine.Run(4);
        Assert.True(box.collider2D.enabled);
        Assert.True(box.animator.GetCurrentAnimatorStateInfo(0).IsName("DestroyBox"));
    }

    [Fact]
    public void Debris_is_a_turned_copy_whose_pieces_fly_outward_then_hide_and_stop()
    {
        BoxPiece prefab = null;
        Load(() => prefab = Debris());
        BoxPiece.CreateBoxPiece(prefab, new Vector2(2, 1));
        BoxPiece debris = Object.FindObjectOfType<BoxPiece>();
        SmallBoxPiece[] pieces = Object.FindObjectsOfType<SmallBoxPiece>();
        Assert.Equal(4, pieces.Length);
        Assert.Equal(2, debris.transform.position.x);

        Engine.Frame();
        foreach (SmallBoxPiece piece in pieces)
        {
            // Taking one frame of gravity off the velocity leaves the push given at spawn; its dot
            // product with the piece's offset from the debris centre must not be negative, so no
            // piece is pushed inward.
            Vector2 push = piece.rigidbody2D.velocity - Physics2D.gravity * Time.deltaTime;
            Vector2 outward = piece.transform.position - debris.transform.position;
            Assert.True(push.x * outward.x + push.y * outward.y >= 0);
        }
        // At least one piece must get a sideways speed, so the pushes are not all vertical.
        Assert.Contains(pieces, piece => piece.rigidbody2D.velocity.x != 0);
        Engine.Run(51);
        Assert.All(pieces, piece => Assert.False(piece.spriteRenderer.enabled));
        Assert.All(pieces, piece => Assert.Equal(RigidbodyType2D.Static, piece.rigidbody2D.bodyType));
    }

    [Fact]
    public void A_box_effect_fills_its_shader_or_plays_its_animation()
    {
        BoxEffect shaderEffect = null, animatorEffect = null;
        Sprite sprite = new Sprite();
        Color color = new Color(0.2f, 0.4f, 0.6f);
        Load(() =>
        {
            shaderEffect = Make("ShaderEffect", Vector2.zero).AddComponent<BoxEffect>();
            shaderEffect.Set("isShader", true).Set("showSpeed", 0.1f).Set("hideSpeed", 0.1f).Set("shader", new Shader())
                .Set("spriteRenderer", shaderEffect.gameObject.AddComponent<SpriteRenderer>());
            animatorEffect = Make("AnimatorEffect", Vector2.zero).AddComponent<BoxEffect>();
            animatorEffect.Set("animator", animatorEffect.gameObject.AddComponent<Animator>()).Set("animSpeed", 2f)
                .Set("animSprite", sprite).Set("color", color)
                .Set("spriteRenderer", animatorEffect.gameObject.AddComponent<SpriteRenderer>());
        });
        shaderEffect.PlayEffect();
        animatorEffect.PlayEffect();
        // The material is fetched once, right after PlayEffect, and read later, so the effect must
        // update this same Material; GetFloat here throws for a property never set, so each read
        // also needs the effect to have set it.
        Material material = shaderEffect.GetComponent<SpriteRenderer>().material;
        Engine.Run(5);
        Assert.True(material.GetFloat("_Radius") > 0);
        Assert.Equal(0.5f, material.GetFloat("_LightLength"));
        Engine.Run(30);
        Assert.True(material.GetFloat("_Radius") >= 0.71f);
        Assert.Equal(0, material.GetFloat("_LightLength"));

        SpriteRenderer renderer = animatorEffect.GetComponent<SpriteRenderer>();
        Animator animator = animatorEffect.GetComponent<Animator>();
        // Play sets the state name whether or not a state was added, so IsName finds RewindEffect;
        // speed, sprite and colour come from the effect's fields.
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("RewindEffect"));
        Assert.Equal(2f, animator.speed);
        Assert.Same(sprite, renderer.sprite);
        Assert.Equal(color, renderer.color);
    }
}
