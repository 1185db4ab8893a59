// Stand-in for the CPF UI framework (no registry serves it): cell templates of a grid's columns. A column
// added with a template type shows, for each row, an element of that type (its DataRow the row, its
// Column the column) as a child of the grid, so the loop prints and clicks it like any element.
namespace CPF.Controls
{
    public partial class DataGridColumn
    {
        public Type CellTemplate { get; set; }
    }

    public partial class DataGrid
    {
        readonly Dictionary<(object, DataGridColumn), DataGridCellTemplate> cells = new Dictionary<(object, DataGridColumn), DataGridCellTemplate>();

        public void AddDataColumn(string header, string bindingPath, float width, Type cellTemplate)
        {
            AddDataColumn(header, bindingPath, width);
            Columns[^1].CellTemplate = cellTemplate;
        }

        internal override IEnumerable<UIElement> LogicalChildren() => base.LogicalChildren().Concat(Cells());

        /// <summary>The cells of the templated columns for the rows the grid holds now (made when first seen).</summary>
        List<DataGridCellTemplate> Cells()
        {
            var keys = (Datas?.Cast<object>() ?? Enumerable.Empty<object>())
                .SelectMany(row => Columns.Where(c => c.CellTemplate != null).Select(c => (row, c))).ToList();
            foreach (var gone in cells.Keys.Except(keys).ToList())
            {
                DetachChild(cells[gone]);
                cells.Remove(gone);
            }
            foreach (var key in keys.Where(k => !cells.ContainsKey(k)))
            {
                var cell = (DataGridCellTemplate)Activator.CreateInstance(key.c.CellTemplate);
                cell.DataRow = key.row;
                cell.Column = key.c;
                cells[key] = cell;
                AttachChild(cell);
            }
            return keys.Select(k => cells[k]).ToList();
        }
    }

    public partial class DataGridCellTemplate
    {
        public DataGridColumn Column { get; internal set; }
        /// <summary>The row's value at the column's path.</summary>
        public object CellValue => Column == null ? null : DataGrid.Cell(DataRow, Column.Binding);
    }
}
