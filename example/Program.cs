// Plays the COM caller of KNmPrdju against the application service at the host and port given.
using System;
using KNmPrdjuBD;

class Program
{
    static void Main(string[] args)
    {
        KNmPrdju server = new KNmPrdju();
        // args[0] is the host and args[1] the port, and both must be given.
        server.Set_Appserver(args[0], args[1]);

        object login; string error;
        int result = server.ProgramLogin(new object[] { "ana", "secret" }, out login, out error);
        Console.WriteLine("ProgramLogin: " + result + " [" + string.Join(", ", (object[])login) + "] " + error);
        // AppService refuses every call except ProgramLogin and BuscarFechaServidor until a user
        // has logged in, so the login has to come first.
        server.AsignaEmpresa(new object[] { "ACME" });

        object owner = null; int errors;
        foreach (string record in new[] { "1;Ana Perez", "2;Luis Gomez" })
        {
            // The same owner object is passed by ref to every provider call.
            object applied = server.AS_ApplyUpdates("clients", record, 0, out errors, ref owner);
            Console.WriteLine("AS_ApplyUpdates: " + (applied is DBNull ? "DBNull" : applied) + ", " + errors + " errors");
        }
        object parameters = DBNull.Value; int count;
        // A Count of -1 returns every record, which here means the two just applied.
        object records = server.AS_GetRecords("clients", -1, out count, 0, null, ref parameters, ref owner);
        Console.WriteLine("AS_GetRecords: " + count + " records\n" + records);

        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

        object output;
        server.Procesar(new object[] { "payroll" }, out output, out error);
        Console.WriteLine("Procesar: " + string.Join(", ", (object[])output));
        int progress = 0;
        // Against AppService each Progreso adds 50, capped at 100, so this loop prints 50% and
        // then 100%.
        while (progress < 100)
        {
            progress = server.Progreso(new object[] { "payroll" }, out output, out error);
            Console.WriteLine("Progreso: " + progress + "%");
        }
        server.Dispose();
    }
}
