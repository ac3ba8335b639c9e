// Sustituto de System.Data.Linq (LINQ to SQL), que no se sirve para .NET 10.
// Solo tiene lo que usan BaseCAD, CADTipoRol, CADTipoUsuario y CADZona: las filas salen de la tabla
// que lleva el nombre de la entidad (llave Id autonumerica, columnas = propiedades publicas), las consultas
// corren sobre ellas en memoria, y SubmitChanges inserta, actualiza las filas cargadas y elimina en MariaDB
// por medio del paquete MySqlConnector.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace System.Data.Linq
{
    /// <summary>
    /// Each Table keeps its rows with value snapshots; SubmitChanges sends, per table and in one
    /// transaction, inserts, then rows differing from their snapshot, then deletes.
    /// </summary>
    internal interface ITablaCambios
    {
        void EnviarCambios(MySqlConnection piConexion, MySqlTransaction piTransaccion);
    }

    public class DataContext
    {
        private readonly string vgCadenaConexion;
        private readonly Dictionary<Type, ITablaCambios> vgTablas = new Dictionary<Type, ITablaCambios>();

        public DataContext(string connection)
        {
            vgCadenaConexion = connection;
        }

        /// <summary>
        /// Rows are read once, on the first call per type, and kept for the context's life; LINQ to
        /// SQL queries the database whenever a query runs, so later outside changes show there but
        /// not here.
        /// </summary>
        public Table<T> GetTable<T>() where T : class
        {
            ITablaCambios vlTabla;
            if (!vgTablas.TryGetValue(typeof(T), out vlTabla))
            {
                vlTabla = new Table<T>(vgCadenaConexion);
                vgTablas.Add(typeof(T), vlTabla);
            }
            return (Table<T>)vlTabla;
        }

        public void SubmitChanges()
        {
            using (MySqlConnection vlConexion = new MySqlConnection(vgCadenaConexion))
            {
                vlConexion.Open();
                using (MySqlTransaction vlTransaccion = vlConexion.BeginTransaction())
                {
                    foreach (ITablaCambios vlTabla in vgTablas.Values)
                        vlTabla.EnviarCambios(vlConexion, vlTransaccion);
                    vlTransaccion.Commit();
                }
            }
        }
    }

    public sealed class Table<T> : IQueryable<T>, ITablaCambios where T : class
    {
        private readonly PropertyInfo[] vgColumnas = typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite).ToArray();
        private readonly List<T> vgFilas = new List<T>();
        private readonly Dictionary<T, object[]> vgOriginales = new Dictionary<T, object[]>(ReferenceEqualityComparer.Instance);
        private readonly List<T> vgInsertadas = new List<T>();
        private readonly List<T> vgEliminadas = new List<T>();
        private readonly IQueryable<T> vgConsulta;

        internal Table(string piCadenaConexion)
        {
            using (MySqlConnection vlConexion = new MySqlConnection(piCadenaConexion))
            {
                vlConexion.Open();
                MySqlCommand vlComando = new MySqlCommand("SELECT * FROM `" + typeof(T).Name + "`", vlConexion);
                using (MySqlDataReader vlLector = vlComando.ExecuteReader())
                {
                    while (vlLector.Read())
                    {
                        T vlFila = Activator.CreateInstance<T>();
                        foreach (PropertyInfo vlColumna in vgColumnas)
                        {
                            object vlValor = vlLector[vlColumna.Name];
                            if (vlValor != DBNull.Value)
                                vlColumna.SetValue(vlFila, Convert.ChangeType(vlValor, vlColumna.PropertyType));
                        }
                        Cargar(vlFila);
                    }
                }
            }
            vgConsulta = vgFilas.AsQueryable();
        }

        public void InsertOnSubmit(T entity)
        {
            vgInsertadas.Add(entity);
        }

        public void DeleteOnSubmit(T entity)
        {
            vgEliminadas.Add(entity);
        }

        void ITablaCambios.EnviarCambios(MySqlConnection piConexion, MySqlTransaction piTransaccion)
        {
            IEnumerable<PropertyInfo> vlDatos = vgColumnas.Where(p => p.Name != "Id");
            string vlTabla = "`" + typeof(T).Name + "` ";
            foreach (T vlFila in vgInsertadas)
            {
                MySqlCommand vlComando = Comando(vlFila, "INSERT INTO " + vlTabla + "(" + string.Join(", ", vlDatos.Select(p => p.Name))
                    + ") VALUES (" + string.Join(", ", vlDatos.Select(p => "@" + p.Name)) + ")", piConexion, piTransaccion);
                vlComando.ExecuteNonQuery();
                typeof(T).GetProperty("Id").SetValue(vlFila, Convert.ChangeType(vlComando.LastInsertedId, typeof(T).GetProperty("Id").PropertyType));
                Cargar(vlFila);
            }
            foreach (T vlFila in vgFilas.Where(f => !vgEliminadas.Contains(f) && !Valores(f).SequenceEqual(vgOriginales[f])).ToList())
            {
                // All non-Id columns are written and rows are matched by Id only; LINQ to SQL by
                // default sends only changed columns and checks original values, throwing
                // ChangeConflictException on a mismatch.
                Comando(vlFila, "UPDATE " + vlTabla + "SET " + string.Join(", ", vlDatos.Select(p => p.Name + " = @" + p.Name))
                    + " WHERE Id = @Id", piConexion, piTransaccion).ExecuteNonQuery();
                vgOriginales[vlFila] = Valores(vlFila);
            }
            foreach (T vlFila in vgEliminadas)
            {
                Comando(vlFila, "DELETE FROM " + vlTabla + "WHERE Id = @Id", piConexion, piTransaccion).ExecuteNonQuery();
                vgFilas.Remove(vlFila);
                vgOriginales.Remove(vlFila);
            }
            vgInsertadas.Clear();
            vgEliminadas.Clear();
        }

        private MySqlCommand Comando(T piFila, string piSentencia, MySqlConnection piConexion, MySqlTransaction piTransaccion)
        {
            MySqlCommand vlComando = new MySqlCommand(piSentencia, piConexion, piTransaccion);
            foreach (PropertyInfo vlColumna in vgColumnas)
                vlComando.Parameters.AddWithValue("@" + vlColumna.Name, vlColumna.GetValue(piFila));
            return vlComando;
        }

        private void Cargar(T piFila)
        {
            vgFilas.Add(piFila);
            vgOriginales[piFila] = Valores(piFila);
        }

        private object[] Valores(T piFila)
        {
            return vgColumnas.Select(p => p.GetValue(piFila)).ToArray();
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return vgConsulta.Expression; }
        }

        public IQueryProvider Provider
        {
            get { return vgConsulta.Provider; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return vgConsulta.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace System.Data.Linq.SqlClient
{
    public static class SqlMethods
    {
        /// <summary>
        /// LIKE de SQL Server con % y _, sin distinguir mayusculas como su intercalacion por defecto
        /// </summary>
        public static bool Like(string matchExpression, string pattern)
        {
            if (matchExpression == null || pattern == null)
                return false;
            // Runs in memory, whereas LINQ to SQL's Like throws NotSupportedException outside a
            // translated query; brackets are escaped, so [ ] ranges match literally instead of as
            // character sets.
            string vlPatron = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
            return Regex.IsMatch(matchExpression, vlPatron, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }
}
