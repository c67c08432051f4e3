/*
 * Exposes the function definition of a parse-tree statement. GetFunction needs the statement
 * passed in to be a FunctionStatement, since the constructor casts with 'as'.
 */
using Microsoft.JScript.Compiler.ParseTree;

namespace Oblanex.PluginForJS.Addin
{
    public class FunctionStatementStrategy : IFunctionStrategy
    {
        private FunctionStatement Statement;

        public FunctionStatementStrategy(Statement statement)
        {
            this.Statement = statement as FunctionStatement;
        }

        public FunctionDefinition GetFunction()
        {
            return this.Statement.Function;
        }
    }
}
