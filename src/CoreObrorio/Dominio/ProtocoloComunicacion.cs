using System;

namespace CoreObrorio.Dominio
{
    /// <summary>
    /// Encapsula las propiedades referentes a un protocolo de comunicacion usado para enviar y recibir datos o mensajes en puertos especificos
    /// </summary>
    public class ProtocoloComunicacion
    {
        /// <summary>
        /// Establece/obtiene el protocolo (como enumerador) en usado para la direccion de los datos(tanto envio como recepcion)
        /// </summary>
        public TipoProtocolo TipoProtocolo { get; set; }

        /// <summary>
        /// Establece/obtiene el nombre del protocolo de comuncacion (como cadena de caracteres) en usado para la direccion de los datos(tanto envio como recepcion) 
        /// </summary>                
        public String NombreProtocolo { get; set; }

        /// <summary>
        /// Establece/obtiene el numero de puerto de recepcion
        /// </summary>
        public Int32 PuertoRecepcion { get; set; }

        /// <summary>
        /// Establece/obtiene el numero de puerto de envio
        /// </summary>
        public Int32 PuertoEnvio{ get; set; }
    }
}
