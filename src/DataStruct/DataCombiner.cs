/*
 * Delegate type that merges two Data values into one Data result.
 */
namespace Utility.DataStruct
{
    public delegate Data DataCombiner(Data a, Data b);

}
