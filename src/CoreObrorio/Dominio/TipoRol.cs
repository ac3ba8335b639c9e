/*
 * Holds a user role type as unchecked get/set properties over private fields: Nombre and
 * Descripcion may stay null, IdTipoUsuario is 0 until set, and the Id the tests compare is
 * inherited.
 */
namespace CoreObrorio.Dominio
{
    /// <summary>
    /// Representa un tipo de rol de los usuarios del sistema
    /// </summary>
    public class TipoRol : BaseDominio
    {
        #region Atributos
        private string vlNombre;
        private string vlDescripcion;
        private int vlIdTipoUsuario;
        #endregion

        #region Propiedades
        public string Nombre
        {
            get { return vlNombre; }
            set { vlNombre = value; }
        }

        public string Descripcion
        {
            get { return vlDescripcion; }
            set { vlDescripcion = value; }
        }

        public int IdTipoUsuario
        {
            get { return vlIdTipoUsuario; }
            set { vlIdTipoUsuario = value; }
        }
        #endregion
    }
}
