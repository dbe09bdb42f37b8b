// Plays the Delphi client's part: creates KBeGencp and calls it as the client would through COM.
// Arguments: host port user password
using System;
using KBeGencpBD;

/// <summary>
/// ProgramLogin returns 0 on success; any other value means failure, with the reason in error, and
/// the program then exits with 1.
/// </summary>
class Program
{
    static int Main(string[] args)
    {
        KBeGencp server = new KBeGencp();
        server.Set_Appserver(args[0], args[1]);
        object login;
        string error;
        if (server.ProgramLogin(new object[] { args[2], args[3] }, out login, out error) != 0)
        {
            Console.WriteLine("Login failed: " + error);
            return 1;
        }
        Console.WriteLine("Logged in as " + ((object[])login)[0]);
        server.AsignaEmpresa(new object[] { "01" });

        object ownerData = null;
        int errors;
        server.AS_ApplyUpdates("Empleados", "1001 Ana Pérez", 0, out errors, ref ownerData);
        Console.WriteLine("AS_ApplyUpdates: wrote \"1001 Ana Pérez\", " + errors + " errors");

        object parameters = DBNull.Value;
        int count;
        // A count of -1 asks for every record, and count receives how many came back.
        object records = server.AS_GetRecords("Empleados", -1, out count, 0, null, ref parameters, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + count + " records:\n" + records);

        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        server.Dispose();
        return 0;
    }
}
