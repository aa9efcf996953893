/*
 * Grid layout kind with row and column counts; the default value has zero of each, unlike
 * OneToOne.
 */
namespace Domination.VideoOutput
{
    public struct PanelConfiguration
    {
        public static readonly PanelConfiguration OneToOne = new PanelConfiguration { Type = GridType.RowsByColumns, Rows = 1, Columns = 1 };

        public GridType Type;
        public int Rows;
        public int Columns;
    }
}
