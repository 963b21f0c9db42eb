/*
 * A test form with two buttons that act on the drive address held in the G120XAAddress app
 * setting: one runs one-button tuning, the other uploads parameters. It also offers ReadExcelFile,
 * which turns the first sheet of an Excel workbook into a DataTable of strings keyed by header
 * text.
 */
using G120XAPN_Onebuttontuning;
using NPOI.SS.UserModel;
using NPOI.OpenXml4Net.OPC;
using NPOI.XSSF.UserModel;
using G120XA_Upload;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace G120XAPN_Commission
{
    public class test_window : Form
    {
        string path = @"C:\Siemens Drive\G120XA_Device_List.xlsm";

        private IContainer components = null;


        public test_window()
        {
            InitializeComponent();

        }
        private Button button1;
        private Button button2;

        private void button1_Click(object sender, EventArgs e)
        {
            Onebuttontuing onebuttontuning= new Onebuttontuing();
            // The setting is read again on each click; a missing key gives null, which is passed
            // on as the address.
            onebuttontuning.OneButtonTuning(System.Configuration.ConfigurationManager.AppSettings["G120XAAddress"]);
        }

        /// <summary>
        /// Row 0 supplies the column names, and each later row becomes one DataRow whose cells are
        /// placed by finding the header cell with the same text. Example: headers "Name" and "IP"
        /// in cells 0 and 1 give two columns, and cell 1 of row 1 fills "IP".
        /// </summary>
        public System.Data.DataTable ReadExcelFile(string filePath)
        {
            System.Data.DataTable dataTable = new System.Data.DataTable();
            NPOI.OpenXml4Net.OPC.OPCPackage package = NPOI.OpenXml4Net.OPC.OPCPackage.Open(filePath);

            // 使用XSSFWorkbook构造函数，并传递OPCPackage对象
            NPOI.XSSF.UserModel.XSSFWorkbook workbook = new NPOI.XSSF.UserModel.XSSFWorkbook(package);
            try
            {
                NPOI.SS.UserModel.ISheet sheet = workbook.GetSheetAt(0); // 获取第一个工作表

                // 添加列名到DataTable
                NPOI.SS.UserModel.IRow headerRow = sheet.GetRow(0);
                // Enumerating a row yields only cells present in the file, so header gaps add no
                // column.
                foreach (NPOI.SS.UserModel.ICell headerCell in headerRow)
                {
                    string columnName = headerCell.StringCellValue;
                    // Two headers with the same text make Add throw DuplicateNameException, and
                    // StringCellValue throws on a numeric header cell.
                    dataTable.Columns.Add(columnName);
                }

                // 添加每行数据到DataTable
                for (int i = 1; i <= sheet.LastRowNum; i++)
                {
                    // GetRow gives null for a row with no stored cells; that row still adds a
                    // DataRow with every column empty.
                    NPOI.SS.UserModel.IRow currentRow = sheet.GetRow(i);
                    System.Data.DataRow dataRow = dataTable.NewRow();

                    foreach (System.Data.DataColumn column in dataTable.Columns)
                    {
                        int columnIndex = -1;
                        // The search restarts for every cell, and the first header whose text
                        // matches wins.
                        for (int j = 0; j < headerRow.LastCellNum; j++)
                        {
                            NPOI.SS.UserModel.ICell headerCell = headerRow.GetCell(j);
                            if (headerCell != null && headerCell.StringCellValue == column.ColumnName)
                            {
                                columnIndex = j;
                                break;
                            }
                        }

                        // A header cell without text gives the column another name, which no header
                        // matches; that column stays empty.
                        NPOI.SS.UserModel.ICell currentCell = currentRow != null && columnIndex >= 0 ? currentRow.GetCell(columnIndex) : null;

                        // 将单元格的值转换为字符串，处理空值情况
                        dataRow[column] = currentCell != null ? currentCell.ToString() : null;
                    }

                    dataTable.Rows.Add(dataRow);
                }
            }
            finally
            {
                // The table holds only copied strings, so it stays usable after the workbook is
                // closed. A header that makes the read throw closes it too.
                workbook.Close();
            }
            return dataTable;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            UploadParameter uploadParameter = new UploadParameter();
            // Both buttons target the drive address of the G120XAAddress setting.
            uploadParameter.Upload_cn(System.Configuration.ConfigurationManager.AppSettings["G120XAAddress"]);

        }

        ///// <summary>
        ///// 清理所有正在使用的资源。
        ///// </summary>
        ///// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never creates components, so it stays null and only the base
            // form's disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(461, 131);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(83, 44);
            this.button1.TabIndex = 0;
            this.button1.Text = "一键调试";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            button2.Location = new System.Drawing.Point(461, 207);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(83, 44);
            button2.TabIndex = 1;
            button2.Text = "上传参数";
            button2.UseVisualStyleBackColor = true;
            button2.Click += new System.EventHandler(button2_Click);
            // 
            // test_window
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(678, 355);
            this.Controls.Add(button2);
            this.Controls.Add(this.button1);
            this.Name = "test_window";
            this.Text = "test_window";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
