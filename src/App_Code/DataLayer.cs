/*
 * Runs SQL text and stored procedures against one configured connection through SqlHelper. Any
 * exception becomes a null result, so callers test for null instead of catching.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;

/// <summary>
/// Reads and stored procedures on the database of the connection string "ConnectionString";
/// null means the command failed.
/// </summary>
public class DataLayer
{
    public static readonly DataLayer Instance = new DataLayer();
    /// <summary>
    /// Read while Instance is first built, so a missing "ConnectionString" entry fails the whole
    /// type on first use.
    /// </summary>
    private readonly string connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;

    private DataLayer()
    {
    }

    public DataTable SelectDatatable(string query)
    {
        try
        {
            // Tables[0] throws when the text returns no result set, and that also ends as null.
            return SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query).Tables[0];
        }
        catch (Exception)
        {
            return null;
        }
    }

    public DataTable ExecuteStoreProcedure(string procedureName, SqlParameter[] param)
    {
        try
        {
            DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, procedureName, param);
            // A procedure that returns no result set still gives an empty table, so null means
            // only failure.
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }
        catch (Exception)
        {
            return null;
        }
    }
}
