/*
 * Tests the general helpers of the Utility library: list, array and pooled-buffer extensions,
 * string splitting and natural ordering, clamps, remaps and intervals, version numbers, attribute
 * display names, reflection lookups, attribute-driven reset, rect layout, shapes and rotations,
 * and small value types such as time data, id references and validation. The class runs in the
 * Serial collection because several tests dispose a pooled object and expect the next spawn to
 * return the same instance, which parallel tests sharing the pools could disturb. Near is also
 * imported statically by CoreMathEventsTests.
 */
using UnityEngine;
using Utility;
using Utility.Mathematics;
using Xunit;

// Jobs 1-8 and 10 of PLAN.md: the core helpers. Buffers and TextBuilder are pooled, so serial.
[Collection("Serial")]
public class CoreHelpersTests
{
    /// <summary>
    /// The vectors count as equal when their difference is shorter than 1e-4. Vector2 arguments
    /// reach this method through an implicit conversion to Vector3.
    /// </summary>
    internal static void Near(Vector3 e, Vector3 a) => Assert.True((e - a).magnitude < 1e-4f, $"expected {e}, got {a}");

    [Fact] // job 1
    public void ListArrayCollectionAndBuffers()
    {
        var list = new List<string> { "a", "b", "c", "d", "e" };
        // Indices 3 and 1 remove "d" and "b", which leaves a, c, e.
        list.RemoveIndices(new List<int> { 3, 1 });
        Assert.Equal(new[] { "a", "c", "e" }, list);

        // Disposing returns the list to the pool, and the next spawn is expected to hand back that
        // same list, emptied.
        var first = Buffers.SpawnList(new[] { 1, 2 });
        first.Dispose();
        var again = Buffers.SpawnList<int>();
        Assert.Same(first, again);
        Assert.Empty(again);
        again.Dispose();

        // With width 3 and 2 rows, the flat array fills row by row: grid[1, 2] is flat index 1*3+2
        // = 5, which holds 6. TryGet(2, 0) falls outside the first dimension, which has length 2.
        var grid = new[] { 1, 2, 3, 4, 5, 6 }.ConvertTo2D(3, 2);
        Assert.Equal(6, grid[1, 2]);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, grid.ConvertTo1D());
        Assert.False(grid.TryGet(2, 0, out _));
        var set = new List<int> { 1 };
        // AddUnique reports false for a value already present. AddRangeUnique also skips the
        // repeated 2 within its own input.
        Assert.False(set.AddUnique(1));
        set.AddRangeUnique(new[] { 2, 2, 3 });
        Assert.Equal(new[] { 1, 2, 3 }, set);
    }

    [Fact] // job 1: rules, and the RemoveNull slip
    public void ListRules()
    {
        var a = new object(); var b = new object();
        var withNulls = new List<object> { a, b };
        // RemoveNull is tried on a list with no nulls and on one with nulls at the start, in the
        // middle and at the end.
        withNulls.RemoveNull();
        Assert.Equal(new[] { a, b }, withNulls);
        withNulls = new List<object> { null, a, null, b, null };
        withNulls.RemoveNull();
        Assert.Equal(new[] { a, b }, withNulls);

        var removed = new List<int>();
        var nums = new List<int> { 1, 2, 3, 4, 5 };
        // The first two items move into removed in their original order.
        nums.RemoveFirst(2, removed);
        Assert.Equal(new[] { 3, 4, 5 }, nums);
        Assert.Equal(new[] { 1, 2 }, removed);
        // Both clamps index 9 to the last position, which holds 5. Without a clamp, -1 is simply
        // reported as missing.
        Assert.Equal(5, nums.TryGet(9, ListEX.ClampOption.Both));
        Assert.False(nums.TryGet(-1, out _));

        var letters = new List<string> { "a", "b", "c", "d", "e", "f" };
        letters.RemoveIndices(new[] { 4, 1 });
        Assert.Equal(new[] { "a", "c", "d", "f" }, letters);
        Assert.Equal(2, new[] { 0, 0, 1 }.FindNextIndexInSeries());
    }

    [Fact] // job 2
    public void StringNaturalOrderAndPaths()
    {
        var names = new List<string> { "item10", "item2", "item1" };
        // Runs of digits compare as numbers, so item2 sorts before item10.
        names.Sort(NaturalComparator.Inst);
        Assert.Equal(new[] { "item1", "item2", "item10" }, names);
        // With true the result is ".c", taken from the last dot and including it. A string without
        // the separator gives null.
        Assert.Equal(".c", "a.b.c".GetSuffix(".", true));
        Assert.Null("abc".GetSuffix(".", true));
        Assert.Equal("a", PathUtility.GetTopDirectory("/a/b/c"));
        // Backslashes become forward slashes when the path is combined.
        Assert.Equal("a/b/c", PathUtility.Combine("a", "b\\c"));
    }

    [Fact] // job 2: rules
    public void SplitAndCompareRules()
    {
        var parts = new List<string> { "old" };
        // The list starts with "old", so Split must clear it first. The trailing "::" adds an
        // empty third piece, and the returned count is 3.
        Assert.Equal(3, "a::b::".Split("::", parts));
        Assert.Equal(new[] { "a", "b", "" }, parts);
        "a,,b".Split(',', parts, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(new[] { "a", "b" }, parts);
        // A string that is a prefix sorts first, and letters decide before numbers. The 11-digit
        // run, too large for int, still sorts after 9. null sorts before "".
        Assert.True(NaturalComparator.Compare("a", "a1") < 0);
        Assert.True(NaturalComparator.Compare("b1", "a2") > 0);
        Assert.True(NaturalComparator.Compare("tel13800138000", "tel9") > 0);
        Assert.True(NaturalComparator.Compare(null, "") < 0);
        Assert.Equal("a\n", "a\n".ToSBC().ToDBC());
    }

    [Fact] // job 3
    public void ClampRoundRemapAndIntervals()
    {
        // Periodic wraps -3 into [0, 10] as -3 + 10 = 7. PingPong reflects 13 at 10 back to 10 - 3
        // = 7.
        Assert.Equal(7f, (-3f).Clamp(0, 10, ClampTypes.Periodic));
        Assert.Equal(7f, 13f.Clamp(0, 10, ClampTypes.PingPong));
        // 3 lies at 3/10 of [0, 10], which maps to 10 + 0.3 * 10 = 13 in [10, 20].
        Assert.Equal(13, 3.Remap(0, 10, 10, 20));
        Assert.Equal(new IntInterval(3, 5), new IntInterval(0, 5).GetIntersect(new IntInterval(3, 8)));
        Assert.Equal(new FloatInterval(3, 5), new FloatInterval(0, 5).GetIntersect(new FloatInterval(3, 8)));
        // MidPointAbs rounds the half away from zero, so -2.5 becomes -3.
        Assert.Equal(-3f, (-2.5f).Round(RoundTypes.MidPointAbs));
    }

    [Fact] // job 3: rules, and the IsIntersect, IsInInterval and Shift slips
    public void IntervalRules()
    {
        // Closed intervals that only touch, such as [0, 1] and [1, 2] or [5, 6] and [0, 5], are
        // expected to intersect in either order. Disjoint ones are not.
        Assert.False(new IntInterval(0, 1).IsIntersect(new IntInterval(5, 6)));
        Assert.False(new FloatInterval(0, 1).IsIntersect(new FloatInterval(5, 6)));
        Assert.True(new IntInterval(0, 1).IsIntersect(new IntInterval(1, 2)));
        Assert.False(new IntInterval(0, 1, false, true).IsIntersect(new IntInterval(1, 2)));
        Assert.True(new FloatInterval(5, 6).IsIntersect(new FloatInterval(0, 5)));

        // IsInInterval includes both ends by default for int and float values and bounds, and
        // named or positional flags open either end.
        Assert.True(0.IsInInterval(0, 10));
        Assert.False(10.IsInInterval(0, 10, maxInclude: false));
        Assert.True(0.IsInInterval(0f, 10f));
        Assert.False(0.IsInInterval(0f, 10f, minInclude: false));
        Assert.True(10f.IsInInterval(0, 10));
        Assert.False(0f.IsInInterval(0, 10, false));
        Assert.True(0f.IsInInterval(0f, 10f));
        Assert.False(10f.IsInInterval(0f, 10f, true, false));

        // A null min leaves the interval half-bounded. The shift moves only max, from 5 to 6, and
        // min.value stays int.MinValue.
        var shifted = new IntInterval(null, 5).Shift(1);
        Assert.True(shifted.IsHalfBounded);
        Assert.Equal(int.MinValue, shifted.min.value);
        Assert.Equal(6, shifted.max.value);
        Assert.Equal(new IntInterval(1, 3), new IntInterval(0, 2).Shift(1));
        Assert.True(new FloatInterval(0, null).Shift(1).IsHalfBounded);

        // Intersecting disjoint intervals and remapping a value outside its source range are both
        // expected to throw.
        Assert.Throws<Exception>(() => new IntInterval(0, 1).GetIntersect(new IntInterval(2, 3)));
        Assert.Throws<Exception>(() => 11.Remap(0, 10, 0, 1));
        // A null min means only the max of 3 applies, so 8 clamps to 3.
        Assert.Equal(3, 8.Clamp((int?)null, 3));
        // A single point with one end open holds nothing, so the interval is empty.
        Assert.True(new IntInterval(2, 2, false, true).IsEmpty);
        Assert.True(new FloatInterval(2, 2, true, false).IsEmpty);
    }

    [Fact] // job 4
    public void VersionNumbers()
    {
        // Parsing accepts an upper-case V and suffix, lower-cases the text, and splits the suffix
        // off at the underscore.
        var v = VersionNumber.Parse("V1.2.3_RC1");
        Assert.Equal("v1.2.3_rc1", v.ToString());
        Assert.Equal(new[] { "rc1" }, v.GetSuffixes());
        // The parts compare as numbers, so 2 < 10. The last assert expects a version with suffix
        // rc1 to equal one without it.
        Assert.True(VersionNumber.Parse("1.2.3") < VersionNumber.Parse("1.10.0"));
        Assert.Equal(new VersionNumber(1, 2, 3), v);
    }

    [Fact] // job 4: rules, and the unescaped-dot slip
    public void VersionNumberRules()
    {
        // Exactly three numeric parts are expected, and a leading letter other than v makes Parse
        // throw.
        Assert.False(VersionNumber.TryParse("12345", out _));
        Assert.False(VersionNumber.TryParse("1.2", out _));
        Assert.Throws<Exception>(() => VersionNumber.Parse("x1.2.3"));

        var v = new VersionNumber(1, 2, 3, "rc1");
        // Suffixes match whole, so "rc" is not found within "rc1".
        Assert.False(v.ContainsSuffix("rc"));
        // Adding a suffix appends it after the existing ones and reports false for a duplicate.
        // Removing it reports false once it is gone. An upper-case suffix throws.
        Assert.True(v.AddSuffix("rc"));
        Assert.False(v.AddSuffix("rc"));
        Assert.Equal("v1.2.3_rc1_rc", v.ToString());
        Assert.True(v.RemoveSuffix("rc"));
        Assert.Equal(new[] { "rc1" }, v.GetSuffixes());
        Assert.False(v.RemoveSuffix("rc"));
        Assert.Throws<Exception>(() => v.AddSuffix("RC"));
    }

    /// <summary>
    /// InspectorName supplies the display name; members without it, such as Pear, fall back to
    /// their own name.
    /// </summary>
    public enum Fruit { [InspectorName("Red Apple")] Apple, Pear }

    public static class Keys
    {
        /// <summary>
        /// Only const strings are listed as items. The static readonly NotConst is not, so its "c"
        /// is expected to have no display name.
        /// </summary>
        [InspectorName("Key A")] public const string A = "a";
        public const string B = "b";
        public static readonly string NotConst = "c";
    }

    public abstract class Shape { }
    public class Square : Shape, IEquatable<Square> { public bool Equals(Square other) => true; }

    [Fact] // job 5
    public void DisplayNamesAndReflection()
    {
        Assert.Equal("Red Apple", EnumEX.GetShowName(Fruit.Apple));
        Assert.Equal("Pear", EnumEX.GetShowName(Fruit.Pear));
        Assert.Throws<Exception>(() => EnumEX.GetNames(typeof(int)));

        Assert.Equal(new[] { "a", "b" }, ConstStringEnumUtility.GetItems(typeof(Keys)));
        Assert.Equal("Key A", ConstStringEnumUtility.GetItemShowname(typeof(Keys), "a"));
        Assert.Null(ConstStringEnumUtility.GetItemShowname(typeof(Keys), "c"));
        Assert.Null(ConstStringEnumUtility.GetItemShowname(typeof(Keys), null));

        // By default only the concrete Square is returned; with both flags true the abstract Shape
        // is included as well.
        Assert.Equal(new[] { typeof(Square) }, ReflectionEX.GetTypesOfBaseType<Shape>());
        Assert.Contains(typeof(Shape), ReflectionEX.GetTypesOfBaseType<Shape>(true, true));
        Assert.True(typeof(Square).HasInterface(typeof(IEquatable<>)));
        // With the flag set, the open List<> is expected to match the closed List<int>.
        Assert.True(typeof(List<>).IsAssignableFrom(typeof(List<int>), true));
        // A nested generic prints as its own short name with its type arguments:
        // Enumerator<Int32>.
        Assert.Equal("Enumerator<Int32>", typeof(List<int>.Enumerator).GetCodeName());
    }

    public class Resettable : IReset
    {
        /// <summary>
        /// A plain [Reset] returns the field to its default, so 5 becomes 0.
        /// </summary>
        [Reset] public int i = 5;
        [Reset(3)] public int j;
        [Reset] public List<int> list = new List<int> { 1 };
        [Reset] public ICollection<int> items = new List<int> { 1, 2 };
        [Reset] public Buffers.Queue<int> queue = Buffers.SpawnQueue<int>();
        [Reset] public int[] array = { 1, 2 };
        /// <summary>
        /// This mode keeps the array length and writes 7 into every slot, while the plain array
        /// above becomes zeros.
        /// </summary>
        [Reset(ResetTypes.SetArrayItemDefault, 7)] public int[] sevens = { 1, 2 };
        public int onResetCalls;
        /// <summary>
        /// The [OnReset] method is expected to run once for each Reset call.
        /// </summary>
        [OnReset] void Cleared() => onResetCalls++;
        public void Reset() => ResetUtility.Reset(this);
    }

    public class Counted : ResettableItem
    {
        [Reset] public string text;
        public int calls;
        protected override void OnReset() => calls++;
    }

    public class BadReset : IReset
    {
        /// <summary>
        /// The reset value is a string but the field is an int, and the test expects Reset to
        /// throw.
        /// </summary>
        [Reset("text")] public int wrongType;
        public void Reset() => ResetUtility.Reset(this);
    }

    [Fact] // job 6, and the Reset()/Clear() lookup slip (Buffers.Queue)
    public void ResetFromAttributes()
    {
        // j starts at 9 and the queue holds one item before Reset, which shows that both are
        // changed, not merely left at their defaults.
        var r = new Resettable { j = 9 };
        r.queue.Enqueue(1);
        r.Reset();
        Assert.Equal((0, 3), (r.i, r.j));
        Assert.Empty(r.list);
        Assert.Empty(r.items);
        Assert.Empty(r.queue);
        Assert.Equal(new[] { 0, 0 }, r.array);
        Assert.Equal(new[] { 7, 7 }, r.sevens);
        Assert.Equal(1, r.onResetCalls);
    }

    [Fact] // job 6: rules
    public void ResettableItemAndErrors()
    {
        var item = Utility.PoolSystem.SimplePools.Spawn<Counted>();
        // The pooled instance may have been used before, so the count is taken first. Dispose is
        // expected to clear text and call OnReset exactly once.
        var callsBefore = item.calls;
        item.text = "x";
        item.Dispose();
        Assert.Null(item.text);
        Assert.Equal(callsBefore + 1, item.calls);
        Assert.Throws<Exception>(() => new BadReset().Reset());
    }

    [Fact] // job 7
    public void RectLayout()
    {
        // Cutting 30 from the right leaves a rect 70 wide; the cut piece starts at x = 70.
        var rest = new Rect(0, 0, 100, 50).CutXMax(30, out var cut);
        Assert.Equal(new Rect(0, 0, 70, 50), rest);
        Assert.Equal(new Rect(70, 0, 30, 50), cut);

        var cells = new List<Rect>();
        // 300 wide: the preferred 100 goes to the first cell, and the second, with only a minimum
        // of 50, takes the remaining 200 starting at x = 100.
        var used = new Rect(0, 0, 300, 20).DivideByConstrains_Horizontal(
            new[] { new SizeConstrain(preferred: 100), new SizeConstrain(min: 50) }, cells);
        Assert.Equal(new[] { 100f, 200f }, cells.Select(c => c.width));
        Assert.Equal(100f, cells[1].x);
        Assert.Equal(300f, used.width);
    }

    [Fact] // job 7: rules
    public void RectRules()
    {
        var r = new Rect(10, 0, 100, 50);
        // Cutting more than the width takes the whole rect, leaving a zero-width rest at the old
        // xMax of 110.
        Assert.Equal(new Rect(110, 0, 0, 50), r.CutXMin(500, out var all));
        Assert.Equal(r, all);
        Assert.Throws<NotSupportedException>(() => r.Cut(RectEX.Dirs.Center, 1, out _));
        // Resize_XMin(20) moves the left edge 20 outward, from 10 to -10, so the width grows to
        // 120.
        Assert.Equal(new Rect(-10, 0, 120, 50), r.Resize_XMin(20));
        // Moving xMin to 130, past xMax 110, gives the span from 110 to 130, which is 20 wide.
        Assert.Equal(new Rect(110, 0, 20, 50), r.SetXMinTo(130));
        // The shorter side grows about the centre: height 60 becomes 100, and y goes from 20 to 50
        // - 50 = 0.
        Assert.Equal(new Rect(0, 0, 100, 100), new Rect(0, 20, 100, 60).ExpandToSquare());

        var rows = new List<Rect>();
        // The rows take their maxima of 10 and 5, stacked from y = 0. The remaining 15 of the 30
        // stays unused.
        new Rect(0, 0, 10, 30).DivideByConstrains_Vertical(new[] { new SizeConstrain(max: 10), new SizeConstrain(max: 5) }, rows);
        Assert.Equal(new[] { 0f, 10f }, rows.Select(x => x.y));
        Assert.Equal(new[] { 10f, 5f }, rows.Select(x => x.height));
    }

    [Fact] // job 8
    public void VectorsAndShapes()
    {
        // The ray starts 5 away from the centre of a unit sphere, so it hits at 5 - 1 = 4.
        Assert.True(Sphere.UnitSphere.RayCast(new Ray(new Vector3(0, 0, -5), Vector3.forward), out var t));
        Assert.Equal(4f, t, 4);
        // The corners are given out of order. Position is the smaller corner (0, 0, 0), and Sides
        // is their difference (2, 1, 1).
        var cuboid = Cuboid.NewByMinMax(new Vector3(2, 0, 0), new Vector3(0, 1, 1));
        Assert.Equal(Vector3.zero, cuboid.Position);
        Assert.Equal(new Vector3(2, 1, 1), cuboid.Sides);
        // The direction has length 2, yet t is expected to be 2, the distance from x = -3 to the
        // hit at x = -1.
        Assert.True(Circle.UnitCircle.RayCast(new Ray2D(new Vector2(-3, 0), new Vector2(2, 0)), out var tc));
        Assert.Equal(2f, tc, 4);
        // Rotation4 steps wrap at 4, so 3 + 2 gives 1.
        Assert.Equal(new Rotation4(1), new Rotation4(3) + new Rotation4(2));
        Assert.Equal(new Rotation4(1), Rotation4.ParseVector(new Vector2(1, 0)));
        // One quarter turn equals two eighth steps.
        Assert.Equal(new Rotation8(2), (Rotation8)new Rotation4(1));
        var tags = new TagSet();
        // Comma, full-width semicolon and semicolon all separate tags, and the repeated "a" is
        // stored once.
        tags.ParseAdd("a,b；c;a");
        Assert.Equal(3, tags.Count);
    }

    [Fact] // job 8: rules, and the Sphere and Rotate(Rotation) slips
    public void ShapeRules()
    {
        Assert.Equal(1f, Sphere.UnitSphere.Radius);
        // A ray starting at the centre hits the surface at distance 1. A ray that starts outside
        // and points away misses.
        Assert.True(Sphere.UnitSphere.RayCast(new Ray(Vector3.zero, Vector3.up), out var inside));
        Assert.Equal(1f, inside, 4);
        Assert.False(Sphere.UnitSphere.RayCast(new Ray(new Vector3(0, 0, 5), Vector3.forward), out _));
        Assert.Throws<ArgumentException>(() => new Sphere(-1));
        // The negative side of -2 moves the position from x = 5 to 3.
        Assert.Equal(new Vector3(3, 0, 0), new Cuboid(new Vector3(5, 0, 0), new Vector3(-2, 1, 1)).Position);

        var x = new Vector2(1, 0);
        // A half turn in each rotation type reverses x. Rotation4(1) turns up, (0, 1), to (1, 0).
        Near(new Vector2(-1, 0), x.Rotate(new Rotation4(2)));
        Near(new Vector2(-1, 0), x.Rotate(new Rotation6(3)));
        Near(new Vector2(-1, 0), x.Rotate(new Rotation8(4)));
        Near(x, Vector2.up.Rotate(new Rotation4(1)));
        Assert.Equal(90f, new Vector2(0, 1).AngleTo(new Vector2(1, 0)), 3);
    }

    public class Guided : IGuid { public Guid Id { get; set; } = Guid.NewGuid(); }
    public class Check : IValidatable { public bool ok; public bool IsValid() => ok; }

    [Fact] // job 10
    public void SmallValueHelpers()
    {
        var time = new TimeData();
        // The second argument is the unscaled delta and the third the time scale. After two calls,
        // Time is 2 * 0.02 * 0.5 = 0.02 and UnscaledTime is 0.04.
        TimeDataUtility.Update(time, 0.02f, 0.5f);
        TimeDataUtility.Update(time, 0.02f, 0.5f);
        Assert.Equal(2, time.Frames);
        Assert.Equal(0.02f, time.Time, 5);
        Assert.Equal(0.04f, time.UnscaledTime, 5);
        TimeDataUtility.Reset(time);
        Assert.Equal(0, time.Frames);

        var obj = new Guided();
        // The reference resolves while the id is unchanged. After the id changes, Obj is null and
        // the reference converts to false.
        var idRef = obj.IdRef();
        Assert.Same(obj, idRef.Obj);
        obj.Id = Guid.NewGuid();
        Assert.Null(idRef.Obj);
        Assert.False(idRef);

        // Items that are not IValidatable, such as the string, are skipped, and any invalid item
        // makes the whole check false.
        Assert.True(new object[] { new Check { ok = true }, "plain" }.ValidateItems());
        Assert.False(new[] { new Check { ok = true }, new Check() }.ValidateItems());
        // A null item fails unless the flag allowing null is true.
        Assert.False(new Check[] { null }.ValidateItems());
        Assert.True(new Check[] { null }.ValidateItems(true));
        Assert.True(((Check)null).Validate(true));
    }
}
