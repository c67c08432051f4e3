/*
 * Walks a parsed statement list and turns function declarations, and variables initialized with
 * function expressions, into FunctionNode objects in one flat list per level. Recursion is
 * indirect: each FunctionNode constructor calls CreateNodes on its own body, so the tree mirrors
 * how functions nest in the source. Statements of any other kind contribute no nodes.
 */
using System.Collections.Generic;
using Microsoft.JScript.Compiler;
using Microsoft.JScript.Compiler.ParseTree;
using System.Collections;

namespace Oblanex.PluginForJS.Addin
{
  public enum LocationType
  {
    Start, End
  }

  public static class Helper
  {
    //遍历一个部分解释后的源代码文本时节点的类型
    public static IList<AbstractNode> CreateNodes(DList<Statement, BlockStatement> statements)
    {
      DList<Statement, BlockStatement>.Iterator it = new DList<Statement, BlockStatement>.Iterator(statements);
      IList<AbstractNode> nodes = new List<AbstractNode>();

      // The walk ends at the first null element, and Advance moves the iterator forward.
      while (it.Element != null)
      {
        Statement statement = it.Element;
        if (statement != null)
        {
          IList<AbstractNode> statement_nodes = CreateNodes(statement);
          // Results that are null or empty are skipped, so only function-bearing statements add
          // entries.
          if (statement_nodes != null && statement_nodes.Count > 0)
          {
            foreach (AbstractNode node in statement_nodes)
            {
              nodes.Add(node);
            }
          }
        }
        it.Advance();
      }

      return nodes;
    }

    //递归创建节点
    //也就是个parse tree左过来
    private static IList<AbstractNode> CreateNodes(Statement statement)
    {
      // A null statement yields null, which the public overload ignores.
      if (statement == null) return null;

      IList<AbstractNode> nodeList = new List<AbstractNode>();

      switch (statement.Opcode)
      {
        //对Function_Statement类型进行处理
        case Statement.Operation.Function:
          FunctionStatement function = statement as FunctionStatement;
          IFunctionStrategy strategy = new FunctionStatementStrategy(function);
          // Passing a null name makes FunctionNode use the function's own name.
          FunctionNode node = new FunctionNode(strategy, null);
          nodeList.Add(node);
          break;
        case Statement.Operation.VariableDeclaration:
          VariableDeclarationStatement declaration = statement as VariableDeclarationStatement;

          foreach (VariableDeclarationListElement item in declaration.Declarations)
          {
            // Declarations without an initializer cast to null, and the check also requires a
            // FunctionExpression, so "var f = function(x){}" yields the node "f(x)".
            InitializerVariableDeclaration valOrFun = item.Declaration as InitializerVariableDeclaration;
            if (valOrFun is InitializerVariableDeclaration && valOrFun.Initializer is FunctionExpression)
            {
              IFunctionStrategy strategyInner = new FunctionExpressionStrategy(valOrFun.Initializer);
              // The variable's name is passed so an anonymous expression shows under that name.
              nodeList.Add(new FunctionNode(strategyInner, valOrFun.Name.Spelling));
            }
          }
          break;
        //在这里处理其它类型的Function_Statement只为扩展使用
        default:
          break;
      }

      return nodeList;
    }
  }
}
