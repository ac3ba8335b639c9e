using System.IO.Ports;

namespace CoreObrorio
{
    public enum TipoEstacion
    {
        /// <summary>
        /// ServidorADispo
        /// </summary>
        ServidorADispo=0,
        /// <summary>
        /// DispoAServidor
        /// </summary>
        DispoAServidor=1
    }
    
    /// <summary>
    /// Values are explicit, run from 1 to 26 and have no zero, so default(TipoMensajeUDP) is not a
    /// named member. New members must not reuse a number.
    /// </summary>
    public enum TipoMensajeUDP
    {
        CambiarEstadoSalidaDigitalUnica = 1,

        CambiarEstadoSalidasDigitalesGrupo = 2,

        LeerEstadoEntradaDigitalUnica = 3,

        LeerEstadoEntradasDigitalesGrupo = 4,

        LeerEstadoEntradaAnalogica = 5,

        CambioEstadoEntradaDigital = 6,

        PresenciaAlarmaAnalogica = 7,

        ProgramacionAlarmaAnalogica=8,

        ProgramarRelojTiempoReal = 9,

        LeerRelojTiempoReal=10,

        ProgramarListaClaves = 11,

        LeerListaClaves=12,

        KeepAlive=13,

        ProgramarTiempoKeepAlive=14,

        LeerTipoAlimentacion =15,

        CambiarEstadoEntradaAlimentacion = 16,

        AperturaInfrarojo = 17,

        LeerEntradasDisponiblesMemoriaEventos = 18,

        LeerMemoriaEventos = 19,

        VaciarMemoriaEventos=20,

        ProgramarNumeroReintentos=21,

        ProgramacionPuertoTX=22,

        ProgramacionPuertoRX=23,

        SolicitudBinarioPuroEntradaAnalogica = 24,

        ProgramacionCodigoInfrarrojo=25,

        ProgramacionDireccionIP=26
    }    

    /// <summary>
    /// Names match the AT+CMGF, AT+CMGL and AT+CMGD modem commands.
    /// </summary>
    public enum TipoComandoModemGSM
    {
        CMGF = 0,

        CMGL = 1,

        CMGD = 2
    }

    /// <summary>
    /// PDU is 0 and Texto is 1, the same mode numbers that AT+CMGF takes.
    /// </summary>
    public enum TipoFormatoMensajes
    {
        PDU= 0,

        Texto= 1
    }
    
    public enum TipoPuerto
    {
        Envio = 0,

        recepcion = 1
    }

    public enum TipoProtocolo
    {
        UDP = 1
    }

    public enum PrototipoMensaje
    {
        Accion = 0,

        Confirmacion = 1
    }
    
    public enum TipoDispositivo
    {
        ObrorioMini = 0
    }

    /// <summary>
    /// Abierto is 0, so an unset value reads as open.
    /// </summary>
    public enum EstadoMensaje
    {
        /// <summary>
        /// El mensaje ha sido recibido por el modem GSM de recepcion, pero no se le ha asociado ninguna accion
        /// </summary>
        Abierto = 0,
        /// <summary>
        /// El mensaje ha concluido el proceso de parametrizacion de la respectiva operacion, solo resta esperar el respectivo cambio de estado del dispositivo
        /// </summary>
        EnEsperaCierre = 1,
        /// <summary>
        /// El mensaje ha llegado a concluido exitosamente, y no hay nada en que mas gestionar
        /// </summary>
        Cerrado = 2
    }

    /// <summary>
    /// ERROR is 0, so an unset value reads as ERROR rather than OK.
    /// </summary>
    public enum TerminacionMensajeGSM
    {
        ERROR = 0,
        OK = 1
    }

    public enum TipoAlimentacion
    {
        /// <summary>
        /// El equipo esta siendo alimentado por voltaje de caja
        /// </summary>
        Principal = 0,
        /// <summary>
        /// El equipo esta siendo alimentado por la bateria
        /// </summary>
        Bateria = 1
    }

    /// <summary>
    /// Starts at 1, so default(TipoOperacion) is not a named member.
    /// </summary>
    public enum TipoOperacion
    {
        AbrirPuerta = 1,

        CerrarPuerta = 2,

        NotificacionAlerta = 3
    }


    /// <summary>
    /// Starts at 1 like TipoOperacion. The numbers do not follow the order in which the states
    /// happen, so don't compare states by value.
    /// </summary>
    public enum EstadoOperacion
    {

        EnProceso = 1,

        Terminada = 2,

        Fallida = 3,

        Iniciada = 4,

        Cancelada = 5
    }
}
