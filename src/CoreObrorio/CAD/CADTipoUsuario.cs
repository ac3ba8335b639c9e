/*
 * Returns every TipoUsuario row ordered by Nombre, after calling BaseCAD.inicializarDataContext so
 * the query runs on the shared BaseCAD.Entidades context.
 */
using System.Linq;
using System.Collections.Generic;
using CoreObrorio.Dominio;
using System.Data.SqlClient;

namespace CoreObrorio.CAD
{
    public class CADTipoUsuario : BaseCAD
    {

        public List<TipoUsuario> ListarTodos()
        {
            BaseCAD.inicializarDataContext();
            IQueryable<TipoUsuario> query = BaseCAD.Entidades.TipoUsuario.OrderBy(tu => tu.Nombre);
            return query.ToList<TipoUsuario>();
        }
    }
}
