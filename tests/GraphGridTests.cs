/*
 * Tests graph and grid utilities. SimplePathGraph holds string-keyed nodes with weighted directed
 * edges, can be split into connected partitions, and is searched by GraphPathfinder with A* or BFS
 * under passability callbacks; GraphPath collects the resulting edges. The Abc helper builds A->B
 * and B->C at cost 1 and A->C at cost 5, so the cheapest and fewest-edge routes from A to C
 * differ, which lets the tests tell A* from BFS. Grid tests map square and hex coordinates to
 * positions, bounds, corners and shapes. They run pathfinders over a 3x3 square graph and
 * round-trip hex coordinates through every mode, orientation and offset setting.
 */
using UnityEngine;
using Utility;
using Utility.GraphSystem;
using Utility.GridSystem;
using Xunit;

namespace GraphGridTests;

[Collection("Serial")]
public class GraphTests
{
    /// <summary>
    /// Counts pathfind start and end hooks; open returning to 0 shows each start is paired with an
    /// end.
    /// </summary>
    class CountingFinder : GraphPathfinder<string>
    {
        public int open;
        protected override void OnPathfindStart() => open++;
        protected override void OnPathfindEnd() => open--;
    }

    static SimplePathGraph<string> Abc()
    {
        var g = new SimplePathGraph<string>();
        g.AddNewNode("A"); g.AddNewNode("B"); g.AddNewNode("C");
        g.AddNewEdge("A", "B", 1); g.AddNewEdge("B", "C", 1); g.AddNewEdge("A", "C", 5);
        return g;
    }

    /// <summary>
    /// Joins edge strings such as A-&gt;B with commas for compact comparison.
    /// </summary>
    static string Str(GraphPath<string> path) => string.Join(",", path.Edges);

    [Fact]
    public void Graph_AddRemoveAndPartition()
    {
        var g = Abc();
        // Adding a duplicate key throws.
        Assert.Throws<Exception>(() => g.AddNewNode("A"));
        var d = g.AddNewNode("D");
        // D has no edges, so Partition puts it apart from A, B and C.
        g.Partition();
        Assert.True(g.IsInSamePartition(g.GetNode<PathGraphNode<string>>("A"), g.GetNode<PathGraphNode<string>>("C")));
        Assert.False(g.IsInSamePartition(g.GetNode<PathGraphNode<string>>("A"), d));
        // Every start is matched by an end, also on the early returns.
        var counting = new CountingFinder();
        // No path reaches the isolated D, so A* returns null; a search from A to itself returns an
        // empty path, not null.
        Assert.Null(counting.AStarPathfind(g, "A", "D"));
        Assert.Equal(0, counting.BFSPathfind(g, "A", "A").EdgeCount);
        Assert.Equal(0, counting.open);

        g.RemoveNode("B");
        // Removing a node invalidates the partition data, and querying it then throws.
        Assert.False(g.PartitionValid);
        Assert.Throws<Exception>(() => g.IsInSamePartition(d, d));
        // Removing B also drops both of its edges, leaving A->C in the graph and in A's out list
        // and C's in list.
        Assert.Equal(new[] { "A->C" }, g.Edges.Select(e => e.ToString()));
        Assert.Single(g.GetNode("A").EdgesOut);
        Assert.Single(g.GetNode("C").EdgesIn);
        Assert.False(g.ContainsNode("B"));
    }

