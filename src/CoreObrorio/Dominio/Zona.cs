/*
 * Holds a zone's Nombre and Descripcion as unchecked get/set properties; the Id that CADZona looks
 * rows up by is inherited, and CADZona.Modificar copies only these two fields.
 */
namespace CoreObrorio.Dominio
{
    /// <summary>
    /// Representa una zona del edificio
    /// </summary>
    public class Zona : BaseDominio
    {
        #region Atributos
        private string vlNombre;
        private string vlDescripcion;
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
        #endregion
    }
}
