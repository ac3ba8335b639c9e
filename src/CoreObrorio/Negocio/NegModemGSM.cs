/*
 * Drives a GSM modem with text commands and reads its replies. Outgoing AT commands are only
 * placed in vgMensajesSalida, and incoming lines are read from vgMensajesEntrada; other code must
 * move lines between these queues and the modem. ProcesarMensajes drains the input queue, groups
 * lines into MensajeGSM objects through CrearMensajeEntrada, and passes each group to
 * ValidarMensajeRecibido. That method stores messages from an accepted phone number as operations
 * through CADModemGSM and queues deletion of processed messages.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using CoreObrorio.CAD;
using CoreObrorio.Patrones.Observer;
using CoreObrorio.Dominio;
using CoreObrorio.Dominio.Mensajes.GSM;

namespace CoreObrorio.Negocio
{
    public class NegModemGSM : ObrorioBase, IObservador
    {
        private Queue<string> vgMensajesEntrada = new Queue<string>();
        private Queue<string> vgMensajesSalida = new Queue<string>();
        private NegOperaciones   vgNegOperaciones;
        #region Constructores
        public NegModemGSM(ILog piLog) : base(piLog) 
        {
            vgMensajesEntrada.DefaultIfEmpty(string.Empty);
            vgMensajesSalida.DefaultIfEmpty(string.Empty);
            // Queued first, so the modem is put into SMS text mode before any later command.
            vgMensajesSalida.Enqueue("AT+CMGF=1 \r");
            vgNegOperaciones = NegOperaciones.Instancia(piLog);
			vgNegOperaciones.AgregarObservador(this);
        }
        #endregion
        #region Propiedades
        public Queue<string> VgMensajesSalida
        {
            get { return vgMensajesSalida; }
            set { vgMensajesSalida = value; }
        }
        public Queue<string> MensajesEntrada
        {
            get { return vgMensajesEntrada; }
            set { vgMensajesEntrada = value; }
        }
        #endregion
        #region Metodos
        /// <summary>
        /// Only queues the list command; the replies have to arrive as lines in MensajesEntrada
        /// before ProcesarMensajes can handle them.
        /// </summary>
        public void ConsultarMensajesEnModem()
        {
            vgMensajesSalida.Enqueue("AT+CMGL");
        }
        public ModemGSM CargarConfiguracionModemGSM()
        {
            CoreObrorio.CAD.CADModemGSM vlCADModemGSM = new CoreObrorio.CAD.CADModemGSM(vgLog);
            return vlCADModemGSM.CargarConfiguracionModemGSM();
        }
        public void ProcesarMensajes()
        {
            // CrearMensajeEntrada dequeues follow-up lines from the same queue, so one pass of
            // this loop can consume many lines. Lines before a header that are not headers
            // themselves are dropped.
            string vlMensaje = string.Empty;
            while ( vgMensajesEntrada.Count() > 0 ) 
            {
                vlMensaje = vgMensajesEntrada.Dequeue();
                if (EsCabeceraMensaje(vlMensaje) )
                {
                    MensajeGSM vlMensajeGSM = CrearMensajeEntrada(vlMensaje);
                    ValidarMensajeRecibido(vlMensajeGSM);
                }
            }            
        }

        /// <summary>
        /// Only entries in ContenidoMultiple are stored, never the top-level message. A message is
        /// saved first and then turned into an operation. If either step throws, continue skips the
        /// deletion so the SMS stays in the modem. Messages that are malformed or come from an
        /// unknown number still reach the deletion check.
        /// </summary>
        private void ValidarMensajeRecibido( MensajeGSM piMensajeGSM)
        {
            if ( piMensajeGSM.TerminacionMensaje == TerminacionMensajeGSM.ERROR )
            {
                vgLog.Error(string.Format("Error en uno de los mensajes leidos en el modem: {0} : {1}", piMensajeGSM.ContenidoCabecera, piMensajeGSM.ContenidoMensaje));
                return;
            }
            if ( piMensajeGSM.MensajeBienFormado )
            {
                foreach (MensajeGSM vlMensajeGSM in piMensajeGSM.ContenidoMultiple)
				{
				    if (vlMensajeGSM.MensajeBienFormado )
				    {						
						if ( ValidarCelular(vlMensajeGSM) )
						{							
							CADModemGSM vlBaseDatos = new CADModemGSM(vgLog);
							try
							{
							    vlBaseDatos.GuardarMensajeGSM(vlMensajeGSM);
								vlBaseDatos.GuardarOperacion(vlMensajeGSM);
							}
		                    catch (Exception vlExcepcion)
						    {
						        vgLog.Error("Error al realizar la transaccion de convertir un mensaje GSM a operacion.",vlExcepcion);
						        // el SMS queda en el modem para leerlo de nuevo
						        continue;
						    }
						}
				    }
				    if ( vlMensajeGSM.RequiereBorrado )
				    {
				        BorrarMensajeEnModem(vlMensajeGSM.NumeroMensaje);
				    }
				}				
            }
        }
		private bool ValidarCelular(MensajeGSM piMensajeGSM)
		{
			bool vlResultado = false;
			CADModemGSM vlCADModemGSM = new CADModemGSM(vgLog);
			vlResultado = vlCADModemGSM.ValidarCelularUsuarioGabinete(piMensajeGSM);
			return vlResultado;
		}
        private MensajeGSM CrearMensajeEntrada(string piCabeceraMensaje)
        {
            // Reads lines until OK, ERROR or an empty line, and appends the terminator to
            // ContenidoMensaje as well. A nested header recurses and becomes a child. For example,
            // with "AT+CMGL", "+CMGL: 1", "hola", "OK": the child takes "holaOK". The parent then
            // continues, because its last line was a header, and ends on the empty string returned
            // by the now empty queue.
            string vlSiguiente = string.Empty;
            MensajeGSM vlMensajeGSM =  new MensajeGSM(vgLog);
            vlMensajeGSM.ContenidoCabecera = piCabeceraMensaje;
            if ( vlMensajeGSM.RequiereContenido )
            {
                do
                {
                    // una lectura incompleta del modem termina el mensaje como una linea vacia
                    vlSiguiente = vgMensajesEntrada.Count > 0 ? vgMensajesEntrada.Dequeue() : string.Empty;
                    if ( EsCabeceraMensaje(vlSiguiente) )
                    {
                        vlMensajeGSM.ContenidoMultiple.Add(CrearMensajeEntrada(vlSiguiente));
                    }
                    else
                    {
                        vlMensajeGSM.ContenidoMensaje += vlSiguiente;
                    }
                } while (!EsFinDeMensaje(vlSiguiente));
            }
            return vlMensajeGSM;
        }

        /// <summary>
        /// Trims the line and needs more than 3 characters, then accepts "AT+" in any case or a
        /// leading "+". So "+CMTI: 1" counts as a header, while "OK" and a bare "AT+" do not.
        /// </summary>
        private bool EsCabeceraMensaje(string piMensaje)
        {
            bool vlEsCabecera = false;
            string vlMensajeTrim = piMensaje.Trim();
			if ( vlMensajeTrim.Length > 3 )
			{
				if (vlMensajeTrim.Substring(0, 3).ToUpper() == "AT+" || vlMensajeTrim.Substring(0, 1) == "+")
				{
					vlEsCabecera = true;
				}
			}
            
            return vlEsCabecera;
        }
        /// <summary>
        /// Matches OK or ERROR in any case, or a blank line. The blank case also stops
        /// CrearMensajeEntrada once the input queue runs out.
        /// </summary>
        private bool EsFinDeMensaje(string piMensaje)
        {
            bool vlEsFinDeMensaje = false;
            if (piMensaje.Trim().ToUpper() == "OK"   ||  piMensaje.Trim().ToUpper() == "ERROR" || piMensaje.Trim() == string.Empty )
            {
                vlEsFinDeMensaje = true;
            }
            return vlEsFinDeMensaje;
        }

        #endregion
        /// <summary>
        /// Queues AT+CMGD with the modem's message index; nothing is removed until the queued
        /// command is sent.
        /// </summary>
        public void BorrarMensajeEnModem(int piIdMensaje)
        {
            vgMensajesSalida.Enqueue("AT+CMGD=" + piIdMensaje.ToString());
        }
        #region IObservador Members

        public void ReaccionObservador(object sender, EventArgs args)
        {
            
        }
        #endregion
    }
}
