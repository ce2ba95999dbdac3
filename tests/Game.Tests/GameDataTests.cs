using System.IO;
using UnityEngine;
using Xunit;

public class GameDataTests
{
    [Fact]
    public void AnAddedItemIsOwnedAndUnlocked()
    {
        InProc.Fresh();
        GameData g = GameData.GetInstance();
        int bows = g.GetOwneBowNum();
        Assert.False(g.IsEquipUnlock(102));
        g.AddItem(102, 1);
        // The refresh comes before the restart so that the added bow is stored and can be read
        // back by the reloaded GameData.
        g.RefreshAndUpdateItemTable();
        InProc.Restart();
        g = GameData.GetInstance();
        Assert.True(g.IsEquipUnlock(102));
        Assert.Equal(bows + 1, g.GetOwneBowNum());
    }

    [Fact]
    public void AnUpgradeMovesToTheNextLevelRowAndStopsAtMaxLevel()
    {
        InProc.Fresh();
        GameData g = GameData.GetInstance();
        // The large count keeps the bow's upgrades from being blocked, so the loop below can reach
        // the last level row.
        g.AddItem(110, 100000);
        Assert.Equal(11001, g.GetBowLevel(110).id);
        g.UpgradeBow(110);
        Assert.Equal(11002, g.GetBowLevel(110).id);
        // Twenty more upgrades go past max_level, and the row id stays at 11000 plus max_level;
        // with a max_level of 10 that is 11010.
        for (int i = 0; i < 20; i++) g.UpgradeBow(110);
        Assert.Equal(11000 + g.ItemData[110].max_level, g.GetBowLevel(110).id);
    }

    [Fact]
    public void ALevelUnlocksOnlyAfterTheOneBefore()
    {
        InProc.Fresh();
        GameData g = GameData.GetInstance();
        Assert.True(g.IsLevelUnlock(1));
        // Level 2 is still locked, so this call has no effect, and level 3 stays locked until
        // level 2 is unlocked.
        g.UnlockLevel(3);
        Assert.False(g.IsLevelUnlock(3));
        g.UnlockLevel(2);
        g.UnlockLevel(3);
        InProc.Restart();
        Assert.True(GameData.GetInstance().IsLevelUnlock(3));
        Assert.False(GameData.GetInstance().IsLevelUnlock(4));
    }

    [Fact]
    public void ChannelAndVersionComeFromTheProjectConfigAsset()
    {
        string res = EngineLoop.ResourcesRoot, copy = GameRun.NewData();
        foreach (string f in Directory.GetFiles(res, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(copy, Path.GetRelativePath(res, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        File.WriteAllText(Path.Combine(copy, "ProjectConfig.json"), "{\"m_Script\":\"ProjectConfig\",\"Major_Version_Number\":3,"
            + "\"Minor_Version_Number\":1,\"Revision_Number\":4,\"Build_Number\":7,\"Channel\":" + (int)AppChannel.GooglePlay + "}");
        try
        {
            InProc.Fresh();
            EngineLoop.ResourcesRoot = copy;
            GameData g = GameData.GetInstance();
            Assert.Equal(AppChannel.GooglePlay, g.GetChannel());
            Assert.Equal("3.1.4.7", g.GetVersionName());
            Assert.Equal("3.1.4", g.GetVersionCompareStr());
        }
        finally
        {
            // The original root is restored and the game reset, so the copied config does not leak
            // into later tests. The assembly disables parallel runs, so no other test sees the
            // swapped root in the meantime.
            EngineLoop.ResourcesRoot = res;
            InProc.Fresh();
        }
    }
}
