/*
 * Checks the datagrams built for door operations and the replies to device datagrams.
 * CargaOperaciones, created once for the class, seeds two doors, two devices, three locks and four
 * operations, runs one NegOperaciones load and keeps what reached its Mensajero's outgoing queue.
 * Each datagram is read with Decifrar: byte 0 is a key, later bytes are XORed with it, and the
 * last plaintext byte is the XOR of all before it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using CoreObrorio.Dominio.Mensajes.Protocolo.UDP;
using CoreObrorio.Negocio;
using CoreObrorio.Negocio.Protocolo.UDP;
using log4net;
using Xunit;

namespace CoreObrorio.Pruebas
{
    /// <summary>
    /// Carga una sola vez las operaciones iniciadas, como el programa une NegOperaciones y NegMensajeroUDP
    /// </summary>
    public class CargaOperaciones
    {
        internal readonly List<MensajeUDP> Mensajes = new List<MensajeUDP>();
        internal readonly NegMensajeroUDP Mensajero;

        public CargaOperaciones()
        {
            ILog vlLog = LogManager.GetLogger(typeof(CargaOperaciones));
            // Clears the tables first because the inserts below use fixed Ids.
            BaseDatos.Limpiar();
            // puerta 1: una cerradura en la salida 3; puerta 2: dos cerraduras en las salidas 0 y 2
            BaseDatos.Ejecutar("INSERT INTO Gabinete (Id, Nombre) VALUES (1, 'TORRE1');"
                + " INSERT INTO Puerta (Id, IdGabinete, Numero) VALUES (1, 1, 1), (2, 1, 2);"
                + " INSERT INTO Dispositivo (Id, IdGabinete, IdTipoProtocolo, Identificador, DireccionIP, PuertoEscucha)"
                + " VALUES (1, 1, 1, 258, '127.0.0.1', 5000), (2, 1, 1, 300, '127.0.0.1', 5000);"
                + " INSERT INTO Cerradura (IdDispositivo, IdPuerta, NumeroPuertoDispositivo, TiempoRetorno)"
                + " VALUES (1, 1, 3, 5), (2, 2, 2, 9), (2, 2, 0, 7);"
                + " INSERT INTO Operacion (IdUsuario, IdGabinete, IdPuerta, IdTipoOperacion, IdEstadoOperacion, FechaHora)"
                + " VALUES (1, 1, 1, 1, 4, NOW()), (1, 1, 1, 2, 4, NOW()), (1, 1, 2, 1, 4, NOW()), (1, 1, 1, 1, 3, NOW());");
            Mensajero = new NegMensajeroUDP(vlLog);
            NegOperaciones vlOperaciones = NegOperaciones.Instancia(vlLog);
            vlOperaciones.IniciarCargaOperaciones();
            vlOperaciones.DetenerCargaOperaciones();
            // Mensajero exists before the load and is drained after it, so Mensajes holds what the
            // load queued, and later tests read this copy instead of the live queue.
            while (Mensajero.ExistenMensajesSalida())
                Mensajes.Add(Mensajero.SacarMensajeCola());
        }
    }

    public class PruebasMensajeroUDP : IClassFixture<CargaOperaciones>
    {
        private static readonly ILog vgLog = LogManager.GetLogger(typeof(PruebasMensajeroUDP));
        private readonly CargaOperaciones vgCarga;

        public PruebasMensajeroUDP(CargaOperaciones piCarga)
        {
            vgCarga = piCarga;
        }

        /// <summary>
        /// Quita la llave (byte 0) de los demas bytes y comprueba el checksum (ultimo byte)
        /// </summary>
        private static byte[] Decifrar(byte[] piCifrado)
        {
            // Key 0x5A and plaintext 1 travel as 0x5B; 0x5B XOR 0x5A gives 1 back.
            byte[] vlDecifrado = piCifrado.Select((b, i) => i == 0 ? b : (byte)(b ^ piCifrado[0])).ToArray();
            Assert.Equal(vlDecifrado.Take(vlDecifrado.Length - 1).Aggregate((byte)0, (a, b) => (byte)(a ^ b)), vlDecifrado.Last());
            return vlDecifrado;
        }

        private static byte[] Cifrar(params byte[] piDecifrado)
        {
            // Appends the XOR of all given bytes, key included, then XORs every byte but the first
            // with the key; Cifrar(0x5A, 1) gives 0x5A, 0x5B, 0x01.
            byte[] vlCompleto = piDecifrado.Append(piDecifrado.Aggregate((byte)0, (a, b) => (byte)(a ^ b))).ToArray();
            return vlCompleto.Select((b, i) => i == 0 ? b : (byte)(b ^ vlCompleto[0])).ToArray();
        }

        [Fact]
        public void OperacionAbrirPuerta_UnaCerradura_DatagramaCifradoAlDispositivo()
        {
            // Four operations give three datagrams: the row with IdEstadoOperacion 3 yields none,
            // and the others keep insertion order, as indexes 0 to 2 assume.
            Assert.Equal(3, vgCarga.Mensajes.Count);
            MensajeUDP vlMensaje = vgCarga.Mensajes[0];
            Assert.Equal(IPAddress.Loopback, vlMensaje.IP);
            byte[] vlBytes = Decifrar(vlMensaje.MensajeCifrado);
            // The key byte is left uncompared. Identifier 258 is 0x0102, sent high byte first as
            // 1, 2; lock row (1, 1, 3, 5) supplies output 3 at index 7 and return time 5 last,
            // with 1 at index 8 for opening.
            Assert.Equal(new byte[] { vlBytes[0], 1, 2, 1, 0, 1, 3, 3, 1, 5 }, vlBytes.Take(vlBytes.Length - 1));
        }

        [Fact]
        public void OperacionCerrarPuerta_ApagaLaSalida()
        {
            byte[] vlBytes = Decifrar(vgCarga.Mensajes[1].MensajeCifrado);
            // Closing (IdTipoOperacion 2) on the same door changes only index 8, to 0.
            Assert.Equal(new byte[] { vlBytes[0], 1, 2, 1, 0, 1, 3, 3, 0, 5 }, vlBytes.Take(vlBytes.Length - 1));
        }

        [Fact]
        public void OperacionAbrirPuerta_DosCerraduras_DatagramaDeGrupo()
        {
            MensajeUDP vlMensaje = vgCarga.Mensajes[2];
            Assert.Equal(IPAddress.Loopback, vlMensaje.IP);
            // Index 5 is 2 instead of 1; 0b101 sets bits 0 and 2 for outputs 0 and 2; the 7 is the
            // output 0 lock's return time, not the 9 of output 2, inserted first.
            byte[] vlBytes = Decifrar(vlMensaje.MensajeCifrado);
            // 300 = 0x012C; grupo 0, salidas 0 y 2 encendidas, retorno de la primera cerradura del grupo
            Assert.Equal(new byte[] { vlBytes[0], 1, 0x2C, 1, 0, 2, 3, 0, 0b101, 7 }, vlBytes.Take(vlBytes.Length - 1));
        }

        /// <summary>
        /// Espera, hasta 10 segundos, a que el mensajero en marcha tenga una respuesta en la cola de salida
        /// </summary>
        private static void EsperarRespuesta(NegMensajeroUDP piMensajero)
        {
            Stopwatch vlReloj = Stopwatch.StartNew();
            // The 10 second cap makes a missing reply fail an assertion instead of hanging the
            // run.
            while (!piMensajero.ExistenMensajesSalida() && vlReloj.ElapsedMilliseconds < 10000)
                Thread.Sleep(10);
        }

        private static List<MensajeUDP> Recibir(params byte[][] piDatagramas)
        {
            NegMensajeroUDP vlMensajero = new NegMensajeroUDP(vgLog);
            List<MensajeUDP> vlRespuestas = new List<MensajeUDP>();
            vlMensajero.IniciarNegocio();
            foreach (byte[] vlDatagrama in piDatagramas)
                vlMensajero.RecepcionarMensajeCola(vlDatagrama, IPAddress.Loopback);
            // el ultimo datagrama es valido: su respuesta llega despues de las de los anteriores
            EsperarRespuesta(vlMensajero);
            // Stops after the wait and before draining, in the same order as the example program.
            vlMensajero.DetenerNegocio();
            while (vlMensajero.ExistenMensajesSalida())
                vlRespuestas.Add(vlMensajero.SacarMensajeCola());
            return vlRespuestas;
        }

        [Fact]
        public void KeepAliveDeUnDispositivo_SeRespondeConConfirmacion()
        {
            List<MensajeUDP> vlRespuestas = Recibir(Cifrar(0x5A, 1, 5, 0, 1, 13, 0));

            MensajeUDP vlRespuesta = Assert.Single(vlRespuestas);
            Assert.Equal(IPAddress.Loopback, vlRespuesta.IP);
            byte[] vlBytes = Decifrar(vlRespuesta.MensajeCifrado);
            // The reply repeats the plaintext except index 4, which goes from 1 to 0, under its
            // own key byte.
            Assert.Equal(new byte[] { vlBytes[0], 1, 5, 0, 0, 13, 0 }, vlBytes.Take(vlBytes.Length - 1));
        }

        [Fact]
        public void DatagramaConChecksumErradoOCorto_NoSeResponde()
        {
            // Flipping every bit of the last byte breaks the checksum; the second datagram loses
            // its checksum to Take(6); index 2 values 7, 8 and 9 tell the three apart, and only 9
            // gets an answer.
            byte[] vlChecksumErrado = Cifrar(0x33, 1, 7, 0, 1, 13, 0);
            vlChecksumErrado[vlChecksumErrado.Length - 1] ^= 0xFF;

            List<MensajeUDP> vlRespuestas = Recibir(vlChecksumErrado, Cifrar(0x21, 1, 8, 0, 1, 13).Take(6).ToArray(),
                Cifrar(0x44, 1, 9, 0, 1, 13, 0));

            MensajeUDP vlRespuesta = Assert.Single(vlRespuestas);
            Assert.Equal(9, Decifrar(vlRespuesta.MensajeCifrado)[2]);
        }

        /// <summary>
        /// Espera la siguiente respuesta del mensajero en marcha y la saca de la cola, como el programa al enviarla
        /// </summary>
        private static byte[] SacarRespuesta(NegMensajeroUDP piMensajero)
        {
            EsperarRespuesta(piMensajero);
            return Decifrar(piMensajero.SacarMensajeCola().MensajeCifrado);
        }

        [Fact]
        public void RespuestaDelDispositivoAUnaOrdenEnviada_EsSuConfirmacionYNoSeResponde()
        {
            // Reuses the fixture's messenger, whose queue the fixture already drained; Mensajes is
            // a separate list, so the other tests still see the three orders.
            NegMensajeroUDP vlMensajero = vgCarga.Mensajero;
            vlMensajero.IniciarNegocio();
            // el dispositivo 258 devuelve las ordenes de salida unica enviadas; luego envia dos KeepAlive
            vlMensajero.RecepcionarMensajeCola(Cifrar(0x61, 1, 2, 1, 1, 1, 3, 3, 1, 5), IPAddress.Loopback);
            // With replies in receive order, a reply to the echoed order would be read first and
            // fail the index 5 check.
            vlMensajero.RecepcionarMensajeCola(Cifrar(0x5A, 1, 2, 1, 1, 13, 0), IPAddress.Loopback);
            byte[] vlPrimera = SacarRespuesta(vlMensajero);
            vlMensajero.RecepcionarMensajeCola(Cifrar(0x3C, 1, 2, 1, 1, 13, 0), IPAddress.Loopback);
            byte[] vlSegunda = SacarRespuesta(vlMensajero);
            vlMensajero.DetenerNegocio();

            Assert.Equal(new byte[] { 13, 13 }, new[] { vlPrimera[5], vlSegunda[5] });
            // Nothing is left over, so the echoed order got no reply at all.
            Assert.False(vlMensajero.ExistenMensajesSalida());
        }
    }
}
