/*
 * Dapper type handler for strings that trims whitespace from values read from the database and
 * writes parameter values unchanged. A value that is not a string parses to null.
 */
using Dapper;
using System.Data;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess
{
    public class TrimmedStringHandler : SqlMapper.TypeHandler<string>
    {
        public override string Parse(object value)
        {
            return (value as string)?.Trim();
        }

        public override void SetValue(IDbDataParameter parameter, string value)
        {
            parameter.Value = value;
        }
    }
}
