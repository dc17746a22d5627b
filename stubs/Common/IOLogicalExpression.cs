// Stands in for Common.Database.Tables.IOLogicalExpression of the shared Common library, which is not
// available here. The values are the ones the cause-and-effect toolbar stores for a rule's inputs.
namespace Common.Database.Tables
{
    /// <summary>
    /// How an input joins the inputs before it in a rule.
    /// </summary>
    public enum IOLogicalExpression : byte
    {
        None = 0,
        And = 1,
        AndNot = 2,
        Or = 3
    }
}
