/*
 * Loads the active locks for one or more doors by running a stored procedure once per door id on
 * the shared connection and turning each row into a Cerradura. Each lock's group is derived from
 * its device port number. Any failure is logged and swallowed, the rows gathered before it are
 * returned, and the connection is closed in every case.
 */
using System;
using System.Collections.Generic;
using CoreObrorio.Dominio;
using log4net;
using System.Data;
using System.Data.SqlClient;
using CoreObrorio.CAD.Config;

namespace CoreObrorio.CAD
{
    internal class CADCerradura : ObrorioBase
    {
        #region Constructores
        internal CADCerradura(ILog piLog)
            : base(piLog)
        {

        }
        #endregion

        #region Operaciones
        /// <summary>
        /// An empty id list opens and closes the connection and returns an empty list. Locks from
        /// every door accumulate in the one list, in the order the ids are given.
        /// </summary>
        internal List<Cerradura> CargarCerradurasActivasXIdPuerta(params int[] piIdPuerta)
        {
            List<Cerradura> loCerraduras = new List<Cerradura>();
            try
            {
                SqlCommand loCommand;
                SqlDataReader loReader;
                Cerradura loCerradura;

                // Opened once for all the ids. Because the commands share this connection, each
                // reader is closed before the next id's ExecuteReader, since a connection serves
                // one open reader at a time unless multiple active result sets are enabled.
                SingletonConex.Instancia.Open();
                foreach (int p_IdPuerta in piIdPuerta)
                {
                    loCommand = SingletonConex.Instancia.CreateCommand();
                    loCommand.CommandType = CommandType.StoredProcedure;
                    loCommand.CommandText = "uspCargarCerradurasActivasXIdPuerta";
                    loCommand.Parameters.Add(new SqlParameter("@IdPuerta", p_IdPuerta));
                    loReader = loCommand.ExecuteReader();
                    while (loReader.Read())
                    {
                        loCerradura = new Cerradura();
                        // Columns are read by ordinal, so this mapping depends on the procedure's
                        // column order. Column 6 is not read.
                        loCerradura.Id = Convert.ToInt32(loReader[0]);
                        loCerradura.IdDispositivo = Convert.ToInt32(loReader[1]);
                        loCerradura.CodInfrarrojo = loReader[2].ToString();
                        loCerradura.IdPuerta = Convert.ToInt32(loReader[3]);
                        loCerradura.NumeroPuertoDispositivo = Convert.ToByte(loReader[4]);
                        // Ports 0–7 give group 0 and ports 8–15 give group 1; for example, port 10
                        // falls to group 1. Any port above 15 matches no case, so Grupo keeps the
                        // byte default 0.
                        switch (loCerradura.NumeroPuertoDispositivo)
                        {
                            case 0:
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                                loCerradura.Grupo = 0;
                                break;
                            case 8:
                            case 9:
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 14:
                            case 15:
                                loCerradura.Grupo = 1;
                                break;
                        }
                        loCerradura.TiempoRetorno = Convert.ToByte(loReader[5]);
                        // Set to true without reading a flag from the row.
                        loCerradura.EsActiva = true;
                        loCerradura.Descripcion = loReader[7].ToString();
                        loCerraduras.Add(loCerradura);
                    }
                    loReader.Close();
                }
            }
            catch (Exception p_oEx)
            {
                string lsIdPuertas = string.Empty;
                foreach (int liIdPuerta in piIdPuerta) 
                {
                    lsIdPuertas += !string.IsNullOrEmpty(lsIdPuertas) ? ", " : "";
                    lsIdPuertas += liIdPuerta.ToString();
                }

                // The door ids are joined for the message; ids 3 and 7 give "3, 7".
                vgLog.Error(string.Format("Error la cargar las cerraduras activas para las puertas: {0}",
                    lsIdPuertas), p_oEx);
            }
            finally
            {
                SingletonConex.Instancia.Close();
            }
            // After an error this holds only the rows read before the failure.
            return loCerraduras;
        }
        #endregion
    }
}
