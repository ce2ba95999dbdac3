/*
 * Checks how the basic target grades hits. PlaceTarget loads the target prefab 10 m down the z
 * axis. Shoot casts a ray along +z at a sideways offset from the target centre, and the tests pass
 * the hit points to the single-play and PvP grading methods. The wind test builds a camera, a hero
 * and equipment, then calls SingleHeroContrl's private SendDir through reflection to see where
 * wind moves the reported hit.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class ScoringTests
{
    const float Distance = 10f;

    static Target PlaceTarget()
    {
        var t = (GameObject)Object.Instantiate(Resources.Load("prefab/Target/Target_Basic"));
        t.transform.position = new Vector3(0, 0, Distance);
        return t.GetComponent<Target>();
    }

    // A ray straight down the range, x metres beside the centre, as SingleHeroContrl casts it; null when it misses.
    static Vector3? Shoot(Target t, float x)
    {
        Vector3 c = t.GetTargetCenter(0).position;
        RaycastHit hit;
        // The ray reaches 23 m, past the target at 10 m, and only colliders on the Target layer
        // can stop it.
        bool isHit = Physics.Raycast(new Vector3(c.x + x, c.y, 0), Vector3.forward, out hit, Distance + 13, 1 << LayerMask.NameToLayer("Target"));
        return isHit ? hit.point : (Vector3?)null;
    }

    [Fact]
    public void CentreRingAndMissGiveTheirGradesInSinglePlay()
    {
        InProc.Fresh();
        Target t = PlaceTarget();
        Assert.Equal(11, t.GetGradeByHitPos(Shoot(t, 0).Value));
        // At 0.6 m off centre the hit is graded 3; at 1.2 m the ray misses the target.
        Assert.Equal(3, t.GetGradeByHitPos(Shoot(t, 0.6f).Value));
        Assert.Null(Shoot(t, 1.2f));
        // A point 1.2 m out, passed directly without a raycast, is graded 0.
        Assert.Equal(0, t.GetGradeByHitPos(t.GetTargetCenter(0).position + new Vector3(1.2f, 0, 0)));
    }

    [Fact]
    public void CentreRingAndMissGiveTheirGradesInPvp()
    {
        InProc.Fresh();
        Target t = PlaceTarget();
        Assert.Equal(11, t.GetGradeByHitPosPvp(Shoot(t, 0).Value, 0).result);
        // A hit 0.45 m left of centre is graded 5 in PvP.
        Vector3 ring = Shoot(t, -0.45f).Value;
        OneShotData d = t.GetGradeByHitPosPvp(ring, 0);
        Assert.Equal(5, d.result);
        // The PvP result stores the hit as distance and angle; converting them back must give the
        // same x and y to three decimals.
        Vector3 back = t.GetHitPosByDistance(d.distance, d.angle);
        Assert.Equal(ring.x, back.x, 3);
        Assert.Equal(ring.y, back.y, 3);
        Assert.Equal(0, t.GetGradeByHitPosPvp(t.GetTargetCenter(0).position + new Vector3(0, -1.2f, 0), 0).result);
    }

    [Fact]
    public void WindMovesTheHitSideways()
    {
        InProc.Fresh();
        Target t = PlaceTarget();
        Vector3 c = t.GetTargetCenter(0).position;
        var cam = new GameObject("camera");
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(c.x, c.y, 0);
        var hero = (GameObject)Object.Instantiate(Resources.Load("prefab/hero/bones"));
        SingleHeroContrl shooter = hero.AddComponent<SingleHeroContrl>();
        hero.transform.Find("bones").GetComponent<Breath>().GetZhunxing().position = new Vector3(c.x, c.y, 1);
        ArrowLevel arrow = GameData.GetInstance().GetArrowLevel(201);
        shooter.SetEquipInfo(GameData.GetInstance().GetBowLevel(101), GameData.GetInstance().GetSightLevel(301), arrow);
        SingleGameConfig.config = Resources.Load<LevelInfo>("levels/level_1");
        GameShare.CurMode = 1;
        Vector3 hitPos = Vector3.zero;
        // SendDir reports its hit point through the Msg_HitPos message, which this handler stores.
        UnsafeMsgCenter.Instance.Register("Msg_HitPos", p => hitPos = (Vector3)p);
        MethodInfo sendDir = typeof(SingleHeroContrl).GetMethod("SendDir", BindingFlags.NonPublic | BindingFlags.Instance);
        // Expected shift: wind 5 reduced by the arrow's defend percent, times 0.06 m; with defend
        // 0 it would be 0.3 m.
        float shift = 5 * (1 - arrow.defend / 100f) * 0.06f;
        // No wind hits the centre. Wind 5 moves the hit left for direction 0 and right for
        // direction 1, and either shifted point is graded 7.
        foreach (var (wind, dir, x) in new[] { (0f, 0, c.x), (5f, 0, c.x - shift), (5f, 1, c.x + shift) })
        {
            SingleGameConfig.GetInstance().Wind = wind;
            SingleGameConfig.GetInstance().WindDir = dir;
            sendDir.Invoke(shooter, null);
            Assert.Equal(x, hitPos.x, 3);
            Assert.Equal(wind == 0 ? 11 : 7, t.GetGradeByHitPos(hitPos));
        }
    }
}
