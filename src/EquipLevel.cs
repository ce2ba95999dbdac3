using System;

// Level rows of the equipment tables; id is the item id * 100 + level (10101 is bow 101 at level 1).

[Serializable]
public class BowLevel
{
    public int id;
    public int cate_id;
    public int exp_to_next;
    public int coin_to_next;
    public float pull_speed;
    public float controllability_show;
    public float pull_speed_show;
}

[Serializable]
public class ArrowLevel
{
    public int id;
    public int cate_id;
    public int exp_to_next;
    public int coin_to_next;
    public float defend;
    public float defend_show;
}

[Serializable]
public class SightLevel
{
    public int id;
    public int cate_id;
    public int exp_to_next;
    public int coin_to_next;
    public float aim_speed;
    public float zoom;
    public float aim_speed_show;
    public float zoom_show;
}