    [Fact]
    public void Pathfind_AStarBfsAndFindEdge()
    {
        var g = Abc();
        var finder = new GraphPathfinder<string>();
        var astar = finder.AStarPathfind(g, "A", "C");
        // A* follows cost: A->B->C costs 2, below the direct edge's 5. BFS counts edges and takes
        // the single edge A->C.
        Assert.Equal("A->B,B->C", Str(astar));
        Assert.Equal("A->C", Str(finder.BFSPathfind(g, "A", "C")));

        // FindEdge yields the edge leaving the node and the one entering it. For end node C there
        // is no outgoing edge: with the default third argument the call fails, and with false it
        // succeeds with next null.
        Assert.True(astar.FindEdge("B", out var next, out var prev));
        Assert.Equal("B->C", next.ToString());
        Assert.Equal("A->B", prev.ToString());
        Assert.True(astar.FindEdge("C", out next, out prev, false));
        Assert.Null(next);
        Assert.Equal("B->C", prev.ToString());
        Assert.False(astar.FindEdge("C", out _, out _));
        Assert.Equal(("A", "C"), (astar.FirstNode, astar.LastNode));

        // Multi-leg searches add legs last first and keep forward order.
        Assert.Equal("A->B,B->C", Str(finder.BFSPathfind(g, new[] { "A", "B", "C" })));
        // Edges are directed and none leads from C to A, so this leg fails and the whole search
        // returns null.
        Assert.Null(finder.BFSPathfind(g, new[] { "C", "A" }));
        astar.Despawn();
        // Despawn empties the path.
        Assert.Equal(0, astar.EdgeCount);
    }

    [Fact]
    public void Pathfind_ImpassableTargetAndEdges()
    {
        var g = Abc();
        // An impassable target makes both searches return null.
        var finder = new GraphPathfinder<string> { canPassNode = (_, n) => n.Key != "C" };
        Assert.Null(finder.AStarPathfind(g, "A", "C"));
        Assert.Null(finder.BFSPathfind(g, "A", "C"));

        // Blocking the cost-5 edge forces BFS onto the two-edge route; blocking edges out of B
        // forces A* onto the direct edge despite its cost.
        finder = new GraphPathfinder<string> { canPassEdge = (_, e) => e.Cost < 5 };
        Assert.Equal("A->B,B->C", Str(finder.BFSPathfind(g, "A", "C")));
        finder = new GraphPathfinder<string> { canPassEdge = (_, e) => e.From.Key != "B" };
        Assert.Equal("A->C", Str(finder.AStarPathfind(g, "A", "C")));
    }

    [Fact]
    public void Path_ConcatRules()
    {
        var g = Abc();
        var ab = (PathGraphEdge<string>)g.GetNode("A").EdgesOut[0];
        var bc = (PathGraphEdge<string>)g.GetNode("B").EdgesOut[0];
        var path = GraphPath<string>.Spawn();
        // Concat appends only an edge that starts where the path ends, so A->B cannot follow B->C,
        // while ConcatFirst puts it in front.
        path.Concat(bc);
        Assert.Throws<Exception>(() => path.Concat(ab));
        path.ConcatFirst(ab);
        var copy = GraphPath<string>.Spawn();
        // Fills the empty copy with the whole path; appending that path again throws because it
        // starts at A and the copy ends at C.
        copy.ConcatFirst(path);
        Assert.Equal("A->B,B->C", Str(copy));
        Assert.Throws<Exception>(() => copy.Concat(path));
        var empty = GraphPath<string>.Spawn();
        // An empty path concatenates as a no-op at either end.
        copy.Concat(empty);
        copy.ConcatFirst(empty);
        Assert.Equal("A->B,B->C", Str(copy));
    }
}

[Collection("Serial")]
public class GridTests
{
    class BlockingFinder : SquareGridGraphPathfinder
    {
        public SquareGridCoord blocked;
        /// <summary>
        /// Blocks one coordinate; left unset it blocks (0, 0), the center of the test grid.
        /// </summary>
        public override bool CanPassNode(BasePathGraph<SquareGridCoord> graph, BasePathGraphNode<SquareGridCoord> node)
            => node.Key != blocked;
    }

    /// <summary>
    /// Compares to three decimal places to absorb float rounding.
    /// </summary>
    static void Near(Vector2 expected, Vector2 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
    }

