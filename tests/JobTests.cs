/*
 * Exercises the level's gameplay components, one behaviour per test. Each test builds a small
 * scene inside Load, steps the engine with Engine.Frame, Run or RunUntil, and then asserts on
 * positions, physics settings, PlayerPrefs strings, Steam stats or the captured log. Objects come
 * from the Level and LevelTest builders, and Set writes private fields before the scene's first
 * frame. The base class resets the engine and the Steam client before every test.
 */
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;
using static Level;

public class JobTests : LevelTest
{
    /// <summary>
    /// Builds a LineRenderer driven by a Bezier with three segments, with one transform per control
    /// point, so the line is filled once the first frame runs.
    /// </summary>
    private static LineRenderer Curve(params Vector2[] points)
    {
        GameObject curve = Make("Curve", Vector2.zero);
        LineRenderer line = curve.AddComponent<LineRenderer>();
        curve.AddComponent<Bezier>().Set("_segmentNum", 3)
            .Set("_controlPoints", points.Select(point => Make("Point", point).transform).ToList());
        return line;
    }

    [Fact]
    public void A_bezier_line_holds_the_curve_through_three_four_or_more_control_points()
    {
        // The expected middle points equal the Bézier formula at t = 0.5. With three points the
        // weights are 1/4, 1/2, 1/4, giving (1, 1). With four they are 1/8, 3/8, 3/8, 1/8, giving
        // (1.5, 2.25). With five they are 1/16, 4/16, 6/16, 4/16, 1/16, giving (2, 1.5).
        LineRenderer three = null, four = null, five = null;
        Load(() =>
        {
            three = Curve(new Vector2(0, 0), new Vector2(1, 2), new Vector2(2, 0));
            four = Curve(new Vector2(0, 0), new Vector2(1, 3), new Vector2(2, 3), new Vector2(3, 0));
            five = Curve(new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 4), new Vector2(3, 0), new Vector2(4, 0));
        });
        // The curves are only computed once a frame has run, so the positions are read after it.
        Engine.Frame();
        Assert.Equal(3, three.positionCount);
        Assert.Equal(new Vector3(1, 1, 0), three.GetPosition(1));
        Assert.Equal(new Vector3(1.5f, 2.25f, 0), four.GetPosition(1));
        Assert.Equal(new Vector3(2, 1.5f, 0), five.GetPosition(1));
    }

    /// <summary>
    /// The initial list seeds a first run, and the other list holds the hats that AddBonus grants.
    /// </summary>
    private static HeadBonus Bonus()
    {
        return Make("HeadBonus", Vector2.zero).AddComponent<HeadBonus>()
            .Set("initHeadNameList", new List<string> { "a", "b" })
            .Set("headNameList", new List<string> { "c" });
    }

    [Fact]
    public void The_first_run_seeds_the_initial_hats_and_the_bonus_adds_its_own()
    {
        HeadBonus bonus = null;
        Load(() =>
        {
            Systems();
            bonus = Bonus();
        });
        Engine.Frame();
        // Each name is saved followed by '|', so two names give "a|b|".
        Assert.Equal("a|b|", PlayerPrefs.GetString("Heads"));
        bonus.AddBonus();
        Assert.Equal("a|b|c|", PlayerPrefs.GetString("Heads"));
    }

    [Fact]
    public void A_second_run_keeps_its_hats_and_a_level_cleared_before_grants_none()
    {
        // A saved value before loading marks this as a second run, so the initial hats must not be
        // seeded over it.
        PlayerPrefs.SetString("Heads", "x|");
        HeadBonus bonus = null;
        Load(() =>
        {
            // Marks the level as already passed, which is why AddBonus below must leave the hats
            // unchanged.
            Systems().GetComponent<LevelManager>().Get_levelInformation().Set("_hasPass", true);
            bonus = Bonus();
        });
        Engine.Frame();
        bonus.AddBonus();
        Assert.Equal("x|", PlayerPrefs.GetString("Heads"));
    }

    [Fact]
    public void A_minecar_moves_right_by_each_change_of_its_hinge_angle()
    {
        Minecar minecar = null;
        HingeJoint2D hinge = null;
        Load(() =>
        {
            GameObject car = Make("Minecar", Vector2.zero);
            hinge = car.AddComponent<HingeJoint2D>();
            minecar = car.AddComponent<Minecar>().Set("_hingeJoint2D", hinge);
        });
        // The sequence swings back to 0 and then repeats 10, so the expected 0.06 covers a
        // reversed change and a frame with no change.
        foreach (float angle in new float[] { 10, 0, 10, 10 })
        {
            hinge.jointAngle = angle;
            Engine.Frame();
        }
        Assert.Equal(0.06f, minecar.transform.position.x, 4);
    }

    [Fact]
    public void A_box_spawner_sends_a_moving_box_after_its_delay_then_every_interval()
    {
        Load(() =>
        {
            GameObject box = Engine.MakePrefab(new GameObject("MoveBox"));
            box.AddComponent<CommonMove>();
            Make("MoveBoxSpawner", new Vector2(1, 2)).AddComponent<MoveBoxSpawner>()
                .Set("_box", box).Set("_boxSpeed", new Vector2(1, 0)).Set("_delay", 0.1f).Set("_delta", 0.5f);
        });
        // The spinner test implies 0.02 s a frame, so 20 frames are 0.4 s. The box appears at 0.1
        // s and moves at 1 unit per second for about 0.3 s, from x = 1 to roughly 1.3. The next 25
        // frames reach 0.9 s, past the second spawn at 0.6 s.
        Engine.Run(20);
        CommonMove box = Assert.Single(Object.FindObjectsOfType<CommonMove>());
        Assert.InRange(box.transform.position.x, 1.2f, 1.3f);
        Assert.Equal(2, box.transform.position.y);
        Engine.Run(25);
        Assert.Equal(2, Object.FindObjectsOfType<CommonMove>().Length);
    }

    /// <summary>
    /// Index 0 to 5, so digit '1' is UpArrow and '6' is B.
    /// </summary>
    private static readonly KeyCode[] Keys = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.B };

    private static Prisoner EasterLevel()
    {
        Prisoner prisoner = null;
        Load(() =>
        {
            prisoner = Prisoner(Vector2.zero);
            new GameObject("Camera").AddComponent<ProCamera2DEaster>();
        });
        return prisoner;
    }

    /// <summary>One key a frame, as the digits of the sequences name them, then one more frame.</summary>
    private static void Type(string digits)
    {
        foreach (char digit in digits)
        {
            // Digits outside '1' to '6' fall outside Keys and throw.
            Engine.Press(Keys[digit - '1']);
            Engine.Frame();
        }
        // The extra frame lets the last key take effect before the caller asserts.
        Engine.Frame();
    }

    [Fact]
    public void The_key_sequences_grow_and_shrink_every_prisoner()
    {
        Prisoner prisoner = EasterLevel();
        // The first sequence sets the scale to 3, and the second divides it by 1.7.
        Type("112233445656556612");
        Assert.Equal(3, prisoner.transform.localScale.x);
        Type("112233445566565612");
        Assert.Equal(3 / 1.7f, prisoner.transform.localScale.x, 4);
    }

    [Fact]
    public void A_wrong_key_starts_the_sequence_over()
    {
        Prisoner prisoner = EasterLevel();
        // The "6" arrives where "4" is expected. The remaining keys then never form a full
        // sequence from the start, so the scale stays 1.
        Type("1122334" + "6" + "4" + "5656556612");
        Assert.Equal(1, prisoner.transform.localScale.x);
    }

    [Fact]
    public void Spears_fly_turned_to_their_direction_through_walls_and_carry_a_corpse_until_it_is_behind_their_tail()
    {
        BoxCollider2D wall = null;
        Corpse corpse = null;
        Load(() =>
        {
            SpearSpawner(Vector2.zero, 1);
            SpearSpawner(new Vector2(50, 0), 1).Set("_direction", Spear.Direction.UP);
            GameObject wallObject = Make("Wall", new Vector2(2, 0));
            wallObject.layer = WallLayer;
            wall = Collider(wallObject, new Vector2(0.4f, 2));
            corpse = MakeCorpse(new Vector2(2, 0), Corpse.CorpseState.NORMAL);
        });
        // Each spawner fires on its own, so the test waits until both spears exist and then runs
        // one more frame so their velocities are set.
        RunUntil(() => Object.FindObjectsOfType<Spear>().Length == 2);
        Engine.Frame();
        // The spawners are 50 units apart, so x = 25 tells the two spears apart.
        Spear spear = Object.FindObjectsOfType<Spear>().First(s => s.transform.position.x < 25);
        Spear up = Object.FindObjectsOfType<Spear>().First(s => s.transform.position.x > 25);
        Rigidbody2D body = spear.GetComponent<Rigidbody2D>();
        Collider2D collider = spear.GetComponent<Collider2D>();
        Assert.Equal("Spear(Clone)", spear.gameObject.name);
        Assert.Equal(10, body.velocity.x);
        // A spear flying right may not move vertically or rotate. The upward spear below freezes X
        // instead.
        Assert.Equal(RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation, body.constraints);
        Assert.Equal(90, up.transform.eulerAngles.z);
        Assert.Equal(10, up.GetComponent<Rigidbody2D>().velocity.y);
        Assert.Equal(RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation, up.GetComponent<Rigidbody2D>().constraints);

        // The joints appear when the spear reaches the corpse, which shares the wall's position.
        RunUntil(() => spear.GetComponents<SliderJoint2D>().Length == 1);
        Assert.Same(corpse.rigidbody2D, spear.GetComponent<SliderJoint2D>().connectedBody);
        Assert.Same(corpse.rigidbody2D, spear.GetComponent<FrictionJoint2D>().connectedBody);
        Engine.Frame();
        // While carrying the corpse the spear passes through the wall and slows from 10 to 3.
        Assert.True(Physics2D.GetIgnoreCollision(collider, wall));
        Assert.Equal(3, body.velocity.x, 4);

        // The corpse is released once the spear's back end has passed it. After that the spear
        // returns to speed 10 and collides with walls again.
        RunUntil(() => spear.GetComponents<SliderJoint2D>().Length == 0);
        Assert.True(spear.transform.Find("SpearBack").position.x > corpse.transform.position.x);
        RunUntil(() => spear.transform.position.x > 4);
        Assert.Equal(10, body.velocity.x);
        Assert.False(Physics2D.GetIgnoreCollision(collider, wall));
    }

    [Fact]
    public void A_spear_tip_kills_the_player_it_touches()
    {
        Prisoner prisoner = null;
        Load(() =>
        {
            prisoner = Prisoner(Vector2.zero);
            // The tip's trigger collider sits 0.3 units from the prisoner and is meant to overlap
            // it from the first frame.
            GameObject top = Make("SpearTop", new Vector2(0.3f, 0));
            Collider(top, new Vector2(0.2f, 0.2f), true);
            top.AddComponent<SpearTop>();
        });
        Engine.Frame();
        Assert.True(prisoner.isDead);
    }

    [Fact]
    public void A_spinner_turns_ninety_degrees_a_second()
    {
        Spinner spinner = null;
        Load(() => spinner = Make("Spinner", Vector2.zero).AddComponent<Spinner>());
        Engine.Run(50);
        // 50 frames of 0.02 s are one second, which gives 90 degrees.
        Assert.Equal(90, spinner.transform.eulerAngles.z, 3);
    }

    [Fact]
    public void Escape_reloads_the_level_and_what_was_kept_stays()
    {
        int builds = 0;
        GameObject kept = null;
        Load(() =>
        {
            // Load's builder runs again on every reload, so the counter shows how many times the
            // level was built.
            builds++;
            Make("LevelReset", Vector2.zero).AddComponent<SplatterSystem.Platformer.LevelReset>();
            if (builds == 1)
            {
                kept = new GameObject("Kept");
                // DontDestroyOnLoad keeps this object alive across the reload, and only the first
                // build creates it.
                Object.DontDestroyOnLoad(kept);
            }
        });
        GameObject first = Object.FindObjectOfType<SplatterSystem.Platformer.LevelReset>().gameObject;
        // Three frames without Escape must not reload.
        Engine.Run(3);
        Assert.Equal(1, builds);
        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(2, builds);
        // A destroyed object converts to false, so this checks that the first LevelReset went away
        // with the old scene.
        Assert.False(first);
        Assert.True(kept);
    }

    [Fact]
    public void A_fall_below_the_lowest_point_reloads_the_level_whose_ice_chain_walks_only_its_own_boxes()
    {
        int builds = 0;
        DestroyIceBox neighbour = null;
        Load(() =>
        {
            builds++;
            Systems();
            Prisoner prisoner = Prisoner(Vector2.zero);
            SplatterSystem.Platformer.LevelReset reset = Make("LevelReset", Vector2.zero).AddComponent<SplatterSystem.Platformer.LevelReset>();
            reset.target = prisoner.transform;
            reset.minTargetY = -1;
            Box<DestroyIceBox>("IceBox (1)", new Vector2(5, 0));
            neighbour = Box<DestroyIceBox>("IceBox (2)", new Vector2(5.64f, 0));
            // Only the first build lets the prisoner fall below minTargetY. The rebuilt level
            // stays put, so it is not reset again.
            if (builds == 1)
            {
                prisoner.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            }
            else
            {
                // In the rebuilt level a Wood toucher sits on the first box. The neighbour was
                // reassigned by this build, so the assertion reads the box of the new scene.
                Toucher("Wood", new Vector2(5, 0));
            }
        });
        Engine.Run(20);
        Assert.Equal(1, builds);
        Engine.Run(10);
        Assert.Equal(2, builds);
        Assert.True(neighbour.isChecked);
    }

    [Fact]
    public void Steam_stats_load_on_the_reply_then_store_stats_and_set_achievements()
    {
        // Stats are stored in the client before loading, so the loaded value must come from it.
        SteamUserStats.SetStat("stat_level", 3);
        SteamStandIn.displayAttributes["ACH_FIND_CAN_ONE.name"] = "First can";
        int loads = 0;
        EventBase.EventDelegate onLoad = (sender, type) => loads++;
        // StatLoadEvent is static, so the handler is removed in finally to keep it from outliving
        // this test.
        SteamStats.StatLoadEvent += onLoad;
        try
        {
            SteamStats stats = null;
            Load(() =>
            {
                GameObject steam = new GameObject("Steam");
                stats = steam.AddComponent<SteamStats>();
                steam.AddComponent<SteamManager>();
            });
            // Before the first frame no reply has arrived, so stats are absent and setting an
            // achievement is refused.
            Assert.Null(stats.GetStatByID(2));
            Assert.False(stats.SetAchievement("ACH_FIND_CAN_ONE"));
            Engine.Frame();
            Assert.Equal(1, loads);
            Assert.Equal(3, stats.GetStatByID(2).m_iValue);
            Assert.Equal("First can", stats.GetAchievement("ACH_FIND_CAN_ONE").m_rgchName);
            Assert.False(stats.GetAchievement("ACH_FIND_CAN_ONE").m_bAchieved);

            stats.GetStatByID(2).m_iValue = 4;
            Assert.True(stats.StoreStats());
            Assert.True(stats.SetAchievement("ACH_FIND_CAN_ONE"));
            // The store only reaches the client and the log after a frame runs.
            Engine.Frame();
            SteamUserStats.GetStat("stat_level", out int level);
            Assert.Equal(4, level);
            Assert.Contains("StoreStats - success", log.ToString());
            Assert.Contains("Stored Achievement for Steam", log.ToString());
        }
        finally
        {
            SteamStats.StatLoadEvent -= onLoad;
        }
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void Steam_stats_stay_unloaded_and_refuse_without_a_running_client_or_a_logged_on_user(bool running, bool loggedOn)
    {
        SteamStandIn.running = running;
        SteamStandIn.loggedOn = loggedOn;
        SteamStats stats = null;
        Load(() =>
        {
            GameObject steam = new GameObject("Steam");
            steam.AddComponent<SteamManager>();
            stats = steam.AddComponent<SteamStats>();
        });
        Engine.Run(3);
        Assert.Null(stats.GetStatByID(2));
        Assert.Null(stats.GetAchievement("ACH_FIND_CAN_ONE"));
        Assert.False(stats.StoreStats());
        Assert.False(stats.SetAchievement("ACH_FIND_CAN_ONE"));
    }
}
