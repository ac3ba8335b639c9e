/*
 * Models one UDP protocol message as a flat set of byte-sized fields, each meant to map onto part
 * of a frame. Two properties derive state from others: setting TipoMensajeUDP decides
 * NecesitaConfirmacionEspecial, and setting IdDispositivoCompleto splits the id into a low and a
 * high byte. EstadoGrupoByte converts in both directions between the eight-entry bool array
 * EstadoGrupo and a single byte. Setting Checksum raises CreadoChecksum. Clone makes a shallow
 * copy, so array fields are shared between the copy and the original.
 */
using System;
using log4net;

namespace CoreObrorio.Dominio.Mensajes.Protocolo.UDP
{
    public class MensajeUDP : MensajeProtocoloBase
    {
        #region Declaradion de Variables miembro
        private TipoMensajeUDP vgTipoMensajeUDP;
        private byte vgChecksum;
        #endregion
        #region Constructor
        public MensajeUDP(ILog piLog) : base(piLog) { }
        #endregion 
        #region Propiedades
        
        public TipoMensajeUDP TipoMensajeUDP
        {
            get { return vgTipoMensajeUDP; }
            // Writing this property is the only way NecesitaConfirmacionEspecial changes. The
            // read-type messages listed below turn it on and every other type turns it off, so a
            // later write to TipoMensajeUDP overrides the earlier result.
            set
            {
                vgTipoMensajeUDP = value;
                switch (value)
                {
                    case TipoMensajeUDP.LeerEstadoEntradaDigitalUnica:
                    case TipoMensajeUDP.LeerEstadoEntradasDigitalesGrupo:
                    case TipoMensajeUDP.LeerEstadoEntradaAnalogica:
                    case TipoMensajeUDP.LeerRelojTiempoReal:
                    case TipoMensajeUDP.LeerListaClaves:
                    case TipoMensajeUDP.LeerTipoAlimentacion:
                    case TipoMensajeUDP.LeerEntradasDisponiblesMemoriaEventos:
                    case TipoMensajeUDP.LeerMemoriaEventos:
                    case TipoMensajeUDP.SolicitudBinarioPuroEntradaAnalogica:
                        NecesitaConfirmacionEspecial = true;
                        break;
                    default:
                        NecesitaConfirmacionEspecial = false;
                        break;
                }
            }
        }
        public TipoEstacion TipoEstacionEnviaMensaje { get; set; }
        public bool NecesitaConfirmacionEspecial { get; private set; }
        public TipoMensajeUDP TipoMensajeUDPConfirmacion { get; set; }
        public byte NumeroClaveEncriptar { get; set; }
        public byte IdCliente { get; set; }
        public byte IdDispositivoParteBaja { get; set; }
        public byte IdDispositivoParteAlta { get; set; }
        public byte NumeroSalidaDigital { get; set; }
        public byte EstadoSalidaDigital { get; set; }
        public byte SegundosRetornoEstadoOriginal { get; set; }
        private int vgIdDispositivoCompleto = 0;
        public int IdDispositivoCompleto
        {
            get { return vgIdDispositivoCompleto; }
            // BitConverter uses the machine byte order, so on a little-endian host 258 (0x0102)
            // gives ParteBaja 0x02 and ParteAlta 0x01. Bytes 2 and 3 are dropped, so values above
            // 65535 lose their upper bits. Setting the two parts directly leaves
            // IdDispositivoCompleto unchanged.
            set {
                vgIdDispositivoCompleto = value;
                byte[] vlMascara = BitConverter.GetBytes(vgIdDispositivoCompleto);
                IdDispositivoParteBaja = vlMascara[0];
                IdDispositivoParteAlta = vlMascara[1];
            }
        }
		public byte NumeroGrupo { get; set; }
        private bool[] vgEstadoGrupo = new bool[8];
        public bool[] EstadoGrupo
        {
            get { return vgEstadoGrupo; }
            set { vgEstadoGrupo = value;}
        }
		public byte EstadoGrupoByte
		{
			// BitArray puts array index 0 in the least significant bit, so
			// {true,false,true,false,false,false,false,false} reads as 5. Entries missing past
			// index 7 count as zero bits, and the array must hold at most 8 entries to fit the
			// one-byte buffer.
			get {
                byte[] vlValorEstadoGrupo = new byte[1];
                System.Collections.BitArray laMascaraDeBits = new System.Collections.BitArray(vgEstadoGrupo);
                laMascaraDeBits.CopyTo(vlValorEstadoGrupo, 0);
                return vlValorEstadoGrupo[0];
			}
            // Writes the bits into the existing array rather than replacing it, so code already
            // holding EstadoGrupo sees the change. For example, 5 sets indexes 0 and 2 to true.
            // The array needs at least 8 entries.
            set
            {
                System.Collections.BitArray laMascaraDeBits = new System.Collections.BitArray(new byte[]{value});
                laMascaraDeBits.CopyTo(vgEstadoGrupo, 0);
			}
		}

