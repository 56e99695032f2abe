/*
 * Reads one table's schema from the database and turns it into the C# source text of a data-access
 * class for that table, and offers helpers to list databases and tables, pick a database file and
 * save the generated text. Generar calls obtenerColumnas, which stores the table's columns and
 * primary key in the shared fields dcCol and dcColPri. It then calls generarClase, which writes
 * the class text from those fields and calls generarObtener and generarPrepararSentencia, which
 * read the same fields. All text is built through linea, with an indentation level that callers
 * raise and lower around every brace. Because the generators read fields rather than parameters,
 * obtenerColumnas must succeed for the table before generarClase runs.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace csMap
{
    class clsMapeado
    {
        /// <summary>
        /// Columns of the table last read by obtenerColumnas. Every generator loops over them in
        /// this same order, so the generated fields, properties, camposSelect and Rellena reader
        /// indexes all line up by position.
        /// </summary>
        public System.Data.DataColumnCollection dcCol;
        /// <summary>
        /// Primary key columns of that table, an empty array when it has none. They decide whether
        /// Obtener is generated and make up the WHERE clauses of the generated update and delete.
        /// </summary>
        public System.Data.DataColumn[] dcColPri;

        /// <summary>
        /// Set only on the SqlClient path of obtenerBasesDatos. The OleDb path leaves it as it was.
        /// </summary>
        public System.Data.DataTable dtBasesDatos;
        public System.Data.DataTable dtTablas;

        /// <summary>
        /// Returns the generated class text, or an empty string if the columns could not be read or
        /// generation threw.
        /// </summary>
        public string Generar(string psTabla)
        {
           
            try
            {
                // obtenerColumnas has already shown its own message when it returns false, so this
                // returns empty without a second message.
                if (!this.obtenerColumnas(psTabla)) { return string.Empty; }
                // The table name is also used as the class name, and inside the generated class as
                // the table name in its SQL.
                return this.generarClase(clsVarglo.sNamespace, psTabla);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "Error Generando", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the schema collections into the public fields for the caller. It returns false
        /// after showing a message on any exception, and the finally block calls Cerrar whether or
        /// not Abrir succeeded.
        /// </summary>
        public bool obtenerBasesDatos()
        {
            ConexionServer cs = new ConexionServer();
            try
            {
                cs.Abrir();
                if (cs.bOleDB)
                {
                    // The OleDb path asks only for the "Tables" collection.
                    dtTablas = cs.oleCnx.GetSchema("Tables");
                }
                else
                {
                    dtBasesDatos = cs.sqlCnx.GetSchema("Databases");
                    dtTablas = cs.sqlCnx.GetSchema("Tables");
                }
                return true;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "Obtener bases de datos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally { cs.Cerrar(); }
        }

        /// <summary>
        /// Fills dcCol and dcColPri from the result of a select on psTabla. It returns false after
        /// showing a message on any exception.
        /// </summary>
        public bool obtenerColumnas(string psTabla)
        {
            ConexionServer cs = new ConexionServer();
            try
            {
                cs.Abrir();
                DataSet dsDatos = new DataSet();
                if (cs.bOleDB)
                {
                    var oleAdaptador = new OleDbDataAdapter("select * from " + psTabla, cs.oleCnx);
                    // AddWithKey makes Fill load key information as well. Without it, PrimaryKey
                    // would stay empty, so no Obtener would be generated and the update and delete
                    // WHERE clauses would have no columns.
                    oleAdaptador.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    oleAdaptador.Fill(dsDatos);
                }
                else
                {
                    var sqlAdaptador = new SqlDataAdapter("select * from " + psTabla, cs.sqlCnx);
                    sqlAdaptador.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    sqlAdaptador.Fill(dsDatos);
                }
                // Tables[0] is the only table the single select produces. Its PrimaryKey and
                // Columns are kept in the fields for the generators after the connection closes.
                dcColPri = dsDatos.Tables[0].PrimaryKey;
                dcCol = dsDatos.Tables[0].Columns;
                return true;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "Conexión", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally { cs.Cerrar(); }
        }
            /// <summary>
            /// Inserta una linea de codigo en el string pasado por referencia teniendo en cuenta la indentación
            /// </summary>
            /// <param name="sRet">string al que añadir la linea</param>
            /// <param name="piPad">indentación de la linea</param>
            /// <param name="psLinea">linea de código a añadir</param>
        private void linea(ref string sRet, int piPad, string psLinea)
        {
            // Each level of piPad adds four spaces, and zero or a negative value adds none. For
            // example, piPad 2 with "x;" appends eight spaces, "x;" and a newline.
            string pad = "    ";
            for (int i = 0; i < piPad; i++) { sRet += pad; }
            sRet += psLinea; sRet += Environment.NewLine;
        }
        /// <summary>
        /// Genera los métodos Obtener y ObtenerPorFiltro
        /// </summary>
        private string generarObtener(ref int iPad, string psNombreClase, bool pbClavesPrimarias)
        {
            // sArgs gathers the generated method's parameter list. filtro ends up as either a
            // quoted C# string literal holding the WHERE condition or the bare identifier
            // psFiltro, and is spliced into the generated String.Format calls.
            string sRet = string.Empty, sArgs = string.Empty, filtro = string.Empty;
            if (pbClavesPrimarias)
            {
                // filtro starts with the opening quote, so the Length > 1 test below means at
                // least one condition is already present. With keys ID and LINEA, filtro becomes
                // "ID=@ID AND LINEA=@LINEA" in quotes and sArgs becomes "Int32 pID, Int32 pLINEA,
                // ".
                filtro += "\"";
                foreach (DataColumn dcClave in dcColPri)
                {
                    sArgs += dcClave.DataType.Name + " p" + dcClave.ColumnName.ToUpper() + ", ";
                    if (filtro.Length > 1) { filtro += " AND "; }
                    filtro += dcClave.ColumnName.ToUpper() + "=@" + dcClave.ColumnName.ToUpper();
                }
                filtro += "\"";
                // Remove drops the trailing ", " from sArgs. generarClase only calls this branch
                // when dcColPri has at least one column, so sArgs is never empty here.
                linea(ref sRet, iPad, "public static " + psNombreClase + " Obtener(" + sArgs.Remove(sArgs.Length - 2) + ")");
            }
            else
            {
                linea(ref sRet, iPad, "public static " + psNombreClase + "[] ObtenerPorFiltro(String psFiltro, params object[] args)");
                filtro = "psFiltro";
            }

            // Passing iPad++ writes the brace at the current level and indents the lines after it.
            // Each later --iPad steps back out before its closing brace. Because iPad is passed by
            // ref and the pairs balance, the caller gets it back at its entry level.
            linea(ref sRet, iPad++, "{");

            linea(ref sRet, iPad, "ConexionServer cs = new ConexionServer();");
            linea(ref sRet, iPad, "cs.Abrir();");
            if (pbClavesPrimarias) { linea(ref sRet, iPad, psNombreClase + " elemento = null;"); }
            else
            {
                linea(ref sRet, iPad, psNombreClase + "[] elemento = null;");
                linea(ref sRet, iPad, "int i = 0, j = 0;");
                // These two generated replacements turn placeholders into parameter names.
                // "CAMPO1={0} AND CAMPO2={1}" becomes "CAMPO1=@0 AND CAMPO2=@1", matching the "@"
                // + j names added for args below.
                linea(ref sRet, iPad, "psFiltro = psFiltro.Replace(\"{\", \"@\");");
                linea(ref sRet, iPad, "psFiltro = psFiltro.Replace(\"}\", \"\");");
            }
            // The reader and command types in the generated code follow clsVarglo.bOleDB, while
            // the schema was read according to the connection's own bOleDB flag.
            linea(ref sRet, iPad, (clsVarglo.bOleDB ? "OleDbDataReader" : "SqlDataReader") + " readerServer = null;");
            linea(ref sRet, iPad, (clsVarglo.bOleDB ? "OleDbCommand" : "SqlCommand ") + " cmAuxServer = null;");
            linea(ref sRet, iPad, "");

            linea(ref sRet, iPad, "try");
            linea(ref sRet, iPad++, "{");
            linea(ref sRet, iPad, "cmAuxServer = cs." + (clsVarglo.bOleDB ? "oleCnx" : "sqlCnx") + ".CreateCommand();");
            if (!pbClavesPrimarias)
            {
                // The filter path counts matching rows first so it can size the array.
                // sNombreTabla and camposSelect are static fields that generarClase emits, so this
                // text only compiles inside that generated class.
                linea(ref sRet, iPad, "cmAuxServer.CommandText = String.Format(\"SELECT COUNT(*) FROM {0} WHERE {1}\", sNombreTabla, " + filtro + ");");
                linea(ref sRet, iPad, "foreach (object sArg in args)");
                linea(ref sRet, iPad++, "{");
                linea(ref sRet, iPad, "cmAuxServer.Parameters.AddWithValue(\"@\" + j++, sArg);");
                linea(ref sRet, --iPad, "}");
                linea(ref sRet, iPad, "readerServer = cmAuxServer.ExecuteReader();");
                // j is reset after numbering the parameters so it can index the array in the read
                // loop. The parameters are not cleared, so the second query reuses the same @0, @1
                // and so on.
                linea(ref sRet, iPad, "j = 0;");
                linea(ref sRet, iPad, "");
                linea(ref sRet, iPad, "if (readerServer.Read())");
                linea(ref sRet, iPad++, "{");
                linea(ref sRet, iPad, "i = Convert.ToInt32(readerServer.GetValue(0));");
                linea(ref sRet, --iPad, "}");
                linea(ref sRet, iPad, "readerServer.Close();");
                linea(ref sRet, iPad, "elemento = new " + psNombreClase + "[i];");
                linea(ref sRet, iPad, "");
            }
            // With keys this emits, for example, String.Format("SELECT {0} FROM {1} WHERE {2}",
            // camposSelect, sNombreTabla, "ID=@ID"). With a filter, the last argument is the
            // variable psFiltro.
            linea(ref sRet, iPad, "cmAuxServer.CommandText = String.Format(\"SELECT {0} FROM {1} WHERE {2}\", camposSelect, sNombreTabla, " + filtro + ");");
            if (pbClavesPrimarias)
            {
                foreach (System.Data.DataColumn dcClave in dcColPri)
                {
                    // The parameter name @UPPER matches the condition built into filtro, and
                    // pUPPER matches the argument name written into sArgs.
                    linea(ref sRet, iPad, "cmAuxServer.Parameters.AddWithValue(\"@" + dcClave.ColumnName.ToUpper() + "\", p" + dcClave.ColumnName.ToUpper() + ");");
                }
            }
            linea(ref sRet, iPad, "readerServer = cmAuxServer.ExecuteReader();");
            linea(ref sRet, iPad, "");
            // The key path reads at most one row with if. The filter path loops with while and
            // fills elemento[j++].
            linea(ref sRet, iPad, (pbClavesPrimarias ? "if" : "while") + " (readerServer.Read())");
            linea(ref sRet, iPad++, "{");

            linea(ref sRet, iPad, "elemento" + (!pbClavesPrimarias ? "[j]" : "") + " = new " + psNombreClase + "();");
            // Rellena is the private instance method generarClase emits, so the static generated
            // method can call it on the new object.
            linea(ref sRet, iPad, "elemento" + (!pbClavesPrimarias ? "[j++]" : "") + ".Rellena(readerServer);");
            linea(ref sRet, --iPad, "}");
            linea(ref sRet, iPad, "cmAuxServer.Parameters.Clear();");
            linea(ref sRet, iPad, "readerServer.Close();");

            linea(ref sRet, --iPad, "}");
            linea(ref sRet, iPad, "catch (Exception ex)");
            linea(ref sRet, iPad++, "{");
            // When the generated method fails, it shows a message and still returns elemento,
            // which is null if it was never assigned.
            linea(ref sRet, iPad, "MessageBox.Show(\"Error obteniendo " + psNombreClase + ": \" + ex.Message, \"Error\", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);");
            linea(ref sRet, --iPad, "}");
            linea(ref sRet, iPad, "finally");
            linea(ref sRet, iPad++, "{");
            linea(ref sRet, iPad, "if (cmAuxServer != null) { cmAuxServer.Dispose(); }");
            linea(ref sRet, iPad, "cs.Cerrar();");
            linea(ref sRet, --iPad, "}");
            linea(ref sRet, iPad, "");
            linea(ref sRet, iPad, "return elemento;");
            linea(ref sRet, --iPad, "}");
            linea(ref sRet, iPad, "");

            return sRet;
        }

        /// <summary>
        /// Genera el método PrepararSentenciaInsertar o PrepararSentenciaActualizar
        /// </summary>
        private string generarPrepararSentencia(ref int iPad, string psNombreClase, bool pbInsertar)
        {
            // whereActualizar is only built on the update path, from the primary key columns.
            string sRet = string.Empty, whereActualizar = string.Empty;
            if (pbInsertar)
            {
                // comando is passed by ref so the generated method can set it to null when no
                // property has been changed.
                linea(ref sRet, iPad, "private void PrepararSentenciaInsertar(ref " + (clsVarglo.bOleDB ? "OleDbCommand" : "SqlCommand") + " comando)");
            }
            else
            {
                linea(ref sRet, iPad, "private void PrepararSentenciaActualizar(ref " + (clsVarglo.bOleDB ? "OleDbCommand" : "SqlCommand") + " comando)");
            }

            linea(ref sRet, iPad++, "{");
            linea(ref sRet, iPad, "List<String> parametros = new List<string>();");
            linea(ref sRet, iPad, "");
 
            // For each column, the generated code adds a name and a parameter only if that
            // column's bMOD flag was set by its property setter. The value comes from the
            // lower-case field.
            foreach (DataColumn dcColumna in dcCol)
            {
                linea(ref sRet, iPad, "if (bMOD" + dcColumna.ColumnName.ToLower() + ")");
                linea(ref sRet, iPad++, "{");
                if (pbInsertar)
                {
                    // Insert keeps bare column names for the column list. Update keeps "COL=@COL"
                    // pairs for the SET list.
                    linea(ref sRet, iPad, "parametros.Add(\"" + dcColumna.ColumnName.ToUpper() + "\");");
                }
                else
                {
                    linea(ref sRet, iPad, "parametros.Add(\"" + dcColumna.ColumnName.ToUpper() + "=@" + dcColumna.ColumnName.ToUpper() + "\");");
                }
                linea(ref sRet, iPad, "comando.Parameters.AddWithValue(\"@" + dcColumna.ColumnName.ToUpper() + "\", " + dcColumna.ColumnName.ToLower() + ");");
                linea(ref sRet, --iPad, "}");
            }

            if (pbInsertar)
            {
                linea(ref sRet, iPad, "");
                // The generated code joins the names, then prefixes each one with "@" for the
                // values list. For changed NOMBRE and EDAD, campos is "NOMBRE, EDAD" and valores
                // is "@NOMBRE,@EDAD".
                linea(ref sRet, iPad, "string campos = string.Join(\", \", parametros.ToArray());");
                linea(ref sRet, iPad, "for (int i = 0; i < parametros.Count; i++)");
                linea(ref sRet, iPad++, "{");
                linea(ref sRet, iPad, "parametros[i] = \"@\" + parametros[i];");
                linea(ref sRet, --iPad, "}");
                linea(ref sRet, iPad, "");
                linea(ref sRet, iPad, "string valores = string.Join(\",\", parametros.ToArray());");
            }

            linea(ref sRet, iPad, "");  
            linea(ref sRet, iPad, "if (parametros.Count > 0)");
            if (pbInsertar)
            {
                // No braces are emitted on the insert path, so the single statement is indented
                // one level under the if and iPad is restored right after.
                linea(ref sRet, ++iPad, "comando.CommandText = \"INSERT INTO " + psNombreClase + " (\" + campos + \") VALUES (\" + valores + \")\";");
                --iPad;
            }
            else
            {
                linea(ref sRet, iPad++, "{");
                foreach (DataColumn dcClave in dcColPri)
                {
                    // The column loop above only added parameters for modified columns, so
                    // unmodified keys get their parameter here. A modified key already has its
                    // @KEY parameter carrying the new value, which the WHERE clause then uses.
                    linea(ref sRet, iPad, "if (!bMOD" + dcClave.ColumnName.ToLower() + ") { comando.Parameters.AddWithValue(\"@" + dcClave.ColumnName.ToUpper() + "\", " + dcClave.ColumnName.ToLower() + "); }");
                    if (whereActualizar.Length > 0) { whereActualizar += " AND "; }
                    whereActualizar += dcClave.ColumnName.ToUpper() + "=@" + dcClave.ColumnName.ToUpper();
                }
                // With key ID and a changed NOMBRE, the generated text is "UPDATE T SET
                // NOMBRE=@NOMBRE WHERE ID=@ID", where T is psNombreClase.
                linea(ref sRet, iPad, "comando.CommandText = \"UPDATE " + psNombreClase + " SET \" + string.Join(\",\", parametros.ToArray()) + \" WHERE " + whereActualizar + "\";");
                linea(ref sRet, --iPad, "}");
            }
            linea(ref sRet, iPad, "else");
            // Setting comando to null tells the generated Actualizar or Insertar that there is
            // nothing to run.
            linea(ref sRet, ++iPad, "comando = null;");
            // The first decrement undoes the indent of the else statement. The second closes the
            // method body opened at the start.
            --iPad;
            linea(ref sRet,--iPad, "}");  

            return sRet;
        }

        /// <summary>
        /// Genera el código de la clase de acceso a datos de la tabla indicada
        /// </summary>
        private string generarClase(string psEspacioNombres,string psNombreClase)
        {
            // select first collects the column list for camposSelect and is later cleared. where
            // holds the delete condition.
            string clase = string.Empty, select = string.Empty, where = string.Empty;
            int iPad = 0;

            linea(ref clase, iPad, "using System;");
            linea(ref clase, iPad, "using System.Collections.Generic;");
            linea(ref clase, iPad, "using System.Text;");
            linea(ref clase, iPad, "using System.Windows.Forms;");
            if (clsVarglo.bOleDB) { linea(ref clase, iPad, "using System.Data.OleDb; "); }
            else { linea(ref clase, iPad, "using System.Data.SqlClient;"); }
            linea(ref clase, iPad, "");

            linea(ref clase, iPad, "namespace " + psEspacioNombres); //namespace
            linea(ref clase, iPad++, "{");
            // The emitted header comment carries the current short date and time.
            linea(ref clase, iPad, "//Clase generada el " + DateTime.Now.ToShortDateString() + " a las " + DateTime.Now.ToShortTimeString() + " con csMAP.");
            linea(ref clase, iPad, "class " + psNombreClase); //clase
            linea(ref clase, iPad++,"{");
            // sNombreTabla gives the generated SQL the table name, which equals the class name.
            linea(ref clase, iPad, "private static String sNombreTabla = \"" + psNombreClase + "\";");
            linea(ref clase, iPad, "");

            //campos
            foreach (DataColumn dcColumna in dcCol)
            {
                // Each column yields a field named in lower case, with its type taken from
                // DataType.Name (for example Int32 or String), and a bMOD flag that starts false.
                linea(ref clase, iPad, "private " + dcColumna.DataType.Name + " " + dcColumna.ColumnName.ToLower() + ";");
                linea(ref clase, iPad, "private bool bMOD" + dcColumna.ColumnName.ToLower() + " = false;");
                linea(ref clase, iPad, "");
            }

            //encapsulamiento
            linea(ref clase, iPad, "#region Encapsulamiento");
            foreach (DataColumn dcColumna in dcCol)
            {
                linea(ref clase, iPad, "public " + dcColumna.DataType.Name + " " + dcColumna.ColumnName.ToUpper());
                linea(ref clase, iPad++, "{");
                linea(ref clase, iPad, "get { return " + dcColumna.ColumnName.ToLower() + "; }");
                // The setter stores the value and marks the column as changed, which is what the
                // PrepararSentencia methods later test. iPad is decremented before this line, so
                // the closing brace is written at the property's level.
                linea(ref clase, --iPad, "set { " + dcColumna.ColumnName.ToLower() + " = value; bMOD" + dcColumna.ColumnName.ToLower() + " = true; }");
                linea(ref clase, iPad, "}");
                linea(ref clase, iPad, "");

                // This collects upper-case names with a trailing comma. For ID and NOMBRE, select
                // becomes "ID,NOMBRE," and camposSelect is written as "ID,NOMBRE".
                select += dcColumna.ColumnName.ToUpper() + ",";
            }
            linea(ref clase, iPad, "#endregion");
            linea(ref clase, iPad, "");

            //select
            linea(ref clase, iPad, "private static string camposSelect = \"" + select.Remove(select.Length - 1) + "\";");
            linea(ref clase, iPad, "");

            //rellena
            linea(ref clase, iPad, "private void Rellena(" + (clsVarglo.bOleDB ? "OleDbDataReader" : "SqlDataReader") + " reader)");
            linea(ref clase, iPad++, "{");
            
            // i is the column's position, which matches its position in camposSelect, so
            // reader.GetValue(i) reads that column.
            int i = 0;
            select = string.Empty;
            string sConvert;
            foreach (DataColumn dcColumna in dcCol)
            {
                // Byte arrays and Guid get a cast, and Object is assigned as is. A type with a
                // Convert.To{Name}(object) overload uses that overload, for example Int32 gives
                // Convert.ToInt32. A type without one, such as TimeSpan, gets a cast like
                // (TimeSpan).
                if(dcColumna.DataType.Name == "Byte[]"){sConvert = "(Byte[])";}
                else if(dcColumna.DataType.Name == "Object") { sConvert = ""; }
                else if(dcColumna.DataType.Name == "Guid") { sConvert = "(Guid)"; }
                else if(typeof(Convert).GetMethod("To" + dcColumna.DataType.Name, new Type[] { typeof(object) }) == null) { sConvert = "(" + dcColumna.DataType.Name + ")"; }
                else { sConvert = "Convert.To" + dcColumna.DataType.Name; }
                // Both GetValue calls use the same index, because i++ only increments after its
                // value is used. This emits, for example, if
                // (!Convert.IsDBNull(reader.GetValue(0))) id =
                // Convert.ToInt32(reader.GetValue(0)); and a NULL column leaves the field at its
                // default.
                linea(ref clase, iPad, "if (!Convert.IsDBNull(reader.GetValue(" + i + "))) " + dcColumna.ColumnName.ToLower() + " = " + sConvert + "(reader.GetValue(" + i++ + "));");
            }
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "");

            //Obtenedores
            linea(ref clase, iPad, "/// <summary>");
            linea(ref clase, iPad, "/// Obtiene el registro de la(s) clave(s) primaria(s) especificada(s)");
            linea(ref clase, iPad, "/// Ej: CLASE cls = CLASE.Obtener(clavePrimaria);");
            linea(ref clase, iPad, "/// </summary>");
            linea(ref clase, iPad, "/// <returns></returns>");
            // Obtener by key is generated only when the table has a primary key.
            if (dcColPri.Length > 0)
            {
                clase += generarObtener(ref iPad, psNombreClase, true);
            }

            linea(ref clase, iPad, "/// <summary>");
            linea(ref clase, iPad, "/// Obtiene la colección de registros del filtro especificado.");
            linea(ref clase, iPad, "/// j: CLASE[] cls = CLASE.ObtenerPorFiltro(\"CAMPO1={0} AND CAMPO2={1}\", param0, param1);");
            linea(ref clase, iPad, "/// </summary>");
            linea(ref clase, iPad, "/// <param name=\"psFiltro\">Filtro con formato \"CAMPO1={0} AND CAMPO2={1} OR CAMPO3={2}...\"</param>");
            linea(ref clase, iPad, "/// <param name=\"args\">Parametros del filtro</param>");
            linea(ref clase, iPad, "/// <returns></returns>");
            // ObtenerPorFiltro is generated for every table, with or without a key.
            clase += generarObtener(ref iPad, psNombreClase, false);

            //Actualiza
            linea(ref clase, iPad, "/// <summary>");
            linea(ref clase, iPad, "/// Actualiza el registro actual.");
            linea(ref clase, iPad, "/// Ej: CLASE cls = CLASE.Obtener(clavePrimaria);");
            linea(ref clase, iPad, "///     cls.COLUMNA1 = nuevoValor1;");
            linea(ref clase, iPad, "///     cls.COLUMNA2 = nuevoValor2;");
            linea(ref clase, iPad, "///     cls.Actualizar();");
            linea(ref clase, iPad, "/// </summary>");
            linea(ref clase, iPad, "/// <returns></returns>");
            linea(ref clase, iPad, "public bool Actualizar()");
            linea(ref clase, iPad++, "{");
            linea(ref clase, iPad, "bool retorno = false;");
            linea(ref clase, iPad, "ConexionServer cs = new ConexionServer();");
            linea(ref clase, iPad, "cs.Abrir();");
            // The generated method uses the oleCmd or sqlCmd member of the connection helper as
            // its command, following clsVarglo.bOleDB.
            linea(ref clase, iPad, (clsVarglo.bOleDB ? "OleDbCommand" : "SqlCommand") + " cmAuxServer = cs." + (clsVarglo.bOleDB ? "oleCmd" : "sqlCmd") + ";");
            linea(ref clase, iPad, "try");
            linea(ref clase, iPad++, "{");
            // If no property was changed, the generated method receives a null command, runs
            // nothing and returns false.
            linea(ref clase, iPad, "PrepararSentenciaActualizar(ref cmAuxServer);");
            linea(ref clase, iPad, "if (cmAuxServer != null)");
            linea(ref clase, iPad++, "{");
            linea(ref clase, iPad, "cmAuxServer.ExecuteNonQuery();");
            linea(ref clase, iPad, "cmAuxServer.Parameters.Clear();");
            // retorno becomes true once ExecuteNonQuery returns without throwing, however many
            // rows it affected.
            linea(ref clase, iPad, "retorno = true;");
            linea(ref clase, --iPad, "}");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "catch (Exception ex)");
            linea(ref clase, iPad++, "{");
            linea(ref clase, iPad, "MessageBox.Show(\"Error actualizando " + psNombreClase + ": \" + ex.Message, \"Error\", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "finally");
            linea(ref clase, iPad++, "{");
            linea(ref clase, iPad, "if (cmAuxServer != null) { cmAuxServer.Dispose(); }");
            linea(ref clase, iPad, "cs.Cerrar();");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "return retorno;");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "");

            //Insertar
            linea(ref clase, iPad, "/// <summary>");
            linea(ref clase, iPad, "/// Inserta un nuevo registro.");
            linea(ref clase, iPad, "/// Ej: CLASE cls = new CLASE();");
            linea(ref clase, iPad, "///     cls.COLUMNA1 = Valor1;");
            linea(ref clase, iPad, "///     cls.COLUMNA2 = Valor2;");
            linea(ref clase, iPad, "///     cls.Insertar();");
            linea(ref clase, iPad, "/// </summary>");
            linea(ref clase, iPad, "/// <returns></returns>");
            linea(ref clase, iPad, "public bool Insertar()");
            linea(ref clase, iPad++, "{");
            linea(ref clase, iPad, "bool retorno = false;");
            linea(ref clase, iPad, "ConexionServer cs = new ConexionServer();");
            linea(ref clase, iPad, "cs.Abrir();");
            linea(ref clase, iPad, (clsVarglo.bOleDB ? "OleDbCommand" : "SqlCommand") + " cmAuxServer = cs." + (clsVarglo.bOleDB ? "oleCmd" : "sqlCmd") + ";");
            linea(ref clase, iPad, "try");
            linea(ref clase, iPad++, "{");
            // Insert follows the same pattern as Actualizar, but the statement comes from
            // PrepararSentenciaInsertar.
            linea(ref clase, iPad, "PrepararSentenciaInsertar(ref cmAuxServer);");
            linea(ref clase, iPad, "if (cmAuxServer != null)");
            linea(ref clase, iPad++, "{");

            linea(ref clase, iPad, "cmAuxServer.ExecuteNonQuery();");
            linea(ref clase, iPad, "cmAuxServer.Parameters.Clear();");
            linea(ref clase, iPad, "retorno = true;");
            linea(ref clase, --iPad, "}");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "catch (Exception ex)");
            linea(ref clase, iPad++, "{");
            linea(ref clase, iPad, "MessageBox.Show(\"Error insertando en " + psNombreClase + ": \" + ex.Message, \"Error\", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "finally");
            linea(ref clase, iPad++, "{");
            linea(ref clase, iPad, "if (cmAuxServer != null) { cmAuxServer.Dispose(); }");
            linea(ref clase, iPad, "cs.Cerrar();");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "return retorno;");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "");

            //Eliminar
            linea(ref clase, iPad, "/// <summary>");
            linea(ref clase, iPad, "/// Elimina el registro actual.");
            linea(ref clase, iPad, "/// Ej: CLASE cls = CLASE.Obtener(clavePrimaria);");
            linea(ref clase, iPad, "///     cls.Eliminar();");
            linea(ref clase, iPad, "/// </summary>");
            linea(ref clase, iPad, "/// <returns></returns>");
            linea(ref clase, iPad, "public bool Eliminar()");
            linea(ref clase, iPad++, "{");
            linea(ref clase, iPad, "bool retorno = false;");
            linea(ref clase, iPad, "ConexionServer cs = new ConexionServer();");
            linea(ref clase, iPad, "cs.Abrir();");
            linea(ref clase, iPad, (clsVarglo.bOleDB ? "OleDbCommand" : "SqlCommand") + " cmAuxServer = cs." + (clsVarglo.bOleDB ? "oleCmd" : "sqlCmd") + ";");
            linea(ref clase, iPad, "try");
            linea(ref clase, iPad++, "{");

            where = string.Empty;
            // Delete uses the current values of the key fields without looking at bMOD flags, and
            // adds their parameters before setting the command text.
            foreach (DataColumn dcClave in dcColPri)
            {
                linea(ref clase, iPad, "cmAuxServer.Parameters.AddWithValue(\"@" + dcClave.ColumnName.ToUpper() + "\", " + dcClave.ColumnName.ToLower() + ");");
                if (where.Length > 0) { where += " AND "; }
                where += dcClave.ColumnName.ToUpper() + "=@" + dcClave.ColumnName.ToUpper();
            }
            // With keys ID and LINEA, the generated text is "DELETE FROM " + sNombreTabla + "
            // WHERE ID=@ID AND LINEA=@LINEA".
            linea(ref clase, iPad, "cmAuxServer.CommandText = \"DELETE FROM \" + sNombreTabla + \" WHERE " + where + "\";");
            linea(ref clase, iPad, "cmAuxServer.ExecuteNonQuery();");
            linea(ref clase, iPad, "cmAuxServer.Parameters.Clear();");
            linea(ref clase, iPad, "retorno = true;");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "catch (Exception ex)");
            linea(ref clase, iPad++, "{");
            linea(ref clase, iPad, "MessageBox.Show(\"Error eliminando en " + psNombreClase + ": \" + ex.Message, \"Error\", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "finally");
            linea(ref clase, iPad++, "{");
            linea(ref clase, iPad, "if (cmAuxServer != null) { cmAuxServer.Dispose(); }");
            linea(ref clase, iPad, "cs.Cerrar();");
            linea(ref clase, --iPad, "}");
            linea(ref clase, iPad, "return retorno;");
            linea(ref clase, --iPad, "}");

            linea(ref clase, iPad, "");
            // The update and insert builders are written after the public methods. Each one
            // returns iPad at the level it received it.
            clase += generarPrepararSentencia(ref iPad, psNombreClase, false);
            linea(ref clase, iPad, "");
            clase += generarPrepararSentencia(ref iPad, psNombreClase, true);
            linea(ref clase, iPad, "");

            // These two lines close the class and the namespace, bringing iPad back to 0.
            linea(ref clase, --iPad, "}");
            linea(ref clase, --iPad, "}");

            return clase;
        }

        /// <summary>
        /// Returns the path the user picked, or an empty string if the dialog is cancelled.
        /// </summary>
        public string rutaBD()
        {
            string sFile = string.Empty;
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.InitialDirectory = Application.StartupPath;
            openFileDialog1.Filter = "Archivos de base de datos |*.*";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                sFile = openFileDialog1.FileName;
            }
            return sFile;
        }

        /// <summary>
        /// Writes the generated text to the chosen file, replacing any existing content, or writes
        /// nothing if the dialog is cancelled. The table name is offered as the file name, and
        /// ".cs" is added when the user gives no extension.
        /// </summary>
        public void guardarClase(string psClase, string psNombreTabla)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.InitialDirectory = Application.StartupPath;
            saveFileDialog1.FileName = psNombreTabla;
            saveFileDialog1.AddExtension = true;
            saveFileDialog1.DefaultExt = "cs";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                StreamWriter file = new System.IO.StreamWriter(saveFileDialog1.FileName);
                file.Write(psClase);
                file.Close();
            }
        }
    }
}
