// Sustituto de System.Data.SqlClient: SQL Server no corre en estas maquinas.
// Solo tiene los miembros que llaman las clases CAD y entrega cada llamada a MariaDB
// por medio del paquete MySqlConnector (procedimientos por nombre, parametros @Nombre por nombre).
// La cadena de conexion conserva la forma de SqlClient (Data Source, Initial Catalog, User ID, Password).
using System;
using System.Data;
using MySqlConnector;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Unlike SqlClient's SqlConnection, this stub does not implement IDisposable and has no
    /// Dispose, so it cannot sit in a using block and only Close ends the wrapped connection.
    /// </summary>
    public sealed class SqlConnection
    {
        private readonly MySqlConnection vgConexion;

        public SqlConnection(string piCadenaConexion)
        {
            vgConexion = new MySqlConnection(piCadenaConexion);
        }

        public SqlCommand CreateCommand()
        {
            return new SqlCommand(vgConexion.CreateCommand());
        }

        public void Open()
        {
            vgConexion.Open();
        }

        public void Close()
        {
            vgConexion.Close();
        }

        public SqlTransaction BeginTransaction()
        {
            return new SqlTransaction(vgConexion.BeginTransaction());
        }
    }

    public sealed class SqlCommand
    {
        private readonly MySqlCommand vgComando;
        private readonly SqlParameterCollection vgParametros;

        internal SqlCommand(MySqlCommand piComando)
        {
            vgComando = piComando;
            vgParametros = new SqlParameterCollection(piComando.Parameters);
        }

        public CommandType CommandType
        {
            get { return vgComando.CommandType; }
            set { vgComando.CommandType = value; }
        }

        public string CommandText
        {
            get { return vgComando.CommandText; }
            set { vgComando.CommandText = value; }
        }

        public SqlParameterCollection Parameters
        {
            get { return vgParametros; }
        }

        /// <summary>
        /// Write-only here, and a null value throws NullReferenceException on value.Transaccion,
        /// whereas SqlClient's SqlCommand.Transaction can be read and accepts null.
        /// </summary>
        public SqlTransaction Transaction
        {
            set { vgComando.Transaction = value.Transaccion; }
        }

        public SqlDataReader ExecuteReader()
        {
            return new SqlDataReader(vgComando.ExecuteReader());
        }

        public object ExecuteScalar()
        {
            return vgComando.ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            return vgComando.ExecuteNonQuery();
        }
    }

    public sealed class SqlParameterCollection
    {
        private readonly MySqlParameterCollection vgParametros;

        internal SqlParameterCollection(MySqlParameterCollection piParametros)
        {
            vgParametros = piParametros;
        }

        public SqlParameter Add(SqlParameter piParametro)
        {
            vgParametros.Add(piParametro.Parametro);
            return piParametro;
        }
    }

    public sealed class SqlParameter
    {
        internal readonly MySqlParameter Parametro;

        public SqlParameter(string piNombre, object piValor)
        {
            // SqlClient envia un enumerado como su numero
            Parametro = new MySqlParameter(piNombre, piValor is Enum ? Convert.ToInt64(piValor) : piValor);
        }
    }

    public sealed class SqlDataReader
    {
        private readonly MySqlDataReader vgLector;

        internal SqlDataReader(MySqlDataReader piLector)
        {
            vgLector = piLector;
        }

        public bool Read()
        {
            return vgLector.Read();
        }

        public object this[string piNombre]
        {
            get { return vgLector[piNombre]; }
        }

        public object this[int piOrdinal]
        {
            get { return vgLector[piOrdinal]; }
        }

        public void Close()
        {
            vgLector.Close();
        }
    }

    public sealed class SqlTransaction
    {
        internal readonly MySqlTransaction Transaccion;

        internal SqlTransaction(MySqlTransaction piTransaccion)
        {
            Transaccion = piTransaccion;
        }

        public void Commit()
        {
            Transaccion.Commit();
        }

        public void Rollback()
        {
            Transaccion.Rollback();
        }
    }
}
