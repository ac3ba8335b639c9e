using System;
using log4net;
namespace CoreObrorio.Patrones.Observer
{
    public abstract class Observable : ObrorioBase
    {
        private NotificacionObservable vgEventoNotificacionObservable;
        private System.Timers.Timer vgTerporizador;
        public Observable(ILog piLog) : base(piLog) { }
        public event NotificacionObservable EventoNotificacionObservable
        {
            add { vgEventoNotificacionObservable += value; }
            remove { vgEventoNotificacionObservable -= value; }
        }

        #region Metodos
        public void ConfigurarTemporizador(double piIntervalo)
        {
            vgTerporizador = new System.Timers.Timer(piIntervalo);
        }
        public void AgregarObservador(IObservador piObservador)
        {
            vgEventoNotificacionObservable += piObservador.ReaccionObservador;
            if (vgTerporizador != null)
            {
                vgTerporizador.Elapsed -= new System.Timers.ElapsedEventHandler(vgTerporizador_Elapsed);
                vgTerporizador.Elapsed += new System.Timers.ElapsedEventHandler(vgTerporizador_Elapsed);
                vgTerporizador.Start();                
            }
        }
        private void vgTerporizador_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Notify(new EventArgs());
        }
        public void EliminarObservador(IObservador piObservador)
        {
            vgEventoNotificacionObservable -= piObservador.ReaccionObservador;
            if (vgTerporizador != null && vgEventoNotificacionObservable == null)
            {
                vgTerporizador.Stop();
            }
        }
        internal void Notify(EventArgs args)
        {
            if (vgEventoNotificacionObservable != null)
            {
                vgEventoNotificacionObservable(this, args);
            }
        }
        #endregion
    }
}
