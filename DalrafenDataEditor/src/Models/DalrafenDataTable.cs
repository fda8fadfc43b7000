using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DalrafenDataEditor.Models
{
    /// <summary>
    /// A loaded additional table: its rows and the adapter that saves them, the model table it
    /// extends, the field attributes, the match of its rows to the model rows (by UniqueId) and its
    /// EditorLookAndFeel row.
    /// </summary>
    public class DalrafenDataTable
    {
        public DataTable Table { get; set; }
        public DataTable OriginalTable { get; set; }
        public SqlDataAdapter TableAdapter { get; set; }
        public IList<AssetFieldAttribute> FieldAttributes { get; set; }
        public IList<DataMatch> AllDataMatches { get; set; }
        public IDictionary<string, DataMatch> MatchDictionary { get; set; }
        public DataRow LookAndFeel { get; set; }
    }
}
