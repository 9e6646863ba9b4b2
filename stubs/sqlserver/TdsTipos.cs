// SQL Server stand-in: TDS data types (TYPE_INFO and values) read from requests and written in results.
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
  internal sealed class Col
  {
    public string Nombre = "";
    public byte Tipo;
    public int Len;
    public byte Prec, Escala;
    public byte[] Collation;
    public ushort Flags = 0x0001;
    public bool Plp => Len == 0xFFFF && (Tipo == 0xE7 || Tipo == 0xA7 || Tipo == 0xA5 || Tipo == 0xEF || Tipo == 0xAF || Tipo == 0xAD);

    public static readonly byte[] CollationDefault = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private static readonly DateTime Base1900 = new DateTime(1900, 1, 1);
    private static Encoding ansi;
    public static Encoding Ansi { get { if (ansi == null) { try { ansi = Encoding.GetEncoding(1252); } catch { ansi = Encoding.GetEncoding(28591); } } return ansi; } }

    public static Col Int(int len) => new Col { Tipo = 0x26, Len = len };
    public static Col Texto(bool max) => new Col { Tipo = 0xE7, Len = max ? 0xFFFF : 8000, Collation = CollationDefault };
    public static int LenDecimal(int p) => p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17;

    #region Lectura (parámetros RPC, BULK LOAD)
    public static Col LeerTipo(BinaryReader r)
    {
      var c = new Col { Tipo = r.ReadByte() };
      switch (c.Tipo)
      {
        case 0x1F: c.Len = 0; break;
        case 0x30: case 0x32: c.Len = 1; break;
        case 0x34: c.Len = 2; break;
        case 0x38: case 0x3A: case 0x3B: case 0x7A: c.Len = 4; break;
        case 0x3C: case 0x3D: case 0x3E: case 0x7F: c.Len = 8; break;
        case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x2F: case 0x27: case 0x2D: case 0x25: c.Len = r.ReadByte(); break;
        case 0x37: case 0x3F: case 0x6A: case 0x6C: c.Len = r.ReadByte(); c.Prec = r.ReadByte(); c.Escala = r.ReadByte(); break;
        case 0x28: break;
        case 0x29: case 0x2A: case 0x2B: c.Escala = r.ReadByte(); break;
        case 0xA5: case 0xAD: c.Len = r.ReadUInt16(); break;
        case 0xA7: case 0xAF: case 0xE7: case 0xEF: c.Len = r.ReadUInt16(); c.Collation = r.ReadBytes(5); break;
        case 0x22: case 0x23: case 0x63:
          c.Len = r.ReadInt32();
          if (c.Tipo != 0x22) c.Collation = r.ReadBytes(5);
          break;
        case 0xF1: if (r.ReadByte() != 0) { LeerBVarchar(r); LeerBVarchar(r); r.ReadBytes(r.ReadUInt16() * 2); } c.Len = 0xFFFF; break;
        // Only the type codes listed here are read. SQL Server also accepts other parameter types,
        // such as sql_variant and table-valued parameters, and this stub rejects those with
        // NotSupportedException.
        default: throw new NotSupportedException("Tipo TDS no soportado: 0x" + c.Tipo.ToString("X2"));
      }
      return c;
    }

    public static string LeerBVarchar(BinaryReader r) => Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
    public static string LeerUsVarchar(BinaryReader r) => Encoding.Unicode.GetString(r.ReadBytes(r.ReadUInt16() * 2));

    private static byte[] LeerPlp(BinaryReader r)
    {
      ulong total = r.ReadUInt64();
      if (total == ulong.MaxValue) return null;
      var ms = new MemoryStream();
      for (uint n = r.ReadUInt32(); n != 0; n = r.ReadUInt32()) ms.Write(r.ReadBytes((int)n), 0, (int)n);
      return ms.ToArray();
    }

    public object LeerValor(BinaryReader r)
    {
      byte[] b;
      int n;
      switch (Tipo)
      {
        case 0x1F: return null;
        case 0x30: return (int)r.ReadByte();
        case 0x32: return r.ReadByte() != 0;
        case 0x34: return (int)r.ReadInt16();
        case 0x38: return r.ReadInt32();
        case 0x7F: return r.ReadInt64();
        case 0x3B: return (double)r.ReadSingle();
        case 0x3E: return r.ReadDouble();
        case 0x3C: return Dinero(r, 8);
        case 0x7A: return Dinero(r, 4);
        case 0x3D: return Fecha(r, 8);
        case 0x3A: return Fecha(r, 4);
        case 0x22: case 0x23: case 0x63:
          n = r.ReadInt32(); if (n == -1) return null;
          b = r.ReadBytes(n);
          return Tipo == 0x22 ? (object)b : Tipo == 0x63 ? Encoding.Unicode.GetString(b) : Ansi.GetString(b);
      }
      if (Plp) b = LeerPlp(r);
      else if (Tipo >= 0xA5 && Tipo != 0xF1) { n = r.ReadUInt16(); b = n == 0xFFFF ? null : r.ReadBytes(n); }
      else if (Tipo == 0xF1) b = LeerPlp(r);
      else { n = r.ReadByte(); b = n == 0 && Tipo != 0x27 && Tipo != 0x25 && Tipo != 0x2F && Tipo != 0x2D ? null : r.ReadBytes(n); }
      if (b == null) return null;
      var br = new BinaryReader(new MemoryStream(b));
      switch (Tipo)
      {
        case 0x26: return b.Length == 1 ? b[0] : b.Length == 2 ? br.ReadInt16() : b.Length == 4 ? br.ReadInt32() : (object)br.ReadInt64();
        case 0x68: return b[0] != 0;
        case 0x6D: return b.Length == 4 ? br.ReadSingle() : br.ReadDouble();
        case 0x6E: return Dinero(br, b.Length);
        case 0x6F: return Fecha(br, b.Length);
        case 0x24: return new Guid(b);
        case 0x37: case 0x3F: case 0x6A: case 0x6C:
        {
          var mag = new byte[b.Length]; Buffer.BlockCopy(b, 1, mag, 0, b.Length - 1);
          var m = new BigInteger(mag);
          // A magnitude too large for decimal, roughly beyond 28 digits, throws OverflowException
          // here. SQL Server's decimal and numeric hold up to 38 digits.
          decimal d = (decimal)m / (decimal)BigInteger.Pow(10, Escala);
          return b[0] == 0 ? -d : d;
        }
        case 0x28: return new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);
        case 0x29: return new DateTime(1900, 1, 1).Add(Hora(b, 0, b.Length));
        case 0x2A: case 0x2B:
        {
          int lt = Escala <= 2 ? 3 : Escala <= 4 ? 4 : 5;
          var d = new DateTime(1, 1, 1).AddDays(b[lt] | b[lt + 1] << 8 | b[lt + 2] << 16).Add(Hora(b, 0, lt));
          return Tipo == 0x2B ? d.AddMinutes(BitConverter.ToInt16(b, lt + 3)) : d;
        }
        case 0xE7: case 0xEF: case 0x63: case 0xF1: return Encoding.Unicode.GetString(b);
        case 0xA7: case 0xAF: case 0x27: case 0x2F: return Ansi.GetString(b);
        default: return b;
      }
    }

    private TimeSpan Hora(byte[] b, int off, int n)
    {
      long v = 0; for (int i = n - 1; i >= 0; i--) v = (v << 8) | b[off + i];
      for (int i = Escala; i < 7; i++) v *= 10;
      return new TimeSpan(v);
    }

    private static decimal Dinero(BinaryReader r, int len)
    {
      if (len == 4) return r.ReadInt32() / 10000m;
      long hi = r.ReadInt32(); uint lo = r.ReadUInt32();
      return ((hi << 32) | lo) / 10000m;
    }

    private static DateTime Fecha(BinaryReader r, int len)
    {
      if (len == 4) { int d = r.ReadUInt16(), m = r.ReadUInt16(); return Base1900.AddDays(d).AddMinutes(m); }
      int dias = r.ReadInt32(); uint t = r.ReadUInt32();
      return Base1900.AddDays(dias).AddMilliseconds(Math.Round(t * 10 / 3.0));
    }
    #endregion

    #region Escritura (COLMETADATA, ROW, RETURNVALUE)
    public void EscribirTipo(BinaryWriter w)
    {
      w.Write(Tipo);
      switch (Tipo)
      {
        case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: w.Write((byte)Len); break;
        case 0x6A: case 0x6C: w.Write((byte)Len); w.Write(Prec); w.Write(Escala); break;
        case 0xE7: case 0xA7: case 0xEF: case 0xAF: w.Write((ushort)Len); w.Write(Collation ?? CollationDefault); break;
        case 0xA5: case 0xAD: w.Write((ushort)Len); break;
        default: throw new NotSupportedException("tipo de salida 0x" + Tipo.ToString("X2"));
      }
    }

    public void EscribirValor(BinaryWriter w, object v)
    {
      bool nulo = v == null || v is DBNull;
      switch (Tipo)
      {
        case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
        {
          byte[] b = nulo ? null : v is byte[] bs ? bs : (Tipo == 0xA7 || Tipo == 0xAF ? Ansi : Encoding.Unicode).GetBytes(Cadena(v));
          if (b != null && !Plp && b.Length > Len) { Array.Resize(ref b, Len); }
          if (Plp)
          {
            if (b == null) { w.Write(ulong.MaxValue); return; }
            w.Write((ulong)b.Length);
            if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
            w.Write(0);
          }
          else if (b == null) w.Write((ushort)0xFFFF);
          else { w.Write((ushort)b.Length); w.Write(b); }
          return;
        }
      }
      if (nulo) { w.Write((byte)0); return; }
      var ci = CultureInfo.InvariantCulture;
      switch (Tipo)
      {
        case 0x26:
          w.Write((byte)Len);
          long l = v is bool bo ? (bo ? 1 : 0) : Convert.ToInt64(v is string s0 ? decimal.Parse(s0, ci) : v, ci);
          if (Len == 8) w.Write(l); else if (Len == 4) w.Write((int)l); else if (Len == 2) w.Write((short)l); else w.Write((byte)l);
          break;
        case 0x68: w.Write((byte)1); w.Write((byte)(Convert.ToBoolean(v is string s1 ? (object)(s1 != "0" && !s1.Equals("false", StringComparison.OrdinalIgnoreCase)) : v, ci) ? 1 : 0)); break;
        case 0x6D: w.Write((byte)8); w.Write(Convert.ToDouble(v, ci)); break;
        case 0x6E:
        {
          long m = (long)decimal.Round(Convert.ToDecimal(v, ci) * 10000m);
          w.Write((byte)8); w.Write((int)(m >> 32)); w.Write((uint)m);
          break;
        }
        case 0x6F:
        {
          DateTime d = v is DateTime dt ? dt : Convert.ToDateTime(v, ci);
          // Dates before 1753 are written here as 1900-01-01, where SQL Server's datetime rejects
          // them as out of range.
          if (d.Year < 1753) d = Base1900;  // MariaDB's zero date: SQL Server stores '' as 1900-01-01
          int dias = (int)(d.Date - Base1900).TotalDays;
          long t = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
          if (t >= 300L * 86400) { dias++; t = 0; }
          w.Write((byte)8); w.Write(dias); w.Write((uint)t);
          break;
        }
        case 0x6A: case 0x6C:
        {
          decimal d = Convert.ToDecimal(v, ci);
          d = decimal.Round(d, Math.Min((int)Escala, 28));
          int[] bits = decimal.GetBits(d);
          int sc = (bits[3] >> 16) & 0xFF;
          var m = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
          m *= BigInteger.Pow(10, Escala - sc);
          var mag = m.ToByteArray();
          var o = new byte[Len - 1];
          Buffer.BlockCopy(mag, 0, o, 0, Math.Min(mag.Length, o.Length));
          w.Write((byte)Len); w.Write((byte)(d < 0 ? 0 : 1)); w.Write(o);
          break;
        }
        default: throw new NotSupportedException("valor de tipo 0x" + Tipo.ToString("X2"));
      }
    }

    public static string Cadena(object v)
    {
      switch (v)
      {
        case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
        default: return v.ToString();
      }
    }

    /// <summary>Type a parameter keeps when it comes back as RETURNVALUE (the declared one, in a form written here).</summary>
    public Col ComoSalida()
    {
      var c = new Col { Nombre = Nombre, Tipo = Tipo, Len = Len, Prec = Prec, Escala = Escala, Collation = Collation, Flags = 0 };
      switch (Tipo)
      {
        case 0x30: case 0x34: case 0x38: case 0x7F: return new Col { Tipo = 0x26, Len = Tipo == 0x7F ? 8 : Tipo == 0x38 ? 4 : Tipo == 0x34 ? 2 : 1, Flags = 0 };
        case 0x32: return new Col { Tipo = 0x68, Len = 1, Flags = 0 };
        case 0x3B: case 0x3E: return new Col { Tipo = 0x6D, Len = 8, Flags = 0 };
        case 0x3C: case 0x7A: return new Col { Tipo = 0x6E, Len = 8, Flags = 0 };
        case 0x3D: case 0x3A: case 0x28: case 0x2A: case 0x2B: case 0x29: return new Col { Tipo = 0x6F, Len = 8, Flags = 0 };
        case 0x6D: case 0x6E: case 0x6F: c.Len = 8; return c;
        case 0x37: case 0x3F: return new Col { Tipo = 0x6A, Len = Len, Prec = Prec, Escala = Escala, Flags = 0 };
        case 0x23: case 0x63: case 0xF1: return new Col { Tipo = 0xE7, Len = 0xFFFF, Collation = CollationDefault, Flags = 0 };
        case 0x22: return new Col { Tipo = 0xA5, Len = 0xFFFF, Flags = 0 };
        case 0x24: case 0x27: case 0x2F: return new Col { Tipo = 0xE7, Len = 8000, Collation = CollationDefault, Flags = 0 };
        case 0x25: case 0x2D: return new Col { Tipo = 0xA5, Len = 8000, Flags = 0 };
        case 0x1F: return new Col { Tipo = 0xE7, Len = 8000, Collation = CollationDefault, Flags = 0 };
      }
      return c;
    }
    #endregion
  }
}
