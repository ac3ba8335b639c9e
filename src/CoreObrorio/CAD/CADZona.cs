/*
 * Inserts, updates and deletes Zona rows through LINQ to SQL. Each method first replaces the
 * static BaseCAD.Entidades context with a new one, then queries and submits through it.
 */
using System.Linq;
using CoreObrorio.Dominio;

namespace CoreObrorio.CAD
{
    public class CADZona : BaseCAD
    {

        public void Insertar(Zona zona)
        {
            BaseCAD.inicializarDataContext();
            BaseCAD.Entidades.Zona.InsertOnSubmit(zona);
            BaseCAD.Entidades.SubmitChanges();
        }

        public void Modificar(Zona zona)
        {
            BaseCAD.inicializarDataContext();
            // Single throws if no row, or more than one, has this Id; only Nombre and Descripcion
            // are copied over.
            Zona _zona = BaseCAD.Entidades.Zona.Single(z => z.Id == zona.Id);
            _zona.Nombre = zona.Nombre;
            _zona.Descripcion = zona.Descripcion;
            BaseCAD.Entidades.SubmitChanges();
        }

        public void Eliminar(decimal id)
        {
            BaseCAD.inicializarDataContext();
            Zona _zona = BaseCAD.Entidades.Zona.Single(z => z.Id == id);
            BaseCAD.Entidades.Zona.DeleteOnSubmit(_zona);
            BaseCAD.Entidades.SubmitChanges();
        }

    }
}
