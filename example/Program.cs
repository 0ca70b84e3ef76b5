// Does the desktop application's part: creates KBeGesie by its ProgId and drives it as its app server.
using System;
using System.Runtime.InteropServices;
using KBeGesieBD;
using Midas;

class Program
{
    static int Main(string[] args)
    {
        // Creating the object by its ProgId needs the KBeGesieBD COM server registered on the
        // machine; the one object is then used through both of its interfaces.
        object server = Microsoft.VisualBasic.Interaction.CreateObject("KBeGesieBD.KBeGesie");
        IKBeGesie kbe = (IKBeGesie)server;
        IAppServer appServer = (IAppServer)server;
        try
        {
            // Needs at least six arguments: host, port, two login values, provider name and
            // command text; fewer throw IndexOutOfRangeException, which the catch below does not
            // take.
            kbe.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int reply = kbe.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + reply + " " + error);
            if (reply != 0)
                return 1;
            Console.WriteLine("BuscarFechaServidor: " + kbe.BuscarFechaServidor());
            Console.WriteLine("AS_GetProviderNames: " + appServer.AS_GetProviderNames());
            int recsOut;
            // Both values are passed by reference, so the server may replace them before records
            // and recsOut are printed.
            object parameters = DBNull.Value, ownerData = null;
            object records = appServer.AS_GetRecords(args[4], -1, out recsOut, 0, args[5], ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + records + " (" + recsOut + ")");
            return 0;
        }
        catch (COMException e)
        {
            Console.WriteLine(e.Message);
            return 1;
        }
        finally
        {
            ((IDisposable)server).Dispose();
        }
    }
}
