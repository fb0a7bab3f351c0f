/*
 * Builds expression trees from setting objects, runs them and checks both console output and the
 * indented execution log. N attaches a typed child node to a parent setting, and Run spawns the
 * tree and a pooled context, captures Console.Out while the tree executes, then despawns both and
 * frees the logger. Facts cover If, Repeat and Switch, the node-type registry with its tags and
 * hidden kinds, how a node's parameter follows its JSON text and its type, a round trip through
 * JsonUtility, and a stopped tree.
 */
using UnityEngine;
using Utility.ExpressionTree;
using Utility.PoolSystem;
using Utility.TextSystem;
using Utility.TreeModel;
using Xunit;

namespace ExpressionTreeTests;

/// <summary>
/// TaggedBase carries "Base" and TaggedChild adds "Child"; hide = true keeps TaggedChild out of the
/// option list checked below, while its registered tags combine both.
/// </summary>
[Utility.Tags("Base")] public abstract class TaggedBase : ActionNode { }
[ExpTreeNode("TaggedChild", "", hide = true), Utility.Tags("Child")]
public class TaggedChild : TaggedBase { protected override void OnExecute(ExpTreeContext context) { } }

[Collection("Serial")]
public class ExpressionTreeTests
{
    /// <summary>
    /// The node is created by the parent, given a type and an optional parameter, then added, and
    /// the add must succeed.
    /// </summary>
    static ExpTreeNodeSettingObject N<TNode>(ExpTreeNodeSettingObject parent, object param = null) where TNode : ExpTreeNode
    {
        var node = parent.CreateNode();
        node.SetNodeType<TNode>();
        if (param != null) node.ParamObj = param;
        Assert.True(parent.AddChild(node));
        return node;
    }

    static (string log, string output) Run(ExpTreeSettingObject obj)
    {
        var tree = ExpTree.SpawnTree<ExpTree>(obj.GetSetting(true));
        var logger = TextBuilder.Spawn();
        var context = SimplePools.Spawn<ExpTreeContext>();
        context.Logger = logger;
        var stdout = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { tree.Execute(context); }
        finally { Console.SetOut(stdout); }
        var log = logger.ToString();
        SimplePools.Despawn(context);
        SimplePools.Despawn(tree);
        logger.Dispose();
        // Carriage returns are dropped so the expected strings hold under either newline
        // convention.
        return (log, output.ToString().Replace("\r", ""));
    }

    [Fact]
    public void AuthoredTree_RunsAndLogs()
    {
        var obj = new ExpTreeSettingObject { Key = "T" };
        // A new setting object starts with a RootNode root.
        Assert.Equal(typeof(RootNode), obj.Root.NodeType);
        var ifNode = N<IfNode>(obj.Root);
        // An If node takes its condition, then-branch and else-branch as children in that order.
        N<Bool_ConstNode>(ifNode, true);
        N<PrintNode>(ifNode, "yes");
        N<PrintNode>(ifNode, "no");

        var (log, output) = Run(obj);
        Assert.Equal("yes\n", output);
        // The log begins with the tree Key, then one line per executed node indented four spaces
        // per depth; the else branch that never ran is absent.
        Assert.Equal("T\n[RootNode]\n    [IfNode]\n        [Bool_ConstNode]True\n        [PrintNode]yes\n", log.Replace("\r", ""));
    }

    [Fact]
    public void RepeatAndSwitch_RunChildrenAsNamed()
    {
        var obj = new ExpTreeSettingObject();
        var group = N<GroupNode>(obj.Root);
        var repeat = N<RepeatNode>(group);
        // Repeat takes its count as the first child and runs the next child that many times: 3
        // prints "r" three times.
        N<Int_ConstNode>(repeat, 3);
        N<PrintNode>(repeat, "r");
        var sw = N<SwitchNode>(group);
        // Only the first case whose condition is true runs: "b" prints, and the third case is
        // neither run nor logged.
        foreach (var (cond, text) in new[] { (false, "a"), (true, "b"), (true, "c") })
        {
            var c = N<SwitchCaseNode>(sw);
            N<Bool_ConstNode>(c, cond);
            N<PrintNode>(c, text);
        }
        N<NoActionNode>(group);

        var (log, output) = Run(obj);
        Assert.Equal("r\nr\nr\nb\n", output);
        Assert.EndsWith("[SwitchNode]\n" +
            "            [SwitchCaseNode]\n                [Bool_ConstNode]False\n" +
            "            [SwitchCaseNode]\n                [Bool_ConstNode]True\n                [PrintNode]b\n" +
            "        [NoActionNode]\n", log.Replace("\r", ""));
    }

