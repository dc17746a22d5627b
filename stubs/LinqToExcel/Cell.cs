// Stands in for LinqToExcel.Cell of the LinqToExcel library, which is not available here: the value
// of one worksheet cell.
namespace LinqToExcel
{
    public class Cell
    {
        private readonly object _value;

        public Cell(object value)
        {
            _value = value;
        }

        /// <summary>
        /// The cell's value as text; an empty cell gives "".
        /// </summary>
        public override string ToString()
        {
            return _value == null ? string.Empty : _value.ToString();
        }
    }
}
