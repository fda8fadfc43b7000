/*
 * Runs report-index maintenance on SQL Server through stored procedures with a configurable
 * timeout. BuildReportIndex runs the index sync procedure once. ValidateIndexProjects reads
 * pending validation requests from the ServerProcess table, runs the validation procedure for each
 * distinct Log value on one open connection, then marks the handled requests Completed or Errored
 * through UpdateServerProcess. Both public methods log any exception and return false rather than
 * throwing.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
namespace Telsavia.Tasks.DataAccess
{
  internal class BuildReportIndexDataAccess
  {
    private string _connStr = string.Empty;
    /// <summary>
    /// Command timeout in seconds, given to every SqlCommand; the constructor replaces the 600
    /// default.
    /// </summary>
    private int _timeout = 600;

    internal BuildReportIndexDataAccess(string connStr, int timeout)
    {
      _connStr = connStr;
      _timeout = timeout;
    }

    /// <summary>
    /// Returns true once the procedure has run; any failure, including opening the connection or
    /// hitting the timeout, is logged and returned as false.
    /// </summary>
    public bool BuildReportIndex()
    { 
      try
      {
        string procName = "ProjectIndexSync";
        using (SqlConnection conn = new SqlConnection(_connStr))
        {
          using (SqlCommand cmd = new SqlCommand())
          {
            cmd.CommandTimeout = _timeout;
            cmd.CommandText = procName;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Connection = conn;
            conn.Open();
            cmd.ExecuteNonQuery();
            log.Debug("Executed Rebuild Report Index Stored Procedure");
          }
        }
      }
      catch (Exception ex)
      {
        log.Error("BuildReportIndex(): Error building report index", ex);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns false only when the connection, the first read or a status update fails; a failure
    /// for one table is recorded and does not stop the others.
    /// </summary>
    public bool ValidateIndexProjects()
    {
      try
      {
        string procName = "ProjectIndexValidation";
        List<string> indexTables = new List<string>();
        List<string> indexErrorTables = new List<string>();
        List<string> indexSuccessTables = new List<string>();
        using (SqlConnection conn = new SqlConnection(_connStr))
        {
          conn.Open();
          using (SqlCommand indexCmd = new SqlCommand("SELECT DISTINCT [Log]" +
          "FROM [SelvaTia].[dbo].[ServerProcess] WHERE [Status] = 'New' AND [ActionType] = 'IndexProjectValidation'", conn))
          {
            // The reader is disposed before the loop runs commands on the same connection, which
            // cannot run another command while a reader is open unless multiple active result sets
            // are enabled.
            using (SqlDataReader rdr = indexCmd.ExecuteReader())
            {
              while (rdr.Read())
              {
                indexTables.Add(rdr.GetString(0));
              }
            }
          }
          //Build Index
          foreach (string tbl in indexTables)
          {
            // Each table has its own try, so three tables where the second throws leave two in the
            // success list and one in the error list.
            try
            {
              using (SqlCommand cmd = new SqlCommand())
              {
                cmd.Parameters.Add("@IndexName", SqlDbType.VarChar).Value = tbl;
                cmd.CommandTimeout = _timeout;
                cmd.CommandText = procName;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();
                log.Debug($"Executed {procName} Stored Procedure");
              }
              indexSuccessTables.Add(tbl);
            }
            catch (Exception ex)
            {
              log.Error($"Exception in {procName} Stored Procedure for TableName {tbl}", ex);
              indexErrorTables.Add(tbl);
            }
          }

          //Update Status for Successful and Error processes
          if (indexSuccessTables.Count > 0)
          {
            // Only called with a non-empty list, so the generated OR clause has at least one
            // condition.
            UpdateServerProcess(indexSuccessTables, conn, "Completed");
          }

          if (indexErrorTables.Count > 0)
          {
            UpdateServerProcess(indexErrorTables, conn, "Errored");
          }
        }
      }
      catch (Exception ex)
      {
        log.Error("ValidateIndexProjects(): Error Validating Index Projects", ex);
        return false;
      }
      return true;
    }

    private static string UpdateServerProcess(List<string> logValues, SqlConnection conn, string status)
    {
      using (SqlCommand updateCmd = new SqlCommand())
      {
        List<string> logConditions = new List<string>();
        for (int i = 0; i < logValues.Count; i++)
        {
          string paramName = "@Log" + i;
          logConditions.Add("[Log] = " + paramName);
          updateCmd.Parameters.Add(paramName, SqlDbType.VarChar).Value = logValues[i];
        }
        updateCmd.Parameters.Add("@Status", SqlDbType.VarChar).Value = status;

        string whereIdStr = "UPDATE [SelvaTia].[dbo].[ServerProcess] SET [Status] = @Status"
          + " WHERE [Status] = 'New' AND [ActionType] = 'IndexProjectValidation' AND (" + string.Join(" OR ", logConditions) + ")";
        updateCmd.CommandText = whereIdStr;
        updateCmd.Connection = conn;
        updateCmd.ExecuteNonQuery();
        return whereIdStr;
      }
    }

    #region helper methods

    /// <summary>
    /// Helper method for saving changes to the datastore
    /// </summary>
    /// <param name="context"></param>
    private void Save(TaskDataClassesDataContext context)
    {
      try
      {
        context.SubmitChanges();
      }
      catch (Exception ex)
      {
        log.Error("Error updating Build Report Index", ex);
        throw;
      }
    }
    #endregion

    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  }


}
