// Stand-in for Microsoft SQL Server (cannot be had here): listens for TDS 7.4 on 127.0.0.1 and runs
// what it receives on SQLite. Usage: SqlServer <database file> [--port 1433] [--schema Melnora.sql]
// A new database file is first built by running the schema through the same path as any batch.
using System.Net;
using System.Net.Sockets;

namespace SqlServer;

static class Program
{
    static int Main(string[] args)
    {
        string database = null, schema = null;
        int port = 1433;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--schema") schema = args[++i];
            else database = args[i];
        }
        if (database == null)
        {
            Console.Error.WriteLine("usage: SqlServer <database file> [--port N] [--schema file.sql]");
            return 2;
        }
        bool isNew = !File.Exists(database);
        var engine = new Engine(database);
        if (isNew && schema != null)
            engine.Execute(File.ReadAllText(schema), new Dictionary<string, object>());
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, database {database}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            client.NoDelay = true;
            new Thread(() => new TdsSession(client, engine).Run()) { IsBackground = true }.Start();
        }
    }
}
