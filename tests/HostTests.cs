using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Esprima;
using System.Windows.Forms;
using VisualStudio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Oblanex.PluginForJS.Addin.Tests
{
    /// <summary>
    /// The add-in as the Visual Studio stand-in loads it, on files written to a new folder.
    /// </summary>
    public class HostTests
    {
        private const string Page = "<html>\n<head>\n<script type=\"text/javascript\">\nfunction first(a, b) {\n"
            + "  function inner() {\n  }\n}\n</script>\n</head>\n<body>\n<script>\nvar later = function (x) {\n"
            + "  return x;\n};\n</script>\n</body>\n</html>\n";

        /// <summary>
        /// files alternates relative path and content, for example "lib/b.js", "" creates lib and
        /// an empty b.js. A null name opens no document, so the outline stays empty.
        /// </summary>
        internal static Dte Open(string name, params string[] files)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            for (int i = 0; i < files.Length; i += 2)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, files[i])));
                File.WriteAllText(Path.Combine(folder, files[i]), files[i + 1]);
            }
            Dte dte = new Dte(folder);
            dte.LoadAddIn();
            if (name != null)
                dte.OpenFile(null, Path.Combine(folder, name));
            return dte;
        }

        /// <summary>
        /// Searches every descendant control and takes the first match; an unknown name throws when
        /// the empty result is indexed.
        /// </summary>
        internal static T Find<T>(Dte dte, string name) where T : Control
        {
            return (T)dte.ToolWindow.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Renders each node as text:StartLine[children], with StartLine read from the node's Tag,
        /// for example "first(a,b):4[inner():5[]]".
        /// </summary>
        private static string Lines(TreeNodeCollection nodes)
        {
            return string.Join(" ", nodes.Cast<TreeNode>().Select(n => n.Text + ":" + ((AbstractNode)n.Tag).StartLine + "[" + Lines(n.Nodes) + "]"));
        }

        [Fact]
        public void OutlinePlacesEachScriptBlocksFunctionsOnTheirPageLines()
        {
            TreeView tree = Find<TreeView>(Open("page.html", "page.html", Page), "treeViewMembers");

            Assert.Equal("page.html", Assert.Single(tree.Nodes.Cast<TreeNode>()).Text);
            // The nested function appears as a child node, and functions from both script blocks
            // sit under the one page node.
            Assert.Equal("first(a,b):4[inner():5[]] later(x):12[]", Lines(tree.Nodes[0].Nodes));
        }

        [Fact]
        public void SelectingAFunctionMovesTheCaretToItsLine()
        {
            Dte dte = Open("page.html", "page.html", Page);
            TreeView tree = Find<TreeView>(dte, "treeViewMembers");

            tree.SelectedNode = tree.Nodes[0].Nodes[1];

            Assert.Equal(12, dte.ActiveDocument.Selection.TopLine);
        }

        [Fact]
        public void RefreshCollapsesOutermostBlocksAndRebuildsTheTree()
        {
            Dte dte = Open("page.html", "page.html", Page);
            TreeView tree = Find<TreeView>(dte, "treeViewMembers");
            // Emptying the tree first shows that the refresh rebuilds it instead of leaving the
            // old nodes.
            tree.Nodes.Clear();

            Find<Button>(dte, "btnRefresh").PerformClick();

            Assert.Equal(new[] { "4,22-7,2", "12,26-14,2" }, dte.ActiveDocument.Selection.Outlined);
            Assert.Equal(2, tree.Nodes[0].Nodes.Count);

            dte.ActiveDocument.Selection.Outlined.Clear();
            // Calling OutlineService directly must give the same two spans as the button.
            new OutlineService((EnvDTE.DTE)ComProxy.Wrap(dte), null).Outline();
            Assert.Equal(new[] { "4,22-7,2", "12,26-14,2" }, dte.ActiveDocument.Selection.Outlined);
        }

        [Fact]
        public async Task OutlineSkipsScriptTagsClosedOnTheirLineAndStopsAtAnUnclosedOne()
        {
            // Runs on a task with a 10-second limit so that an outline pass that never ends fails
            // the test instead of blocking the run.
            Task<Dte> opening = Task.Run(() => Open("tags.html", "tags.html", "<html>\n<script src=\"a.js\"></script>\n<script>\n"
                + "function later(x) {\n}\n</script>\n<script>\nfunction open() {\n"));

            Assert.Same(opening, await Task.WhenAny(opening, Task.Delay(10000)));
            // The src tag that closes on its own line adds nothing, and the unclosed last block
            // leaves open() out.
            Assert.Equal("later(x):4[]", Lines(Find<TreeView>(await opening, "treeViewMembers").Nodes[0].Nodes));
        }

        [Fact]
        public void PageWithoutScriptShowsOnlyItsName()
        {
            // Braces outside any script block yield no function nodes.
            TreeView tree = Find<TreeView>(Open("plain.htm", "plain.htm", "<html><body>{ }</body></html>"), "treeViewMembers");

            Assert.Equal("plain.htm", Assert.Single(tree.Nodes.Cast<TreeNode>()).Text);
            Assert.Empty(tree.Nodes[0].Nodes);
        }

        [Fact]
        public void ClosingTheDocumentEmptiesTheOutline()
        {
            Dte dte = Open("page.html", "page.html", Page);

            // Close raises DocumentClosing, which makes the add-in clear the tree.
            dte.ActiveDocument.Close(null);

            Assert.Empty(Find<TreeView>(dte, "treeViewMembers").Nodes);
        }

        /// <summary>
        /// Like Lines but without line numbers, and leaf nodes get no brackets.
        /// </summary>
        private static string Texts(TreeNodeCollection nodes)
        {
            return string.Join(" ", nodes.Cast<TreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 ? "[" + Texts(n.Nodes) + "]" : "")));
        }

        internal static TreeView FilesTab(Dte dte)
        {
            // Index 1 is the files tab that holds treeViewFiles.
            Find<TabControl>(dte, "mainTabControl").SelectedIndex = 1;
            return Find<TreeView>(dte, "treeViewFiles");
        }

        private static void DoubleClick(TreeView tree, TreeNode node)
        {
            // Raises the double-click through the protected OnNodeMouseDoubleClick, which is only
            // reachable by reflection.
            typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
        }

        [Fact]
        public void FilesTabListsScriptsWithTheirCompressedCopiesAndSwitchesButtons()
        {
            // page.html is not listed, and b.js sits directly under the root with no node for lib,
            // so scripts are shown flat beneath the folder.
            Dte dte = Open(null, "a.js", "", "a.compression.js", "", "lib/b.js", "", "lib/b.compression.js", "", "page.html", "");
            Button refresh = Find<Button>(dte, "btnRefresh"), compression = Find<Button>(dte, "btnCompression");

            TreeView tree = FilesTab(dte);

            Assert.Equal(dte.FullName + "[a.js[a.compression.js] b.js[b.compression.js]]", Texts(tree.Nodes));
            // Each button is enabled only on its own tab: Compression on the files tab, Refresh on
            // the outline tab.
            Assert.Equal(new[] { false, true }, new[] { refresh.Enabled, compression.Enabled });
            Find<TabControl>(dte, "mainTabControl").SelectedIndex = 0;
            Assert.Equal(new[] { true, false }, new[] { refresh.Enabled, compression.Enabled });
        }

        [Fact]
        public void DoubleClickingAFileOpensItAndTheRootDoesNothing()
        {
            Dte dte = Open(null, "a.js", "var a = 1;");
            TreeView tree = FilesTab(dte);

            DoubleClick(tree, tree.Nodes[0]);
            Assert.Null(dte.ActiveDocument);
            DoubleClick(tree, tree.Nodes[0].Nodes[0]);
            Assert.Equal("a.js", dte.ActiveDocument.Name);
        }

        private static string[] Tokens(string code)
        {
            // Comparing token types and values ignores whitespace and comments, so the two scripts
            // match only if compression kept the program's tokens.
            return new JavaScriptParser(new ParserOptions { Tokens = true }).ParseScript(code).Tokens.Select(t => t.Type + " " + t.Value).ToArray();
        }

        [Fact]
        public void CompressionWritesASmallerScriptWithTheSameTokensUnderItsSource()
        {
            // The script covers spots where careless squeezing changes tokens: a regex holding an
            // escaped slash, a string containing "//", "a + +b", and a line with no semicolon
            // before "++n".
            string script = "/* adds */\nfunction add(a, b) {\n    // sum\n    var r = /a\\/b/g, s = 'x // y';\n    return a + +b\n}\n\nvar n = add(1, 2)\n++n\n";
            Dte dte = Open(null, "a.js", script);
            TreeView tree = FilesTab(dte);

            // The root node is the folder, not a script, so compressing it must write nothing.
            tree.SelectedNode = tree.Nodes[0];
            Find<Button>(dte, "btnCompression").PerformClick();
            Assert.False(File.Exists(Path.Combine(dte.FullName, "csh.cmd")));

            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            Find<Button>(dte, "btnCompression").PerformClick();

            // Compressing a script also writes csh.cmd and ESC.wsf into the folder.
            Assert.True(File.Exists(Path.Combine(dte.FullName, "csh.cmd")) && File.Exists(Path.Combine(dte.FullName, "ESC.wsf")));
            string compressed = File.ReadAllText(Path.Combine(dte.FullName, "a.compression.js"));
            Assert.True(compressed.Length < script.Length);
            Assert.Equal(Tokens(script), Tokens(compressed));
            // The new copy shows up at once as a child of its source.
            Assert.Equal("a.compression.js", Assert.Single(tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>()).Text);
        }

        [Theory]
        [InlineData("en-US", "Refresh", "Compression", "Outline")]
        [InlineData("zh-CN", "刷新", "压缩", "大纲")]
        public void TextsFollowTheIdeLanguage(string culture, string refresh, string compression, string outline)
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            try
            {
                Dte dte = Open("page.html", "page.html", Page);

                // The caption stays the same in every language, while the button and tab texts
                // follow the culture.
                Assert.Equal("PluginForJS", dte.ToolWindow.Text);
                Assert.Equal(new[] { refresh, compression, outline },
                    new[] { Find<Button>(dte, "btnRefresh").Text, Find<Button>(dte, "btnCompression").Text, Find<TabPage>(dte, "tabPageOutline").Text });
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
