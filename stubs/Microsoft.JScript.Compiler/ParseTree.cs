// Stand-in for Managed JScript's parse tree (Microsoft.JScript.Compiler.ParseTree): only the types
// and members that PluginForJS calls, built by the stand-in Parser from Esprima's tree.
using System.Collections.Generic;

namespace Microsoft.JScript.Compiler.ParseTree
{
    /// <summary>
    /// Lines count from 1, columns from 0; the end column is just past the last character.
    /// </summary>
    public class SourceLocation
    {
        public SourceLocation(int startLine, int startColumn, int endLine, int endColumn)
        {
            this.StartLine = startLine;
            this.StartColumn = startColumn;
            this.EndLine = endLine;
            this.EndColumn = endColumn;
        }

        public int StartLine { get; private set; }
        public int StartColumn { get; private set; }
        public int EndLine { get; private set; }
        public int EndColumn { get; private set; }
    }

    public class Identifier
    {
        public Identifier(string spelling)
        {
            this.Spelling = spelling;
        }

        public string Spelling { get; private set; }
    }

    public class Parameter
    {
        public Parameter(Identifier name)
        {
            this.Name = name;
        }

        public Identifier Name { get; private set; }
    }

    public abstract class Statement
    {
        public enum Operation
        {
            Function, VariableDeclaration
        }

        protected Statement(Operation opcode)
        {
            this.Opcode = opcode;
        }

        public Operation Opcode { get; private set; }
    }

    public class BlockStatement
    {
        public BlockStatement(SourceLocation location, DList<Statement, BlockStatement> children)
        {
            this.Location = location;
            this.Children = children;
        }

        public SourceLocation Location { get; private set; }
        public DList<Statement, BlockStatement> Children { get; private set; }
    }

    /// <summary>
    /// Name is null for an unnamed function; Location spans "function" to the closing brace.
    /// </summary>
    public class FunctionDefinition
    {
        public FunctionDefinition(Identifier name, IList<Parameter> parameters, SourceLocation location, BlockStatement body)
        {
            this.Name = name;
            this.Parameters = parameters;
            this.Location = location;
            this.Body = body;
        }

        public Identifier Name { get; private set; }
        public IList<Parameter> Parameters { get; private set; }
        public SourceLocation Location { get; private set; }
        public BlockStatement Body { get; private set; }
    }

    public class FunctionStatement : Statement
    {
        public FunctionStatement(FunctionDefinition function) : base(Operation.Function)
        {
            this.Function = function;
        }

        public FunctionDefinition Function { get; private set; }
    }

    public class VariableDeclarationStatement : Statement
    {
        public VariableDeclarationStatement(IList<VariableDeclarationListElement> declarations) : base(Operation.VariableDeclaration)
        {
            this.Declarations = declarations;
        }

        public IList<VariableDeclarationListElement> Declarations { get; private set; }
    }

    public class VariableDeclarationListElement
    {
        public VariableDeclarationListElement(VariableDeclaration declaration)
        {
            this.Declaration = declaration;
        }

        public VariableDeclaration Declaration { get; private set; }
    }

    public class VariableDeclaration
    {
        public VariableDeclaration(Identifier name)
        {
            this.Name = name;
        }

        public Identifier Name { get; private set; }
    }

    public class InitializerVariableDeclaration : VariableDeclaration
    {
        public InitializerVariableDeclaration(Identifier name, Expression initializer) : base(name)
        {
            this.Initializer = initializer;
        }

        public Expression Initializer { get; private set; }
    }

    public class Expression
    {
    }

    public class FunctionExpression : Expression
    {
        public FunctionExpression(FunctionDefinition function)
        {
            this.Function = function;
        }

        public FunctionDefinition Function { get; private set; }
    }
}
