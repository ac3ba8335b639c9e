/*
 * Reads every communication protocol through one stored procedure and maps each row to a
 * ProtocoloComunicacion, taking the columns by name. Errors are logged and an empty or partial
 * list is returned, and the shared connection is closed in every case.
 */
using System;
using System.Collections.Generic;
using CoreObrorio.Dominio;
using System.Data;
using System.Data.SqlClient;
using log4net;
using CoreObrorio.CAD.Config;

namespace CoreObrorio.CAD
{
    internal class CADConfiguracion : ObrorioBase
    {
        #region Constructores
        internal CADConfiguracion(ILog piLog)
            : base(piLog)
        {

        }
        #endregion

        #region Operaciones
        internal List<ProtocoloComunicacion> CargarProtocolosTodos()
        {
            List<ProtocoloComunicacion> loProtocolos = new List<ProtocoloComunicacion>();
            try
            {
                SqlCommand loCommand = null;
                SqlDataReader loReader = null;
                ProtocoloComunicacion loProtocolo = null;

                loCommand = SingletonConex.Instancia.CreateCommand();
                loCommand.CommandType = CommandType.StoredProcedure;
                loCommand.CommandText = "uspCargarProtocolosTodos";
                SingletonConex.Instancia.Open();
                loReader = loCommand.ExecuteReader();
                while (loReader.Read())
                {
                    loProtocolo = new ProtocoloComunicacion();
                    // The row's Id is cast straight to the TipoProtocolo enum, so the table's ids
                    // must match the enum values.
                    loProtocolo.TipoProtocolo = (TipoProtocolo)Convert.ToInt32(loReader["Id"]);
                    loProtocolo.NombreProtocolo = loReader["Nombre"].ToString();
                    loProtocolo.PuertoEnvio = Convert.ToInt32(loReader["PuertoEnvio"]);
                    // The listening port column is stored as the receiving port.
                    loProtocolo.PuertoRecepcion = Convert.ToInt32(loReader["PuertoEscucha"]);
                    loProtocolos.Add(loProtocolo);
                }
            }
            catch (Exception p_oEx)
            {
                vgLog.Error("Error al cargar los protocolos", p_oEx);
            }
            finally
            {
                SingletonConex.Instancia.Close();
            }
            // After a logged failure, only the rows read so far are returned.
            return loProtocolos;
        }   
        #endregion
    }
}
