/*
 * Main window of the program. It copies the connection fields into clsVarglo and has its single
 * clsMapeado connect through obtenerBasesDatos. It then lists the rows of that object's dtTablas
 * and, for SQL Server, dtBasesDatos. Generating and saving both pass the selected table name to
 * the same object.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace csMap
{
    public partial class frmPrincipal : Form
    {
        private clsMapeado mapeado = new clsMapeado();

        public frmPrincipal()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copia la conexión de la ventana a clsVarglo, se conecta a la base de datos indicada y lista sus tablas
        /// </summary>
        private bool conectar(string psBaseDatos)
        {
            clsVarglo.bOleDB = chkOleDB.Checked;
            clsVarglo.sServidor = txtServidor.Text;
            clsVarglo.sUsuario = txtUsuario.Text;
            clsVarglo.sPassword = txtPassword.Text;
            clsVarglo.sRutaBD = txtRutaBD.Text;
            clsVarglo.sBaseDatos = psBaseDatos;
            // On failure the table list keeps whatever it showed before.
            if (!mapeado.obtenerBasesDatos()) { return false; }

            lstTablas.Items.Clear();
            foreach (DataRow drTabla in mapeado.dtTablas.Rows)
            {
                lstTablas.Items.Add(drTabla["TABLE_NAME"]);
            }
            return true;
        }

        private void btnRutaBD_Click(object sender, EventArgs e)
        {
            txtRutaBD.Text = mapeado.rutaBD();
        }

        private void btnConectar_Click(object sender, EventArgs e)
        {
            // The first connect uses an empty database name; choosing an entry in the combo box
            // reconnects with that name and refills the tables.
            if (conectar(string.Empty))
            {
                cmbBasesDatos.Items.Clear();
                if (!clsVarglo.bOleDB)
                {
                    foreach (DataRow drBase in mapeado.dtBasesDatos.Rows)
                    {
                        cmbBasesDatos.Items.Add(drBase["database_name"]);
                    }
                }
            }
        }

        private void cmbBasesDatos_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbBasesDatos.SelectedIndex >= 0) { conectar(cmbBasesDatos.Text); }
        }

        private void btnGenerar_Click(object sender, EventArgs e)
        {
            clsVarglo.sNamespace = txtNamespace.Text;
            // With no table selected, Convert.ToString turns the null SelectedItem into an empty
            // string.
            txtClase.Text = mapeado.Generar(Convert.ToString(lstTablas.SelectedItem));
        }

        private void btnGuardar_Click(object sender, EventArgs e)
        {
            mapeado.guardarClase(txtClase.Text, Convert.ToString(lstTablas.SelectedItem));
        }
    }
}
