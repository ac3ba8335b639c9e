/*
 * Models one GSM modem message and parses its two text parts when they are assigned. Setting
 * ContenidoCabecera reads either a modem response starting with '+' or an "AT+" command, setting
 * the command type and the fields that type carries. Setting ContenidoMensaje splits the body into
 * space-separated tokens and fills either the terminator or the cabinet, door, operation and
 * password fields. Parse errors are logged, not thrown, and leave the fields set before the error
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace CoreObrorio.Dominio.Mensajes.GSM
{
    public class MensajeGSM : ObrorioBase
    {
        #region Campos
        private string vlContenidoMensaje;
        private string vlContenidoCabecera;
        /// <summary>
        /// Holds further messages for the same exchange. It is never filled inside this class.
        /// </summary>
        private List<MensajeGSM> vgContenidoMultiple;
        #endregion

        #region Constructor
        /// <summary>
        /// The text fields start empty, so their getters do not return null before anything is set.
        /// </summary>
        public MensajeGSM(ILog piLog)
            : base(piLog)
        {
            this.vlContenidoMensaje = string.Empty;
            this.vlContenidoCabecera = string.Empty;
            this.vgContenidoMultiple = new List<MensajeGSM>();
        }
        #endregion

        #region Propiedades
        private int vlIdUsuario;
        public int IdUsuario
        {
            get { return vlIdUsuario; }
            set { vlIdUsuario = value; }
        }

        private int vlId;
        public int Id
        {
            get { return vlId; }
            set { vlId = value; }
        }

        private TipoComandoModemGSM vlTipoComando;
        public TipoComandoModemGSM TipoComando
        {
            get { return vlTipoComando; }
            set { vlTipoComando = value; }
        }

        private PrototipoMensaje vlPrototipoMensaje;
        public PrototipoMensaje PrototipoMensaje
        {
            get { return vlPrototipoMensaje; }
            set { vlPrototipoMensaje = value; }
        }

        private TipoFormatoMensajes vlFormatoMensaje;
        public TipoFormatoMensajes FormatoMensaje
        {
            get { return vlFormatoMensaje; }
            set { vlFormatoMensaje = value; }
        }

        private EstadoMensaje vlEstado;
        public EstadoMensaje Estado
        {
            get { return vlEstado; }
            set { vlEstado = value; }
        }

        private int vlNumeroMensaje;
        public int NumeroMensaje
        {
            get { return vlNumeroMensaje; }
            set { vlNumeroMensaje = value; }
        }

        private string vlContenedorMensaje;
        public string ContenedorMensaje
        {
            get { return vlContenedorMensaje; }
            set { vlContenedorMensaje = value; }
        }

        private string vlNumeroCelular;
        public string NumeroCelular
        {
            get { return vlNumeroCelular; }
            set { vlNumeroCelular = value; }
        }

        private DateTime vlFechaMensaje;
        public DateTime FechaMensaje
        {
            get { return vlFechaMensaje; }
            set { vlFechaMensaje = value; }
        }

        private bool vlRequiereContenido;
        public bool RequiereContenido
        {
            get { return vlRequiereContenido; }
            set { vlRequiereContenido = value; }
        }

        private bool vlRequiereBorrado;
        public bool RequiereBorrado
        {
            get { return vlRequiereBorrado; }
            set { vlRequiereBorrado = value; }
        }

        private TerminacionMensajeGSM vlTerminacionMensaje;
        public TerminacionMensajeGSM TerminacionMensaje
        {
            get { return vlTerminacionMensaje; }
            set { vlTerminacionMensaje = value; }
        }

        private string vlNombreGabinete;
        public string NombreGabinete
        {
            get { return vlNombreGabinete; }
            set { vlNombreGabinete = value; }
        }

        private string vlNumeroPuerta;
        public string NumeroPuerta
        {
            get { return vlNumeroPuerta; }
            set { vlNumeroPuerta = value; }
        }

        private TipoOperacion vlTipoOperacion;
        public TipoOperacion TipoOperacion
        {
            get { return vlTipoOperacion; }
            set { vlTipoOperacion = value; }
        }

        private string vlPassword;
        public string Password
        {
            get { return vlPassword; }
            set { vlPassword = value; }
        }

        private bool vlMensajeBienFormado;
        public bool MensajeBienFormado
        {
            get { return vlMensajeBienFormado; }
            // Only the ContenidoMensaje setter changes this flag.
            private set { this.vlMensajeBienFormado = value; }
        }

        /// <summary>
        /// Contiene toda la información del mensaje.
        /// </summary>
        public string ContenidoMensaje
        {
            get
            {
                return vlContenidoMensaje;
            }
            set
            {
                // The raw value is stored before parsing, so the getter returns it even when
                // parsing fails. A null value throws at Trim, before the try, so that exception
                // reaches the caller.
                vlContenidoMensaje = value;
                // The split uses single spaces, so two spaces in a row produce an empty token and
                // change the count. For example, "A  B" yields 3 tokens.
                string[] loParametros = vlContenidoMensaje.Trim().Split(' ');
                try
                {
                    if (loParametros != null)
                    {
                        // Counts other than 1 and 4 leave every parsed field, including
                        // MensajeBienFormado, as it was.
                        switch (loParametros.Count())
                        {
                            case 1:
                                // One token must name a TerminacionMensajeGSM member, compared
                                // case-insensitively; otherwise Enum.Parse throws and the flag is
                                // set to false.
                                this.TerminacionMensaje = (TerminacionMensajeGSM)Enum.Parse(typeof(TerminacionMensajeGSM), loParametros[0], true);
                                this.MensajeBienFormado = true;
                                break;
                            case 4:
                                // "GAB1 2 3 clave" gives cabinet "GAB1", door "2", operation 3 and
                                // password "clave". A non-numeric third token throws, but the
                                // cabinet and door are already assigned by then.
                                this.NombreGabinete = loParametros[0];
                                this.NumeroPuerta = loParametros[1];
                                this.TipoOperacion = (TipoOperacion)Convert.ToInt32(loParametros[2]);
                                this.Password = loParametros[3];
                                this.MensajeBienFormado = true;
                                break;
                        }
                    }
                }
                catch (Exception p_oEx)
                {
                    this.MensajeBienFormado = false;
                    vgLog.Error("Error al interpretar el contenido del mensaje GSM: " + value, p_oEx);
                }
            }
        }

        public List<MensajeGSM> ContenidoMultiple
        {
            get { return vgContenidoMultiple; }
            set { vgContenidoMultiple = value; }
        }

        /// <summary>
        /// Contiene lo información de lo que se está requiriendo.
        /// </summary>
        public string ContenidoCabecera
        {
            get
            {
                return vlContenidoCabecera;
            }
            set
            {
                // Stored first, like the body. An empty value fails at value[0], and one shorter
                // than three characters fails at Substring; both are caught and logged.
                this.vlContenidoCabecera = value;
                try
                {
                    //// Cuando viene respuesta del modem
                    if (value[0] == '+')
                    {
                        // The four characters after '+' name the command, so "+CMGL: 3,…" gives
                        // CMGL.
                        List<string> loCabeceras = vlContenidoCabecera.Split(new char[] { ',' }).ToList();
                        this.TipoComando = (TipoComandoModemGSM)Enum.Parse(typeof(TipoComandoModemGSM),
                            loCabeceras[0].Substring(1, 4), true);
                        switch (this.TipoComando)
                        {
                            case TipoComandoModemGSM.CMGF:
                                break;
                            case TipoComandoModemGSM.CMGL:
                                // Takes the first segment from index 6 on: "+CMGL: 3" gives " 3",
                                // and Convert accepts the leading space, so the number is 3.
                                this.NumeroMensaje = Convert.ToInt32(loCabeceras[0].Trim().Substring(6, loCabeceras[0].Trim().Length - 6));
                                this.ContenedorMensaje = loCabeceras[1].Trim('"');
                                this.NumeroCelular = loCabeceras[2].Trim('"');
                                // Segments 4 and 5 hold the date and the time, split apart by the
                                // comma between them. The two-digit year gets "20" in front, only
                                // the first 8 characters of the time are kept, and segment 3 is
                                // skipped.
                                this.FechaMensaje = DateTime.Parse("20" + loCabeceras[4].Trim('"') + "," + loCabeceras[5].Trim('"').Substring(0, 8));
                                this.RequiereContenido = true;
                                this.RequiereBorrado = true;
                                break;
                        }
                    }
                    //// Cuando viene un comando AT dirigido al modem
                    else if (vlContenidoCabecera.Substring(0, 3).ToUpper() == "AT+")
                    {
                        this.PrototipoMensaje = PrototipoMensaje.Accion;
                        this.TipoComando = (TipoComandoModemGSM)Enum.Parse(typeof(TipoComandoModemGSM), vlContenidoCabecera.Substring(3, 4), true);
                        switch (this.TipoComando)
                        {
                            case TipoComandoModemGSM.CMGF:
                                // The single character after "AT+CMGF=" is parsed by enum name or
                                // numeric value, so "AT+CMGF=1" maps to the member whose value is
                                // 1.
                                this.FormatoMensaje = (TipoFormatoMensajes)Enum.Parse(typeof(TipoFormatoMensajes), vlContenidoCabecera.Substring(8, 1), true);
                                this.RequiereContenido = true;
                                this.Estado = EstadoMensaje.EnEsperaCierre;
                                break;
                            case TipoComandoModemGSM.CMGL:
                                this.RequiereContenido = true;
                                this.Estado = EstadoMensaje.EnEsperaCierre;
                                break;
                            case TipoComandoModemGSM.CMGD:
                                // Only one digit is read: "AT+CMGD=5" gives 5, but "AT+CMGD=12"
                                // gives 1.
                                this.NumeroMensaje = Convert.ToInt32(vlContenidoCabecera.Substring(8, 1));
                                this.RequiereContenido = true;
                                this.Estado = EstadoMensaje.EnEsperaCierre;
                                break;
                        }
                    }
                }
                catch (Exception p_oEx)
                {
                    vgLog.Error("Error al interpretar el contenido de la cabecera del mensaje GSM: " + value, p_oEx);
                }
            }
        }
        #endregion
    }
}
