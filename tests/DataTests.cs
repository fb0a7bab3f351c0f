/*
 * Checks the Data value type and the systems built on it: parsing text, arithmetic across numbers
 * and tuples, reading array and tuple items, and round trips through Json.NET and through a copy
 * of its SerializeField fields. Later facts look up named combiners, run a DataCapsule whose
 * processor clamps values and notifies observers only on change, and reuse pooled DataItem slots
 * keyed by string. The Serial collection keeps these facts off tests that share the same pools and
 * registries.
 */
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Utility.DataStruct;
using Utility.DataSystem;
using Utility.ObserverPattern;
using Utility.PoolSystem;
using Xunit;
using Types = Utility.DataStruct.Data.Types;

[Collection("Serial")]
public class DataTests
{
    // Job 34: typed values.
    [Fact]
    public void Data_CreatesParsesReadsAndComputes()
    {
        // The group separator in "1,000" is accepted, giving 1000.
        Assert.Equal(1000, Data.Parse(Types.Number, "1,000").AsDouble());
        Assert.Equal((Data)5, (Data)2 + 3);
        // Null acts as zero in addition, so Null + 5 is 5.
        Assert.Equal((Data)5, Data.Null + 5);
        // An int and a float holding the same number compare equal.
        Assert.True((Data)3 == (Data)3f);
        Assert.True(Data.New(new[] { 1, 2, 3 }).TryGetItem(1, out var item));
        Assert.Equal((Data)2, item);
        // (1,2,3,4) + (1,1,1,1) gives (2,3,4,5); negated it is (-2,-3,-4,-5), and times 0.5 it
        // becomes the FloatTuple4 (1,1.5,2,2.5).
        var sum = (Data)new IntTuple4(1, 2, 3, 4) + new IntTuple4(1, 1, 1, 1);
        Assert.Equal(new IntTuple4(-2, -3, -4, -5), (-sum).AsIntTuple4());
        Assert.Equal(new FloatTuple4(1, 1.5f, 2, 2.5f), (sum * 0.5f).AsFloatTuple4());
    }

    [Fact]
    public void Data_TypeRulesAndErrors()
    {
        // Adding a string or a tuple to a plain number throws, as does reading Null as an int,
        // though the tuple read below returns its given fallback.
        Assert.ThrowsAny<System.Exception>(() => (Data)1 + "x");
        Assert.ThrowsAny<System.Exception>(() => (Data)1 + new IntTuple4());
        Assert.ThrowsAny<System.Exception>(() => Data.Null.AsInt());
        // Mixing IntTuple4 with FloatTuple4, or dividing an IntTuple4 by 2, widens the result to
        // FloatTuple4: (1,2,3,4) / 2 gives (0.5,1,1.5,2).
        Assert.Equal(new FloatTuple4(2, 3, 4, 5), ((Data)new IntTuple4(1, 2, 3, 4) + new FloatTuple4(1, 1, 1, 1)).AsFloatTuple4());
        Assert.Equal(new FloatTuple4(0.5f, 1, 1.5f, 2), ((Data)new IntTuple4(1, 2, 3, 4) / 2).AsFloatTuple4());
        Assert.Equal(new FloatTuple4(9, 9, 9, 9), Data.Null.AsFloatTuple4(new FloatTuple4(9, 9, 9, 9)));
        // Equality does not widen: an IntTuple4 and a FloatTuple4 with the same components are
        // unequal.
        Assert.False((Data)new IntTuple4(1, 2, 3, 4) == (Data)new FloatTuple4(1, 2, 3, 4));
    }

    [Fact]
    public void Data_ArraysAndTuplesReadBack()
    {
        // Number arrays compare by value whatever the source element type, and an empty list
        // equals EmptyNumberArray.
        Assert.Equal(Data.New(new[] { 1, 2 }), Data.New(new[] { 1f, 2f }));
        Assert.Equal(Data.New(new[] { 1, 2 }), Data.New(new double[] { 1, 2 }));
        Assert.Equal(Data.EmptyNumberArray, Data.New(new List<int>()));
        Assert.False(Data.EmptyNumberArray.TryGetItem(0, out _));

        // Elements holding a comma and quotes come back unchanged through ToString and Parse.
        var strings = Data.New(new[] { "a,b", "\"c\"" });
        Assert.Equal(strings, Data.Parse(Types.StringArray, strings.ToString()));
        Assert.True(strings.TryGetItem(0, out var first));
        Assert.Equal("a,b", first.AsString());
        var ints = new List<int>();
        // AsIntArray fills the list the caller passes in.
        Data.New(new[] { 4, 5 }).AsIntArray(ints);
        Assert.Equal(new[] { 4, 5 }, ints);

        var floats = new FloatTuple4(0.1f, -2, 3.25f, 1e-7f);
        Assert.Equal((Data)floats, Data.Parse(Types.FloatTuple4, ((Data)floats).ToString()));
        Assert.True(((Data)floats).TryGetItem(2, out var z));
        Assert.Equal(3.25, z.AsDouble());
        Assert.False(((Data)new IntTuple4()).TryGetItem(4, out _));

        // The text form is 32 hex digits, one pair per byte; item 9 reads as the number 9, and
        // index 16 is out of range.
        var bytes = Data.Parse(Types.ByteTuple16, "000102030405060708090A0B0C0D0E0F");
        Assert.Equal("000102030405060708090A0B0C0D0E0F", bytes.ToString());
        Assert.True(bytes.TryGetItem(9, out var b9));
        Assert.Equal((Data)9, b9);
        Assert.False(bytes.AsByteTuple16().TryGetByte(16, out _));
        // An IntTuple4 written with three components fails to parse with FormatException.
        Assert.Throws<FormatException>(() => Data.Parse(Types.IntTuple4, "(1, 2, 3)"));
    }

