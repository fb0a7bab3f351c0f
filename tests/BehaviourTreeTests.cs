/*
 * Builds small behaviour trees with the BTNodes factory helpers, ticks them by hand through a root
 * node, and checks each node's Status, the root's IsDone flag and the printed tree. Nodes read and
 * write the DataBoard that reaches them from the root. The cases cover sequences, selectors, the
 * four composites meeting an Error, check nodes and If gates, decorators, Data nodes that share or
 * replace the board, and the typed storage inside the board.
 */
using Utility.BehaviourTree;
using Xunit;
using static Utility.BehaviourTree.BTNodes;

public class BehaviourTreeTests
{
    [Fact]
    public void Job_SequenceWithBoardCheckAndWait_EndsTheTreeAfterTheWait()
    {
        var root = Root();
        // The Act writes hp = 5 first, so the later CheckGreater("hp", 3) passes and the sequence
        // goes on to the one-second Wait.
        root.Add(Sequence().Add(Act(db => db.Set("hp", 5)), CheckGreater("hp", 3), Wait(1f)));

        // Two ticks of 0.5 add up to 1.0 second, yet the test still expects Running. Only the
        // third tick lets the Wait and the whole sequence succeed.
        root.Update(0.5f);
        root.Update(0.5f);
        Assert.Equal(Status.Running, root.ChildNode.Status);
        Assert.Equal(Status.Running, root.Status);

        root.Update(0.5f);
        Assert.Equal(Status.Success, root.ChildNode.Status);
        Assert.True(root.IsDone);
        // Each depth level adds four spaces, and every node prints as "Name: Status" followed by a
        // newline.
        Assert.Equal("BTRoot: Success\n    Seq: Success\n        Act: Success\n        CheckInt: Success\n        Wait: Success\n",
            root.GetTreeString());
    }

    [Fact]
    public void RootEndsWhenItsChildFails()
    {
        var root = Root();
        // Nothing has stored "hp" on the fresh board, so the check is expected to fail, and a
        // failing child ends the root just as a success would.
        root.Add(CheckGreater("hp", 3));
        root.Update();
        Assert.Equal(Status.Failure, root.ChildNode.Status);
        Assert.True(root.IsDone);
    }

    [Fact]
    public void Selector_FallsThroughFailuresToFirstSuccess()
    {
        int third = 0;
        var sel = Select();
        // The selector stops at the second child, the first one that succeeds, so the Act that
        // would increment third never runs.
        sel.Add(Check(db => false), Check(db => true), Act(db => third++));
        var root = Root();
        root.Add(sel);
        root.Update();
        Assert.Equal(Status.Success, sel.Status);
        Assert.Equal(0, third);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void ErrorChild_EndsEachCompositeWithError(int kind)
    {
        int calls = 0;
        // Errors once; a composite that ticked it again would go on with Success.
        var bad = Task(db => calls++ == 0 ? Status.Error : Status.Success);
        // Kinds 0 to 3 pick the four composite types; the default arm handles 3.
        CompositeNode comp = kind switch { 0 => Select(), 1 => Sequence(), 2 => RndSelect(), _ => new RandomSequenceNode() };
        comp.Add(bad);
        var root = Root();
        root.Add(comp);
        root.Update();
        // A single call means each composite stops at the Error instead of ticking the child
        // again, which would have turned it into Success.
        Assert.Equal(1, calls);
        Assert.Equal(Status.Error, comp.Status);
        Assert.Equal(Status.Error, root.Status);
    }

    // Counts the ticks that reach OnPreUpdate.
    class Ticks : CheckNode
    {
        public int n;
        /// <summary>
        /// The pre-increment makes this true for every tick starting from n = 0, so Check always
        /// runs and n counts the calls.
        /// </summary>
        protected override bool OnPreUpdate() => ++n > 0;
        protected override bool Check(DataBoard databoard) => true;
    }

    [Fact]
    public void CheckNodePreUpdatesOnceATick_ErrorIsResetOnTheNextTick()
    {
        var ticks = new Ticks();
        Root().Add(ticks);
        // The node is ticked directly, and each Update reaches OnPreUpdate exactly once, so three
        // calls give n = 3.
        for (var i = 0; i < 3; i++) ticks.Update();
        Assert.Equal(3, ticks.n);

        var seen = true;
        var sel = Select();
        // While seen is true, the If passes control to a sequence whose first task returns Error.
        // Once seen is false, the selector falls through to "patrol".
        sel.Add(If(db => seen).Add(Sequence().Add(Task(db => Status.Error), Print("attack"))), Print("patrol"));
        var root = Root();
        root.Add(sel);
        root.Update();
        Assert.Equal(Status.Error, root.Status);
        seen = false;
        // On the second tick the earlier Error must not remain. The If now fails, "patrol"
        // succeeds, and so does the selector.
        root.Update();
        Assert.Equal(Status.Success, sel.Status);
    }

    [Fact]
    public void Decorators_InvertRepeatUntilFail()
    {
        var inv = Invert();
        inv.Add(Check(db => true));
        Root().Add(inv);
        // Invert turns the child's Success into Failure.
        Assert.Equal(Status.Failure, inv.Update());

        int runs = 0;
        var rep = Repeat(2);
        rep.Add(Act(db => runs++));
        Root().Add(rep);
        // Repeat(2) reports Running after the first pass and Success after the second, so the Act
        // runs exactly twice.
        Assert.Equal(Status.Running, rep.Update());
        Assert.Equal(Status.Success, rep.Update());
        Assert.Equal(2, runs);

        int n = 0;
        var until = UntilFail();
        // The check succeeds while n is 1 and 2 and fails at 3. UntilFail reports Running on each
        // success and Success on the first failure.
        until.Add(Check(db => ++n < 3));
        Root().Add(until);
        Assert.Equal(Status.Running, until.Update());
        Assert.Equal(Status.Running, until.Update());
        Assert.Equal(Status.Success, until.Update());
    }

    [Fact]
    public void DataWithoutBoard_SharesTheUpstreamBoardAndClock()
    {
        var root = Root();
        // Data() is created without a board of its own, so the test expects it to use the root's
        // board. The value written below is therefore visible on the root.
        var data = Data();
        data.Add(Sequence().Add(Act(db => db.Set("k", 1)), Wait(1f)));
        root.Add(data);
        root.Update(1f);
        root.Update(1f);
        Assert.True(root.IsDone);
        Assert.Same(root.DataBoard, data.DataBoard);
        Assert.True(root.DataBoard.TryGet("k", out int k) && k == 1);

        var own = new DataBoard();
        // When a board is passed in, that same instance becomes the node's board.
        Assert.Same(own, Data(own).DataBoard);
    }

    [Fact]
    public void NodeWithoutParent_HasNoBoardInsteadOfThrowing()
    {
        DataBoard seen = new DataBoard();
        // seen starts as a non-null board, so the null result shows the Act really ran and
        // received no board, because it has no parent.
        Assert.Equal(Status.Success, Act(db => seen = db).Update());
        Assert.Null(seen);
    }

    [Fact]
    public void DataBoard_KeepsEachKeyInOneTypedTable()
    {
        var db = new DataBoard();
        // Setting the same key with a float after an int is expected to leave only the float. An
        // int lookup then fails, while a float lookup returns 2.5.
        db.Set("k", 3);
        db.Set("k", 2.5f);
        Assert.False(db.TryGet("k", out int _));
        Assert.True(db.TryGet("k", out float f));
        Assert.Equal(2.5f, f);
    }
}
