/*
 * Runs csMap's schema listing, class generation and connection handling against an in-process TDS
 * server stub. The stub is started once for the class, with port 0 and a fresh temp directory, and
 * the port it actually uses is read from iPuerto. Each test first writes the static connection
 * settings in clsVarglo, then drives clsMapeado, ConexionServer or the main form, so these tests
 * share that static state. Generated classes are checked as source text for expected signatures
 * and statements.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using csMap.Stubs;
using Xunit;

namespace csMap.Tests
{
    /// <summary>
    /// Trabajos de csMap contra el sustituto de SQL Server (stubs/SqlServer) en un puerto libre de loopback
    /// </summary>
    public class PruebasMapeado
    {
        /// <summary>
        /// A static initializer runs once, so every test here shares one server instance and one
        /// data directory.
        /// </summary>
        private static readonly ServidorTds servidor = Arrancar();

        private static ServidorTds Arrancar()
        {
            // Guid format "N" gives 32 hex digits without hyphens, so each run gets its own
            // directory name.
            ServidorTds srv = new ServidorTds(0, Path.Combine(Path.GetTempPath(), "csMap" + Guid.NewGuid().ToString("N")));
            srv.Iniciar();
            return srv;
        }

        private static void Conectar(string psBaseDatos)
        {
            clsVarglo.bOleDB = false;
            // "host,port" is the SqlClient form for reaching a non-default TCP port.
            clsVarglo.sServidor = "127.0.0.1," + servidor.iPuerto;
            clsVarglo.sBaseDatos = psBaseDatos;
            clsVarglo.sUsuario = "sa";
            clsVarglo.sPassword = "csMap";
        }

        [Fact]
        public void ListaBasesDeDatosYTablas()
        {
            Conectar("Tienda");
            clsMapeado mapeado = new clsMapeado();

            Assert.True(mapeado.obtenerBasesDatos());
            Assert.Contains(mapeado.dtBasesDatos.Rows.Cast<DataRow>(), dr => (string)dr["database_name"] == "Tienda");
            // Names are sorted before comparing, so the server's order is irrelevant, but the
            // database must hold exactly these three tables.
            Assert.Equal(new[] { "LineasPedido", "Productos", "Registro" }, mapeado.dtTablas.Rows.Cast<DataRow>().Select(dr => (string)dr["TABLE_NAME"]).OrderBy(s => s));
        }

        [Fact]
        public void GeneraLaClaseSegunLaClavePrimaria()
        {
            Conectar("Tienda");
            clsVarglo.sNamespace = "Datos.Tienda";
            clsMapeado mapeado = new clsMapeado();

            string sProductos = mapeado.Generar("Productos");
            Assert.Contains("namespace Datos.Tienda", sProductos);
            Assert.Contains("using System.Data.SqlClient;", sProductos);
            Assert.Contains("private void Rellena(SqlDataReader reader)", sProductos);
            foreach (string sPropiedad in new[] { "Int32 ID", "String NOMBRE", "Decimal PRECIO", "Int64 STOCK", "Boolean ACTIVO", "Double PESO", "DateTime ALTA", "Guid CODIGO", "Byte[] FOTO" })
            {
                // Appending NewLine makes the match end at the name, so "Int32 ID" cannot match a
                // longer property such as IDX.
                Assert.Contains("public " + sPropiedad + Environment.NewLine, sProductos);
            }
            Assert.Contains("public static Productos Obtener(Int32 pID)", sProductos);
            Assert.Contains("\"DELETE FROM \" + sNombreTabla + \" WHERE ID=@ID\"", sProductos);
            // The nine properties above take ordinals 0 to 8, so hora is the tenth column, read by
            // ordinal 9 and cast to TimeSpan.
            Assert.Contains("hora = (TimeSpan)(reader.GetValue(9));", sProductos);
            Assert.Contains("PrepararSentenciaActualizar(ref cmAuxServer);", sProductos);
            Assert.Contains("PrepararSentenciaInsertar(ref cmAuxServer);", sProductos);
            Assert.Contains("if (!bMODid) { comando.Parameters.AddWithValue(\"@ID\", id); }", sProductos);

            Assert.Contains("public static LineasPedido Obtener(Int32 pPEDIDO, Int32 pLINEA)", mapeado.Generar("LineasPedido"));

            string sRegistro = mapeado.Generar("Registro");
            // The leading space limits the check to a method named exactly Obtener;
            // ObtenerPorFiltro does not match because its name continues past "Obtener".
            Assert.DoesNotContain(" Obtener(", sRegistro);
            Assert.Contains("public static Registro[] ObtenerPorFiltro(String psFiltro, params object[] args)", sRegistro);
        }

        [Fact]
        public void CerrarNoFallaCuandoAbrirFallo()
        {
            Conectar("NoExiste");
            ConexionServer cs = new ConexionServer();

            // Abrir against a missing database must throw, and Cerrar must still run without
            // throwing afterwards.
            SqlException ex = Assert.Throws<SqlException>(() => cs.Abrir());
            Assert.Contains("NoExiste", ex.Message);
            cs.Cerrar();
        }

        [Fact]
        public void LaVentanaConectaYGeneraLaClase()
        {
            using (frmPrincipal frm = new frmPrincipal())
            {
                // The form reads the server from txtServidor rather than from Conectar, so the
                // port is typed into that box.
                frm.Show();
                frm.Controls["txtServidor"].Text = "127.0.0.1," + servidor.iPuerto;
                ((Button)frm.Controls["btnConectar"]).PerformClick();
                ComboBox cmbBasesDatos = (ComboBox)frm.Controls["cmbBasesDatos"];
                cmbBasesDatos.SelectedItem = "Tienda";
                ListBox lstTablas = (ListBox)frm.Controls["lstTablas"];
                lstTablas.SelectedItem = "LineasPedido";
                ((Button)frm.Controls["btnGenerar"]).PerformClick();

                // After generating, the combo selection must have been copied into
                // clsVarglo.sBaseDatos.
                Assert.Equal("Tienda", clsVarglo.sBaseDatos);
                Assert.Contains("class LineasPedido", frm.Controls["txtClase"].Text);
                Assert.Contains("namespace csMap", frm.Controls["txtClase"].Text);
            }
        }
    }
}
