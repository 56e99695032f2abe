/*
 * Opens one database connection from the settings in clsVarglo and keeps a command on it for
 * callers to fill and run. The connection is either OLE DB to the file in sRutaBD, or SQL Server
 * built from the server, database, user and password. Cerrar closes whichever of the two
 * connections is not null.
 */
using System.Data.OleDb;
using System.Data.SqlClient;

namespace csMap
{
    /// <summary>
    /// Conexión a SQL Server o a una base de datos OLE DB según clsVarglo
    /// </summary>
    class ConexionServer
    {
        /// <summary>
        /// Copied from clsVarglo when the object is created, so a later change to clsVarglo.bOleDB
        /// only affects new instances.
        /// </summary>
        public bool bOleDB = clsVarglo.bOleDB;
        public OleDbConnection oleCnx;
        public SqlConnection sqlCnx;
        public OleDbCommand oleCmd;
        public SqlCommand sqlCmd;

        public void Abrir()
        {
            if (bOleDB)
            {
                oleCnx = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + clsVarglo.sRutaBD);
                oleCnx.Open();
                oleCmd = oleCnx.CreateCommand();
            }
            else
            {
                SqlConnectionStringBuilder sbCadena = new SqlConnectionStringBuilder();
                sbCadena.DataSource = clsVarglo.sServidor;
                sbCadena.InitialCatalog = clsVarglo.sBaseDatos;
                sbCadena.UserID = clsVarglo.sUsuario;
                sbCadena.Password = clsVarglo.sPassword;
                sqlCnx = new SqlConnection(sbCadena.ConnectionString);
                sqlCnx.Open();
                sqlCmd = sqlCnx.CreateCommand();
            }
        }

        public void Cerrar()
        {
            if (oleCnx != null) { oleCnx.Close(); }
            if (sqlCnx != null) { sqlCnx.Close(); }
        }
    }
}
