/*
 * Checks the maths, noise, random, event, observer, filter, serializable-wrapper, text and
 * instanced-drawing parts of the Utility library, mostly with fixed inputs and worked results.
 * Near comes from CoreHelpersTests through the static using. The class runs in the Serial
 * collection because events, filters and text builders are spawned from pools, and the drawing
 * tests clear and then read the shared EngineHost.InstancedDraws list.
 */
using System.Globalization;
using UnityEngine;
using Utility;
using Utility.Events;
using Utility.FilterSystem;
using Utility.Graphic;
using Utility.Mathematics;
using Utility.ObserverPattern;
using Utility.Random;
using Utility.Serializable;
using Utility.TextSystem;
using Utility.TextSystem.UnityRichText;
using Xunit;
using static CoreHelpersTests;

// Jobs 13-21 of PLAN.md: maths, noise, randomness, events, observers, filters, serializable
// wrappers, text and instanced drawing. Events, filters and builders are pooled, so serial.
[Collection("Serial")]
public class CoreMathEventsTests
{
    [Fact] // job 13
    public void SolversBezierBitsAndSizeSharing()
    {
        // The arguments read as constant, linear and square coefficients. 1·x² + 0x - 1 = 0 gives
        // the roots -1 and 1, in ascending order.
        Assert.True(MathUtility.TrySolveQuadratic(-1, 0, 1, out var x0, out var x1));
        Assert.Equal((-1f, 1f), (x0, x1));
        // At t = 0.5 the weights are 0.25, 0.5 and 0.25: 0.5 * (1, 2, 0) + 0.25 * (2, 0, 0) = (1,
        // 1, 0).
        Near(new Vector3(1, 1, 0), Bezier.Bezier2(Vector3.zero, new Vector3(1, 2, 0), new Vector3(2, 0, 0), 0.5f));
        // Three bits starting at bit 2 are bits 2, 3 and 4: 4 + 8 + 16 = 28.
        Assert.Equal(28, BitOperation.CreateMask(2, 3));
        var sizes = new List<float>();
        Assert.Equal(300f, MathUtility.Divide(300, new[] { new SizeConstrain(preferred: 100), new SizeConstrain(50) }, sizes));
        Assert.Equal(new[] { 100f, 200f }, sizes);
    }

    [Fact] // job 13: rules
    public void SolverAndDivideRules()
    {
        // -1·x² - 1 = 0 has no real root.
        Assert.True(MathUtility.TrySolveQuadratic(-1, 0, -1, out _, out _) == false);
        Assert.True(MathUtility.TrySolveQuadratic(1, 0, -1, out var a, out var b));
        Assert.Equal((-1f, 1f), (a, b));
        // 0·x² + 2x + 4 = 0 is linear, and its single root -2 is expected in both outs. With only
        // a constant of 1, nothing solves.
        Assert.True(MathUtility.TrySolveQuadratic(4, 2, 0, out a, out b));
        Assert.Equal((-2f, -2f), (a, b));
        Assert.False(MathUtility.TrySolveQuadratic(1, 0, 0, out _, out _));

        var s = new List<float>();
        var c = new[] { new SizeConstrain(10, 20, 15), new SizeConstrain(10, 20) };
        // 5 is less than the two minima of 10, so each gets 10 and the returned total of 20
        // exceeds the input. For 99, both stop at their maxima of 20, for a total of 40.
        Assert.Equal(20f, MathUtility.Divide(5, c, s));
        Assert.Equal(new[] { 10f, 10f }, s);
        Assert.Equal(40f, MathUtility.Divide(99, c, s));
        Assert.Equal(new[] { 20f, 20f }, s);
        // After the minima take 20, the remaining 2.5 goes to the first cell, whose preferred size
        // is 15, so it gets 12.5.
        MathUtility.Divide(22.5f, c, s);
        Assert.Equal(new[] { 12.5f, 10f }, s);
        // Both cells prefer 5. The 20 left over after that is expected to go entirely to the first
        // cell, which has no max.
        MathUtility.Divide(30, new[] { new SizeConstrain(preferred: 5), new SizeConstrain(0, 10, 5) }, s);
        Assert.Equal(new[] { 25f, 5f }, s);
        // An even split gives 30 each. The first is capped at 10, and its surplus of 20 moves to
        // the second, making 50.
        MathUtility.Divide(60, new[] { new SizeConstrain(0, 10), new SizeConstrain(0, 100) }, s);
        Assert.Equal(new[] { 10f, 50f }, s);
        Assert.Throws<ArgumentOutOfRangeException>(() => MathUtility.Divide(-1, c, s));

        // The low 4 bits are replaced by 0011, and the high 1010 stays.
        Assert.Equal(0b1010_0011, 0b1010_0000.SetBits(0, 4, 0b0011));
        // The window covers bits 2 to 5. Rotating right by one moves bit 2 around to bit 5;
        // rotating left does the reverse.
        Assert.Equal(0b100000, 0b000100.RotateRight(2, 4, 1));
        Assert.Equal(0b000100, 0b100000.RotateLeft(2, 4, 1));
        Assert.Equal(32, (-1).CountBits());
        // Bit 1 of 4 (binary 100) is 0, so checking it for false succeeds.
        Assert.True(4.CheckBit(1, false));
        Assert.True(int.MinValue.CheckBit(31));
        Assert.Equal(-1, BitOperation.CreateMask(0, 32));
        // The window covers bits 24 to 31, so the sign bit 31 moves right to bit 30, which is
        // 0x40000000.
        Assert.Equal(0x40000000, int.MinValue.RotateRight(24, 8, 1));
    }

