/*
 * Scans code text one character at a time and returns one FoldMarker for each outermost brace
 * pair. A stack of opening-brace locations tracks nesting. Only a closing brace that empties the
 * stack yields a marker, so nested blocks never get their own marker.
 */
using System.Collections.Generic;


namespace Oblanex.PluginForJS.Addin
{
    public class FoldManager
    {
        private string codeText = null;

        public FoldManager(string code) { 
            codeText = code;
        }

        public IList<FoldMarker> GetFoldMarkers()
        {
            // Lines count from 1. A brace's column is its 1-based position on its line, because
            // the column is incremented before it is recorded.
            int line = 1; int column = 0;
            IList<FoldMarker> markers = new List<FoldMarker>();
            Stack<Location> openBraces = new Stack<Location>();

            for (int i = 0; i < codeText.Length; i++) {
                switch (codeText[i]) {
                    case '\n':
                        line++;
                        column = 0;
                        break;
                    case '{':
                        column++;
                        openBraces.Push(new Location(line, column, LocationType.Start));
                        break;
                    case '}':
                        column++;
                        // A '}' with no open brace is ignored. Braces still open at the end of the
                        // text produce no marker.
                        if (openBraces.Count >= 1) {
                            Location location = openBraces.Pop();
                            // For "{ { } }", the inner '}' leaves one brace on the stack, so no
                            // marker is made. The outer '}' empties the stack and yields one
                            // marker from the first '{'.
                            if (location.LocationType == LocationType.Start && openBraces.Count == 0)
                            {
                                FoldMarker marker = new FoldMarker();
                                marker.StartLine = location.Line;
                                marker.StartColumn = location.Column;
                                marker.EndLine = line;
                                marker.EndColumn = column;
                                marker.IsFolded = true;
                                markers.Add(marker);
                            }
                        }
                        break;
                    default:
                        column++;
                        break;
                }
            }
            return markers;
        }
    }
}
