// SQL Server stand-in: rewrites the T-SQL forms the project uses into MariaDB SQL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
  internal enum K { Ws, Word, QId, Str, Num, Hex, Var, Sym, Group }

  internal sealed class Tok
  {
    public K K; public string T; public List<Tok> Inner;
    public Tok(K k, string t) { K = k; T = t; }
    public bool Is(string w) => (K == K.Word || K == K.Sym) && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
    public bool IsAny(params string[] ws) => ws.Any(Is);
    public override string ToString() => K == K.Group ? "(" + string.Concat(Inner) + ")" : T;
  }

  internal static class SqlTranslator
  {
    private static readonly Regex FechaHora = new Regex(@"^'(\d{4})(\d\d)(\d\d) (\d{1,2}):(\d\d)(?::(\d\d)(?:\.(\d{1,3}))?)?'$");
    private static readonly string[] FinLista = { "from", "where", "into", "union", "group", "order", "having", "limit" };
    private static readonly string[] OpcionesSet = { "nocount", "ansi_nulls", "ansi_warnings", "ansi_padding", "quoted_identifier",
      "arithabort", "concat_null_yields_null", "textsize", "dateformat", "datefirst", "language", "fmtonly", "no_browsetable",
      "implicit_transactions", "cursor_close_on_commit", "ansi_null_dflt_on", "xact_abort", "numeric_roundabort", "lock_timeout" };

    public static List<Tok> Lex(string s)
    {
      var r = new List<Tok>(); int i = 0, n = s.Length;
      while (i < n)
      {
        char c = s[i]; int st = i;
        if (char.IsWhiteSpace(c)) { while (i < n && char.IsWhiteSpace(s[i])) i++; r.Add(new Tok(K.Ws, s.Substring(st, i - st))); }
        else if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; r.Add(new Tok(K.Ws, " ")); }
        else if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; r.Add(new Tok(K.Ws, " ")); }
        else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
        {
          if (c != '\'') i++;
          i++;
          while (i < n) { if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') i += 2; else break; } else i++; }
          i++;
          string t = s.Substring(st, Math.Min(i, n) - st);
          r.Add(new Tok(K.Str, t[0] == '\'' ? t : t.Substring(1)));
        }
        else if (c == '[' || c == '"' || c == '`')
        {
          char e = c == '[' ? ']' : c; i++;
          var sb = new StringBuilder();
          while (i < n) { if (s[i] == e) { if (i + 1 < n && s[i + 1] == e) { sb.Append(e); i += 2; continue; } break; } sb.Append(s[i++]); }
          i++;
          r.Add(new Tok(K.QId, "`" + sb.ToString().Replace("`", "``") + "`"));
        }
        else if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
        {
          i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
          r.Add(new Tok(K.Hex, i - st == 2 ? "X''" : s.Substring(st, i - st)));
        }
        else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
        {
          while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
          if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+')) { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
          r.Add(new Tok(K.Num, s.Substring(st, i - st)));
          if (i < n && (char.IsLetter(s[i]) || s[i] == '_')) r.Add(new Tok(K.Ws, " "));  // T-SQL reads 12and as 12 and
        }
        else if (c == '@') { i++; if (i < n && s[i] == '@') i++; while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++; r.Add(new Tok(K.Var, s.Substring(st, i - st))); }
        else if (char.IsLetter(c) || c == '_' || c == '#')
        {
          while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
          r.Add(new Tok(K.Word, s.Substring(st, i - st)));
        }
        else
        {
          string two = i + 1 < n ? s.Substring(i, 2) : "";
          if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>") { r.Add(new Tok(K.Sym, two == "!<" ? ">=" : two == "!>" ? "<=" : two)); i += 2; }
          else { r.Add(new Tok(K.Sym, c.ToString())); i++; }
        }
      }
      return r;
    }

    /// <summary>Parameter value as a MariaDB literal.</summary>
    public static string Literal(object v)
    {
      switch (v)
      {
        case null: case DBNull _: return "NULL";
        case string s: return "'" + s.Replace("'", "''") + "'";
        case bool b: return b ? "1" : "0";
        case DateTime d: return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
        case byte[] bs: return bs.Length == 0 ? "X''" : "0x" + BitConverter.ToString(bs).Replace("-", "");
        case Guid g: return "'" + g + "'";
        case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
        default: return "'" + v.ToString().Replace("'", "''") + "'";
      }
    }

    /// <summary>Translates one T-SQL batch; parameters (sp_executesql) are put in as literals.</summary>
    public static List<string> Translate(string tsql, IDictionary<string, object> parametros = null)
    {
      var toks = Lex(tsql);
      var plano = new List<Tok>();
      for (int i = 0; i < toks.Count; i++)
      {
        Tok t = toks[i];
        if (t.K == K.Var && parametros != null && parametros.TryGetValue(t.T.ToLowerInvariant(), out object v)) { plano.Add(new Tok(K.Num, Literal(v))); continue; }
        if (t.Is("with") && Sig(toks, i + 1, out int j) && toks[j].Is("(") && Sig(toks, j + 1, out int h) && toks[h].IsAny("nolock", "readuncommitted", "rowlock", "updlock", "holdlock", "readpast", "tablock", "paglock", "xlock", "nowait"))
        {
          int k = h; while (k < toks.Count && !toks[k].Is(")")) k++;
          i = k; plano.Add(new Tok(K.Ws, " ")); continue;
        }
        if (t.Is("dbo") && Sig(toks, i + 1, out j) && toks[j].Is(".")) { i = j; continue; }
        if (t.Is(".") && i + 1 < toks.Count && toks[i + 1].Is(".")) continue;
        if (t.K == K.Str) { var m = FechaHora.Match(t.T); if (m.Success && int.Parse(m.Groups[2].Value) is int mes && mes >= 1 && mes <= 12) t = new Tok(K.Str, string.Format("'{0}-{1}-{2} {3}:{4}:{5}.{6}'", m.Groups[1], m.Groups[2], m.Groups[3], m.Groups[4].Value.PadLeft(2, '0'), m.Groups[5], m.Groups[6].Success ? m.Groups[6].Value : "00", m.Groups[7].Success ? m.Groups[7].Value.PadRight(3, '0') : "000")); }
        if (t.K == K.Word && Sig(toks, i + 1, out j) && toks[j].Is("("))
        {
          // These are renamed only. CHAR_LENGTH counts trailing spaces where SQL Server's LEN
          // drops them: for 'ab  ' it gives 4 here and 2 there.
          if (t.Is("isnull")) t = new Tok(K.Word, "ifnull");
          else if (t.Is("len")) t = new Tok(K.Word, "char_length");
          else if (t.IsAny("getdate", "current_timestamp", "sysdatetime") && Sig(toks, j + 1, out h) && toks[h].Is(")")) { plano.Add(new Tok(K.Word, "now(3)")); i = h; continue; }
          else if (t.Is("scope_identity") && Sig(toks, j + 1, out h) && toks[h].Is(")")) { plano.Add(new Tok(K.Word, "last_insert_id()")); i = h; continue; }
        }
        if (t.K == K.Var && t.T.Equals("@@identity", StringComparison.OrdinalIgnoreCase)) t = new Tok(K.Word, "last_insert_id()");
        plano.Add(t);
      }
      var arbol = Agrupar(plano, 0, out _);
      var res = new List<string>();
      foreach (var st in Partir(arbol))
      {
        var extra = new List<string>();
        var s = Sentencia(st, extra);
        if (s != null && s.Trim().Length > 0) res.Add(s.Trim());
        res.AddRange(extra);
      }
      return res;
    }

    private static bool Sig(List<Tok> ts, int i, out int j)
    {
      for (j = i; j < ts.Count; j++) if (ts[j].K != K.Ws) return true;
      return false;
    }

    private static List<Tok> Agrupar(List<Tok> ts, int i, out int fin)
    {
      var r = new List<Tok>();
      for (; i < ts.Count; i++)
      {
        if (ts[i].Is("(")) { var g = new Tok(K.Group, "()") { Inner = Agrupar(ts, i + 1, out int f) }; r.Add(g); i = f; }
        else if (ts[i].Is(")")) { fin = i; return r; }
        else r.Add(ts[i]);
      }
      fin = ts.Count; return r;
    }

    /// <summary>Splits a batch into statements at ';' and at T-SQL keywords that begin a new statement.</summary>
    private static IEnumerable<List<Tok>> Partir(List<Tok> ts)
    {
      var cur = new List<Tok>();
      Tok prev = null;
      foreach (var t in ts)
      {
        bool inicio = t.K == K.Word && cur.Any(x => x.K != K.Ws) && t.IsAny("set", "exec", "execute") && !(prev != null && prev.IsAny("update", ",", "="))
          && !cur.First(x => x.K != K.Ws).Is("update");
        if (t.Is(";") || inicio) { yield return cur; cur = new List<Tok>(); if (t.Is(";")) { prev = null; continue; } }
        cur.Add(t); if (t.K != K.Ws) prev = t;
      }
      yield return cur;
    }

    private static string Sentencia(List<Tok> ts, List<string> extra)
    {
      var sig = ts.Where(t => t.K != K.Ws).ToList();
      if (sig.Count == 0) return null;
      // These options are dropped, not applied, so SET NOCOUNT, DATEFORMAT or XACT_ABORT change
      // nothing in the MariaDB session.
      if (sig[0].Is("set") && sig.Count > 1 && sig[1].IsAny(OpcionesSet)) return null;
      if (sig[0].IsAny("exec", "execute"))
      {
        int p = 1; var nombre = new StringBuilder();
        if (p < sig.Count && sig[p].K == K.Var && p + 1 < sig.Count && sig[p + 1].Is("=")) p += 2;
        while (p < sig.Count && (sig[p].K == K.Word || sig[p].K == K.QId || sig[p].Is("."))) nombre.Append(sig[p++].T);
        var args = new List<string>(); var a = new StringBuilder();
        for (; p < sig.Count; p++)
        {
          if (sig[p].Is(",")) { args.Add(a.ToString()); a.Clear(); continue; }
          if (sig[p].K == K.Var && p + 1 < sig.Count && sig[p + 1].Is("=")) { p++; continue; }
          if (sig[p].IsAny("output", "out")) continue;
          a.Append(a.Length > 0 ? " " : "").Append(Plano(new List<Tok> { sig[p] }));
        }
        if (a.Length > 0 || args.Count > 0) args.Add(a.ToString());
        return "CALL " + nombre + "(" + string.Join(", ", args) + ")";
      }
      if (sig[0].Is("delete") && sig.Count > 1 && !sig[1].Is("from"))
      {
        int p = 1; while (p + 1 < sig.Count && sig[p + 1].Is(".") && p + 2 < sig.Count && !sig[p + 2].Is("*")) p += 2;
        bool multi = p + 1 < sig.Count && (sig[p + 1].Is("from") || sig[p + 1].Is("."));
        if (!multi) { int k = ts.IndexOf(sig[0]); ts.Insert(k + 1, new Tok(K.Word, " from")); }
      }
      if (sig[0].Is("insert"))
      {
        int o = ts.FindIndex(t => t.Is("output"));
        if (o >= 0 && Sig(ts, o + 1, out int j) && ts[j].Is("inserted"))
        {
          int k = j; string col = null;
          while (k < ts.Count && (ts[k].K == K.Ws || ts[k].Is("inserted") || ts[k].Is(".") || ts[k].Is(",") || ts[k].K == K.Word || ts[k].K == K.QId) && !ts[k].IsAny("values", "select", "default"))
          { if (ts[k].K == K.Word && !ts[k].Is("inserted") || ts[k].K == K.QId) col = col ?? ts[k].T; k++; }
          ts.RemoveRange(o, k - o); ts.Insert(o, new Tok(K.Ws, " "));
          // SQL Server's OUTPUT returns every listed column for every inserted row. This gives one
          // row with LAST_INSERT_ID() under the first column name.
          extra.Add("SELECT LAST_INSERT_ID() AS " + (col ?? "IdentityCol"));
        }
      }
      return Plano(Bloque(ts));
    }

    /// <summary>Structural rewrites inside one parenthesis level: TOP, select-list aliases, convert/cast/datediff.</summary>
    private static List<Tok> Bloque(List<Tok> ts)
    {
      var r = new List<Tok>();
      string limite = null; bool enLista = false, inicioItem = false; string alias = null;
      for (int i = 0; i < ts.Count; i++)
      {
        Tok t = ts[i];
        if (t.K == K.Group)
        {
          Tok prevW = r.LastOrDefault(x => x.K != K.Ws);
          var inner = Bloque(t.Inner);
          if (prevW != null && prevW.K == K.Word && prevW.IsAny("convert", "cast", "datediff", "datepart", "dateadd"))
          {
            r.Remove(prevW); r.Add(new Tok(K.Word, Funcion(prevW.T.ToLowerInvariant(), inner)));
          }
          else r.Add(new Tok(K.Group, "()") { Inner = inner });
          inicioItem = false; continue;
        }
        if (t.K == K.Ws) { r.Add(t); continue; }
        if (t.Is("select")) { enLista = true; inicioItem = true; r.Add(t); continue; }
        if (enLista && inicioItem && t.IsAny("distinct", "all")) { r.Add(t); continue; }
        if (enLista && inicioItem && t.Is("top") && Sig(ts, i + 1, out int j) && (ts[j].K == K.Num || ts[j].K == K.Group))
        {
          limite = ts[j].K == K.Num ? ts[j].T : Plano(ts[j].Inner); i = j;
          // PERCENT is dropped, so TOP 10 PERCENT becomes LIMIT 10 rows, not 10 percent of the
          // rows as in SQL Server.
          if (Sig(ts, i + 1, out int pc) && ts[pc].Is("percent")) i = pc;
          continue;
        }
        if (enLista && (t.Is(",") || t.IsAny(FinLista)))
        {
          if (alias != null) { r.Add(new Tok(K.Word, " AS " + alias + " ")); alias = null; }
          if (t.Is(",")) inicioItem = true; else enLista = false;
          r.Add(t); continue;
        }
        if (enLista && inicioItem && (t.K == K.Word || t.K == K.QId) && Sig(ts, i + 1, out j) && ts[j].Is("=") && !(Sig(ts, j + 1, out int q) && ts[q].Is("=")))
        {
          alias = t.T; i = j; inicioItem = false; continue;
        }
        inicioItem = false;
        r.Add(t);
      }
      if (alias != null) r.Add(new Tok(K.Word, " AS " + alias));
      if (limite != null) r.Add(new Tok(K.Word, " LIMIT " + limite));
      return r;
    }

    private static List<List<Tok>> Args(List<Tok> ts)
    {
      var r = new List<List<Tok>> { new List<Tok>() };
      foreach (var t in ts) { if (t.Is(",")) r.Add(new List<Tok>()); else r[r.Count - 1].Add(t); }
      return r;
    }

    private static string Tipo(List<Tok> tipo)
    {
      var sig = tipo.Where(t => t.K != K.Ws).ToList();
      string n = sig.Count > 0 ? sig[0].T.Trim('`').ToLowerInvariant() : "";
      string lon = sig.Count > 1 && sig[1].K == K.Group ? Plano(sig[1].Inner).Trim() : null;
      switch (n)
      {
        case "int": case "bigint": case "smallint": case "tinyint": case "bit": return "SIGNED";
        case "varchar": case "nvarchar": case "char": case "nchar": case "text": case "ntext": return lon == null || lon.Equals("max", StringComparison.OrdinalIgnoreCase) ? "CHAR" : "CHAR(" + lon + ")";
        case "money": case "smallmoney": return "DECIMAL(19,4)";
        case "float": case "real": return "DOUBLE";
        case "numeric": case "decimal": return "DECIMAL" + (lon != null ? "(" + lon + ")" : "(18,0)");
        case "datetime": case "smalldatetime": case "datetime2": return "DATETIME(3)";
        case "varbinary": case "binary": case "image": return "BINARY";
        default: return Plano(tipo).Trim();
      }
    }

    private static string Funcion(string f, List<Tok> inner)
    {
      var a = Args(inner);
      switch (f)
      {
        case "convert":
        {
          string tipo = Tipo(a[0]), expr = Plano(a[1]).Trim();
          string estilo = a.Count > 2 ? Plano(a[2]).Trim() : null;
          if (tipo.StartsWith("CHAR") && estilo != null)
          {
            // Any other style falls back to a plain CAST, where SQL Server would format by that
            // style.
            string fmt = estilo == "101" ? "%m/%d/%Y" : estilo == "103" ? "%d/%m/%Y" : estilo == "112" ? "%Y%m%d" : estilo == "108" ? "%H:%i:%s" : estilo == "120" ? "%Y-%m-%d %H:%i:%s" : null;
            if (fmt != null) return "DATE_FORMAT(" + expr + ", '" + fmt + "')";
          }
          return "CAST(" + expr + " AS " + tipo + ")";
        }
        case "cast":
        {
          var ts = inner; int k = ts.FindLastIndex(t => t.Is("as"));
          if (k < 0) return "CAST(" + Plano(ts) + ")";
          return "CAST(" + Plano(ts.Take(k).ToList()) + " AS " + Tipo(ts.Skip(k + 1).ToList()) + ")";
        }
        case "datediff":
        {
          string u = Unidad(Plano(a[0])), x = Plano(a[1]).Trim(), y = Plano(a[2]).Trim();
          return u == "DAY" ? "DATEDIFF(" + y + ", " + x + ")" : "TIMESTAMPDIFF(" + u + ", " + x + ", " + y + ")";
        }
        case "dateadd": return "TIMESTAMPADD(" + Unidad(Plano(a[0])) + ", " + Plano(a[1]).Trim() + ", " + Plano(a[2]).Trim() + ")";
        default: return "EXTRACT(" + Unidad(Plano(a[0])) + " FROM " + Plano(a[1]).Trim() + ")";
      }
    }

    private static string Unidad(string u)
    {
      switch (u.Trim().ToLowerInvariant())
      {
        // dy and dayofyear map to DAY, so DATEPART(dy, d) gives the day of the month here where
        // SQL Server gives the day of the year.
        case "dd": case "d": case "day": case "dy": case "dayofyear": return "DAY";
        case "mm": case "m": case "month": return "MONTH";
        case "yy": case "yyyy": case "year": return "YEAR";
        case "hh": case "hour": return "HOUR";
        case "mi": case "n": case "minute": return "MINUTE";
        case "ss": case "s": case "second": return "SECOND";
        case "wk": case "ww": case "week": return "WEEK";
        // SQL Server's ms unit counts milliseconds. Mapped to MICROSECOND, DATEDIFF(ms, ...) here
        // comes out 1000 times larger.
        case "ms": case "millisecond": return "MICROSECOND";
        default: return u.Trim().ToUpperInvariant();
      }
    }

    private static string Plano(List<Tok> ts)
    {
      var sb = new StringBuilder();
      foreach (var t in ts) sb.Append(t.K == K.Group ? "(" + Plano(t.Inner) + ")" : t.T);
      return sb.ToString();
    }
  }
}
