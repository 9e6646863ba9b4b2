namespace BrameLix.DAL
{
	using System.Text;
    using System.Net.Mail;
    using System.Net;

	/// <summary>
	/// Envio de correos electrónicos genérico para la aplicación
	/// </summary>
	public class DAEMail
	{
		/// <summary>
		/// Envia un correo a tavés de SMTP
		/// </summary>
        /// <param name="servidorSMTP">Servidor SMTP</param>
        /// <param name="conexionSSL">indica si se debe enviar el correo con conexiíon a través de SSL</param>
        /// <param name="puerto">número de puerto</param>
        /// <param name="usuario">usuario autorizado por el servidor SMTP</param>
        /// <param name="claveAcceso">clave de acceso al servidor SMTP</param>
		/// <param name="asunto">Asunto del correo</param>
		/// <param name="mensaje">Mensaje del correo</param>
		/// <param name="remitente">Remitente del correo</param>
		/// <param name="destinatarios">Destinatarios del correo</param>
		/// <param name="destinatariosCC">Destinatarios del correo copia</param>
		/// <param name="destinataricsBCC">destinatarios del correo copia oculta</param>
		/// <param name="archivosAdjuntar">Lista de nombres de archivos a enviar con el correo</param>
		public void EnviarEMailSMTP(
            string servidorSMTP,
            int conexionSSL,
            int puerto,
            string usuario,
            string claveAcceso,
			string asunto,
			string mensaje,
			string remitente,
			string[] destinatarios,
			string[] destinatariosCC,
			string[] destinataricsBCC,
			string[] archivosAdjuntar)
		{
            // conexionSSL 0: no TLS, no credentials. 1: TLS with usuario/claveAcceso. 2: no TLS;
            // the explicit credentials assigned after UseDefaultCredentials replace the default
            // ones. Any other value behaves like 0.
            SmtpClient client = new SmtpClient();
            client.Host = servidorSMTP;
            client.Port = puerto;

            if (conexionSSL == 0)
            {
                client.EnableSsl = false;
            }
            if (conexionSSL == 1)
            {
                client.EnableSsl = true;
                client.UseDefaultCredentials = false;
                client.Credentials = new NetworkCredential(usuario, claveAcceso);
            }

            if (conexionSSL == 2)
            {
                client.EnableSsl = false;
                client.UseDefaultCredentials = true;
                client.Credentials = new NetworkCredential(usuario, claveAcceso);
            }
            // 60000 ms = 60 seconds for the synchronous Send.
            client.Timeout = 60000;
            client.DeliveryMethod = SmtpDeliveryMethod.Network;

            MailMessage mail = new MailMessage();
            mail.BodyEncoding = Encoding.UTF8;
            // Asks the server for a delivery status notice only when delivery fails.
            mail.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
            mail.Subject = asunto;                       
			mail.Body = mensaje;
            // The body is sent as HTML, so plain-text line breaks collapse unless the caller adds
            // markup.
            mail.IsBodyHtml = true;
			// MailAddress throws FormatException on a malformed address, so one bad sender or
			// recipient aborts the whole send.
			mail.From = new MailAddress(remitente);
			//Destinatarios
			foreach (string destinatario in destinatarios != null ? destinatarios : new string[] { })
			{
				// Null arrays are treated as empty. With no recipient in To, CC or Bcc combined,
				// Send throws InvalidOperationException.
				mail.To.Add(new MailAddress(destinatario));
			}
			//Destinatarios copia
			foreach (string destinatarioCopia in destinatariosCC != null ? destinatariosCC : new string[] { })
			{
				mail.CC.Add(new MailAddress(destinatarioCopia));
			}
			//Destinatarios copia oculta
			foreach (string destinatarioCopiaOculta in destinataricsBCC != null ? destinataricsBCC : new string[] { })
			{
                mail.Bcc.Add(new MailAddress(destinatarioCopiaOculta));
			}
			//Archivos adjuntos
			foreach (string nombreArchivoAdjuntar in archivosAdjuntar != null ? archivosAdjuntar : new string[] { })
			{
				// Attachment opens the file immediately; a missing path throws before anything is
				// sent.
				mail.Attachments.Add(new Attachment(nombreArchivoAdjuntar));
			}

			client.Send(mail);
			// Dispose releases the attachment file handles.
			mail.Dispose();
		}

        /// <summary>
        /// Envia un correo a tavés de SMTP
        /// </summary>
        /// <param name="servidorSMTP">Servidor SMTP</param>
        /// <param name="conexionSSL">indica si se debe enviar el correo con conexiíon a través de SSL</param>
        /// <param name="puerto">número de puerto</param>
        /// <param name="usuario">usuario autorizado por el servidor SMTP</param>
        /// <param name="claveAcceso">clave de acceso al servidor SMTP</param>
        /// <param name="asunto">Asunto del correo</param>
        /// <param name="mensaje">Mensaje del correo</param>
        /// <param name="remitente">Remitente del correo</param>
        /// <param name="destinatarios">Destinatarios del correo</param>
        /// <param name="destinatariosCC">Destinatarios del correo copia</param>
        /// <param name="destinataricsBCC">destinatarios del correo copia oculta</param>
        public void EnviarEMailSMTP(
            string servidorSMTP,
            int conexionSSL,
            int puerto,
            string usuario,
            string claveAcceso,
            string asunto,
            string mensaje,
            string remitente,
            string[] destinatarios,
            string[] destinatariosCC,
            string[] destinataricsBCC)
        {
            // Same as the overload above without attachments; changes to the conexionSSL handling
            // should be kept in step in both.
            SmtpClient client = new SmtpClient();
            client.Host = servidorSMTP;
            client.Port = puerto;

            if (conexionSSL == 0)
            {
                client.EnableSsl = false;
            }
            if (conexionSSL == 1)
            {
                client.EnableSsl = true;                
                client.UseDefaultCredentials = false;
                client.Credentials = new NetworkCredential(usuario, claveAcceso);                
            }

            if (conexionSSL == 2)
            {
                client.EnableSsl = false;
                client.UseDefaultCredentials = true;
                client.Credentials = new NetworkCredential(usuario, claveAcceso);          
            }
            client.Timeout = 60000;
            client.DeliveryMethod = SmtpDeliveryMethod.Network;

            MailMessage mail = new MailMessage();
            mail.BodyEncoding = Encoding.UTF8;
            mail.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
            mail.Subject = asunto;                       
			mail.Body = mensaje;
            mail.IsBodyHtml = true;
			mail.From = new MailAddress(remitente);
			//Destinatarios
			foreach (string destinatario in destinatarios != null ? destinatarios : new string[] { })
			{
				mail.To.Add(new MailAddress(destinatario));
			}
			//Destinatarios copia
			foreach (string destinatarioCopia in destinatariosCC != null ? destinatariosCC : new string[] { })
			{
				mail.CC.Add(new MailAddress(destinatarioCopia));
			}
			//Destinatarios copia oculta
			foreach (string destinatarioCopiaOculta in destinataricsBCC != null ? destinataricsBCC : new string[] { })
			{
                mail.Bcc.Add(new MailAddress(destinatarioCopiaOculta));
			}
			client.Send(mail);
			mail.Dispose();
        }
	}
}
