/*
 * Runs SQL Server stored procedures against a connection string the caller passes in. Results come
 * back as a dictionary of output parameters, a DataTable or a DataSet, and the CreateMyParameter
 * overloads build the SqlParameter objects callers put in the list. Every method that takes a
 * connection string makes its own connection and a StoredProcedure command with no timeout, then
 * opens the connection and closes it in finally. Any error is rethrown as a plain Exception
 * holding only the source and message of the original.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ZenviRo.functions
{
    public class dbhandler
    {
        /// <summary>
        /// Executes the procedure, then collects the values of the list's parameters whose
        /// Direction is Output, keyed by ParameterName. InputOutput and ReturnValue parameters are
        /// not included.
        /// </summary>
        public Dictionary<string, object> ProcedimientoOutPut2(string Procedure, string LocConexion, List<SqlParameter> listParametros)
        {

            Dictionary<string, object> dicoPar = new Dictionary<string, object>();
            DataSet Dataset = new DataSet();
            SqlConnection conexion = new SqlConnection(LocConexion);
            SqlCommand comando = new SqlCommand(Procedure, conexion);
            comando.CommandType = CommandType.StoredProcedure;
            // A timeout of 0 makes the command wait without limit for the procedure to finish.
            comando.CommandTimeout = 0;
            if (listParametros.Count > 0)
            {
                // The command holds the caller's own SqlParameter objects. An SqlParameter already
                // added to another command's collection makes AddRange throw, so each call needs
                // freshly created parameters.
                comando.Parameters.AddRange(listParametros.ToArray());
            }

            try
            {

                // The connection was created just above and is still closed, so this always opens
                // it.
                if (conexion.State == ConnectionState.Closed) conexion.Open();
                comando.ExecuteNonQuery();
                // Output values are read from the caller's parameter objects, which
                // ExecuteNonQuery filled. For example, an Output "@Id" and an Input "@Nombre"
                // yield only {"@Id": value}. Two Output parameters with the same name make Add
                // throw, and that error is rewrapped below.
                listParametros.ForEach(y =>
                {
                    if (y.Direction == ParameterDirection.Output)
                    {
                        dicoPar.Add(y.ParameterName, y.Value);
                    }
                });

            }
            catch (Exception e)
            {
                // Callers get a generic Exception whose message is the original source plus a
                // space and the message. The original is not attached as InnerException.
                throw new Exception(e.Source.ToString() + " " + e.Message.ToString());
            }
            finally
            {
                // Runs on both success and failure, so the connection is released even when the
                // procedure throws.
                if (conexion != null) conexion.Close();
            }
            return dicoPar;
        }

        /// <summary>
        /// Executes the procedure only for its effect and returns nothing. The caller can still
        /// read any output values from its own parameter objects after the call.
        /// </summary>
        public void Inserta(string Procedure, string LocConexion, List<SqlParameter> listParametros)
        {
            DataSet Dataset = new DataSet();
            SqlConnection conexion = new SqlConnection(LocConexion);
            SqlCommand comando = new SqlCommand(Procedure, conexion);
            comando.CommandType = CommandType.StoredProcedure;
            comando.CommandTimeout = 0;
            if (listParametros.Count > 0)
            {
                comando.Parameters.AddRange(listParametros.ToArray());
            }

            try
            {

                if (conexion.State == ConnectionState.Closed) conexion.Open();
                comando.ExecuteNonQuery();


            }
            catch (Exception e)
            {
                throw new Exception(e.Source.ToString() + " " + e.Message.ToString());
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }
        }

        /// <summary>
        /// Same steps as ProcedimientoOutPut2: execute, then return only the Output-direction
        /// parameter values keyed by name.
        /// </summary>
        public Dictionary<string, object> ProcedimientoOutPut(string Procedure, string LocConexion, List<SqlParameter> listParametros)
        {

            Dictionary<string, object> dicoPar = new Dictionary<string, object>();
            DataSet Dataset = new DataSet();
            SqlConnection conexion = new SqlConnection(LocConexion);
            SqlCommand comando = new SqlCommand(Procedure, conexion);
            comando.CommandType = CommandType.StoredProcedure;
            comando.CommandTimeout = 0;
            if (listParametros.Count > 0)
            {
                comando.Parameters.AddRange(listParametros.ToArray());
            }

            try
            {

                if (conexion.State == ConnectionState.Closed) conexion.Open();
                comando.ExecuteNonQuery();

                listParametros.ForEach(y =>
                {
                    if (y.Direction == ParameterDirection.Output)
                    {
                        dicoPar.Add(y.ParameterName, y.Value);
                    }
                });
            }
            catch (Exception e)
            {
                throw new Exception(e.Source.ToString() + " " + e.Message.ToString());
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }
            return dicoPar;
        }
        public DataTable ConsultaDT(string Procedure, string LocConexion, List<SqlParameter> listParametros)
        {
            DataTable dtR = new DataTable();
            DataSet Dataset = new DataSet();
            SqlConnection conexion = new SqlConnection(LocConexion);
            SqlCommand comando = new SqlCommand(Procedure, conexion);
            comando.CommandType = CommandType.StoredProcedure;
            comando.CommandTimeout = 0;
            if (listParametros.Count > 0)
            {
                comando.Parameters.AddRange(listParametros.ToArray());
            }
            try
            {

                if (conexion.State == ConnectionState.Closed) conexion.Open();
                SqlDataAdapter sda = new SqlDataAdapter(comando);
                // Fill loads the first result set into the table. Because the connection is
                // already open, Fill leaves it open, and the finally block closes it.
                sda.Fill(dtR);

            }
            catch (Exception e)
            {
                throw new Exception(e.Source.ToString() + " " + e.Message.ToString());
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }
            return dtR;

        }
        public bool ConsultaBol(string Procedure, string LocConexion, List<SqlParameter> listParametros)
        {
            bool dtR = false;
            SqlConnection conexion = new SqlConnection(LocConexion);
            SqlCommand comando = new SqlCommand(Procedure, conexion);

            comando.CommandType = CommandType.StoredProcedure;
            comando.CommandTimeout = 0;
            if (listParametros.Count > 0)
            {
                comando.Parameters.AddRange(listParametros.ToArray());
            }
            try
            {

                if (conexion.State == ConnectionState.Closed) conexion.Open();

            }
            catch (Exception e)
            {
                throw new Exception(e.Source.ToString() + " " + e.Message.ToString());
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }
            return dtR;

        }
        /// <summary>
        /// The overloads differ only in which of size, direction and value they set; leaving out
        /// direction keeps the Input default.
        /// </summary>
        public SqlParameter CreateMyParameter(string prmNombre, SqlDbType prmTipo, object prmValor)
        {

            SqlParameter prmParametro = new SqlParameter(prmNombre, prmTipo);
            // A null value means the parameter is not supplied to the procedure, while
            // DBNull.Value sends SQL NULL.
            prmParametro.Value = prmValor;

            return prmParametro;

        }

        public SqlParameter CreateMyParameter(string prmNombre, SqlDbType prmTipo, object prmValor, Int32 prmTamanio)
        {

            SqlParameter prmParametro = new SqlParameter(prmNombre, prmTipo, prmTamanio);

            prmParametro.Value = prmValor;

            return prmParametro;

        }

        public SqlParameter CreateMyParameter(string prmNombre, ParameterDirection prmDireccion, SqlDbType prmTipo, object prmValor)
        {
            SqlParameter prmParametro = new SqlParameter(prmNombre, prmTipo);
            prmParametro.Value = prmValor;
            prmParametro.Direction = prmDireccion;
            return prmParametro;
        }
        public SqlParameter CreateMyParameter(string prmNombre, SqlDbType prmTipo, Int32 prmTamanio, ParameterDirection prmDireccion, object prmValor)
        {

            SqlParameter prmParametro = new SqlParameter(prmNombre, prmTipo, prmTamanio);

            prmParametro.Direction = prmDireccion;
            prmParametro.Value = prmValor;
            return prmParametro;

        }
        /// <summary>
        /// Sets no value, which suits Output parameters whose value the procedure fills.
        /// </summary>
        public SqlParameter CreateMyParameter(string prmNombre, SqlDbType prmTipo, ParameterDirection prmDireccion)
        {

            SqlParameter prmParametro = new SqlParameter(prmNombre, prmTipo);
            prmParametro.Direction = prmDireccion;
            return prmParametro;

        }

        /// <summary>
        /// Variable-length types such as NVarChar need a size when the direction is Output, and
        /// this overload sets it without a value.
        /// </summary>
        public SqlParameter CreateMyParameter(string prmNombre, ParameterDirection prmDireccion, SqlDbType prmTipo, Int32 prmTamanio)
        {

            SqlParameter prmParametro = new SqlParameter(prmNombre, prmTipo, prmTamanio);
            prmParametro.Direction = prmDireccion;
            return prmParametro;

        }

        public DataSet ConsultaDS(string Procedure, List<string> ltablesnames, string locconexion, List<SqlParameter> listParametros)
        {

            DataSet Dataset = new DataSet();
            SqlConnection conexion = new SqlConnection(locconexion);
            SqlCommand comando = new SqlCommand(Procedure, conexion);
            comando.CommandType = CommandType.StoredProcedure;
            comando.CommandTimeout = 0;

            if (listParametros.Count > 0)
            {
                comando.Parameters.AddRange(listParametros.ToArray());
            }

            try
            {
                if (conexion.State == ConnectionState.Closed) conexion.Open();
                SqlDataAdapter da = new SqlDataAdapter(comando);
                da.Fill(Dataset);

                // Renames result tables by position and stops at the shorter of the two counts.
                // With one name and three tables, only the first is renamed, and the others keep
                // the adapter's default names "Table1" and "Table2".
                for (int i = 0; i < ltablesnames.Count && i < Dataset.Tables.Count; i++)
                {

                    Dataset.Tables[i].TableName = ltablesnames[i];

                }

            }
            catch (Exception e)
            {
                throw new Exception(e.Source.ToString() + " " + e.Message.ToString());
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }
            return Dataset;
        }

        /// <summary>
        /// Without a name list, tables keep the adapter's default names "Table", "Table1" and so
        /// on, in result-set order.
        /// </summary>
        public DataSet ConsultaDS(string Procedure, string locconexion, List<SqlParameter> listParametros)
        {

            DataSet Dataset = new DataSet();
            SqlConnection conexion = new SqlConnection(locconexion);
            SqlCommand comando = new SqlCommand(Procedure, conexion);
            comando.CommandType = CommandType.StoredProcedure;
            comando.CommandTimeout = 0;

            if (listParametros.Count > 0)
            {
                comando.Parameters.AddRange(listParametros.ToArray());
            }



            try
            {
                if (conexion.State == ConnectionState.Closed) conexion.Open();
                SqlDataAdapter da = new SqlDataAdapter(comando);
                da.Fill(Dataset);
            }
            catch (Exception e)
            {
                throw new Exception(e.Source.ToString() + " " + e.Message.ToString());
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }
            return Dataset;
        }
    }
}
