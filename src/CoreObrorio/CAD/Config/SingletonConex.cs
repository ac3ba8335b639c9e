using System;
using System.Data.SqlClient;
using System.Configuration;

namespace CoreObrorio.CAD.Config {
    /// <summary>
    /// Recurso que permite mantener una sola instancia de la conexion a la base de datos.
    /// </summary>
    public sealed class SingletonConex {
        /// <summary>
        /// Encapsula la conexion a la database de obrorio que sera usada en todos los controladores
        /// </summary>
        private static SqlConnection  vgInstancia;

        /// <summary>
        /// Encapsula la propiedad del atributo singleton, que crea la conexion y retorna la instancia unica generada en el sistema, con el fin de cuidar los recursos
        /// </summary>
        public static SqlConnection  Instancia {
            get {
                if ( vgInstancia == null ) {
                    // ConnectionStrings returns null for a missing "Conex" entry, so this line
                    // then throws.
                    String StringConexion = ConfigurationManager.ConnectionStrings[ "Conex" ].ConnectionString;
                    // The constructor stores the connection in the static field itself. The object
                    // created here is discarded.
                    new SingletonConex( StringConexion );
                }
                return vgInstancia;
            }
        }

        /// <summary>
        /// Establece y configura los valores repasados por la cadena de conexion 
        /// </summary>
        private SingletonConex() {
        }

        /// <summary>
        /// Inicializa la base de datos por medio de los datos leidos por parte del archivo de configuracion
        /// </summary>
        /// <param name="stringConex">Connection string</param>
        private SingletonConex( String stringConex ) {
            // A blank string leaves the field null, so Instancia returns null and retries on its
            // next call.
            if (stringConex.Trim() != string.Empty)
                vgInstancia = new SqlConnection( stringConex );
        }
    }

}