    [Fact] // job 14
    public void PerlinNoise()
    {
        var noise = new PerlinNoise(42);
        // Every coordinate here is an integer, a lattice point where this noise is expected to be
        // 0.
        Assert.Equal(0f, noise.Sample(3f));
        Assert.Equal(0f, noise.Sample(1f, -2f));
        Assert.Equal(0f, noise.Sample(1f, 2f, 300f));
        Assert.Equal(0f, noise.Sample(-1f, 2f, 3f, 4f));
        var twin = new PerlinNoise(42);
        var other = new PerlinNoise(7);
        var points = Enumerable.Range(0, 20).Select(i => i * 0.37f + 0.1f).ToList();
        // The same seed must repeat every value, while a different seed must change at least one.
        Assert.Equal(points.Select(p => noise.Sample(p, p * 0.5f)), points.Select(p => twin.Sample(p, p * 0.5f)));
        Assert.NotEqual(points.Select(p => noise.Sample(p, p * 0.5f)), points.Select(p => other.Sample(p, p * 0.5f)));
        Assert.Contains(points, p => noise.Sample(p, 0.3f, 0.6f) != 0);
    }

    [Fact] // job 14: rules
    public void NoiseRules()
    {
        var noise = new PerlinNoise(3);
        foreach (var p in new[] { -511.7f, -0.5f, 0.25f, 255.9f, 1000.3f })
        {
            // The allowed bounds widen with the dimension: about ±1 in 1D, ±2 in 3D and ±3 in 4D.
            Assert.InRange(noise.Sample(p), -1.01f, 1.01f);
            Assert.InRange(noise.Sample(p, p, -p), -2f, 2f);
            Assert.InRange(noise.Sample(p, -p, p, 255.5f), -3f, 3f);
        }
        // The noise repeats every 256 along x, and -255.5 is 0.5 - 256.
        Assert.Equal(noise.Sample(0.3f, 0.7f), noise.Sample(256.3f, 0.7f), 3);
        Assert.Equal(noise.Sample(0.5f), noise.Sample(-255.5f), 4);
    }

    [Fact] // job 15
    public void SeededRandomness()
    {
        var rnd = new SystemRandom(5);
        // The upper bound is inclusive: 300 draws in 1..3 are expected to produce all three
        // values.
        var seen = Enumerable.Range(0, 300).Select(_ => rnd.GetInt(1, 3)).Distinct().OrderBy(v => v);
        Assert.Equal(new[] { 1, 2, 3 }, seen);

        var shuffled = Enumerable.Range(0, 10).ToList();
        var twin = Enumerable.Range(0, 10).ToList();
        // Two generators with the same seed give the same shuffle. The result is not the identity,
        // yet it remains a permutation of 0..9.
        new SystemRandom(9).Shuffle(shuffled);
        new SystemRandom(9).Shuffle(twin);
        Assert.Equal(twin, shuffled);
        Assert.NotEqual(Enumerable.Range(0, 10), shuffled);
        Assert.Equal(Enumerable.Range(0, 10), shuffled.OrderBy(v => v));

        for (var i = 0; i < 20; i++)
        {
            // Zero and negative weights are never chosen, so only index 2 can come out.
            Assert.Equal(2, rnd.GetIndex_Weighted(new[] { 0f, -3f, 1f }));
            Assert.Equal("b", rnd.GetItem_Weighted(new[] { "a", "b" }, s => s == "b" ? 1 : 0));
            var unit = UnityRandom.Inst.GetFloat();
            Assert.True(unit >= 0 && unit < 1);
        }
    }

