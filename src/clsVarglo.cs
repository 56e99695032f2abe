namespace csMap
{
    /// <summary>
    /// Variables globales del programa: espacio de nombres de las clases generadas y datos de la conexión
    /// </summary>
    static class clsVarglo
    {
        public static string sNamespace = "csMap";
        public static bool bOleDB = false;

        //SQL Server
        public static string sServidor = string.Empty;
        public static string sBaseDatos = string.Empty;
        public static string sUsuario = string.Empty;
        public static string sPassword = string.Empty;

        //OLE DB
        public static string sRutaBD = string.Empty;
    }
}
