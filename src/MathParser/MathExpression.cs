/*
 * Wraps an expression string so it can be serialized by Unity and Json.NET and evaluated on
 * demand. Only the string is stored. The Tree getter asks ASTree to parse on every access, and
 * ASTree skips the work while the string is unchanged. Evaluation and the result-type query first
 * check validity, so a bad string throws with its text.
 */
using System;
using System.Collections.Generic;
using Utility.DataStruct;
using UnityEngine;
using Newtonsoft.Json;
namespace Utility.MathParser
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MathExpression
    {
        [SerializeField, JsonProperty("str")]
        private string expressionStr;
        private DataTable varDataTable;
        public bool IsValid() { return Tree.IsValid(); }

        public string ExpressionStr
        {
            get { return expressionStr; }
            set { expressionStr = value; }
        }

        public MathExpression() { }
        public MathExpression(string exp) { ExpressionStr = exp; }
        public MathExpression(string exp, DataTable dataTable) { ExpressionStr = exp; VarDataTable = dataTable; }

        /// <summary>
        /// Setting ExpressionStr needs no other step; the next access reparses.
        /// </summary>
        private ASTree Tree {
            get {
                _tree.Parse(expressionStr);
                return _tree;
            }
        }
        ASTree _tree = new();
        /// <summary>
        /// Created on first read, so the parameterless Evaluate works without a table having been
        /// set.
        /// </summary>
        public DataTable VarDataTable { get => varDataTable ??= new DataTable(); set => this.varDataTable = value; }
        private void AssertIsValid()
        {
            if (!IsValid()) throw new Exception("Expression is not valid: " + expressionStr);
        }

        public Data Evaluate(Func<string, Data> variableGetter)
        {
            AssertIsValid();
            return Tree.Evaluate(variableGetter);
        }

        public Data Evaluate(DataTable dataTable)
        {
            AssertIsValid();
            return Tree.Evaluate(dataTable);
        }

        public Data Evaluate()
        {
            AssertIsValid();
            return Tree.Evaluate(VarDataTable);
        }

        public Type GetCalcResultType()
        {
            AssertIsValid();
            return Tree.GetReturnType();
        }

        /// <summary>
        /// Adds into the caller's collection and returns it; an invalid expression adds nothing
        /// instead of throwing.
        /// </summary>
        public T GetUsedVariables<T>(T result) where T : ICollection<string>
        {
            if (IsValid())
            {
                foreach (var str in Tree.varSet)
                {
                    result.Add(str);
                }
            }
            return result;
        }
    }
}
