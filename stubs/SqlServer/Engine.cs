// Part of the SQL Server stand-in: turns the T-SQL that Melnora sends into SQLite's dialect and runs it.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer;

class ResultSet
{
    public string[] Columns;
    public List<object[]> Rows = new();
}

class SqlError : Exception
{
    public int Number;
    public SqlError(int number, string message) : base(message) { Number = number; }
}

class Engine
{
    readonly string connectionString;

    public Engine(string file)
    {
        connectionString = new SqliteConnectionStringBuilder { DataSource = file, DefaultTimeout = 30, Pooling = true }.ToString();
        using var connection = Open();
        using var wal = connection.CreateCommand();
        wal.CommandText = "PRAGMA journal_mode=WAL";
        wal.ExecuteNonQuery();
    }

    public SqliteConnection Open()
    {
        var connection = new SqliteConnection(connectionString);
        connection.Open();
        connection.CreateFunction("left", (object text, long length) =>
            text == null ? null : new string(ToText(text).Take((int)length).ToArray()));
        connection.CreateFunction("minutesofday", (string time) =>
            time == null ? (long?)null : (long)TimeSpan.Parse(time, CultureInfo.InvariantCulture).TotalMinutes);
        return connection;
    }

    // SQL Server's conversion of a float to text keeps six significant digits.
    static string ToText(object value) =>
        value is double d ? d.ToString("G6", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);

    // Runs a batch; returns its result sets and the number of rows it changed (-1 if none).
    public (List<ResultSet> Results, int RecordsAffected) Execute(string tsql, Dictionary<string, object> parameters)
    {
        using var connection = Open();
        using var command = connection.CreateCommand();
        command.CommandText = Translate(tsql);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name.ToLowerInvariant(), value ?? DBNull.Value);
        var results = new List<ResultSet>();
        try
        {
            using var reader = command.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0)
                    continue;
                var set = new ResultSet { Columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray() };
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                        row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    set.Rows.Add(row);
                }
                results.Add(set);
            } while (reader.NextResult());
            return (results, reader.RecordsAffected);
        }
        catch (SqliteException e) when (e.SqliteExtendedErrorCode is 1555 or 2067)
        {
            string table = Regex.Match(e.Message, @"failed: (\w+)\.").Groups[1].Value;
            // SQLite's unique failures (2067) get the same primary-key wording and PK_ name as
            // primary-key ones, whereas SQL Server names the constraint that was actually
            // violated.
            throw new SqlError(2627, $"Violation of PRIMARY KEY constraint 'PK_{table}'. Cannot insert duplicate key in object 'dbo.{table}'.");
        }
        catch (SqliteException e)
        {
            // Every other failure is reported as number 50000, the number SQL Server keeps for
            // user-raised messages, instead of the server's own error number.
            throw new SqlError(50000, e.Message);
        }
    }

    // SQL Server takes a bare name in ORDER BY for the select list's column of that name (tt.Date
    // for Date); SQLite would look it up in every table of the FROM clause, so it is qualified here.
    static string QualifyOrderBy(string s)
    {
        Match select = Regex.Match(s, @"^\s*select\s+(.*?)\s+from\s", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        Match order = Regex.Match(s, @"\border\s+by\s+([^()]*)$", RegexOptions.IgnoreCase);
        if (!select.Success || !order.Success)
            return s;
        string terms = Regex.Replace(order.Groups[1].Value, @"(?<![\w.])(\w+)(?=\s*(,|$|\s+(asc|desc)))", m =>
        {
            Match column = Regex.Match(select.Groups[1].Value, @"(?:^|,)\s*(\w+)\." + m.Value + @"\s*(?:,|$)", RegexOptions.IgnoreCase);
            return column.Success ? column.Groups[1].Value + "." + m.Value : m.Value;
        }, RegexOptions.IgnoreCase);
        return s.Substring(0, order.Groups[1].Index) + terms;
    }

    // The T-SQL that Melnora uses and SQLite lacks, rewritten statement by statement. String
    // literals are set aside first, so that nothing inside them is touched.
    public static string Translate(string tsql)
    {
        var literals = new List<string>();
        string code = Regex.Replace(tsql, "'(?:[^']|'')*'|--[^\n]*", m =>
        {
            if (m.Value.StartsWith("--"))
                return "";
            literals.Add(m.Value);
            return "\u0001" + (literals.Count - 1) + "\u0001";
        });
        var statements = new List<string>();
        foreach (string part in code.Split(';'))
        {
            string s = part;
            if (s.Trim().Length == 0)
                continue;
            s = Regex.Replace(s, @"@\w+", m => m.Value.ToLowerInvariant());
            s = Regex.Replace(s, @"(\u0001\d+\u0001)\s*\+", "$1 ||");
            s = Regex.Replace(s, @"\+\s*(\u0001\d+\u0001)", "|| $1");
            s = Regex.Replace(s, @"\bDATEDIFF\s*\(\s*minute\s*,\s*0\s*,", "minutesofday(", RegexOptions.IgnoreCase);
            Match top = Regex.Match(s, @"^\s*select\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
                s = "select " + s.Substring(top.Length) + " limit " + top.Groups[1].Value;
            s = QualifyOrderBy(s);
            var create = Regex.Match(s, @"^\s*create\s+table\s+(\w+)", RegexOptions.IgnoreCase);
            if (create.Success)
            {
                string table = create.Groups[1].Value;
                // NOCASE folds only the 26 ASCII letters, so é and É still differ, where SQL
                // Server's case-insensitive collations fold every letter.
                s = Regex.Replace(s, @"\b(n?varchar\s*\(\s*(?:\d+|max)\s*\))", "$1 COLLATE NOCASE", RegexOptions.IgnoreCase);
                var identities = Regex.Matches(s, @"(\w+)\s+\w+\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", RegexOptions.IgnoreCase).Select(m => m.Groups[1].Value).ToList();
                s = Regex.Replace(s, @"\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "", RegexOptions.IgnoreCase);
                statements.Add(s);
                // SQLite numbers only an INTEGER PRIMARY KEY; a trigger numbers the other identity columns.
                foreach (string column in identities)
                    statements.Add($"CREATE TRIGGER {table}_{column}_identity AFTER INSERT ON {table} WHEN new.{column} IS NULL BEGIN " +
                                   $"UPDATE {table} SET {column} = (SELECT IFNULL(MAX({column}), 0) + 1 FROM {table}) WHERE rowid = new.rowid; END");
                continue;
            }
            statements.Add(s);
        }
        string joined = string.Join(";\n", statements);
        return Regex.Replace(joined, "\u0001(\\d+)\u0001", m => literals[int.Parse(m.Groups[1].Value)]);
    }
}
