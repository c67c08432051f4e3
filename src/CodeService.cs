/*
 * Loads script text from an editor document. A document whose full name ends in "js" (any case) is
 * read whole from disk. Any other document is searched through its text selection for <script>
 * blocks. Those blocks are joined and padded with "\t\n" lines so each block's content keeps its
 * original line number. LoadCode moves the document's selection as a side effect.
 */
using System;
using System.IO;
using System.Text;
using EnvDTE;

namespace Oblanex.PluginForJS.Addin
{
    public class CodeService
    {
        private DTE _dte;
        private Document _doc;

        public CodeService(DTE dte, Document doc) {
            this._dte = dte;
            this._doc = doc;
        }

        public TextSelection Selection {
            get {
                if (_doc == null) 
                    return null;
                // The selection comes from the document's TextDocument automation object, not from
                // the document itself.
                TextDocument txtDoc = (TextDocument)this._doc.Object("TextDocument");
                return txtDoc.Selection;
            }
        }

        public string LoadCode()
        {
            if (this._doc == null)
                return string.Empty;
            if (this._doc.FullName.EndsWith("js", StringComparison.OrdinalIgnoreCase))
            {
                using (StreamReader sr = new StreamReader(this._doc.FullName))
                {
                    return sr.ReadToEnd();
                }
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                string start = "<script", end = "</script>";
                // Every search starts from the top, and each FindPattern continues from where the
                // previous match left the selection.
                this.Selection.StartOfDocument(false);
                TextRanges tr = null;
                // The loop ends when no further "<script" is found, or at a block with no closing
                // tag, which adds nothing. A block closed on its "<script" line adds nothing.
                while (Selection.FindPattern(start, (int)vsFindOptions.vsFindOptionsNone, ref tr))
                {
                    // row is the line after the "<script" match. The content is taken from the
                    // first column of that line, so the tag's own line is left out.
                    int row = Selection.TopLine + 1;
                    Selection.StartOfLine(vsStartOfLineOptions.vsStartOfLineOptionsFirstColumn);
                    int col = Selection.CurrentColumn;
                    if (Selection.FindPattern(end, (int)vsFindOptions.vsFindOptionsNone, ref tr))
                    {
                        if (Selection.TopLine < row)
                            continue;
                        Selection.MoveToLineAndOffset(row, col, true);
                        //将前行用空行代替
                        for (int i = sb.ToString().Split('\n').Length; i < Selection.TopLine; i++)
                        {
                            sb.Append("\t\n");
                        }
                        sb.Append(Selection.Text);
                    }
                    else
                        break;
                }
                return sb.ToString();
            }
        }
    }
}
