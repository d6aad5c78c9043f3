// Plays the COM client's part: Client.exe HOST PORT USER PASSWORD
using System;

class Program
{
    static void Main(string[] args)
    {
        // Needs four arguments, or indexing args throws IndexOutOfRangeException; leaving the
        // using block disposes the server object, which closes its channel.
        using (KNmGafilBD.KNmGafil server = new KNmGafilBD.KNmGafil())
        {
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + string.Join(",", (object[])dataOut) + " " + error);
            // A nonzero code means the login was refused, and the application server faults other
            // calls on a session without a login, so the example stops.
            if (login != 0)
                return;
            Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
            int recsOut;
            object parameters = args[2];
            object ownerData = "";
            // The user name is the only query parameter, passed as a single value rather than an
            // array, and ref lets the call replace it afterwards.
            object records = server.AS_GetRecords("dspUsuarios", 10, out recsOut, 0, "select * from usuarios where codigo = :codigo", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + records + " RecsOut=" + recsOut);
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            int result = server.EjecutarSQL(new object[] { "update usuarios set ultimo_ingreso = sysdate", args[2] }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(",", (object[])dataOut) + " " + error);
        }
    }
}
