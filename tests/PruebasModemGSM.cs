/*
 * Tests NegModemGSM by playing the modem: ProcesarRespuesta clears the tables, registers one
 * user's number and door 2 of TORRE1, calls ConsultarMensajesEnModem, queues the given AT+CMGL
 * response lines and runs ProcesarMensajes. Tests then check the commands left in VgMensajesSalida
 * and the MensajeGSM and Operacion rows; trigger and setting changes are undone in finally.
 */
using System;
using System.Linq;
using System.IO.Ports;
using CoreObrorio.Dominio;
using CoreObrorio.Negocio;
using log4net;
using Xunit;

namespace CoreObrorio.Pruebas
{
    public class PruebasModemGSM
    {
        private static readonly ILog vgLog = LogManager.GetLogger(typeof(PruebasModemGSM));

        /// <summary>
        /// Messages 1 and 3 come from the registered number, message 2 from an unknown one.
        /// </summary>
        private const string vgCabecera1 = "+CMGL: 1,\"REC UNREAD\",\"+573001112233\",,\"24/05/01,10:20:30-20\"";
        private const string vgCabecera2 = "+CMGL: 2,\"REC UNREAD\",\"+573009990000\",,\"24/05/01,10:21:00-20\"";
        private const string vgCabecera3 = "+CMGL: 3,\"REC UNREAD\",\"+573001112233\",,\"24/05/01,10:22:00-20\"";

        private static NegModemGSM ProcesarRespuesta(params string[] piRespuesta)
        {
            BaseDatos.Limpiar();
            BaseDatos.Ejecutar("INSERT INTO Usuario (Nombre, NumeroCelular) VALUES ('Ana', '+573001112233');"
                + " INSERT INTO Gabinete (Nombre) VALUES ('TORRE1');"
                + " INSERT INTO Puerta (IdGabinete, Numero) SELECT Id, 2 FROM Gabinete WHERE Nombre = 'TORRE1';");
            NegModemGSM vlModem = new NegModemGSM(vgLog);
            // Every expected command list starts with AT+CMGF=1 plus a space and carriage return,
            // then AT+CMGL, before any delete.
            vlModem.ConsultarMensajesEnModem();
            foreach (string vlLinea in piRespuesta)
                vlModem.MensajesEntrada.Enqueue(vlLinea);
            vlModem.ProcesarMensajes();
            return vlModem;
        }

        [Fact]
        public void ProcesarMensajes_GuardaMensajeYOperacionDelCelularRegistradoYBorraCadaSMS()
        {
            NegModemGSM vlModem = ProcesarRespuesta("AT+CMGL", vgCabecera1, "TORRE1 2 1 1234", "",
                vgCabecera2, "TORRE1 2 1 1234", "", vgCabecera3, "ABRIR TORRE1", "", "OK");

            // Every SMS is deleted by its index, even the unknown sender's and the malformed ABRIR
            // TORRE1, but only message 1 is stored and turned into an operation.
            Assert.Equal(new[] { "AT+CMGF=1 \r", "AT+CMGL", "AT+CMGD=1", "AT+CMGD=2", "AT+CMGD=3" }, vlModem.VgMensajesSalida.ToArray());
            Assert.Equal(1L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM MensajeGSM"));
            Assert.Equal(1L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM Operacion"));
            Assert.Equal(1L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM MensajeGSM m JOIN Usuario u ON u.Id = m.IdUsuario"
                + " WHERE u.NumeroCelular = '+573001112233' AND m.Mensaje LIKE '%TORRE1 2 1 1234%'"));
            // The operation must point to the stored message, its user, door 2 of TORRE1,
            // IdTipoOperacion 1 and IdEstadoOperacion 4.
            Assert.Equal(1L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM Operacion o JOIN MensajeGSM m ON m.Id = o.IdMensajeSMS"
                + " JOIN Puerta p ON p.Id = o.IdPuerta JOIN Gabinete g ON g.Id = o.IdGabinete AND g.Id = p.IdGabinete"
                + " WHERE o.IdUsuario = m.IdUsuario AND g.Nombre = 'TORRE1' AND p.Numero = 2"
                + " AND o.IdTipoOperacion = 1 AND o.IdEstadoOperacion = 4"));
        }

