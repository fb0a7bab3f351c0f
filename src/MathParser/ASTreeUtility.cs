/*
 * Holds one shared table of named operators for an expression parser. Each entry maps a symbol or
 * function name to an Op carrying a precedence level, a constant flag, a parameter count and a
 * delegate that evaluates a list of Data values. The static constructor fills the table through
 * Add, which rejects duplicate names and null delegates, and the query methods then look names up
 * by exact key. TryReadOpName matches table names against the expression at the context's index
 * and, on a match, records the name and moves the index onto the name's last character.
 */
using System;
using System.Collections.Generic;
using Utility.DataStruct;

namespace Utility.MathParser
{
    public static class ASTreeUtility
    {
        #region Operation definition.
        /// <summary>
        /// Each string here equals a key registered in the static constructor, so Builtin.Div2
        /// names the three-argument function "Div" while Builtin.Div is the "/" operator.
        /// </summary>
        public static class Builtin
        {
            public const string PI = "PI";
            public const string E = "E";
            public const string Rad2Deg = "Rad2Deg";
            public const string Deg2Rad = "Deg2Rad";
            public const string T = "T";
            public const string F = "F";
            public const string Plus = "+";
            public const string Minus = "-";
            public const string Mult = "*";
            public const string Div = "/";
            public const string Mod = "%";
            public const string Pow = "^";
            public const string Neg = "Neg";
            public const string LogE = "LogE";
            public const string Log2 = "Log2";
            public const string Log10 = "Log10";
            public const string Log = "Log";
            public const string Min = "Min";
            public const string Max = "Max";
            public const string Clamp = "Clamp";
            public const string Avg = "Avg";
            public const string Abs = "Abs";
            public const string Sqrt = "Sqrt";
            public const string Floor = "Floor";
            public const string Round = "Round";
            public const string Round2 = "Round2";
            public const string Ceil = "Ceil";
            public const string Ternary = "?";
            public const string Div2 = "Div";
            public const string Sin = "Sin";
            public const string Cos = "Cos";
            public const string Tan = "Tan";
            public const string AndSim = "&";
            public const string OrSim = "|";
            public const string NotSim = "~";
            public const string NotEqualSim = "~=";
            public const string EqualSim = "=";
            public const string And = "&&";
            public const string Or = "||";
            public const string NotEqual = "!=";
            public const string Equal = "==";
            public const string Greater = ">";
            public const string GreaterOrEqual = ">=";
            public const string Less = "<";
            public const string LessOrEqual = "<=";
            public const string Not = "!";
        }
        #endregion

        /// <summary>
        /// Filled once by the static constructor and extended by any later public Add call; lookups
        /// use the default case-sensitive string comparison.
        /// </summary>
        private static Dictionary<string, Op> opTable = new Dictionary<string, Op>();

