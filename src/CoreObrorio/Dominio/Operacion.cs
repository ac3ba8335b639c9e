/*
 * Carries one operation as CADOperaciones loads it and NegOperaciones dispatches it: who asked for
 * it, on which cabinet, its type, state, time, linked GSM message, alert text and whether it
 * triggers a notification.
 */
using System;
using CoreObrorio.Dominio.Mensajes.GSM;

namespace CoreObrorio.Dominio
{
    public class Operacion : BaseDominio
    {
        #region Atributos
        private Usuario vlUsuario;
        /// <summary>
        /// As loaded, the cabinet holds at most one door and one device, taken from the operation's
        /// row.
        /// </summary>
        private Gabinete vlGabinete;
        private TipoOperacion vlTipoOperacion;
        private EstadoOperacion vlEstadoOperacion;
        private string vlDescripcion;
        private DateTime vlFechaHora;
        /// <summary>
        /// The loader fills only this message's Id.
        /// </summary>
        private MensajeGSM vlMensajeGSM;
        private string vlMensajeAlerta;
        /// <summary>
        /// When true, NegOperaciones sends a ModemGSMEventArgs notification for this operation.
        /// </summary>
        private bool vlGeneraNotificacion;
        #endregion

        #region Propiedades
        public Usuario Usuario
        {
            get { return vlUsuario; }
            set { vlUsuario = value; }
        }

        public Gabinete Gabinete
        {
            get { return vlGabinete; }
            set { vlGabinete = value; }
        }

        public TipoOperacion TipoOperacion
        {
            get { return vlTipoOperacion; }
            set { vlTipoOperacion = value; }
        }

        public EstadoOperacion EstadoOperacion
        {
            get { return vlEstadoOperacion; }
            set { vlEstadoOperacion = value; }
        }

        public string Descripcion
        {
            get { return vlDescripcion; }
            set { vlDescripcion = value; }
        }

        public DateTime FechaHora
        {
            get { return vlFechaHora; }
            set { vlFechaHora = value; }
        }

        public MensajeGSM MensajeGSM
        {
            get { return vlMensajeGSM; }
            set { vlMensajeGSM = value; }
        }

        public string MensajeAlerta
        {
            get { return vlMensajeAlerta; }
            set { vlMensajeAlerta = value; }
        }

        public bool GeneraNotificacion
        {
            get { return vlGeneraNotificacion; }
            set { vlGeneraNotificacion = value; }
        }
        #endregion
    }
}