    [Fact]
    public void Registry_OffersVisibleKindsInOrder()
    {
        // Visible ActionNode kinds in registration order; hidden TaggedChild is left out.
        Assert.Equal(new[] { "NoAction", "Group", "If", "Print", "Repeat", "Switch" },
            ExpTreeSettingCenter.GetNodeTypeOptionKeys(typeof(ActionNode)));
        Assert.Equal(new[] { "Bool_Const" }, ExpTreeSettingCenter.GetNodeTypeOptionKeys(typeof(BoolNode)));
        Assert.Equal("控制/若", ExpTreeSettingCenter.GetShowName("If"));
        Assert.Contains("Standard", ExpTreeSettingCenter.GetTypeSetting("Root").tags);
        Assert.Equal(new[] { "Base", "Child" }, ExpTreeSettingCenter.GetTypeSetting("TaggedChild").tags.Order());
        Assert.Null(ExpTreeSettingCenter.GetNodeType("Missing"));
        Assert.False(ExpTreeSettingCenter.ContainsKey(null));
    }

    [Fact]
    public void NodeSetting_TypeKeyParamAndClear()
    {
        var obj = new ExpTreeSettingObject();
        var print = N<PrintNode>(obj.Root);
        // A fresh node's parameter is a new value of its parameter type, here an empty string.
        Assert.Equal("", print.ParamObj); // a fresh parameter of its type
        print.ParamObj = "hi";
        // ParamStr is the JSON text of ParamObj, and setting it parses back into ParamObj.
        Assert.Equal("\"hi\"", print.ParamStr);
        print.ParamStr = "\"there\"";
        Assert.Equal("there", print.ParamObj);
        print.ParamStr = "{bad";
        Assert.Equal("", print.ParamObj); // unreadable JSON falls back to a fresh parameter

        // Changing the type key resets the parameter to the new type's default, 0 for Int_Const;
        // an unknown key or the abstract base type throws.
        print.NodeTypeKey = "Int_Const"; // a new kind drops the old parameter
        Assert.Equal((typeof(Int_ConstNode), 0), (print.NodeType, print.ParamObj));
        Assert.Throws<Exception>(() => print.NodeTypeKey = "Missing");
        Assert.Throws<Exception>(() => print.NodeType = typeof(ExpTreeNode));
        Assert.True(print.IsValid());

        N<NoActionNode>(print);
        // Clear drops the type, key, parameter and children, after which the node is no longer
        // valid.
        print.Clear();
        Assert.Equal((null, null, null, 0), (print.NodeType, print.NodeTypeKey, print.ParamObj, print.GetCount()));
        Assert.False(print.IsValid());
    }

    [Fact]
    public void SettingTree_SurvivesSerialisation()
    {
        var obj = new ExpTreeSettingObject();
        var ifNode = N<IfNode>(obj.Root);
        N<Bool_ConstNode>(ifNode, false);
        N<PrintNode>(ifNode, "yes");
        N<PrintNode>(ifNode, "no");

        // The tree survives a JsonUtility round trip, and the false condition now selects the "no"
        // branch.
        var loaded = (ExpTreeSettingObject)JsonUtility.FromJson(JsonUtility.ToJson(obj), typeof(ExpTreeSettingObject));
        Assert.Equal("no\n", Run(loaded).output);
        var print = loaded.Root.GetChild<ExpTreeNodeSettingObject>(0).GetChild<ExpTreeNodeSettingObject>(2);
        Assert.Equal((typeof(PrintNode), "no"), (print.NodeType, print.ParamObj));
    }

    [Fact]
    public void StoppedTree_SkipsRemainingNodes()
    {
        var obj = new ExpTreeSettingObject();
        // An empty tree keeps running after Execute; once stopped, executing its root logs
        // nothing.
        var tree = ExpTree.SpawnTree<ExpTree>(obj.GetSetting());
        var context = SimplePools.Spawn<ExpTreeContext>();
        tree.Execute(context);
        Assert.True(tree.IsRunning);
        tree.Stop();
        var logger = TextBuilder.Spawn();
        context.Logger = logger;
        tree.Root.Execute(context);
        Assert.Equal("", logger.ToString());
        SimplePools.Despawn(context);
        SimplePools.Despawn(tree);
        logger.Dispose();
    }
}
