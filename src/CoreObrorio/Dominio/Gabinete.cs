using System.Collections.Generic;

namespace CoreObrorio.Dominio
{
    /// <summary>
    /// Representa un gabinete del edificio, con sus puertas y los dispositivos que las controlan
    /// </summary>
    public class Gabinete : BaseDominio
    {
        #region Atributos
        /// <summary>
        /// Both lists start empty, so loaders can Add right after construction. They are null only
        /// if a setter assigns null.
        /// </summary>
        private List<Puerta> vlPuertas = new List<Puerta>();
        private List<Dispositivo> vlDispositivos = new List<Dispositivo>();
        #endregion

        #region Propiedades
        public List<Puerta> Puertas
        {
            get { return vlPuertas; }
            set { vlPuertas = value; }
        }

        public List<Dispositivo> Dispositivos
        {
            get { return vlDispositivos; }
            set { vlDispositivos = value; }
        }
        #endregion
    }
}