        /// <summary>
        /// Levels run from 1 for constants, functions and unary operators, through 2 for '^', 3 for
        /// '*', '/' and '%', 4 for '+' and '-', 5 for ordering comparisons, 6 for equality and 7
        /// and 8 for the and/or pairs, up to 9 for the ternary.
        /// </summary>
        static ASTreeUtility()
        {
            Add(new Op("PI", 1, true, values => Math.PI, type: OpType.Algo));
            Add(new Op("E", 1, true, values => Math.E, type: OpType.Algo));
            Add(new Op("Rad2Deg", 1, true, values => 57.29578f, type: OpType.Algo));
            Add(new Op("Deg2Rad", 1, true, values => 0.017453292f, type: OpType.Algo));
            // When the left value is a string the two values go through Data.Concat instead of
            // addition, and the TargetType admits strings for that reason.
            Add(new Op("+", 4, false, values => values[0].IsString ? Data.Concat(values[0], values[1]) : values[0] + values[1], type: OpType.Algo | OpType.Str, targetType: OpType.Algo | OpType.Str));
            Add(new Op("-", 4, false, values => values[0] - values[1], type: OpType.Algo));
            Add(new Op("*", 3, false, values => values[0] * values[1], type: OpType.Algo));
            Add(new Op("/", 3, false, values => values[0] / values[1], type: OpType.Algo));
            // Div, Min, Max and Avg here are the local functions declared at the end of this
            // constructor.
            Add(new Op("Div", 1, false, Div, paramCount: 3, type: OpType.Algo));
            // Both sides become doubles first, so 7.5 % 2 gives 1.5.
            Add(new Op("%", 3, false, values => values[0].AsDouble() % values[1].AsDouble(), type: OpType.Algo));
            Add(new Op("^", 2, false, values => Math.Pow(values[0].AsDouble(), values[1].AsDouble()), type: OpType.Algo));
            Add(new Op("Neg", 1, false, values => -values[0].AsDouble(), type: OpType.Algo));
            Add(new Op("LogE", 1, false, values => Math.Log(values[0].AsDouble(), Math.E), paramCount: 1));
            Add(new Op("Log2", 1, false, values => Math.Log(values[0].AsDouble(), 2), paramCount: 1));
            Add(new Op("Log10", 1, false, values => Math.Log10(values[0].AsDouble()), paramCount: 1));
            Add(new Op("Log", 1, false, values => Math.Log(values[0].AsDouble(), values[1].AsDouble()), paramCount: 2));
            // Min, Max and Avg loop over values.Count, so they work on whatever list length they
            // receive.
            Add(new Op("Min", 1, false, Min, paramCount: int.MaxValue));
            Add(new Op("Max", 1, false, Max, paramCount: int.MaxValue));
            Add(new Op("Clamp", 1, false, values => Data.Clamp(values[0], values[1], values[2]), paramCount: 3));
            Add(new Op("Avg", 1, false, Avg, paramCount: int.MaxValue));
            Add(new Op("Abs", 1, false, values => Math.Abs(values[0].AsDouble()), paramCount: 1));
            Add(new Op("Sqrt", 1, false, values => Math.Sqrt(values[0].AsDouble()), paramCount: 1));
            Add(new Op("Floor", 1, false, values => Math.Floor(values[0].AsDouble()), paramCount: 1));
            // Math.Round on a double rounds halves to even: Round(2.5) gives 2 and Round(3.5)
            // gives 4.
            Add(new Op("Round", 1, false, values => Math.Round(values[0].AsDouble()), paramCount: 1));
            // The second argument is the digit count, so Round2(3.14159, 2) gives 3.14; Math.Round
            // throws ArgumentOutOfRangeException for counts outside 0 to 15.
            Add(new Op("Round2", 1, false, values => Math.Round(values[0].AsDouble(), values[1].AsInt()), paramCount: 2));
            Add(new Op("Ceil", 1, false, values => Math.Ceiling(values[0].AsDouble()), paramCount: 1));
            // The ternary has level 9, the same as MinLevel, and its type covers logic, numbers
            // and strings because either branch is passed through unchanged.
            Add(new Op("?", 9, false, values => values[0].AsBool() ? values[1] : values[2], type: OpType.Logic | OpType.Algo | OpType.Str));
            // The argument is taken in degrees and converted to radians, so Sin(90) evaluates
            // Math.Sin(π/2), which is 1.
            Add(new Op("Sin", 1, false, values => Math.Sin(values[0].AsDouble() * Math.PI / 180), paramCount: 1, type: OpType.Algo));
            Add(new Op("Cos", 1, false, values => Math.Cos(values[0].AsDouble() * Math.PI / 180), paramCount: 1, type: OpType.Algo));
            Add(new Op("Tan", 1, false, values => Math.Tan(values[0].AsDouble() * Math.PI / 180), paramCount: 1, type: OpType.Algo));     
            Add(new Op("&&", 7, false, values => values[0].AsBool() && values[1].AsBool(), type: OpType.Logic));
            Add(new Op("||", 8, false, values => values[0].AsBool() || values[1].AsBool(), type: OpType.Logic));
            Add(new Op("!=", 6, false, values => values[0] != values[1], type: OpType.Logic, targetType: OpType.Logic | OpType.Algo | OpType.Str));
            Add(new Op("==", 6, false, values => values[0] == values[1], type: OpType.Logic, targetType: OpType.Logic | OpType.Algo | OpType.Str));
            Add(new Op("&", 7, false, values => values[0].AsBool() && values[1].AsBool(), type: OpType.Logic));
            Add(new Op("|", 8, false, values => values[0].AsBool() || values[1].AsBool(), type: OpType.Logic));
            Add(new Op("~=", 6, false, values => values[0] != values[1], type: OpType.Logic, targetType: OpType.Logic | OpType.Algo | OpType.Str));
            Add(new Op("~", 1, false, values => !values[0].AsBool(), type: OpType.Logic));
            // The symbol pairs evaluate exactly like their spelled-out twins; "=" differs from
            // "==" only in that its TargetType leaves out strings.
            Add(new Op("=", 6, false, values => values[0] == values[1], type: OpType.Logic, targetType: OpType.Logic | OpType.Algo));           
            // Ordering comparisons list only numbers as their target type, while the result type
            // is logic.
            Add(new Op(">=", 5, false, values => values[0] >= values[1], type: OpType.Logic, targetType: OpType.Algo));
            Add(new Op(">", 5, false, values => values[0] > values[1], type: OpType.Logic, targetType: OpType.Algo));
            Add(new Op("<=", 5, false, values => values[0] <= values[1], type: OpType.Logic, targetType: OpType.Algo));
            Add(new Op("<", 5, false, values => values[0] < values[1], type: OpType.Logic, targetType: OpType.Algo));
            Add(new Op("!", 1, false, values => !values[0].AsBool(), type: OpType.Logic));
            // Constants ignore the value list entirely.
            Add(new Op("T", 1, true, values => true, type: OpType.Logic));
            Add(new Op("F", 1, true, values => false, type: OpType.Logic));

            // Only an exact zero divisor picks the third argument: Div(6, 3, -1) gives 2 and
            // Div(6, 0, -1) gives -1.
            Data Div(List<Data> values)
            {
                double v0 = values[0].AsDouble();
                double v1 = values[1].AsDouble();
                double v2 = values[2].AsDouble();
                return v1 == 0 ? v2 : v0 / v1;
            }
            // An empty list skips the loop and returns 0.0 / 0, which is NaN.
            Data Avg(List<Data> values)
            {
                double avg = 0;
                for (int i = 0, length = values.Count; i < length; i++)
                {
                    double value = values[i].AsDouble();
                    avg += value;
                }
                return avg / values.Count;
            }
            // Min and Max seed from values[0], so an empty list throws
            // ArgumentOutOfRangeException; Min(3, -2, 5) keeps 3, then -2, then stays at -2.
            Data Min(List<Data> values)
            {
                double min = values[0].AsDouble();
                for (int i = 1, length = values.Count; i < length; i++)
                {
                    double value = values[i].AsDouble();
                    min = value < min ? value : min;
                }
                return min;
            }
            Data Max(List<Data> values)
            {
                double max = values[0].AsDouble();
                for (int i = 1, length = values.Count; i < length; i++)
                {
                    double value = values[i].AsDouble();
                    max = value > max ? value : max;
                }
                return max;
            }
        }

