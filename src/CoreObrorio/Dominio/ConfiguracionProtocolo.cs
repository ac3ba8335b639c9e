using System;

namespace CoreObrorio.Dominio {
    /// <summary>
    /// Clase generica que contiene los parametros necesarios para la inicializacion de las conexiones (seriales o por socket) involucradas en el tema de comunicaciones
    /// </summary>
    public class ConfiguracionProtocolo : BaseDominio {
        /// <summary>
        /// Establece/obtiene el numero de puerto seial sobre el que el departamento de informatica asoció al modem GSM que esta disponible para la central de alarmas
        /// </summary>
        public Int32 Puerto     { get; set; }

        /// <summary>
        /// Establece/obtiene la breve descripcion sobre la utilidad del puerto(NamedPipes) involucrado en la comunicacion de pc remota y el sistema central
        /// </summary>
        public String Descripcion { get; set; }
    }
}
