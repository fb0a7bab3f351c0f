/*
 * Builds small trees from pooled nodes and checks how list, keyed and ordered-keyed children are
 * added, set, removed and numbered, what the structure queries return, and how many nodes go back
 * to their pools. The node classes at the top give each child store a name or value to copy and,
 * for lists, veto hooks. The setting classes hold labelled nodes that are saved and loaded with
 * JsonUtility and turned into a snapshot. Tests read pool counts before and after a removal to
 * count despawned nodes, and most end by despawning each root they spawned.
 */
using UnityEngine;
using Utility.PoolSystem;
using Utility.TextSystem;
using Utility.TreeModel;
using Xunit;

namespace TreeTests;

/// <summary>
/// List node whose name is the data the clipboard tests copy; with refuse set it vetoes each add
/// and remove of a child.
/// </summary>
public class LNode : TreeNode_CreatorList<LNode>, ITreeNode_TransferData
{
    public string name;
    public bool refuse;
    public override string ToString() => name;
    public object ToData() => name;
    public bool FromData(object data, string key, bool isOverride) { name = (string)data; return true; }
    protected override bool CanAddChild(LNode child, int index) => !refuse;
    protected override bool CanRemoveChild(LNode child, int index) => !refuse;
    /// <summary>
    /// Clears both fields on despawn so a node spawned again has no name and accepts children.
    /// </summary>
    protected override void OnDespawn(PoolEventContext context) { base.OnDespawn(context); name = null; refuse = false; }
}
public class LTree : BaseTree_List<LNode> { }

public class KNode : TreeNode_CreatorDict<KNode>, ITreeNode_TransferData
{
    public string value;
    public object ToData() => value;
    public bool FromData(object data, string key, bool isOverride) { value = (string)data; return true; }
    protected override void OnDespawn(PoolEventContext context) { base.OnDespawn(context); value = null; }
}
public class KTree : BaseTree_Dict<KNode> { }
public class ONode : TreeNode_CreatorOrderedDict<ONode> { }
/// <summary>
/// Reports no parent and a null child collection; the structure test shows such a node counts as a
/// leaf.
/// </summary>
public class BareNode : ITreeNode { public ITreeNode Parent => null; public IReadOnlyCollection<ITreeNode> Children => null; }

public class NodeObj : BaseTreeNodeSettingObject<NodeObj, NodeSet> { public string label; }
/// <summary>
/// Reads its label from the saved node it was made from.
/// </summary>
public class NodeSet : BaseTreeNodeSetting<NodeSet, NodeObj> { public string Label => SettingObject.label; }
public class TreeObj : BaseTreeSettingObject<TreeSet, NodeObj> { }
public class TreeSet : BaseTreeSetting<TreeObj, NodeSet> { }

[Collection("Serial")]
public class TreeTests
{
    /// <summary>
    /// Spawns a node from the pool, names it and adds the children in order, failing the test if
    /// any add is refused.
    /// </summary>
    static LNode L(string name, params LNode[] children)
    {
        var n = SimplePools.Spawn<LNode>();
        n.name = name;
        foreach (var c in children) Assert.True(n.AddChild(c));
        return n;
    }

    /// <summary>
    /// Adds a new keyed child under parent and gives it a value; the created node is returned so
    /// calls can nest.
    /// </summary>
    static KNode K(KNode parent, string key, string value)
    {
        var n = parent.AddNewChild(key);
        n.value = value;
        return n;
    }

    static string Names(IEnumerable<ITreeNode> nodes) => string.Join(" ", nodes.Select(n => n.ToString()));

    [Fact]
    public void ListTree_RemoveChildRenumbersAndDespawns()
    {
        LNode a = L("a", L("c")), b = L("b"), r = L("r", a, b);
        Assert.Equal(0, a.GetIndex());
        Assert.Equal(1, b.GetIndex());
        var pool = SimplePools.GetPool(typeof(LNode));
        var pooled = pool.PooledCount;
        // Removing a with true detaches it and despawns it with its subtree, and b moves down to
        // index 0.
        Assert.True(r.RemoveChild(a, true));
        Assert.Equal(0, b.GetIndex());
        Assert.Equal(1, r.ChildCount);
        Assert.Null(a.Parent);
        Assert.Equal(pooled + 2, pool.PooledCount); // a and its child c
        // A slot left empty by SetChild goes with the rest; an index past the end gives false.
        Assert.True(r.SetChild(L("d"), 2));
        r.RemoveAllChild(true);
        Assert.Equal(0, r.ChildCount);
        Assert.False(r.RemoveChild(0, true));
        r.RemoveSelf(true);
    }

