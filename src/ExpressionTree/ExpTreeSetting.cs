/*
 * Tree setting type binding the expression-tree setting object to its node settings.
 */
using System.Runtime.CompilerServices;
using Utility;
using Utility.TreeModel;

namespace Utility.ExpressionTree {
    public class ExpTreeSetting : BaseTreeSetting<ExpTreeSettingObject, ExpTreeNodeSetting> {
    }
}
