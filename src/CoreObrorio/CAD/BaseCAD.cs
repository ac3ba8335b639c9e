using System.Data.Linq;
using CoreObrorio.Dominio;

namespace CoreObrorio.CAD
{
    /// <summary>
    /// Base de las clases CAD que trabajan con el contexto de datos de la base ServidorCliente
    /// </summary>
    public class BaseCAD
    {
        /// <summary>
        /// Contexto de datos en uso por las clases CAD
        /// </summary>
        public static ServidorClienteDataContext Entidades;

        /// <summary>
        /// Crea un nuevo contexto de datos con la cadena de conexion de la configuracion
        /// </summary>
        public static void inicializarDataContext()
        {
            // Each call replaces the shared static context. Entities loaded through an earlier
            // context are then no longer tracked by Entidades, so callers create the context right
            // before using it.
            Entidades = new ServidorClienteDataContext(Properties.Settings.Default.ServidorClienteConnectionString);
        }
    }

    /// <summary>
    /// Contexto de datos de la base ServidorCliente con las tablas que usan las clases CAD
    /// </summary>
    public class ServidorClienteDataContext : DataContext
    {
        /// <summary>
        /// The connection string comes from the caller. BaseCAD always passes the one from the
        /// application settings.
        /// </summary>
        public ServidorClienteDataContext(string piConexion) : base(piConexion) { }

        /// <summary>
        /// GetTable runs on every access. Each property is named after the entity type it serves.
        /// </summary>
        public Table<TipoRol> TipoRol
        {
            get { return GetTable<TipoRol>(); }
        }

        public Table<TipoUsuario> TipoUsuario
        {
            get { return GetTable<TipoUsuario>(); }
        }

        public Table<Zona> Zona
        {
            get { return GetTable<Zona>(); }
        }
    }
}