    // Job 35: saved and loaded.
    public static readonly TheoryData<Data> Saved = new TheoryData<Data>
    {
        Data.Null, 1.25, "a, \"b\"", Data.New(new[] { 1, 2, 3 }), new IntTuple4(1, -2, 3, 4),
        new FloatTuple4(0.5f, 1, 2, 3), true, Data.New(System.Guid.NewGuid()), Data.NewEnum(3),
    };

    /// <summary>
    /// Each value is saved inside an array by Json.NET and also through the engine path below; both
    /// must load back equal.
    /// </summary>
    [Theory, MemberData(nameof(Saved))]
    public void Data_SavesAndLoads(Data data)
    {
        var json = JsonConvert.SerializeObject(new[] { data });
        Assert.Equal(data, JsonConvert.DeserializeObject<Data[]>(json)[0]);
        Assert.Equal(data, ThroughEngineSerializer(data));
    }

    // The engine's part: it calls OnBeforeSerialize, keeps the [SerializeField] fields, and on load
    // sets them on a fresh value and calls OnAfterDeserialize.
    static Data ThroughEngineSerializer(Data data)
    {
        // Data is boxed so that FieldInfo.SetValue and the interface calls all act on one copy;
        // since default(Data) is the target of SetValue, Data is a value type, and an unboxed
        // local would be copied on each call.
        object saved = data, loaded = default(Data);
        ((ISerializationCallbackReceiver)saved).OnBeforeSerialize();
        // Only non-public instance fields marked SerializeField are copied, as the engine would
        // keep them.
        foreach (var field in typeof(Data).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            if (field.IsDefined(typeof(SerializeField))) field.SetValue(loaded, field.GetValue(saved));
        ((ISerializationCallbackReceiver)loaded).OnAfterDeserialize();
        return (Data)loaded;
    }

    // Job 36: named combiners.
    [Fact]
    public void Combiners_BuiltinsAreRegisteredAndCombine()
    {
        // Every built-in combiner is found by name, while an unknown name gives null.
        foreach (var key in new[] { "Add", "Multiply", "TakeMax", "TakeMin", "And", "Or", "Xor", "Override", "None" })
            Assert.NotNull(DataCombinerCenter.Get(key));
        Assert.Equal((Data)5, DataCombinerCenter.Get(DataBuiltin.DataCombiners.TakeMax)(2, 5));
        // Override with a Null second value keeps the first, None always keeps the first, and
        // Multiply with a Null first value returns the other operand.
        Assert.Equal((Data)1, DataCombinerCenter.Get(DataBuiltin.DataCombiners.Override)(1, Data.Null));
        Assert.Equal((Data)1, DataCombinerCenter.Get(DataBuiltin.DataCombiners.None)(1, 2));
        Assert.Equal((Data)true, DataCombinerCenter.Get(DataBuiltin.DataCombiners.Xor)(true, false));
        Assert.Equal((Data)new IntTuple4(1, 2, 3, 4), DataCombinerCenter.Get(DataBuiltin.DataCombiners.Multiply)(Data.Null, new IntTuple4(1, 2, 3, 4)));
        Assert.Null(DataCombinerCenter.Get("Unknown"));
    }

    // Job 37: observable values.
    class Clamp : IDataProcessor<int>
    {
        /// <summary>
        /// Keeps each stored value within 0 to 100.
        /// </summary>
        public int Process(int data) => System.Math.Clamp(data, 0, 100);
    }

    [Fact]
    public void DataCapsule_ProcessesAndNotifiesOnChange()
    {
        // The processor runs when the value is set, so 150 is stored as 100.
        var hp = new DataCapsule<int>("hp", 50).AddProcessor(new Clamp());
        Assert.Equal(50, hp.Value);
        int notified = 0;
        var observer = new Observer<int>();
        observer.E_OnNotify.Add(() => notified++);
        observer.AttachTo(hp.Notifier);

        hp.Value = 150;
        Assert.Equal(100, hp.Port.Value);
        Assert.Equal(100, observer.Value);
        Assert.Equal(1, notified);
        // Setting 100 again does not change the stored value, so no second notification fires.
        hp.Value = 100;
        Assert.Equal(1, notified);

        // Reset restores the initial 50 and detaches the observer.
        hp.Reset();
        Assert.Equal(50, hp.Value);
        Assert.False(observer.IsAttached);
    }

    // Job 38: pooled keyed items.
    public class Slot : DataItem<string>
    {
        public int inits;
        protected override void OnInit() => inits++;
    }

    [Fact]
    public void DataItemDict_CreatesOnFirstUseAndDisposesOnRemove()
    {
        var dict = new DataItemDict<string, Slot>();
        // The indexer creates a slot on first use, sets its Key and runs OnInit once; later reads
        // return the same slot.
        var slot = dict["a"];
        Assert.Equal("a", slot.Key);
        Assert.Same(slot, dict["a"]);
        Assert.Equal(1, slot.inits);

        // Remove clears the key and returns the slot for reuse, so the next new key "b" gets the
        // same instance; a second Remove of "a" returns false, and Clear empties the key too.
        Assert.True(dict.Remove("a"));
        Assert.Null(slot.Key);
        Assert.False(dict.Remove("a"));
        Assert.Same(slot, dict["b"]);
        Assert.Equal("b", slot.Key);
        dict.Clear();
        Assert.Null(slot.Key);
    }
}
