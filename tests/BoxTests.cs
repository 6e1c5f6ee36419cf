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
        bool shook = false;
        for (int i = 0; i < 20; i++)
        {
            Engine.Frame();
            shook |= box.spriteRenderer.transform.localPosition != Vector3.zero;
        }
        Assert.True(box.isStartDestroy && shook && !box.isDestroyed);
        Assert.Contains(box.gameObject, prisoner.StandOnObject);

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
}
