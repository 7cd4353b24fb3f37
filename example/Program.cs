// Does a COM client's part: where a client creates the class by its ProgID, this creates it directly.
// Usage: dotnet run --project example -- HOST PORT USER
using System;
using Ledger.Bridge;
using Midas;

var bridge = new AppServerBridge();
bridge.Set_Appserver(args[0], args[1]);
if (bridge.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "" }, out object login, out string error) == 1 || login is not object[] user)
{
    Console.WriteLine("Login failed: " + error);
    return;
}
Console.WriteLine("Logged in as " + user[0]);

IAppServer appServer = bridge;
object owner = null;
object delta = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
appServer.AS_ApplyUpdates("customers", delta, 0, out int errors, ref owner);
Console.WriteLine("AS_ApplyUpdates: " + errors + " errors");
object parameters = DBNull.Value;
var rows = (object[])appServer.AS_GetRecords("customers", -1, out int count, 0, "", ref parameters, ref owner);
Console.WriteLine("AS_GetRecords: " + count + " rows");
foreach (object[] row in rows)
    Console.WriteLine("  " + string.Join(", ", row));

bridge.EjecutarSQL(new object[] { "UPDATE customers SET active = 1" }, out object sqlOut, out error);
Console.WriteLine("EjecutarSQL: statement " + ((object[])sqlOut)[0]);
Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
bridge.Dispose();
