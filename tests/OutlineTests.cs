/*
 * Tests that FunctionList turns JavaScript source into named, nested function nodes with start
 * lines counted from 1, and that FoldManager marks only outermost brace pairs that both open and
 * close.
 */
using System.Collections.Generic;
using Xunit;

namespace Oblanex.PluginForJS.Addin.Tests
{
    public class OutlineTests
    {
        [Fact]
        public void FunctionListNamesNestsAndPlacesFunctions()
        {
            string code = "function a(x, y) {\n  function b() {\n  }\n}\nvar c = function () {\n}, d = 1;\n";
            IList<AbstractNode> nodes = new FunctionList(code).LoadFunctionList();

            // Parameters are joined by commas without spaces, and the anonymous function assigned
            // to c takes that variable's name.
            Assert.Equal(new[] { "a(x,y)", "c()" }, new[] { nodes[0].ToString(), nodes[1].ToString() });
            Assert.Equal(new[] { 1, 5 }, new[] { nodes[0].StartLine, nodes[1].StartLine });
            Assert.Equal("b()", Assert.Single(nodes[0].ChildNodes).ToString());
            Assert.Equal(2, nodes[0].ChildNodes[0].StartLine);
        }

        [Fact]
        public void FunctionListOfEmptyCodeIsNull()
        {
            Assert.Null(new FunctionList(string.Empty).LoadFunctionList());
        }

        [Fact]
        public void FoldManagerMarksOnlyOutermostClosedPairs()
        {
            IList<FoldMarker> markers = new FoldManager("}\na {\n  b {}\n}\n{").GetFoldMarkers();

            FoldMarker marker = Assert.Single(markers);
            // The stray leading } and the unclosed final { give no marker, and the inner b {} gets
            // none of its own; columns count from 1, so the { in "a {" is column 3.
            Assert.Equal(new[] { 2, 3, 4, 1 }, new[] { marker.StartLine, marker.StartColumn, marker.EndLine, marker.EndColumn });
        }
    }
}
