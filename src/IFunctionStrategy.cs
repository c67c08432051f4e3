/*
 * Gives FunctionNode one way to get a function definition from either a statement or an
 * expression.
 */
using Microsoft.JScript.Compiler.ParseTree;

namespace Oblanex.PluginForJS.Addin
{
  public interface IFunctionStrategy
  {
    FunctionDefinition GetFunction();
  }
}
