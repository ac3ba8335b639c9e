using System;
using System.IO.Ports;
using CoreObrorio.Dominio.Mensajes.GSM;

namespace CoreObrorio.Dominio
{
    /// <summary>
    /// Clase utilizada como medio de configuracion del puerto serial, de manera independiente del protocolo en uso
    /// </summary>
    public class ModemGSM
    {
        /// <summary>
        /// Establece/obtiene el nombre del puerto serial (COM) que sera usado por el modem
        /// </summary>
        public string NombrePuerto  { get; set; }

        /// <summary>
        /// Establece/obtiene la velocidad de transferencia de datos
        /// </summary>
        public Int32 Velocidad      { get; set; }

        /// <summary>
        /// Establece/obtiene el calculo de los bits de paridad (integrados en los bits de datos) que se envian por el puerto para comprobar si los datos han sido correctamente transmitidos o recibidos
        /// </summary>
        public Parity Paridad       { get; set; }

        /// <summary>
        /// Establece/obtiene la cantidad de bits (0's o 1's) en que un dato determinado es dividido
        /// </summary>
        public Int32 BitsDatos      { get; set; }

        /// <summary>
        /// Establece/obtiene el simbolo utilizado para indicar el final de la transmision de un dato digital
        /// </summary>
        public StopBits BitsParada  { get; set; }

        /// <summary>
        /// Establece/obtiene el metodo para establecer el control de flujo (bits de inicio y finalizacion de mensajes)
        /// </summary>
        public Handshake ControlDeFlujo  { get; set; }
        
        /// <summary>
        /// Establece/obtiene el tiempo (en milisegundos) que el modem GSM debe esperar despues de enviar un comando AT para obtener la respuesta correspondiente
        /// </summary>
        public Int32 IntervaloLectura { get; set; }
    }

}
