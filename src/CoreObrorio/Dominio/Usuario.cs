namespace CoreObrorio.Dominio
{
    /// <summary>
    /// Representa a un usuario en el sistema
    /// </summary>
    public class Usuario : BaseDominio
    {
        /// <summary>
        /// Instacia la clase base Dominio
        /// </summary>
        public Usuario() { }
    }
}