    [Fact]
    public void SquareGrid_GeometryAndPathAroundBlockedCell()
    {
        var grid = new SquareGrid { Size = 2 };
        // With Size 2, cell (1,0) is centered at (2,0), so its bound runs x 1 to 3 and y -1 to 1,
        // with rect origin (1,-1).
        Near(new Vector2(2, 0), grid.CoordToGridPos((1, 0)));
        var b = grid.GetBound((1, 0));
        Assert.Equal((1f, -1f, 2f, 2f), (b.x, b.y, b.width, b.height));
        var corners = new List<Vector2>();
        // Corners of cell (0,0) lie one unit, half the size, from its center and come out
        // clockwise from top right.
        grid.GetCellVerticesGridPos((0, 0), corners);
        Assert.Equal(new[] { new Vector2(1, 1), new Vector2(1, -1), new Vector2(-1, -1), new Vector2(-1, 1) }, corners);
        Assert.Equal(new SquareGridCoord(0, 2), grid.GridPosToCoord(new Vector2(1, 3)));
        // y -1.2 falls in cell -1, which spans y -3 to -1.
        Assert.Equal(new SquareGridCoord(0, -1), grid.GridPosToCoord(new Vector2(0.8f, -1.2f)));

        var graph = new SquareGridGraph();
        // Builds the nine cells from -1 to 1 and links each to its existing 4-neighbors in both
        // directions.
        foreach (var c in SquareGridCoord.GetSquare(1))
            graph.AddNewNode(c);
        foreach (var c in SquareGridCoord.GetSquare(1))
            foreach (var n in SquareGridCoord.Neighbors4)
                if (graph.ContainsNode(c + n))
                    graph.AddNewEdge(c, c + n);
        graph.Partition();
        // The unset finder blocks the center, so getting from (-1,0) to (1,0) takes a 4-step
        // detour instead of 2 steps.
        var path = new BlockingFinder().AStarPathfind(graph, (-1, 0), (1, 0));
        Assert.Equal(4, path.EdgeCount);
        Assert.DoesNotContain(path.Edges, e => e.To == SquareGridCoord.Zero);
        // Blocking the target returns null; blocking a cell outside the grid leaves the straight
        // 2-step path.
        Assert.Null(new BlockingFinder { blocked = (1, 0) }.AStarPathfind(graph, (-1, 0), (1, 0)));
        Assert.Equal(2, new BlockingFinder { blocked = (5, 5) }.AStarPathfind(graph, (-1, 0), (1, 0)).EdgeCount);

        // Removing a node twice leaves the node at the default key (0, 0) in place.
        var corner = graph.GetNode<BasePathGraphNode<SquareGridCoord>>((1, 1));
        graph.RemoveNode(corner);
        graph.RemoveNode(corner);
        // Nine cells minus the corner leaves 8.
        Assert.Equal(8, graph.Nodes.Count());
        Assert.True(graph.ContainsNode(SquareGridCoord.Zero));
    }

    [Fact]
    public void SquareCoord_RotateAndShapes()
    {
        // Each Rotation4 step turns clockwise, (x,y) to (y,-x). Around (1,0), the offset (-1,1)
        // becomes (1,1), giving (2,1); three steps take (1,2) to (-2,1).
        Assert.Equal(new SquareGridCoord(2, 1), new SquareGridCoord(0, 1).RotateAround(new Rotation4(1), (1, 0)));
        Assert.Equal(new SquareGridCoord(-2, 1), new SquareGridCoord(1, 2).RotateAround(new Rotation4(3)));
        // Size 2 spans -2..2 on both axes, 5 by 5 = 25 cells; a negative size gives none.
        Assert.Equal(25, SquareGridCoord.GetSquare(2).Count);
        Assert.Empty(SquareGridCoord.GetSquare(-1));
    }

