/*
 * Parses a text expression into a tree of pooled nodes and evaluates that tree against variable
 * values. ASTree runs a recursive-descent parser. NextToken reads one token at a time into the
 * shared syntaxContext, and the ternary, binary, primary and function-call methods call each other
 * from loosest to tightest binding. They spawn ASNode instances and check operand kinds as they
 * link them. Each ASNode is a constant, a variable (optionally with an index child) or an
 * operation that hands its children's Data results to the op's function. Parse must succeed before
 * Evaluate, since Root stays null until then.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Utility.DataStruct;
using Utility.PoolSystem;
using Utility.TreeModel;
namespace Utility.MathParser
{
    /// <summary>
    /// One node of the parsed expression. The parser links children in operand order, and that
    /// order is exactly what Evaluate passes to the operation's function.
    /// </summary>
    public class ASNode : TreeNode_List<ASNode>
    {
        /// <summary>
        /// None marks a node reset by OnDespawn; the other three values pick the branch Evaluate
        /// takes.
        /// </summary>
        public enum NodeTypes
        {
            None,
            Const,
            Variable,
            Operation,
        }
        /// <summary>
        /// Scratch list reused by every Evaluate call on this node. Each node has its own, so
        /// evaluating children recursively does not overwrite the parent's collected values.
        /// </summary>
        List<Data> childValues = new List<Data>();
        /// <summary>
        /// Stored kind. Kinds ordered after Logic are not returned directly; the getter looks to
        /// the children for the actual kind.
        /// </summary>
        private OpType opType;
        public string Name { get; private set; }
        public NodeTypes NodeType { get; private set; }
        private Data value;
        private ASTreeUtility.Op op;
        /// <summary>
        /// For kinds after Logic the result follows the operands, so the getter asks FindChildType.
        /// That lookup can recurse, since a child's OpType may itself defer to its own children.
        /// </summary>
        public OpType OpType
        {
            get
            {
                if (opType > OpType.Logic)
                {
                    return FindChildType();
                }
                return opType;
            }
            private set
            {
                this.opType = value;
            }
        }
        /// <summary>
        /// Kinds the operator accepts for its operands. The parser's type checks compare it with
        /// &amp; against operand kinds; it is only set for operation nodes.
        /// </summary>
        public OpType TargetType { get; private set; }
        /// <summary>
        /// Makes a constant leaf holding a value computed at parse time; used for number literals,
        /// string literals and named constants.
        /// </summary>
        public void Init(string name, Data value, OpType opType)
        {
            this.Name = name;
            this.value = value;
            NodeType = NodeTypes.Const;
            this.OpType = opType;
        }
        /// <summary>
        /// Makes a variable leaf. Its value is fetched by name at evaluation time, so its kind
        /// stays unknown while parsing.
        /// </summary>
        public void Init(string name)
        {
            this.Name = name;
            NodeType = NodeTypes.Variable;
        }
        /// <summary>
        /// Makes an operation node. The op supplies both the function Evaluate runs and the kinds
        /// used by the type checks.
        /// </summary>
        public void Init(string name, ASTreeUtility.Op op)
        {
            this.Name = name;
            this.op = op;
            NodeType = NodeTypes.Operation;
            OpType = op.Type;
            TargetType = op.TargetType;
        }
        /// <summary>
        /// 寻找子节点中递归类型操作的类型
        /// </summary>
        OpType FindChildType()
        {
            // For a ternary, index 0 is the condition, so the scan starts at 1 and looks only at
            // the branches. The first child that is not a variable gives the kind. For example,
            // with children (variable a, constant 2) the constant's Algo is returned. If every
            // operand is a variable, the stored kind comes back unchanged.
            for (int i = Name == "?" ? 1 : 0; i < ChildCount; i++)
            {
                ASNode childNode = GetChild(i);
                if (childNode.NodeType != NodeTypes.Variable)
                {
                    return childNode.OpType;//Variable不确定类型
                }
            }
            return opType;
        }

        /// <summary>
        /// Clears per-use state so a node returned to the pool can be set up again by any Init
        /// overload.
        /// </summary>
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            childValues.Clear();
            value = Data.Null;
            Name = null;
            op = null;
            NodeType = NodeTypes.None;
            OpType = OpType.None;
        }

        /// <summary>
        /// A ternary's child 1 is taken when its condition (child 0) holds and child 2 otherwise.
        /// </summary>
        private bool IsUnchosenBranch(int i) => Name == "?" && i > 0 && childValues[0].AsBool() != (i == 1);

        /// <summary>
        /// Evaluates this subtree recursively, asking valueGetter for each variable by its name.
        /// </summary>
        public Data Evaluate(Func<string, Data> valueGetter)
        {
            // Only called for variable nodes, so an expression without variables can be evaluated
            // with a null getter.
            Data GetVarValue()
            {
                if (valueGetter == null)
                {
                    throw new Exception("no value getter");
                }
                return valueGetter(Name);
            }
            switch (NodeType)
            {
                case NodeTypes.Const:
                    return value;
                case NodeTypes.Variable:
                    Data varData = GetVarValue();
                    // A variable with a child is an indexed access such as arr[i+1]. The index
                    // expression is evaluated first, converted to int, and used to pick an item
                    // from the variable's value; a failed lookup throws.
                    if (ChildCount >= 1)
                    {
                        Data indexData = GetChild(0).Evaluate(valueGetter);
                        int index = indexData.AsInt(Data.RoundingType.Null);
                        if (varData.TryGetItem(index, out Data result))
                        {
                            return result;
                        }
                        else
                        {
                            throw new Exception(string.Format("无法从数组{0}获得对应索引{1}处的值", varData, index));
                        }
                    }
                    return varData;
                case NodeTypes.Operation:
                    // Cleared first because the list is kept between calls.
                    childValues.Clear();
                    for (int i = 0; i < ChildCount; i++)
                    {
                        ASNode node = GetChild(i);
                        // Null children are skipped, so op.Func receives only the values that
                        // exist, in child order. The ternary's unchosen branch is not evaluated
                        // and passes Null, so a condition can guard it.
                        if (node != null)
                        {
                            childValues.Add(IsUnchosenBranch(i) ? Data.Null : node.Evaluate(valueGetter));
                        }
                    }
                    // op.Func receives this node's own list, so it must not hold on to it; the
                    // next Evaluate on this node clears and refills it.
                    return op.Func(childValues);
            }

            // Reached only for a node of type None, such as one already returned to the pool.
            return default;
        }

        /// <summary>
        /// Same walk as the overload above, but variables are read from dataTable, and a missing
        /// name throws instead of calling a getter.
        /// </summary>
        public Data Evaluate(DataTable dataTable)
        {
            Data GetVarValue()
            {
                if (!dataTable.TryGetValue(Name, out Data result))
                {
                    throw new Exception("Cannot find value of variable: " + Name);
                }
                return result;
            }
            switch (NodeType)
            {
                case NodeTypes.Const:
                    return value;
                case NodeTypes.Variable:
                    Data varData = GetVarValue();
                    if (ChildCount >= 1)
                    {
                        Data indexData = GetChild(0).Evaluate(dataTable);
                        int index = indexData.AsInt(Data.RoundingType.Null);
                        if (varData.TryGetItem(index, out Data result))
                        {
                            return result;
                        }
                        else
                        {
                            throw new Exception(string.Format("无法从数组{0}获得对应索引{1}处的值", varData, index));
                        }
                    }
                    return varData;
                case NodeTypes.Operation:
                    childValues.Clear();
                    for (int i = 0; i < ChildCount; i++)
                    {
                        ASNode node = GetChild(i);
                        if (node != null)
                        {
                            childValues.Add(IsUnchosenBranch(i) ? Data.Null : node.Evaluate(dataTable));
                        }
                    }
                    return op.Func(childValues);
            }
            return default;
        }
    }

    /// <summary>
    /// Owns the root of a parsed expression and the parser that builds it. It also records in
    /// varSet the name of every variable the expression reads.
    /// </summary>
    public class ASTree : BaseTree_List<ASNode>
    {
        /// <summary>
        /// Lexer state shared by all parse methods. expression is the text without spaces, index is
        /// the position of the last character consumed, and name plus the is* flags describe the
        /// current token.
        /// </summary>
        public class Context
        {
            public string expression;
            public int index;
            public StringBuilder builder;
            public bool contain;
            public double value;
            public string strValue;
            public string name;
            public bool isVarible;
            public bool isString;
            public bool isNum;
            /// <summary>
            /// index starts at -1 because NextToken pre-increments before reading, so the first
            /// token starts at position 0.
            /// </summary>
            public void Reset()
            {
                this.contain = false;
                this.value = 0;
                this.strValue = null;
                this.name = null;
                this.isVarible = false;
                this.isNum = false;
                this.isString = false;
                this.builder?.Clear();
                this.index = -1;
            }
            /// <summary>
            /// Clears the per-token fields before each token is read, so flags from the previous
            /// token cannot carry into the next.
            /// </summary>
            public void ResetAnaly()
            {
                this.isNum = false;
                this.isVarible = false;
                this.isString = false;
                this.value = 0;
                this.name = "";
            }
        }
        /// <summary>
        /// Last string passed to Parse; an equal string skips reparsing and keeps the current Root.
        /// </summary>
        private string originExp;
        private Context syntaxContext = new Context();
        /// <summary>
        /// Names of variables found by the last parse, each stored once; an array access stores the
        /// array's name.
        /// </summary>
        public HashSet<string> varSet = new HashSet<string>();

        public ASTree()
        {
            this.Root = null;
        }

        public ASTree(string exp)
        {
            this.Root = null;
            Parse(exp);
        }

        /// <summary>
        /// Returning null keeps the tree empty until Parse assigns Root.
        /// </summary>
        protected override ASNode CreateRoot()
        {
            return null;
        }

        /// <summary>
        /// Needs a successful parse first; Root is null otherwise, so callers check IsValid.
        /// </summary>
        public Data Evaluate(Func<string, Data> valueGetter)
        {
            return Root.Evaluate(valueGetter);
        }
        public Data Evaluate(DataTable dataTable)
        {
            return Root.Evaluate(dataTable);
        }

        public bool ContainsVar(string varName)
        {
            return varSet.Contains(varName);
        }

        public bool IsValid()
        {
            return Root != null;
        }

        /// <summary>
        /// 语义分析，开始解析字符串
        /// </summary>
        public void Parse(string exp)
        {
            // Comparing with the last expression makes repeated Parse calls cheap. A string that
            // failed before fails again without reparsing and leaves Root null.
            if (exp == originExp)
            {
                return;
            }
            ASNode lastRoot = Root;
            if (lastRoot != null)
            {
                // The previous tree is detached before a new one is built, so an old Root cannot
                // survive a failed parse.
                TreeNodeUtility.RemoveSelf(lastRoot, true);
            }
            Root = null;

            originExp = exp;
            syntaxContext.builder ??= new StringBuilder();
            syntaxContext.Reset();
            RemoveWhiteSpace(exp);
            varSet.Clear();
            // Any lexer or parser exception is caught here, so a bad expression leaves Root null
            // instead of throwing; IsValid is how callers learn of the failure.
            try
            {
                // Loads the first token. Every parse method expects its first token to be already
                // read, and leaves the next unconsumed token in syntaxContext.
                NextToken();
                ASNode root = TernaryOperatorSyntax();
                // Input left over after a whole expression, as in "1)", makes it invalid.
                if (syntaxContext.name != "#")
                {
                    throw new Exception("语法分析异常");
                }
                Root = root;
            }
            catch
            {
                Root = null;
            }
        }

        /// <summary>
        /// Nodes come from the shared pool; each one is set up by an Init overload before use.
        /// </summary>
        ASNode SpawnNode()
        {
            return SimplePools.Spawn<ASNode>(null);
        }

        /// <summary>
        /// 清楚空格
        /// </summary>
        private void RemoveWhiteSpace(string str)
        {
            // Quotes toggle rejectSpace, so spaces inside string literals are kept: a + "x y"
            // becomes a+"x y". Only the space character is removed.
            syntaxContext.builder.Clear();
            bool rejectSpace = true;
            //删除空字符的时候判断是否再字符串中，如果在则保留
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '"')
                {
                    rejectSpace = !rejectSpace;
                }
                if (!((str[i] == ' ') && rejectSpace))
                {
                    syntaxContext.builder.Append(str[i]);
                }
            }
            syntaxContext.expression = syntaxContext.builder.ToString();
        }

        /// <summary>
        /// 词法分析
        /// </summary>
        private Context NextToken()
        {
            // index is on the last character, so the input is used up. "#" is the end marker that
            // Parse checks after the whole expression.
            if (syntaxContext.index >= syntaxContext.expression.Length - 1)
            {
                syntaxContext.name = "#";
                return syntaxContext;
            }
            syntaxContext.ResetAnaly();
            char word = syntaxContext.expression[++syntaxContext.index];
            // Tests run in a fixed order: separators, operator names read by ASTreeUtility,
            // numbers, identifiers, then strings. Anything else throws, which Parse turns into an
            // invalid tree.
            if (IsSeperator(word))
            {
                syntaxContext.name = word.ToString();
            }
            else if (ASTreeUtility.TryReadOpName(syntaxContext))
            {
            }
            else if (word >= '0' && word <= '9')
            {
                syntaxContext.value = Number();
                syntaxContext.isNum = true;
            }
            else if (IsIdentifier(word))
            {
                syntaxContext.name = Varible();
                syntaxContext.isVarible = true;
            }
            else if (word == '"')
            {
                syntaxContext.isString = true;
                syntaxContext.name = String();
            }
            else
            {
                throw new Exception("词法分析错误");
            }
            return syntaxContext;
        }

        

        /// <summary>
        /// Called with index on the opening quote. It collects characters up to the closing quote
        /// and leaves index on that quote, so the quotes are not part of the token; "" yields an
        /// empty name.
        /// </summary>
        private string String()
        {
            syntaxContext.builder.Clear();
            while (syntaxContext.expression[++syntaxContext.index] != '"' && syntaxContext.index < syntaxContext.expression.Length)
            {
                syntaxContext.builder.Append(syntaxContext.expression[syntaxContext.index]);
            }
            return syntaxContext.builder.ToString();
        }

        /// <summary>
        /// Reads identifier characters from the current position, then steps index back one so it
        /// rests on the token's last character, matching NextToken's pre-increment. In ab+1 the
        /// loop stops at '+' (index 2), and index returns to 1.
        /// </summary>
        private string Varible()
        {
            syntaxContext.builder.Clear();
            while (IsIdentifier(syntaxContext.expression[syntaxContext.index]))
            {
                syntaxContext.builder.Append(syntaxContext.expression[syntaxContext.index]);
                syntaxContext.index++;
                if (syntaxContext.index >= syntaxContext.expression.Length)
                {
                    break;
                }
            }
            syntaxContext.index--;
            return syntaxContext.builder.ToString();
        }
        /// <summary>
        /// Scans like Varible and ends with index on the last digit; InvariantCulture makes '.' the
        /// decimal separator whatever the machine's locale.
        /// </summary>
        private double Number()
        {
            // This flag is set by the first '.', so only one decimal point is accepted: "1.2.3"
            // reads 1.2 and leaves ".3".
            bool hasDecimalPoint = false;
            syntaxContext.builder.Clear();
            while ((syntaxContext.expression[syntaxContext.index] >= '0' && syntaxContext.expression[syntaxContext.index] <= '9') || (syntaxContext.expression[syntaxContext.index] == '.' && !hasDecimalPoint))
            {
                if (syntaxContext.expression[syntaxContext.index] == '.')
                {
                    hasDecimalPoint = true;
                }
                syntaxContext.builder.Append(syntaxContext.expression[syntaxContext.index]);
                syntaxContext.index++;
                if (syntaxContext.index >= syntaxContext.expression.Length)
                {
                    break;
                }
            }
            syntaxContext.index--;
            return double.Parse(syntaxContext.builder.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }
        private bool IsSeperator(char word)
        {
            if (word == '(' || word == ')' || word == ':' || word == ',' || word == '[' || word == ']')
                return true;
            return false;
        }
        /// <summary>
        /// Digits count as identifier characters, so a name such as var2 is read in one piece.
        /// </summary>
        public bool IsIdentifier(char word)
        {
            if ((word >= '0' && word <= '9') || (word >= 'a' && word <= 'z') || (word >= 'A' && word <= 'Z') || word == '_' || word == '$')
                return true;
            return false;
        }

        /// <summary>
        /// 类型检查
        /// </summary>
        /// <param name="opNode">操作节点</param>
        /// <param name="dataNode">左数据节点</param>
        /// <param name="dataNode2">右数据节点</param>
        private void CheckType(ASNode opNode, ASNode dataNode, ASNode dataNode2)
        {
            // Kinds are compared as bit flags: an operand fits when its kind and the operator's
            // TargetType share a bit.
            bool CheckType_Inner(ASNode nodeOp, ASNode nodeData)
            {
                return ((nodeOp.TargetType & nodeData.OpType) == 0) && nodeData.NodeType != ASNode.NodeTypes.Variable;
            }
            // Throws when a typed operand shares no bit with TargetType, or when both operands are
            // typed and share no bit with each other. Variables are skipped in every test because
            // their kind is unknown until evaluation.
            if (CheckType_Inner(opNode, dataNode) || CheckType_Inner(opNode, dataNode2) || ((dataNode.OpType & dataNode2.OpType) == 0 && dataNode.NodeType != ASNode.NodeTypes.Variable && dataNode2.NodeType != ASNode.NodeTypes.Variable))
            {
                throw new Exception(string.Format("{0} 和 {1} 类型不能进行运算", dataNode.NodeType, dataNode2.NodeType));
            }
        }

        /// <summary>
        /// Maps the root's kind to a CLR type. A variable root or a kind after Str has no type
        /// fixed at parse time and gives null; any other kind not in the switch throws.
        /// </summary>
        public Type GetReturnType()
        {
            if (Root.NodeType == ASNode.NodeTypes.Variable || Root.OpType > OpType.Str)
            {
                return null;
            }
            switch (Root.OpType)
            {
                case OpType.Logic:
                    return typeof(bool);
                case OpType.Algo:
                    return typeof(double);
                case OpType.Str:
                    return typeof(string);
                default:
                    throw new Exception("no map OpType please check");
            }
        }

        /// <summary>
        /// 如果为三目，递归调用二元操作
        /// </summary>
        private ASNode TernaryOperatorSyntax()
        {
            // Starts at the loosest binary level, so a ternary's condition can be a full binary
            // expression such as a+1>b.
            ASNode result = BinomialOperatorSyntax(ASTreeUtility.MinLevel - 1); //向下寻找
            if (syntaxContext.name == "?")
            {
                NextToken(); //下一个词
                // Both branches recurse into TernaryOperatorSyntax, so ternaries nest to the
                // right: a?b:c?d:e parses as a?b:(c?d:e).
                ASNode left = TernaryOperatorSyntax(); //向右寻找
                if (syntaxContext.name == ":")
                {
                    NextToken();
                    ASNode right = TernaryOperatorSyntax(); //向右寻找
                    ASNode condition = result;
                    result = SpawnNode();
                    result.Init("?", ASTreeUtility.Get("?"));
                    // The condition must be Logic unless it is a variable, and two typed branches
                    // must share a kind; && binds tighter than || here.
                    if (condition.OpType != OpType.Logic && condition.NodeType != ASNode.NodeTypes.Variable || ((left.OpType & right.OpType) == 0 && left.NodeType != ASNode.NodeTypes.Variable && right.NodeType != ASNode.NodeTypes.Variable))
                    {
                        throw new Exception("三目操作符的两个选项数据类型必须一致");
                    }
                    // The child order (condition, true branch, false branch) is what
                    // IsUnchosenBranch and FindChildType index into.
                    result.AddChild(condition); //加自己的子节点
                    result.AddChild(left);
                    result.AddChild(right);
                }
                else
                {
                    throw new Exception("语法分析异常");
                }
            }
            return result;
        }
        /// <summary>
        /// 二元操作符,如果为普通数值运算直接调用递归调用
        /// </summary>
        /// <param name="level">优先级</param>
        private ASNode BinomialOperatorSyntax(int level)
        {
            // Level 1 is the tightest; its operands are primaries: numbers, variables,
            // parentheses, unary operations and calls.
            if (level == 1)
            {
                return ComplexOperatorSyntax();//向下寻找
            }
            // Precedence climbing: each level parses operands at the next tighter level, then
            // loops while the current token is one of its own operators. Operators of one level
            // therefore group left to right, so a-b-c becomes (a-b)-c.
            ASNode left = BinomialOperatorSyntax(level - 1);
            while (ASTreeUtility.ContainMapOperation(level, syntaxContext.name))
            {
                string name = syntaxContext.name;
                NextToken();
                ASNode right = BinomialOperatorSyntax(level - 1);
                ASNode leftTemp = left;
                left = SpawnNode();
                left.Init(name, ASTreeUtility.Get(name));
                // Checked before linking, so a kind mismatch throws out of the whole parse.
                CheckType(left, leftTemp, right);
                left.AddChild(leftTemp);
                left.AddChild(right);
            }
            return left;
        }
        /// <summary>
        /// 任意元一元操作,，属于数学三角函数，随机数等等
        /// </summary>
        private ASNode ComplexOperatorSyntax()
        {
            string name = syntaxContext.name;
            // isString separates a quoted "(" literal from a real bracket token, since both leave
            // "(" in name; the unary test below relies on the same flag.
            if (name == "(" && !syntaxContext.isString) //左括号处理
            {
                NextToken();
                ASNode result = TernaryOperatorSyntax();
                if (syntaxContext.name != ")")
                {
                    throw new Exception("语法分析异常");
                }
                NextToken();
                return result;
            }

            if ((name == "-" || name == "!" || name == "~") && !syntaxContext.isString)//一元表达式取反
            {
                NextToken(); //预读取下一个token
                // The operand is another primary, so unary operators bind tighter than any binary
                // one: -a*b is (Neg a)*b.
                ASNode next = ComplexOperatorSyntax();//和上一层同一级会返回上一层的右值
                // Renamed so the unary op is looked up apart from binary minus.
                name = (name == "-") ? "Neg" : name;
                ASNode resultNode = SpawnNode();
                resultNode.Init(name, ASTreeUtility.Get(name));//一元操作符(默认为数值一元操作0元素默认)
                // Unary operands must share a kind with the operator's target kind, again skipping
                // variables.
                if ((resultNode.TargetType & next.OpType) == 0 && next.NodeType != ASNode.NodeTypes.Variable)
                {
                    throw new Exception("类型匹配错误");
                }
                resultNode.AddChild(next);
                return resultNode;
            }

            // Number literals become Algo constants.
            if (syntaxContext.isNum)
            {
                double dNum = syntaxContext.value;
                NextToken();
                ASNode result = SpawnNode();//生产数字节点
                result.Init(name, dNum, OpType.Algo);
                return result;
            }
            else if (syntaxContext.isVarible) //申请成功生产变量节点
            {
                ASNode node = SpawnNode();
                string varName = syntaxContext.name;
                NextToken(); //初始化为下一个词类，目前应为操作符
                //处理数组表达式
                if (syntaxContext.name == "[")
                {
                    NextToken();
                    ASNode indexExp = TernaryOperatorSyntax();
                    if (syntaxContext.name != "]")
                    {
                        throw new Exception("语法分析异常");
                    }
                    NextToken();
                    node.AddChild(indexExp);
                    node.Init(varName);
                }
                else
                {
                    node.Init(varName);
                }
                if (!varSet.Contains(varName))//其他变量
                {
                    varSet.Add(varName);//将变量名添加到var变量集中
                }
                return node;
            }
            else if (syntaxContext.isString)
            {
                string str = syntaxContext.name;
                NextToken();
                ASNode result = SpawnNode();//生产字符串节点
                // String literals become Str constants named "Str", holding the text without its
                // quotes.
                result.Init("Str", str, OpType.Str);
                return result;
            }
            else if (ASTreeUtility.ContainConst(name))
            {
                // A named constant's value is computed once here by calling the op's function with
                // null, so Evaluate just returns the stored value.
                ASTreeUtility.Op resultOp = ASTreeUtility.Get(name);
                ASNode result = SpawnNode();
                result.Init(name, resultOp.Func(null), resultOp.Type);
                NextToken();
                return result;
            }
            else if (ASTreeUtility.ContainMathFunc(syntaxContext.name)) //数学函数
            {
                return SolveMathFunc();

            }
            throw new Exception("语法分析异常");
        }

        /// <summary>
        /// 解析数学函数
        /// </summary>
        public ASNode SolveMathFunc()
        {
            // Expects the function name as the current token and requires '(' right after it. The
            // do loop reads at least one argument before testing for ',', so every call needs one
            // or more arguments. Each argument is a full expression, ternaries included.
            string token = syntaxContext.name;
            NextToken();
            List<ASNode> nodes = new List<ASNode>();
            if (syntaxContext.name == "(")
            {
                do
                {
                    NextToken();
                    ASNode result = TernaryOperatorSyntax();
                    nodes.Add(result);
                } while (syntaxContext.name == ",");
                int paramCount = ASTreeUtility.GetParamCount(token);
                // A parameter count of int.MaxValue accepts any number of arguments; otherwise the
                // count must match exactly, so a two-parameter function given three arguments
                // throws.
                if (paramCount == nodes.Count || paramCount == int.MaxValue)
                {
                    if (syntaxContext.name == ")")
                    {
                        ASNode result = SpawnNode();
                        result.Init(token, ASTreeUtility.Get(token));
                        foreach (ASNode tree in nodes)
                        {
                            result.AddChild(tree);
                        }
                        NextToken();
                        return result;
                    }
                    else
                    {
                        throw new Exception("语法分析异常");
                    }

                }
                else
                {
                    throw new Exception("语法分析异常");
                }
            }
            throw new Exception("语法分析异常");
        }
    }
}