    /// <summary>
    /// A fixed sample sequence, n * 0.618 mod 1, which counts how many samples are drawn.
    /// </summary>
    class Counting : IRandomSource { public int n; public double Sample() => n++ * 0.618 % 1; }

    [Fact] // job 15: rules
    public void RandomRules()
    {
        var rnd = new SystemRandom(11);
        var firsts = new[] { rnd.GetFloat(), rnd.GetFloat() };
        // Setting Seed alone does not restart the sequence, but Reset() does.
        rnd.Seed = 11;
        Assert.NotEqual(firsts[0], rnd.GetFloat());
        rnd.Reset();
        Assert.Equal(firsts[0], rnd.GetFloat());

        foreach (var count in new[] { 3, 8 })
        {
            var picked = new List<int>();
            // Each count yields that many distinct values within 1..10, bounds included.
            rnd.GetCombination_Int(1, 10, count, picked);
            Assert.Equal(count, picked.Distinct().Count());
            Assert.All(picked, v => Assert.InRange(v, 1, 10));
        }
        var all = new List<int>();
        // Asking for 9 from a range of only 3 values gives all three.
        rnd.GetCombination_Int(1, 3, 9, all);
        Assert.Equal(new[] { 1, 2, 3 }, all.OrderBy(v => v));
        var counting = new Counting();
        // With a million possible values, the test expects exactly three samples for three picks.
        counting.GetCombination_Int(0, 1_000_000, 3, all);
        Assert.Equal(3, counting.n);

        var part = Enumerable.Range(0, 6).ToList();
        // Read as first and last index, only positions 2 and 3 may move. Bounds given in reverse
        // order throw.
        rnd.Shuffle(part, 2, 3);
        Assert.Equal(new[] { 0, 1, 4, 5 }, part.Where((_, i) => i < 2 || i > 3));
        Assert.Throws<Exception>(() => rnd.Shuffle(part, 3, 2));
        // An empty weight list gives -1, and an empty item list gives null.
        Assert.Equal(-1, rnd.GetIndex_Weighted(new float[0]));
        Assert.Null(rnd.GetItem(new List<string>()));
        Assert.InRange(Enumerable.Range(0, 200).Average(_ => rnd.LinearWeightedFloat(1, 0, 0, 10)), 0, 5);
    }

    [Fact] // job 16
    public void EventsSafeDuringInvoke()
    {
        var evt = new EventX<int>();
        var got = new List<int>();
        Action<int> record = got.Add;
        Action<int> later = v => got.Add(v * 10);
        // The same delegate added twice is stored once, so Invoke(1) records a single 1.
        evt.Add(record);
        evt.Add(record);
        evt.Invoke(1);
        Assert.Equal(new[] { 1 }, got);

        // Changes made during Invoke(2) apply only afterwards: record still runs for 2, and later
        // runs from Invoke(3) on, adding 30.
        evt.Add(_ => { evt.Remove(record); evt.Add(later); });
        evt.Invoke(2);
        Assert.Equal(new[] { 1, 2 }, got);
        evt.Invoke(3);
        Assert.Equal(new[] { 1, 2, 30 }, got);
    }

