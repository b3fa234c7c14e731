/*
 * Builds parameterized INSERT and UPDATE statements for SQL Server and runs them on the connection
 * that each instance holds. Callers either pass a flat array of alternating column names and
 * values, or pass a model object whose properties, as listed by type T, supply the columns. Each
 * query builder must walk the same list as its matching CreateParameters overload, so that every
 * @name placeholder receives a value. The public Insert and Update methods build the text, attach
 * parameters, open the connection, execute the command and close the connection again; on failure
 * they close it before rethrowing. The static constructor reads the connection string once from
 * configuration.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Configuration;
using System.Reflection;
using System.Data;
using System.Text;
public class SqlHelp
{
    /// <summary>
    /// The static constructor fills this before the first instance is built, so the cn initializer
    /// below sees the configured value. Because the field is public, reassigning it only affects
    /// instances created afterwards.
    /// </summary>
    public static string mainConnectionString;
    /// <summary>
    /// Each instance holds its own connection, and every Insert and Update call on that instance
    /// reuses it.
    /// </summary>
    public SqlConnection cn = new SqlConnection(mainConnectionString);

    static SqlHelp()
    {
        // If no entry named "ConnectionString" exists, the indexer returns null and ToString
        // throws, so the first use of SqlHelp fails with a TypeInitializationException.
        mainConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ToString();
    }
    /// <summary>
    /// open connection.
    /// </summary>
    private void OpenConnection()
    {
        if (cn.State != ConnectionState.Open)
        {
            cn.Open();
        }
    }
    /// <summary>
    /// close connection.
    /// </summary>
    private void CloseConnection()
    {
        if (cn.State == ConnectionState.Open)
        {
            cn.Close();
        }
    }
    /// <summary>
    /// Returns the name of the first property that reflection reports on T, or an empty string when
    /// item is null; the item's value is otherwise ignored. For new { UserId = 5 } it returns
    /// "UserId". A T with no public properties makes the [0] index throw.
    /// </summary>
    public static string GetParameterName<T>(T item)
    {
        if (item == null) return string.Empty;
        return typeof(T).GetProperties()[0].Name;
    }

    /// <summary>
    /// Create parameters for sql script
    /// </summary>
    /// <param name="cmd">pointer the sql command</param>
    /// <param name="Parameters">input parameters in pair---- 1st parameter is variable name</param>
    private void CreateParameters(ref SqlCommand cmd, params string[] Parameters)
    {
        if (Parameters.Length != 0)
        {
            // Even indexes hold names and odd indexes hold values, so the array length must be
            // even. For ("Name","Ann","Age","30") this binds @Name="Ann" and @Age="30", both as
            // strings.
            for (int i = 0; i < Parameters.Length; i = i + 2)
            {
                cmd.Parameters.AddWithValue("@" + Parameters[i], Parameters[i + 1]);
            }
        }
    }


    /// <summary>
    /// Walks the public properties of T, reads the same-named property from Model's runtime type
    /// and converts it to a string. Convert.ToString turns null into "", so null and empty values
    /// are skipped, exactly as in InsertQuery&lt;T&gt; and UpdateQuery&lt;T&gt;. Values such as 0
    /// or false become "0" and "False" and are kept.
    /// </summary>
    private void CreateParameters<T>(object Model, ref SqlCommand cmd)
    {
        foreach (var item in typeof(T).GetProperties())
        {
        
            string ParameterName = item.Name;
            string ParameterValue = Convert.ToString(Model.GetType().GetProperty(ParameterName).GetValue(Model, null));
            if (ParameterValue != null && ParameterValue != "")
            {
                cmd.Parameters.AddWithValue("@" + ParameterName, ParameterValue);
            }
           
        }
    }

    /// <summary>
    /// Get query for insertion
    /// </summary>
    /// <param name="TableName">insert into Table Name</param>
    /// <param name="Parameters">Column and Value Pair Parameter</param>
    private string InsertQuery(string TableName, params string[] Parameters)
        {
            // With no pairs, the method returns an empty command text.
            string sql = "";
            if (Parameters.Length != 0)
            {
                StringBuilder Columns = new StringBuilder();
                StringBuilder Variables = new StringBuilder();
                for (int i = 0; i < Parameters.Length; i = i + 2)
                {
                    string ColumnName = Parameters[i];
                    Columns.Append(ColumnName + ",");
                    Variables.Append("@" + ColumnName + ",");
                }
                string ColumnString = Columns.ToString();
                string VariableString = Variables.ToString();
                // Trace: ("Users","Name","Ann","Age","30") gives "insert into Users (Name,Age)
                // values (@Name,@Age)". The Substring calls drop the trailing commas.
                sql = string.Format("insert into {0} ({1}) values ({2})", TableName, ColumnString.Substring(0, ColumnString.Length - 1), VariableString.Substring(0, VariableString.Length - 1));
            }
            return sql;
        }


    private string InsertQuery<T>(object Model,string TableName)
    {
        string sql = "";
        StringBuilder Columns = new StringBuilder();
        StringBuilder Variables = new StringBuilder();
        foreach (var item in typeof(T).GetProperties())
        {

            string ParameterName = item.Name;
            string ParameterValue = Convert.ToString(Model.GetType().GetProperty(ParameterName).GetValue(Model, null));
            if (ParameterValue != null && ParameterValue != "")
            {
                Columns.Append(ParameterName + ",");
                Variables.Append("@" + ParameterName + ",");               
            }

        }
        string ColumnString = Columns.ToString();
        string VariableString = Variables.ToString();

        // If every property is null or empty, both builders stay empty and Substring(0, -1) throws
        // ArgumentOutOfRangeException.
        sql = string.Format("insert into {0} ({1}) values ({2})", TableName, ColumnString.Substring(0, ColumnString.Length - 1), VariableString.Substring(0, VariableString.Length - 1));
        return sql;
    }
    /// <summary>
    /// Get query for updation
    /// </summary>
    /// <param name="TableName">update Table_Name</param>
    /// <param name="ColumnName">condition clause Column Name</param>
    /// <param name="ColumnValue">condition clause Column Value</param>
    /// <param name="Parameters">Column and Value Pair Parameter</param>
    private string UpdateQuery(string TableName, string ColumnName, string ColumnValue, params string[] Parameters)
    {
        string sql = "";
        if (Parameters.Length != 0)
        {
            StringBuilder Columns = new StringBuilder();
            for (int i = 0; i < Parameters.Length; i = i + 2)
            {
                string ColumnV = Parameters[i];
                Columns.Append(ColumnV + "= @" + ColumnV + ",");
            }
            string ColString = Columns.ToString();
            // Trace: ("Users","Id","7","Name","Ann") gives "update Users set Name= @Name where
            // Id=@ConditionValue". ColumnValue is not used here; UpdateData binds it afterwards as
            // @ConditionValue.
            sql = string.Format("update {0} set {1} where {2}=@ConditionValue", TableName, ColString.Substring(0, ColString.Length - 1), ColumnName);
        }
        return sql;
        }

    private string UpdateQuery<T>(object Model, string TableName, string ColumnName, string ColumnValue)
    {
        string sql = "";
        StringBuilder Columns = new StringBuilder();      
        foreach (var item in typeof(T).GetProperties())
        {
            string ParameterName = item.Name;
            string ParameterValue = Convert.ToString(Model.GetType().GetProperty(ParameterName).GetValue(Model, null));
            if (ParameterValue != null && ParameterValue != "")
            {
                Columns.Append(ParameterName + "= @" + ParameterName + ",");  
            }
     
        }

        string ColString = Columns.ToString();
        // Uses the same skip rule as CreateParameters<T>, so the SET list and the bound parameters
        // match.
        sql = string.Format("update {0} set {1} where {2}=@ConditionValue", TableName, ColString.Substring(0, ColString.Length - 1), ColumnName);
        return sql;
    }
    
    /// <summary>
    /// Insert Data In A table 
    /// </summary>
    public void InsertData(string TableName, params string[] Parameters)
    {
        // Builds the query text and the parameters from the same array so that placeholder names
        // and parameter names line up.
        SqlCommand cmd = new SqlCommand(InsertQuery(TableName, Parameters), cn);
        CreateParameters(ref cmd, Parameters);
        try
        {
            OpenConnection();
            cmd.ExecuteNonQuery();
            CloseConnection();
        }
        catch (Exception)
        {
            // Closes the connection on the failure path as well, and the bare throw keeps the
            // original stack trace.
            CloseConnection();
            throw;
        }
    }

   /// <summary>
   /// T decides which properties become columns; Model can be any object that has properties with
   /// those names.
   /// </summary>
   public void InsertData<T>(object Model ,string TableName)
    {
        SqlCommand cmd = new SqlCommand(InsertQuery<T>(Model, TableName), cn);
        CreateParameters<T>(Model, ref cmd);
        try
        {
            OpenConnection();
            cmd.ExecuteNonQuery();
            CloseConnection();
        }
        catch (Exception)
        {
            CloseConnection();
            throw;
        }
    }
    /// <summary>
    ///  Update Data In A table 
    /// </summary>
    public void UpdateData(string TableName, string ColumnName, string ColumnValue, params string[] Parameters)
    {
        SqlCommand cmd = new SqlCommand(UpdateQuery(TableName, ColumnName, ColumnValue, Parameters), cn);
        CreateParameters(ref cmd, Parameters);
        // The condition value is bound separately from the SET pairs. A null value becomes DBNull,
        // and "=NULL" matches no rows under SQL Server's default ANSI_NULLS setting.
        cmd.Parameters.AddWithValue("@ConditionValue", (object)ColumnValue ?? DBNull.Value);
        try
        {
            OpenConnection();
            cmd.ExecuteNonQuery();
            CloseConnection();
        }
        catch (Exception)
        {
            CloseConnection();
            throw;
        }

    }


    public void UpdateData<T>(object Model, string TableName, string ColumnName, string ColumnValue)
    {
        SqlCommand cmd = new SqlCommand(UpdateQuery<T>(Model, TableName, ColumnName, ColumnValue), cn);
        CreateParameters<T>(Model, ref cmd);
        // Binds the WHERE value in the same way as the array overload.
        cmd.Parameters.AddWithValue("@ConditionValue", (object)ColumnValue ?? DBNull.Value);
        try
        {
            OpenConnection();
            cmd.ExecuteNonQuery();
            CloseConnection();
        }
        catch (Exception)
        {
            CloseConnection();
            throw;
        }

    }
    
   
}
