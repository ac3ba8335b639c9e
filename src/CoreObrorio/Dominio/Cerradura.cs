/*
 * Holds one lock as it is loaded by CADCerradura: its ids, infrared code, device port, return
 * time, group, description and an active flag.
 */
namespace CoreObrorio.Dominio
{
    public class Cerradura : BaseDominio
    {
        #region Atributos
        private byte vlNumeroPuertoDispositivo;
        private byte vlTiempoRetorno;
        /// <summary>
        /// Derived by the loader from the port number: 0 for ports 0–7, 1 for ports 8–15.
        /// </summary>
        private byte vlGrupo;
        private string vlCodInfrarrojo;
        private int vlIdDispositivo;
        private int vlIdPuerta;
        /// <summary>
        /// The loader sets this to true for every lock it returns.
        /// </summary>
        private bool vlEsActiva;
        private string vlDescripcion;
        #endregion

        #region Propiedades
        public byte NumeroPuertoDispositivo
        {
            get { return vlNumeroPuertoDispositivo; }
            set { vlNumeroPuertoDispositivo = value; }
        }

        public byte TiempoRetorno
        {
            get { return vlTiempoRetorno; }
            set { vlTiempoRetorno = value; }
        }

        public byte Grupo
        {
            get { return vlGrupo; }
            set { vlGrupo = value; }
        }

        public string CodInfrarrojo
        {
            get { return vlCodInfrarrojo; }
            set { vlCodInfrarrojo = value; }
        }

        public int IdDispositivo
        {
            get { return vlIdDispositivo; }
            set { vlIdDispositivo = value; }
        }

        public int IdPuerta
        {
            get { return vlIdPuerta; }
            set { vlIdPuerta = value; }
        }

        public bool EsActiva
        {
            get { return vlEsActiva; }
            set { vlEsActiva = value; }
        }

        public string Descripcion
        {
            get { return vlDescripcion; }
            set { vlDescripcion = value; }
        }
        #endregion
    }
}
