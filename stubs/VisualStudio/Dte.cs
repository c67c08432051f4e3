// Part of the Visual Studio stand-in: the automation objects that the add-in calls, as plain classes
// handed out through ComProxy, with only the members that the add-in and this program call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using Extensibility;

namespace VisualStudio
{
    /// <summary>
    /// DTE, with its Events, Windows and Solution: the solution is the folder, with one project that
    /// holds the folder's files and subfolders.
    /// </summary>
    public class Dte
    {
        private readonly string folder;

        public Dte(string folder)
        {
            this.folder = Path.GetFullPath(folder);
        }

        public event _dispWindowEvents_WindowActivatedEventHandler WindowActivated;
        public event _dispDocumentEvents_DocumentClosingEventHandler DocumentClosing;

        public ToolWindow ToolWindow { get; private set; }
        public OpenDocument ActiveDocument { get; private set; }

        // An invariant UI culture is taken for English, as Visual Studio has no invariant language.
        public int LocaleID
        {
            get
            {
                int id = CultureInfo.CurrentUICulture.LCID;
                return id == CultureInfo.InvariantCulture.LCID ? 1033 : id;
            }
        }

        public Dte Events { get { return this; } }
        public Dte Windows { get { return this; } }
        public Dte Solution { get { return this; } }
        public string FullName { get { return this.folder; } }
        public Items Projects { get { return new Items(new[] { new ProjectItem(this.folder) }); } }

        /// <summary>
        /// The filter is ignored and every activation is reported. In Visual Studio, a window
        /// passed here limits the events to that window, and null, as the add-in passes, covers all
        /// windows.
        /// </summary>
        public Dte get_WindowEvents(object windowFilter)
        {
            return this;
        }

        public Dte get_DocumentEvents(object documentFilter)
        {
            return this;
        }

        /// <summary>
        /// Creates the class that PluginForJS.AddIn beside this program names and connects it.
        /// </summary>
        public void LoadAddIn()
        {
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            XmlDocument addIn = new XmlDocument();
            addIn.Load(Path.Combine(directory, "PluginForJS.AddIn"));
            Assembly assembly = Assembly.LoadFrom(Path.Combine(directory, addIn.GetElementsByTagName("Assembly")[0].InnerText));
            IDTExtensibility2 connect = (IDTExtensibility2)assembly.CreateInstance(addIn.GetElementsByTagName("FullClassName")[0].InnerText);
            Array custom = new object[0];
            connect.OnConnection(ComProxy.Wrap(this), ext_ConnectMode.ext_cm_Startup, null, ref custom);
        }

        /// <summary>
        /// addIn and guidPosition are ignored, and the window is a plain form. In Visual Studio,
        /// the GUID identifies the tool window so the IDE can keep its position.
        /// </summary>
        public ToolWindow CreateToolWindow2(object addIn, string assembly, string className, string caption, string guidPosition, ref object control)
        {
            Control content = (Control)Assembly.LoadFrom(assembly).CreateInstance(className);
            content.Dock = DockStyle.Fill;
            this.ToolWindow = new ToolWindow();
            this.ToolWindow.Text = caption;
            this.ToolWindow.Controls.Add(content);
            control = content;
            return this.ToolWindow;
        }

        /// <summary>
        /// viewKind is ignored, and each call rereads the file and raises WindowActivated, even for
        /// a file that is already active. Visual Studio brings up the existing window of a file
        /// that is already open.
        /// </summary>
        public OpenDocument OpenFile(string viewKind, string fileName)
        {
            OpenDocument lostFocus = this.ActiveDocument;
            this.ActiveDocument = new OpenDocument(this, fileName);
            Console.WriteLine("opened " + fileName);
            if (this.WindowActivated != null)
                this.WindowActivated((Window)ComProxy.Wrap(this.ActiveDocument), (Window)ComProxy.Wrap(lostFocus));
            return this.ActiveDocument;
        }

        internal void Close(OpenDocument document)
        {
            if (this.DocumentClosing != null)
                this.DocumentClosing((EnvDTE.Document)ComProxy.Wrap(document));
            if (this.ActiveDocument == document)
                this.ActiveDocument = null;
        }
    }

    /// <summary>
    /// Projects and ProjectItems.
    /// </summary>
    public class Items : IEnumerable
    {
        private readonly List<object> items;

        public Items(IEnumerable<object> items)
        {
            this.items = items.Select(ComProxy.Wrap).ToList();
        }

