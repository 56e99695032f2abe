namespace csMap
{
    partial class frmPrincipal
    {
        /// <summary>
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén usando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkOleDB = new System.Windows.Forms.CheckBox();
            this.lblServidor = new System.Windows.Forms.Label();
            this.txtServidor = new System.Windows.Forms.TextBox();
            this.lblUsuario = new System.Windows.Forms.Label();
            this.txtUsuario = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblRutaBD = new System.Windows.Forms.Label();
            this.txtRutaBD = new System.Windows.Forms.TextBox();
            this.btnRutaBD = new System.Windows.Forms.Button();
            this.btnConectar = new System.Windows.Forms.Button();
            this.cmbBasesDatos = new System.Windows.Forms.ComboBox();
            this.lstTablas = new System.Windows.Forms.ListBox();
            this.lblNamespace = new System.Windows.Forms.Label();
            this.txtNamespace = new System.Windows.Forms.TextBox();
            this.btnGenerar = new System.Windows.Forms.Button();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.txtClase = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // chkOleDB
            // 
            this.chkOleDB.AutoSize = true;
            this.chkOleDB.Location = new System.Drawing.Point(12, 12);
            this.chkOleDB.Name = "chkOleDB";
            this.chkOleDB.Size = new System.Drawing.Size(70, 17);
            this.chkOleDB.TabIndex = 0;
            this.chkOleDB.Text = "OLE DB";
            this.chkOleDB.UseVisualStyleBackColor = true;
            // 
            // lblServidor
            // 
            this.lblServidor.AutoSize = true;
            this.lblServidor.Location = new System.Drawing.Point(12, 40);
            this.lblServidor.Name = "lblServidor";
            this.lblServidor.Size = new System.Drawing.Size(46, 13);
            this.lblServidor.TabIndex = 1;
            this.lblServidor.Text = "Servidor";
            // 
            // txtServidor
            // 
            this.txtServidor.Location = new System.Drawing.Point(90, 37);
            this.txtServidor.Name = "txtServidor";
            this.txtServidor.Size = new System.Drawing.Size(200, 20);
            this.txtServidor.TabIndex = 2;
            // 
            // lblUsuario
            // 
            this.lblUsuario.AutoSize = true;
            this.lblUsuario.Location = new System.Drawing.Point(12, 66);
            this.lblUsuario.Name = "lblUsuario";
            this.lblUsuario.Size = new System.Drawing.Size(43, 13);
            this.lblUsuario.TabIndex = 3;
            this.lblUsuario.Text = "Usuario";
            // 
            // txtUsuario
            // 
            this.txtUsuario.Location = new System.Drawing.Point(90, 63);
            this.txtUsuario.Name = "txtUsuario";
            this.txtUsuario.Size = new System.Drawing.Size(200, 20);
            this.txtUsuario.TabIndex = 4;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 92);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(61, 13);
            this.lblPassword.TabIndex = 5;
            this.lblPassword.Text = "Contraseña";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(90, 89);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(200, 20);
            this.txtPassword.TabIndex = 6;
            // 
            // lblRutaBD
            // 
            this.lblRutaBD.AutoSize = true;
            this.lblRutaBD.Location = new System.Drawing.Point(12, 118);
            this.lblRutaBD.Name = "lblRutaBD";
            this.lblRutaBD.Size = new System.Drawing.Size(42, 13);
            this.lblRutaBD.TabIndex = 7;
            this.lblRutaBD.Text = "Fichero";
            // 
            // txtRutaBD
            // 
            this.txtRutaBD.Location = new System.Drawing.Point(90, 115);
            this.txtRutaBD.Name = "txtRutaBD";
            this.txtRutaBD.Size = new System.Drawing.Size(170, 20);
            this.txtRutaBD.TabIndex = 8;
            // 
            // btnRutaBD
            // 
            this.btnRutaBD.Location = new System.Drawing.Point(264, 114);
            this.btnRutaBD.Name = "btnRutaBD";
            this.btnRutaBD.Size = new System.Drawing.Size(26, 22);
            this.btnRutaBD.TabIndex = 9;
            this.btnRutaBD.Text = "...";
            this.btnRutaBD.UseVisualStyleBackColor = true;
            this.btnRutaBD.Click += new System.EventHandler(this.btnRutaBD_Click);
            // 
            // btnConectar
            // 
            this.btnConectar.Location = new System.Drawing.Point(90, 141);
            this.btnConectar.Name = "btnConectar";
            this.btnConectar.Size = new System.Drawing.Size(75, 23);
            this.btnConectar.TabIndex = 10;
            this.btnConectar.Text = "Conectar";
            this.btnConectar.UseVisualStyleBackColor = true;
            this.btnConectar.Click += new System.EventHandler(this.btnConectar_Click);
            // 
            // cmbBasesDatos
            // 
            this.cmbBasesDatos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBasesDatos.FormattingEnabled = true;
            this.cmbBasesDatos.Location = new System.Drawing.Point(12, 170);
            this.cmbBasesDatos.Name = "cmbBasesDatos";
            this.cmbBasesDatos.Size = new System.Drawing.Size(278, 21);
            this.cmbBasesDatos.TabIndex = 11;
            this.cmbBasesDatos.SelectedIndexChanged += new System.EventHandler(this.cmbBasesDatos_SelectedIndexChanged);
            // 
            // lstTablas
            // 
            this.lstTablas.FormattingEnabled = true;
            this.lstTablas.Location = new System.Drawing.Point(12, 197);
            this.lstTablas.Name = "lstTablas";
            this.lstTablas.Size = new System.Drawing.Size(278, 225);
            this.lstTablas.TabIndex = 12;
            // 
            // lblNamespace
            // 
            this.lblNamespace.AutoSize = true;
            this.lblNamespace.Location = new System.Drawing.Point(12, 431);
            this.lblNamespace.Name = "lblNamespace";
            this.lblNamespace.Size = new System.Drawing.Size(64, 13);
            this.lblNamespace.TabIndex = 13;
            this.lblNamespace.Text = "Namespace";
            // 
            // txtNamespace
            // 
            this.txtNamespace.Location = new System.Drawing.Point(90, 428);
            this.txtNamespace.Name = "txtNamespace";
            this.txtNamespace.Size = new System.Drawing.Size(200, 20);
            this.txtNamespace.TabIndex = 14;
            this.txtNamespace.Text = "csMap";
            // 
            // btnGenerar
            // 
            this.btnGenerar.Location = new System.Drawing.Point(90, 454);
            this.btnGenerar.Name = "btnGenerar";
            this.btnGenerar.Size = new System.Drawing.Size(75, 23);
            this.btnGenerar.TabIndex = 15;
            this.btnGenerar.Text = "Generar";
            this.btnGenerar.UseVisualStyleBackColor = true;
            this.btnGenerar.Click += new System.EventHandler(this.btnGenerar_Click);
            // 
            // btnGuardar
            // 
            this.btnGuardar.Location = new System.Drawing.Point(171, 454);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new System.Drawing.Size(75, 23);
            this.btnGuardar.TabIndex = 16;
            this.btnGuardar.Text = "Guardar";
            this.btnGuardar.UseVisualStyleBackColor = true;
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            // 
            // txtClase
            // 
            this.txtClase.Font = new System.Drawing.Font("Courier New", 9F);
            this.txtClase.Location = new System.Drawing.Point(300, 12);
            this.txtClase.Multiline = true;
            this.txtClase.Name = "txtClase";
            this.txtClase.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtClase.Size = new System.Drawing.Size(560, 465);
            this.txtClase.TabIndex = 17;
            this.txtClase.WordWrap = false;
            // 
            // frmPrincipal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(872, 489);
            this.Controls.Add(this.txtClase);
            this.Controls.Add(this.btnGuardar);
            this.Controls.Add(this.btnGenerar);
            this.Controls.Add(this.txtNamespace);
            this.Controls.Add(this.lblNamespace);
            this.Controls.Add(this.lstTablas);
            this.Controls.Add(this.cmbBasesDatos);
            this.Controls.Add(this.btnConectar);
            this.Controls.Add(this.btnRutaBD);
            this.Controls.Add(this.txtRutaBD);
            this.Controls.Add(this.lblRutaBD);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtUsuario);
            this.Controls.Add(this.lblUsuario);
            this.Controls.Add(this.txtServidor);
            this.Controls.Add(this.lblServidor);
            this.Controls.Add(this.chkOleDB);
            this.Name = "frmPrincipal";
            this.Text = "csMap";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox chkOleDB;
        private System.Windows.Forms.Label lblServidor;
        private System.Windows.Forms.TextBox txtServidor;
        private System.Windows.Forms.Label lblUsuario;
        private System.Windows.Forms.TextBox txtUsuario;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblRutaBD;
        private System.Windows.Forms.TextBox txtRutaBD;
        private System.Windows.Forms.Button btnRutaBD;
        private System.Windows.Forms.Button btnConectar;
        private System.Windows.Forms.ComboBox cmbBasesDatos;
        private System.Windows.Forms.ListBox lstTablas;
        private System.Windows.Forms.Label lblNamespace;
        private System.Windows.Forms.TextBox txtNamespace;
        private System.Windows.Forms.Button btnGenerar;
        private System.Windows.Forms.Button btnGuardar;
        private System.Windows.Forms.TextBox txtClase;
    }
}
