/*
 * A line, a column and a location type for one text position. FoldManager pushes one of these for
 * each '{'.
 */
namespace Oblanex.PluginForJS.Addin
{
    public class Location
    {
        public int Line;
        public int Column;
        public LocationType LocationType;

        public Location(int line, int column, LocationType locationType)
        {
            this.Line = line;
            this.Column = column;
            this.LocationType = locationType;
        }
    }
}