    [Fact] // job 16: rules
    public void EventRules()
    {
        var evt = new EventX<string>();
        var calls = 0;
        Action plain = () => calls++;
        evt.Add(plain);
        // With true the duplicate is kept, so "abc" gives 2 + 3 = 5. Remove then drops both
        // copies, and "x" adds only 1.
        evt.Add(plain, true);
        evt.Add(s => calls += s.Length);
        evt.Invoke("abc");
        Assert.Equal(5, calls);
        evt.Remove(plain);
        evt.Invoke("x");
        Assert.Equal(6, calls);

        var pooled = EventX.Spawn("pooled");
        Assert.Equal("pooled", pooled.Name);
        // Disposing the event inside its own Invoke still lets both listeners run, taking calls to
        // 8, and the test expects listeners to remain afterwards.
        pooled.Add(() => { calls++; pooled.Dispose(); });
        pooled.Add(() => calls++);
        pooled.Invoke();
        Assert.Equal(8, calls);
        Assert.True(pooled.HasListener);

        Action boom = () => throw new InvalidOperationException();
        var risky = new EventX();
        risky.Add(boom);
        // An exception from a listener propagates out of Invoke.
        Assert.Throws<InvalidOperationException>(risky.Invoke);
        risky.Remove(boom);
        Assert.False(risky.HasListener);
        // Clear runs as the first listener, yet plain still runs in that same Invoke, taking calls
        // to 9. Afterwards no listeners remain.
        risky.Add(risky.Clear);
        risky.Add(plain);
        risky.Invoke();
        Assert.False(risky.HasListener);
        // The "n" listener adds 1 and the nested Invoke("m") adds 1, which makes 11. The plain
        // added during the call does not run in it.
        evt.Add(s => { if (s == "n") { evt.Invoke("m"); evt.Add(plain); } });
        evt.Invoke("n");
        Assert.Equal(11, calls);
    }

    [Fact] // job 17
    public void NotifierAndObserver()
    {
        var notifier = new Notifier<int>();
        var observer = new Observer<int>();
        var hits = 0;
        observer.E_OnNotify.Add(ctx => { Assert.Same(notifier, ctx.notifier); hits++; });
        observer.AttachTo(notifier);
        // Setting the same value again notifies nobody, so 1, 1, 2 give two hits.
        notifier.SetValue(1);
        notifier.SetValue(1);
        notifier.SetValue(2);
        Assert.Equal(2, hits);
        Assert.Equal(2, observer.Value);
        // After Detach, nothing more arrives, HasValue is false and Value throws.
        observer.Detach();
        notifier.SetValue(3);
        Assert.Equal(2, hits);
        Assert.False(observer.HasValue);
        Assert.Throws<Exception>(() => observer.Value);
        var old = new Notifier<int>();
        observer.AttachTo(old);
        // Attaching to a new notifier leaves the old one, so old.SetValue(4) reaches no one.
        // Detaching from old then leaves the observer on notifier.
        observer.AttachTo(notifier);
        old.SetValue(4);
        Assert.Equal(2, hits);
        old.Detach(observer);
        Assert.Same(notifier, observer.Notifier);
    }

    [Fact] // job 17: groups and rules
    public void ObserverGroups()
    {
        var notifiers = new NotifierGroup();
        var n = notifiers.AddNewNotifier<int>();
        var observers = new ObserverGroup();
        var watching = observers.AddNew<int>(n);
        var idle = observers.AddNew();
        var hits = 0;
        watching.E_OnNotify.Add(_ => hits++);
        // Even the value 0 on a fresh notifier triggers a notification.
        n.SetValue(0);
        Assert.Equal(1, hits);
        // After RemoveAll, watching is still expected to be attached, and AddNew hands back the
        // same idle observer.
        observers.RemoveAll();
        Assert.True(watching.IsAttached);
        Assert.Same(idle, observers.AddNew());

        var multi = new MultiObserver();
        multi.AttachTo(n);
        var second = new Notifier();
        multi.AttachTo(second);
        multi.DetachAll();
        Assert.False(((IObserver)multi).IsAttached);
        multi.E_OnNotify.Add(_ => hits++);
        // Dispose on the MultiObserver is expected to drop the listeners on E_OnNotify.
        multi.Dispose();
        Assert.False(multi.E_OnNotify.HasListener);

        // Removing the notifier from its group detaches its observers and clears its value.
        notifiers.RemoveNotifier(n);
        Assert.False(watching.IsAttached);
        Assert.False(n.HasValue);
    }

