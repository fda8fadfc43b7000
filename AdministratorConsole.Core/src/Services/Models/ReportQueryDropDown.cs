/*
 * Holds the settings of one report dropdown and fills its choices by running its source query.
 * Once GenerateSelectData has loaded SelectData, FirstSelectDataValue reads the ValueField column
 * of the first row.
 */
using AdministratorConsole.Core.DataAccess;
using System.Collections.Generic;
using System.Data;

namespace AdministratorConsole.Core.Services.Models
{
    public class ReportQueryDropDown
    {
        public ReportQueryDropDown()
        {
            this.IsAdditionalData = false;
        }
        public void GenerateSelectData(string connectionString)
        {
            // A null, empty or whitespace-only query skips the call, so SelectData keeps whatever
            // value it already had.
            if (this.SourceQuery != null && this.SourceQuery.Trim().Length > 0)
            {
                this.SelectData = DatabaseHelper.ExecuteGetQuery(connectionString, this.SourceQuery, true, null, false);
            }
        }

        public string Name { get; set; }
        public DropDownStartingValue InitialValue { get; set; }
        public string InitialCustomValue { get; set; }
        public string DisplayField { get; set; }
        public string ValueField { get; set; }
        public string SourceQuery { get; set; }
        public bool IsAdditionalData { get; set; }
        public DataTable SelectData { get; set; }
        public string FirstSelectDataValue
        {
            get
            {
                if (this.SelectData != null && this.SelectData.Rows.Count > 0)
                {
                    try
                    {
                        // A ValueField that is null or not a column of the table throws here. That
                        // case returns an empty string, just like a table with no rows.
                        return this.SelectData.Rows[0][this.ValueField].ToString();
                    } catch (System.Exception)
                    {
                        return "";
                    }

                }
                else
                    return "";
            }
        }
    }
}
