/*
 * Thin business layer over the CAD data classes for configuration data: communication protocols,
 * zones, role types and user types. Each method creates a fresh CAD object per call and passes its
 * argument straight through. No state is kept between calls. The only business rule applied here
 * is the protocol filter, which keeps protocols that have both ports set.
 */
using CoreObrorio.CAD;
using CoreObrorio.Dominio;
using log4net;
using System.Collections.Generic;
using System.Linq;

namespace CoreObrorio.Negocio
{
    public class NegConfiguracion : ObrorioBase
    {
        /// <summary>
        /// The log goes to ObrorioBase and comes back as vgLog, which only CADConfiguracion
        /// receives; the other CAD classes are built without it.
        /// </summary>
        public NegConfiguracion(ILog piLog)
            : base(piLog)
        {

        }

        #region Protocolo

        public List<ProtocoloComunicacion> CargarProtocolosAptosComunicacion()
        {
            CADConfiguracion vlCADConfiguracion = new CADConfiguracion(vgLog);
            // Keeps a protocol only when both PuertoEnvio and PuertoRecepcion are above zero. For
            // example, send 5000 and receive 0 is dropped. Zero or negative ports mark a protocol
            // that cannot communicate.
            var vlProtocolosAptos = vlCADConfiguracion.CargarProtocolosTodos().Where(protocolo => protocolo.PuertoEnvio > 0 && protocolo.PuertoRecepcion > 0);
            return vlProtocolosAptos.ToList();
        }

        #endregion

        #region Zona & Menu Zona        

        public void ZonaInsertar(Zona zona)
        {
            // Failures from the CAD layer are not caught here and reach the caller unchanged.
            CADZona cadZona = new CADZona();
            cadZona.Insertar(zona);
        }

        public void ZonaModificar(Zona zona)
        {
            CADZona cadZona = new CADZona();
            cadZona.Modificar(zona);
        }

        public void ZonaEliminar(decimal id)
        {
            CADZona cadZona = new CADZona();
            cadZona.Eliminar(id);
        }

        #endregion


        #region TipoRol & Menu TipoRol


        public void TipoRolInsertar(TipoRol tiporol)
        {
            CADTipoRol cadTipoRol = new CADTipoRol();
            cadTipoRol.Insertar(tiporol);
        }

        public void TipoRolModificar(TipoRol tiporol)
        {
            CADTipoRol cadTipoRol = new CADTipoRol();
            cadTipoRol.Modificar(tiporol);
        }

        public void TipoRolEliminar(decimal id)
        {
            CADTipoRol cadTipoRol = new CADTipoRol();
            cadTipoRol.Eliminar(id);
        }

        public List<TipoRol> TipoRolListarTodos()
        {
            List<TipoRol> vlLStTipoRol;
            CADTipoRol cadTipoRol = new CADTipoRol();
            vlLStTipoRol = cadTipoRol.ListarTodos();
            return vlLStTipoRol;
        }

        public TipoRol TipoRolObtenerPorID(decimal id)
        {
            TipoRol tipoRol;
            CADTipoRol cadTipoRol = new CADTipoRol();
            tipoRol = cadTipoRol.ObtenerPorID(id);
            return tipoRol;
        }

        public List<TipoRol> TipoRolListarPametro(string valorbuscar)
        {
            List<TipoRol> vlLStTipoRol;
            CADTipoRol cadTipoRol = new CADTipoRol();
            // The search text is passed untouched; how it is matched, and how null or empty text
            // is handled, is decided by CADTipoRol.ListarParametro.
            vlLStTipoRol = cadTipoRol.ListarParametro(valorbuscar);
            return vlLStTipoRol;
        }

     #endregion



        #region TipoUsuario

        public List<TipoUsuario> TipoUsuarioListarTodos()
        {
            List<TipoUsuario> vlLStTipoUsuario;
            CADTipoUsuario cadTipoUsuario = new CADTipoUsuario();
            vlLStTipoUsuario = cadTipoUsuario.ListarTodos();
            return vlLStTipoUsuario;
        }


        #endregion
    }
}
