namespace BrameLix.DAL
{
	/// <summary>
	/// Tipo de afectación a la BD que valida o aplica un objeto de negocio.
	/// Cada clase usa su propia escritura; los alias de un mismo sentido tienen el mismo valor.
	/// </summary>
	public enum TipoAfectacionBD
	{
		Insertar = 1, insertar = 1, Inserta = 1, INSERTA = 1, Insert = 1, Insercion = 1, Adicion = 1, ADD = 1, Agregar = 1, Alta = 1,
		TABD_Insertar = 1, TABLA_INSERTAR = 1, btbdInsertar = 1, daInsert = 1, e_Insertar = 1,
		Modificar = 2, modificar = 2, Modifica = 2, MODIFICA = 2, Modificacion = 2, Update = 2, Actualizar = 2,
		TABD_Modificar = 2, TABLA_MODIFICAR = 2, btbdModificar = 2, daUpdate = 2, e_Modificar = 2,
		Borrar = 3, borrar = 3, Borra = 3, BORRA = 3, Borrado = 3, Delete = 3, DELETE = 3, Eliminacion = 3, Eliminar = 3, Baja = 3,
		TABD_Borrar = 3, TABLA_BORRAR = 3, btbdBorrar = 3, daDelete = 3, e_Borrar = 3
	}
}
