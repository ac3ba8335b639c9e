/*
 * A single shared instance runs one background pass over every operation in the Iniciada state.
 * For each one it notifies observers: a modem event when the operation asks for a notification,
 * and a UDP event for each UDP device after the door's locks have been loaded. The pass runs once
 * per thread; there is no loop or polling.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using CoreObrorio.Dominio;
using CoreObrorio.Dominio.Mensajes.GSM;
using CoreObrorio.Patrones.Observer;
using CoreObrorio.CAD;
using CoreObrorio.Negocio.ArgumentoEventos;

namespace CoreObrorio.Negocio
{
    public sealed class NegOperaciones : Observable
    {
        #region Campos
        private static NegOperaciones vgNegOperaciones;
        private Thread vgHiloCargaOperaciones;
        private CADOperaciones vgCadOperaciones;
        #endregion

        #region Constructor
        private NegOperaciones(log4net.ILog piLog)
            : base(piLog)
        {
            this.vgCadOperaciones = new CADOperaciones(this.vgLog);
            this.vgHiloCargaOperaciones = new Thread(new ThreadStart(this.NotificadorOperaciones));
        }
        #endregion

        #region Operaciones
        /// <summary>
        /// The instance is created on the first call and is not synchronized, so concurrent first
        /// calls can build two instances. Later calls ignore piLog.
        /// </summary>
        public static NegOperaciones Instancia(log4net.ILog piLog)
        {
            if (vgNegOperaciones == null)
            {
                vgNegOperaciones = new NegOperaciones(piLog);                
            }
            return (vgNegOperaciones);
        }

        public void IniciarCargaOperaciones() 
        {
            // A Thread can be started only once, so a second call throws ThreadStateException.
            this.vgHiloCargaOperaciones.Start();
        }

        public void DetenerCargaOperaciones() 
        {
            if (this.vgHiloCargaOperaciones.IsAlive)
            {
                // Waits for the single pass to end; it does not interrupt it.
                this.vgHiloCargaOperaciones.Join();
            }
        }

        private void NotificadorOperaciones() 
        {
            List<Operacion> loOperaciones = this.vgCadOperaciones.CargarOperaciones(EstadoOperacion.Iniciada);
            foreach (Operacion p_oOperacion in loOperaciones)
            {
                
                if (p_oOperacion.GeneraNotificacion)
                {
                    base.Notify(new ModemGSMEventArgs { Operacion = p_oOperacion });
                }
                // Runs before the device loop so that UDP observers receive the operation with its
                // locks already attached.
                this.CompletarInformacionOperacion(p_oOperacion);
                {
                    foreach (Dispositivo loDispositivo in p_oOperacion.Gabinete.Dispositivos)
                    {

                        switch (loDispositivo.TipoProtocolo)
                        {
                            case TipoProtocolo.UDP:
                                // One notification is sent for each UDP device, each carrying the
                                // same operation.
                                base.Notify(new MensajeroUDPEventArgs { Operacion = p_oOperacion });
                                break;
                            default:
                                this.vgLog.Error("No se encontro informacion sobre el protocolo del dispositivo para la operacion numero: " + p_oOperacion.Id.ToString());
                                break;
                        }
                    }
                }
            }
        }
                
        private void CompletarInformacionOperacion(Operacion poOperacion)
        {
            CADCerradura loCadCerradura = new CADCerradura(vgLog);
                      
            if (poOperacion != null)
            {
                switch (poOperacion.TipoOperacion)
                {
                    case TipoOperacion.AbrirPuerta:
                    case TipoOperacion.CerrarPuerta:
                        // Door operations require the cabinet to have at least one door and one
                        // device; otherwise indexing [0] throws on the loading thread. The locks
                        // of the first door are attached to the first device.
                        poOperacion.Gabinete.Dispositivos[0].Cerraduras = loCadCerradura.CargarCerradurasActivasXIdPuerta(poOperacion.Gabinete.Puertas[0].Id);
                        break;
                    case TipoOperacion.NotificacionAlerta:
                        break;
                }
            }
        }        
        #endregion        
    }
}