        public int Count { get { return this.items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }

    /// <summary>
    /// A Project or ProjectItem: a folder, whose ProjectItems are its entries, or a file.
    /// </summary>
    public class ProjectItem
    {
        private readonly string path;

        public ProjectItem(string path)
        {
            this.path = path;
        }

        public string Name { get { return Path.GetFileName(this.path); } }

        public Items ProjectItems
        {
            get
            {
                if (!Directory.Exists(this.path))
                    return null;
                return new Items(Directory.GetFileSystemEntries(this.path).OrderBy(entry => entry).Select(entry => new ProjectItem(entry)));
            }
        }

        public string get_FileNames(short index)
        {
            return this.path;
        }
    }

    /// <summary>
    /// The tool window's Window: a form that holds the add-in's control.
    /// </summary>
    public class ToolWindow : Form
    {
        public object Document { get { return null; } }
    }

    /// <summary>
    /// Document, with its TextDocument and its Window; the text is held in memory.
    /// </summary>
    public class OpenDocument
    {
        private readonly Dte dte;

        public OpenDocument(Dte dte, string fullName)
        {
            this.dte = dte;
            this.FullName = fullName;
            this.Selection = new Selection(File.ReadAllText(fullName));
        }

        public string FullName { get; private set; }
        public string Name { get { return Path.GetFileName(this.FullName); } }
        public Selection Selection { get; private set; }
        public bool Visible { get; set; }
        public OpenDocument Document { get { return this; } }
        public TextPoint EndPoint { get { return new TextPoint(this.Selection.LineOf(int.MaxValue)); } }

        public string Language
        {
            get
            {
                string extension = Path.GetExtension(this.FullName).ToLowerInvariant();
                if (extension == ".htm" || extension == ".html")
                    return "HTML";
                return extension == ".js" ? "JScript" : "Plain Text";
            }
        }

        public OpenDocument Object(string modelKind)
        {
            return this;
        }

        /// <summary>
        /// save is ignored and nothing is written. In Visual Studio, this argument decides whether
        /// changes are saved, discarded or asked about.
        /// </summary>
        public void Close(object save)
        {
            this.dte.Close(this);
        }
    }

    public class TextPoint
    {
        public TextPoint(int line)
        {
            this.Line = line;
        }

        public int Line { get; private set; }
    }

    /// <summary>
    /// TextSelection: an anchor and an active point, kept as offsets into the text; lines and columns
    /// count from 1.
    /// </summary>
    public class Selection
    {
        private readonly string text;
        private int anchor;
        private int active;

        public Selection(string text)
        {
            this.text = text;
        }

        /// <summary>The sections that OutlineSection collapsed, as "L,C-L,C".</summary>
        public List<string> Outlined = new List<string>();

        public int TopLine { get { return this.LineOf(Math.Min(this.anchor, this.active)); } }
        public int CurrentColumn { get { return this.active - this.LineStart(this.active) + 1; } }
        public string Text { get { return this.text.Substring(Math.Min(this.anchor, this.active), Math.Abs(this.anchor - this.active)); } }

        public void StartOfDocument(bool extend)
        {
            this.Move(0, extend);
        }

        /// <summary>
        /// where is ignored, so the point always goes to the first column. In Visual Studio, it
        /// chooses between the first column and the first non-blank character.
        /// </summary>
        public void StartOfLine(object where, bool extend)
        {
            this.Move(this.LineStart(this.active), extend);
        }

        // Searches forward from the active point without wrapping, ignoring case; the add-in passes
        // no find options.
        public bool FindPattern(string pattern, int options, ref object tags)
        {
            int found = this.text.IndexOf(pattern, this.active, StringComparison.OrdinalIgnoreCase);
            if (found < 0)
                return false;
            this.anchor = found;
            this.active = found + pattern.Length;
            return true;
        }

        public void MoveToLineAndOffset(int line, int offset, bool extend)
        {
            this.Move(this.OffsetOf(line, offset), extend);
        }

        public void MoveTo(int line, int column, bool extend)
        {
            this.Move(this.OffsetOf(line, column), extend);
        }

        public void SwapAnchor()
        {
            int point = this.anchor;
            this.anchor = this.active;
            this.active = point;
        }

        /// <summary>
        /// Only records the span and prints it, whereas Visual Studio hides the selected text
        /// inside a collapsed outlining region.
        /// </summary>
        public void OutlineSection()
        {
            string section = this.Point(Math.Min(this.anchor, this.active)) + "-" + this.Point(Math.Max(this.anchor, this.active));
            this.Outlined.Add(section);
            Console.WriteLine("outlined " + section);
        }

        public void GotoLine(int line, bool select)
        {
            this.Move(this.OffsetOf(line, 1), false);
            if (select)
                this.Move(this.OffsetOf(line + 1, 1), true);
            Console.WriteLine("line " + line);
        }

        internal int LineOf(int offset)
        {
            int line = 1;
            for (int i = 0; i < offset && i < this.text.Length; i++)
            {
                if (this.text[i] == '\n')
                    line++;
            }
            return line;
        }

        private void Move(int offset, bool extend)
        {
            this.active = offset;
            if (!extend)
                this.anchor = offset;
        }

        private int LineStart(int offset)
        {
            return offset == 0 ? 0 : this.text.LastIndexOf('\n', offset - 1) + 1;
        }

        private int OffsetOf(int line, int column)
        {
            int offset = 0;
            for (int i = 1; i < line && offset < this.text.Length; i++)
            {
                int end = this.text.IndexOf('\n', offset);
                offset = end < 0 ? this.text.Length : end + 1;
            }
            return Math.Min(offset + column - 1, this.text.Length);
        }

        private string Point(int offset)
        {
            return this.LineOf(offset) + "," + (offset - this.LineStart(offset) + 1);
        }
    }
}
