/*
 * Holds a device's configuration as plain data. Dispositivo inherits an integer Id from
 * BaseDominio and adds network addressing, receive and send ports, a description, a read interval,
 * its Gabinete, its TipoProtocolo and a list of Cerradura. Every member is a bare get/set with no
 * validation or derived values, so other code has to keep the fields consistent.
 */
using System.Collections.Generic;
using System.Net;
namespace CoreObrorio.Dominio
{
    /// <summary>
    /// Shared base for domain objects; it supplies an Id that stays zero until something assigns
    /// it.
    /// </summary>
    public class BaseDominio 
    {
        private int vgId;
        public int Id
        {
            get { return vgId; }
            set { vgId = value; }
        }
    }

    public class Dispositivo : BaseDominio
    {
        private Gabinete vlGabinete;
        private TipoProtocolo vlTipoProtocolo;
        /// <summary>
        /// Kept apart from the inherited Id, so setting IdentificadorDispositivo never changes Id,
        /// and setting Id never changes IdentificadorDispositivo.
        /// </summary>
        private int vlIdDispositivo;
        private int vlNumpuertas;
        private IPAddress vgIP;
        private IPAddress vlMascara;
        private int vlPuertoRecepcion;
        private int vlPuertoSalida;
        private string vlDescripcion;
        private long vlIntervaloLectura;
        /// <summary>
        /// Starts as null because no list is created here. The setter stores the caller's List
        /// reference, so changes made through either reference are seen by both.
        /// </summary>
        private List<Cerradura> vlCerraduras;
        #region Propiedades
        public Gabinete Gabinete
        {
            get { return vlGabinete; }
            set { vlGabinete = value; }
        }
        public TipoProtocolo TipoProtocolo
        {
            get { return vlTipoProtocolo; }
            set { vlTipoProtocolo = value; }
        }
        public int IdentificadorDispositivo
        {
            get { return vlIdDispositivo; }
            set { vlIdDispositivo = value; }
        }
        public int Numpuertas
        {
            get { return vlNumpuertas; }
            set { vlNumpuertas = value; }
        }
        public IPAddress IP
        {
            get { return vgIP; }
            set { vgIP = value; }
        }
        public IPAddress Mascara
        {
            get { return vlMascara; }
            set { vlMascara = value; }
        }
        public int PuertoRecepcion
        {
            get { return vlPuertoRecepcion; }
            set { vlPuertoRecepcion = value; }
        }
        public int PuertoSalida
        {
            get { return vlPuertoSalida; }
            set { vlPuertoSalida = value; }
        }
        public string Descripcion
        {
            get { return vlDescripcion; }
            set { vlDescripcion = value; }
        }
        public long IntervaloLectura
        {
            get { return vlIntervaloLectura; }
            set { vlIntervaloLectura = value; }
        }
        public List<Cerradura> Cerraduras
        {
            get { return vlCerraduras; }
            set { vlCerraduras = value; }
        }
        #endregion Propiedades
    }
}
