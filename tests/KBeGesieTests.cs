/*
 * Starts one BackendService host per test class on a free loopback port and runs KBeGesie against
 * it in the same process, with the console captured so tests can read the line the back end writes
 * for each call it receives. Each test builds its own KBeGesie objects, and they are disposed
 * after that test. Restart drops every open session, which is how tests make a connection fail.
 * The tests check how arguments are converted before sending (DBNull, null text, a params value
 * that is not an array), how faults and connection failures turn into COMException messages, and
 * how a lost session is reconnected and its login replayed, except for update calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Backend;
using KBeGesieBD;
using Xunit;

public class BackendFixture : IDisposable
{
    public readonly int Port;
    public ServiceHost Host;
    public readonly StringWriter Log = new StringWriter();

    public BackendFixture()
    {
        // Binding port 0 lets the system pick a free port; the listener is stopped at once so the
        // service host can take that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Console.SetOut replaces the process-wide writer, so every line BackendService logs from
        // here on goes into Log, which LastLogLine reads.
        Console.SetOut(Log);
        Host = BackendService.Open(Port);
    }

    /// <summary>
    /// Closing the host ends all of its server sessions, so a client's next call on its old channel
    /// fails; sessions on the reopened host start logged out.
    /// </summary>
    public void Restart()
    {
        Host.Close();
        Host = BackendService.Open(Port);
    }

    public void Dispose()
    {
        Host.Close();
    }
}

public class KBeGesieTests : IClassFixture<BackendFixture>, IDisposable
{
    private readonly BackendFixture backend;
    /// <summary>
    /// Every object made by Open is kept here so Dispose, which xUnit calls after each test, closes
    /// its channel.
    /// </summary>
    private readonly List<KBeGesie> opened = new List<KBeGesie>();

    public KBeGesieTests(BackendFixture backend)
    {
        this.backend = backend;
    }

    public void Dispose()
    {
        opened.ForEach(kbe => kbe.Dispose());
    }

    private KBeGesie Open()
    {
        KBeGesie kbe = new KBeGesie();
        opened.Add(kbe);
        kbe.Set_Appserver("localhost", backend.Port.ToString());
        return kbe;
    }

    /// <summary>
    /// The login reply is ignored, so Connect("") returns an object whose login was refused.
    /// </summary>
    private KBeGesie Connect(string user = "ana")
    {
        KBeGesie kbe = Open();
        object dataOut;
        string error;
        kbe.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error);
        return kbe;
    }

    private string LastLogLine()
    {
        // TrimEnd drops the final newline so the last element is the latest call; the second
        // TrimEnd removes a carriage return that Windows line endings leave after splitting on
        // '\n'.
        string[] lines = backend.Log.ToString().TrimEnd().Split('\n');
        return lines[lines.Length - 1].TrimEnd();
    }

    [Fact]
    public void SetAppserver_OpensANewSession()
    {
        KBeGesie kbe = Connect();
        // Setting the app server again on a logged-in object opens a new session that has not
        // logged in, so the next call faults.
        kbe.Set_Appserver("localhost", backend.Port.ToString());
        COMException e = Assert.Throws<COMException>(() => kbe.BuscarFechaServidor());
        Assert.Equal("BuscarFechaServidor: the session has not logged in", e.Message);
    }

    [Fact]
    public void ProgramLogin_ReturnsTheReplyDataAndErrorText()
    {
        KBeGesie kbe = Open();
        object dataOut;
        string error;
        Assert.Equal(0, kbe.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, dataOut);
        Assert.Equal("", error);

        // With an empty user the back end answers 1 and puts its reason in the error text.
        Assert.Equal(1, kbe.ProgramLogin(new object[] { "" }, out dataOut, out error));
        Assert.Equal("No user was given", error);
    }

    [Fact]
    public void ProgramLogin_ConnectionFailure_IsReplyOneWithTheMessage()
    {
        KBeGesie kbe = Connect();
        // After Restart the channel is dead; ProgramLogin reports this as reply 1 with dataOut 0
        // and the failure text in error, instead of throwing.
        backend.Restart();
        object dataOut;
        string error;
        Assert.Equal(1, kbe.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.False(string.IsNullOrEmpty(error));
    }

    [Fact]
    public void AS_GetRecords_SendsTheRequestAndResetsParams()
    {
        int recsOut;
        object parameters = new object[] { "a", 1 }, ownerData = null;
        object records = Connect().AS_GetRecords("Clientes", -1, out recsOut, 0, "select", ref parameters, ref ownerData);
        // The back end answers with its log line, so the expected text shows what it received:
        // ["a", 1] arrived as Params, giving recsOut 2, while the caller's parameters come back as
        // an empty text.
        Assert.Equal("AS_GetRecords(\"Clientes\", -1, 0, \"select\", [\"a\", 1], null)", records);
        Assert.Equal(2, recsOut);
        Assert.Equal("", parameters);
    }

    [Fact]
    public void AS_GetRecords_ConvertsParamsAndCommandText()
    {
        KBeGesie kbe = Connect();
        int recsOut;
        object parameters = DBNull.Value, ownerData = null;
        // DBNull parameters are sent as one empty text and a null command text as ""; a plain 7
        // below is wrapped into [7], so recsOut, the length of the array the back end received, is
        // 1.
        Assert.Equal("AS_GetRecords(\"P\", -1, 0, \"\", [\"\"], null)", kbe.AS_GetRecords("P", -1, out recsOut, 0, null, ref parameters, ref ownerData));
        Assert.Equal("", parameters);
        parameters = 7;
        Assert.Equal("AS_GetRecords(\"P\", -1, 0, \"c\", [7], null)", kbe.AS_GetRecords("P", -1, out recsOut, 0, "c", ref parameters, ref ownerData));
        Assert.Equal(1, recsOut);
    }

    [Fact]
    public void AS_ApplyUpdates_NullAnswerBecomesDBNull()
    {
        int errorCount;
        object ownerData = null;
        // The back end returns null here, and the caller receives DBNull.Value instead.
        Assert.Equal(DBNull.Value, Connect().AS_ApplyUpdates("Clientes", new byte[] { 1, 2 }, 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
    }

    [Fact]
    public void AS_DataRequest_SendsTheData()
    {
        Assert.Equal("AS_DataRequest(\"Clientes\", [\"x\", 2])", Connect().AS_DataRequest("Clientes", new object[] { "x", 2 }));
    }

    [Fact]
    public void DBNullData_IsSentAsOneEmptyText()
    {
        KBeGesie kbe = Connect();
        // DBNull data is sent as an array holding one empty text; Generic echoes that array back
        // and its length, 1, is the reply.
        Assert.Equal("AS_DataRequest(\"Clientes\", [\"\"])", kbe.AS_DataRequest("Clientes", DBNull.Value));
        object dataOut;
        Assert.Equal(1, kbe.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
    }

    [Fact]
    public void AS_GetProviderNames_AnswersTheService()
    {
        Assert.Equal("AS_GetProviderNames()", Connect().AS_GetProviderNames());
    }

    [Fact]
    public void AS_GetParams_SendsTheProvider()
    {
        object ownerData = "o";
        Assert.Equal("AS_GetParams(\"Clientes\", \"o\")", Connect().AS_GetParams("Clientes", ref ownerData));
    }

    [Fact]
    public void AS_RowRequest_SendsTheRow()
    {
        object ownerData = null;
        Assert.Equal("AS_RowRequest(\"Clientes\", \"r\", 3, null)", Connect().AS_RowRequest("Clientes", "r", 3, ref ownerData));
    }

    [Fact]
    public void AS_Execute_ReturnsParamsAndOwnerData()
    {
        object parameters = "p", ownerData = null;
        Connect().AS_Execute("Clientes", "update", ref parameters, ref ownerData);
        Assert.Equal("p", parameters);
        Assert.Equal("AS_Execute(\"Clientes\", \"update\", \"p\", null)", ownerData);
    }

    [Fact]
    public void Generic_ReturnsReplyAndData()
    {
        object dataOut;
        Assert.Equal(2, Connect().Generic(new object[] { "a", 5 }, out dataOut));
        Assert.Equal(new object[] { "a", 5 }, dataOut);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsTheServersDate()
    {
        Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_SendsTheProgramCode()
    {
        Connect().ActualizarSalidas("P01");
        // ActualizarSalidas returns nothing, so the captured log is the only way to see what
        // arrived.
        Assert.Equal("ActualizarSalidas(\"P01\")", LastLogLine());
    }

    [Fact]
    public void BuscarPathProgramaArreglo_ReturnsTheServicesArray()
    {
        object dataOut;
        Connect().BuscarPathProgramaArreglo(new object[] { "P01" }, "x", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "P01", "x", "A", "ana" }, dataOut);
    }

    [Fact]
    public void GenerarRMT_ReturnsTheReply()
    {
        Assert.Equal(3, Connect().GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void AsignaEmpresa_SendsTheArray()
    {
        Connect().AsignaEmpresa(new object[] { "E1" });
        Assert.Equal("AsignaEmpresa([\"E1\"])", LastLogLine());
    }

    [Fact]
    public void EjecutarSQL_ReturnsReplyDataAndError()
    {
        object dataOut;
        string error;
        Assert.Equal(1, Connect().EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void Dispose_ClosesTheChannel()
    {
        KBeGesie kbe = Connect();
        kbe.Dispose();
        // After Dispose the channel is closed, so a later call throws COMException.
        Assert.Throws<COMException>(() => kbe.GenerarRMT(new object[] { 1 }));
    }

    [Fact]
    public void ServiceFaults_ComeBackWithTheFaultsMessage()
    {
        KBeGesie kbe = Connect();
        int recsOut;
        object parameters = "a", ownerData = null;
        // The three calls break the back end's checks in turn: an empty first argument, an empty
        // array and an empty text; each fault's reason comes back as the COMException message.
        Assert.Equal("AS_GetRecords: an empty argument was given",
            Assert.Throws<COMException>(() => kbe.AS_GetRecords("", -1, out recsOut, 0, "", ref parameters, ref ownerData)).Message);
        object dataOut;
        string error;
        Assert.Equal("EjecutarSQL: an empty argument was given",
            Assert.Throws<COMException>(() => kbe.EjecutarSQL(new object[0], out dataOut, out error)).Message);
        Assert.Equal("ActualizarSalidas: an empty argument was given",
            Assert.Throws<COMException>(() => kbe.ActualizarSalidas("")).Message);
    }

    [Fact]
    public void LostSession_ReconnectsReplaysTheLoginAndAnswers()
    {
        KBeGesie kbe = Connect();
        // The next call finds its session gone; KBeGesie reconnects, replays the earlier login and
        // sends the call again, so it succeeds on the new session.
        backend.Restart();
        int recsOut;
        object parameters = "a", ownerData = null;
        Assert.Equal("AS_GetRecords(\"P\", -1, 0, \"c\", [\"a\"], null)", kbe.AS_GetRecords("P", -1, out recsOut, 0, "c", ref parameters, ref ownerData));
    }

    [Fact]
    public void TimedOutUpdates_AreReportedAndNotSentAgain()
    {
        KBeGesie kbe = Connect();
        backend.Restart();
        int errorCount;
        object ownerData = null;
        // An update interrupted by a lost session is not sent again; it fails with a message
        // containing this text, and a second object below repeats the check for EjecutarSQL.
        Assert.Contains("El tiempo de inactividad",
            Assert.Throws<COMException>(() => kbe.AS_ApplyUpdates("Clientes", new byte[] { 1 }, 0, out errorCount, ref ownerData)).Message);
        kbe = Connect();
        backend.Restart();
        object dataOut;
        string error;
        Assert.Contains("El tiempo de inactividad",
            Assert.Throws<COMException>(() => kbe.EjecutarSQL(new object[] { "update t" }, out dataOut, out error)).Message);
    }

    [Fact]
    public void ReplayedLoginRefused_RaisesTheBackEndsError()
    {
        // Connect("") keeps a refused login; when that login is replayed after Restart and refused
        // again, the back end's error text becomes the COMException message.
        KBeGesie kbe = Connect("");
        backend.Restart();
        int recsOut;
        object parameters = "a", ownerData = null;
        Assert.Equal("No user was given",
            Assert.Throws<COMException>(() => kbe.AS_GetRecords("P", -1, out recsOut, 0, "c", ref parameters, ref ownerData)).Message);
    }
}
