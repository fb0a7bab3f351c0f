/*
 * Tests MathExpression, which parses an expression string and evaluates it to a Data value.
 * Variables come from a DataTable, a lookup function or nowhere, and the Eval helper fills a fresh
 * table from name-value pairs for each call. The facts cover precedence, functions, strings,
 * indexing, ternaries, rejection of malformed input and the result type worked out before
 * evaluation.
 */
using Utility.DataStruct;
using Utility.MathParser;
using Xunit;

[Collection("Serial")]
public class MathParserTests
{
    static Data Eval(string exp, params (string name, Data value)[] vars)
    {
        var table = new DataTable();
        foreach (var (name, value) in vars) table[name] = value;
        return new MathExpression(exp).Evaluate(table);
    }

    // Job 39: parse and evaluate expressions with variables.
    [Fact]
    public void MathExpression_ParsesAndEvaluates()
    {
        Assert.Equal((Data)7, new MathExpression("1+2*3").Evaluate());
        Assert.Equal((Data)10, Eval("a*2+b", ("a", 3), ("b", 4)));
        Assert.Equal((Data)10, new MathExpression("x*2", new DataTable { ["x"] = 5 }).Evaluate());
        // The lookup returns 5 for every name, so x>3 holds and the ternary gives 10.
        Assert.Equal((Data)10, new MathExpression("x>3?10:20").Evaluate(name => 5));
        // a appears once in the set although the expression uses it twice.
        Assert.Equal(new[] { "a", "b" }, new MathExpression("a*b+a").GetUsedVariables(new SortedSet<string>()));
    }

    [Fact]
    public void MathExpression_OperatorsFunctionsAndConstants()
    {
        // Left associative: (8-3)-2 = 3, not 8-(3-2) = 7.
        Assert.Equal((Data)3, Eval("8-3-2"));
        Assert.Equal((Data)5, Eval("Max(1,5,3)"));
        // Div returns its third argument when the divisor is zero.
        Assert.Equal((Data)(-1), Eval("Div(6,0,-1)"));
        Assert.Equal((Data)true, Eval("T&&!(1>2)"));
        Assert.Equal((Data)"ab", Eval("\"a\"+\"b\""));
        Assert.Equal((Data)20, Eval("a[1]*2", ("a", Data.New(new[] { 5, 10 }))));
        // Longer names starting with T, E or Max read as variables: 1+3+4 = 8.
        Assert.Equal((Data)8, Eval("Total+Energy+Maximum", ("Total", 1), ("Energy", 3), ("Maximum", 4)));
        Assert.Equal((Data)7, Eval("Avg(7,7,7,7,7,7)"));
        Assert.Equal((Data)3, Eval("Floor(Log10(1000))"));
        // A parenthesis inside a string literal does not group.
        Assert.Equal((Data)"(hi!", Eval("\"(\"+name+\"!\"", ("name", "hi")));
        Assert.Equal((Data)(-3), Eval("-(a+b)", ("a", 1), ("b", 2)));
        // Power binds tighter than multiply, 2*9 = 18; && binds tighter than ||, so T||(F&&F) is
        // true.
        Assert.Equal((Data)18, Eval("2*3^2"));
        Assert.Equal((Data)true, Eval("T||F&&F"));
        // With i=5 the false branch gives 0 without failing on the out-of-range a[5].
        Assert.Equal((Data)0, Eval("i<2?a[i]:0", ("i", 5), ("a", Data.New(new[] { 5, 10 }))));
    }

    [Fact]
    public void MathExpression_RejectsBadInput()
    {
        // Mixing number and string, unknown characters, unbalanced parentheses, a dangling
        // operator and empty input are all invalid; an unbound variable parses but throws on
        // evaluation.
        foreach (var bad in new[] { "1+\"a\"", "@", "1+@", "1)", "(1", "1+", "" })
            Assert.False(new MathExpression(bad).IsValid(), bad);
        Assert.ThrowsAny<Exception>(() => Eval("y+1"));
    }

    [Fact]
    public void MathExpression_ResultType()
    {
        Assert.Equal(typeof(double), new MathExpression("1+2*3").GetCalcResultType());
        Assert.Equal(typeof(bool), new MathExpression("a<2").GetCalcResultType());
        Assert.Equal(typeof(string), new MathExpression("\"a\"+b").GetCalcResultType());
        // With no literal, the type of a+b stays unknown and is null; one string operand is enough
        // to give string.
        Assert.Null(new MathExpression("a+b").GetCalcResultType());
    }
}
