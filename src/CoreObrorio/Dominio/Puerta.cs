namespace CoreObrorio.Dominio
{
    /// <summary>
    /// Representa una puerta de un gabinete
    /// </summary>
    public class Puerta : BaseDominio
    {
        /// <summary>
        /// Instacia la clase base Dominio
        /// </summary>
        public Puerta() { }
    }
}