    [Fact] // job 18
    public void TagAndDelegateFilters()
    {
        var both = new List<string> { "x", "y" };
        var onlyY = new List<string> { "y" };
        using var with = WithTagsFilter.Spawn("x", "y");
        using var without = WithoutTagsFilter.Spawn("x");
        // WithTags needs every tag and WithoutTags rejects any of its tags, so with matches only
        // both and without matches only onlyY.
        Assert.True(with.Match(both));
        Assert.False(with.Match(onlyY));
        Assert.False(without.Match(both));
        Assert.True(without.Match(onlyY));
        Assert.Equal(new[] { onlyY }, without.FilterItems(new[] { both, onlyY }, new List<ICollection<string>>()));
        var even = DelegateFilter<int>.Spawn(i => i % 2 == 0);
        Assert.Equal(new[] { 2, 4 }, even.FilterItems(new[] { 1, 2, 3, 4 }, new List<int>()));
        // The collection holds x, which without rejects, so MatchAll is false.
        Assert.True(new List<IFilter<ICollection<string>>> { with, without }.MatchAll(new[] { "x", "y", "z" }) == false);
        even.Dispose();
    }

    [Fact] // job 18: rules
    public void FilterRules()
    {
        // An empty WithTags filter does not match null, while a WithoutTags filter does.
        Assert.False(WithTagsFilter.Spawn().Match(null));
        Assert.True(WithoutTagsFilter.Spawn("a").Match(null));
        var used = WithTagsFilter.Spawn("x");
        used.Dispose();
        var reused = WithTagsFilter.Spawn("z");
        // A disposed filter returns to the pool and is spawned again, carrying only the new tag z.
        Assert.Same(used, reused);
        Assert.True(reused.Match(new[] { "z" }));
        var emptied = DelegateFilter<int>.Spawn(_ => false);
        emptied.Dispose();
        // A disposed DelegateFilter no longer holds its delegate, and it is expected to match
        // every item.
        Assert.True(emptied.Match(1));
        // The selector maps an item to its tags before the filter checks them.
        Assert.True(WithTagsFilter.Spawn(new HashSet<string> { "q" }).Match("q", s => new[] { s }));
    }

