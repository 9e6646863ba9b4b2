// Stand-in for a mail server: a minimal SMTP sink on 127.0.0.1 (no TLS, no AUTH) that stores every message it accepts
// as <folder>/<timestamp>-<guid>.eml. Usage: mono SmtpSink.exe <port> <folder>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpSink
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2) { Console.Error.WriteLine("usage: SmtpSink.exe <port> <folder>"); return 2; }
            string carpeta = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(carpeta);
            var escucha = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            escucha.Start();
            Console.WriteLine("SmtpSink listening on 127.0.0.1:" + args[0] + ", storing mail in " + carpeta);
            while (true)
            {
                TcpClient cliente = escucha.AcceptTcpClient();
                new Thread(() => { try { Atender(cliente, carpeta); } catch (IOException) { } finally { cliente.Close(); } }) { IsBackground = true }.Start();
            }
        }

        private static void Atender(TcpClient cliente, string carpeta)
        {
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            var red = cliente.GetStream();
            var lector = new StreamReader(red, latin1);
            var escritor = new StreamWriter(red, latin1) { NewLine = "\r\n", AutoFlush = true };
            escritor.WriteLine("220 127.0.0.1 SmtpSink ready");
            bool remitente = false; int destinatarios = 0;
            string linea;
            while ((linea = lector.ReadLine()) != null)
            {
                string comando = (linea.Length >= 4 ? linea.Substring(0, 4) : linea).ToUpperInvariant();
                switch (comando)
                {
                    case "EHLO": escritor.WriteLine("250-127.0.0.1 greets " + linea.Substring(4).Trim()); escritor.WriteLine("250 8BITMIME"); break;
                    case "HELO": escritor.WriteLine("250 127.0.0.1"); break;
                    // Sender and recipient arguments are never read: any MAIL or RCPT gets 250,
                    // and the stored file holds only the DATA text, with no envelope addresses.
                    case "MAIL": remitente = true; destinatarios = 0; escritor.WriteLine("250 OK"); break;
                    case "RCPT":
                        if (!remitente) { escritor.WriteLine("503 MAIL first"); break; }
                        destinatarios++; escritor.WriteLine("250 OK"); break;
                    case "DATA":
                        if (destinatarios == 0) { escritor.WriteLine("503 RCPT first"); break; }
                        escritor.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        var mensaje = new StringBuilder();
                        while ((linea = lector.ReadLine()) != null && linea != ".")
                            mensaje.Append(linea.StartsWith(".") ? linea.Substring(1) : linea).Append("\r\n");
                        if (linea == null) return;
                        string archivo = Path.Combine(carpeta, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N") + ".eml");
                        File.WriteAllText(archivo + ".tmp", mensaje.ToString(), latin1);
                        File.Move(archivo + ".tmp", archivo);
                        remitente = false; destinatarios = 0;
                        escritor.WriteLine("250 OK stored " + Path.GetFileName(archivo)); break;
                    case "RSET": remitente = false; destinatarios = 0; escritor.WriteLine("250 OK"); break;
                    case "NOOP": escritor.WriteLine("250 OK"); break;
                    case "QUIT": escritor.WriteLine("221 Bye"); return;
                    case "AUTH": case "STAR": escritor.WriteLine("502 Command not offered"); break;
                    default: escritor.WriteLine("500 Command not recognized"); break;
                }
            }
        }
    }
}
