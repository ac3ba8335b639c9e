using System.Configuration;
using MySqlConnector;
using Xunit;

// la biblioteca comparte una sola conexion estatica y un solo NegOperaciones
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CoreObrorio.Pruebas
{
    /// <summary>
    /// Acceso directo a MariaDB para que cada prueba ponga y lea sus propias filas
    /// </summary>
    internal static class BaseDatos
    {
        internal static object Ejecutar(string piSentencia)
        {
            using (MySqlConnection vlConexion = new MySqlConnection(ConfigurationManager.ConnectionStrings["Conex"].ConnectionString))
            {
                vlConexion.Open();
                // Statements joined by semicolons run in one call; only the first column of the
                // first row comes back, and null when nothing returns rows.
                return new MySqlCommand(piSentencia, vlConexion).ExecuteScalar();
            }
        }

        /// <summary>
        /// Deja sin filas las tablas de usuarios, gabinetes, mensajes y operaciones
        /// </summary>
        internal static void Limpiar()
        {
            // TipoRol, Zona, TipoUsuario and Protocolo are not emptied here; tests that use them
            // clear or restore their own rows.
            Ejecutar("DELETE FROM Usuario; DELETE FROM Gabinete; DELETE FROM Puerta; DELETE FROM Dispositivo;"
                + " DELETE FROM Cerradura; DELETE FROM MensajeGSM; DELETE FROM Operacion;");
        }
    }
}
