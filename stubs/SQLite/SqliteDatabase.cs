// Stand-in for the SQLite wrapper plug-in (SqliteDatabase, DataTable, DataRow) that
// SqliteException.cs belongs to: it hands on to Microsoft.Data.Sqlite and runs the real SQL on the
// real database file. A bare file name is a file of persistentDataPath, first copied from
// StreamingAssets when only that copy exists.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Runs SQL through Microsoft.Data.Sqlite with a new unpooled connection for each call, and returns
/// query results as a DataTable of rows keyed by column name. A missing column reads as null, SQL
/// NULL as DBNull.Value, and integers within int range come back as int.
/// </summary>
public class DataRow : Dictionary<string, object>
{
    public new object this[string column]
    {
        get => TryGetValue(column, out object v) ? v : null;
        set => base[column] = value;
    }
}

public class DataTable
{
    public List<string> Columns { get; } = new List<string>();
    public List<DataRow> Rows { get; } = new List<DataRow>();

    public DataRow this[int row] => Rows[row];
}

public class SqliteDatabase
{
    readonly string path;

    public SqliteDatabase(string dbName)
    {
        if (Path.IsPathRooted(dbName)) path = dbName;
        else
        {
            path = Path.Combine(Application.persistentDataPath, dbName);
            string shipped = Path.Combine(Application.streamingAssetsPath, dbName);
            if (!File.Exists(path) && File.Exists(shipped)) File.Copy(shipped, path);
        }
    }

    SqliteConnection Open()
    {
        SqliteConnection c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        c.Open();
        return c;
    }

    public void ExecuteNonQuery(string query)
    {
        using SqliteConnection c = Open();
        using SqliteCommand cmd = c.CreateCommand();
        cmd.CommandText = query;
        cmd.ExecuteNonQuery();
    }

    public void ExecuteScript(string script) => ExecuteNonQuery(script);

    public DataTable ExecuteQuery(string query)
    {
        DataTable table = new DataTable();
        {
            using SqliteConnection c = Open();
            using SqliteCommand cmd = c.CreateCommand();
            cmd.CommandText = query;
            using SqliteDataReader reader = cmd.ExecuteReader();
            for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i));
            while (reader.Read())
            {
                DataRow row = new DataRow();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    object v = reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i);
                    if (v is long l && l >= int.MinValue && l <= int.MaxValue) v = (int)l;
                    row[reader.GetName(i)] = v;
                }
                table.Rows.Add(row);
            }
        }
        return table;
    }
}
