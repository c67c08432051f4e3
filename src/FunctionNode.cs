/*
 * Builds a tree-view node for one JScript function whose definition comes from a strategy object.
 * It records the function's line and column span, a display name and a comma-joined parameter
 * list. Its children come from Helper.CreateNodes run over the function body, so nested functions
 * become nested nodes. The location getters adjust the stored values: the end line is reported one
 * higher, and non-positive columns are raised to 1.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.JScript.Compiler.ParseTree;

namespace Oblanex.PluginForJS.Addin
{
  ///////////////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Function节点
  /// </summary>
  ///////////////////////////////////////////////////////////////////////////////////////
  public class FunctionNode : AbstractNode
  {
    private string Name;
    private string ParamterString;

    //开始和结束的代码行号
    private int startLine;
    private int endLine;

    //开始和结束的代码列号
    private int startColumn;
    private int endColumn;

    //Function包含的节点列表
    private IList<AbstractNode> _childNodes;

    //建立该节点的策略类
    private IFunctionStrategy strategy;

    //构造函数
    public FunctionNode(IFunctionStrategy strategy, string name)
    {
      _childNodes = new List<AbstractNode>();
      this.strategy = strategy;

      // The definition is fetched once here, and every field below is derived from it.
      FunctionDefinition function = strategy.GetFunction();

      this.startLine = function.Location.StartLine;
      this.endLine = function.Location.EndLine;
      // The start column comes from the body's location, not the function's, and is shifted by
      // one, so a body at column 20 gives 21.
      this.startColumn = function.Body.Location.StartColumn + 1;
      this.endColumn = function.Location.EndColumn;

      // The name is chosen in order: the caller's explicit name (the variable name for a function
      // expression), then the function's own name, else "Anonymous".
      if (!string.IsNullOrEmpty(name))
      {
        this.Name = name;
      }
      else if (function.Name != null)
      {
        this.Name = function.Name.Spelling;
      }
      else
      {
        this.Name = "Anonymous";
      }

      //设置Function的Paramter
      StringBuilder paramterString = new StringBuilder();
      IList<Parameter> paramters = function.Parameters;
      if (paramters != null && paramters.Count > 0)
      {
        foreach (Parameter p in paramters)
        {
          paramterString.AppendFormat("{0},", p.Name.Spelling);
        }

        // This drops the trailing comma, so parameters a and b turn "a,b," into "a,b"; with no
        // parameters the string stays empty.
        paramterString = paramterString.Remove(paramterString.Length - 1, 1);
      }
      this.ParamterString = paramterString.ToString();


      // This replaces the empty list created above, and recursion into nested functions happens
      // through this call.
      this._childNodes = Helper.CreateNodes(function.Body.Children);
    }

    //为每一类节点设置图标
    override public string ImageKey
    {
      get { return "function"; }
    }

    //得到Function包含的节点列表
    override public IList<AbstractNode> ChildNodes
    {
      get { return _childNodes; }
    }

    //设置该节点出现在TreeView的文本
    override public string ToString()
    {
      // The tree-view text looks like "foo(a,b)" or "Anonymous()".
      return string.Format("{0}({1})", this.Name, this.ParamterString);
    }

    //获得开始和结束的代码行号
    override public int StartLine
    {
      get { return this.startLine; }
    }

    override public int EndLine
    {
      // The end line is reported one past the stored value, so a stored 10 returns 11.
      get { return this.endLine+1; }
    }

    //开始和结束的代码列号
    override public int StartColumn
    {
      get 
      {
        // Zero or negative columns are clamped to 1, so a stored 0 returns 1.
        if (this.startColumn <= 0)
        {
          return 1;
        }
        return this.startColumn; 
      }
    }
    override public int EndColumn
    {
      get { 
        if (this.endColumn <= 0)
        {
          return 1;
        }
        return this.endColumn; }
    }

  }
}
