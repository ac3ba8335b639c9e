namespace CoreObrorio.Dominio
{
    /// <summary>
    /// Representa un tipo de usuario del sistema
    /// </summary>
    public class TipoUsuario : BaseDominio
    {
        #region Atributos
        /// <summary>
        /// Plain field with no validation. It is null until set.
        /// </summary>
        private string vlNombre;
        #endregion

        #region Propiedades
        public string Nombre
        {
            get { return vlNombre; }
            set { vlNombre = value; }
        }
        #endregion
    }
}