    [Fact]
    public void ListTree_InsertSetAndVetoRules()
    {
        LNode a = L("a"), b = L("b"), r = L("r", a);
        Assert.True(r.InsertChild(b, 0));
        Assert.Equal("b a", Names(r.EnumChildNodes()));
        Assert.Equal(1, a.GetIndex());
        Assert.True(r.SetChild(a, 1)); // already there: nothing changes
        // A set past the end leaves null slots; clearing the last slot trims them.
        var d = L("d");
        // With two children, slots 2 and 3 become null and d lands at 4, so ChildCount is 5;
        // clearing 4 then trims back to 2.
        Assert.True(r.SetChild(d, 4));
        Assert.Equal(5, r.ChildCount);
        Assert.Null(r.GetChild(3));
        Assert.True(r.SetChildNull(4, true));
        Assert.Equal(2, r.ChildCount);
        // A node listed under one parent cannot be added, set or inserted under another.
        var other = L("o", L("o1"));
        Assert.Throws<Exception>(() => other.AddChild(a));
        Assert.Throws<Exception>(() => other.InsertChild(a, 0));
        // Adding a node's own parent under it throws too, and after these failures the other
        // node's children are unchanged.
        Assert.Throws<Exception>(() => a.AddChild(r));
        Assert.Equal("o1", Names(other.EnumChildNodes()));
        Assert.False(r.IsSibling(other)); // two roots are not siblings
        // Veto hooks: a refused add leaves the child free, a refused created node goes back to the pool.
        other.refuse = true;
        var free = L("free");
        Assert.False(other.AddChild(free));
        Assert.Null(free.Parent);
        var pooled = SimplePools.GetPool(typeof(LNode)).PooledCount;
        Assert.Null(other.AddNewChild());
        Assert.Equal(pooled + 1, SimplePools.GetPool(typeof(LNode)).PooledCount);
        // r holds b and a, so setting index 3 leaves slot 2 empty for the RemoveAllChild below.
        Assert.True(r.SetChild(L("h"), 3));
        r.refuse = true;
        Assert.False(r.RemoveChild(a, false));
        r.RemoveAllChild(true); // the empty slot goes without asking the hook
        Assert.Equal("b a h", Names(r.EnumChildNodes()));
        // Flags go back to false first, since a refusing node keeps its children, as the
        // RemoveAllChild above showed.
        r.refuse = other.refuse = false;
        foreach (var n in new[] { r, other, free }) n.RemoveSelf(true);
    }

    [Fact]
    public void KeyedTree_PathsKeysAndRemoval()
    {
        var tree = SimplePools.Spawn<KTree>();
        var root = tree.Root;
        // The path separator is a single backslash; the missing middle node a is created on the
        // way.
        var b = root.GetOrAddNewDescendant("a\\b");
        var a = root.GetChild("a");
        Assert.Same(a, b.Parent);
        Assert.True(root.SetChild("a", a)); // already there: nothing changes
        Assert.Same(b, root.GetDescendant("a\\b"));
        Assert.Same(b, root.GetOrAddNewDescendant("a\\b"));
        Assert.Equal("a\\b", root.GetPathToDescendant(b));
        Assert.Equal("a\\b", tree.GetPath(b));
        Assert.Equal("b", b.GetKey());
        Assert.Null(root.GetDescendant("a\\x"));
        // A second child under an existing key throws with the key in the message, and the failed
        // add leaves one child.
        var e = Assert.Throws<Exception>(() => root.AddChild("a", SimplePools.Spawn<KNode>()));
        Assert.Equal("Repeated key: a", e.Message);
        Assert.False(root.RemoveChild("missing", true));
        Assert.Equal(1, root.ChildCount);
        // Removing a key drops its whole subtree: b is no longer reachable by path and has no
        // parent.
        Assert.True(root.RemoveChild("a", true));
        Assert.Null(root.GetDescendant("a\\b"));
        Assert.Null(b.Parent);
        SimplePools.Despawn(tree);
    }

