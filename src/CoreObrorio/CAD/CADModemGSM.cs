using System;
using log4net;
using System.Data.SqlClient;
using CoreObrorio.Dominio;
using CoreObrorio.CAD.Config;
using System.Data;
using System.IO.Ports;

using CoreObrorio.Dominio.Mensajes.GSM;


namespace CoreObrorio.CAD
{
    /// <summary>
    /// Parametrizacion de la informacion de IP's que aplican para las centrales, y respuesta del modem GSM
    /// </summary>
    class CADModemGSM : ObrorioBase
    {

        /// <summary>
        /// Instancia la clase de log y se apoya en la logica de su constructor padre
        /// </summary>
        /// <param name="piLog">Interface que estructura el registro de eventos en log</param>
        internal CADModemGSM( ILog piLog ) : base( piLog ) { }

        /// <summary>
        /// Obtiene la configuracion del modem GSM a partir del registro previo en base de datos
        /// </summary>
        /// <returns>Objeto modem GSM con los parametros respectivos</returns>
        internal ModemGSM  CargarConfiguracionModemGSM(){
            // Stays null on any failure, so callers get null rather than a partly filled
            // configuration.
            ModemGSM vModemGSM = null;
            try {
                SqlCommand vSqlCommand = SingletonConex.Instancia.CreateCommand();
                vSqlCommand.CommandType = CommandType.StoredProcedure;
                vSqlCommand.CommandText = "uspCargarConfiguracionModem";
                SingletonConex.Instancia.Open();
                SqlDataReader vReader = vSqlCommand.ExecuteReader();
                vModemGSM = new ModemGSM();
                while ( vReader.Read() ) {
                    // Each row is a name/value pair. Names not listed here are ignored, a repeated
                    // name keeps its last value, and a name missing from the result leaves that
                    // property at its default (null port name, zero speed).
                    switch( vReader[ "Nombre" ].ToString() ) {
                        case "NombrePuerto" :
                            vModemGSM.NombrePuerto = vReader[ "Dato" ].ToString();
                            break;
                        case "BitsDatos" :
                            // Convert.ToByte throws for values above 255, which sends the load
                            // into the catch and returns null.
                            vModemGSM.BitsDatos = Convert.ToByte( vReader[ "Dato" ] );
                            break;
                        case "BitParada" :
                            // The stored number is cast straight to the enum, so an undefined
                            // number is not rejected at this point.
                            vModemGSM.BitsParada = ( StopBits )Convert.ToInt16( vReader[ "Dato" ] );
                            break;
                        case "Paridad":
                            vModemGSM.Paridad = ( Parity )Convert.ToInt16( vReader[ "Dato" ] );
                            break;
                        case "ControlFlujo":
                            vModemGSM.ControlDeFlujo = ( Handshake )Convert.ToInt16( vReader[ "Dato" ] );
                            break;
                        case "Velocidad":
                            vModemGSM.Velocidad = Convert.ToInt32( vReader[ "Dato" ] );
                            break;
                        // The row named "Intervalos" feeds IntervaloLectura.
                        case "Intervalos":
                            vModemGSM.IntervaloLectura = Convert.ToInt32( vReader[ "Dato" ] );
                            break;
                    }
                }
            } catch ( Exception ex ) {
                vgLog.Error( "Error en la carga de la configuracion del modem GSM", ex );
                // Discards the rows already applied before the failure.
                vModemGSM = null;
            } finally {
                // The connection is shared through SingletonConex, so it is closed on every path,
                // including when Open or the query failed.
                SingletonConex.Instancia.Close();
            }
            return vModemGSM;
        }

        /// <summary>
        /// Guarda el mensaje GSM proveniente de un celular en la respectiva tabla de Obrorio, para luego realizar la validacion de su alcance
        /// </summary>
        /// <param name="piMensajeGSM">Objeto abstracto de un mensaje SMS, o GSM que comprende una serie de datos del numero, una cabecera que identifica la operacion, y un cuerpo o mensaje</param>
        internal void GuardarMensajeGSM( MensajeGSM  piMensajeGSM ){
            try {
                SqlCommand vSqlCommand = SingletonConex.Instancia.CreateCommand();
                vSqlCommand.CommandType = CommandType.StoredProcedure;
                vSqlCommand.CommandText = "uspGuardarMensajeGSM";
                // Header and body are stored as one text, e.g. header "A" and body "B" become "A:
                // B".
                vSqlCommand.Parameters.Add( new SqlParameter( "@MensajeGSM", piMensajeGSM.ContenidoCabecera+": "+piMensajeGSM.ContenidoMensaje ) );
                vSqlCommand.Parameters.Add( new SqlParameter( "@IdUsuario", piMensajeGSM.IdUsuario ) );
                SingletonConex.Instancia.Open();
                // The procedure's scalar result becomes the message id, later sent by
                // GuardarOperacion as @IdMensajeSMS. A null result converts to 0.
                piMensajeGSM.Id = Convert.ToInt32( vSqlCommand.ExecuteScalar() );
            } catch ( Exception vException ) {
                vgLog.Error( "Error al intentar guardar el mensaje GSM y carga del id del mismo", vException );
                // Unlike the other methods here, the failure is rethrown after logging, so the
                // caller must handle it.
                throw vException;
            } finally {
                SingletonConex.Instancia.Close();
            }
        }

