/*
 * Defines the observer callback shape: a delegate and an interface method that share the same
 * sender-and-EventArgs signature.
 */
using System;

namespace CoreObrorio.Patrones.Observer
{
    public delegate void NotificacionObservable(System.Object sender, System.EventArgs args);
    
    public interface IObservador
    {
        void ReaccionObservador(System.Object sender, System.EventArgs args);
    }
    
}
