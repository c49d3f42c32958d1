namespace LANDABEX.classes.Sectorviewer
{
    /// <summary>
    /// One row of a report table (HtmlLib.getTable): its name and one text per value column. The
    /// first pair of a table is its header: the name is the title.
    /// </summary>
    public class Pairs
    {
        public string name;
        public string[] tag;

        public Pairs(string _name, params string[] _tag)
        {
            name = _name;
            tag = _tag;
        }
    }
}
