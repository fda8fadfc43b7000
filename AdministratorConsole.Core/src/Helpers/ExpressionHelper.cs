using System.Data;

namespace AdministratorConsole.Core.Helpers
{
    public static class ExpressionHelper
    {
        /// <summary>
        /// Evaluates an arithmetic or logical expression of a datasheet ("Evaluate{...}") with the
        /// DataTable expression syntax; returns null for an empty expression.
        /// </summary>
        public static object Evaluate(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return null;
            }
            using (var table = new DataTable())
            {
                return table.Compute(expression, string.Empty);
            }
        }
    }
}