		public byte NumeroEntrada { get; set; }
        public bool EstadoEntrada { get; set; }
        /// <summary>
        /// Defaults to four zero bytes so the field is never null before assignment.
        /// </summary>
        private byte[] vgValoresEntradaAnalogica = new byte[4]{ 0x00,0x00,0x00,0x00};
        public byte[] ValoresEntradaAnalogica
        {
            get { return vgValoresEntradaAnalogica; }
            set { vgValoresEntradaAnalogica = value; }
        }
		
        private byte[] vgValoresProgramacionAlarmaAnalogica = new byte[8];

        public byte[] ValoresProgramacionAlarmaAnalogica
        {
            get { return vgValoresProgramacionAlarmaAnalogica; }
            set { vgValoresProgramacionAlarmaAnalogica= value; }
        }
		/// <summary>
		/// Each field holds one value in BCD, so for example 45 seconds is stored as 0x45, not 45.
		/// </summary>
		public byte SegundosBCD { get; set; }
		public byte MinutosBCD { get; set; }
		public byte HoraMilitarBCD { get; set; }
		public byte DiaBCD { get; set; }
		public byte DiaSemanaBCD { get; set; }
		public byte MesBCD { get; set; }
		public byte AnoBCD { get; set; }
		public byte[] Claves { get; set; }
        public byte SegundosBajo { get; set; }
        public byte SegundosAlto { get; set; }
		public TipoAlimentacion TipoAlimentacion { get; set; }
		public byte NumeroMensajesMemoria { get; set; }
		public byte NumeroMensaje { get; set; }
		public TipoMensajeUDP TipoMensajeUDPMemoria { get; set; }
		//Numero de reintentos del mensaje
		public byte NumeroReintentos { get; set; }
		public byte PuertoParte1 { get; set; }
		public byte PuertoParte2 { get; set; }
		public byte PuertoParte3 { get; set; }
		public byte PuertoParte4 { get; set; }
		public byte BinarioPuroParte1 { get; set; }
		public byte BinarioPuroParte2 { get; set; }
		public byte BinarioPuroParte3 { get; set; }
		public byte BinarioPuroParte4 { get; set; }
		public byte CodInfrarrojoParte1{ get; set; }
		public byte CodInfrarrojoParte2{ get; set; }
		public byte CodInfrarrojoParte3{ get; set; }
		public byte CodInfrarrojoParte4{ get; set; }
		public byte IpParte1 { get; set; }
		public byte IpParte2 { get; set; }
		public byte IpParte3 { get; set; }
		public byte IpParte4 { get; set; }
		public byte MascaraParte1{ get; set; }
		public byte MascaraParte2{ get; set; }
		public byte MascaraParte3{ get; set; }
		public byte MascaraParte4{ get; set; }

        public byte TamanoCargaDatos { get; set; }
        #region Operacion
        public Operacion Operacion { get; set; }
        #endregion
        private bool vgCreadoChecksum = false;
        public bool CreadoChecksum
        {
            get { return vgCreadoChecksum; }
            private set { vgCreadoChecksum = value; }
        }
        /// <summary>
        /// Assigning any value, zero included, marks CreadoChecksum. The flag never goes back to
        /// false on this instance.
        /// </summary>
        public byte Checksum
        {
            get { return vgChecksum; }
            set
            {
                vgChecksum = value;
                CreadoChecksum = true;
            }
        }
        private byte[] vgMensajeDecifrado;
        public byte[] MensajeDecifrado
        {
            get { return vgMensajeDecifrado; }
            set { vgMensajeDecifrado = value; }
        }
        #endregion
        #region Metodos
        /// <summary>
        /// MemberwiseClone is shallow. EstadoGrupo, ValoresEntradaAnalogica,
        /// ValoresProgramacionAlarmaAnalogica, Claves, MensajeDecifrado and MensajeCifrado are the
        /// same arrays as in the original, so setting EstadoGrupoByte on the clone also changes the
        /// original. The copied observer delegate means the clone notifies the same observers.
        /// </summary>
        public MensajeUDP Clone()
        {
            return (MensajeUDP)this.MemberwiseClone();
        }
        #endregion
    }
}
