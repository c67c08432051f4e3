using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.JScript.Compiler;
using Microsoft.JScript.Compiler.ParseTree;
using EnvDTE;
using System.Text;

namespace Oblanex.PluginForJS.Addin
{
    public partial class NavigationTreeView
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TreeView treeViewMembers;

        private System.Windows.Forms.Panel topBar;

        private System.Windows.Forms.Button btnRefresh;

        private System.Windows.Forms.Button btnCompression;

        private System.Windows.Forms.TabControl mainTabControl;

        private System.Windows.Forms.TabPage tabPageOutline;

        private System.Windows.Forms.TabPage tabPageFile;

        private System.Windows.Forms.TreeView treeViewFiles;

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.treeViewMembers = new System.Windows.Forms.TreeView();
            this.topBar = new System.Windows.Forms.Panel();
            this.btnCompression = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.mainTabControl = new System.Windows.Forms.TabControl();
            this.tabPageOutline = new System.Windows.Forms.TabPage();
            this.tabPageFile = new System.Windows.Forms.TabPage();
            this.treeViewFiles = new System.Windows.Forms.TreeView();
            this.topBar.SuspendLayout();
            this.mainTabControl.SuspendLayout();
            this.tabPageOutline.SuspendLayout();
            this.tabPageFile.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewMembers
            // 
            this.treeViewMembers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewMembers.Location = new System.Drawing.Point(3, 3);
            this.treeViewMembers.Name = "treeViewMembers";
            this.treeViewMembers.Size = new System.Drawing.Size(232, 512);
            this.treeViewMembers.TabIndex = 0;
            this.treeViewMembers.AfterSelect += new TreeViewEventHandler(treeViewMembers_AfterSelect);
            // 
            // topBar
            // 
            this.topBar.Controls.Add(this.btnCompression);
            this.topBar.Controls.Add(this.btnRefresh);
            this.topBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.topBar.Location = new System.Drawing.Point(0, 0);
            this.topBar.Name = "topBar";
            this.topBar.Size = new System.Drawing.Size(246, 29);
            this.topBar.TabIndex = 1;
            // 
            // btnCompression
            // 
            this.btnCompression.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnCompression.Location = new System.Drawing.Point(84, 3);
            this.btnCompression.Name = "btnCompression";
            this.btnCompression.Size = new System.Drawing.Size(86, 23);
            this.btnCompression.TabIndex = 1;
            this.btnCompression.Text = "Compression";
            this.btnCompression.UseVisualStyleBackColor = true;
            this.btnCompression.Click += new EventHandler(btnCompression_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnRefresh.Location = new System.Drawing.Point(3, 3);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 0;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // mainTabControl
            // 
            this.mainTabControl.Controls.Add(this.tabPageOutline);
            this.mainTabControl.Controls.Add(this.tabPageFile);
            this.mainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainTabControl.Location = new System.Drawing.Point(0, 29);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.SelectedIndex = 0;
            this.mainTabControl.Size = new System.Drawing.Size(246, 544);
            this.mainTabControl.TabIndex = 2;
            this.mainTabControl.SelectedIndexChanged += new System.EventHandler(this.mainTabControl_SelectedIndexChanged);
            // 
            // tabPageOutline
            // 
            this.tabPageOutline.Controls.Add(this.treeViewMembers);
            this.tabPageOutline.Location = new System.Drawing.Point(4, 22);
            this.tabPageOutline.Name = "tabPageOutline";
            this.tabPageOutline.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageOutline.Size = new System.Drawing.Size(238, 518);
            this.tabPageOutline.TabIndex = 0;
            this.tabPageOutline.Text = "Outline";
            this.tabPageOutline.UseVisualStyleBackColor = true;
            // 
            // tabPageFile
            // 
            this.tabPageFile.Controls.Add(this.treeViewFiles);
            this.tabPageFile.Location = new System.Drawing.Point(4, 22);
            this.tabPageFile.Name = "tabPageFile";
            this.tabPageFile.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageFile.Size = new System.Drawing.Size(238, 518);
            this.tabPageFile.TabIndex = 1;
            this.tabPageFile.Text = "Files";
            this.tabPageFile.UseVisualStyleBackColor = true;
            // 
            // treeViewFiles
            // 
            this.treeViewFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewFiles.Location = new System.Drawing.Point(3, 3);
            this.treeViewFiles.Name = "treeViewFiles";
            this.treeViewFiles.Size = new System.Drawing.Size(232, 512);
            this.treeViewFiles.TabIndex = 0;
            this.treeViewFiles.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewFiles_NodeMouseDoubleClick);
            // 
            // NavigationTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainTabControl);
            this.Controls.Add(this.topBar);
            this.Name = "NavigationTreeView";
            this.Size = new System.Drawing.Size(246, 573);
            this.topBar.ResumeLayout(false);
            this.mainTabControl.ResumeLayout(false);
            this.tabPageOutline.ResumeLayout(false);
            this.tabPageFile.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }

    public partial class NavigationTreeView : System.Windows.Forms.UserControl{
        #region Propeties
        private EnvDTE.DTE m_dte;
        private IList<string> hidenFiles;
        private MyResourceManager resourceManager;

        public EnvDTE.DTE DTE {
            set { m_dte = value; }
        }

        public NavigationTreeView()
        {
            InitializeComponent();
            this.resourceManager = MyResourceManager.Current();
            this.LoadIcon();
        }
        #endregion

        #region Function List Management
        private void mainTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.mainTabControl.SelectedIndex == 0) {
                this.btnRefresh.Enabled = true;
                this.btnCompression.Enabled = false;
            } else if (this.mainTabControl.SelectedIndex == 1) {
                this.btnRefresh.Enabled = false;
                this.btnCompression.Enabled = true;
                this.InitialFileChangedList();
            }
        }

        private void treeViewFiles_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.Node != null && e.Node.Tag != null && e.Node.Tag.ToString() != "root") {
                try {
                    Window fileWin = this.m_dte.OpenFile(Constants.vsViewKindTextView, e.Node.Tag.ToString());
                    if (!fileWin.Visible) {
                        fileWin.Visible = true;
                    }
                } catch { }
            }
        }

        private void InitialFileChangedList()
        {
            if (this.m_dte.Solution != null && this.m_dte.Solution.Projects != null && this.m_dte.Solution.Projects.Count > 0) {
                this.treeViewFiles.Nodes.Clear();
                TreeNode rootNode = new TreeNode();
                rootNode.Text = this.m_dte.Solution.FullName;
                rootNode.Tag = "root";
                this.treeViewFiles.Nodes.Add(rootNode);

                this.hidenFiles = new List<string>();
                foreach (Project prj in this.m_dte.Solution.Projects) {
                    if (prj.ProjectItems != null) {
                        this.InitialFileChangedList(prj.ProjectItems);
                    }
                }
                //Show hidden files
                if (hidenFiles != null && hidenFiles.Count > 0) {
                    foreach (string fileName in hidenFiles) {
                        foreach (TreeNode node in this.treeViewFiles.Nodes[0].Nodes) {
                            string name = fileName.Substring(0, fileName.LastIndexOf('.'));
                            name = string.Concat(name.Substring(0, name.LastIndexOf('.')), ".js");
                            if (name == node.Tag.ToString()) {
                                TreeNode itemNode = new TreeNode(Path.GetFileName(fileName));
                                itemNode.Tag = fileName;
                                node.Nodes.Add(itemNode);
                            }
                        }
                    }
                }
                rootNode.Expand();
            }
        }

        private void InitialFileChangedList(ProjectItems projectItems)
        {
            foreach (ProjectItem item in projectItems) {
                if (item.ProjectItems == null) {
                    string fullName = item.get_FileNames(1);
                    if (fullName.EndsWith("js")) {
                        if (fullName.EndsWith("compression.js")) {
                            hidenFiles.Add(fullName);
                        } else {
                            TreeNode itemNode = new TreeNode(item.Name);
                            itemNode.Tag = fullName;
                            this.treeViewFiles.Nodes[0].Nodes.Add(itemNode);
                        }
                    }
                } else {
                    if (item.ProjectItems.Count > 0) {
                        this.InitialFileChangedList(item.ProjectItems);
                    } else {
                        string fullName = item.get_FileNames(1);
                        if (fullName.EndsWith("js")) {
                            if (fullName.EndsWith("compression.js")) {
                                hidenFiles.Add(fullName);
                            } else {
                                TreeNode itemNode = new TreeNode(item.Name);
                                itemNode.Tag = fullName;
                                this.treeViewFiles.Nodes[0].Nodes.Add(itemNode);
                            }
                        }
                    }
                }
            }//End of Foreach
        }
        #endregion

        #region Outline Management

        public void Init(DTE dte, Document doc)
        {
            this.m_dte = dte;
            this._doc = doc;
            this.LoadLanguage();
            this._code = new CodeService(m_dte, Doc).LoadCode();
        }

        private void LoadIcon()
        {
            Image icon = this.resourceManager.GetImage("function");
            Image fileIcon = this.resourceManager.GetImage("file");
            Image selectedIcon = this.resourceManager.GetImage("function_");

            ImageList imageList = new ImageList();
            imageList.Images.Add("function", icon);
            imageList.Images.Add("file", fileIcon);
            imageList.Images.Add("function_", selectedIcon);
            this.treeViewMembers.ImageList = imageList;
        }

        private Document _doc;
        private Document Doc
        {
            get {
                if(this._doc == null)
                    return this.m_dte.ActiveDocument;
                return this._doc;
            }
        }

        public TextSelection Selection
        {
            get{return (TextSelection)Doc.Selection;}
        }

        private string _code;
        public string Code {
            get { return _code; }
        }

        public int EndOfFile
        {
            get
            {
                TextDocument td = (TextDocument)this.Doc.Object("TextDocument");
                if (td != null)
                    return td.EndPoint.Line;
                return 0;
            }
        }

        public void LoadFunctionList()
        {
            if(this.Doc ==null || this.Doc.Language != "HTML")
                return;
            FunctionList functionList = new FunctionList(this.Code);
            IList<AbstractNode> nodes = functionList.LoadFunctionList();

            TreeNode rootNode = new TreeNode(this.Doc.Name);
            rootNode.Tag = "root";
            rootNode.ImageKey = "file";
            rootNode.SelectedImageKey = "file";
            this.AppendNode(nodes, rootNode);

            this.treeViewMembers.Nodes.Clear();
            this.treeViewMembers.Nodes.Add(rootNode);
            rootNode.Expand();
        }

        private void AppendNode(IList<AbstractNode> nodes, TreeNode pTreeNode)
        {
            if (nodes == null || nodes.Count <= 0) return;

            foreach (AbstractNode node in nodes)
            {
                TreeNode tn = new TreeNode(node.ToString());
                tn.ImageKey = node.ImageKey;
                tn.SelectedImageKey = node.ImageKey + "_";
                tn.Tag = node;
                pTreeNode.Nodes.Add(tn);
                this.AppendNode(node.ChildNodes, tn);
            }
        }

        private void treeViewMembers_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag.ToString() == "root") return;
            if (this.Doc == null || Doc.Language != "HTML") return;
            AbstractNode node = e.Node.Tag as AbstractNode;
            if (node != null)
            {
                int line = node.StartLine;
                this.Selection.GotoLine(line, true);
            }
        }

        public void Clear()
        {
            this.treeViewMembers.Nodes.Clear();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                this._code = new CodeService(m_dte, Doc).LoadCode();
                OutlineService outline = new OutlineService(m_dte, Doc);
                outline.Outline();
                this.LoadFunctionList();
            }
            catch { }
        }
        #endregion

        #region Compression
        private void btnCompression_Click(object sender, System.EventArgs e)
        {
            TreeNode treeNode = this.treeViewFiles.SelectedNode;
            if (treeNode == null || treeNode.Tag.ToString() == "root") return;
            string pFilePath = new FileInfo(treeNode.Tag.ToString()).DirectoryName;
            string csh = string.Format("{0}\\csh.cmd", pFilePath);
            string esc = string.Format("{0}\\ESC.wsf", pFilePath);

            string fName = treeNode.Text;
            string oName = fName.Substring(0, fName.LastIndexOf('.'));

            string fileName = string.Format("{0}.compression.js", oName);

            NavigationTreeView.CreateFileIfNeeded(csh);
            NavigationTreeView.CreateFileIfNeeded(esc);
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("cscript", string.Format("esc.wsf -l 3 -ow \"{0}\" \"{1}\"", fileName, fName));
            startInfo.WorkingDirectory = pFilePath;
            p.StartInfo = startInfo;
            p.EnableRaisingEvents = false;

            startInfo.UseShellExecute = false;  
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.CreateNoWindow = true;
            try
            {
                p.Start();
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                if (!p.WaitForExit(10000))
                {
                    p.Kill();
                    return;
                }
                treeNode.Nodes.Clear();
                TreeNode itemNode = new TreeNode(fileName);
                itemNode.Tag = string.Format("{0}\\{1}", pFilePath, fileName);
                treeNode.Nodes.Add(itemNode);
            }
            catch { }
            finally
            {
                p.Close();
            }
        }

        private static void CreateFileIfNeeded(string filePath)
        {
            if (!File.Exists(filePath))
            {
                string fileName = new FileInfo(filePath).Name;
                string nameSpace = typeof(NavigationTreeView).Namespace;
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("{0}.Resources.{1}", nameSpace, fileName));
                using (StreamReader sr = new StreamReader(stream))
                {
                    File.WriteAllText(filePath, sr.ReadToEnd());
                }
            }
        }
        #endregion

        #region Language
        private void LoadLanguage() {
            var cultureInfo = new CultureInfo(this.m_dte.LocaleID);
            this.btnRefresh.Text = resourceManager.GetString(MyResourceManager.strRefresh, cultureInfo);
            this.btnCompression.Text = resourceManager.GetString(MyResourceManager.strCompression, cultureInfo);
            this.tabPageOutline.Text = resourceManager.GetString(MyResourceManager.strOutline, cultureInfo);
            this.tabPageFile.Text = resourceManager.GetString(MyResourceManager.strFile, cultureInfo);
        }
        #endregion
    }

    /// <summary>
    /// 对资源文件的读取类
    /// </summary>
    public class MyResourceManager
    {
        public static readonly string strRefresh = "Refresh";
        public static readonly string strCompression = "Compression";
        public static readonly string strOutline = "Outline";
        public static readonly string strFile = "FileList";

        public static readonly string strTools = "Tools";
        public static readonly string strPluginForJS = "PluginForJS";
        private static readonly string resourceName = "Oblanex.PluginForJS.Addin.Resources.addin";

        private static MyResourceManager _instance;
        private System.Resources.ResourceManager ResourceManager;
        private MyResourceManager(string name, Assembly asm)  //私有构造函数，加载默认语言
        {
            this.ResourceManager = new System.Resources.ResourceManager(name, asm);
        }

        private static readonly object lockHelper = new object();

        /// <summary>
        /// 实例，线程安全
        /// </summary>
        public static MyResourceManager Current() 
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new MyResourceManager(resourceName, Assembly.GetExecutingAssembly());
                }
            }
            return _instance;
        }

        /// <summary>
        /// 获取语言值
        /// </summary>
        /// <param name="name">资源名称</param>
        /// <param name="cultureInfo">语言环境</param>
        public string GetString(string name, CultureInfo cultureInfo)
        {
            string resourceName;
            if (cultureInfo.TwoLetterISOLanguageName == "zh")
            {
                CultureInfo parent = cultureInfo.Parent;
                resourceName = parent.Name + name;
            }
            else resourceName = cultureInfo.TwoLetterISOLanguageName + name;
            return this.ResourceManager.GetString(resourceName);
        }

        /// <summary>
        /// 读取图像资源
        /// </summary>
        /// <param name="name">资源名称</param>
        public Image GetImage(string name)
        {
            return (System.Drawing.Image)this.ResourceManager.GetObject(name);
        }
    }
}
