// Stand-in for Microsoft.Office.Core (shared MS Office types): the tri-state flag.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoFalse,
        msoTrue
    }
}
