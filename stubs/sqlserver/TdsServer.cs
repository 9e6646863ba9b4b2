// SQL Server stand-in: one TCP connection (PRELOGIN, then plain TDS or MARS sessions over SMP), sharing one MariaDB link.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using MySqlConnector;

namespace SqlServerStandIn
{
  /// <summary>Where a session reads its TDS packets from and writes them to.</summary>
  internal abstract class Canal
  {
    public abstract byte[] LeerPaquete();
    public abstract void Escribir(byte[] paquete);
  }

  internal sealed class TdsConexion
  {
    public static string CadenaMariaDb = "Server=127.0.0.1;Port=33306;User ID=sa;Password=sa";
    private readonly TcpClient cliente;
    private Stream red;
    private readonly object escritura = new object();
    private int pendiente = -1;
    private readonly Dictionary<int, CanalSmp> sesiones = new Dictionary<int, CanalSmp>();

    public MySqlConnection Db;
    public readonly object DbLock = new object();
    public string BaseLogin, BaseActual;
    public long IdTransaccion;
    private long siguienteTx;
    public int TamPaquete = 4096;
    public bool Mars;

    public TdsConexion(TcpClient c) { cliente = c; }

    public void Correr()
    {
      try
      {
        cliente.NoDelay = true;
        red = cliente.GetStream();
        byte[] pre = LeerCrudo();
        if (pre == null) return;
        var sesion = new TdsSesion(this, null);
        sesion.PreLogin(pre, EscribirCrudo);
        new TdsSesion(this, new CanalCrudo(this)).Correr();
        if (pendiente == 0x53) LeerSmp();
      }
      catch (IOException) { }
      catch (ObjectDisposedException) { }
      catch (Exception ex) { Console.Error.WriteLine("conexion: " + ex); }
      finally
      {
        lock (sesiones) foreach (var s in sesiones.Values) s.Cola.Add(null);
        lock (DbLock) { try { Db?.Dispose(); } catch { } Db = null; }
        cliente.Close();
      }
    }

    public long NuevaTransaccion() => IdTransaccion = Interlocked.Increment(ref siguienteTx) + 0x1000;

    private void Leer(byte[] b, int off, int n)
    {
      if (n > 0 && pendiente >= 0) { b[off++] = (byte)pendiente; pendiente = -1; n--; }
      while (n > 0) { int r = red.Read(b, off, n); if (r <= 0) throw new IOException("cerrada"); off += r; n -= r; }
    }

    private byte[] LeerCrudo()
    {
      var h = new byte[8];
      try { Leer(h, 0, 8); } catch (IOException) { return null; }
      int len = (h[2] << 8) | h[3];
      var p = new byte[len];
      Buffer.BlockCopy(h, 0, p, 0, 8);
      Leer(p, 8, len - 8);
      return p;
    }

    private void EscribirCrudo(byte[] p) { lock (escritura) { red.Write(p, 0, p.Length); red.Flush(); } }

    private sealed class CanalCrudo : Canal
    {
      private readonly TdsConexion c;
      public CanalCrudo(TdsConexion c) { this.c = c; }
      public override byte[] LeerPaquete()
      {
        if (c.pendiente < 0) { c.pendiente = c.red.ReadByte(); if (c.pendiente < 0) return null; }
        return c.pendiente == 0x53 ? null : c.LeerCrudo();
      }
      public override void Escribir(byte[] p) => c.EscribirCrudo(p);
    }

    // SMP (session multiplexing): 16-byte header: SMID 0x53, flags (SYN 1, ACK 2, FIN 4, DATA 8), SID, length, seqnum, window.
    private sealed class CanalSmp : Canal
    {
      public readonly BlockingCollection<byte[]> Cola = new BlockingCollection<byte[]>();
      private readonly TdsConexion c;
      public readonly int Sid;
      public int Recibidos, VentanaAnunciada = 4;
      private int secuencia;
      private byte[] actual; private int pos;
      public CanalSmp(TdsConexion c, int sid) { this.c = c; Sid = sid; }

      private bool Leer(byte[] b, int off, int n)
      {
        while (n > 0)
        {
          if (actual == null || pos >= actual.Length) { actual = Cola.Take(); pos = 0; if (actual == null) { Cola.Add(null); return false; } }
          int k = Math.Min(n, actual.Length - pos);
          Buffer.BlockCopy(actual, pos, b, off, k); pos += k; off += k; n -= k;
        }
        return true;
      }

      public override byte[] LeerPaquete()
      {
        var h = new byte[8];
        if (!Leer(h, 0, 8)) return null;
        int len = (h[2] << 8) | h[3];
        var p = new byte[len];
        Buffer.BlockCopy(h, 0, p, 0, 8);
        return Leer(p, 8, len - 8) ? p : null;
      }

      public override void Escribir(byte[] p) => c.EnviarSmp(this, 0x08, p);
      public int Secuencia(bool avanza) => avanza ? secuencia++ : secuencia - 1;
    }

    private void EnviarSmp(CanalSmp s, byte flags, byte[] datos)
    {
      lock (escritura)
      {
        int len = 16 + (datos?.Length ?? 0);
        var h = new byte[len];
        h[0] = 0x53; h[1] = flags;
        BitConverter.GetBytes((ushort)s.Sid).CopyTo(h, 2);
        BitConverter.GetBytes(len).CopyTo(h, 4);
        BitConverter.GetBytes(s.Secuencia(flags == 0x08)).CopyTo(h, 8);
        lock (s) { s.VentanaAnunciada = s.Recibidos + 16; BitConverter.GetBytes(s.VentanaAnunciada).CopyTo(h, 12); }
        if (datos != null) Buffer.BlockCopy(datos, 0, h, 16, datos.Length);
        red.Write(h, 0, len); red.Flush();
      }
    }

    private void LeerSmp()
    {
      Mars = true;
      var h = new byte[16];
      while (true)
      {
        try { Leer(h, 0, 16); } catch (IOException) { return; }
        byte flags = h[1];
        // The client's SMP sequence number and window are never read, so this stub sends without
        // waiting for the receive window the client advertises, which SMP requires a sender to
        // respect.
        int sid = BitConverter.ToUInt16(h, 2), len = BitConverter.ToInt32(h, 4);
        var datos = new byte[len - 16];
        Leer(datos, 0, datos.Length);
        CanalSmp s;
        lock (sesiones) sesiones.TryGetValue(sid, out s);
        if ((flags & 0x01) != 0)
        {
          s = new CanalSmp(this, sid);
          lock (sesiones) sesiones[sid] = s;
          // Each SYN gets its own session thread, but every session shares the one MariaDB
          // connection and its transaction state under DbLock.
          var hilo = new Thread(() => { try { new TdsSesion(this, s).Correr(); } catch (Exception ex) { Console.Error.WriteLine("sesion: " + ex.Message); } }) { IsBackground = true };
          hilo.Start();
        }
        else if ((flags & 0x04) != 0 && s != null)
        {
          s.Cola.Add(null);
          lock (sesiones) sesiones.Remove(sid);
          EnviarSmp(s, 0x04, null);
        }
        else if ((flags & 0x08) != 0 && s != null)
        {
          bool ack;
          lock (s) { s.Recibidos++; ack = s.Recibidos + 8 > s.VentanaAnunciada; }
          s.Cola.Add(datos);
          if (ack) EnviarSmp(s, 0x02, null);
        }
      }
    }
  }
}