    [Fact]
    public void HexGrid_PositionsRingsAndOffsets()
    {
        var grid = new HexGrid { Size = 1 };
        // At size 1, axial (1,2) sits at (2, about sqrt 3) and maps back.
        Near(new Vector2(2, 1.732f), grid.CoordToGridPos((1, 2)));
        Assert.Equal(new AxialHexGridCoord(1, 2), grid.GridPosToCoord(new Vector2(2, 1.732f)));
        // Ring r is checked for r = 1 and 2 to hold 6r distinct cells, each at distance r from the
        // center.
        Assert.Equal(2, AxialHexGridCoord.GetDistance((0, 0), (2, -1)));
        Assert.Equal(6, AxialHexGridCoord.GetRing(1).Count);
        var ring2 = AxialHexGridCoord.GetRing(2);
        Assert.Equal(12, ring2.Distinct().Count());
        Assert.All(ring2, c => Assert.Equal(2, AxialHexGridCoord.GetDistance(c, default)));

        var around = new List<AxialHexGridCoord>();
        // A radius-1 circle is the center plus 6 neighbors; GetCircle fills the given list and
        // returns a list of 7.
        Assert.Equal(7, AxialHexGridCoord.GetCircle((3, 3), 1, around).Count);
        Assert.All(around, c => Assert.True(AxialHexGridCoord.GetDistance(c, (3, 3)) <= 1));
        Assert.Equal(7, around.Distinct().Count());

        foreach (var mode in new[] { HexGrid.HexGridModes.Hexagon, HexGrid.HexGridModes.Square })
        foreach (var orientation in new[] { HexGrid.Orientations.Pointy, HexGrid.Orientations.Flat })
        foreach (var offset in new[] { HexGrid.OffsetCoordModes.Odd, HexGrid.OffsetCoordModes.Even })
        {
            var g = new HexGrid { Size = 1.5f, Mode = mode, Orientation = orientation, OffsetCoordMode = offset };
            // With a null list, GetCircle still returns the cells. For all eight mode, orientation
            // and offset settings, each cell within radius 3 must survive a position round trip
            // nudged inside the cell, and both offset conversions must round-trip.
            foreach (var c in AxialHexGridCoord.GetCircle(default, 3, null))
            {
                Assert.Equal(c, g.GridPosToCoord(g.CoordToGridPos(c) + new Vector2(0.2f, -0.1f)));
                Assert.Equal(c, g.OffsetToAxialCoord(g.AxialToOffsetCoord(c)));
                var offset2 = g.AxialToOffsetCoord(c);
                Assert.Equal(offset2, g.GridPosToOffsetCoord(g.OffsetCoordToGridPos(offset2)));
            }
        }
        // Fixed spot checks of two offset layouts.
        Assert.Equal(new Vector2Int(-3, -3), AxialHexGridCoord.AxialToOffsetCoord_Flat_Odd((-3, -1)));
        Assert.Equal(new Vector2Int(3, 3), AxialHexGridCoord.AxialToOffsetCoord_Pointy_Even((1, 3)));
    }

    [Fact]
    public void HexCoord_RotateAndCorners()
    {
        // One Rotation6 step moves to the next neighbor direction, so two steps take Neighbors[i]
        // to Neighbors[(i+2)%6].
        Assert.Equal(AxialHexGridCoord.Dir_1, AxialHexGridCoord.Dir_0.RotateAround(new Rotation6(1)));
        for (var i = 0; i < 6; i++)
            Assert.Equal(AxialHexGridCoord.Neighbors[(i + 2) % 6], AxialHexGridCoord.Neighbors[i].RotateAround(new Rotation6(2)));
        // Three steps are a half turn: (2,2) around (3,2) mirrors to (4,2).
        Assert.Equal(new AxialHexGridCoord(4, 2), new AxialHexGridCoord(2, 2).RotateAround(new Rotation6(3), (3, 2)));

        // With side length 1 every corner is 1 from the center, and the first corner of (1,0) lies
        // at (1.732, 1).
        var grid = new HexGrid { Size = 1, SizeMode = HexGrid.SizeModes.CellSideLength };
        var corners = new List<Vector2>();
        grid.GetCellVerticesGridPos((1, 0), corners);
        Near(new Vector2(1.732f, 1), corners[0]);
        Assert.Equal(6, corners.Count);
        Assert.All(corners, v => Assert.Equal(1f, (v - grid.CoordToGridPos((1, 0))).magnitude, 3));
        var b = grid.GetBound((0, 0));
        // A cell of side 1 is sqrt 3 wide and 2 tall, the shape of a hexagon with vertices at top
        // and bottom.
        Assert.Equal((1.732f, 2f), (MathF.Round(b.width, 3), b.height));
    }
}
