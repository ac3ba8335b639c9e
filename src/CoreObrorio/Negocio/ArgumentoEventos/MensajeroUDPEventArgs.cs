/*
 * Carries the operation that NegOperaciones passes to observers once for each UDP device of its
 * cabinet.
 */
using System;
using CoreObrorio.Dominio;

namespace CoreObrorio.Negocio.ArgumentoEventos
{
    public class MensajeroUDPEventArgs : EventArgs
    {
        #region Propiedades
        private Operacion vlOperacion;
        public Operacion Operacion
        {
            get { return vlOperacion; }
            set { vlOperacion = value; }
        }
        #endregion
    }
}
