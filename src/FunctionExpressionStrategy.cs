/*
 * Exposes the function definition of a parse-tree expression. GetFunction needs the expression
 * passed in to be a FunctionExpression, since the constructor casts with 'as'.
 */
using Microsoft.JScript.Compiler.ParseTree;

namespace Oblanex.PluginForJS.Addin
{
    public class FunctionExpressionStrategy : IFunctionStrategy
    {
        private FunctionExpression Expression;

        public FunctionExpressionStrategy(Expression expression)
        {
            this.Expression = expression as FunctionExpression;
        }

        public FunctionDefinition GetFunction()
        {
            return this.Expression.Function;
        }
    }
}
