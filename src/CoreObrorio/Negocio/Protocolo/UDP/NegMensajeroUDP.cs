/*
 * Runs the UDP exchange with devices. Raw datagrams handed to RecepcionarMensajeCola are queued,
 * and a background thread started by IniciarNegocio decrypts each one, checks its XOR checksum and
 * reads its header. That thread then classes the message as the reply to a pending action or as a
 * new action that needs a confirmation sent back. Outgoing messages are built when NegOperaciones
 * notifies an operation, one per device and lock group, as header, payload size, payload and
 * checksum, XOR-encrypted with a one-byte key sent in clear. Senders drain the outgoing queue
 * through SacarMensajeCola, which keeps actions pending until a matching reply arrives. The key
 * table and the message being assembled are shared by the verifier thread and the notifying thread
 * and are guarded by one lock.
 */
using CoreObrorio.Dominio;
using CoreObrorio.Dominio.Mensajes.Protocolo.UDP;
using CoreObrorio.Negocio.ArgumentoEventos;
using CoreObrorio.Patrones.Observer;
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CoreObrorio.Negocio.Protocolo.UDP
{
    /// <summary>
    /// Maneja las respuestas a las peticiones del observador
    /// </summary>
    public class NegMensajeroUDP : ObrorioBase, IObservador
    {
        /// <summary>
        /// Validated incoming messages, already tagged as Accion or Confirmacion, are appended here
        /// by the verifier thread.
        /// </summary>
        Queue<MensajeUDP> vgColaEntradaDispositivos;
        /// <summary>
        /// Outgoing queue fed from three places: confirmations built by the verifier thread,
        /// messages built from notified operations, and pending messages that notify this observer
        /// again.
        /// </summary>
        ConcurrentQueue<MensajeUDP> vgColaSalidaDispositivos;
        /// <summary>
        /// Raw datagrams waiting for the verifier thread; filled from the receiving side through
        /// RecepcionarMensajeCola.
        /// </summary>
        ConcurrentQueue<MensajeUDP> vgMensajesRecibidos;
        /// <summary>
        /// Actions already handed out by SacarMensajeCola that still wait for a device reply. Every
        /// read and write locks this list, because both the verifier thread and the sending side
        /// use it.
        /// </summary>
        List<MensajeUDP> vgMensajesConfirmacion;
        Thread vgHiloVerificador;

        NegOperaciones vgNegOperaciones;
        CAD.CADContenidoLlave vgCADContenidoLlave;
        /// <summary>
        /// Key table, filled on first use with 256 entries, each byte 0..255 mapped to itself. The
        /// same object is the lock taken while outgoing bytes are built.
        /// </summary>
        Dictionary<Byte, Byte> vgLlaves = new Dictionary<byte, byte>();
        /// <summary>
        /// volatile so that the verifier loop sees the stop request that DetenerNegocio sets from
        /// another thread.
        /// </summary>
        volatile bool vgTerminar = false;
        /// <summary>
        /// Message being assembled by CrearMensajeDecifrado and read by PrepararMensajeDecifrado.
        /// It is meaningful only while the lock on vgLlaves is held.
        /// </summary>
        MensajeUDP vgMensajeUDP = null;

        public NegMensajeroUDP(ILog piLog)
            : base(piLog)
        {
            // The thread is created here but not started. Subscribing to NegOperaciones already
            // lets notified operations fill the outgoing queue before IniciarNegocio is called.
            vgColaEntradaDispositivos = new Queue<MensajeUDP>();
            vgColaSalidaDispositivos = new ConcurrentQueue<MensajeUDP>();
            vgMensajesConfirmacion = new List<MensajeUDP>();
            vgMensajesRecibidos = new ConcurrentQueue<MensajeUDP>();
            vgHiloVerificador = new Thread(Verificador);
            vgNegOperaciones = NegOperaciones.Instancia(piLog);
            vgNegOperaciones.AgregarObservador(this);            
            vgCADContenidoLlave = new CAD.CADContenidoLlave(vgLog);
        }

        public void IniciarNegocio()
        {
            // A Thread object can be started only once, so a second call, or a call after
            // DetenerNegocio, throws ThreadStateException.
            vgHiloVerificador.Start();
        }

        public void DetenerNegocio()
        {
            // Setting the flag ends the loop after its current pass. The two-second pause comes
            // before Join, which then blocks until the thread has exited. Anything still in
            // vgMensajesRecibidos is left unprocessed.
            vgTerminar = true;
            Thread.Sleep(2000);
            vgHiloVerificador.Join();
        }

        private void Verificador()
        {
            // Handles one received message per pass. A message is dropped when decryption,
            // checksum or header reading fails. Otherwise it is paired with pending actions,
            // tagged, answered if needed and moved to the input queue.
            while (!vgTerminar)
            {
                MensajeUDP vlMensaje;
                if (vgMensajesRecibidos.TryDequeue(out vlMensaje))
                {
                    // hace la validacion de los checksum
                    if (!VerificarMensajeValido(vlMensaje))
                    {
                        // si el cheksum fallo el mensaje no lo toma en cuenta y
                        // continua el ciclo para tratar el siguiente mensaje
                        continue;
                    }

                    List<MensajeUDP> vlMensajesPorConfirmar;
                    // The matches are copied to a list while the lock is held, so
                    // EliminarMensajesConfirmacion can take the same lock afterwards without
                    // iterating a list that is changing.
                    lock (vgMensajesConfirmacion)
                        vlMensajesPorConfirmar = vgMensajesConfirmacion.Where(vlMensajePorConfirmar => object.Equals(vlMensajePorConfirmar.IP, vlMensaje.IP) && vlMensajePorConfirmar.TipoMensajeUDP == vlMensaje.TipoMensajeUDP).ToList();
                    // A reply matches a pending action when it comes from the same IP and has the
                    // same TipoMensajeUDP. Every match is removed, so two pending actions of one
                    // type to one device are both cleared by a single reply.
                    if (vlMensajesPorConfirmar.Count() > 0)
                    {
                        vlMensaje.PrototipoMensaje = PrototipoMensaje.Confirmacion;
                        EliminarMensajesConfirmacion(vlMensajesPorConfirmar);
                    }
                    else
                    {
                        // No pending action matched, so the device started this exchange. It is
                        // tagged Accion and answered with a confirmation built from a copy.
                        vlMensaje.PrototipoMensaje = PrototipoMensaje.Accion;
                        CrearMensajeConfirmacion(vlMensaje);
                    }

                    // Both confirmations and device actions reach the input queue; the
                    // PrototipoMensaje set above is what tells them apart.
                    vgColaEntradaDispositivos.Enqueue(vlMensaje);
                }
            }
        }

        private void CrearMensajeConfirmacion(MensajeUDP piMensaje)
        {
            // The reply is a clone, so the received message that goes to the input queue keeps its
            // own station, prototype and byte arrays.
            MensajeUDP vlMensajeConfirmacion = piMensaje.Clone();
            vlMensajeConfirmacion.TipoEstacionEnviaMensaje = TipoEstacion.ServidorADispo;
            vlMensajeConfirmacion.PrototipoMensaje = PrototipoMensaje.Confirmacion;
            if (vlMensajeConfirmacion.NecesitaConfirmacionEspecial)
                CompletarMensajeConfirmacion(vlMensajeConfirmacion);

            // The confirmation is queued only when all three byte-building steps succeed. Because
            // its prototype is Confirmacion, SacarMensajeCola sends it without adding it to the
            // pending list.
            if(CrearMensajeCifrado(vlMensajeConfirmacion))
                vgColaSalidaDispositivos.Enqueue(vlMensajeConfirmacion);
        }

        private bool CrearMensajeCifrado(MensajeUDP poMensaje)
        {
            // Runs three steps in order, each needing the previous one: build the plain bytes, add
            // the XOR checksum, then encrypt. It stops at the first step that returns false, and
            // false means the caller does not enqueue the message.
            bool vlResultado = false;

            // vgMensajeUDP y vgLlaves son compartidos por el hilo verificador y el que notifica las operaciones
            lock (vgLlaves)
                if (CrearMensajeDecifrado(poMensaje))
                    if (CrearChecksumDecifrado(poMensaje))
                        // cifra en arreglo de bytes del mensaje ya con el checksum
                        vlResultado = CifrarMensaje(poMensaje);

            return vlResultado;
        }

        public void EliminarMensajesConfirmacion(IEnumerable<MensajeUDP> piMensajeAEliminar)
        {
            // Only messages actually found in the pending list are unsubscribed; ones already
            // removed are skipped. Once unsubscribed, a message's later notifications no longer
            // push it back onto the outgoing queue.
            lock (vgMensajesConfirmacion)
                foreach (MensajeUDP vlMensaje in piMensajeAEliminar)
                    if (vgMensajesConfirmacion.Remove(vlMensaje))
                        // Se elimina del listado de observadores
                        vlMensaje.EliminarObservador(this);
            
        }

        /// <summary>
        /// Remueve el mensaje sacado de la cola para ser enviado
        /// </summary>
        public MensajeUDP SacarMensajeCola()
        {
            // Call only after ExistenMensajesSalida returns true. The dequeued message is used
            // without a null check, and TryDequeue gives null when the queue is empty.
            MensajeUDP vlMensajeUDP;
            vgColaSalidaDispositivos.TryDequeue(out vlMensajeUDP);
            // las acciones enviadas esperan la confirmacion del dispositivo
            if (vlMensajeUDP.PrototipoMensaje == PrototipoMensaje.Accion)
            {
                // The observer is registered before the message is recorded as pending. A later
                // notification from the message then re-enqueues it through ReaccionObservador,
                // until a matching reply removes it.
                vlMensajeUDP.AgregarObservador(this);
                lock (vgMensajesConfirmacion)
                    vgMensajesConfirmacion.Add(vlMensajeUDP);
            }

            return vlMensajeUDP;
        }

        /// <summary>
        /// Verifica que este correcto cifrado, el checksum y algunas validaciones en el formato del mensaje
        /// </summary>
        private bool VerificarMensajeValido(MensajeUDP poMensaje)
        {
            // Checks run in order: decrypt, then verify the checksum on the decrypted bytes, then
            // read the header. Any exception is logged and reported as false, so the verifier loop
            // keeps running and simply drops the message.
            bool vlResultado = false;

            try
            {
                if (DecifrarMensajeCifrado(poMensaje))
                {
                    if (VerificarCheckSumMensajeDecifrado(poMensaje))
                    {
                        vlResultado = InterpretarCabeceraMensajeDecifrado(poMensaje);
                    }
                }
            }
            catch (Exception ex)
            {
                vgLog.Error("Error al verificar el mensaje",ex);
            }

            return vlResultado;
        }

        public void RecepcionarMensajeCola(Byte[] piMensaje, System.Net.IPAddress piIP)
        {
            // Only stores the raw bytes and sender IP; decryption and all validation happen later
            // on the verifier thread.
            MensajeUDP vlMensaje = new MensajeUDP(vgLog);
            vlMensaje.IP = piIP;
            vlMensaje.MensajeCifrado = piMensaje;
            // inserta el mensaje a la lista de mensajes por procesar
            vgMensajesRecibidos.Enqueue(vlMensaje);
        }

        public bool ExistenMensajesSalida()
        {
            // The count is a snapshot. It can change right after this returns if another thread
            // enqueues or dequeues.
            return vgColaSalidaDispositivos.Count > 0;
        }

        #region Miembros de IObservador

        public void ReaccionObservador(object sender, EventArgs args)
        {
            // A MensajeUDP sender is a pending action notifying this observer, and it is queued
            // again as is, without rebuilding its bytes. An operation from NegOperaciones is
            // turned into one message per device and group. Any other sender or argument type is
            // ignored.
            if (sender is MensajeUDP)
                vgColaSalidaDispositivos.Enqueue((MensajeUDP)sender);
            else if (sender is NegOperaciones && args is MensajeroUDPEventArgs)
            {
                List<MensajeUDP> vlListaMensajeUDP;
                MensajeroUDPEventArgs vlMensajeroUDPEventArgs = args as MensajeroUDPEventArgs;
                vlListaMensajeUDP = ConvertirAMensajeUDP(vlMensajeroUDPEventArgs.Operacion);
                foreach (MensajeUDP vlMensajeUDP in vlListaMensajeUDP)
                    vgColaSalidaDispositivos.Enqueue(vlMensajeUDP);
            }
        }

        #endregion

        #region Funciones internas construccion del mensaje

        /// <summary>
        /// Interpreta la cabecera del mensaje con la clave aplicada
        /// </summary>
        private bool InterpretarCabeceraMensajeDecifrado(MensajeUDP poMensaje)
        {
            // Reads the fixed six-byte header from the decrypted array: key number, client id, low
            // and high device id bytes, sending station type and message type. The payload size
            // byte that follows is not read.
            bool vlResultado = false;

            try
            {
                // Indexes 0 to 5 exist here because DecifrarMensajeCifrado only accepts arrays
                // longer than six bytes.
                poMensaje.NumeroClaveEncriptar = poMensaje.MensajeDecifrado[0];
                poMensaje.IdCliente = poMensaje.MensajeDecifrado[1];
                poMensaje.IdDispositivoParteBaja = poMensaje.MensajeDecifrado[2];
                poMensaje.IdDispositivoParteAlta = poMensaje.MensajeDecifrado[3];
                poMensaje.IdDispositivoCompleto = InterpretarIdDispositivoCompleto(poMensaje.IdDispositivoParteBaja, poMensaje.IdDispositivoParteAlta);
                // The casts accept any byte value without checking that the enum defines it.
                poMensaje.TipoEstacionEnviaMensaje = (TipoEstacion)poMensaje.MensajeDecifrado[4];
                poMensaje.TipoMensajeUDP = (TipoMensajeUDP)poMensaje.MensajeDecifrado[5];
                // no se interpreta el tamano de la carga ya que se toma como tamano minimo de mensaje
                vlResultado = true;
            }
            catch (Exception ex)
            {
                vgLog.Error("Error al interpretar la cabecera del mensaje decifrado", ex);
            }
            return vlResultado;
        }

        private bool ConstruirCabeceraEnvio(MensajeUDP poMensaje, Byte piGrupo, Dispositivo piDispositivo)
        {
            // Fills the header fields of an outgoing action for one device and group, and picks
            // the message type from the operation. Exceptions, for example from loading the client
            // id, are logged and give false.
            bool vlResultado = false;

            try
            {
                // CrearMensajeDecifrado draws a fresh key when the bytes are built, so this key is
                // replaced before encryption.
                poMensaje.NumeroClaveEncriptar = this.ObtenerLlaveAleatoria();
                poMensaje.IdCliente = vgCADContenidoLlave.CargarIdCliente();
                poMensaje.IdDispositivoCompleto = piDispositivo.IdentificadorDispositivo;
                poMensaje.PrototipoMensaje = PrototipoMensaje.Accion;
                poMensaje.TipoEstacionEnviaMensaje = TipoEstacion.ServidorADispo;
                poMensaje.NumeroGrupo = piGrupo;
                poMensaje.IP = piDispositivo.IP;

                switch (poMensaje.Operacion.TipoOperacion)
                {
                    case TipoOperacion.AbrirPuerta:
                    case TipoOperacion.CerrarPuerta:
                        // se le pone cambiar salida digital unica o grupo
                        poMensaje.TipoMensajeUDP = piDispositivo.Cerraduras.Count > 1 ? TipoMensajeUDP.CambiarEstadoSalidasDigitalesGrupo : TipoMensajeUDP.CambiarEstadoSalidaDigitalUnica;
                        break;
                    // For alert notifications TipoMensajeUDP keeps whatever value the new
                    // MensajeUDP started with.
                    case TipoOperacion.NotificacionAlerta:
                        break;
                }
                vlResultado = true;
            }
            catch (Exception ex)
            {
                vgLog.Error("Error al construir la cabecera del mensaje UDP", ex);   
            }

            return vlResultado;
        }

        /// <summary>
        /// Obtiene el identificador a partir de los dos bytes con los identificadores
        /// </summary>
        /// <param name="piIdentificadorBajo"></param>
        /// <param name="piIdentificadorAlto"></param>
        private int InterpretarIdDispositivoCompleto(byte piIdentificadorBajo, byte piIdentificadorAlto)
        {
            // Puts the low byte at index 0 and the high byte at index 1, with the upper two bytes
            // zero. On a little-endian machine, low 0x34 and high 0x12 give 0x1234 = 4660.
            Byte[] vlIdentificador = new Byte[4];
            vlIdentificador[1] = piIdentificadorAlto;
            vlIdentificador[0] = piIdentificadorBajo;
            return System.BitConverter.ToInt32(vlIdentificador, 0);
        }

        /// <summary>
        /// Determina la llave de encriptacion aleatoria utilizada
        /// </summary>
        private Byte ObtenerLlaveAleatoria()
        {
            #region cargar llaves de encriptacion

            // Fills the table once under the lock. Later calls see Count 256 and skip the loop.
            lock (vgLlaves)
                if (vgLlaves.Count <= 0)
                    // carga las llaves de encriptacion desde este valor hasta este valor
                    for (int vlValorLlave = 0; vlValorLlave <= Byte.MaxValue; vlValorLlave++)
                        vgLlaves.Add((Byte)vlValorLlave, (Byte)vlValorLlave);

            #endregion

            Random vlRandom = new Random();

            // obtener llave de encriptacion aleatoria
            return vgLlaves[Convert.ToByte(vlRandom.Next(vgLlaves.Count))];            
        }


        private bool DecifrarMensajeCifrado(MensajeUDP piMensaje)
        {
            bool vlResultado = false;

            // Arrays of six bytes or fewer fail here, which keeps the header reads in
            // InterpretarCabeceraMensajeDecifrado within range.
            bool vlCifrar = piMensaje.MensajeCifrado.Length > 6;

            if (vlCifrar)
            {                
                piMensaje.MensajeDecifrado = new Byte[piMensaje.MensajeCifrado.Length];
                piMensaje.MensajeDecifrado[0] = piMensaje.MensajeCifrado[0];
                for (int vlCont = 1; vlCont < piMensaje.MensajeCifrado.Length; vlCont++)
                    piMensaje.MensajeDecifrado[vlCont] = (Byte)(piMensaje.MensajeDecifrado[0] ^ piMensaje.MensajeCifrado[vlCont]);
                vlResultado = true;
            }

            return vlResultado;
        }

        private bool CifrarMensaje(MensajeUDP piMensaje)
        {
            bool vlResultado = false;

            try
            {
                // cifra en arreglo de bytes del mensaje ya con el checksum
                piMensaje.MensajeCifrado = new byte[piMensaje.MensajeDecifrado.Length];
                // Uses the same transform as DecifrarMensajeCifrado. XOR with the same key twice
                // restores the original byte, so each method undoes the other and byte 0 stays in
                // clear.
                piMensaje.MensajeCifrado[0] = piMensaje.MensajeDecifrado[0];

                for (int vlCont = 1; vlCont < piMensaje.MensajeDecifrado.Length; vlCont++)
                    piMensaje.MensajeCifrado[vlCont] = (Byte)(piMensaje.MensajeCifrado[0] ^ piMensaje.MensajeDecifrado[vlCont]);

                vlResultado = true;
            }
            catch (Exception ex)
            {
                vgLog.Error("Error al intentar cifrar el mensaje", ex);
            }

            return vlResultado;
        }

        /// <summary>
        /// Construye el arreglo de bytes sin cifrar con la cabecera y la carga de datos
        /// </summary>
        private bool CrearMensajeDecifrado(MensajeUDP poMensaje)
        {
            bool vlResultado = false;
            // Builds the plain array as the six header bytes, one payload size byte, then the
            // payload. Example: CambiarEstadoSalidaDigitalUnica gives 6 + 1 + 3 = 10 bytes, and
            // CrearChecksumDecifrado later appends an eleventh.
            List<Byte> vlMensaje = new List<byte>();
            List<Byte> vlCargaDatos = new List<byte>();
            vgMensajeUDP = poMensaje;

            try
            {
                // A new random key is drawn on every build, so each send, including confirmations
                // built from a clone, uses its own key.
                vgMensajeUDP.NumeroClaveEncriptar = ObtenerLlaveAleatoria();
                // The header order matches what InterpretarCabeceraMensajeDecifrado reads, so the
                // device and the server share one layout.
                vlMensaje.AddRange(new Byte[] { vgMensajeUDP.NumeroClaveEncriptar, vgMensajeUDP.IdCliente, vgMensajeUDP.IdDispositivoParteBaja, vgMensajeUDP.IdDispositivoParteAlta, Convert.ToByte(vgMensajeUDP.TipoEstacionEnviaMensaje), Convert.ToByte(vgMensajeUDP.TipoMensajeUDP) });

                if (vgMensajeUDP != null)
                {
                    switch (vgMensajeUDP.TipoMensajeUDP)
                    {
                        // These types carry no payload, and their size byte is 0. Types not listed
                        // in the switch also end up with an empty payload.
                        case TipoMensajeUDP.LeerRelojTiempoReal:
                        case TipoMensajeUDP.LeerListaClaves:
                        case TipoMensajeUDP.KeepAlive:
                        case TipoMensajeUDP.LeerTipoAlimentacion:
                        case TipoMensajeUDP.AperturaInfrarojo:
                        case TipoMensajeUDP.LeerEntradasDisponiblesMemoriaEventos:
                        case TipoMensajeUDP.VaciarMemoriaEventos:
                            break;
                        case TipoMensajeUDP.CambiarEstadoSalidaDigitalUnica:
                            vlCargaDatos.Add(vgMensajeUDP.NumeroSalidaDigital);
                            vlCargaDatos.Add(vgMensajeUDP.EstadoSalidaDigital);
                            vlCargaDatos.Add(vgMensajeUDP.SegundosRetornoEstadoOriginal);
                            break;
                        case TipoMensajeUDP.CambiarEstadoSalidasDigitalesGrupo:
                            vlCargaDatos.Add(vgMensajeUDP.NumeroGrupo);
                            vlCargaDatos.Add(vgMensajeUDP.EstadoGrupoByte);
                            vlCargaDatos.Add(vgMensajeUDP.SegundosRetornoEstadoOriginal);
                            break;
                        case TipoMensajeUDP.LeerEstadoEntradaDigitalUnica:
                            vlCargaDatos.Add(vgMensajeUDP.NumeroEntrada);
                            break;
                        case TipoMensajeUDP.LeerEstadoEntradasDigitalesGrupo:
                            vlCargaDatos.Add(vgMensajeUDP.NumeroGrupo);
                            break;
                        case TipoMensajeUDP.LeerEstadoEntradaAnalogica:
                            vlCargaDatos.Add(vgMensajeUDP.NumeroEntrada);
                            break;
                        case TipoMensajeUDP.CambioEstadoEntradaDigital:
                            vlCargaDatos.Add(vgMensajeUDP.NumeroEntrada);
                            vlCargaDatos.Add(Convert.ToByte(vgMensajeUDP.EstadoEntrada));
                            break;
                        case TipoMensajeUDP.ProgramacionAlarmaAnalogica:
                            vlCargaDatos.Add(vgMensajeUDP.NumeroEntrada);
                            // Variable-length payload: its size is whatever
                            // ValoresProgramacionAlarmaAnalogica holds, and the size byte below
                            // reflects it.
                            vlCargaDatos.AddRange(vgMensajeUDP.ValoresProgramacionAlarmaAnalogica.ToArray());
                            break;
                        case TipoMensajeUDP.ProgramarRelojTiempoReal:
                            vlCargaDatos.Add(vgMensajeUDP.SegundosBCD);
                            vlCargaDatos.Add(vgMensajeUDP.MinutosBCD);
                            vlCargaDatos.Add(vgMensajeUDP.HoraMilitarBCD);
                            vlCargaDatos.Add(vgMensajeUDP.DiaBCD);
                            vlCargaDatos.Add(vgMensajeUDP.MesBCD);
                            vlCargaDatos.Add(vgMensajeUDP.DiaSemanaBCD);
                            vlCargaDatos.Add(vgMensajeUDP.AnoBCD);
                            break;
                        case TipoMensajeUDP.ProgramarListaClaves:
                            // Variable-length payload taken from Claves, counted the same way.
                            vlCargaDatos.AddRange(vgMensajeUDP.Claves);
                            break;
                        case TipoMensajeUDP.ProgramarTiempoKeepAlive:
                            vlCargaDatos.Add(vgMensajeUDP.SegundosBajo);
                            vlCargaDatos.Add(vgMensajeUDP.SegundosAlto);
                            break;
                        case TipoMensajeUDP.CambiarEstadoEntradaAlimentacion:
                            vlCargaDatos.Add(Convert.ToByte(vgMensajeUDP.TipoAlimentacion));
                            break;
                        case TipoMensajeUDP.LeerMemoriaEventos:
                            vlCargaDatos.Add(vgMensajeUDP.NumeroMensaje);
                            break;
                        case TipoMensajeUDP.ProgramarNumeroReintentos:
                            vlCargaDatos.Add(vgMensajeUDP.NumeroReintentos);
                            break;
                        case TipoMensajeUDP.ProgramacionPuertoTX:
                        case TipoMensajeUDP.ProgramacionPuertoRX:
                        case TipoMensajeUDP.ProgramacionCodigoInfrarrojo:
                            vlCargaDatos.Add(vgMensajeUDP.PuertoParte1);
                            vlCargaDatos.Add(vgMensajeUDP.PuertoParte2);
                            vlCargaDatos.Add(vgMensajeUDP.PuertoParte3);
                            vlCargaDatos.Add(vgMensajeUDP.PuertoParte4);
                            break;
                        case TipoMensajeUDP.SolicitudBinarioPuroEntradaAnalogica:
                            vlCargaDatos.Add(vgMensajeUDP.NumeroEntrada);
                            break;
                        case TipoMensajeUDP.ProgramacionDireccionIP:
                            vlCargaDatos.Add(vgMensajeUDP.IpParte1);
                            vlCargaDatos.Add(vgMensajeUDP.IpParte2);
                            vlCargaDatos.Add(vgMensajeUDP.IpParte3);
                            vlCargaDatos.Add(vgMensajeUDP.IpParte4);
                            vlCargaDatos.Add(vgMensajeUDP.MascaraParte1);
                            vlCargaDatos.Add(vgMensajeUDP.MascaraParte2);
                            vlCargaDatos.Add(vgMensajeUDP.MascaraParte3);
                            vlCargaDatos.Add(vgMensajeUDP.MascaraParte4);
                            break;
                    }

                    // el tamano de la carga va despues de la cabecera
                    vgMensajeUDP.TamanoCargaDatos = Convert.ToByte(vlCargaDatos.Count);
                    vlMensaje.Add(vgMensajeUDP.TamanoCargaDatos);
                    vlMensaje.AddRange(vlCargaDatos);
                    PrepararMensajeDecifrado(vlMensaje);
                }

                vlResultado = true;
            }
            catch (Exception ex)
            {
                vgLog.Error("Error al crear el arreglo de bytes del mensaje", ex);
            }

            return vlResultado;
        }

        /// <summary>
        /// Se usa para construir la parte decifrada basandose en un List<byte>
        /// </summary>
        /// <param name="piListaParametros"></param>
        private void PrepararMensajeDecifrado(List<byte> piListaParametros)
        {
            // Reads vgMensajeUDP, so it must run after CrearMensajeDecifrado has set that field,
            // inside the same lock.
            vgMensajeUDP.MensajeDecifrado = new byte[piListaParametros.Count];
            for (int vlCont = 0; vlCont < piListaParametros.Count; vlCont++)
                vgMensajeUDP.MensajeDecifrado[vlCont] = piListaParametros[vlCont];
        }



        /// <summary>
        /// Se encarga de seleccionar algunos parametros adicionales para armar
        /// la confirmacion con tiempo real, relog, ip, entrada, actividad
        /// </summary>
        /// <param name="piMensaje"></param>
        private void CompletarMensajeConfirmacion(MensajeUDP piMensaje)
        {
        }

        #endregion

        #region Creacion de los mensajes a partir de una operacion

        /// <summary>
        /// Construye los mensajes UDP a enviar de acuerdo a la operacion
        /// </summary>
        /// <param name="piOperacion"></param>
        private List<MensajeUDP> ConvertirAMensajeUDP(Operacion piOperacion)
        {
            // Example: a device whose locks are in groups 1, 1 and 2 yields two messages, one for
            // group 1 and one for group 2. A device with no locks yields none.
            List<MensajeUDP> vlListaMensajeUDP = new List<MensajeUDP>();

            foreach (Dispositivo vlDispositivo in piOperacion.Gabinete.Dispositivos)
            {
                // saca los mensajes que necesita por cada grupo en el dispositivo
                List<Byte> vlGrupos = IdentificarGrupos(vlDispositivo);

                foreach (Byte vlGrupo in vlGrupos)
                {
                    MensajeUDP vlMensajeUDP = new MensajeUDP(vgLog);

                    #region Construir cerradura especifica en el mensaje
                    // se usa para construir la cabecera inicial del mensaje
                    vlMensajeUDP.Operacion = piOperacion;
                    // A message is added only when the header, the content and the encrypted bytes
                    // all succeed. A failing step logs its own error, and that message is left out
                    // without stopping the others.
                    if (ConstruirCabeceraEnvio(vlMensajeUDP, vlGrupo, vlDispositivo))
                    {
                        if (ConstruirContenidoEnvio(vlMensajeUDP, vlDispositivo))
                        {
                            if (CrearMensajeCifrado(vlMensajeUDP))
                            {
                                vlListaMensajeUDP.Add(vlMensajeUDP);
                            }
                        }
                    }
                    #endregion
                }
            }

            return vlListaMensajeUDP;
        }

        /// <summary>
        /// Identifica los grupos disponibles en el dispositivo
        /// </summary>
        /// <param name="piDispositivo"></param>
        private List<Byte> IdentificarGrupos(Dispositivo piDispositivo)
        {
            // Distinct keeps each group number once, in the order it first appears among the
            // locks.
            IEnumerable<Byte> vlGrupo = (from cerradura in piDispositivo.Cerraduras select cerradura.Grupo).Distinct();
            return vlGrupo.ToList();
        }

        /// <summary>
        /// Verifica si el checksum al decifrar esta corracto
        /// </summary>
        /// <param name="piMensaje"></param>
        private bool VerificarCheckSumMensajeDecifrado(MensajeUDP piMensaje)
        {
            // XORs every byte except the last, including the key byte at index 0, and compares the
            // result with the last byte. Example: 0x01, 0x02, 0x03 give 0x00, so the final byte
            // must be 0x00.
            bool vlResultado = false;
            byte vlChecksum = 0;
            int vlTamanoMensajeDecifrado = piMensaje.MensajeDecifrado.Length;

            try
            {
                for (int vlCont = 0; vlCont < piMensaje.MensajeDecifrado.Length - 1; vlCont++)
                    vlChecksum ^= piMensaje.MensajeDecifrado[vlCont];

                vlResultado = vlChecksum == piMensaje.MensajeDecifrado[vlTamanoMensajeDecifrado - 1];
            }
            catch (Exception ex)
            {
                vgLog.Error("Error al validar el checksum del mensaje reccibido", ex);
            }

            return vlResultado;
        }

        /// <summary>
        /// Hace la construccion del checksum en base a los arreglos del mensaje
        /// </summary>
        /// <param name="poMensaje"></param>
        private bool CrearChecksumDecifrado(MensajeUDP poMensaje)
        {
            // Normally appends one byte holding the XOR of all earlier bytes. When CreadoChecksum
            // is set, it overwrites the last existing byte instead of growing the array. An empty
            // array is left as it is, and the method still returns true.
            bool vlResultado = false;
            byte[] vlNuevoMensajeDecifrado;
            byte vlChecksum = 0;

            try
            {
                if (poMensaje.MensajeDecifrado.Length > 0)
                {
                    if (poMensaje.CreadoChecksum)
                        vlNuevoMensajeDecifrado = poMensaje.MensajeDecifrado;
                    else
                    {
                        vlNuevoMensajeDecifrado = new Byte[poMensaje.MensajeDecifrado.Length + 1];
                        poMensaje.MensajeDecifrado.CopyTo(vlNuevoMensajeDecifrado, 0);
                    }

                    for (int vlCont = 0; vlCont < vlNuevoMensajeDecifrado.Length - 1; vlCont++)
                        vlChecksum ^= vlNuevoMensajeDecifrado[vlCont];

                    vlNuevoMensajeDecifrado[vlNuevoMensajeDecifrado.Length - 1] = vlChecksum;
                    poMensaje.MensajeDecifrado = vlNuevoMensajeDecifrado;
                }

                vlResultado = true;
            }
            catch (Exception ex)
            {
                vgLog.Error("Error al crear el checksum del mensaje aun sin cifrar", ex);
            }

            return vlResultado;
        }

        /// <summary>
        /// Se crea el contenido a enviar, bytes individuales y grupos
        /// </summary>
        /// <param name="poMensaje"></param>
        /// <param name="piDispositivo"></param>
        private bool ConstruirContenidoEnvio(MensajeUDP poMensaje, Dispositivo piDispositivo)
        {
            // Fills only the fields the payload builder reads for the two output-change types.
            // Every other type leaves the message untouched and still reports success.
            bool vlResultado = false;            

            try
            {
                switch (poMensaje.TipoMensajeUDP)
                {
                    case TipoMensajeUDP.CambiarEstadoSalidaDigitalUnica:
                        // Uses the device's first lock for the port and return time, and sets
                        // state 1 to open and 0 for any other operation.
                        poMensaje.NumeroSalidaDigital = piDispositivo.Cerraduras[0].NumeroPuertoDispositivo;
                        poMensaje.EstadoSalidaDigital = poMensaje.Operacion.TipoOperacion == TipoOperacion.AbrirPuerta ? (Byte)1 : (Byte)0;
                        poMensaje.SegundosRetornoEstadoOriginal = piDispositivo.Cerraduras[0].TiempoRetorno;
                        break;
                    case TipoMensajeUDP.CambiarEstadoSalidasDigitalesGrupo:
                        List<Cerradura> vlCerradurasGrupo = piDispositivo.Cerraduras.Where(vlCerradura => vlCerradura.Grupo == poMensaje.NumeroGrupo).ToList();
                        foreach (Cerradura vlCerradura in vlCerradurasGrupo)
                            poMensaje.EstadoGrupo[vlCerradura.NumeroPuertoDispositivo % 8] = poMensaje.Operacion.TipoOperacion == TipoOperacion.AbrirPuerta;
                        // The return time comes from the group's first lock, and is applied to the
                        // whole group.
                        poMensaje.SegundosRetornoEstadoOriginal = vlCerradurasGrupo[0].TiempoRetorno;
                        break;
                    case TipoMensajeUDP.LeerEstadoEntradaDigitalUnica:
                        break;
                    case TipoMensajeUDP.LeerEstadoEntradasDigitalesGrupo:
                        break;
                    case TipoMensajeUDP.LeerEstadoEntradaAnalogica:                        
                        break;
                    case TipoMensajeUDP.CambioEstadoEntradaDigital:
                        break;
                    case TipoMensajeUDP.PresenciaAlarmaAnalogica:
                        break;
                    case TipoMensajeUDP.ProgramacionAlarmaAnalogica:
                        break;
                    case TipoMensajeUDP.ProgramarRelojTiempoReal:
                        break;
                    case TipoMensajeUDP.LeerRelojTiempoReal:
                        break;
                    case TipoMensajeUDP.ProgramarListaClaves:
                        break;
                    case TipoMensajeUDP.LeerListaClaves:
                        break;
                    case TipoMensajeUDP.KeepAlive:
                        break;
                    case TipoMensajeUDP.ProgramarTiempoKeepAlive:
                        break;
                    case TipoMensajeUDP.LeerTipoAlimentacion:
                        break;
                    case TipoMensajeUDP.CambiarEstadoEntradaAlimentacion:
                        break;
                    case TipoMensajeUDP.AperturaInfrarojo:
                        break;
                    case TipoMensajeUDP.LeerEntradasDisponiblesMemoriaEventos:
                        break;
                    case TipoMensajeUDP.LeerMemoriaEventos:
                        break;
                    case TipoMensajeUDP.VaciarMemoriaEventos:
                        break;
                    case TipoMensajeUDP.ProgramarNumeroReintentos:
                        break;
                    case TipoMensajeUDP.ProgramacionPuertoTX:
                        break;
                    case TipoMensajeUDP.ProgramacionPuertoRX:
                        break;
                    case TipoMensajeUDP.SolicitudBinarioPuroEntradaAnalogica:
                        break;
                    case TipoMensajeUDP.ProgramacionCodigoInfrarrojo:
                        break;
                    case TipoMensajeUDP.ProgramacionDireccionIP:
                        break;
                }
                vlResultado = true;
            }
            catch (Exception ex)
            {
                vgLog.Error("Error al construir el contenido del mensaje para mensaje UDP",ex);
            }

            return vlResultado;
        }

        #endregion
    }
}