    [Fact] // job 19
    public void SerializableWrappers()
    {
        var grid = new SerializableArray2D<int>(2, 2);
        grid[1, 1] = 5;
        grid[0, 1] = 3;
        // Resizing keeps the cells that fit in both sizes and fills the new cells with default
        // values.
        grid.SetSize(3, 3);
        Assert.Equal((5, 3, 0), (grid[1, 1], grid[0, 1], grid[2, 2]));
        Assert.Throws<IndexOutOfRangeException>(() => grid[3, 0]);

        var dict = new StringIntDict { ["a"] = 1, ["b"] = 2 };
        // The private kvPairs field carries the data between OnBeforeSerialize and
        // OnAfterDeserialize. Copying it into a dictionary with a stale entry checks that loading
        // replaces that entry.
        var pairs = typeof(SerializableDictionary<string, int>).GetField("kvPairs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        ((ISerializationCallbackReceiver)dict).OnBeforeSerialize();
        var loaded = new StringIntDict { ["stale"] = 9 };
        pairs.SetValue(loaded, pairs.GetValue(dict));
        ((ISerializationCallbackReceiver)loaded).OnAfterDeserialize();
        Assert.Equal(dict, loaded);
        var byCell = new SerializableDictionary<Vector2Int, int> { [new Vector2Int(1, 2)] = 7 };
        Assert.Equal(byCell, JsonUtility.FromJson(JsonUtility.ToJson(byCell), byCell.GetType()));
    }

    [Fact] // job 19: rules
    public void SerializableRules()
    {
        var grid = new SerializableArray2D<string>(2, 1);
        grid[1, 0] = "kept";
        // Shrinking drops the cell, so growing back gives null rather than "kept".
        grid.SetSize(1, 1);
        grid.SetSize(2, 1);
        Assert.Null(grid[1, 0]);
        Assert.False(grid.ContainsIndex(2, 0));

        object dec = new SerializableDecimal(1.25m);
        ((ISerializationCallbackReceiver)dec).OnBeforeSerialize();
        ((ISerializationCallbackReceiver)dec).OnAfterDeserialize();
        Assert.Equal(1.25m, ((SerializableDecimal)dec).Value);
        var culture = CultureInfo.CurrentCulture;
        // The value is written under a culture that uses a comma as decimal separator and read
        // back under the invariant culture, and 1.25 must survive. The original culture is
        // restored afterwards.
        CultureInfo.CurrentCulture = new CultureInfo("") { NumberFormat = { NumberDecimalSeparator = "," } };
        ((ISerializationCallbackReceiver)dec).OnBeforeSerialize();
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        ((ISerializationCallbackReceiver)dec).OnAfterDeserialize();
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(1.25m, ((SerializableDecimal)dec).Value);
        object type = new SerializableType(typeof(List<int>));
        ((ISerializationCallbackReceiver)type).OnBeforeSerialize();
        ((ISerializationCallbackReceiver)type).OnAfterDeserialize();
        Assert.Equal(typeof(List<int>), ((SerializableType)type).Value);

        // A default NullableInt converts to null, and reading Value from a default NullableBool
        // throws.
        Assert.Null((int?)default(NullableInt));
        Assert.Throws<InvalidOperationException>(() => default(NullableBool).Value);
        Assert.Equal(new NullableInt(3), new NullableInt(3));
        Assert.Equal(new NullableFloat(1.5f), new NullableFloat(1.5f));
        Assert.Equal(new NullableBool(true), new NullableBool(true));
    }

    [Fact] // job 20
    public void TextBuilderAndRichText()
    {
        using var tb = TextBuilder.Spawn();
        tb.AppendLine("class A");
        // The scope writes the braces and indents its body by the default four spaces.
        using (tb.CurlyBraceScope())
            tb.AppendLine("int x;");
        Assert.Equal("class A\n{\n    int x;\n}\n", tb.ToString());
        Assert.Equal("<b>hi</b>", "hi".Bold());
        // The colour is written as uppercase RRGGBBAA hex around the text it wraps.
        Assert.Equal("<color=#FF0000FF><i>x</i></color>", "x".Italic().Color(new Color(1, 0, 0, 1)));
    }

    [Fact] // job 20: rules
    public void TextRules()
    {
        var tb = TextBuilder.Spawn();
        tb.Indenter = "\t";
        using (tb.IndentScope(2))
        {
            // The level set inside the scope applies to the block, so each line gets five tabs.
            // Leaving the scope restores the level it started from, which is 0.
            tb.IndentLevel = 5;
            tb.AppendBlock("a\nb\n");
        }
        Assert.Equal(0, tb.IndentLevel);
        tb.AppendJoin(", ", new[] { 1, 2, 3 });
        // "1, 2, 3" loses its last three characters, ", 3".
        tb.Backspace(3);
        Assert.Equal("\t\t\t\t\ta\n\t\t\t\t\tb\n1, 2", tb.Flush());
        tb.Dispose();
        var again = TextBuilder.Spawn();
        // After Dispose, the pool returns the same builder with the indenter back to four spaces.
        Assert.Same(tb, again);
        again.Indent();
        again.AppendLine("y");
        Assert.Equal("    y\n", again.Flush());
        again.Dispose();
    }

    [Fact] // job 21
    public void InstancedDrawingInBatches()
    {
        EngineHost.InstancedDraws.Clear();
        var drawer = new MashInstanceDrawer();
        drawer.Draw(Enumerable.Repeat(Matrix4x4.identity, 1024));
        // 1024 matrices are split into batches of at most 1023, here 1023 and 1.
        Assert.Equal(new[] { 1023, 1 }, EngineHost.InstancedDraws.Select(d => d.Count));
    }

    [Fact] // job 21: rules
    public void DrawerRules()
    {
        EngineHost.InstancedDraws.Clear();
        var drawer = new MashInstanceDrawer { originalMatrix4x4 = Matrix4x4.TRS(Vector3.up, Quaternion.identity, Vector3.one) };
        drawer.Draw(Enumerable.Repeat(Matrix4x4.identity, 1023));
        // A null result from the selector drops that item, so only 1 and 3 are drawn.
        drawer.Draw(new[] { 1f, 0f, 3f }, x => x == 0 ? (Matrix4x4?)null : Matrix4x4.TRS(new Vector3(x, 0, 0), Quaternion.identity, Vector3.one));
        drawer.Draw(new int[0], _ => Matrix4x4.identity);
        // Exactly 1023 matrices fit in one batch, and an empty input still records a draw of 0
        // matrices.
        Assert.Equal(new[] { 1023, 2, 0 }, EngineHost.InstancedDraws.Select(d => d.Count));
        // The matrix for x = 3, combined with the drawer's offset of one unit up, maps the origin
        // to (3, 1, 0).
        Near(new Vector3(3, 1, 0), EngineHost.InstancedDraws[1].Matrices[1].MultiplyPoint(Vector3.zero));
    }
}