    [Fact]
    public void OrderedDict_RemovingMovesLaterIndicesDown()
    {
        var r = SimplePools.Spawn<ONode>();
        ONode x = r.AddNewChild("x"), y = r.AddNewChild("y"), z = r.AddNewChild("z");
        Assert.Equal(2, z.GetIndex());
        Assert.False(r.RemoveChild("missing", true));
        // Removing y shifts z from index 2 to 1 while the key lookup and the order x, z stay.
        Assert.True(r.RemoveChild("y", true));
        Assert.Equal(1, z.GetIndex());
        Assert.Same(z, r.GetChild(1));
        Assert.Same(z, r.GetChild("z"));
        Assert.Equal("x z", Names(r.EnumChildNodes()));
        r.RemoveSelf(true);
    }

    [Fact]
    public void Structure_QueriesAndCacheAfterChanges()
    {
        LNode c = L("c"), a = L("a", c), b = L("b"), r = L("r", a, b);
        // Size counts nodes (r, a, c, b gives 4); height and depth count edges, so r to c gives 2.
        Assert.Equal(4, r.GetSubTreeSize());
        Assert.Equal(2, r.GetHeight());
        Assert.Equal(2, c.GetDepth());
        Assert.Same(r, c.GetRoot());
        Assert.Equal("r a c b", Names(r.EnumNodes_DFS()));
        Assert.Equal("r a b c", Names(r.EnumNodes_BFS()));
        var bare = new BareNode(); // no child collection: a leaf
        Assert.Same(bare, Assert.Single(bare.EnumLeafNodes()));
        Assert.False(bare.HasChild());
        // From c, the pivot to b is their nearest shared ancestor r, and to its own ancestor a it
        // is a itself; the top child of r on c's path is a.
        Assert.Same(r, c.GetPivotNodeTo(b));
        Assert.Same(a, c.GetPivotNodeTo(a));
        Assert.Same(a, c.GetTopChildOfAncestor(r));
        Assert.True(r.IsAncestorOf(c));
        Assert.False(b.IsAncestorOf(c));
        // Each level is indented four spaces; carriage returns are removed so the check holds with
        // either line ending.
        Assert.Equal("r\n    a\n        c\n    b\n", r.GetStructureString().Replace("\r", ""));
        // The cached size and height follow a change three levels down.
        c.AddChild(L("d"));
        Assert.Equal(5, r.GetSubTreeSize());
        Assert.Equal(3, r.GetHeight());
        // Removing a takes c and d with it, leaving r and b: size 2, height 1.
        a.RemoveSelf(true);
        Assert.Equal(2, r.GetSubTreeSize());
        Assert.Equal(1, r.GetHeight());
        r.RemoveSelf(true);

        var tree = SimplePools.Spawn<LTree>();
        // A fresh tree is just its root: size 1, height 0.
        Assert.Equal(1, tree.GetSize());
        Assert.Equal(0, tree.GetHeight());
        tree.Root.AddNewChild();
        Assert.Equal(2, tree.GetSize());
        var pool = SimplePools.GetPool(typeof(LNode));
        var pooled = pool.PooledCount;
        SimplePools.Despawn(tree);
        Assert.Equal(pooled + 2, pool.PooledCount); // the root and its child
        // A tree spawned again from the pool starts as a lone root.
        var again = SimplePools.Spawn<LTree>();
        Assert.Equal(1, again.GetSize());
        Assert.Same(again.Root, again.Root.GetRoot());
        Assert.True(again.Contains(again.Root));
        SimplePools.Despawn(again);
    }

    [Fact]
    public void SettingTree_SavesLoadsAndGivesSnapshot()
    {
        var obj = new TreeObj();
        obj.Root.label = "r";
        var a = obj.Root.AddNewChild();
        a.label = "a";
        a.AddNewChild().label = "c";
        var b = new NodeObj { label = "b" };
        Assert.True(obj.Root.SetChild(b, 2)); // slot 1 stays empty

        // Round trip through JsonUtility; the shape built from labels must match, and b keeps
        // index 2 across the empty slot.
        var loaded = (TreeObj)JsonUtility.FromJson(JsonUtility.ToJson(obj), typeof(TreeObj));
        string Shape(ITree t) => t.GetStructureString(n => ((NodeObj)n).label);
        Assert.Equal(Shape(obj), Shape(loaded));
        Assert.Equal(2, loaded.Root.GetChild<NodeObj>(2).GetIndex());

        var setting = loaded.GetSetting();
        var root = setting.Root;
        Assert.Equal("r", root.Label);
        // Count includes the empty slot, while SubTreeSize below counts only the four real nodes
        // r, a, c, b.
        Assert.Equal(3, root.Count);
        Assert.Null(root.ChildList[1]);
        var sa = root.ChildList[0];
        var sb = root.ChildList[2];
        var sc = sa.ChildList[0];
        Assert.Equal(("a", 0, 1), (sa.Label, sa.Index, sa.Depth));
        Assert.Equal(("b", 2, 1), (sb.Label, sb.Index, sb.Depth));
        Assert.Equal(("c", 0, 2), (sc.Label, sc.Index, sc.Depth));
        Assert.Same(root, sc.Root);
        Assert.Same(sa, sc.Parent);
        Assert.Equal((4, 2), (root.SubTreeSize, root.Height));

        // A saved list whose depths skip a level cannot be linked.
        var bad = "{\"nodeList\":[{\"info\":{\"depth\":0,\"index\":-1}},{\"info\":{\"depth\":2,\"index\":0}}]}";
        var ex = Assert.ThrowsAny<Exception>(() => JsonUtility.FromJson(bad, typeof(TreeObj)));
        Assert.Contains("Item depth is not connected", ex.ToString());

        // Apply drops the empty slot that Update copied.
        new NodeObj.ListWrapper().SetNode(obj.Root).Apply();
        // obj.Root goes from three slots to two.
        Assert.Equal(2, obj.Root.GetCount());
    }

