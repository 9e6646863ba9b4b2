namespace BrameLix.DAL
{
	using System;
	using System.Text;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Xsl;

	/// <summary>
	/// Proporciona una serie de métodos útiles
	/// </summary>
	/// <remarks></remarks>
	public class DAUtileriasSIS
	{
        /// <summary>
        /// One value shared by all callers. SchemaValidationHandler sets it, and each string-based
        /// ValidarXMLContraXSD call clears it.
        /// </summary>
        static string errorCompilacionXmlSchema = "";

		/// <summary>
		/// regresa los bytes de una cadena
		/// </summary>
		/// <param name="str">Cadena a convertir</param>
		/// <remarks>
		/// </remarks>
		/// <returns>Regresa un arreglo de bytes</returns>
		public static byte[] GetBytes(string str)
		{
			// Copies raw UTF-16 code units, two bytes per char with no BOM, so "ab" gives 4 bytes
			// (61 00 62 00 on little-endian machines). This is not UTF-8, and null throws.
			byte[] bytes = new byte[str.Length * 2];
			
			System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);

			return bytes;
		}

		/// <summary>
		/// Convierte un object en una cadena
		/// </summary>
        /// <param name="obj">objeto a convertir</param>
		/// <remarks>
		/// </remarks>
		/// <returns>Cadena</returns>
		public static string ObjectToString(object obj)
		{
			if (obj == null)
			{
				// Null becomes "" so callers can concatenate without checking.
				return "";
			}
			else
			{
				return obj.ToString();
			}
		}

		/// <summary>
		/// Convierte un arreglo de bytes en un archivo en el directorio temporal del sistema
		/// </summary>
		/// <param name="fileBytes">Arreglo de bytes a recibir</param>
		/// <returns>Cadena</returns>
		/// <remarks>
		/// </remarks>
		public static string BytesToFile(byte[] fileBytes)
		{
			// GetTempFileName creates an empty file that FileMode.Create then overwrites. The
			// caller owns deleting it.
			string tempFileName = Path.GetTempFileName();
			FileStream oFileStream = new FileStream(tempFileName, FileMode.Create, FileAccess.ReadWrite);
            oFileStream.Write(fileBytes, 0, fileBytes.Length);
			oFileStream.Close();
			return tempFileName;
		}
		/// <summary>
		/// Obtiene un Arreglo de bytes de un archivo
		/// </summary>
		/// <param name="archivo">Nombre del archivo</param>
		/// <returns>Arrgelo de bytes</returns>
		public static byte[] ObtenerBytesArchivo(string archivo)
		{
			FileStream oArchivo = null;
			byte[] arrFileBytes = null;
			// FileMode.Open alone requests read/write access, so a read-only file throws
			// UnauthorizedAccessException.
			oArchivo = new FileStream(archivo, FileMode.Open);
			arrFileBytes = new byte[oArchivo.Length];
            oArchivo.Read(arrFileBytes, 0, System.Convert.ToInt32(oArchivo.Length));
			oArchivo.Close();
			return arrFileBytes;
		}

        /// <summary>
        /// Verifica que un RFC es válido
        /// </summary>
        /// <param name="RFC">RFC a revisar</param>
        /// <returns>True si la cadena es una RFC válida</returns>
        public static bool RFCEsValido(string RFC) 
        {
            Regex regEx = null;
            // Accepts 4 letters (or &, Ñ) + 6 digits + 3 letters/digits (13 chars). If that fails,
            // 3 letters + 6 + 3 (12 chars) is tried. Input is upper-cased first, so lowercase
            // passes.
            regEx = new Regex(@"(^([A-ZÑ]|&)([A-ZÑ]|&)([A-ZÑ]|&)([A-ZÑ]|&)[0-9][0-9][0-9][0-9][0-9][0-9]([0-9]|[A-ZÑ])([0-9]|[A-ZÑ])([0-9]|[A-ZÑ])$)");
              
                if (regEx.IsMatch(RFC.ToUpper()))
                {
                    try
                    {
                        // The six digits are read as yymmdd with the century forced to 20.
                        // "ABCD850101XYZ" gives 2085-01-01 and passes, while "ABCD010229XYZ" (no
                        // 2001-02-29) fails.
                        DateTime fecha = new DateTime(int.Parse("20" + RFC.Substring(4, 2)), int.Parse(RFC.Substring(6, 2)), int.Parse(RFC.Substring(8, 2)));
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    regEx = new Regex(@"(^([A-ZÑ]|&)([A-ZÑ]|&)([A-ZÑ]|&)[0-9][0-9][0-9][0-9][0-9][0-9]([0-9]|[A-ZÑ])([0-9]|[A-ZÑ])([0-9]|[A-ZÑ])$)");
                    if (regEx.IsMatch(RFC.ToUpper()))
                    {
                        try
                        {
                            DateTime fecha = new DateTime(int.Parse("20" + RFC.Substring(3, 2)), int.Parse(RFC.Substring(5, 2)), int.Parse(RFC.Substring(7, 2)));
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            return true;
        }

        /// <summary>
        /// Verifica que una dirección de correo es válida
        /// </summary>
        /// <param name="direccionEMail">Dirección de correo a revisar</param>
        /// <returns>True si la cadena es una dirección de correo válida</returns>
        public static bool DireccionEMailEsValida(string direccionEMail) 
        {
            Regex regEx = null;
            regEx = new Regex("\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*");
            if (regEx.IsMatch(direccionEMail))
            {
                return true;
            }
            else
                return false;          
        }
        /// <summary>
        /// Método para validar los documentos xml generados contra el documento xml del comprobante
        /// </summary>
        /// <param name="xmlDoc">XML a válidar contra el XSD</param>
        /// <param name="archivoXSD">Nombre del archivo xml con la estructura del XMLDoc</param>
        /// <samary>esta sobrecarga del metodo viene con un ciclo para saltarse la validacion </samary>
        public static void ValidarXMLContraXSD(XmlDocument xmlDoc, string archivoXSD)
        {
            // archivoXSD is a schema location, not schema text. With no handler set, the first
            // validation error throws XmlSchemaValidationException, and a valid document simply
            // returns.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(null, archivoXSD);
            settings.ValidationType = ValidationType.Schema;
            XmlReader reader = XmlReader.Create(new StringReader(xmlDoc.OuterXml), settings);
            while (reader.Read())
            {
                // Addenda and Complemento elements are skipped with their whole subtree. The inner
                // loop repeats because Skip may land directly on another such element.
                while (reader.Name == "cfdi:Addenda" ||
                    reader.Name == "Addenda" ||
                        reader.Name == "cfdi:Complemento" ||
                    (reader.Name == "Complemento" || reader.Name == "cfdi:ComplementoConcepto"|| reader.Name == "ComplementoConcepto"))
                {
                        reader.Skip();
                }
            }
        }

        /// <summary>
        /// Valida que la Cadena XML sea correcta respecto al XSD proporcionado
        /// </summary>
        /// <param name="cadenaXML">Cadena en formato XML a revisar</param>
        /// <param name="cadenaXSD">Cadena en formato XML con la estructura de validación</param>
        /// <param name="mensajeError">Mensaje de error en caso de no cumplir con la estructura</param>
        /// <returns>true si las cadena cumple con el XSD</returns>
        public static bool ValidarXMLContraXSD(string cadenaXML, string cadenaXSD, out string mensajeError)
        {
            // mensajeError becomes "<last schema message> <exception message>"; it starts with a
            // space when the schema produced no message.
            mensajeError = "";
            errorCompilacionXmlSchema = "";
            try
            {              
                StringReader xSDStringReader = new StringReader(cadenaXSD);
                // The handler receives schema read errors and warnings. Each call overwrites the
                // last, so only the final message is kept.
                XmlSchema schema = XmlSchema.Read(xSDStringReader, SchemaValidationHandler);
                xSDStringReader.Close();

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.Schemas.Add(schema);
                settings.ValidationType = ValidationType.Schema;
                XmlReader reader = XmlReader.Create(new StringReader(cadenaXML), settings);

                // Validation runs as a side effect of Read; the first invalid node throws into the
                // catch below.
                while (reader.Read())
                {
                
                }
            }
            catch (Exception ex)
            {
                
                mensajeError = errorCompilacionXmlSchema +" "+ ex.Message;
                return false;
            }
            return true;
        }

        static void SchemaValidationHandler(object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            errorCompilacionXmlSchema = args.Message;
        }

        /// <summary>
        /// Genera un archivo en el directorio indicado
        /// </summary>
        /// <param name="archivoDestino">Nombre del archivo destino</param>
        /// <param name="mensajesSistema">Mensajes del sistema</param>
        public static void CrearArchivoMensajesSistema(string archivoDestino, DAMensajesSistema mensajesSistema)
        {
            // FileMode.Create overwrites any existing file. Entries are numbered from 1, and an
            // empty list writes only the header and footer.
            FileStream oArchivo = new FileStream(archivoDestino, FileMode.Create, FileAccess.Write);
            StreamWriter oStreamWriter = new StreamWriter(oArchivo);
            oStreamWriter.WriteLine("----Inicia Log -----------------------------------------------------");
            oStreamWriter.WriteLine("");
            oStreamWriter.WriteLine("*********************");
            int numeroMensaje = 1;              
            foreach (DAMensajesSistema.RegistroMensaje registro in mensajesSistema.ListaMensajes)
            {
                oStreamWriter.WriteLine(numeroMensaje.ToString() + ": " + registro.TextoMensaje);
                oStreamWriter.WriteLine("*********************");
                numeroMensaje++;
            }
            oStreamWriter.WriteLine("");
            oStreamWriter.WriteLine("----Termina Log ----------------------------------------------------");
            oStreamWriter.Close();
            oArchivo.Close();
        }
        /// <summary>
        /// Genera un archivo en el directorio indicado ajustado para legibilidad
        /// </summary>
        /// <param name="archivoDestino">Nombre del archivo destino</param>
        /// <param name="mensajesSistema">Mensajes del sistema</param>
        public static void CrearArchivoMensajesSistemaImportacion(string archivoDestino, DAMensajesSistema mensajesSistema)
        {
            FileStream oArchivo = new FileStream(archivoDestino, FileMode.Create, FileAccess.Write);
            StreamWriter oStreamWriter = new StreamWriter(oArchivo);
            oStreamWriter.WriteLine("----Inicia Log -----------------------------------------------------");
            oStreamWriter.WriteLine("");
            oStreamWriter.WriteLine("******************************************");


            foreach (DAMensajesSistema.RegistroMensaje registro in mensajesSistema.ListaMensajes)
            {
                // A blank line precedes any message containing "Registro" (case-sensitive).
                if(registro.TextoMensaje.Contains("Registro"))
                    oStreamWriter.WriteLine();

                // The timestamp is the time of writing, in the current culture's format, not the
                // time of the message.
                oStreamWriter.WriteLine(DateTime.Now + "| " + registro.TextoMensaje);
                
            }
            oStreamWriter.WriteLine("");
            oStreamWriter.WriteLine("----Termina Log ----------------------------------------------------");
            oStreamWriter.Close();
            oArchivo.Close();
        }

        /// <summary>
        /// Revisa si existe configuración básica correcta de e-mail
        /// </summary>
        /// <param name="cnx">Conexión de base de datos</param>
        /// <returns>true si la configuración es correcta</returns>
        public static bool ExisteConfiguracionCorreo(DAConexion cnx, string IdCompania,string idSucursal)
        {
            string remitenteSMTP;
            string puertoSMTP;
            string servidorSMTP;
            string claveAcceso;
            bool resultado = true;
            //Obtener SMTP de remitente para envío de correos
            remitenteSMTP = DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, idSucursal, "EMailDireccionRemitente");
            puertoSMTP = DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, idSucursal, "EMailNumeroPuerto");
            servidorSMTP = DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, idSucursal, "EMailServidorSMTP");
            claveAcceso = DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, idSucursal, "EMailClaveAcceso");

            // Valid only with a sender address, server, password and a port that parses as int
            // ("587" passes, "25a" or "" fail). The user name is not checked.
            if (!DireccionEMailEsValida(remitenteSMTP)) resultado = false;
            if (servidorSMTP == string.Empty) resultado = false;
            if (claveAcceso == string.Empty) resultado = false;

            try
            {
                int.Parse(puertoSMTP);
            }
            catch
            {
                resultado = false;
            }
         
            
            return resultado;
        }


        /// <summary>
        /// Removes only leading occurrences of corte: '0' and "000123" give "123". Empty input, or
        /// input made only of corte, gives "".
        /// </summary>
        public static string CortarCadena(char corte, string cadena)
        {
            string _resultado = "";
            for (int i = 0; i < cadena.Length; i++)
	        {
                if (cadena[i] != corte)
                {
                   _resultado = cadena.Substring(i);
                   break;
                }
	        }

            return _resultado;
        }

        /// <summary>
        /// Deserializa un tipo objeto a XmlDoc
        /// </summary>
        /// <param name="oObjeto">Objeto a deserializar</param>
        /// <param name="oNamespaces">XmlSerializerNamespaces</param>
        /// <param name="omitXmlDeclaration">Omitir la declaración el XML</param>
        /// <returns>Xml Doc</returns>
        public static XmlDocument ObjectToXml(object oObjeto, XmlSerializerNamespaces oNamespaces,Boolean omitXmlDeclaration)
        {
            // A null oObjeto throws here.
            XmlSerializer oSerializer = new XmlSerializer(oObjeto.GetType());
            XmlDocument oXmlDoc = new XmlDocument();
            
            if (oNamespaces == null)
            {
                oNamespaces = new XmlSerializerNamespaces();
                // An empty prefix/namespace pair stops XmlSerializer from adding the xsi and xsd
                // declarations.
                oNamespaces.Add("", ""); //para evitar el uso de namespaces
            }
            
            using (MemoryStream oMemoryStream = new MemoryStream())    
            {
                XmlWriterSettings oWriterSettings = new XmlWriterSettings();
                // No BOM, because Encoding.UTF8.GetString keeps it as U+FEFF and LoadXml would
                // then reject the text. The second argument makes invalid surrogates throw.
                oWriterSettings.Encoding = new UTF8Encoding(false, true);
                oWriterSettings.Indent = false;
                // Has no effect while Indent is false.
                oWriterSettings.IndentChars = "\t";
                oWriterSettings.OmitXmlDeclaration = omitXmlDeclaration;
                // Invalid XML characters are written anyway, then LoadXml below throws on them.
                oWriterSettings.CheckCharacters = false;
                oWriterSettings.NewLineChars = Environment.NewLine;
                oWriterSettings.ConformanceLevel = ConformanceLevel.Document;

                string xmlString;
                using (XmlWriter oXmlWriter = XmlWriter.Create(oMemoryStream, oWriterSettings))
                {
                    oSerializer.Serialize(oXmlWriter, oObjeto, oNamespaces);
                }
                oMemoryStream.Position = 0;                
                xmlString = System.Text.Encoding.UTF8.GetString(oMemoryStream.ToArray(), 0, oMemoryStream.ToArray().Length);
                oXmlDoc.LoadXml(xmlString);
            }
            return oXmlDoc;
        }

        /// <summary>
        /// Deserializa un tipo objeto a XmlDoc
        /// </summary>
        /// <param name="oObjeto">Objeto a deserializar</param>
        /// <param name="oNamespaces">XmlSerializerNamespaces</param>
        /// <returns>Xml Doc</returns>
        public static XmlDocument ObjectToXml(object oObjeto, XmlSerializerNamespaces oNamespaces)
        {
            // Omits the XML declaration by default.
            return DAUtileriasSIS.ObjectToXml(oObjeto, oNamespaces, true);
        }


        /// <summary>
        /// Deserializa un XmlDoc a algún tipo de objeto
        /// </summary>
        /// <typeparam name="T">Tipo de objeto</typeparam>
        /// <param name="oXml">XmlDoc</param>
        /// <returns>Objecto en formato T</returns>
        public static T XmlToObject<T>(XmlDocument oXml)
        {
            Type _type = typeof(T);
            
            XmlSerializer oSerializer = new XmlSerializer(_type);

            object oObjeto = null;

            // Reading starts at the root element, whose name and namespace must match T's root or
            // Deserialize throws InvalidOperationException.
            using (XmlNodeReader oReader = new XmlNodeReader(oXml.DocumentElement))
            {
                oObjeto = oSerializer.Deserialize(oReader);
            }

            return (T)oObjeto;
        }

        /// <summary>
        /// Deserializa una cadena de tipo Xml a un objeto
        /// </summary>
        /// <typeparam name="T">Tipo de objeto</typeparam>
        /// <param name="xmlString">cadena tipo Xml</param>
        /// <returns>Objecto en formato T</returns>
        public static T XmlToObject<T>(string xmlString)
        {
            XmlDocument oXml = new XmlDocument();
            // The string is parsed into a DOM first, so malformed XML throws XmlException before
            // deserialization.
            oXml.LoadXml(xmlString);
            Type _type = typeof(T);

            XmlSerializer oSerializer = new XmlSerializer(_type);

            object oObjeto = null;

            using (XmlNodeReader oReader = new XmlNodeReader(oXml.DocumentElement))
            {
                oObjeto = oSerializer.Deserialize(oReader);
            }

            return (T)oObjeto;
        }

        /// <summary>
        /// The stylesheet comes first, then the document. Default XSLT settings leave script and
        /// document() disabled.
        /// </summary>
        public static string TransformXml(string stringXslt, string stringXml)
        {
            string strTransformed = string.Empty;
            using (StringReader stringReader = new StringReader(stringXslt))
            {
                using (StringReader reader = new StringReader(stringXml))
                {
                    using (XmlReader xsltReader = XmlReader.Create(stringReader))
                    {
                        using (XmlReader xmlReader = XmlReader.Create(reader))
                        {
                            XslCompiledTransform transform = new XslCompiledTransform();
                            transform.Load(xsltReader);

                            using (StringWriter stringWriter = new StringWriter())
                            {
                                // The stylesheet's xsl:output settings apply. Writing to a
                                // StringWriter means any declaration says utf-16.
                                using (XmlWriter resultWriter = XmlWriter.Create(stringWriter, transform.OutputSettings))
                                {
                                    transform.Transform(xmlReader, resultWriter);
                                    strTransformed = stringWriter.ToString();
                                }
                            }
                        }
                    }
                }
            }
            return strTransformed;
        }
	}
}