        [Theory]
        [InlineData(vgCabecera2, "TORRE1 2 1 1234", "OK", "AT+CMGD=2")]
        [InlineData(vgCabecera3, "ABRIR TORRE1", "OK", "AT+CMGD=3")]
        [InlineData(vgCabecera1, "TORRE1 2 1 1234", "ERROR", null)]
        [InlineData(vgCabecera1, "TORRE1 2 1 1234", null, null)]
        public void ProcesarMensajes_NoGuardaNadaConCelularDesconocidoTextoMalFormadoRespuestaErrorOIncompleta(
            string piCabecera, string piTexto, string piTerminacion, string piBorrado)
        {
            // Null entries are dropped, so the last case has no OK or ERROR line at all.
            NegModemGSM vlModem = ProcesarRespuesta(new[] { "AT+CMGL", piCabecera, piTexto, "", piTerminacion }.Where(l => l != null).ToArray());

            // A null piBorrado means no delete: a reply ending in ERROR or with no final line
            // leaves the SMS on the modem, while unknown senders and malformed texts are still
            // deleted.
            Assert.Equal(new[] { "AT+CMGF=1 \r", "AT+CMGL", piBorrado }.Where(c => c != null), vlModem.VgMensajesSalida.ToArray());
            Assert.Equal(0L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM MensajeGSM"));
            Assert.Equal(0L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM Operacion"));
        }

        [Fact]
        public void ProcesarMensajes_SiFallaGuardarElMensaje_NoBorraElSMS()
        {
            // The trigger makes every insert into MensajeGSM fail.
            BaseDatos.Ejecutar("CREATE OR REPLACE TRIGGER FallaGuardarMensaje BEFORE INSERT ON MensajeGSM FOR EACH ROW"
                + " SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'falla al guardar'");
            try
            {
                NegModemGSM vlModem = ProcesarRespuesta("AT+CMGL", vgCabecera1, "TORRE1 2 1 1234", "", "OK");

                // When saving fails no AT+CMGD is queued, so the SMS stays on the modem.
                Assert.Equal(new[] { "AT+CMGF=1 \r", "AT+CMGL" }, vlModem.VgMensajesSalida.ToArray());
            }
            finally
            {
                BaseDatos.Ejecutar("DROP TRIGGER FallaGuardarMensaje");
            }
        }

        [Fact]
        public void CargarConfiguracionModemGSM_LeeCadaParametroDeLaBaseDeDatos()
        {
            // The numbers are .NET enum values: BitParada 2 is StopBits.Two, Paridad 2 is
            // Parity.Even, ControlFlujo 1 is Handshake.XOnXOff; key names such as Intervalos
            // differ from the properties.
            const string vlValores = "('NombrePuerto', '/dev/ttyS1'), ('BitsDatos', '7'), ('BitParada', '2'), ('Paridad', '2'),"
                + " ('ControlFlujo', '1'), ('Velocidad', '115200'), ('Intervalos', '250')";
            // Saves the current rows as a VALUES list of ('Nombre', 'Dato') pairs, the doubled
            // quotes giving single ones, which the finally block writes back.
            object vlOriginales = BaseDatos.Ejecutar("SELECT GROUP_CONCAT('(''', Nombre, ''', ''', Dato, ''')') FROM ConfiguracionModem");
            try
            {
                BaseDatos.Ejecutar("REPLACE INTO ConfiguracionModem (Nombre, Dato) VALUES " + vlValores);
                ModemGSM vlModemGSM = new NegModemGSM(vgLog).CargarConfiguracionModemGSM();

                Assert.Equal("/dev/ttyS1", vlModemGSM.NombrePuerto);
                Assert.Equal(7, vlModemGSM.BitsDatos);
                Assert.Equal(StopBits.Two, vlModemGSM.BitsParada);
                Assert.Equal(Parity.Even, vlModemGSM.Paridad);
                Assert.Equal(Handshake.XOnXOff, vlModemGSM.ControlDeFlujo);
                Assert.Equal(115200, vlModemGSM.Velocidad);
                Assert.Equal(250, vlModemGSM.IntervaloLectura);
            }
            finally
            {
                BaseDatos.Ejecutar("REPLACE INTO ConfiguracionModem (Nombre, Dato) VALUES " + vlOriginales);
            }
        }
    }
}
