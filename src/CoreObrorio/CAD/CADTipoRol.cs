/*
 * Creates, updates, deletes, looks up and lists TipoRol records through the shared
 * BaseCAD.Entidades context. Every method calls BaseCAD.inicializarDataContext before touching
 * Entidades, and writes take effect only at SubmitChanges.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CoreObrorio.Dominio;


namespace CoreObrorio.CAD
{
    public class CADTipoRol : BaseCAD
    {

        public void Insertar(TipoRol tiporol)
        {
            BaseCAD.inicializarDataContext();
            BaseCAD.Entidades.TipoRol.InsertOnSubmit(tiporol);
            BaseCAD.Entidades.SubmitChanges();
        }

        public void Modificar(TipoRol tiporol)
        {
            BaseCAD.inicializarDataContext();
            // Single throws when no row, or more than one row, has this Id, so an unknown Id ends
            // the update with an exception instead of doing nothing.
            TipoRol _tiporol = BaseCAD.Entidades.TipoRol.Single(r => r.Id == tiporol.Id);
            // Only Nombre, Descripcion and IdTipoUsuario are copied onto the loaded entity, so any
            // other field on the passed object is ignored.
            _tiporol.Nombre = tiporol.Nombre;
            _tiporol.Descripcion = tiporol.Descripcion;
            _tiporol.IdTipoUsuario = tiporol.IdTipoUsuario;
            BaseCAD.Entidades.SubmitChanges();
        }

        public void Eliminar(decimal id)
        {
            BaseCAD.inicializarDataContext();
            // As in Modificar, Single throws if the Id does not match exactly one row.
            TipoRol _tiporol = BaseCAD.Entidades.TipoRol.Single(r => r.Id == id);
            BaseCAD.Entidades.TipoRol.DeleteOnSubmit(_tiporol);
            BaseCAD.Entidades.SubmitChanges();
        }

        public TipoRol ObtenerPorID(decimal id)
        {
            BaseCAD.inicializarDataContext();
            IQueryable<TipoRol> query = BaseCAD.Entidades.TipoRol.Where(tr => tr.Id == id);
            // SingleOrDefault returns null when no row matches, unlike Modificar and Eliminar,
            // which throw.
            return query.SingleOrDefault<TipoRol>();
        }

        public List<TipoRol> ListarTodos()
        {
            BaseCAD.inicializarDataContext();
            IQueryable<TipoRol> query = BaseCAD.Entidades.TipoRol.OrderBy(tr => tr.Nombre);
            return query.ToList<TipoRol>();
        }

        public List<TipoRol> ListarParametro(string valorbuscar)
        {
            BaseCAD.inicializarDataContext();
            // Matches rows whose Nombre or Descripcion starts with the text, because "%" is
            // appended: "Adm" becomes the LIKE pattern "Adm%". Wildcards in the caller's text stay
            // active, and a null text yields "%".
            IQueryable<TipoRol> query = BaseCAD.Entidades.TipoRol.OrderBy(tr => tr.Nombre)
                                         .Where(tr => System.Data.Linq.SqlClient.SqlMethods.Like(tr.Nombre, valorbuscar + "%")
                                                || System.Data.Linq.SqlClient.SqlMethods.Like(tr.Descripcion, valorbuscar + "%"));
            return query.ToList<TipoRol>();
        }

    }
}
