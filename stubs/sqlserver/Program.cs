// SQL Server stand-in: entry point. Listens on 127.0.0.1:<port> (default 14330) and hands every session to MariaDB.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
  internal static class Program
  {
    private static void Main(string[] args)
    {
      int puerto = args.Length > 0 ? int.Parse(args[0]) : 14330;
      if (args.Length > 1) TdsConexion.CadenaMariaDb = args[1];
      var escucha = new TcpListener(IPAddress.Loopback, puerto);
      escucha.Start();
      Console.WriteLine("SQL Server stand-in (TDS 7.4) on 127.0.0.1:" + puerto);
      while (true)
      {
        var cliente = escucha.AcceptTcpClient();
        new Thread(() => new TdsConexion(cliente).Correr()) { IsBackground = true }.Start();
      }
    }
  }
}
