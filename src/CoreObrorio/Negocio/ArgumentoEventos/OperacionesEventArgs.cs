/*
 * Event argument that carries one Operacion to subscribers through a settable property.
 */
using CoreObrorio.Dominio;
using System;

namespace CoreObrorio.Negocio.ArgumentoEventos
{
    public class OperacionesEventArgs : EventArgs
    {
        Operacion vgOperacion;

        public Operacion Operacion
        {
            get { return vgOperacion; }
            set { vgOperacion = value; }
        }
    }
}
