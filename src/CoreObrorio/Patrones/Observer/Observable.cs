/*
 * Lets derived classes notify registered observers, either when they call Notify themselves or on
 * a timer. ConfigurarTemporizador has to run before AgregarObservador for the timer to start.
 * Adding an observer then starts the timer, and removing the last observer stops it.
 */
using System;
using log4net;
namespace CoreObrorio.Patrones.Observer
{
    public abstract class Observable : ObrorioBase
    {
        private NotificacionObservable vgEventoNotificacionObservable;
        private System.Timers.Timer vgTemporizador;
        public Observable(ILog piLog) : base(piLog) { }
        public event NotificacionObservable EventoNotificacionObservable
        {
            add { vgEventoNotificacionObservable += value; }
            remove { vgEventoNotificacionObservable -= value; }
        }

        #region Metodos
        /// <summary>
        /// Only creates the timer. It does not start until an observer is added.
        /// </summary>
        public void ConfigurarTemporizador(double piIntervalo)
        {
            vgTemporizador = new System.Timers.Timer(piIntervalo);
        }
        public void AgregarObservador(IObservador piObservador)
        {
            vgEventoNotificacionObservable += piObservador.ReaccionObservador;
            if (vgTemporizador != null)
            {
                // Removing the handler before adding it back keeps exactly one handler attached,
                // however many observers are added.
                vgTemporizador.Elapsed -= new System.Timers.ElapsedEventHandler(vgTemporizador_Elapsed);
                vgTemporizador.Elapsed += new System.Timers.ElapsedEventHandler(vgTemporizador_Elapsed);
                // System.Timers.Timer repeats by default and raises Elapsed on a thread-pool
                // thread, so observers are called off the caller's thread.
                vgTemporizador.Start();                
            }
        }
        private void vgTemporizador_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Notify(new EventArgs());
        }
        public void EliminarObservador(IObservador piObservador)
        {
            vgEventoNotificacionObservable -= piObservador.ReaccionObservador;
            // The delegate becomes null only after the last observer is removed; that is when the
            // timer stops.
            if (vgTemporizador != null && vgEventoNotificacionObservable == null)
            {
                vgTemporizador.Stop();
            }
        }
        internal void Notify(EventArgs args)
        {
            // Skipped when there are no observers; invoking a null delegate would throw.
            if (vgEventoNotificacionObservable != null)
            {
                vgEventoNotificacionObservable(this, args);
            }
        }
        #endregion
    }
}
