using System;
using System.Collections.Generic;
using log4net;
using System.Data.SqlClient;
using CoreObrorio.Dominio;
using System.Net;
using CoreObrorio.CAD.Config;
using System.Data;
namespace CoreObrorio.CAD
{
    /// <summary>
    /// Parametrizacion de la informacion de IP's que aplican para las centrales, y respuesta del modem GSM
    /// </summary>
    class CADDispositivos : ObrorioBase
    {
        /// <summary>
        /// Instancia la clase de log y se apoya en la logica de su constructor padre
        /// </summary>
        /// <param name="piLog">Interface que estructura el registro de eventos en log</param>
        internal CADDispositivos( ILog piLog ) : base( piLog ) { }

        /// <summary>
        /// Loads every device of the given protocol, reading columns by name. Each device gets a
        /// Gabinete holding only its id. A failure on any row is logged, and the devices read
        /// before that row are returned.
        /// </summary>
        internal List<Dispositivo> CargarDispositivosPorProtocolo( TipoProtocolo piTipoProtocolo ) {
            List<Dispositivo> vLDispositivos = new List<Dispositivo>();
            try {
                SqlCommand vCommand = SingletonConex.Instancia.CreateCommand();
                vCommand.CommandType = CommandType.StoredProcedure;
                vCommand.CommandText = "uspCargarDispositivosPorProtocolo";
                vCommand.Parameters.Add( new SqlParameter( "@TipoProtocolo", piTipoProtocolo ) );

                // Opened after the command is built. It is closed in finally even when reading
                // fails.
                SingletonConex.Instancia.Open();
                SqlDataReader vReader = vCommand.ExecuteReader();
                while ( vReader.Read() ) {

                    Dispositivo vDispositivo = new Dispositivo();
                    vDispositivo.Gabinete = new Gabinete();

                    //información relativa al dispositivo
                    vDispositivo.Id = Convert.ToInt32( vReader[ "Id"] );
                    vDispositivo.Gabinete.Id = Convert.ToInt32( vReader["IdGabinete"] );
                    // This is an unboxing cast, so the column must come back as the enum's
                    // underlying integer type or the cast throws.
                    vDispositivo.TipoProtocolo = ( TipoProtocolo )vReader[ "IdTipoProtocolo" ];
                    vDispositivo.IdentificadorDispositivo = Convert.ToInt32( vReader[ "Identificador" ] );
                    vDispositivo.Numpuertas = Convert.ToInt32(vReader["NumeroAperturas"]);
                    // IPAddress.Parse throws on an empty or malformed address, and that ends the
                    // whole load at this row.
                    vDispositivo.IP = IPAddress.Parse( vReader[ "DireccionIP" ].ToString() );
                    vDispositivo.Mascara = IPAddress.Parse( vReader[ "Mascara" ].ToString() );
                    vDispositivo.PuertoSalida = Convert.ToInt32( vReader[ "PuertoSalida" ]  );
                    vDispositivo.PuertoRecepcion = Convert.ToInt32(vReader[ "PuertoEscucha" ]);
                    vDispositivo.Descripcion = vReader[ "Descripcion" ].ToString();
                    //intervalo de lectura por dispositivo
                    vDispositivo.IntervaloLectura = Convert.ToInt64(vReader["IntervaloLectura"]);                    
                    //almacenamiento en la lista de dispositivos
                    vLDispositivos.Add( vDispositivo );            
                }
            } catch ( Exception ex ) {
                vgLog.Error( "Error al cargar los dispositivos por protocolo", ex );               
            } finally {
                SingletonConex.Instancia.Close();
            }
            return vLDispositivos;
        }
    }
}
