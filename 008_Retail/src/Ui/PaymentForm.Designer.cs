namespace Retail.Ui
{
    partial class PaymentForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaymentForm));
            this.lblChange = new System.Windows.Forms.Label();
            this.saleBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.lblCard = new System.Windows.Forms.Label();
            this.lblCash = new System.Windows.Forms.Label();
            this.lblTotal = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnCard = new Retail.UiLib.TouchButton();
            this.btnCash = new Retail.UiLib.TouchButton();
            this.btnGot1 = new Retail.UiLib.TouchButton();
            this.btnGot5 = new Retail.UiLib.TouchButton();
            this.btnGot20 = new Retail.UiLib.TouchButton();
            this.btnGot2 = new Retail.UiLib.TouchButton();
            this.btnGot100 = new Retail.UiLib.TouchButton();
            this.btnGot10 = new Retail.UiLib.TouchButton();
            this.btnGot50 = new Retail.UiLib.TouchButton();
            this.btnExactCash = new Retail.UiLib.TouchButton();
            this.btnClear = new Retail.UiLib.TouchButton();
            this.btnCancel = new Retail.UiLib.TouchButton();
            this.btnSave = new Retail.UiLib.TouchButton();
            this.btnDecimal = new Retail.UiLib.TouchButton();
            this.btnNum3 = new Retail.UiLib.TouchButton();
            this.btnNum2 = new Retail.UiLib.TouchButton();
            this.btnNum6 = new Retail.UiLib.TouchButton();
            this.btnNum0 = new Retail.UiLib.TouchButton();
            this.btnNum5 = new Retail.UiLib.TouchButton();
            this.btnNum1 = new Retail.UiLib.TouchButton();
            this.btnNum9 = new Retail.UiLib.TouchButton();
            this.btnNum4 = new Retail.UiLib.TouchButton();
            this.btnNum8 = new Retail.UiLib.TouchButton();
            this.btnNum7 = new Retail.UiLib.TouchButton();
            this.btnGot200 = new Retail.UiLib.TouchButton();
            this.label6 = new System.Windows.Forms.Label();
            this.btnExactCard = new Retail.UiLib.TouchButton();
            ((System.ComponentModel.ISupportInitialize)(this.saleBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // lblChange
            // 
            this.lblChange.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.saleBindingSource, "ChangeDue", true));
            this.lblChange.Location = new System.Drawing.Point(362, 149);
            this.lblChange.Name = "lblChange";
            this.lblChange.Size = new System.Drawing.Size(120, 36);
            this.lblChange.TabIndex = 29;
            this.lblChange.Text = "0,00";
            this.lblChange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCard
            // 
            this.lblCard.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.saleBindingSource, "PaidCard", true));
            this.lblCard.Location = new System.Drawing.Point(362, 101);
            this.lblCard.Name = "lblCard";
            this.lblCard.Size = new System.Drawing.Size(120, 36);
            this.lblCard.TabIndex = 28;
            this.lblCard.Text = "0,00";
            this.lblCard.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCash
            // 
            this.lblCash.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.saleBindingSource, "CashReceived", true));
            this.lblCash.Location = new System.Drawing.Point(362, 65);
            this.lblCash.Name = "lblCash";
            this.lblCash.Size = new System.Drawing.Size(120, 36);
            this.lblCash.TabIndex = 27;
            this.lblCash.Text = "0,00";
            this.lblCash.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTotal
            // 
            this.lblTotal.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.saleBindingSource, "InvoiceAmount", true));
            this.lblTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotal.Location = new System.Drawing.Point(362, 17);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(120, 36);
            this.lblTotal.TabIndex = 30;
            this.lblTotal.Text = "0,00";
            this.lblTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(242, 149);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 36);
            this.label5.TabIndex = 33;
            this.label5.Text = "Ρέστα";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(242, 101);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(96, 36);
            this.label4.TabIndex = 34;
            this.label4.Text = "Κάρτα";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(242, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(96, 36);
            this.label3.TabIndex = 31;
            this.label3.Text = "Μετρητά";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(242, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(108, 36);
            this.label1.TabIndex = 32;
            this.label1.Text = "Σύνολο";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(242, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(240, 2);
            this.label2.TabIndex = 35;
            this.label2.Text = "label2";
            // 
            // btnCard
            // 
            this.btnCard.ColorClass = Retail.UiLib.ButtonColorClass.Blue;
            this.btnCard.ColSpan = 1;
            this.btnCard.Command = null;
            this.btnCard.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnCard.Location = new System.Drawing.Point(182, 255);
            this.btnCard.Name = "btnCard";
            this.btnCard.RowSpan = 1;
            this.btnCard.Size = new System.Drawing.Size(168, 58);
            this.btnCard.TabIndex = 21;
            this.btnCard.TabStop = false;
            this.btnCard.Text = "Κάρτα";
            // 
            // btnCash
            // 
            this.btnCash.ColorClass = Retail.UiLib.ButtonColorClass.Blue;
            this.btnCash.ColSpan = 1;
            this.btnCash.Command = null;
            this.btnCash.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnCash.Location = new System.Drawing.Point(12, 255);
            this.btnCash.Name = "btnCash";
            this.btnCash.RowSpan = 1;
            this.btnCash.Size = new System.Drawing.Size(168, 58);
            this.btnCash.TabIndex = 18;
            this.btnCash.TabStop = false;
            this.btnCash.Text = "Μετρητά";
            // 
            // btnGot1
            // 
            this.btnGot1.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnGot1.ColSpan = 1;
            this.btnGot1.Command = null;
            this.btnGot1.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnGot1.Location = new System.Drawing.Point(108, 192);
            this.btnGot1.Name = "btnGot1";
            this.btnGot1.RowSpan = 1;
            this.btnGot1.Size = new System.Drawing.Size(94, 58);
            this.btnGot1.TabIndex = 19;
            this.btnGot1.TabStop = false;
            this.btnGot1.Text = "1";
            // 
            // btnGot5
            // 
            this.btnGot5.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnGot5.ColSpan = 1;
            this.btnGot5.Command = null;
            this.btnGot5.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnGot5.Location = new System.Drawing.Point(108, 132);
            this.btnGot5.Name = "btnGot5";
            this.btnGot5.RowSpan = 1;
            this.btnGot5.Size = new System.Drawing.Size(94, 58);
            this.btnGot5.TabIndex = 22;
            this.btnGot5.TabStop = false;
            this.btnGot5.Text = "5";
            // 
            // btnGot20
            // 
            this.btnGot20.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnGot20.ColSpan = 1;
            this.btnGot20.Command = null;
            this.btnGot20.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnGot20.Location = new System.Drawing.Point(108, 72);
            this.btnGot20.Name = "btnGot20";
            this.btnGot20.RowSpan = 1;
            this.btnGot20.Size = new System.Drawing.Size(94, 58);
            this.btnGot20.TabIndex = 25;
            this.btnGot20.TabStop = false;
            this.btnGot20.Text = "20";
            // 
            // btnGot2
            // 
            this.btnGot2.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnGot2.ColSpan = 1;
            this.btnGot2.Command = null;
            this.btnGot2.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnGot2.Location = new System.Drawing.Point(12, 192);
            this.btnGot2.Name = "btnGot2";
            this.btnGot2.RowSpan = 1;
            this.btnGot2.Size = new System.Drawing.Size(94, 58);
            this.btnGot2.TabIndex = 26;
            this.btnGot2.TabStop = false;
            this.btnGot2.Text = "2";
            // 
            // btnGot100
            // 
            this.btnGot100.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnGot100.ColSpan = 1;
            this.btnGot100.Command = null;
            this.btnGot100.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnGot100.Location = new System.Drawing.Point(108, 12);
            this.btnGot100.Name = "btnGot100";
            this.btnGot100.RowSpan = 1;
            this.btnGot100.Size = new System.Drawing.Size(94, 58);
            this.btnGot100.TabIndex = 23;
            this.btnGot100.TabStop = false;
            this.btnGot100.Text = "100";
            // 
            // btnGot10
            // 
            this.btnGot10.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnGot10.ColSpan = 1;
            this.btnGot10.Command = null;
            this.btnGot10.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnGot10.Location = new System.Drawing.Point(12, 132);
            this.btnGot10.Name = "btnGot10";
            this.btnGot10.RowSpan = 1;
            this.btnGot10.Size = new System.Drawing.Size(94, 58);
            this.btnGot10.TabIndex = 24;
            this.btnGot10.TabStop = false;
            this.btnGot10.Text = "10";
            // 
            // btnGot50
            // 
            this.btnGot50.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnGot50.ColSpan = 1;
            this.btnGot50.Command = null;
            this.btnGot50.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnGot50.Location = new System.Drawing.Point(12, 72);
            this.btnGot50.Name = "btnGot50";
            this.btnGot50.RowSpan = 1;
            this.btnGot50.Size = new System.Drawing.Size(94, 58);
            this.btnGot50.TabIndex = 20;
            this.btnGot50.TabStop = false;
            this.btnGot50.Text = "50";
            // 
            // btnExactCash
            // 
            this.btnExactCash.ColorClass = Retail.UiLib.ButtonColorClass.Blue;
            this.btnExactCash.ColSpan = 1;
            this.btnExactCash.Command = null;
            this.btnExactCash.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnExactCash.Location = new System.Drawing.Point(354, 255);
            this.btnExactCash.Name = "btnExactCash";
            this.btnExactCash.RowSpan = 1;
            this.btnExactCash.Size = new System.Drawing.Size(168, 58);
            this.btnExactCash.TabIndex = 6;
            this.btnExactCash.TabStop = false;
            this.btnExactCash.Text = "Μετρητά ακριβώς";
            // 
            // btnClear
            // 
            this.btnClear.ColorClass = Retail.UiLib.ButtonColorClass.Yellow;
            this.btnClear.ColSpan = 1;
            this.btnClear.Command = null;
            this.btnClear.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnClear.Location = new System.Drawing.Point(182, 384);
            this.btnClear.Name = "btnClear";
            this.btnClear.RowSpan = 1;
            this.btnClear.Size = new System.Drawing.Size(168, 60);
            this.btnClear.TabIndex = 9;
            this.btnClear.TabStop = false;
            this.btnClear.Text = "Καθαρισμός";
            // 
            // btnCancel
            // 
            this.btnCancel.ColorClass = Retail.UiLib.ButtonColorClass.Red;
            this.btnCancel.ColSpan = 1;
            this.btnCancel.Command = null;
            this.btnCancel.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnCancel.Location = new System.Drawing.Point(12, 384);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.RowSpan = 1;
            this.btnCancel.Size = new System.Drawing.Size(168, 60);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.TabStop = false;
            this.btnCancel.Text = "Ακύρωση";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSave
            // 
            this.btnSave.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnSave.ColSpan = 1;
            this.btnSave.Command = null;
            this.btnSave.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnSave.Location = new System.Drawing.Point(528, 384);
            this.btnSave.Name = "btnSave";
            this.btnSave.RowSpan = 1;
            this.btnSave.Size = new System.Drawing.Size(168, 58);
            this.btnSave.TabIndex = 3;
            this.btnSave.TabStop = false;
            this.btnSave.Text = "Καταχώρηση";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnDecimal
            // 
            this.btnDecimal.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnDecimal.ColSpan = 1;
            this.btnDecimal.Command = null;
            this.btnDecimal.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnDecimal.Location = new System.Drawing.Point(636, 192);
            this.btnDecimal.Name = "btnDecimal";
            this.btnDecimal.RowSpan = 1;
            this.btnDecimal.Size = new System.Drawing.Size(58, 58);
            this.btnDecimal.TabIndex = 2;
            this.btnDecimal.TabStop = false;
            this.btnDecimal.Text = ",";
            // 
            // btnNum3
            // 
            this.btnNum3.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum3.ColSpan = 1;
            this.btnNum3.Command = null;
            this.btnNum3.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum3.Location = new System.Drawing.Point(636, 132);
            this.btnNum3.Name = "btnNum3";
            this.btnNum3.RowSpan = 1;
            this.btnNum3.Size = new System.Drawing.Size(58, 58);
            this.btnNum3.TabIndex = 5;
            this.btnNum3.TabStop = false;
            this.btnNum3.Text = "3";
            // 
            // btnNum2
            // 
            this.btnNum2.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum2.ColSpan = 1;
            this.btnNum2.Command = null;
            this.btnNum2.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum2.Location = new System.Drawing.Point(576, 132);
            this.btnNum2.Name = "btnNum2";
            this.btnNum2.RowSpan = 1;
            this.btnNum2.Size = new System.Drawing.Size(58, 58);
            this.btnNum2.TabIndex = 4;
            this.btnNum2.TabStop = false;
            this.btnNum2.Text = "2";
            // 
            // btnNum6
            // 
            this.btnNum6.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum6.ColSpan = 1;
            this.btnNum6.Command = null;
            this.btnNum6.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum6.Location = new System.Drawing.Point(636, 72);
            this.btnNum6.Name = "btnNum6";
            this.btnNum6.RowSpan = 1;
            this.btnNum6.Size = new System.Drawing.Size(58, 58);
            this.btnNum6.TabIndex = 15;
            this.btnNum6.TabStop = false;
            this.btnNum6.Text = "6";
            // 
            // btnNum0
            // 
            this.btnNum0.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum0.ColSpan = 1;
            this.btnNum0.Command = null;
            this.btnNum0.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum0.Location = new System.Drawing.Point(516, 192);
            this.btnNum0.Name = "btnNum0";
            this.btnNum0.RowSpan = 1;
            this.btnNum0.Size = new System.Drawing.Size(118, 58);
            this.btnNum0.TabIndex = 14;
            this.btnNum0.TabStop = false;
            this.btnNum0.Text = "0";
            // 
            // btnNum5
            // 
            this.btnNum5.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum5.ColSpan = 1;
            this.btnNum5.Command = null;
            this.btnNum5.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum5.Location = new System.Drawing.Point(576, 72);
            this.btnNum5.Name = "btnNum5";
            this.btnNum5.RowSpan = 1;
            this.btnNum5.Size = new System.Drawing.Size(58, 58);
            this.btnNum5.TabIndex = 17;
            this.btnNum5.TabStop = false;
            this.btnNum5.Text = "5";
            // 
            // btnNum1
            // 
            this.btnNum1.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum1.ColSpan = 1;
            this.btnNum1.Command = null;
            this.btnNum1.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum1.Location = new System.Drawing.Point(516, 132);
            this.btnNum1.Name = "btnNum1";
            this.btnNum1.RowSpan = 1;
            this.btnNum1.Size = new System.Drawing.Size(58, 58);
            this.btnNum1.TabIndex = 16;
            this.btnNum1.TabStop = false;
            this.btnNum1.Text = "1";
            // 
            // btnNum9
            // 
            this.btnNum9.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum9.ColSpan = 1;
            this.btnNum9.Command = null;
            this.btnNum9.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum9.Location = new System.Drawing.Point(636, 12);
            this.btnNum9.Name = "btnNum9";
            this.btnNum9.RowSpan = 1;
            this.btnNum9.Size = new System.Drawing.Size(58, 58);
            this.btnNum9.TabIndex = 11;
            this.btnNum9.TabStop = false;
            this.btnNum9.Text = "9";
            // 
            // btnNum4
            // 
            this.btnNum4.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum4.ColSpan = 1;
            this.btnNum4.Command = null;
            this.btnNum4.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum4.Location = new System.Drawing.Point(516, 72);
            this.btnNum4.Name = "btnNum4";
            this.btnNum4.RowSpan = 1;
            this.btnNum4.Size = new System.Drawing.Size(58, 58);
            this.btnNum4.TabIndex = 10;
            this.btnNum4.TabStop = false;
            this.btnNum4.Text = "4";
            // 
            // btnNum8
            // 
            this.btnNum8.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum8.ColSpan = 1;
            this.btnNum8.Command = null;
            this.btnNum8.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum8.Location = new System.Drawing.Point(576, 12);
            this.btnNum8.Name = "btnNum8";
            this.btnNum8.RowSpan = 1;
            this.btnNum8.Size = new System.Drawing.Size(58, 58);
            this.btnNum8.TabIndex = 13;
            this.btnNum8.TabStop = false;
            this.btnNum8.Text = "8";
            // 
            // btnNum7
            // 
            this.btnNum7.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum7.ColSpan = 1;
            this.btnNum7.Command = null;
            this.btnNum7.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum7.Location = new System.Drawing.Point(516, 12);
            this.btnNum7.Name = "btnNum7";
            this.btnNum7.RowSpan = 1;
            this.btnNum7.Size = new System.Drawing.Size(58, 58);
            this.btnNum7.TabIndex = 12;
            this.btnNum7.TabStop = false;
            this.btnNum7.Text = "7";
            // 
            // btnGot200
            // 
            this.btnGot200.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnGot200.ColSpan = 1;
            this.btnGot200.Command = null;
            this.btnGot200.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnGot200.Location = new System.Drawing.Point(12, 12);
            this.btnGot200.Name = "btnGot200";
            this.btnGot200.RowSpan = 1;
            this.btnGot200.Size = new System.Drawing.Size(94, 58);
            this.btnGot200.TabIndex = 7;
            this.btnGot200.TabStop = false;
            this.btnGot200.Text = "200";
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.SystemColors.ControlText;
            this.label6.Location = new System.Drawing.Point(240, 144);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(240, 2);
            this.label6.TabIndex = 36;
            this.label6.Text = "label6";
            // 
            // btnExactCard
            // 
            this.btnExactCard.ColorClass = Retail.UiLib.ButtonColorClass.Blue;
            this.btnExactCard.ColSpan = 1;
            this.btnExactCard.Command = null;
            this.btnExactCard.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnExactCard.Location = new System.Drawing.Point(526, 255);
            this.btnExactCard.Name = "btnExactCard";
            this.btnExactCard.RowSpan = 1;
            this.btnExactCard.Size = new System.Drawing.Size(168, 58);
            this.btnExactCard.TabIndex = 37;
            this.btnExactCard.TabStop = false;
            this.btnExactCard.Text = "Κάρτα\\nακριβώς";
            // 
            // PaymentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(706, 453);
            this.ControlBox = false;
            this.Controls.Add(this.btnExactCard);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblChange);
            this.Controls.Add(this.lblCard);
            this.Controls.Add(this.lblCash);
            this.Controls.Add(this.lblTotal);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCard);
            this.Controls.Add(this.btnCash);
            this.Controls.Add(this.btnGot1);
            this.Controls.Add(this.btnGot5);
            this.Controls.Add(this.btnGot20);
            this.Controls.Add(this.btnGot2);
            this.Controls.Add(this.btnGot100);
            this.Controls.Add(this.btnGot10);
            this.Controls.Add(this.btnGot50);
            this.Controls.Add(this.btnExactCash);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnDecimal);
            this.Controls.Add(this.btnNum3);
            this.Controls.Add(this.btnNum2);
            this.Controls.Add(this.btnNum6);
            this.Controls.Add(this.btnNum0);
            this.Controls.Add(this.btnNum5);
            this.Controls.Add(this.btnNum1);
            this.Controls.Add(this.btnNum9);
            this.Controls.Add(this.btnNum4);
            this.Controls.Add(this.btnNum8);
            this.Controls.Add(this.btnNum7);
            this.Controls.Add(this.btnGot200);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "PaymentForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.saleBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label lblChange;
        private System.Windows.Forms.Label lblCard;
        private System.Windows.Forms.Label lblCash;
        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private Retail.UiLib.TouchButton btnCard;
        private Retail.UiLib.TouchButton btnCash;
        private Retail.UiLib.TouchButton btnGot1;
        private Retail.UiLib.TouchButton btnGot5;
        private Retail.UiLib.TouchButton btnGot20;
        private Retail.UiLib.TouchButton btnGot2;
        private Retail.UiLib.TouchButton btnGot100;
        private Retail.UiLib.TouchButton btnGot10;
        private Retail.UiLib.TouchButton btnGot50;
        private Retail.UiLib.TouchButton btnExactCash;
        private Retail.UiLib.TouchButton btnClear;
        private Retail.UiLib.TouchButton btnCancel;
        private Retail.UiLib.TouchButton btnSave;
        private Retail.UiLib.TouchButton btnDecimal;
        private Retail.UiLib.TouchButton btnNum3;
        private Retail.UiLib.TouchButton btnNum2;
        private Retail.UiLib.TouchButton btnNum6;
        private Retail.UiLib.TouchButton btnNum0;
        private Retail.UiLib.TouchButton btnNum5;
        private Retail.UiLib.TouchButton btnNum1;
        private Retail.UiLib.TouchButton btnNum9;
        private Retail.UiLib.TouchButton btnNum4;
        private Retail.UiLib.TouchButton btnNum8;
        private Retail.UiLib.TouchButton btnNum7;
        private Retail.UiLib.TouchButton btnGot200;
        private System.Windows.Forms.BindingSource saleBindingSource;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label6;
        private Retail.UiLib.TouchButton btnExactCard;
    }
}
