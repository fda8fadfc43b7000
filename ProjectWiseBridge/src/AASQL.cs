namespace ProjectWiseBridge
{
    /// <summary>
    /// UNKNOWN is 0, so a zeroed field lets the API choose the type itself.
    /// </summary>
    public enum AASQL : int
    {
        //The data type is not known and will be determined by the API 
           UNKNOWN = 0,

        // SQL-92
        NUMERIC = 1,
           DECIMAL = 2,
           INTEGER = 3,
           SMALLINT = 4,
           FLOAT = 5,
           REAL = 6,
           DOUBLE = 7,
           DATETIME = 8,
           CHAR = 9,
           VARCHAR = 10,
           LONGVARCHAR = 11,

        //Unicode driver ADDITIONS 
           WCHAR = 12,
           VARWCHAR = 13,
           LONGVARWCHAR = 14,

        //Other data type constants 
           DATE = 15,
           TIME = 16,
           TIMESTAMP = 17,
           BINARY = 18,
           VARBINARY = 19,
           LONGVARBINARY = 20,
           GUID = 21,
           BIT = 22,
           BIGINT = 23,
           C_SBIGINT = 24,      /* SIGNED BIGINT  */
           C_UBIGINT = 25,     /* UNSIGNED BIGINT   */
           TINYINT = 26,
           C_TIMESPAN = 27,
    }
}
