/*
 * Base for protocol messages: it holds the peer IPAddress, a PrototipoMensaje and the encrypted
 * payload bytes. Because it derives from Observable, any message can hold observers and notify
 * them.
 */
using System.Net;
using CoreObrorio.Patrones.Observer;
using log4net;
namespace CoreObrorio.Dominio.Mensajes
{
    public class MensajeProtocoloBase : Observable
    {
        private PrototipoMensaje vlPrototipoMensaje;
        private IPAddress vlIP;
        private byte[] vgMensajeCifrado;
        public MensajeProtocoloBase(ILog piLog) : base(piLog) { }
        public IPAddress IP
        {
            get { return vlIP; }
            set { vlIP = value; }
        }
        public PrototipoMensaje PrototipoMensaje
        {
            get { return vlPrototipoMensaje; }
            set { vlPrototipoMensaje = value; }
        }

        /// <summary>
        /// The array reference is stored as given, so later writes to the caller's array show up
        /// here.
        /// </summary>
        public byte[] MensajeCifrado
        {
            get { return vgMensajeCifrado; }
            set { vgMensajeCifrado = value; }
        }
    }
}
