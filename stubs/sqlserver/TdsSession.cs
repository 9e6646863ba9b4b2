// SQL Server stand-in: one TDS session (login, SQL batches, RPC, transactions, bulk load) executed on MariaDB.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStandIn
{
  internal sealed class Resultado
  {
    public List<Col> Cols;
    public List<object[]> Filas;
    public long Cuenta = -1;
  }

  internal sealed class ErrorSql : Exception
  {
    public int Numero;
    public ErrorSql(int numero, string mensaje) : base(mensaje) { Numero = numero; }
  }

  internal sealed class TdsSesion
  {
    private readonly TdsConexion c;
    private readonly Canal canal;
    private MemoryStream buf = new MemoryStream();
    private BinaryWriter w;
    private string bulkTabla;

    public TdsSesion(TdsConexion c, Canal canal) { this.c = c; this.canal = canal; w = new BinaryWriter(buf, Encoding.Unicode); }

    public void Correr()
    {
      while (true)
      {
        var p = canal.LeerPaquete();
        if (p == null) return;
        byte tipo = p[0], estado = p[1];
        var ms = new MemoryStream();
        ms.Write(p, 8, p.Length - 8);
        while ((p[1] & 0x01) == 0) { p = canal.LeerPaquete(); if (p == null) return; ms.Write(p, 8, p.Length - 8); }
        var datos = ms.ToArray();
        try
        {
          if ((estado & 0x08) != 0) Reiniciar();
          switch (tipo)
          {
            case 0x10: Login(datos); break;
            case 0x01: Lote(datos); break;
            case 0x03: Rpc(datos); break;
            case 0x0E: Transaccion(datos); break;
            case 0x07: CargaMasiva(datos); break;
            case 0x06: Done(0xFD, 0x20, 0); break;
            case 0x12: PreLogin(p, canal.Escribir); continue;
            default: Error(new ErrorSql(50000, "Tipo de mensaje TDS no soportado: " + tipo)); Done(0xFD, 0x02, 0); break;
          }
        }
        catch (Exception ex) when (!(ex is IOException))
        {
          buf.SetLength(0);
          Error(ex);
          Done(tipo == 0x03 ? (byte)0xFE : (byte)0xFD, 0x02, 0);
        }
        Enviar(canal.Escribir);
      }
    }

    #region Envío
    private void Enviar(Action<byte[]> salida)
    {
      var d = buf.ToArray();
      buf.SetLength(0);
      int max = (c.Mars ? c.TamPaquete - 16 : c.TamPaquete) - 8, off = 0;
      do
      {
        int n = Math.Min(max, d.Length - off);
        var p = new byte[n + 8];
        // Every response packet carries packet id 1 and a zero SPID, unlike SQL Server, which
        // numbers packets in sequence and reports the session's SPID.
        p[0] = 0x04; p[1] = (byte)(off + n >= d.Length ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = 1;
        Buffer.BlockCopy(d, off, p, 8, n);
        salida(p);
        off += n;
      } while (off < d.Length);
    }

    private void BVarchar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

    private void Done(byte token, ushort estado, long filas, ushort orden = 0)
    {
      w.Write(token); w.Write(estado); w.Write(orden); w.Write(filas);
    }

    private void EnvChange(byte tipo, string nuevo, string viejo)
    {
      var n = Encoding.Unicode.GetBytes(nuevo); var v = Encoding.Unicode.GetBytes(viejo);
      w.Write((byte)0xE3); w.Write((ushort)(3 + n.Length + v.Length)); w.Write(tipo);
      w.Write((byte)nuevo.Length); w.Write(n); w.Write((byte)viejo.Length); w.Write(v);
    }

    private void EnvChangeBytes(byte tipo, byte[] nuevo, byte[] viejo)
    {
      w.Write((byte)0xE3); w.Write((ushort)(3 + nuevo.Length + viejo.Length)); w.Write(tipo);
      w.Write((byte)nuevo.Length); w.Write(nuevo); w.Write((byte)viejo.Length); w.Write(viejo);
    }

    private void Error(Exception ex)
    {
      int numero = 50000;
      if (ex is ErrorSql e) numero = e.Numero;
      else if (ex is MySqlException m)
        numero = m.Number == 1062 ? 2627 : m.Number == 1146 ? 208 : m.Number == 1054 ? 207 : m.Number == 1064 ? 102 : m.Number == 1305 ? 2812 : m.Number == 1451 || m.Number == 1452 ? 547 : 50000;
      else Console.Error.WriteLine("error: " + ex);
      string msg = ex.Message;
      if (msg.Length > 4000) msg = msg.Substring(0, 4000);
      var t = new MemoryStream(); var tw = new BinaryWriter(t, Encoding.Unicode);
      tw.Write(numero); tw.Write((byte)1); tw.Write((byte)16);
      tw.Write((ushort)msg.Length); tw.Write(Encoding.Unicode.GetBytes(msg));
      tw.Write((byte)8); tw.Write(Encoding.Unicode.GetBytes("BRAMELIX")); tw.Write((byte)0); tw.Write(1);
      w.Write((byte)0xAA); w.Write((ushort)t.Length); w.Write(t.ToArray());
    }

    private void ColMetadata(List<Col> cols)
    {
      w.Write((byte)0x81); w.Write((ushort)cols.Count);
      foreach (var col in cols) { w.Write(0); w.Write(col.Flags); col.EscribirTipo(w); BVarchar(col.Nombre.Length > 128 ? col.Nombre.Substring(0, 128) : col.Nombre); }
    }

    /// <summary>Writes result sets (COLMETADATA, ROW, DONE) and row counts.</summary>
    private void Resultados(List<Resultado> rs, byte token, bool final)
    {
      for (int i = 0; i < rs.Count; i++)
      {
        var r = rs[i];
        bool ultimo = final && i == rs.Count - 1;
        if (r.Cols != null)
        {
          ColMetadata(r.Cols);
          foreach (var f in r.Filas) { w.Write((byte)0xD1); for (int k = 0; k < r.Cols.Count; k++) r.Cols[k].EscribirValor(w, f[k]); }
          Done(token, (ushort)(0x10 | (ultimo ? 0 : 1)), r.Filas.Count, 0xC1);
        }
        else Done(token, (ushort)(0x10 | (ultimo ? 0 : 1)), r.Cuenta < 0 ? 0 : r.Cuenta);
      }
      if (final && rs.Count == 0) Done(token, 0, 0);
    }
    #endregion

    #region PRELOGIN y LOGIN7
    public void PreLogin(byte[] paquete, Action<byte[]> salida)
    {
      bool mars = false;
      var d = paquete.Skip(8).ToArray();
      for (int i = 0; i < d.Length && d[i] != 0xFF; i += 5)
      {
        int off = (d[i + 1] << 8) | d[i + 2], len = (d[i + 3] << 8) | d[i + 4];
        if (d[i] == 4 && len > 0 && off < d.Length) mars = d[off] == 1;
      }
      c.Mars = false;
      var opciones = new List<byte[]> { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { (byte)(mars ? 1 : 0) } };
      int cab = opciones.Count * 5 + 1, pos = cab;
      for (int i = 0; i < opciones.Count; i++)
      {
        w.Write((byte)i); w.Write((byte)(pos >> 8)); w.Write((byte)pos); w.Write((byte)0); w.Write((byte)opciones[i].Length);
        pos += opciones[i].Length;
      }
      w.Write((byte)0xFF);
      foreach (var o in opciones) w.Write(o);
      Enviar(salida);
    }

    private void Login(byte[] d)
    {
      // Only the packet size and database fields of LOGIN7 are read. The user name and password
      // are ignored, so any login succeeds while MariaDB is reachable, unlike SQL Server, which
      // authenticates.
      string Campo(int ib) { int off = BitConverter.ToUInt16(d, ib), n = BitConverter.ToUInt16(d, ib + 2); return Encoding.Unicode.GetString(d, off, n * 2); }
      int paquete = BitConverter.ToInt32(d, 8);
      string db = Campo(68);
      if (string.IsNullOrEmpty(db)) db = "BrameLix";
      lock (c.DbLock)
      {
        if (c.Db == null)
        {
          var b = new MySqlConnectionStringBuilder(TdsConexion.CadenaMariaDb)
          {
            Database = db, AllowUserVariables = true, Pooling = false, GuidFormat = MySqlGuidFormat.None, ConvertZeroDateTime = true,
            DefaultCommandTimeout = 0, CharacterSet = "utf8mb4", AllowPublicKeyRetrieval = true, SslMode = MySqlSslMode.None
          };
          try { c.Db = new MySqlConnection(b.ConnectionString); c.Db.Open(); }
          catch (MySqlException ex)
          {
            c.Db = null;
            Error(new ErrorSql(4060, "Cannot open database \"" + db + "\" requested by the login. The login failed. (" + ex.Message + ")"));
            Done(0xFD, 0x02, 0);
            return;
          }
        }
      }
      c.BaseLogin = c.BaseActual = db;
      if (paquete >= 512 && paquete <= 32767) c.TamPaquete = paquete;
      EnvChange(1, db, "master");
      EnvChangeBytes(7, Col.CollationDefault, new byte[0]);
      EnvChange(2, "us_english", "");
      EnvChange(4, c.TamPaquete.ToString(CultureInfo.InvariantCulture), "4096");
      var prog = Encoding.Unicode.GetBytes("Microsoft SQL Server");
      w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + prog.Length + 4)); w.Write((byte)1);
      w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); w.Write((byte)(prog.Length / 2)); w.Write(prog);
      w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
      Done(0xFD, 0, 0);
    }

    private void Reiniciar()
    {
      lock (c.DbLock)
      {
        if (c.IdTransaccion != 0) { Ejecutar("ROLLBACK"); c.IdTransaccion = 0; }
        if (c.BaseActual != c.BaseLogin) { Ejecutar("USE `" + c.BaseLogin + "`"); c.BaseActual = c.BaseLogin; }
      }
      EnvChangeBytes(18, new byte[0], new byte[0]);
    }
    #endregion

    #region Ejecución en MariaDB
    private static BinaryReader SaltarCabeceras(byte[] d)
    {
      var r = new BinaryReader(new MemoryStream(d), Encoding.Unicode);
      // The ALL_HEADERS block is skipped unread, so a transaction descriptor sent with a request
      // has no effect here.
      if (d.Length >= 4) { int total = BitConverter.ToInt32(d, 0); if (total >= 4 && total <= d.Length && total < 1000) r.BaseStream.Position = total; }
      return r;
    }

    private List<Resultado> Ejecutar(params string[] sentencias) => Ejecutar((IEnumerable<string>)sentencias);

    private List<Resultado> Ejecutar(IEnumerable<string> sentencias)
    {
      var rs = new List<Resultado>();
      if (c.Db == null) throw new ErrorSql(50000, "Sesión sin base de datos");
      foreach (var s in sentencias)
      {
        using (var cmd = c.Db.CreateCommand())
        {
          cmd.CommandText = s; cmd.CommandTimeout = 0;
          if (Traza) Console.Error.WriteLine("sql: " + s);
          try { Leer(cmd, rs); }
          catch (MySqlException ex) { Console.Error.WriteLine("error: " + ex.Message + " | " + (s.Length > 400 ? s.Substring(0, 400) + "..." : s)); throw; }
        }
      }
      return rs;
    }

    private static readonly bool Traza = Environment.GetEnvironmentVariable("TDS_TRAZA") == "1";

    private static void Leer(MySqlCommand cmd, List<Resultado> rs)
    {
      using (var rd = cmd.ExecuteReader())
      {
        int previos = 0;
        do
        {
          if (rd.FieldCount > 0) rs.Add(Leer(rd));
          else { int total = Math.Max(rd.RecordsAffected, 0); rs.Add(new Resultado { Cuenta = total - previos }); previos = total; }
        } while (rd.NextResult());
      }
    }

    private static Resultado Leer(MySqlDataReader rd)
    {
      var esquema = rd.GetSchemaTable();
      int n = rd.FieldCount;
      var filas = new List<object[]>();
      while (rd.Read()) { var f = new object[n]; for (int i = 0; i < n; i++) { try { f[i] = rd.GetValue(i); } catch (InvalidCastException) { f[i] = DBNull.Value; } } filas.Add(f); }
      var cols = new List<Col>();
      for (int i = 0; i < n; i++)
      {
        DataRow e = esquema.Rows[i];
        Type t = rd.GetFieldType(i);
        bool expresion = string.IsNullOrEmpty(e["BaseColumnName"] as string);
        int tam = e["ColumnSize"] is int ts ? ts : 0;
        Col col;
        if (t == typeof(bool)) col = new Col { Tipo = 0x68, Len = 1 };
        else if (t == typeof(long) || t == typeof(ulong) || t == typeof(uint) || (t == typeof(decimal) && expresion && e["NumericScale"] is int s0 && s0 == 0
          && filas.All(f => f[i] is DBNull || Math.Abs(Convert.ToDecimal(f[i])) <= long.MaxValue)))
        {
          // Expressions such as count(*), max(id)+1 or sum(int) come back as SQL Server gives them: int when the values fit.
          bool cabe = filas.All(f => f[i] is DBNull || Math.Abs(Convert.ToDecimal(f[i])) <= int.MaxValue);
          col = Col.Int(expresion && cabe ? 4 : 8);
        }
        else if (t == typeof(int) || t == typeof(short) || t == typeof(sbyte) || t == typeof(byte) || t == typeof(ushort)) col = Col.Int(4);
        else if (t == typeof(decimal))
        {
          int p = e["NumericPrecision"] is int pp ? pp : 18, s = e["NumericScale"] is int ss ? ss : 0;
          if (s > 18) { p -= s - 18; s = 18; }
          p = Math.Max(1, Math.Min(38, Math.Max(p, s)));
          col = new Col { Tipo = 0x6A, Prec = (byte)p, Escala = (byte)s, Len = Col.LenDecimal(p) };
        }
        else if (t == typeof(double) || t == typeof(float)) col = new Col { Tipo = 0x6D, Len = 8 };
        else if (t == typeof(DateTime) || t == typeof(DateTimeOffset)) col = new Col { Tipo = 0x6F, Len = 8 };
        else if (t == typeof(byte[])) col = new Col { Tipo = 0xA5, Len = 0xFFFF };
        else
        {
          bool max = tam > 4000 || filas.Any(f => !(f[i] is DBNull) && Col.Cadena(f[i]).Length > 4000);
          col = Col.Texto(max);
          if (t == typeof(TimeSpan)) foreach (var f in filas) if (f[i] is TimeSpan h) f[i] = h.ToString(@"hh\:mm\:ss");
        }
        col.Nombre = rd.GetName(i);
        cols.Add(col);
      }
      return new Resultado { Cols = cols, Filas = filas };
    }
    #endregion

    #region SQL batch
    private void Lote(byte[] d)
    {
      var r = SaltarCabeceras(d);
      string sql = Encoding.Unicode.GetString(d, (int)r.BaseStream.Position, d.Length - (int)r.BaseStream.Position);
      if (Regex.IsMatch(sql, @"^\s*select\s+@@trancount\s*;\s*set\s+fmtonly\s+on", RegexOptions.IgnoreCase)) { SondaMasiva(sql); return; }
      var m = Regex.Match(sql, @"^\s*insert\s+bulk\s+(\S+)\s*\((.*)\)\s*(with\s*\(.*\))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      if (m.Success) { bulkTabla = Tabla(m.Groups[1].Value); Done(0xFD, 0, 0); return; }
      var rs = new List<Resultado>();
      try
      {
        var sentencias = SqlTranslator.Translate(sql);
        lock (c.DbLock) foreach (var s in sentencias) rs.AddRange(Ejecutar(s));
      }
      catch (Exception ex) when (!(ex is IOException))
      {
        Resultados(rs, 0xFD, false);
        Error(ex); Done(0xFD, 0x02, 0);
        return;
      }
      Resultados(rs, 0xFD, true);
    }
    #endregion

    #region RPC
    private sealed class Param { public string Nombre; public bool Salida; public Col Tipo; public object Valor; public int Ordinal; }

    private void Rpc(byte[] d)
    {
      var r = SaltarCabeceras(d);
      while (r.BaseStream.Position < d.Length)
      {
        string nombre; int id = -1;
        ushort nl = r.ReadUInt16();
        if (nl == 0xFFFF) id = r.ReadUInt16(); nombre = id >= 0 ? "" : Encoding.Unicode.GetString(r.ReadBytes(nl * 2));
        r.ReadUInt16();
        var ps = new List<Param>();
        while (r.BaseStream.Position < d.Length && d[r.BaseStream.Position] != 0xFF && d[r.BaseStream.Position] != 0x80 && d[r.BaseStream.Position] != 0xFE)
        {
          var p = new Param { Nombre = Col.LeerBVarchar(r), Ordinal = ps.Count };
          p.Salida = (r.ReadByte() & 0x01) != 0;
          p.Tipo = Col.LeerTipo(r);
          p.Valor = p.Tipo.LeerValor(r);
          ps.Add(p);
        }
        bool hayMas = r.BaseStream.Position < d.Length;
        if (hayMas) r.ReadByte();
        string n = nombre.Trim().Replace("[", "").Replace("]", "");
        if (n.IndexOf('.') >= 0) n = n.Substring(n.LastIndexOf('.') + 1);
        // sp_executesql is the only system procedure served, whether called by id or by name.
        // Every other procedure id fails, where SQL Server runs it.
        if (id == 10 || n.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) EjecutarSql(ps);
        else if (id >= 0) throw new ErrorSql(50000, "Procedimiento de sistema no soportado: " + id);
        else Procedimiento(n, ps);
        if (!hayMas) break;
      }
    }

    private void EjecutarSql(List<Param> ps)
    {
      string sql = ps.Count > 0 ? Col.Cadena(ps[0].Valor ?? "") : "";
      var valores = ps.Skip(2).Where(p => p.Nombre.Length > 0).ToDictionary(p => p.Nombre.ToLowerInvariant(), p => p.Valor);
      var rs = new List<Resultado>();
      try
      {
        var sentencias = SqlTranslator.Translate(sql, valores);
        lock (c.DbLock) foreach (var s in sentencias) rs.AddRange(Ejecutar(s));
      }
      catch (Exception ex) when (!(ex is IOException))
      {
        Resultados(rs, 0xFF, false);
        Error(ex); Done(0xFE, 0x02, 0);
        return;
      }
      Resultados(rs, 0xFF, false);
      w.Write((byte)0x79); w.Write(0);
      foreach (var p in ps.Skip(2).Where(x => x.Salida)) ValorRetorno(p, p.Valor);
      Done(0xFE, 0, 0);
    }

    private void ValorRetorno(Param p, object v)
    {
      var t = p.Tipo.ComoSalida();
      w.Write((byte)0xAC); w.Write((ushort)p.Ordinal); BVarchar(p.Nombre); w.Write((byte)0x01);
      w.Write(0); w.Write((ushort)0x0001); t.EscribirTipo(w);
      if (v is string s && (t.Tipo == 0x26 || t.Tipo == 0x6A || t.Tipo == 0x6E || t.Tipo == 0x6D) && s.Trim().Length == 0) v = null;
      if (v is string s2 && t.Tipo == 0x6F) v = DateTime.Parse(s2, CultureInfo.InvariantCulture);
      t.EscribirValor(w, v);
    }

    private List<(string nombre, string modo)> ParametrosProc(string proc)
    {
      var rs = Ejecutar("SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = "
        + SqlTranslator.Literal(proc) + " AND ROUTINE_TYPE = 'PROCEDURE' AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION");
      var existe = Ejecutar("SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_NAME = " + SqlTranslator.Literal(proc));
      if (Convert.ToInt64(existe[0].Filas[0][0]) == 0) throw new ErrorSql(2812, "Could not find stored procedure '" + proc + "'.");
      return rs[0].Filas.Select(f => (Convert.ToString(f[0]), Convert.ToString(f[1]))).ToList();
    }

    private void Procedimiento(string proc, List<Param> ps)
    {
      var rs = new List<Resultado>();
      var salidas = new List<(Param p, string var)>();
      object[] valores = null;
      try
      {
        lock (c.DbLock)
        {
          var decl = ParametrosProc(proc);
          foreach (var p in ps)
            if (p.Nombre.Length > 0 && !decl.Any(x => string.Equals("@" + x.nombre, p.Nombre, StringComparison.OrdinalIgnoreCase) || string.Equals(x.nombre, p.Nombre, StringComparison.OrdinalIgnoreCase)))
              throw new ErrorSql(8145, p.Nombre + " is not a parameter for procedure " + proc + ".");
          var sets = new List<string>(); var args = new List<string>();
          for (int i = 0; i < decl.Count; i++)
          {
            var (nombre, modo) = decl[i];
            var p = ps.FirstOrDefault(x => string.Equals(x.Nombre.TrimStart('@'), nombre, StringComparison.OrdinalIgnoreCase))
              ?? (ps.All(x => x.Nombre.Length == 0) && i < ps.Count ? ps[i] : null);
            if (modo == "IN") { args.Add(SqlTranslator.Literal(p?.Valor)); continue; }
            string v = "@_p" + i;
            sets.Add(v + " = " + SqlTranslator.Literal(p?.Valor));
            args.Add(v);
            if (p != null && p.Salida) salidas.Add((p, v));
          }
          if (sets.Count > 0) Ejecutar("SET " + string.Join(", ", sets));
          rs = Ejecutar("CALL `" + proc + "`(" + string.Join(", ", args) + ")");
          if (salidas.Count > 0) valores = Ejecutar("SELECT " + string.Join(", ", salidas.Select(s => s.var)))[0].Filas[0];
        }
      }
      catch (Exception ex) when (!(ex is IOException))
      {
        Resultados(rs, 0xFF, false);
        Error(ex); Done(0xFE, 0x02, 0);
        return;
      }
      Resultados(rs.Where(x => x.Cols != null || x.Cuenta > 0).ToList(), 0xFF, false);
      w.Write((byte)0x79); w.Write(0);
      foreach (var p in ps.Where(x => x.Salida))
      {
        int j = salidas.FindIndex(s => s.p == p);
        ValorRetorno(p, j >= 0 ? valores[j] : p.Valor);
      }
      Done(0xFE, 0, 0);
    }
    #endregion

    #region Transacciones
    private void Transaccion(byte[] d)
    {
      var r = SaltarCabeceras(d);
      ushort tipo = r.ReadUInt16();
      lock (c.DbLock)
      {
        switch (tipo)
        {
          case 5:
            if (c.IdTransaccion != 0) throw new ErrorSql(50000, "Ya hay una transacción abierta");
            Ejecutar("START TRANSACTION");
            EnvChangeBytes(8, BitConverter.GetBytes(c.NuevaTransaccion()), new byte[0]);
            break;
          case 7: case 8:
            long id = c.IdTransaccion;
            // A transaction or savepoint name in the request is never read, so ROLLBACK always
            // ends the whole transaction. SQL Server rolls back to the named savepoint.
            Ejecutar(tipo == 7 ? "COMMIT" : "ROLLBACK");
            c.IdTransaccion = 0;
            EnvChangeBytes((byte)(tipo == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(id));
            break;
          // A save request is acknowledged but creates no savepoint, unlike SQL Server.
          case 9: break;
          case 0: w.Write((byte)0xA9); break;
          default: throw new ErrorSql(50000, "Petición de transacción no soportada: " + tipo);
        }
      }
      Done(0xFD, 0, 0);
    }
    #endregion

    #region SqlBulkCopy
    private static string Tabla(string t) => t.Replace("[", "").Replace("]", "").Split('.').Last(x => x.Length > 0);

    private void SondaMasiva(string sql)
    {
      var m = Regex.Match(sql, @"select\s+\*\s+from\s+(\S+)\s+set\s+fmtonly\s+off", RegexOptions.IgnoreCase);
      string tabla = Tabla(m.Groups[1].Value);
      var rs = new List<Resultado>();
      rs.Add(new Resultado { Cols = new List<Col> { Col.Int(4) }, Filas = new List<object[]> { new object[] { c.IdTransaccion != 0 ? 1 : 0 } } });
      lock (c.DbLock)
      {
        var t = Ejecutar("SELECT * FROM `" + tabla + "` LIMIT 0")[0];
        foreach (var col in t.Cols) col.Flags = 0x0009;
        rs.Add(t);
        var info = Ejecutar("SELECT COLUMN_NAME, EXTRA FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = " + SqlTranslator.Literal(tabla) + " ORDER BY ORDINAL_POSITION")[0];
        for (int i = 0; i < t.Cols.Count; i++) if (Convert.ToString(info.Filas[i][1]).Contains("auto_increment")) t.Cols[i].Flags |= 0x10;
        var coll = new List<Col> { Col.Int(4), Col.Texto(false), new Col { Tipo = 0xA5, Len = 8000 }, Col.Texto(false) };
        coll[0].Nombre = "colid"; coll[1].Nombre = "name"; coll[2].Nombre = "tds_collation"; coll[3].Nombre = "collation";
        var filas = info.Filas.Select((f, i) => new object[] { i + 1, f[0], t.Cols[i].Tipo == 0xE7 ? Col.CollationDefault : null, null }).ToList();
        rs.Add(new Resultado { Cols = coll, Filas = filas });
      }
      Resultados(rs, 0xFD, true);
    }

    private void CargaMasiva(byte[] d)
    {
      var r = new BinaryReader(new MemoryStream(d), Encoding.Unicode);
      List<Col> cols = null;
      var filas = new List<object[]>();
      while (r.BaseStream.Position < d.Length)
      {
        byte tok = r.ReadByte();
        if (tok == 0x81)
        {
          int n = r.ReadUInt16(); cols = new List<Col>();
          for (int i = 0; i < n; i++) { r.ReadUInt32(); ushort fl = r.ReadUInt16(); var col = Col.LeerTipo(r); if (col.Tipo == 0x22 || col.Tipo == 0x23 || col.Tipo == 0x63) Col.LeerUsVarchar(r); col.Nombre = Col.LeerBVarchar(r); cols.Add(col); }
        }
        else if (tok == 0xD1) filas.Add(cols.Select(x => x.LeerValor(r)).ToArray());
        else if (tok == 0xFD) break;
        else throw new ErrorSql(4815, "Token de BULK LOAD no soportado: 0x" + tok.ToString("X2"));
      }
      lock (c.DbLock)
      {
        string cab = "INSERT INTO `" + bulkTabla + "` (" + string.Join(", ", cols.Select(x => "`" + x.Nombre + "`")) + ") VALUES ";
        for (int i = 0; i < filas.Count; i += 500)
          Ejecutar(cab + string.Join(", ", filas.Skip(i).Take(500).Select(f => "(" + string.Join(", ", f.Select(SqlTranslator.Literal)) + ")")));
      }
      Done(0xFD, 0x10, filas.Count);
    }
    #endregion
  }
}
