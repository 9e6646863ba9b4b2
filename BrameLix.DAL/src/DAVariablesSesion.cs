using System.Web;

namespace BrameLix.DAL
{
	/// <summary>
	///		Summary description for VariablesSesion.
	/// </summary>
	[System.Serializable]
	public class DAVariablesSesion 
	{
		private const string VARIABLES_SESION = "VARIABLES_SESION";
		private static DAVariablesSesion instancia;
		
		private string servicio;
		private string idUsuario;
		private string idLocalizacion;
		private string usuario;
		private string claveAcceso;
		private TipoServidorSQL tipoServidorSQL;

		//Constructor
		private DAVariablesSesion() 
		{
			Inicializar();
		}

		/// <summary>
		/// idLocalizacion is not set here, so IdLocalizacion reads null until assigned, while the
		/// other strings start empty.
		/// </summary>
		private void Inicializar()
		{
			servicio="";
			idUsuario="";
			usuario="";
			claveAcceso="";			
			tipoServidorSQL=TipoServidorSQL.Indefinido;
		}

		public static DAVariablesSesion Instancia
		{
			get 
			{ 

				// Outside a web request one static instance serves the whole process; within a
				// request each session keeps its own instance in Session under VARIABLES_SESION.
				if(HttpContext.Current==null)
				{
					if(instancia==null)  
					{
						instancia=new DAVariablesSesion();
					}
					return instancia;
				}
				else
				{
					if (HttpContext.Current.Session[VARIABLES_SESION]==null)
					{
						instancia=new DAVariablesSesion();
						// Storing it in the session is what lets later requests of the same
						// session get the same values back.
						HttpContext.Current.Session[VARIABLES_SESION]=instancia;
						return instancia;
					}
					else
					{
						return (DAVariablesSesion) HttpContext.Current.Session[VARIABLES_SESION];
					}
				}
			}
		}
	
	
		public string Servicio
		{
			get { return this.servicio;}
			set { this.servicio=value; }
		}

		public string IdUsuario
		{
			get { return this.idUsuario;}
			set { this.idUsuario=value; }
		}

		public string Usuario
		{
			get { return this.usuario;}
			set { this.usuario=value; }
		}

		public string IdLocalizacion
		{
			get { return this.idLocalizacion;}
			set { this.idLocalizacion=value; }
		}

		public string ClaveAcceso
		{
			get { return this.claveAcceso;}
			set { this.claveAcceso=value; }
		}

		public TipoServidorSQL TipoServidorSQL
		{
			get { return this.tipoServidorSQL; }
			set { this.tipoServidorSQL=value; }
		}
	}
}