        /// <summary>
        /// Capta un mensaje de alerta por medio del cual se determina que operacion en especifico fue realizada por el usuario que envio el mensaje
        /// </summary>
        /// <param name="piMensajeGSM">Objeto abstracto de un mensaje SMS, o GSM que comprende una serie de datos del numero, una cabecera que identifica la operacion, y un cuerpo o mensaje</param>
        internal void GuardarOperacion ( MensajeGSM piMensajeGSM ) {
            // Errors are logged and swallowed, so the caller gets no sign that the operation was
            // not saved.
            try{
                SqlCommand vSqlCommand = SingletonConex.Instancia.CreateCommand();
                vSqlCommand.CommandType = CommandType.StoredProcedure;
                vSqlCommand.CommandText = "uspGuardarOperacionMensajeGSM";
                vSqlCommand.Parameters.Add( new SqlParameter( "@IdUsuario", piMensajeGSM.IdUsuario ) );
                vSqlCommand.Parameters.Add( new SqlParameter( "@NombreGabinete", piMensajeGSM.NombreGabinete ) );
                vSqlCommand.Parameters.Add( new SqlParameter( "@NumeroPuerta", piMensajeGSM.NumeroPuerta ) );
                vSqlCommand.Parameters.Add( new SqlParameter( "@IdTipoOperacion", piMensajeGSM.TipoOperacion ) );
                // Must run after GuardarMensajeGSM has set Id. Before that, Id holds whatever
                // value the message already had.
                vSqlCommand.Parameters.Add( new SqlParameter( "@IdMensajeSMS", piMensajeGSM.Id ) );
                SingletonConex.Instancia.Open();
                vSqlCommand.ExecuteNonQuery();
            } catch ( Exception vException ) {
                vgLog.Error( "Error al intentar guardar una nueva operacion a partir de la informacion contenida en el mensaje SMS", vException );
            } finally {
                SingletonConex.Instancia.Close();
            }
        }

        /// <summary>
        /// Valida que el usuario que envio el mensaje existe como integrante del sistema de usuarios con acceso a la aplicacion
        /// </summary>
        /// <param name="piMensajeGSM">Objeto abstracto de un mensaje SMS, o GSM que comprende una serie de datos del numero, una cabecera que identifica la operacion, y un cuerpo o mensaje</param>
        /// <returns>Verdadero si el numero de celular pertenece a un usuario registrado</returns>
        internal Boolean ValidarCelularUsuarioGabinete( MensajeGSM piMensajeGSM ) {
            Boolean vValidacion = false;
            try {
                SqlCommand vSqlCommand = SingletonConex.Instancia.CreateCommand();
                vSqlCommand.CommandType = CommandType.StoredProcedure;
                vSqlCommand.CommandText = "uspValidarCelularUsuarioGabinete";
                vSqlCommand.Parameters.Add( new SqlParameter( "@NumeroCelular", piMensajeGSM.NumeroCelular ) );
                SingletonConex.Instancia.Open();

                // Overwrites IdUsuario with the result. A null result converts to 0, so only a
                // positive id counts as a registered user.
                piMensajeGSM.IdUsuario = Convert.ToInt32( vSqlCommand.ExecuteScalar() );

                if ( piMensajeGSM.IdUsuario > 0 ) {
                    vValidacion = true;
                }
            } catch ( Exception vException ) {
                // Returns false on error, so a database failure looks the same as an unknown
                // number.
                vgLog.Error( "Error en la validacion del numero de celular adjunto al mensaje GSM y carga del id del usuario", vException );
            } finally {
                SingletonConex.Instancia.Close();
            }
            return vValidacion;
        }
    }

}
