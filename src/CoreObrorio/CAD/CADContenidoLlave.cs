using System;
using log4net;
using System.Data.SqlClient;
using CoreObrorio.CAD.Config;
using System.Data;

namespace CoreObrorio.CAD
{
    /// <summary>
    /// Carga el contenido fijo de la cabecera de los mensajes UDP hacia los dispositivos
    /// </summary>
    class CADContenidoLlave : ObrorioBase
    {
        /// <summary>
        /// Instancia la clase de log y se apoya en la logica de su constructor padre
        /// </summary>
        /// <param name="piLog">Interface que estructura el registro de eventos en log</param>
        internal CADContenidoLlave( ILog piLog ) : base( piLog ) { }

        /// <summary>
        /// Obtiene el identificador del cliente que va en cada mensaje hacia los dispositivos
        /// </summary>
        /// <returns>Identificador del cliente registrado en base de datos</returns>
        internal byte CargarIdCliente() {
            // Stays 0 if the query fails, so callers get 0 instead of an exception.
            byte vIdCliente = 0;
            try {
                SqlCommand vSqlCommand = SingletonConex.Instancia.CreateCommand();
                vSqlCommand.CommandType = CommandType.StoredProcedure;
                vSqlCommand.CommandText = "uspCargarIdCliente";
                SingletonConex.Instancia.Open();
                // A null scalar converts to 0. A value above 255, or DBNull, throws, and that is
                // caught and logged like a query error.
                vIdCliente = Convert.ToByte( vSqlCommand.ExecuteScalar() );
            } catch ( Exception vException ) {
                vgLog.Error( "Error en la carga del id del cliente", vException );
            } finally {
                SingletonConex.Instancia.Close();
            }
            return vIdCliente;
        }
    }
}
