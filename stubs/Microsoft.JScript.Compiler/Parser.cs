// Stand-in for Managed JScript's parser (Microsoft.JScript.Compiler), which no registry serves.
// It hands the parsing to the Esprima package and builds from Esprima's tree only the types and
// members that PluginForJS calls.
using System.Collections.Generic;
using Esprima;
using Microsoft.JScript.Compiler.ParseTree;
using Js = Esprima.Ast;

namespace Microsoft.JScript.Compiler
{
    public class Comment
    {
    }

    public class BindingInfo
    {
    }

    /// <summary>
    /// A list of statements read through an Iterator; Element is null after the last one.
    /// </summary>
    public class DList<T, TOwner> where T : class
    {
        private readonly List<T> items = new List<T>();

        internal void Add(T item)
        {
            this.items.Add(item);
        }

        public class Iterator
        {
            private readonly DList<T, TOwner> list;
            private int index;

            public Iterator(DList<T, TOwner> list)
            {
                this.list = list;
            }

            public T Element
            {
                get { return this.index < this.list.items.Count ? this.list.items[this.index] : null; }
            }

            public void Advance()
            {
                this.index++;
            }
        }
    }

    /// <summary>
    /// Parses a script tolerantly; an error Esprima cannot recover from throws its ParserException.
    /// Only function statements and variable declarations are kept in the statement lists.
    /// </summary>
    public class Parser
    {
        private readonly string source;

        // The flag is not used by this stand-in.
        public Parser(char[] source, bool flag)
        {
            this.source = new string(source);
        }

        public DList<Statement, BlockStatement> ParseProgram(ref List<Comment> comments, ref BindingInfo bindingInfo)
        {
            Js.Script script = new JavaScriptParser(new ParserOptions { Tolerant = true }).ParseScript(this.source);
            return this.Statements(script.Body);
        }

        private DList<Statement, BlockStatement> Statements(IEnumerable<Js.Statement> body)
        {
            DList<Statement, BlockStatement> list = new DList<Statement, BlockStatement>();
            foreach (Js.Statement statement in body)
            {
                Js.FunctionDeclaration function = statement as Js.FunctionDeclaration;
                Js.VariableDeclaration variables = statement as Js.VariableDeclaration;
                if (function != null)
                {
                    list.Add(new FunctionStatement(this.Function(function, function.Id, function.Params, function.Body)));
                }
                else if (variables != null)
                {
                    List<VariableDeclarationListElement> declarations = new List<VariableDeclarationListElement>();
                    foreach (Js.VariableDeclarator declarator in variables.Declarations)
                    {
                        Identifier name = this.Name(declarator.Id);
                        declarations.Add(new VariableDeclarationListElement(declarator.Init == null
                            ? new VariableDeclaration(name)
                            : new InitializerVariableDeclaration(name, this.Expression(declarator.Init))));
                    }
                    list.Add(new VariableDeclarationStatement(declarations));
                }
            }
            return list;
        }

        private Expression Expression(Js.Expression expression)
        {
            Js.FunctionExpression function = expression as Js.FunctionExpression;
            if (function == null)
                return new Expression();
            return new FunctionExpression(this.Function(function, function.Id, function.Params, function.Body));
        }

        private FunctionDefinition Function(Js.Node function, Js.Identifier id, IEnumerable<Js.Node> parameters, Js.BlockStatement body)
        {
            List<Parameter> list = new List<Parameter>();
            foreach (Js.Node parameter in parameters)
            {
                list.Add(new Parameter(this.Name(parameter)));
            }
            BlockStatement block = new BlockStatement(Location(body), this.Statements(body.Body));
            return new FunctionDefinition(id == null ? null : this.Name(id), list, Location(function), block);
        }

        // A name is spelled as it stands in the source, so a pattern keeps its whole text.
        private Identifier Name(Js.Node node)
        {
            return new Identifier(this.source.Substring(node.Range.Start, node.Range.Length));
        }

        private static SourceLocation Location(Js.Node node)
        {
            return new SourceLocation(node.Location.Start.Line, node.Location.Start.Column,
                node.Location.End.Line, node.Location.End.Column);
        }
    }
}
