/*
 * Tests NegConfiguracion against the MariaDB test database. Each test sets up or clears its rows
 * with BaseDatos, calls the business method and checks the outcome through the same class or by
 * direct SQL. Fixed rows that a test changes are removed or restored in finally.
 */
using System.Collections.Generic;
using System.Linq;
using CoreObrorio.Dominio;
using CoreObrorio.Negocio;
using log4net;
using Xunit;

namespace CoreObrorio.Pruebas
{
    public class PruebasConfiguracion
    {
        private readonly NegConfiguracion vgConfiguracion = new NegConfiguracion(LogManager.GetLogger(typeof(PruebasConfiguracion)));

        [Fact]
        public void TipoRol_InsertarListarBuscarModificarObtenerYEliminar()
        {
            // Empties TipoRol so the listing and the final count see only the two roles inserted
            // here.
            BaseDatos.Ejecutar("DELETE FROM TipoRol");
            TipoRol vlPortero = new TipoRol { Nombre = "Portero", Descripcion = "Abre la entrada", IdTipoUsuario = 2 };
            TipoRol vlAdministrador = new TipoRol { Nombre = "Administrador", Descripcion = "Gestiona el edificio", IdTipoUsuario = 1 };
            vgConfiguracion.TipoRolInsertar(vlPortero);
            vgConfiguracion.TipoRolInsertar(vlAdministrador);

            // Insertar fills in Id on the object passed; Administrador is expected first although
            // Portero was inserted first, so the listing is not in insertion order.
            Assert.Equal(new[] { vlAdministrador.Id, vlPortero.Id }, vgConfiguracion.TipoRolListarTodos().Select(r => r.Id));
            Assert.Equal(new[] { "Administrador" }, vgConfiguracion.TipoRolListarPametro("adMIN").Select(r => r.Nombre));
            Assert.Equal(new[] { "Portero" }, vgConfiguracion.TipoRolListarPametro("ABRE").Select(r => r.Nombre));
            // The search ignores case and matches Nombre (adMIN) and Descripcion (ABRE), but
            // istrador, inside Administrador without starting it, finds nothing.
            Assert.Empty(vgConfiguracion.TipoRolListarPametro("istrador"));

            vgConfiguracion.TipoRolModificar(new TipoRol { Id = vlPortero.Id, Nombre = "Vigilante", Descripcion = "Cuida la entrada", IdTipoUsuario = 3 });
            TipoRol vlLeido = vgConfiguracion.TipoRolObtenerPorID(vlPortero.Id);
            // Modificar replaces all three fields of the row with the given Id.
            Assert.Equal(new object[] { "Vigilante", "Cuida la entrada", 3 }, new object[] { vlLeido.Nombre, vlLeido.Descripcion, vlLeido.IdTipoUsuario });

            vgConfiguracion.TipoRolEliminar(vlPortero.Id);
            // A missing Id gives null rather than an exception.
            Assert.Null(vgConfiguracion.TipoRolObtenerPorID(vlPortero.Id));
            // MariaDB returns COUNT(*) as a 64-bit integer, hence 1L; only Administrador remains.
            Assert.Equal(1L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM TipoRol"));
        }

        [Fact]
        public void Zona_InsertarModificarYEliminar()
        {
            Zona vlZona = new Zona { Nombre = "Sotano", Descripcion = "Parqueaderos" };
            vgConfiguracion.ZonaInsertar(vlZona);
            Assert.Equal("Sotano/Parqueaderos", BaseDatos.Ejecutar("SELECT CONCAT(Nombre, '/', Descripcion) FROM Zona WHERE Id = " + vlZona.Id));

            vgConfiguracion.ZonaModificar(new Zona { Id = vlZona.Id, Nombre = "Terraza", Descripcion = "Piso 20" });
            Assert.Equal("Terraza/Piso 20", BaseDatos.Ejecutar("SELECT CONCAT(Nombre, '/', Descripcion) FROM Zona WHERE Id = " + vlZona.Id));

            vgConfiguracion.ZonaEliminar(vlZona.Id);
            Assert.Equal(0L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM Zona WHERE Id = " + vlZona.Id));
        }

        [Fact]
        public void TipoUsuarioListarTodos_OrdenadosPorNombre()
        {
            // Inserted out of alphabetical order so the expected result proves sorting by Nombre.
            BaseDatos.Ejecutar("DELETE FROM TipoUsuario; INSERT INTO TipoUsuario (Nombre) VALUES ('Residente'), ('Administrador'), ('Portero')");

            Assert.Equal(new[] { "Administrador", "Portero", "Residente" }, vgConfiguracion.TipoUsuarioListarTodos().Select(t => t.Nombre));
        }

        [Fact]
        public void CargarProtocolosAptosComunicacion_DejaFueraLosDePuertoCero()
        {
            // REPLACE adds or overwrites protocol 2 with PuertoEnvio 0; the assertions expect it
            // left out, leaving only the UDP row already in the table.
            BaseDatos.Ejecutar("REPLACE INTO Protocolo (Id, Nombre, PuertoEnvio, PuertoEscucha) VALUES (2, 'TCP', 0, 6000)");
            try
            {
                List<ProtocoloComunicacion> vlProtocolos = vgConfiguracion.CargarProtocolosAptosComunicacion();

                ProtocoloComunicacion vlUDP = Assert.Single(vlProtocolos);
                // PuertoRecepcion is expected to carry the PuertoEscucha column, 5000 for UDP.
                Assert.Equal(new object[] { TipoProtocolo.UDP, "UDP", 5001, 5000 },
                    new object[] { vlUDP.TipoProtocolo, vlUDP.NombreProtocolo, vlUDP.PuertoEnvio, vlUDP.PuertoRecepcion });
            }
            finally
            {
                BaseDatos.Ejecutar("DELETE FROM Protocolo WHERE Id = 2");
            }
        }
    }
}
