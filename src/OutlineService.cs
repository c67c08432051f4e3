/*
 * Creates editor outlining regions for a document. It loads the script text through CodeService,
 * computes outermost brace regions with FoldManager, and collapses each region through the
 * document's text selection. LoadCode runs before the selection is reset here.
 */
using System;
using System.Collections.Generic;
using EnvDTE;

namespace Oblanex.PluginForJS.Addin
{
    public class OutlineService
    {
        private DTE _dte;
        private Document _doc;
        private CodeService service;
        public OutlineService(DTE dte, Document doc)
        {
            this._dte = dte;
            // With a null doc, the active document is loaded and outlined.
            this._doc = doc ?? dte.ActiveDocument;
            this.service = new CodeService(dte, this._doc);
        }

        public TextSelection Selection
        {
            get{
                if (_doc == null) 
                    return null;
                TextDocument txtDoc = (TextDocument)this._doc.Object("TextDocument");
                return txtDoc.Selection;
            }
        }

        public void Outline()
        {
            string text = service.LoadCode();
            // With no editor selection or no script text there is nothing to outline.
            if (this.Selection == null || text == null || text.Length <= 0)
                return;
            this.Selection.StartOfDocument(false);

            FoldManager manager = new FoldManager(text);
            IList<FoldMarker> markers = manager.GetFoldMarkers();
            foreach (FoldMarker marker in markers)
            {
                // Column plus one puts the point just past the closing brace. Swapping the anchor
                // then lets the move to the opening brace extend the selection backwards. For a
                // '{' at 3:5 and a '}' at 7:1, the selection spans 3:5 to 7:2.
                this.Selection.MoveTo(marker.EndLine, marker.EndColumn + 1, true);
                this.Selection.SwapAnchor();
                this.Selection.MoveToLineAndOffset(marker.StartLine, marker.StartColumn, true);
                this.Selection.OutlineSection();
            }
        }
    }
}
