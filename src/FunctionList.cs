/*
 * Parses JavaScript source with the Microsoft.JScript compiler parser and passes the resulting
 * statement list to Helper.CreateNodes to build outline nodes.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.JScript.Compiler;
using Microsoft.JScript.Compiler.ParseTree;

namespace Oblanex.PluginForJS.Addin
{
    public class FunctionList
    {
        private string _code;

        public FunctionList(string code)
        {
            this._code = code;
        }

        public IList<AbstractNode> LoadFunctionList()
        {
            using (StringReader sr = new StringReader(this._code))
            {
                // The whole string is copied into a char array of the same length, because the
                // Parser takes characters rather than a string.
                char[] chrArray = new char[this._code.Length];
                sr.Read(chrArray, 0, chrArray.Length);

                // Empty code gives a zero-length array, so null is returned without parsing.
                if (chrArray != null && chrArray.Length > 0)
                {
                    Parser parser = new Parser(chrArray, true);
                    List<Comment> errors = new List<Comment>();
                    BindingInfo bindingInfo = new BindingInfo();
                    DList<Statement, BlockStatement> ds = parser.ParseProgram(ref errors, ref bindingInfo);
                    return Helper.CreateNodes(ds);
                }
                else 
                    return null;
            }
        }
    }
}
