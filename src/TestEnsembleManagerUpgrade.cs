/*
 * Tests EnsembleManager.OnAPIUpgrade at level 2. A plain list of six objects must come back as a
 * dictionary holding that list under "banks".
 */
using SharpUnit;
using Newtonsoft.Json;

public class TestEnsembleManagerUpgrade : TestCase
{

    EnsembleManager manager;
    
    public override void SetUp()
    {
        // The manager is fetched from Main rather than created, and TearDown leaves it in place.
        manager = Main.GetManager<EnsembleManager>();
    }

    public override void TearDown()
    {
    }

    [UnitTest]
    public void TestUpgradeAPILvl2()
    {
        var wanted = new System.Collections.Generic.List<object>();
        for (int i = 0; i < 3; i ++)
        {
            wanted.Add(new object());
            wanted.Add(new object());
        }

        var a = manager.OnAPIUpgrade(wanted, 2);
        
        Assert.True(a is System.Collections.Generic.Dictionary<string, object>);
        var b = (System.Collections.Generic.Dictionary<string, object>)a;
        Assert.True(b.ContainsKey("banks"));
        Assert.Equal(b["banks"], wanted);
    }
}