        /// <summary>
        /// Matches the ternary's level, the highest level in the table.
        /// </summary>
        public static int MinLevel { get => 9; }

        public static Op Get(string name)
        {
            return opTable.TryGetValue(name, out Op value) ? value : null;
        }

        /// <summary>
        /// Operators registered without a paramCount report -1, and Min, Max and Avg report
        /// int.MaxValue.
        /// </summary>
        public static int GetParamCount(string name)
        {
            return opTable.TryGetValue<string, Op>(name).ParamCount;
        }

        public static bool ContainMathFunc(string name)
        {
            return opTable.TryGetValue(name, out Op op) && op.IsMathFunc;
        }

        /// <summary>
        /// True only when the name is registered and its Level equals opLevel exactly.
        /// </summary>
        public static bool ContainMapOperation(int opLevel, string name)
        {
            return opTable.TryGetValue(name, out Op op) && op.Level == opLevel;
        }

        public static bool ContainConst(string name)
        {
            return opTable.TryGetValue(name, out Op value) && value.IsConst;
        }

        /// <summary>
        /// Returns on the first table entry whose name matches at context.index and passes the word
        /// and '(' checks, leaving the context untouched when none does.
        /// </summary>
        public static bool TryReadOpName(ASTree.Context context)
        {
            foreach (var op in opTable)
            {
                // The length is clipped to what remains of the expression, so a name longer than
                // the tail yields a shorter substring that cannot match, and no exception is
                // thrown.
                string substr = context.expression.Substring(context.index, Math.Min(op.Key.Length, context.expression.Length - context.index));
                if (op.Key == substr)
                {
                    int end = context.index + op.Key.Length;
                    // A name only counts as a whole word: "Total" is a variable, not T then "otal".
                    if (IsWordChar(op.Key[op.Key.Length - 1]) && end < context.expression.Length && IsWordChar(context.expression[end]))
                        continue;
                    if (op.Value.IsMathFunc)
                    {
                        // A function name only counts when '(' follows it directly; otherwise the
                        // scan moves on.
                        if (end >= context.expression.Length || context.expression[end] != '(')
                            continue;

                        // The index lands on the name's last character, not past it: reading
                        // "Sqrt" at index 4 leaves index 7.
                        context.index += op.Key.Length - 1;
                        context.name = op.Key;
                        return true;
                    }

                    context.index += op.Key.Length - 1;
                    context.name = op.Key;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Besides letters and digits, '_' and '$' also count as part of a word.
        /// </summary>
        private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$';

        /// <summary>
        /// A duplicate name or null delegate throws, and inside the static constructor that makes
        /// the whole type fail to initialize.
        /// </summary>
        public static void Add(Op op)
        {
            if (opTable.ContainsKey(op.Name))
                throw new Exception($"Repeated key: {op.Name}");

            if (op.Func == null)
                throw new Exception($"Operation is null: {op.Name}");

            opTable.Add(op.Name, op);
        }

        /// <summary>
        /// Op is immutable after construction: the setters are private and only the constructor
        /// assigns them.
        /// </summary>
        public class Op
        {
            public string Name { get; private set; }
            public int Level { get; private set; }
            public bool IsConst { get; private set; }
            public bool IsMathFunc { get; private set; }
            public MathOperation Func { get; private set; }
            public int ParamCount { get; private set; }
            public OpType Type { get; private set; }
            public OpType TargetType { get; private set; }

            public Op(string name, int level, bool isConst, MathOperation func, OpType type = OpType.Algo, OpType targetType = OpType.None, int paramCount = -1)
            {
                Name = name;
                Level = level;
                IsConst = isConst;
                Func = func;
                ParamCount = paramCount;
                Type = type;
                // Any explicit paramCount, including int.MaxValue, marks the entry as a function;
                // only the default -1 does not.
                IsMathFunc = ParamCount == -1 ? false : true;
                // Passing OpType.None, the default, makes the target type equal to the operator's
                // own type.
                TargetType = targetType == OpType.None ? type : targetType;
            }
        }
    }
}
