// Sustituto de SQL Server para csMap (no es SQL Server): escucha TDS en loopback y pasa el SQL a SQLite.
// Cada base de datos es un fichero <nombre>.db de la carpeta de datos; cada <nombre>.sql junto al programa
// se convierte en su base de datos al arrancar si falta. Atiende PRELOGIN (sin cifrado), LOGIN7, lotes SQL
// y sp_executesql con parámetros nvarchar, que es lo que envía SqlClient desde csMap.
// Uso: ServidorTds <puerto> <carpeta de datos>
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace csMap.Stubs
{
    public class ServidorTds
    {
        private TcpListener tlEscucha;
        private string sCarpeta;

        public int iPuerto
        {
            get { return ((IPEndPoint)tlEscucha.LocalEndpoint).Port; }
        }

        public ServidorTds(int piPuerto, string psCarpeta)
        {
            sCarpeta = psCarpeta;
            Directory.CreateDirectory(sCarpeta);
            foreach (string sScript in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.sql"))
            {
                string sFichero = Path.Combine(sCarpeta, Path.GetFileNameWithoutExtension(sScript) + ".db");
                if (File.Exists(sFichero)) { continue; }
                using (SqliteConnection cnx = new SqliteConnection("Data Source=" + sFichero))
                {
                    cnx.Open();
                    SqliteCommand cmd = cnx.CreateCommand();
                    cmd.CommandText = File.ReadAllText(sScript);
                    cmd.ExecuteNonQuery();
                }
            }
            // Listens on the loopback address only, so only local clients connect, whereas SQL
            // Server can also listen on network addresses.
            tlEscucha = new TcpListener(IPAddress.Loopback, piPuerto);
        }

        public void Iniciar()
        {
            tlEscucha.Start();
            Thread hilo = new Thread(Aceptar);
            hilo.IsBackground = true;
            hilo.Start();
        }

        private void Aceptar()
        {
            while (true)
            {
                TcpClient cliente = tlEscucha.AcceptTcpClient();
                Thread hilo = new Thread(new SesionTds(cliente, sCarpeta).Atender);
                hilo.IsBackground = true;
                hilo.Start();
            }
        }

        static void Main(string[] args)
        {
            ServidorTds srv = new ServidorTds(int.Parse(args[0]), args[1]);
            srv.Iniciar();
            Console.WriteLine("ServidorTds escuchando en 127.0.0.1," + srv.iPuerto + " con las bases de datos de " + Path.GetFullPath(args[1]));
            Thread.Sleep(Timeout.Infinite);
        }
    }

    class SesionTds
    {
        private const int iTamPaquete = 4096;
        private static readonly Regex rxSet = new Regex(@"\bSET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\s*;?", RegexOptions.IgnoreCase);
        private static readonly Regex rxBases = new Regex(@"master\.\w*\.sysdatabases", RegexOptions.IgnoreCase);
        private static readonly Regex rxTablas = new Regex(@"INFORMATION_SCHEMA\.TABLES", RegexOptions.IgnoreCase);
        private static readonly byte[] bCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private TcpClient cliente;
        private NetworkStream stRed;
        private BinaryReader br;
        private string sCarpeta;
        private string sBaseDatos;
        private SqliteConnection cnx;

        public SesionTds(TcpClient pCliente, string psCarpeta)
        {
            cliente = pCliente;
            stRed = cliente.GetStream();
            br = new BinaryReader(stRed);
            sCarpeta = psCarpeta;
        }

        public void Atender()
        {
            try
            {
                byte bTipo;
                byte[] bDatos;
                while ((bDatos = LeerMensaje(out bTipo)) != null)
                {
                    MemoryStream ms = new MemoryStream();
                    BinaryWriter bw = new BinaryWriter(ms, Encoding.Unicode);
                    if (bTipo == 0x12) { EscribirPrelogin(bw); }
                    else if (bTipo == 0x10) { Login(bDatos, bw); }
                    else if (bTipo == 0x01) { Ejecutar(Encoding.Unicode.GetString(bDatos, BitConverter.ToInt32(bDatos, 0), bDatos.Length - BitConverter.ToInt32(bDatos, 0)), null, false, bw); }
                    else if (bTipo == 0x03) { Rpc(bDatos, bw); }
                    Enviar(ms.ToArray());
                }
            }
            catch (IOException) { }
            finally
            {
                if (cnx != null) { cnx.Close(); }
                cliente.Close();
            }
        }

        private byte[] LeerMensaje(out byte bTipo)
        {
            MemoryStream ms = new MemoryStream();
            byte[] bCabecera;
            do
            {
                bCabecera = br.ReadBytes(8);
                if (bCabecera.Length < 8) { bTipo = 0; return null; }
                byte[] bDatos = br.ReadBytes(((bCabecera[2] << 8) | bCabecera[3]) - 8);
                ms.Write(bDatos, 0, bDatos.Length);
            } while ((bCabecera[1] & 0x01) == 0);
            bTipo = bCabecera[0];
            return ms.ToArray();
        }

        private void Enviar(byte[] bDatos)
        {
            int iPos = 0;
            do
            {
                int n = Math.Min(iTamPaquete - 8, bDatos.Length - iPos);
                byte[] bPaquete = new byte[n + 8];
                bPaquete[0] = 0x04;
                bPaquete[1] = (byte)(iPos + n >= bDatos.Length ? 0x01 : 0x00);
                bPaquete[2] = (byte)((n + 8) >> 8);
                bPaquete[3] = (byte)(n + 8);
                bPaquete[6] = 1;
                Buffer.BlockCopy(bDatos, iPos, bPaquete, 8, n);
                stRed.Write(bPaquete, 0, bPaquete.Length);
                iPos += n;
            } while (iPos < bDatos.Length);
        }

        /// <summary>
        /// Always answers that encryption is not supported and ignores what the client sent; SQL
        /// Server can negotiate encryption in this exchange.
        /// </summary>
        private void EscribirPrelogin(BinaryWriter bw)
        {
            //VERSION (6 bytes), ENCRYPTION = NOT_SUP, INSTOPT = 0, MARS = 0; las posiciones en big-endian
            bw.Write(new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF });
            bw.Write(new byte[] { 9, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00 });
        }

        private void Login(byte[] bDatos, BinaryWriter bw)
        {
            // Only the database name is read from LOGIN7; user name and password are never
            // checked, unlike SQL Server, which rejects a wrong login.
            int iPos = BitConverter.ToUInt16(bDatos, 68), iLargo = BitConverter.ToUInt16(bDatos, 70);
            sBaseDatos = iLargo > 0 ? Encoding.Unicode.GetString(bDatos, iPos, iLargo * 2) : "master";
            string sFichero = Path.Combine(sCarpeta, sBaseDatos + ".db");
            if (sBaseDatos != "master" && !File.Exists(sFichero))
            {
                Error(bw, 4060, "Cannot open database \"" + sBaseDatos + "\" requested by the login. The login failed.", 0xFD);
                return;
            }
            // master is an empty in-memory SQLite database here, not the server catalog that SQL
            // Server keeps in master.
            cnx = new SqliteConnection(sBaseDatos == "master" ? "Data Source=:memory:" : "Data Source=" + sFichero);
            cnx.Open();
            Sqlite("CREATE TEMP TABLE sysdatabases (name nvarchar(128), dbid int, crdate datetime);" +
                   "CREATE TEMP TABLE information_schema_tables (TABLE_CATALOG nvarchar(128), TABLE_SCHEMA nvarchar(128), TABLE_NAME nvarchar(128), TABLE_TYPE nvarchar(10))", null);

            //LOGINACK: interfaz SQL, TDS 7.2, "Microsoft SQL Server" versión 9.0.1399
            string sPrograma = "Microsoft SQL Server";
            bw.Write((byte)0xAD);
            bw.Write((ushort)(10 + sPrograma.Length * 2));
            bw.Write(new byte[] { 1, 0x72, 0x09, 0x00, 0x02, (byte)sPrograma.Length });
            bw.Write(Encoding.Unicode.GetBytes(sPrograma));
            bw.Write(new byte[] { 9, 0, 0x05, 0x77 });

            //ENVCHANGE: base de datos y collation
            bw.Write((byte)0xE3);
            bw.Write((ushort)(3 + sBaseDatos.Length * 2));
            bw.Write((byte)1);
            BVarchar(bw, sBaseDatos);
            bw.Write((byte)0);
            bw.Write((byte)0xE3);
            bw.Write((ushort)8);
            bw.Write(new byte[] { 7, 5 });
            bw.Write(bCollation);
            bw.Write((byte)0);
            Done(bw, 0xFD, 0, 0);
        }

        private void Rpc(byte[] bDatos, BinaryWriter bw)
        {
            //ALL_HEADERS, sp_executesql por su número y las opciones
            int p = BitConverter.ToInt32(bDatos, 0) + 6;
            List<KeyValuePair<string, object>> lParametros = new List<KeyValuePair<string, object>>();
            while (p < bDatos.Length)
            {
                string sNombre = Encoding.Unicode.GetString(bDatos, p + 1, bDatos[p] * 2);
                p += 1 + bDatos[p] * 2 + 1;
                //nvarchar: tipo, longitud máxima y collation
                int iLargo = BitConverter.ToUInt16(bDatos, p + 8);
                p += 10;
                object oValor = DBNull.Value;
                if (iLargo != 0xFFFF)
                {
                    oValor = Encoding.Unicode.GetString(bDatos, p, iLargo);
                    p += iLargo;
                }
                lParametros.Add(new KeyValuePair<string, object>(sNombre, oValor));
            }
            //@stmt, @params (las declaraciones, que SQLite no necesita) y los valores
            string sSql = (string)lParametros[0].Value;
            lParametros.RemoveRange(0, Math.Min(2, lParametros.Count));
            Ejecutar(sSql, lParametros, true, bw);
        }

        private void Ejecutar(string psSql, List<KeyValuePair<string, object>> plParametros, bool pbRpc, BinaryWriter bw)
        {
            //SqlClient rodea la sentencia de KeyInfo con SET NO_BROWSETABLE ON ... OFF en el mismo lote
            bool bBrowse = Regex.IsMatch(psSql, @"SET\s+NO_BROWSETABLE\s+ON", RegexOptions.IgnoreCase);
            string sSql = rxSet.Replace(psSql, string.Empty);
            try
            {
                if (rxBases.IsMatch(sSql))
                {
                    Sqlite("DELETE FROM temp.sysdatabases", null);
                    // The list holds only the .db files, in sorted path order with dbid starting
                    // at 5; SQL Server's sysdatabases also lists master, tempdb, model and msdb.
                    string[] sFicheros = Directory.GetFiles(sCarpeta, "*.db");
                    Array.Sort(sFicheros);
                    for (int i = 0; i < sFicheros.Length; i++)
                    {
                        Sqlite("INSERT INTO temp.sysdatabases VALUES (@nombre, @id, @fecha)", new object[] { "@nombre", Path.GetFileNameWithoutExtension(sFicheros[i]), "@id", i + 5, "@fecha", File.GetCreationTime(sFicheros[i]) });
                    }
                    sSql = rxBases.Replace(sSql, "temp.sysdatabases");
                }
                if (rxTablas.IsMatch(sSql))
                {
                    // Every table and view gets schema dbo and the login's database as catalog,
                    // whatever the file holds.
                    Sqlite("DELETE FROM temp.information_schema_tables;" +
                           "INSERT INTO temp.information_schema_tables SELECT @base, 'dbo', name, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END " +
                           "FROM main.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite_%' ORDER BY name", new object[] { "@base", sBaseDatos });
                    sSql = rxTablas.Replace(sSql, "temp.information_schema_tables");
                }
                if (sSql.Trim().Length > 0)
                {
                    SqliteCommand cmd = cnx.CreateCommand();
                    cmd.CommandText = sSql;
                    if (plParametros != null)
                    {
                        foreach (KeyValuePair<string, object> kv in plParametros) { cmd.Parameters.AddWithValue(kv.Key, kv.Value); }
                    }
                    using (SqliteDataReader rd = cmd.ExecuteReader())
                    {
                        bool bMas;
                        do
                        {
                            long iFilas = rd.FieldCount > 0 ? EscribirResultado(bw, rd, bBrowse) : rd.RecordsAffected;
                            bMas = rd.NextResult();
                            Done(bw, pbRpc ? (byte)0xFF : (byte)0xFD, (ushort)(bMas || pbRpc ? 0x11 : 0x10), iFilas);
                        } while (bMas);
                    }
                }
                //fin del lote sin resultados o del procedimiento
                if (pbRpc || bw.BaseStream.Length == 0) { Done(bw, pbRpc ? (byte)0xFE : (byte)0xFD, 0, 0); }
            }
            catch (Exception ex)
            {
                // Any failure drops the partial response and sends error 50000 with the SQLite
                // message, where SQL Server would send its own error number.
                bw.BaseStream.SetLength(0);
                Error(bw, 50000, ex.Message, pbRpc ? (byte)0xFE : (byte)0xFD);
            }
        }

        /// <summary>
        /// COLMETADATA, en modo browse TABNAME y COLINFO con la clave primaria, y las filas
        /// </summary>
        private long EscribirResultado(BinaryWriter bw, SqliteDataReader rd, bool pbBrowse)
        {
            int iColumnas = rd.FieldCount;
            DataTable dtEsquema = rd.GetSchemaTable();
            byte[] bTipos = new byte[iColumnas];
            byte[] bEscalas = new byte[iColumnas];
            bool[] bNulables = new bool[iColumnas];
            bw.Write((byte)0x81);
            bw.Write((ushort)iColumnas);
            for (int i = 0; i < iColumnas; i++)
            {
                // Column types come from matching the SQLite declared type name by substring,
                // checked in this order. Decimal always claims precision 38. Binary is sent as
                // varbinary up to 8000 bytes, and any unmatched type as nvarchar up to 8000 bytes.
                string sTipo = rd.GetDataTypeName(i).ToLower();
                //SqlClient lee sin prefijo de longitud los int, bigint, bit, float y datetime NOT NULL
                bNulables[i] = (bool)dtEsquema.Rows[i]["AllowDBNull"];
                bw.Write((uint)0);
                bw.Write((ushort)(bNulables[i] ? 0x05 : 0x04));
                if (sTipo.Contains("bigint")) { bTipos[i] = 8; bw.Write(new byte[] { 0x26, 8 }); }
                else if (sTipo.Contains("int")) { bTipos[i] = 4; bw.Write(new byte[] { 0x26, 4 }); }
                else if (sTipo.Contains("bit")) { bTipos[i] = 0x68; bw.Write(new byte[] { 0x68, 1 }); }
                else if (sTipo.Contains("float") || sTipo.Contains("real") || sTipo.Contains("double")) { bTipos[i] = 0x6D; bw.Write(new byte[] { 0x6D, 8 }); }
                else if (sTipo.Contains("decimal") || sTipo.Contains("numeric") || sTipo.Contains("money"))
                {
                    Match m = Regex.Match(sTipo, @",\s*(\d+)");
                    bTipos[i] = 0x6A;
                    bEscalas[i] = (byte)(m.Success ? int.Parse(m.Groups[1].Value) : 4);
                    bw.Write(new byte[] { 0x6A, 17, 38, bEscalas[i] });
                }
                else if (sTipo.Contains("date")) { bTipos[i] = 0x6F; bw.Write(new byte[] { 0x6F, 8 }); }
                else if (sTipo.Contains("time")) { bTipos[i] = 0x29; bw.Write(new byte[] { 0x29, 7 }); }
                else if (sTipo.Contains("uniqueidentifier")) { bTipos[i] = 0x24; bw.Write(new byte[] { 0x24, 16 }); }
                else if (sTipo.Contains("binary") || sTipo.Contains("blob") || sTipo.Contains("image")) { bTipos[i] = 0xA5; bw.Write((byte)0xA5); bw.Write((ushort)8000); }
                else { bTipos[i] = 0xE7; bw.Write((byte)0xE7); bw.Write((ushort)8000); bw.Write(bCollation); }
                BVarchar(bw, rd.GetName(i));
            }

            if (pbBrowse)
            {
                List<string> lTablas = new List<string>();
                MemoryStream msInfo = new MemoryStream();
                BinaryWriter bwInfo = new BinaryWriter(msInfo, Encoding.Unicode);
                for (int i = 0; i < iColumnas; i++)
                {
                    string sTabla = Convert.ToString(dtEsquema.Rows[i]["BaseTableName"]);
                    string sColumna = Convert.ToString(dtEsquema.Rows[i]["BaseColumnName"]);
                    if (sTabla.Length > 0 && !lTablas.Contains(sTabla)) { lTablas.Add(sTabla); }
                    byte bEstado = (byte)(sTabla.Length == 0 ? 0x04 : 0);
                    if ((bool)dtEsquema.Rows[i]["IsKey"]) { bEstado |= 0x08; }
                    if (sTabla.Length > 0 && sColumna != rd.GetName(i)) { bEstado |= 0x20; }
                    bwInfo.Write(new byte[] { (byte)(i + 1), (byte)(lTablas.IndexOf(sTabla) + 1), bEstado });
                    if ((bEstado & 0x20) != 0) { BVarchar(bwInfo, sColumna); }
                }
                int iLargo = 0;
                foreach (string sTabla in lTablas) { iLargo += 3 + sTabla.Length * 2; }
                bw.Write((byte)0xA4);
                bw.Write((ushort)iLargo);
                foreach (string sTabla in lTablas)
                {
                    bw.Write((byte)1);
                    bw.Write((ushort)sTabla.Length);
                    bw.Write(Encoding.Unicode.GetBytes(sTabla));
                }
                bw.Write((byte)0xA5);
                bw.Write((ushort)msInfo.Length);
                bw.Write(msInfo.ToArray());
            }

            long iFilas = 0;
            while (rd.Read())
            {
                bw.Write((byte)0xD1);
                for (int i = 0; i < iColumnas; i++)
                {
                    object oValor = rd.GetValue(i);
                    bool bNulo = oValor == null || oValor is DBNull;
                    switch (bTipos[i])
                    {
                        case 4:
                        case 8:
                            if (!Prefijo(bw, bNulables[i], bNulo, bTipos[i])) { break; }
                            if (bTipos[i] == 4) { bw.Write(Convert.ToInt32(oValor)); } else { bw.Write(Convert.ToInt64(oValor)); }
                            break;
                        case 0x68:
                            if (Prefijo(bw, bNulables[i], bNulo, 1)) { bw.Write(Convert.ToBoolean(oValor)); }
                            break;
                        case 0x6D:
                            if (Prefijo(bw, bNulables[i], bNulo, 8)) { bw.Write(Convert.ToDouble(oValor)); }
                            break;
                        case 0x6A:
                            if (!Prefijo(bw, true, bNulo, 17)) { break; }
                            decimal dValor = Math.Round(Convert.ToDecimal(oValor), bEscalas[i]);
                            bw.Write((byte)(dValor < 0 ? 0 : 1));
                            int[] iBits = decimal.GetBits(decimal.Truncate(Math.Abs(dValor) * (decimal)Math.Pow(10, bEscalas[i])));
                            bw.Write(iBits[0]);
                            bw.Write(iBits[1]);
                            bw.Write(iBits[2]);
                            bw.Write(0);
                            break;
                        case 0x6F:
                            if (!Prefijo(bw, bNulables[i], bNulo, 8)) { break; }
                            DateTime dtValor = Convert.ToDateTime(oValor);
                            bw.Write((dtValor.Date - new DateTime(1900, 1, 1)).Days);
                            bw.Write((uint)Math.Round(dtValor.TimeOfDay.TotalMilliseconds * 0.3));
                            break;
                        case 0x29:
                            //time(7): 5 bytes en unidades de 100 ns
                            if (!Prefijo(bw, true, bNulo, 5)) { break; }
                            long iTicks = Convert.ToDateTime(oValor).TimeOfDay.Ticks;
                            bw.Write((uint)iTicks);
                            bw.Write((byte)(iTicks >> 32));
                            break;
                        case 0x24:
                            if (Prefijo(bw, true, bNulo, 16)) { bw.Write(((Guid)oValor).ToByteArray()); }
                            break;
                        default:
                            if (bNulo) { bw.Write((ushort)0xFFFF); break; }
                            byte[] bValor = bTipos[i] == 0xA5 ? (byte[])oValor : Encoding.Unicode.GetBytes(Convert.ToString(oValor));
                            bw.Write((ushort)bValor.Length);
                            bw.Write(bValor);
                            break;
                    }
                }
                iFilas++;
            }
            return iFilas;
        }

        /// <summary>
        /// Escribe la longitud de un valor de columna que admite nulos; devuelve si hay que escribir el valor
        /// </summary>
        private static bool Prefijo(BinaryWriter bw, bool pbNulable, bool pbNulo, byte pbLargo)
        {
            if (pbNulable) { bw.Write(pbNulo ? (byte)0 : pbLargo); }
            return !pbNulo;
        }

        private void Sqlite(string psSql, object[] poParametros)
        {
            SqliteCommand cmd = cnx.CreateCommand();
            cmd.CommandText = psSql;
            for (int i = 0; poParametros != null && i < poParametros.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)poParametros[i], poParametros[i + 1]);
            }
            cmd.ExecuteNonQuery();
        }

        private static void BVarchar(BinaryWriter bw, string psTexto)
        {
            bw.Write((byte)psTexto.Length);
            bw.Write(Encoding.Unicode.GetBytes(psTexto));
        }

        private static void Done(BinaryWriter bw, byte pbToken, ushort piEstado, long piFilas)
        {
            bw.Write(pbToken);
            bw.Write(piEstado);
            bw.Write((ushort)0xC1);
            bw.Write(piFilas);
        }

        private static void Error(BinaryWriter bw, int piNumero, string psMensaje, byte pbDone)
        {
            string sServidor = "ServidorTds";
            bw.Write((byte)0xAA);
            bw.Write((ushort)(4 + 1 + 1 + 2 + psMensaje.Length * 2 + 1 + sServidor.Length * 2 + 1 + 4));
            bw.Write(piNumero);
            bw.Write((byte)1);
            bw.Write((byte)16);
            bw.Write((ushort)psMensaje.Length);
            bw.Write(Encoding.Unicode.GetBytes(psMensaje));
            BVarchar(bw, sServidor);
            bw.Write((byte)0);
            bw.Write(0);
            Done(bw, pbDone, 0x02, 0);
        }
    }
}
