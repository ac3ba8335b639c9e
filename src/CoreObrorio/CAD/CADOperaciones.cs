/*
 * Database access for operations. One method marks operations of given types as aborted inside a
 * single transaction and rethrows on failure. The other loads every operation in a given state
 * into an Operacion graph with its user, cabinet, optional door, optional device and message id.
 * Both open and close the shared connection themselves, so calls must not overlap on it.
 */
using System;
using System.Collections.Generic;
using CoreObrorio.Dominio;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using CoreObrorio.CAD.Config;

namespace CoreObrorio.CAD
{
    internal class CADOperaciones : ObrorioBase
    {
        #region Constructores
        internal CADOperaciones(log4net.ILog piLog)
            : base(piLog)
        {

        }
        #endregion
        
        #region Operaciones
        /// <summary>
        /// All the types are aborted together: the transaction commits only after every call
        /// succeeds, so one failure rolls all of them back. Each call receives the same reason
        /// text.
        /// </summary>
        internal void AbortarOperaciones(string piMotivoAborto, params TipoOperacion[] piTiposOperacion)
        {
            SqlTransaction loTransaction = null;
            try
            {
                SqlCommand loCommand;
                SingletonConex.Instancia.Open();
                loTransaction = SingletonConex.Instancia.BeginTransaction();
                foreach (TipoOperacion p_TipoOperacion in piTiposOperacion)
                {
                    loCommand = SingletonConex.Instancia.CreateCommand();
                    // Every command run on a connection with an open local transaction has to be
                    // enlisted in that transaction, or SqlClient refuses to run it.
                    loCommand.Transaction = loTransaction;
                    loCommand.CommandType = CommandType.StoredProcedure;
                    loCommand.CommandText = "uspAbortarOperacion";
                    loCommand.Parameters.Add(new SqlParameter("@TipoOperacion", (int)p_TipoOperacion));
                    loCommand.Parameters.Add(new SqlParameter("@Observacion", piMotivoAborto));
                    loCommand.ExecuteNonQuery();
                }
                loTransaction.Commit();
            }
            catch (Exception p_oEx)
            {
                string lsTipoOperacion = "Error al intentar abortar las operaciones de tipo:";
                // Still null if Open or BeginTransaction failed, so in that case there is nothing
                // to roll back.
                if (loTransaction != null)
                {
                    loTransaction.Rollback();
                }
                // The enum values go into the message as numbers; types 1 and 3 add " 1 3".
                foreach (TipoOperacion p_TipoOperacion in piTiposOperacion)
                {
                    var liValor = (int) p_TipoOperacion;
                    lsTipoOperacion += string.Format(" {0}", liValor.ToString());
                }
                vgLog.Error(lsTipoOperacion, p_oEx);
                // Unlike the loaders in this layer, the failure reaches the caller, after the
                // rollback and before the connection is closed in finally.
                throw p_oEx;
            }
            finally
            {
                SingletonConex.Instancia.Close();
            }
        }

        /// <summary>
        /// Each row becomes one operation. Errors are logged, not thrown, so a failure yields the
        /// operations read before it.
        /// </summary>
        public List<Operacion> CargarOperaciones(EstadoOperacion piEstadoOperacion)
        {
            int liIdPuerta = 0, liIdDispositivo = 0;
            List<Operacion> loOperaciones = new List<Operacion>();
            Operacion loOperacion = null;
            try
            {
                SqlCommand loCommand = null;
                SqlDataReader loReader = null;
                                
                loCommand = SingletonConex.Instancia.CreateCommand();
                loCommand.CommandType = CommandType.StoredProcedure;
                loCommand.CommandText = "uspCargarOperacionesXEstado";
                loCommand.Parameters.Add(new SqlParameter("@EstadoOperacion", (int)piEstadoOperacion));
                SingletonConex.Instancia.Open();
                loReader = loCommand.ExecuteReader();
                while (loReader.Read())
                {
                    loOperacion = new Operacion();
                    loOperacion.Usuario = new Usuario();
                    loOperacion.Gabinete = new Gabinete();
                    loOperacion.MensajeGSM = new Dominio.Mensajes.GSM.MensajeGSM(vgLog);
                    loOperacion.Id = Convert.ToInt32(loReader[0]);
                    loOperacion.Usuario.Id = Convert.ToInt32(loReader[1]);
                    loOperacion.Gabinete.Id = Convert.ToInt32(loReader[2]);
                    
                    // A door id of 0 or less means the operation has no door, and none is added to
                    // the cabinet.
                    liIdPuerta = Convert.ToInt32(loReader[3]);
                    if (liIdPuerta > 0)
                    {
                        Puerta loPuerta = new Puerta();
                        loPuerta.Id = liIdPuerta;
                        loOperacion.Gabinete.Puertas.Add(loPuerta);
                    }
                    loOperacion.TipoOperacion = (TipoOperacion)Convert.ToInt32(loReader[4]);
                    loOperacion.EstadoOperacion = (EstadoOperacion)Convert.ToInt32(loReader[5]);
                    loOperacion.Descripcion = loReader[6].ToString();
                    loOperacion.FechaHora = Convert.ToDateTime(loReader[7]);
                    // Only the message id is filled; the message's other fields keep the values
                    // its constructor gives them.
                    loOperacion.MensajeGSM.Id = Convert.ToInt32(loReader[8]);
                    loOperacion.MensajeAlerta = loReader[9].ToString();
                    liIdDispositivo = Convert.ToInt32(loReader[10]);
                    // A device id of 0 or less means no device, and columns 11–14 are not read for
                    // that row.
                    if (liIdDispositivo > 0)
                    {
                        Dispositivo loDispositivo = new Dispositivo();
                        loDispositivo.Id = liIdDispositivo;
                        loDispositivo.TipoProtocolo = (TipoProtocolo)Convert.ToInt32(loReader[11]);
                        loDispositivo.IdentificadorDispositivo = Convert.ToInt32(loReader[12]);
                        // A text that is not a valid IP address throws here, which ends the load
                        // through the catch below.
                        loDispositivo.IP = IPAddress.Parse(loReader[13].ToString());
                        loDispositivo.PuertoRecepcion = Convert.ToInt32(loReader[14]);
                        loOperacion.Gabinete.Dispositivos.Add(loDispositivo);
                    }
                    loOperacion.GeneraNotificacion = Convert.ToBoolean(loReader[15]);
                    loOperaciones.Add(loOperacion);
                }
            }
            catch (Exception p_oEx)
            {
                // The state is logged by its enum name.
                vgLog.Error("Error en la carga las operaciones con estado: " + Enum.GetName(typeof(EstadoOperacion), piEstadoOperacion), p_oEx);
            }
            finally
            {
                SingletonConex.Instancia.Close();
            }
            return loOperaciones;
        }
        #endregion
    }
}
