using System;
using System.Collections.Generic;

namespace BrameLix.DAL
{
	/// <summary>
	/// Lista de mensajes del sistema que acompaña a cada objeto de negocio
	/// </summary>
	[Serializable]
	public class DAMensajesSistema
	{
		/// <summary>
		/// Created along with the object and never reassigned, so ListaMensajes is never null.
		/// </summary>
		private List<RegistroMensaje> listaMensajes = new List<RegistroMensaje>();

		public List<RegistroMensaje> ListaMensajes { get { return listaMensajes; } }

		public void Inicializar()
		{
			listaMensajes.Clear();
		}

		public void RegistrarMensaje(string textoMensaje)
		{
			listaMensajes.Add(new RegistroMensaje(textoMensaje, ""));
		}

		public void AdicionarMensajes(DAMensajesSistema mensajesSistema)
		{
			// Skips itself, so a list is never appended onto itself and doubled.
			if (mensajesSistema != null && mensajesSistema != this)
				listaMensajes.AddRange(mensajesSistema.ListaMensajes);
		}

		public string UltimoMensaje()
		{
			// An empty list gives "" rather than an exception.
			return listaMensajes.Count == 0 ? "" : listaMensajes[listaMensajes.Count - 1].TextoMensaje;
		}

		public string ObtenerStringMensajes()
		{
			List<string> textos = new List<string>();
			foreach (RegistroMensaje registro in listaMensajes)
				textos.Add(registro.TextoMensaje);
			// One message per line; an empty list gives "".
			return string.Join(Environment.NewLine, textos);
		}

		/// <summary>
		/// Un mensaje con el contexto en que se generó
		/// </summary>
		[Serializable]
		public class RegistroMensaje
		{
			public string TextoMensaje;
			public string Contexto;

			public RegistroMensaje(string textoMensaje, string contexto)
			{
				TextoMensaje = textoMensaje;
				Contexto = contexto;
			}
		}
	}
}
