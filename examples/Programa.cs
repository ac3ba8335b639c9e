// Ejemplo: hace el papel del programa duenio del puerto serial del modem GSM y del socket UDP,
// con la entrada y la salida estandar en su lugar.
//   entrada estandar: la respuesta del modem al comando AT+CMGL, linea por linea
//   argumentos: datagramas en hexadecimal que llegan de un dispositivo en 127.0.0.1
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using CoreObrorio.Dominio;
using CoreObrorio.Dominio.Mensajes.Protocolo.UDP;
using CoreObrorio.Negocio;
using CoreObrorio.Negocio.Protocolo.UDP;
using log4net;
using log4net.Config;

namespace CoreObrorio.Ejemplo
{
    class Programa
    {
        static void Main(string[] args)
        {
            BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()));
            ILog vlLog = LogManager.GetLogger(typeof(Programa));
            NegModemGSM vlModem = new NegModemGSM(vlLog);
            NegMensajeroUDP vlMensajero = new NegMensajeroUDP(vlLog);
            NegOperaciones vlOperaciones = NegOperaciones.Instancia(vlLog);

            ModemGSM vlModemGSM = vlModem.CargarConfiguracionModemGSM();
            Console.WriteLine("Modem GSM: puerto {0}, {1} baudios, {2} bits de datos, paridad {3}, parada {4}, control de flujo {5}, intervalo {6} ms",
                vlModemGSM.NombrePuerto, vlModemGSM.Velocidad, vlModemGSM.BitsDatos, vlModemGSM.Paridad,
                vlModemGSM.BitsParada, vlModemGSM.ControlDeFlujo, vlModemGSM.IntervaloLectura);

            #region Modem GSM
            vlModem.ConsultarMensajesEnModem();
            string vlLinea;
            while ((vlLinea = Console.ReadLine()) != null)
                vlModem.MensajesEntrada.Enqueue(vlLinea);
            vlModem.ProcesarMensajes();
            foreach (string vlComando in vlModem.VgMensajesSalida)
                Console.WriteLine("Al modem: " + vlComando.Trim());
            #endregion

            #region Operaciones y datagramas UDP
            vlOperaciones.IniciarCargaOperaciones();
            vlOperaciones.DetenerCargaOperaciones();
            vlMensajero.IniciarNegocio();
            foreach (string vlDatagrama in args)
                vlMensajero.RecepcionarMensajeCola(Convert.FromHexString(vlDatagrama), IPAddress.Loopback);
            Thread.Sleep(500);
            vlMensajero.DetenerNegocio();
            while (vlMensajero.ExistenMensajesSalida())
            {
                MensajeUDP vlMensaje = vlMensajero.SacarMensajeCola();
                Console.WriteLine("Al dispositivo {0}: {1}", vlMensaje.IP, Convert.ToHexString(vlMensaje.MensajeCifrado));
            }
            #endregion
        }
    }
}