    [Fact]
    public void Clipboard_TransfersByIndexAndByKey()
    {
        var src = L("r", L("a", L("c")), L("b"));
        var dst = L("x", L("y"), L("z"), L("extra"));
        // dst is x with y, z, extra: with false the names land by index (x, y, z become r, a, b),
        // c is added under a, and the surplus extra stays; with true it is removed.
        src.TransferByIndex(dst, false);
        Assert.Equal("r a c b extra", Names(dst.EnumNodes_DFS()));
        src.TransferByIndex(dst, true);
        Assert.Equal("r a c b", Names(dst.EnumNodes_DFS()));
        // Data only: pairs nodes in order, never adds, and fails when the target is too small.
        var same = L("1", L("2", L("3")), L("4"));
        // Same shape as src, so each node takes the name at its position.
        src.TransferByIndex_DataOnly(same);
        Assert.Equal("r a c b", Names(same.EnumNodes_DFS()));
        var small = L("s");
        // A lone node has no places for src's three descendants, so the call throws.
        Assert.Throws<Exception>(() => src.TransferByIndex_DataOnly(small));
        foreach (var n in new[] { src, dst, same, small }) n.RemoveSelf(true);

        KNode kSrc = SimplePools.Spawn<KNode>(), kDst = SimplePools.Spawn<KNode>();
        kSrc.value = "root";
        K(K(kSrc, "a", "A"), "b", "B");
        K(kSrc, "c", "C");
        var keptA = K(kDst, "a", "old");
        K(kDst, "x", "X");
        // With true, the target ends with the same keys and values as the source: the existing a
        // node is reused and the unmatched key x is removed.
        kSrc.TransferByKey(kDst, true);
        string Values(KNode n) => string.Join(" ", n.EnumNodes_DFS().Select(d => d.GetKey() + "=" + d.value));
        Assert.Equal(Values(kSrc), Values(kDst));
        Assert.Same(keptA, kDst.GetChild("a"));
        Assert.Null(kDst.GetChild("x"));
        // Data only: a target with one more key keeps that child's own data.
        var kMore = SimplePools.Spawn<KNode>();
        K(kMore, "b", "old");
        K(kMore, "y", "Y");
        kSrc.GetChild("a").TransferByKey_DataOnly(kMore);
        // The root takes A, b takes B, and y, missing from the source, keeps Y.
        Assert.Equal("=A b=B y=Y", Values(kMore));
        kMore.RemoveSelf(true);
        kSrc.RemoveSelf(true);
        kDst.RemoveSelf(true);
    }

    [Fact]
    public void TextTree_IndentsChildrenBetweenHeaderAndFooter()
    {
        var tree = SimplePools.Spawn<TextTree>();
        var node = (SimpleTextTreeNode)tree.Root.SpawnNode(typeof(SimpleTextTreeNode));
        node.Header.Append("Title\n");
        node.Footer.Append("End\n");
        var child = (SimpleTextTreeNode)node.SpawnNode(typeof(SimpleTextTreeNode));
        child.Header.Append("child\n");
        // The node is added to the root after its own child, and its text puts the child's header,
        // indented four spaces, between the node's header and footer.
        node.AddChild(child);
        tree.Root.AddChild(node);
        Assert.Equal("Title\n    child\nEnd\n", node.GetText());
        SimplePools.Despawn(tree);
    }
}
