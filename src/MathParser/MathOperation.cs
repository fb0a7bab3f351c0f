/*
 * Delegate computing one Data result from a list of Data parameters.
 */
using System.Collections.Generic;
using Utility.DataStruct;

namespace Utility.MathParser
{
    public delegate Data MathOperation(List<Data> parameters);
}
