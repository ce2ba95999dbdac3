/*
 * Defines an asset, created from the editor, that holds the settings for one level: unlock stars,
 * level and scene ids, hit chance, target type, offset, distance and move speed, a wind range, and
 * three task values.
 */
using UnityEngine;

/// <summary>
/// Adds "LevelEditor/Create Level Info" to the editor's asset creation menu.
/// </summary>
[CreateAssetMenu(menuName="LevelEditor/Create Level Info")]
public class LevelInfo : ScriptableObject {

    [SerializeField]
    public int unlockStar=0;

    [SerializeField]    
    public int levelId=1; 

    [SerializeField]
    public int sceneId=1;

    [SerializeField]
    public int hitChance=5;

    [SerializeField]
    public float TargetOffset;

    [SerializeField]
    public string TargetType="Basic";

    [SerializeField]
    public float TargetDistance =10;

    /// <summary>
    /// WindMin and WindMax both default to 0, so the wind range is zero unless the asset sets it.
    /// </summary>
    [SerializeField]
    public float WindMin;

    [SerializeField]
    public float WindMax;

    [SerializeField]
    public int taskOneScore=10;

    [SerializeField]
    public int taskTwoType=1;

    [SerializeField]
    public int taskTwoNum=10;

    [SerializeField]
    public int taskThreeType=1;

    [SerializeField]
    public int taskThreeNum=10;

    [SerializeField]
    public float targetMoveSpeed=1;
}
