/*
 * Tests TrashMath, BlueprintMark, TrashStore.Import and Game.NotifySlotSetting directly with
 * hand-made values; only the last test needs a World.
 */
using System.IO;
using StationSlotDustbin;
using Xunit;

// The rules and error paths that the plugin rests on.
public class RuleTests
{
    [Fact]
    public void TrashMathKeepsLevelsAndScalesIncrements()
    {
        Assert.Equal(0, TrashMath.Level(-5));
        // 5000 - 4744 puts the level 256 below max; at 400 the gap is held to a quarter of max,
        // 100, which gives 300.
        Assert.Equal(4744, TrashMath.FrozenLevel(5000));
        // Never more than a quarter of max below it.
        Assert.Equal(300, TrashMath.FrozenLevel(400));

        Assert.False(TrashMath.Trim(60, 240, 60, out int count, out int inc));
        Assert.Equal((60, 240), (count, inc));
        // Inc falls with count in the same ratio: 400 times 60 / 100 = 240.
        Assert.True(TrashMath.Trim(100, 400, 60, out count, out inc));
        Assert.Equal((60, 240), (count, inc));
        Assert.True(TrashMath.Trim(100, 400, -1, out count, out inc));
        Assert.Equal((0, 0), (count, inc));
    }

    [Fact]
    public void OpenNeedsKeepsTheGamesNeedsAndTheFirstFiveSlots()
    {
        int[] needs = { 0, 7, 0, 0, 0, 0 };
        // Slot 0 holds trash item 5 and has an empty need, so it opens and the call returns 1.
        // Slot 1's need 7 is the game's and stays. Slot 5 also holds 5 but lies past the first
        // five slots.
        Assert.Equal(1, TrashMath.OpenNeeds(needs, new[] { 5, 6, 0, 9, 0, 5 }, new[] { 5, 6 }));
        Assert.Equal(new[] { 5, 7, 0, 0, 0, 0 }, needs);
        Assert.Equal(0, TrashMath.OpenNeeds(null, new[] { 5 }, new[] { 5 }));
    }

    [Fact]
    public void BlueprintMarkReadsOnlyWhatIsWhole()
    {
        var p = new int[BlueprintMark.ParamsLength];
        Assert.True(BlueprintMark.Write(p, new[] { 5, 0, 7 }));
        Assert.Equal(5, p[BlueprintMark.Offset + 2]);
        // Nothing marked clears the old mark.
        Assert.False(BlueprintMark.Write(p, new int[5]));
        Assert.False(BlueprintMark.Has(p));
        Assert.False(BlueprintMark.Write(new int[100], new[] { 5 }));

        BlueprintMark.Write(p, new[] { 5, 6 });
        // A mask bit without an item reads as 0.
        p[BlueprintMark.Offset + 3] = 0;
        Assert.Equal(new[] { 0, 6, 0, 0, 0 }, BlueprintMark.Read(p));
        // The second argument bounds the slots looked at, and the function gives each slot's
        // current item, so slot 1 switches on only when it holds 6 and lies within the bound.
        Assert.Equal(new[] { (1, 6) }, BlueprintMark.ToSwitchOn(p, 5, k => 6));
        Assert.Empty(BlueprintMark.ToSwitchOn(p, 5, k => 8));
        Assert.Empty(BlueprintMark.ToSwitchOn(p, 1, k => 6));
        // Changing the word at Offset+1 makes Read give null instead of a partial mark.
        p[BlueprintMark.Offset + 1] = 2;
        Assert.Null(BlueprintMark.Read(p));
    }

    [Fact]
    public void ImportDropsBadRowsAndUnknownVersions()
    {
        var store = new TrashStore();
        var ms = new MemoryStream();
        var bw = new BinaryWriter(ms);
        bw.Write((ushort)1);
        bw.Write(4);
        foreach (int[] row in new[] { new[] { 1, 2, 0, 5 }, new[] { 1, 2, 1, 5 }, new[] { 1, 2, 0, 0 }, new[] { 1, 3, 0, 6 } })
        {
            foreach (int v in row)
            {
                bw.Write(v);
            }
        }
        ms.Position = 0;
        // Of the four rows only the first is kept: the second repeats item 5 on station 2, the
        // third has item 0, and the fourth fails the filter with station 3.
        Assert.Equal((1, 3), store.Import(new BinaryReader(ms), (p, s, slot, item) => s == 2));
        Assert.True(store.IsOn(1, 2, 5));

        // Version 2, read little-endian from the bytes 2 and 0, is unknown, so nothing is read and
        // the store stays empty.
        Assert.Equal((0, 0), store.Import(new BinaryReader(new MemoryStream(new byte[] { 2, 0 })), null));
        Assert.Equal(0, store.Count);
    }

    [Fact]
    public void NotifySlotSettingSkipsAMaxAboveTheModels()
    {
        var w = new World();
        // Model 5000 plus the local extra 1000.
        w.Station.storage[0].max = 6000;
        Game.NotifySlotSetting(w.Factory, w.Station, 0);
        Assert.Equal(1, World.Sets);
        w.Station.storage[0].max = 6001;
        Game.NotifySlotSetting(w.Factory, w.Station, 0);
        Assert.Equal(1, World.Sets);
    }
}
